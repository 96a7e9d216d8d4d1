using UnityEngine;

#pragma warning disable 219, 414, 168

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Prop Effects Look At")]
/// <summary>
/// PropEffectsLookAt.cs
/// 
/// This script can be used to point particle objects 
/// towards main camera side forever.
/// 
/// Like clouds floating towards main camera view.
/// </summary>
public class PropEffectsLookAt : MonoBehaviour {
	public virtual void  Update ()
	{
		transform.LookAt(Camera.main.transform);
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
