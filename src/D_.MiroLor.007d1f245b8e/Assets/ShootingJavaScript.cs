/*
 * Fires a bullet from prefabBullet while mouse 0 is held and ammo lasts, with RateOfFire seconds
 * between shots, and refills 30 rounds 1.5 seconds after the r key; the static ShootAnim flags
 * mirror shooting and reloading.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ShootingJavaScript : MonoBehaviour
{
	public Transform prefabBullet;
	public float shootForce;
	public bool ReadytoShoot;
	public float RateOfFire;
	public int ammo;

	public ShootingJavaScript()
	{
		this.ReadytoShoot = true;
		this.ammo = 30;
	}

	public virtual IEnumerator Shoot()
	{
		// Cleared before the first yield, which StartCoroutine reaches at once, so Update starts
		// no second shot until RateOfFire has passed.
		this.ReadytoShoot = false;
		ShootAnim.On = true;
		var instanceBullet = (Transform)UnityEngine.Object.Instantiate(this.prefabBullet, this.transform.position, this.transform.rotation);
		instanceBullet.rigidbody.AddForce(this.transform.forward*this.shootForce);
		this.ammo--;
		audio.Play();
		yield return new WaitForSeconds(this.RateOfFire);
		this.ReadytoShoot = true;
		ShootAnim.On = false;
	}

	public virtual IEnumerator Reload()
	{
		ShootAnim.Reload = true;
		yield return new WaitForSeconds(1.5f);
		ShootAnim.Reload = false;
		this.ammo = 30;
	}

	public virtual void Update()
	{
		var value = true;
		if ((Input.GetKey("mouse 0") && this.ReadytoShoot == value) && this.ammo > 0)
		{
			this.StartCoroutine(this.Shoot());
		}
		if (Input.GetKeyDown("r"))
		{
			this.StartCoroutine(this.Reload());
		}
	}

	public virtual void Main()
	{
	}
}
