/*
 * Spent shell that destroys itself after life seconds and plays its audio source on impacts faster
 * than 2 units per second.
 */
using UnityEngine;
using System;
 
[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Empty Hull")]
[RequireComponent (typeof (Rigidbody))]
public class EmptyHull : MonoBehaviour {	
 
	public float life = 20.0f;
	
	public virtual void Start (){
		Invoke("Kill", life);
	}	
	public virtual void OnCollisionEnter (Collision collision){
		if(collision.relativeVelocity.magnitude > 2 && audio)
			audio.Play();
	}	
	public virtual void Kill (){
		Destroy(gameObject);
	}
}
