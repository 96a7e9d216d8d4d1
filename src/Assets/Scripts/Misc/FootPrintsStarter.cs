using UnityEngine;

#pragma warning disable 219, 414, 168

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/FootPrints Starter")]
/// <summary>
/// 
/// Footprint Starter
/// 
/// With this FootPrints behaviour you can make the
/// players leave footprints behind when walking on floor.
/// 
/// Attach this component into your static mesh that has a trigger collider
/// 
/// 1. Choose foot print type in the components Inspector
///    
/// 2. When a character with a FootPrints component leaves the trigger,
///    its footprints of the chosen type are started.
/// 
/// </summary>
/// 
#pragma warning disable 219, 414, 168

public class FootPrintsStarter : MonoBehaviour {
	public FootprintsType  footprintsType = FootprintsType.Blood ;
	private string  command ;

	public virtual  bool  StartFootPrints ( FootPrints character  )
	{
		switch (footprintsType )
		{
			case FootprintsType.Blood :
				command  =  "blood";
				character.StartCoroutine(character.PrintsTrigger(command));
				break;
			case FootprintsType.Water :
				command  =  "water";
				character.StartCoroutine(character.PrintsTrigger(command));
				break;
		}
		return true ;
	}

	public virtual  void  OnTriggerExit ( Collider col  )
	{
		FootPrints character  = (FootPrints)col.GetComponent(typeof(FootPrints));
		if (character ==  null)
		{
			return ;
		}
		if (! StartFootPrints(character))
		{
		}
	}
	public virtual void Main(){}
}
