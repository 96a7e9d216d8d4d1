/*
 * Plays the RunningCam clip on every frame in which both W and left shift are held.
 */
using System;
using UnityEngine;

[Serializable]
public class CameraBobCon : MonoBehaviour
{
	public virtual void Update()
	{
		if (Input.GetKey("w") && Input.GetKey("left shift"))
		{
			animation.Play("RunningCam");
		}
	}

	public virtual void Main()
	{
	}
}
