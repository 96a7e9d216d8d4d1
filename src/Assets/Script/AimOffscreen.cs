/*
 * While the renderer is off camera, turns aimObject toward the target each frame with random
 * jitter, and restores its saved local rotation when it becomes visible again.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Enemy/AimOffscreen")]

public class AimOffscreen : MonoBehaviour {
	public Transform aimObject;
	public float inaccuracy = 4f;
	
	public bool usePlayerAsTarget;
	public Transform target;
	
	private Quaternion originalRotation;
	private bool invisible;
	
	public void Start () {
		originalRotation = aimObject.localRotation;
		if(usePlayerAsTarget)
			target = GameObject.FindWithTag("Player").transform;
	}
	
	public void LateUpdate () {	
		if(target == null)
			return;
		
		if(invisible){

			aimObject.LookAt(target);
				
			// Each axis gets up to ±0.2 × inaccuracy degrees, so the default 4 allows up to 0.8
			// degrees of pitch and yaw per frame.
			aimObject.Rotate(Random.Range(-0.2f, 0.2f)*inaccuracy,Random.Range(-0.2f, 0.2f)*inaccuracy, 0);
		}
	}
	
	public void OnBecameInvisible(){
		invisible = true;
	}
	
	public void OnBecameVisible(){
		invisible = false;
		aimObject.localRotation = originalRotation;
	}
}
