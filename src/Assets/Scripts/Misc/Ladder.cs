using UnityEngine;

#pragma warning disable 219, 414, 168

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Ladder")]
/// <summary>
/// 
/// Ladder.cs
/// 
/// Instructions:
/// 
/// 1. Create your ladder with a static or external mesh
/// 
/// 2. Attach Ladder.cs and a Trigger Collide with around the ladder so that
///    when you collide with it you can climb.
///    
/// 3. Add a Trigger Object at the top of the ladder and put it into the
///    Ladder Component's "Ladder Top" variable.
///    
///    The ladder top is deactivated on start; ToggleTop switches it
///    between active and inactive.
/// 
/// </summary>
/// 
#pragma warning disable 219, 414, 168

public class Ladder : MonoBehaviour {
	public GameObject ladderTop ;
	public virtual void  Awake ()
	{
		ladderTop.active =  false ;
	}

	public virtual void  ToggleTop ()
	{
		ladderTop.active = !ladderTop.active ;
	}

	public virtual void Main(){}
}
