/*
 * Aims and fires bullets at a target. Update turns toward LookAtTarget when the player is within
 * DistToBeAbleToShoot. FixedUpdate sets Shooting from the forward ray. Update starts the Shoot
 * coroutine when Shooting and ReadytoShoot both hold, and Shoot clears and restores ReadytoShoot
 * as the cooldown.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ASActualShooter : MonoBehaviour
{
	public bool Shooting;
	public float shootForce;
	public Transform prefabBullet;
	public Transform LookAtTarget;
	public float RateOfFire;
	public bool ReadytoShoot;
	public Transform Player;
	public float DistToPlayer;
	public float DistToBeAbleToShoot;

	public ASActualShooter()
	{
		this.ReadytoShoot = true;
	}

	public virtual IEnumerator Shoot()
	{
		// Cleared before spawning so that Update, which runs every frame, cannot start a second
		// shot until RateOfFire seconds pass; with RateOfFire 0.5 that allows at most two shots
		// per second.
		this.ReadytoShoot = false;
		var instanceBullet = (Transform)UnityEngine.Object.Instantiate(this.prefabBullet, this.transform.position, this.transform.rotation);
		instanceBullet.rigidbody.AddForce(this.transform.forward*this.shootForce);
		yield return new WaitForSeconds(this.RateOfFire);
		this.ReadytoShoot = true;
	}

	public virtual void Update()
	{
		bool value = true;
		if (Player)
		{
			var distance = Vector3.Distance(this.Player.position, this.transform.position);
			this.DistToPlayer = distance;
		}
		if (!(this.DistToPlayer > this.DistToBeAbleToShoot))
		{
			this.transform.LookAt(this.LookAtTarget);
		}
		if (this.Shooting == value && this.ReadytoShoot == value)
		{
			this.StartCoroutine(this.Shoot());
		}
	}

	public virtual void FixedUpdate()
	{
		Vector3 direction = this.transform.TransformDirection(Vector3.forward);
		var /* RaycastHit */ info = default(RaycastHit);
		Debug.DrawRay(this.transform.position, direction*1000, Color.red);
		// Only the first collider along the 1000-unit ray counts, so anything in front of the
		// "Graphics" object, or no hit at all, stops firing.
		if (Physics.Raycast(this.transform.position, direction, out info, 1000))
		{
			string name = info.collider.gameObject.name;
			var value = "Graphics";
			if (false || (name == value))
			{
				this.Shooting = true;
			}
			else
			{
				this.Shooting = false;
			}
		}
		else
		{
			this.Shooting = false;
		}
	}

	public virtual void Main()
	{
	}
}
