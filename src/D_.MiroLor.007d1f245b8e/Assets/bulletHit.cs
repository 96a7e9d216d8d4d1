/*
 * Destroys the bullet on its first collision with anything.
 */
using System;
using UnityEngine;

[Serializable]
public class bulletHit : MonoBehaviour
{
	public virtual void OnCollisionEnter(Collision hit)
	{
		UnityEngine.Object.Destroy(this.gameObject);
	}

	public virtual void Main()
	{
	}
}
