using UnityEngine;

#pragma warning disable 219, 414, 168

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Object Rotator")]
/// <summary>
/// 
/// Object Rotator 
/// 
/// This behavior is for instantiating repeated rotation motion on a specified
/// axis.
/// 
/// 
/// *** How To Use?
/// 
/// 1. Add this script into a object
/// 
/// 2. Select the axis and the rotation speed
/// 
/// 3. Done ;)
/// 
/// 
/// 
/// </summary>
public class ObjectRotator : MonoBehaviour {
	public bool  rotateAroundX ;
	public float  speedX ;
	public bool  rotateAroundY = true ;
	public float  speedY = 45.0f ;
	public bool  rotateAroundZ ;
	public float  speedZ ;
	public virtual void  Update ()
	{
		if (rotateAroundX)
		{
			transform.Rotate(speedX * Time.deltaTime, 0, 0);
		}
		if (rotateAroundY)
		{
			transform.Rotate(0, speedY * Time.deltaTime, 0);
		}
		if (rotateAroundZ)
		{
			transform.Rotate(0, 0, speedZ * Time.deltaTime);
		}
	}

	public virtual void  OnBecameVisible ()
	{
		enabled =  true ;
	}

	public virtual void  OnBecameInvisible ()
	{
		enabled =  false ;
	}
	public virtual void Main(){}
}
