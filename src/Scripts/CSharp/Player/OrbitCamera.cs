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

	public virtual void Start ()
	{
		if (target == null)
			target = ((FPSPlayer)FindObjectOfType(typeof(FPSPlayer))).transform;
		rotation = transform.rotation;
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
		transform.rotation = Quaternion.Euler(y, x, 0);
		transform.position = target.position + transform.rotation * new Vector3(0, 0, -distance);
		rotation = transform.rotation;
	}
}
