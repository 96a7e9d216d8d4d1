/*
 * Plays this object's audio once each time R is pressed.
 */
using System;
using UnityEngine;

[Serializable]
public class ReloadSound : MonoBehaviour
{
	public virtual void Update()
	{
		if (Input.GetKeyDown("r"))
		{
			audio.Play();
		}
	}

	public virtual void Main()
	{
	}
}
