/*
 * Moves an enemy toward LookAtTarget while the player's distance is above DistMin and at most
 * DistMax, and only turns to face the target once it is within DistMin. Bullet hits lower health,
 * and the object is destroyed at zero or below.
 */
using System;
using UnityEngine;

[Serializable]
public class ASRushAiMain : MonoBehaviour
{
	public Transform Player;
	public float DistToPlayer;
	public Transform LookAtTarget;
	public bool isAwareOfPlayer;
	public int health;
	public bool isWalking;
	public float DistMax;
	public float DistMin;

	public ASRushAiMain()
	{
		this.health = 100;
	}

	public virtual void OnCollisionEnter(Collision collision)
	{
		string name = collision.rigidbody ? collision.rigidbody.gameObject.name : null;
		var value = "Bullet(Clone)";
		if (false || (name == value))
		{
			this.health -= 15;
		}
	}

	public virtual void FixedUpdate()
	{
		bool value = true;
		if (Player)
		{
			var distance = Vector3.Distance(this.Player.position, this.transform.position);
			this.DistToPlayer = distance;
		}
		// With DistMin 5 and DistMax 20: at distance 12 it walks 0.14 units per step, at 3 it
		// stands and turns, and at 25 it idles.
		if (!(this.DistToPlayer > this.DistMax) && !(this.DistToPlayer <= this.DistMin))
		{
			this.isAwareOfPlayer = true;
		}
		else
		{
			this.isAwareOfPlayer = false;
		}
		if (this.isAwareOfPlayer == value)
		{
			this.transform.LookAt(this.LookAtTarget);
			this.isWalking = true;
		}
		else
		{
			this.isWalking = false;
		}
		if (this.isWalking == value)
		{
			this.transform.Translate(0, 0, 0.14f);
		}
		if (!(this.DistToPlayer > this.DistMin))
		{
			this.transform.LookAt(this.LookAtTarget);
		}
		if (this.health <= 0)
		{
			UnityEngine.Object.Destroy(this.gameObject);
		}
	}

	public virtual void Main()
	{
	}
}
