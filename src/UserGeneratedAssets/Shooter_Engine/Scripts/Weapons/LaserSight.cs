/*
 * Draws a laser line forward from this transform to the first hit within range, or to the range
 * limit, and toggles it with the LaserSight button.
 */
using UnityEngine;
using System;

[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Laser Sight")]
public class LaserSight : MonoBehaviour {
	
	 public LineRenderer lineRenderer;
     public float range = 50.0f;
     public LayerMask raycastMask = -1;

	private Vector3 laserSightTarget;
	
	public virtual void Start (){
		laserSightTarget = transform.position;		
		// The line renderer must be assigned and has two points: muzzle and target.
		lineRenderer.SetVertexCount(2);
	}
	public virtual void LateUpdate (){
		
		Vector3 d = transform.TransformDirection(Vector3.forward);
		RaycastHit hit; hit = new RaycastHit();
		// With no hit, the end sits exactly range units along the forward direction.
		if (Physics.Raycast(transform.position, d, out hit, range, raycastMask.value))
			laserSightTarget = hit.point;
		else
			laserSightTarget = transform.position + d * range;
		
		// Positions update even while the line is hidden, so re-enabling it shows the current
		// target at once.
		lineRenderer.SetPosition(0, transform.position);
		lineRenderer.SetPosition(1, laserSightTarget);	
		
		if (Input.GetButtonDown("LaserSight"))		
			lineRenderer.enabled = !lineRenderer.enabled;	

	}
}
