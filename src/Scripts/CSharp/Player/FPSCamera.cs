using UnityEngine;

/// <summary>
/// First-person main camera: mouse look (the player turns, the camera pitches),
/// head bob while the player moves and looking down the sight with the Zoom button.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/FPS Camera")]
public class FPSCamera : MonoBehaviour {
	public static bool downSight;
	public Vector2 headBobDistance = new Vector2(0.05f, 0.05f);
	public float headBobSpeed = 10.0f;
	public float minimumY = -60.0f;
	public float maximumY = 60.0f;
	private FPSPlayer player;
	private Vector3 restPosition;
	private float rotationY;
	private float bobTime;
	private bool opticsShown;

	public virtual void Start ()
	{
		player = (FPSPlayer)FindObjectOfType(typeof(FPSPlayer));
		restPosition = transform.localPosition;
	}

	public virtual void Update ()
	{
		if (player == null)
			return;

		// Mouse look
		if (Screen.lockCursor)
		{
			player.transform.Rotate(0, Input.GetAxis("Mouse X") * GameStatus.mouseSensitivityX, 0);
			rotationY += Input.GetAxis("Mouse Y") * GameStatus.mouseSensitivityY;
			if (rotationY < minimumY)
				rotationY = minimumY;
			if (rotationY > maximumY)
				rotationY = maximumY;
			transform.localRotation = Quaternion.Euler(-rotationY, 0, 0);
		}

		// Head bob
		if (player.rigidbody != null && player.rigidbody.velocity.magnitude > 0.6f)
		{
			bobTime += Time.deltaTime * headBobSpeed;
			float swing = (float)System.Math.Sin(bobTime);
			transform.localPosition = restPosition + new Vector3(swing * headBobDistance.x, Mathf.Abs(swing) * headBobDistance.y, 0);
		}
		else
		{
			bobTime = 0;
			transform.localPosition = restPosition;
		}

		// Down sight: set when Zoom is pressed, cleared when it is released; FPSAnimation may clear it in between
		if (Screen.lockCursor && Input.GetButtonDown("Zoom") && player.currentWeapon != 0)
			downSight = true;
		else if (Input.GetButtonUp("Zoom"))
			downSight = false;
		if (downSight != opticsShown)
		{
			opticsShown = downSight;
			player.BroadcastMessage(downSight ? "ShowOptics" : "HideOptics", SendMessageOptions.DontRequireReceiver);
		}
	}
}
