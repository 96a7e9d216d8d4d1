/*
 * Plays the running clip while W and left shift are held, and otherwise plays the walking clip
 * while any of W, A, S or D is held.
 */
using System;
using UnityEngine;

[Serializable]
public class GunAnimCon : MonoBehaviour
{
	public virtual void Update()
	{
		if (Input.GetKey("w") && Input.GetKey("left shift"))
		{
			animation.Play("RunningMaybe");
		}
		else
		{
			if (Input.GetKey("w") || Input.GetKey("s") || Input.GetKey("a") || Input.GetKey("d"))
			{
				animation.Play("WalkingMaybe");
			}
		}
	}

	public virtual void Main()
	{
	}
}
