/*
 * Keeps one health total shared by every instance, lowers it by 10 or 40 when an enemy or sniper
 * bullet clone's rigidbody hits, and destroys the object and turns on DeathCam at zero.
 */
using System;
using UnityEngine;

[Serializable]
public class PlayerHealth : MonoBehaviour
{
	public static int us = 100;

	public virtual void OnCollisionEnter(Collision collision)
	{
		// Null when the collider has no rigidbody, so neither name matches.
		string name = collision.rigidbody ? collision.rigidbody.gameObject.name : null;
		var value = "EnemyBullet(Clone)";
		if (false || (name == value))
		{
			PlayerHealth.us -= 10;
		}
		string name2 = collision.rigidbody ? collision.rigidbody.gameObject.name : null;
		var value2 = "SniperBullet(Clone)";
		if (false || (name2 == value2))
		{
			PlayerHealth.us -= 40;
		}
	}

	public virtual void Update()
	{
		// Ten enemy bullets take 100 to 0.
		if (PlayerHealth.us <= 0)
		{
			UnityEngine.Object.Destroy(this.gameObject);
			DeathCam.isOn = true;
		}
	}

	public virtual void Main()
	{
	}
}
