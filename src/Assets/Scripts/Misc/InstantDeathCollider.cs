using UnityEngine;

#pragma warning disable 219, 414, 168

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Instant Death Collider")]
/// <summary>
/// 
/// Instant Death Collider
/// 
/// This script is for making instant death Trigger colliders on the scene.
/// 
/// You should add an collider with isTrigger on and add this script for making
/// an instant death collider.
/// 
/// This can be used with wars with mines, turrents or with sharks which wants to
/// live area of their own for playing killer role ;)
/// 
/// Kills the player, detonates characters and damage receivers, shortens the
/// time out of timed objects and destroys anything else.
/// 
/// 
/// *** How To Use?
/// 
/// 1. Add BoxCollider to your scene 
/// 2. Select isTrigger from Inspector
/// 3. Add this script on your collider object
/// 4. Enjoy.
/// 
/// 
/// </summary>
/// 
#pragma warning disable 219, 414, 168

public class InstantDeathCollider : MonoBehaviour {
	public virtual void  OnTriggerEnter ( Collider col  )
	{
		FPSPlayer player  = (FPSPlayer)col.transform.root.GetComponent(typeof(FPSPlayer));
		CharacterDamage monster  = (CharacterDamage)col.transform.root.GetComponent(typeof(CharacterDamage));
		DamageReceiver sharkMine  = (DamageReceiver)col.transform.root.GetComponent(typeof(DamageReceiver));
		TimedObjectDestructor bomb  = (TimedObjectDestructor)col.transform.root.GetComponent(typeof(TimedObjectDestructor));
		if (player !=  null)
		{
			player.StartCoroutine(player.Die());
		}
		else if (monster !=  null)
		{
			monster.StartCoroutine(monster.Detonate());
		}
		else if (sharkMine !=  null)
		{
			sharkMine.Detonate();
		}
		else if (bomb !=  null)
		{
			Component[] bombChild  = (Component[])bomb.gameObject.GetComponentsInChildren(typeof(TimedObjectDestructor));
			foreach (Component child  in bombChild)
			{
				((TimedObjectDestructor)child).timeOut =  3.0f;
			}
		}
		else if (col.rigidbody)
		{
			Destroy(col.rigidbody.gameObject);
		}
		else
		{
			Destroy(col.gameObject);
		}
	}
	public virtual void  Reset ()
	{
		if (collider ==  null)
		{
			gameObject.AddComponent(typeof(BoxCollider));
		}
		collider.isTrigger =  true ;
	}
	public virtual void Main(){}
}
