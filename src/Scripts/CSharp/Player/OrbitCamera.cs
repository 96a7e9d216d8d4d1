using UnityEngine;

/// <summary>
/// Third-person main camera: orbits around the player with the mouse.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/Orbit Camera")]
public class OrbitCamera : MonoBehaviour {
	public static bool downSight;
	public static Quaternion rotation = Quaternion.identity;
	public bool startThirdPerson = true;
	public Transform target;
	public float distance = 4.0f;
	public float yMinLimit = -20.0f;
	public float yMaxLimit = 80.0f;
	private float x;
	private float y;
	private FPSPlayer player;

	public virtual void Start ()
	{
		player = (FPSPlayer)FindObjectOfType(typeof(FPSPlayer));
		if (target == null)
			target = player.transform;
		rotation = transform.rotation;
		x = Mathf.Atan2(transform.forward.x, transform.forward.z) * Mathf.Rad2Deg;
		y = -Mathf.Asin(transform.forward.y) * Mathf.Rad2Deg;
	}

	public virtual void LateUpdate ()
	{
		if (Screen.lockCursor)
		{
			x += Input.GetAxis("Mouse X") * GameStatus.mouseSensitivityX;
			y -= Input.GetAxis("Mouse Y") * GameStatus.mouseSensitivityY;
			if (y < yMinLimit)
				y = yMinLimit;
			if (y > yMaxLimit)
				y = yMaxLimit;
		}
		// Down sight: set when Zoom is pressed, cleared when it is released; PlayerAnimation may clear it in between
		if (Screen.lockCursor && Input.GetButtonDown("Zoom") && player.currentWeapon != 0)
			downSight = true;
		else if (Input.GetButtonUp("Zoom"))
			downSight = false;
		transform.rotation = Quaternion.Euler(y, x, 0);
		transform.position = target.position + transform.rotation * new Vector3(0, 0, -distance);
		rotation = transform.rotation;
	}
}
