/*
 * Eases Time.timeScale toward timeMultiplier with SmoothDamp and sets every AudioSource pitch to
 * match. The keypad plus and minus keys double or halve the target, clamped to 0.125–1.
 */
using UnityEngine;

#pragma warning disable 219, 414, 168

//
// Shooter Engine - Slow Motion
//
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Slow Motion")]
public class SlowMo : MonoBehaviour {
	public float  timeMultiplier = 1.0f ;
	public float  smoothTime = 0.8f ;
	private bool  adjusted ;
	/// <summary>
	/// SmoothDamp's velocity, carried between frames.
	/// </summary>
	private float  tVelocity ;
	public virtual void  Update ()
	{
		if (adjusted)
		{
			float timeScale  = Mathf.SmoothDamp(Time.timeScale, timeMultiplier, ref tVelocity, smoothTime);
			Time.timeScale = timeScale;
			AudioSource[] sounds  = (AudioSource[])UnityEngine.Object.FindObjectsOfType(typeof(AudioSource));
			foreach (AudioSource sound  in sounds)
			{
				sound.pitch = Time.timeScale;
			}
			// Once the target is 1 and the scale is within 0.05 of it, snap exactly to 1, reset
			// pitches and stop adjusting.
			if (Time.timeScale > 0.95f && Time.timeScale < 1.05f && timeMultiplier ==  1.0f)
			{
				Time.timeScale =  1.0f;
				foreach (AudioSource sound  in sounds)
				{
					sound.pitch = 1.0f;
				}
				adjusted =  false ;
			}
		}
		else if (timeMultiplier !=  1.0f)
		{
			// Adjustment starts on the frame after the target changes.
			adjusted =  true ;
		}
		if (Input.GetKeyDown("[+]"))
		{
			timeMultiplier *=  2;
			if (timeMultiplier > 1.0f)
			{
				timeMultiplier =  1.0f ;
			}
		}
		if (Input.GetKeyDown("[-]"))
		{
			timeMultiplier /=  2;
			// Halving from 1 reaches the floor after three presses: 0.5, 0.25, 0.125.
			if (timeMultiplier < 0.125f)
			{
				timeMultiplier =  0.125f ;
			}
		}
	}
	public virtual void Main(){}

}
