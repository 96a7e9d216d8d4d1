/*
 * Fires EnemyBullet forward at force 10000 and plays a sound while the player is within DistMin.
 * Fire rate is limited to one shot per RateOfFire seconds by the ReadytoShoot gate, which Shoot
 * clears and then restores.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class RushAiShooter : MonoBehaviour
{
	public Transform EnemyBullet;
	public float RateOfFire;
	public bool ReadytoShoot;
	public float DistMin;
	public bool ShootNow;
	public Transform Player;

	public RushAiShooter()
	{
		this.ReadytoShoot = true;
	}

	public virtual IEnumerator Shoot()
	{
		this.ReadytoShoot = false;
		var instanceBullet = (Transform)UnityEngine.Object.Instantiate(this.EnemyBullet, this.transform.position, this.transform.rotation);
		instanceBullet.rigidbody.AddForce(this.transform.forward*10000);
		this.audio.Play();
		yield return new WaitForSeconds(this.RateOfFire);
		this.ReadytoShoot = true;
	}

	public virtual void Update()
	{
		bool value = true;
		// Reads ShootNow from the previous frame, because it is recomputed below, so firing lags
		// the range check by one frame.
		if (this.ShootNow == value && this.ReadytoShoot == value)
		{
			this.StartCoroutine(this.Shoot());
		}
		float distToPlayer = 0;
		float distance;
		if (Player)
		{
			distance = Vector3.Distance(this.Player.position, this.transform.position);
			distToPlayer = distance;
		}
		// With Player unassigned, ShootNow stays false and nothing fires.
		if (Player && !(distToPlayer > this.DistMin))
		{
			this.ShootNow = true;
		}
		else
		{
			this.ShootNow = false;
		}
	}

	public virtual void Main()
	{
	}
}
