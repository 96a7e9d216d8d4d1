/*
 * Like DetonatorDamage, applies area damage and force once at Start, but a linecast from the blast
 * to each collider's transform picks the amount. If anything on obstacleLayerMask lies between
 * them, the reduced invisibleDamage and invisibleForce are used in place of explosionDamage and
 * explosionForce.
 */
using UnityEngine;
using System; 

[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Detonator Damage Check Visibility")]
public class DetonatorDamageCheckVisibility : MonoBehaviour {					
    
    public float explosionRadius = 5.0f;
	public float explosionDamage = 250.0f;
    public float invisibleDamage = 15.0f;
    public bool addForce = true;
	public float explosionForce = 3500.0f;
    public float invisibleForce = 350.0f;
    public LayerMask explosionLayerMask = -1;
    public LayerMask obstacleLayerMask = 1;
		
	public virtual void Start () {
		
		Vector3 p = transform.position;
		
		//damage
        Collider[] colliders = Physics.OverlapSphere(p, explosionRadius, explosionLayerMask);
		for (int i = 0; i < colliders.Length; i++){
			
			// The line ends at the collider's transform position, not its nearest point, so a
			// partly covered object counts by where its pivot sits.
			if (Physics.Linecast (p, colliders[i].transform.position, obstacleLayerMask)){
				Vector3 c = colliders[i].ClosestPointOnBounds(p);
				float d = Vector3.Distance(c, p);         
				// Same linear falloff: with radius 5, a point 4 away gets 0.2 × 15 = 3 when
				// blocked, or 0.2 × 250 = 50 in the open.
				float hitValue = 1.0f - Mathf.Clamp01(d / explosionRadius);
				hitValue *= invisibleDamage;
				colliders[i].SendMessageUpwards("ApplyDamage", hitValue, SendMessageOptions.DontRequireReceiver);
			
			}else{
				Vector3 c = colliders[i].ClosestPointOnBounds(p);
				float d = Vector3.Distance(c, p);         
				float hitValue = 1.0f - Mathf.Clamp01(d / explosionRadius);
				hitValue *= explosionDamage;
				colliders[i].SendMessageUpwards("ApplyDamage", hitValue, SendMessageOptions.DontRequireReceiver);
			}
		}	

		//force
		if (addForce){
		
			// A second overlap and linecast pass, so damage receivers that move or destroy objects
			// can change which bodies get pushed.
			colliders = Physics.OverlapSphere(p, explosionRadius, explosionLayerMask); 
			for (int i = 0; i < colliders.Length; i++)
				
				if (Physics.Linecast (p, colliders[i].transform.position, obstacleLayerMask)){
					if (colliders[i].rigidbody)
						colliders[i].rigidbody.AddExplosionForce(invisibleForce, p, explosionRadius, 3.0f);
				}else
					if (colliders[i].rigidbody)
						colliders[i].rigidbody.AddExplosionForce(explosionForce, p, explosionRadius, 3.0f);
		}
	}
}
