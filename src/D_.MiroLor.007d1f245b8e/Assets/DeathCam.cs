/*
 * Copies the static isOn flag onto this object's camera each frame; GuiControl reads the same
 * flag.
 */
using System;
using UnityEngine;

[Serializable]
public class DeathCam : MonoBehaviour
{
	public static bool isOn;

	public virtual void Update()
	{
		bool value = true;
		if (DeathCam.isOn == value)
		{
			camera.enabled = true;
		}
		else
		{
			camera.enabled = false;
		}
	}

	public virtual void Main()
	{
	}
}
