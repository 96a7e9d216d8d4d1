/*
 * Deals melee damage, knockback and a random sound when a trigger collider touches another
 * object's hierarchy. A strike needs either an FPSPlayer on this root with Fire1 held, or an
 * AnimalAI on this root whose attack flag is set. Continuous strikes repeat from OnTriggerStay, at
 * most once per strikeInterval.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Strike")]
public class MeleeStrike : MonoBehaviour {
        
	 public AudioClip[] sounds;
	 public float damage = 10.0f;
	 public float force = 5.0f;
	 public bool continuous;
	 public float strikeInterval = 1.0f;
	 public bool strikeFriends;

	private FPSPlayer player;
	private AnimalAI animalAI;

	/// <summary>
	/// Gates strikes; only continuous mode holds it across a wait.
	/// </summary>
	private bool busy;

	public virtual void Start () {
		player = (FPSPlayer)transform.root.GetComponent(typeof(FPSPlayer));
		animalAI = (AnimalAI)transform.root.GetComponent(typeof(AnimalAI));
	}
	public virtual void OnTriggerEnter (Collider coll){		
		if (!continuous)
			StartCoroutine(Strike(coll));
	}
	/// <summary>
	/// This runs every physics step while touching; the busy flag turns those calls into one strike
	/// per strikeInterval.
	/// </summary>
	public virtual void OnTriggerStay (Collider coll){		
		if (continuous)
			StartCoroutine(Strike(coll));		
	}	
	public virtual IEnumerator Strike (Collider col){		

		// Skips hits on its own hierarchy.
		if (!busy && col.transform.root != transform.root 
		&& ((player != null && Input.GetButton("Fire1"))
		|| (animalAI != null && animalAI.attack))){
			
			busy = true;
			
			// Friends are objects whose root has the same layer as this root; force and sound
			// still apply to them.
			if (strikeFriends || (!strikeFriends && col.transform.root.gameObject.layer != transform.root.gameObject.layer))
				col.transform.SendMessageUpwards("ApplyDamage", damage, SendMessageOptions.DontRequireReceiver);

			if (col.attachedRigidbody){
				var myStrikeDirection = transform.forward;
				col.attachedRigidbody.AddForce(myStrikeDirection * force, ForceMode.Impulse);
			}

			if (sounds.Length > 0) {
				audio.clip = sounds[UnityEngine.Random.Range(0, sounds.Length)];
				audio.Play();
			}

			if (continuous)
				yield return new WaitForSeconds(strikeInterval);

			// In non-continuous mode this runs in the same call, so each trigger entry strikes
			// once.
			busy = false;
		}
	}
}
