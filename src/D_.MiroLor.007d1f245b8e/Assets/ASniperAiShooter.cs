/*
 * Fires EnemyBullet at force 10000 when canSeeTarget and ReadytoShoot both hold. Update refreshes
 * DistToPlayer, and FixedUpdate reads it to set canSeeTarget from a 1000-unit forward ray, so the
 * two callbacks share that field while the Shoot coroutine owns the cooldown.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ASniperAiShooter : MonoBehaviour
{
	public Transform EnemyBullet;
	public float RateOfFire;
	public bool ReadytoShoot;
	public bool canSeeTarget;
	public Transform Player;
	public float DistToPlayer;
	public float SeeingDistance;

	public ASniperAiShooter()
	{
		this.ReadytoShoot = true;
	}

	public virtual IEnumerator Shoot()
	{
		this.ReadytoShoot = false;
		var instanceBullet = (Transform)UnityEngine.Object.Instantiate(this.EnemyBullet, this.transform.position, this.transform.rotation);
		instanceBullet.rigidbody.AddForce(this.transform.forward*10000);
		yield return new WaitForSeconds(this.RateOfFire);
		this.ReadytoShoot = true;
	}

	public virtual void Update()
	{
		bool value = true;
		if (this.canSeeTarget == value && this.ReadytoShoot == value)
		{
			this.StartCoroutine(this.Shoot());
		}
		if (Player)
		{
			var distance = Vector3.Distance(this.Player.position, this.transform.position);
			this.DistToPlayer = distance;
		}
	}

	public virtual void FixedUpdate()
	{
		Vector3 direction = this.transform.TransformDirection(Vector3.forward);
		var /* RaycastHit */ info = default(RaycastHit);
		Debug.DrawRay(this.transform.position, direction*1000, Color.red);
		if (Physics.Raycast(this.transform.position, direction, out info, 1000))
		{
			string name = info.collider.gameObject.name;
			var value = "Graphics";
			// Both conditions must hold: the first collider hit is named "Graphics", and the
			// player is no farther than SeeingDistance. With Player unassigned, DistToPlayer keeps
			// whatever value it last held.
			if ((name == value) && !(this.DistToPlayer > this.SeeingDistance))
			{
				this.canSeeTarget = true;
			}
			else
			{
				this.canSeeTarget = false;
			}
		}
		else
		{
			this.canSeeTarget = false;
		}
	}

	public virtual void Main()
	{
	}
}
