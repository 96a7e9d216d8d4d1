/*
 * Leaves a blood pool under a rigidbody that has come to rest. Update starts Drop while the origin
 * moves slower than 0.14; Drop waits, casts a ray down, spawns the prefab facing the hit surface
 * (or straight down if nothing is hit) and hands its Projector back to Update, which grows it.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Blood Pool")]
public class BloodPool : MonoBehaviour	{
public Transform bloodPoolPrefab;
public Rigidbody bloodPoolOrigin;
public float delay = 2.0f;
public float bleedingTime = 10.0f;
public float finalSize = 1.0f;
public float raycastDistance = 50.0f;
public LayerMask raycastLayerMask;

bool stopped;
bool used;
Projector projector;
float bVelocity;
float size;

public virtual void Update() {
	if (bloodPoolOrigin!=null){
		if (bloodPoolOrigin.velocity.magnitude<0.14f){
			stopped=true;
			// Drop is started on each still frame until a pool exists; the recheck of used after
			// the wait lets only the first one to finish spawn a pool.
			if (!used)
				StartCoroutine(Drop());
			else{
				// Eases toward size over roughly bleedingTime seconds; once the body moves, size
				// is overwritten with the current size, so growth stops there.
				float tSize=Mathf.SmoothDamp(projector.orthographicSize, size, ref bVelocity, bleedingTime);
				projector.orthographicSize=tSize;
			}
			return;
		}
	}
	stopped=false;
	if (used)
		size=projector.orthographicSize;
}

public virtual IEnumerator Drop(){
	yield return new WaitForSeconds(delay);
	if (bloodPoolOrigin!=null&&!used&&stopped&&GameStatus.projectorsAllowed){
		Vector3 dropPosition=bloodPoolOrigin.transform.position;
		Quaternion dropRotation=Quaternion.FromToRotation(Vector3.forward, -Vector3.up);
		Transform droppedPool=null;
		
		RaycastHit hit;
		if (Physics.Raycast(dropPosition, -Vector3.up, out hit, raycastDistance, raycastLayerMask.value)){			
			Quaternion rotation=Quaternion.FromToRotation(Vector3.forward, -hit.normal);
			droppedPool=(Transform)Instantiate(bloodPoolPrefab, hit.point, rotation);
		}
		else {
			droppedPool=(Transform)Instantiate(bloodPoolPrefab, dropPosition, dropRotation);
		}
		//Just a visual effect
		droppedPool.Rotate(Vector3.forward, UnityEngine.Random.Range(0, 360));
		projector=(Projector)droppedPool.gameObject.GetComponentInChildren(typeof(Projector));
		size=finalSize;
		
		GameStatus.projectors++;
		used=true;
	}
}
}
