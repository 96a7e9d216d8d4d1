/*
 * Keeps a stationary enemy turned toward LookAtTarget on each physics step and removes it once
 * SniperHealth is zero or below. Each "Bullet(Clone)" collision costs 15.
 */
using System;
using UnityEngine;

[Serializable]
public class SniperAi : MonoBehaviour
{
	public int SniperHealth;
	public Transform LookAtTarget;

	public SniperAi()
	{
		this.SniperHealth = 100;
	}

	public virtual void FixedUpdate()
	{
		if (this.SniperHealth <= 0)
		{
			UnityEngine.Object.Destroy(this.gameObject);
		}
		this.transform.LookAt(this.LookAtTarget);
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		string name = collision.rigidbody ? collision.rigidbody.gameObject.name : null;
		var value = "Bullet(Clone)";
		if (false || (name == value))
		{
			// Starting from 100, the seventh hit brings it to -5.
			this.SniperHealth -= 15;
		}
	}

	public virtual void Main()
	{
	}
}
