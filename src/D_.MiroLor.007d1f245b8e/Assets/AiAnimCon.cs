/*
 * Plays the walking clip each frame while the AssaultAiMain on the same object reports isWalkAnim.
 */
using System;
using UnityEngine;

[Serializable]
public class AiAnimCon : MonoBehaviour
{
	public virtual void Update()
	{
		var value = true;
		if (((AssaultAiMain)this.GetComponent(typeof(AssaultAiMain))).isWalkAnim == value)
		{
			animation.Play("YourWalkingAnimHere");
		}
	}

	public virtual void Main()
	{
	}
}
