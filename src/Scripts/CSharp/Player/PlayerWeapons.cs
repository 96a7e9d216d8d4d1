using UnityEngine;

/// <summary>
/// Selects weapons on demand. Used in conjunction with SwitchWeapons.
/// </summary>
[AddComponentMenu("Shooter Engine/Player/Player Weapons")]
public class PlayerWeapons : MonoBehaviour {

	/// <summary>
	/// Selects the current weapon on start. Needed if using more than one collection
	/// of SwitchWeapons.
	/// </summary>
	public bool selectWeaponOnStart = true;
	
	private FPSPlayer player;
	private int currentWeapon;
	private int numWeapons;
	
	/// <summary>
	/// Called at object creation.
	/// </summary>
	public void Start() {
		player = (FPSPlayer)transform.root.GetComponentInChildren(typeof(FPSPlayer));
		currentWeapon = player.currentWeapon;
		numWeapons = player.weapon.Length;
		if(selectWeaponOnStart)
			SelectCurrentWeapon(player.currentWeapon);
	}
	
	/// <summary>
	/// Called once per frame.
	/// </summary>
	public void Update() {
		
		//allow reload via mouse button or keyboard
		if(Input.GetButtonDown("Reload"))
			BroadcastMessage("Reload");
		
		//try to use the mouse wheel or keyboard to select a weapon
		if(GameStatus.scrollSelectsWeapons)
		if(Screen.lockCursor && ((Input.GetAxis("Mouse ScrollWheel") < 0))) {
			if(currentWeapon + 1 < numWeapons)
				currentWeapon++;
			if(player.hasWeapon[currentWeapon]
				&& player.currentWeapon != currentWeapon) {
				player.currentWeapon = currentWeapon;
				SelectCurrentWeapon(currentWeapon);
			}
		} else if(Screen.lockCursor && (Input.GetAxis("Mouse ScrollWheel") > 0))
		{
			if(currentWeapon - 1 >= 1)
				currentWeapon--;
			if(player.hasWeapon[currentWeapon]
				&& player.currentWeapon != currentWeapon) {
				player.currentWeapon = currentWeapon;
				SelectCurrentWeapon(currentWeapon);
			}
		}
		
		if(Input.GetKeyDown("`"))
			SelectWeapon(0);

		if(Input.GetKeyDown("1"))
			SelectWeapon(1);

		if(Input.GetKeyDown("2"))
			SelectWeapon(2);

		if(Input.GetKeyDown("3"))
			SelectWeapon(3);

		if(Input.GetKeyDown("4"))
			SelectWeapon(4);

		if(Input.GetKeyDown("5"))
			SelectWeapon(5);

		if(Input.GetKeyDown("6"))
			SelectWeapon(6);

		if(Input.GetKeyDown("7"))
			SelectWeapon(7);

		if(Input.GetKeyDown("8"))
			SelectWeapon(8);

		if(Input.GetKeyDown("9"))
			SelectWeapon(9);
			
		if(Input.GetKeyDown("0"))
			SelectWeapon(10);
			
	}
	
	/// <summary>
	/// Selects the weapon at the given index.
	/// </summary>
	/// <param name="index">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void SelectWeapon(int index) {
		for (var i=0;i<transform.childCount;i++) {
			//if this is the weapon, send the SwitchWeapon message to kick-off the switch
			if (i == index)
				transform.GetChild(i).SendMessage("SwitchWeapon");
		}
		//tell the weapons to hide
		BroadcastMessage("HideWeapons");
	}
	
	/// <summary>
	/// Selects a weapon in this object's SwitchWeapons based on the current weapon.
	/// </summary>
	/// <param name="weapon">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void SelectCurrentWeapon(int weapon) {
		var switches = gameObject.GetComponentsInChildren(typeof(SwitchWeapons));
		//if the index matches any of the weapons, make it current
		for(var i = 0; i < switches.Length; i++)
			if(((SwitchWeapons)switches[i]).primaryIndex == weapon
				|| ((SwitchWeapons)switches[i]).secondaryIndex == weapon)
				((SwitchWeapons)switches[i]).transform.SendMessage("SwitchCurrentWeapon");
		//tell the weapons to hide
		BroadcastMessage("HideWeapons");
	}
	
	/// <summary>
	/// Hides the renderers on the current player's weapon while its optics are shown.
	/// The laser sight is left as it is.
	/// </summary>
	public void ShowOptics() {
		//hide any additional weapon sight optics if we're not in third-person view
		if(player.currentWeapon != 0
			&& player.weapon[player.currentWeapon] != null
			&& player.weapon[player.currentWeapon].scopeTexture != null) {
			var renderers = gameObject.GetComponentsInChildren(typeof(Renderer));
			for(var i = 0; i < renderers.Length; i++)
				if(((Renderer)renderers[i]).name != "laserSight")
					((Renderer)renderers[i]).enabled = false;
		}
	}
	
	/// <summary>
	/// Shows the renderers on the current player's weapon again when its optics are hidden.
	/// The laser sight is left as it is.
	/// </summary>
	public void HideOptics() {
		//show any additional weapon sight optics if we're not in third-person view
		if(player.currentWeapon != 0
			&& player.weapon[player.currentWeapon] != null
			&& player.weapon[player.currentWeapon].scopeTexture != null) {
			var renderers = gameObject.GetComponentsInChildren(typeof(Renderer));
			for(var i = 0; i < renderers.Length; i++)
				if(((Renderer)renderers[i]).name != "laserSight")
					((Renderer)renderers[i]).enabled = true;
		}
	}
}
