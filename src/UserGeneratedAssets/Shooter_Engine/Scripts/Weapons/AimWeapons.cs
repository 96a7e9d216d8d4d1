using UnityEngine;

/// <summary>
/// While on, the weapon looks at the camera's aim target; otherwise it keeps its own rotation.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Aim Weapons")]
public class AimWeapons : MonoBehaviour {
	[HideInInspector]
	public bool on;
	private Quaternion restRotation;

	public virtual void Start ()
	{
		restRotation = transform.localRotation;
	}

	public virtual void LateUpdate ()
	{
		Vector3 direction = CameraAimTargets.aimTargetPos - transform.position;
		if (on && direction.sqrMagnitude > 0)
			transform.rotation = Quaternion.LookRotation(direction);
		else
			transform.localRotation = restRotation;
	}
}
