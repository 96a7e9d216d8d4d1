using UnityEngine;

#pragma warning disable 219, 414, 168

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Timed Object Destructor")]
/// <summary>
/// 
/// Timed Object Destructor.cs
/// 
/// Attach this with any gameobject to destroy it in specified time.
/// 
/// 
/// *** Properties
/// 
/// Time Out:
/// 
/// How long you want your object stay on while game play.
/// 
/// -
/// 
/// isProjector:
/// 
/// If this object's mesh is a decalmesh from a projector, we need to set this 
/// true to control maximum amount of decal meshes on screen at once.
/// 
/// </summary>
public class TimedObjectDestructor : MonoBehaviour {
	public float  timeOut  =  60.0f ;
	public bool  detachChildren ;
	public bool  isProjector ;
	public virtual void  Awake ()
	{
		Invoke("DestroyNow", timeOut);
	}

	public virtual void  DestroyNow ()
	{
		if (detachChildren)
		{
			transform.DetachChildren();
		}
		if (isProjector)
		{
			GameStatus.projectors--;
		}
		Object.DestroyObject(gameObject);
	}
	public virtual void Main(){}
}
