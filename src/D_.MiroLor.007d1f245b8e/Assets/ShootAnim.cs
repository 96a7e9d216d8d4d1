/*
 * Drives the gun animation from two static flags. On keeps the Shooting clip playing or stopped
 * each frame, and Reload starts ReloadMaybe without ever stopping it.
 */
using System;
using UnityEngine;

[Serializable]
public class ShootAnim : MonoBehaviour
{
	public static bool On;
	public static bool Reload;

	public virtual void Update()
	{
		bool value = true;
		if (ShootAnim.On == value)
		{
			animation.Play("Shooting");
		}
		else
		{
			animation.Stop("Shooting");
		}
		if (ShootAnim.Reload == value)
		{
			animation.Play("ReloadMaybe");
		}
	}

	public virtual void Main()
	{
	}
}
