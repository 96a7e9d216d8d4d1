/*
 * Keeps one entry of weapons on the character, unparented or activated, and destroys or
 * deactivates the rest, recording the choice in weaponIndex, which AIAnimation reads.
 */
using System;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/AI Weapons")]
public class AIWeapons : MonoBehaviour
{
	public GameObject[] weapons;
	public bool detachWeapon;
	public bool selectWeaponOnStart;
	public int weaponIndex;

	public void Start(){
		if(selectWeaponOnStart)
			transform.root.BroadcastMessage("SelectWeapon",weaponIndex,SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// With detachWeapon set, unchosen weapons are destroyed, so later calls cannot bring them
	/// back.
	/// </summary>
	public void SelectWeapon(int index){
		for(var i=0;i<weapons.Length;i++){
			if(i == index){
				if(detachWeapon){
					weapons[i].transform.parent = null;
				}else{
	                weapons[i].SetActiveRecursively(true);
				}
			}else{
				if(detachWeapon){
	                Destroy(weapons[i]);
				}else{
	                weapons[i].SetActiveRecursively(false);
				}
			}
		}
		weaponIndex = index;
	}
}
