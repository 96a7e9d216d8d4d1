using UnityEngine;

/// <summary>
/// Handles switching and selecting weapons for the player.
/// </summary>
[AddComponentMenu("Shooter Engine/Player/Switch Weapons")]
public class SwitchWeapons : MonoBehaviour {
	
	/// <summary>
	/// Primary weapon to select.
	/// </summary>
	public GameObject primaryWeapon;
	
	/// <summary>
	/// Primary weapon index in the player's weapons array.
	/// </summary>
	public int primaryIndex;
	
	/// <summary>
	/// Secondary weapon to select.
	/// </summary>
	public GameObject secondaryWeapon;
	
	/// <summary>
	/// Secondary weapon index in the player's weapons array.
	/// </summary>
	public int secondaryIndex;
	
	private FPSPlayer player;
	private bool primary = true;
	
	/// <summary>
	/// Called at object creation.
	/// </summary>
	public void Start() {
		player = (FPSPlayer)transform.root.GetComponentInChildren(typeof(FPSPlayer));
	}
	
	/// <summary>
	/// Called once per frame.
	/// </summary>
	public void Update() {
		
		//if there's only one weapon, then there's nothing to select
		if(primaryWeapon == null || secondaryWeapon == null
			|| !(player.hasWeapon[primaryIndex]) || !player.hasWeapon[secondaryIndex])
			return;
		
		//switch weapons
		if(Input.GetButtonDown("SwitchWeapon")) {
			if(player.currentWeapon == primaryIndex || player.currentWeapon == secondaryIndex)
			if(primary)
				SelectSecondary();
			else
				SelectPrimary();
		}
	}
	
	/// <summary>
	/// Switches to either the primary or secondary weapon based on availability.
	/// </summary>
	public void SwitchWeapon() {
		if(primaryWeapon != null && player.hasWeapon[primaryIndex]
			&& player.currentWeapon != primaryIndex)
			SelectPrimary();
		else if(secondaryWeapon != null && player.hasWeapon[secondaryIndex]
			&& player.currentWeapon != secondaryIndex)
			SelectSecondary();
	}
	
	/// <summary>
	/// Selects the currently selected weapon.
	/// </summary>
	public void SwitchCurrentWeapon() {
		if(primaryWeapon != null && player.hasWeapon[primaryIndex]
			&& player.currentWeapon == primaryIndex)
			SelectPrimary();
		else if(secondaryWeapon != null && player.hasWeapon[secondaryIndex]
			&& player.currentWeapon == secondaryIndex)
			SelectSecondary();
	}
	
	/// <summary>
	/// Selects the primary weapon.
	/// </summary>
	public void SelectPrimary() {
		if(secondaryWeapon != null)
			secondaryWeapon.SetActiveRecursively(false);
		primaryWeapon.SetActiveRecursively(true);
		player.currentWeapon = primaryIndex;
		//workaround to prevent "out of bounds" script exceptions
		if(Time.timeSinceLevelLoad > 0.1f)
			transform.root.BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
		primary = true;
	}
	
	/// <summary>
	/// Selects the secondary weapon.
	/// </summary>
	public void SelectSecondary() {
		if(primaryWeapon != null)
			primaryWeapon.SetActiveRecursively(false);
		secondaryWeapon.SetActiveRecursively(true);
		player.currentWeapon = secondaryIndex;
		//workaround to prevent "out of bounds" script exceptions
		if(Time.timeSinceLevelLoad > 0.1f)
			transform.root.BroadcastMessage("WeaponChanged", SendMessageOptions.DontRequireReceiver);
		primary = false;
	}
	
	/// <summary>
	/// Hides both weapons before selecting the final one.
	/// </summary>
	public void HideWeapons() {
		//tell the weapons to hide
		if(primaryWeapon != null && player.currentWeapon != primaryIndex)
			primaryWeapon.SetActiveRecursively(false);
		if(secondaryWeapon != null && player.currentWeapon != secondaryIndex)
			secondaryWeapon.SetActiveRecursively(false);
	}
}
