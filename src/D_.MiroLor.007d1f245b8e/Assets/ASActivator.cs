/*
 * Enables the ASAssaultAiMain component on the same object once the player is within
 * DistToActivate, and keeps it disabled until then. The distance is refreshed on each physics step
 * while Player is assigned.
 */
using System;
using UnityEngine;

[Serializable]
public class ASActivator : MonoBehaviour
{
	public float DistToPlayer;
	public Transform Player;
	public bool canSeePlayer;
	public float DistToActivate;

	public virtual void FixedUpdate()
	{
		bool value = true;
		if (Player)
		{
			var distance = Vector3.Distance(this.Player.position, this.transform.position);
			this.DistToPlayer = distance;
		}
		// Nothing in this class clears canSeePlayer, so once the player comes within range the AI
		// stays enabled even after the player leaves.
		if (!(this.DistToPlayer > this.DistToActivate))
		{
			this.canSeePlayer = true;
		}
		if (this.canSeePlayer == value)
		{
			Boo.Lang.Runtime.RuntimeServices.SetProperty(this.gameObject.GetComponent("ASAssaultAiMain"), "enabled", true);
		}
		else
		{
			Boo.Lang.Runtime.RuntimeServices.SetProperty(this.gameObject.GetComponent("ASAssaultAiMain"), "enabled", false);
		}
	}

	public virtual void Main()
	{
	}
}
