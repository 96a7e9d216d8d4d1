/*
 * Plays the walking clip each frame while the RushAiMain on the same object reports isWalking.
 */
using System;
using UnityEngine;

[Serializable]
public class RushAiAnimCon : MonoBehaviour
{
	public virtual void Update()
	{
		var value = true;
		if (((RushAiMain)this.GetComponent(typeof(RushAiMain))).isWalking == value)
		{
			animation.Play("YourWalkingAnimation");
		}
	}

	public virtual void Main()
	{
	}
}
