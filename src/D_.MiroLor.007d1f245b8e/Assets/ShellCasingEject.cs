/*
 * Ejects a prefabShell for each shot while the left mouse button is held, ReadytoShoot is set and
 * ammo remains. Shoot spends one round and holds the cooldown for RateOfFire seconds.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class ShellCasingEject : MonoBehaviour
{
	public Transform prefabShell;
	public float shootForce;
	public bool ReadytoShoot;
	public float RateOfFire;
	public int ammo;

	public ShellCasingEject()
	{
		this.ReadytoShoot = true;
		this.ammo = 30;
	}

	public virtual IEnumerator Shoot()
	{
		this.ReadytoShoot = false;
		var instanceBullet = (Transform)UnityEngine.Object.Instantiate(this.prefabShell, this.transform.position, this.transform.rotation);
		instanceBullet.rigidbody.AddForce(this.transform.forward*this.shootForce);
		this.ammo--;
		yield return new WaitForSeconds(this.RateOfFire);
		this.ReadytoShoot = true;
	}

	public virtual void FixedUpdate()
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

	/// <summary>
	/// Refills ammo to 30 after 1.5 seconds; nothing here blocks firing during the wait.
	/// </summary>
	public virtual IEnumerator Reload()
	{
		yield return new WaitForSeconds(1.5f);
		this.ammo = 30;
	}

	public virtual void Main()
	{
	}
}
