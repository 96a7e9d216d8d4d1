/*
 * Destroys its object one second after it starts, so spawned shells do not pile up.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ShellHit : MonoBehaviour
{
	public virtual IEnumerator Start()
	{
		if (typeof(GameObject) != null)
		{
			yield return new WaitForSeconds(1.0f);
			UnityEngine.Object.Destroy(this.gameObject);
		}
	}

	public virtual void Main()
	{
	}
}
