/*
 * Fires a gun by spawning bullet prefabs and ejected shell rigidbodies, keeps ammo as a loaded
 * clip plus spare clips, and drives flash, particle and sound effects. Fire is called from outside
 * and gates each shot by fire mode, fire rate, ammo and the busy flag. FireOneShot records the
 * frame it fired in. LateUpdate compares that frame with the current one to show or hide effects
 * and to count shots in the current trigger hold, and it grows or shrinks the spread while Fire1
 * is held or released. Reload runs as a coroutine that holds busy for reloadTime.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Weapon/Bullet Machine Gun")]
public class BulletMachineGun : MonoBehaviour {
	
	 public string weaponName;
	 /// <summary>
	 /// Every non-null entry is spawned on each shot, and each gets its own random spread.
	 /// </summary>
	 public GameObject[] bullet = new GameObject[1];
	
	 public Light lightFlash;
	 public Renderer muzzleFlash;
	 public GameObject particleEffect;

	 public AudioClip shotNearSound;
	 public AudioClip shotFarSound;
	 /// <summary>
	 /// Main-camera distance at which the near shot clip gives way to the far one.
	 /// </summary>
	 public float farSoundStartDist = 6;
	 public AudioClip emptySound;
	 public AudioClip reloadSound;

	 public FireMode fireMode = FireMode.Auto;
	 public bool switchModes = true;
	 public float fireRate = 0.1f;
	 public int bulletsPerClip = 30;
	 public int clips = 20;
	 public float reloadTime = 2;
	 /// <summary>
	 /// Loaded rounds at Start; with the default of 0, the first Fire call starts a reload.
	 /// </summary>
	 public int startBullets = 0;
	
	 public Transform sightTarget;
	 public Texture scopeTexture;
	 public float scopeFOV = 7.5f;

	 public Transform throwPos;
	 public Rigidbody emptyHull;
	 public float hullSpeed = 3.0f;
	 public float hullTorque = 15.0f;
	 public Transform leftArmPos;

	 public float baseInaccuracy = 0.5f;
	 public float inaccuracyIncreaseOverTime = 0.03f;
	 public float maximumInaccuracy = 2;
	 /// <summary>
	 /// Current spread, kept between baseInaccuracy and maximumInaccuracy by LateUpdate.
	 /// </summary>
	 public float triggerTime;

	[HideInInspector]
	public bool inScope;
	
	private Rigidbody r;
	private CharacterController c;
	/// <summary>
	/// Frames with a shot during the current Fire1 hold; Fire reads it to end single and burst
	/// modes, and releasing Fire1 resets it.
	/// </summary>
	private int count;
	private int bulletsLeft;
	private float nextFireTime;
	/// <summary>
	/// Frame number of the last shot; LateUpdate shows effects only in that frame.
	/// </summary>
	private int m_LastFrameShot = -1;
	private bool effectActive;
	/// <summary>
	/// True while Reload waits; it blocks firing and a second reload.
	/// </summary>
	private bool busy;
	/// <summary>
	/// Resting local rotation, restored after each spread jitter.
	/// </summary>
	private Quaternion currentRotation;
	private bool emptyAudio;
	private float vol;

	public virtual void Start () {	

		// The first Rigidbody and CharacterController under the root let ejected shells inherit
		// the carrier's motion.
		r = (Rigidbody)transform.root.GetComponentInChildren(typeof(Rigidbody));
		c = (CharacterController)transform.root.GetComponentInChildren(typeof(CharacterController));

		currentRotation = transform.localRotation;
		bulletsLeft = startBullets;
		triggerTime = baseInaccuracy;
		vol = audio.volume;		
	}
	public virtual void LateUpdate (){

		//Firemode switching
		if (switchModes)
			if (Input.GetButtonDown("BurstMode"))
				switch(fireMode){
					// Each BurstMode press cycles Single to Burst to Auto and back to Single.
					case FireMode.Single:
						fireMode = FireMode.Burst;
					break;
					case FireMode.Burst:	
						fireMode = FireMode.Auto;
					break;
					case FireMode.Auto:
						fireMode = FireMode.Single;
					break;
				}		

		//Effects
		if (m_LastFrameShot == Time.frameCount){
			
			// Rises by one per frame in which a shot happened, not per bullet prefab.
			count++;

			if(lightFlash != null)
				lightFlash.enabled = true;	
			if(particleEffect != null)
				SetSpecialEffectActive(true);
			if(muzzleFlash != null){
				muzzleFlash.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.value * 360, Vector3.forward);
				muzzleFlash.enabled = true;
			}
			// Exactly one clip plays: the near one within farSoundStartDist of the main camera,
			// the far one beyond it.
			if(shotNearSound != null)
				if(Vector3.Distance(Camera.main.transform.position, transform.position) <= farSoundStartDist){				
					audio.clip = shotNearSound;
					audio.volume = vol;					
					audio.Play();
				}
			if(shotFarSound != null)
				if(Vector3.Distance(Camera.main.transform.position, transform.position) > farSoundStartDist){				
					audio.clip = shotFarSound;
					audio.volume = vol;					
					audio.Play();
				}

		}else{
			if(lightFlash != null)
				lightFlash.enabled = false;
			if(particleEffect != null)
				SetSpecialEffectActive(false);		
			if(muzzleFlash != null)
				muzzleFlash.enabled = false;
		}		

		//Inaccuracy
		if (Screen.lockCursor && Input.GetButton("Fire1")){
			
			// From the base 0.5, adding 0.03 each frame reaches the cap of 2 after 50 held frames.
			triggerTime += inaccuracyIncreaseOverTime;

			if(triggerTime >= maximumInaccuracy)
				triggerTime = maximumInaccuracy;	
			
			// emptyAudio limits the empty click to once per hold; releasing Fire1 clears it.
			if (bulletsLeft == 0 && !busy && !emptyAudio){
				if (emptySound != null)
					audio.PlayOneShot(emptySound, vol * 0.3f);
				emptyAudio = true;
			}
			
		}else{
			// Recovery is three times faster: 0.09 per frame brings 2 back to 0.5 in about 17
			// frames.
			triggerTime -= inaccuracyIncreaseOverTime * 3;
			
			if (triggerTime <= baseInaccuracy)
				triggerTime = baseInaccuracy;			
		}
		if (Screen.lockCursor && Input.GetButtonUp("Fire1")){
			count = 0;
			
			if (bulletsLeft == 0 && !busy && emptyAudio)
				emptyAudio = false;
		}

	}
	public virtual void Fire (){
		// If the clip is empty but clips remain, Reload sets busy before its first wait, so the
		// !busy branch below skips the shot.
		if (bulletsLeft == 0 && clips > 0)
			StartCoroutine(Reload());
		if (bulletsLeft == 0 && clips == 0)
			SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
		else if (!busy){		
			// Single mode stops after one shot frame per hold and burst after three; both report
			// GunIsEmpty up the hierarchy.
			if (fireMode == FireMode.Single)
			if (count >= 1){
				SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
				return;
			}		
			if (fireMode == FireMode.Burst)
			if (count >= 3){		
				SendMessageUpwards("GunIsEmpty", SendMessageOptions.DontRequireReceiver);
				return;
			}
						
			if (!(Time.time > nextFireTime && bulletsLeft != 0))
				return;
		
			FireOneShot();
			// Shots need Time.time past nextFireTime; at fireRate 0.1 that is at most ten per
			// second.
			nextFireTime = Time.time + fireRate;
		}
	}
	public virtual void FireOneShot (){		
		
		for (int i = 0; i < bullet.Length; i++) {
			if (bullet[i] != null){
                				
				// Each axis turns by a random amount in ±0.5 × triggerTime degrees: ±0.25 at the
				// base spread, ±1 at the cap of 2.
				transform.Rotate(UnityEngine.Random.Range(-0.5f, 0.5f) * triggerTime, UnityEngine.Random.Range(-0.5f, 0.5f) * triggerTime, 0);			
				GameObject o = (GameObject)Instantiate(bullet[i], transform.position, transform.rotation);
                transform.localRotation = currentRotation;
			}
		}

		if(emptyHull != null){
			// throwPos must be set whenever emptyHull is.
			Rigidbody h = (Rigidbody)Instantiate(emptyHull, throwPos.position, throwPos.rotation);

			// The shell takes the carrier's velocity at throwPos plus 0.9 to 1.1 × hullSpeed along
			// throwPos's forward axis, which is 2.7 to 3.3 with the default of 3.
			if(r != null)
				h.velocity = r.GetPointVelocity(throwPos.position) + throwPos.TransformDirection(0, 0, UnityEngine.Random.Range(0.9f, 1.1f) * hullSpeed);
			else if(c != null)
				h.velocity = c.velocity + throwPos.TransformDirection(0, 0, UnityEngine.Random.Range(0.9f, 1.1f) * hullSpeed);
			else
				h.velocity = throwPos.TransformDirection(0, 0, UnityEngine.Random.Range(0.9f, 1.1f) * hullSpeed);
				
			// With the default torque of 15, the spin is capped at 22.5 and started at 7.5 to 22.5
			// around the local y axis.
			h.maxAngularVelocity = hullTorque * 1.5f;
			h.AddRelativeTorque(0, -UnityEngine.Random.Range(0.5f, 1.5f) * hullTorque, 0);
			// Keeps the shell from colliding with the shooter's root collider.
			Physics.IgnoreCollision(h.collider, transform.root.collider);
		}
		
		// One round per call, however many prefabs were spawned.
		bulletsLeft--;
		m_LastFrameShot = Time.frameCount;		
	
	}
	public virtual void SetSpecialEffectActive (bool on){        
		// Emitters are changed only when the requested state differs from the cached one, so
		// per-frame calls cost nothing.
		if (on != effectActive){
            
			Component[] particleEmitters = particleEffect.GetComponentsInChildren(typeof(ParticleEmitter));
			for (int i = 0;i < particleEmitters.Length; i++)
				((ParticleEmitter)particleEmitters[i]).emit = on;

			effectActive = on;
		}
	}
	public virtual IEnumerator Reload (){	

		// Needs a clip that is not full, a spare clip, and no reload already running.
		if (bulletsLeft < bulletsPerClip && clips > 0 && !busy){		
			busy = true;

			SendMessageUpwards("Reloading", reloadTime, SendMessageOptions.DontRequireReceiver);
			if (reloadSound != null)
				audio.PlayOneShot(reloadSound, vol * 0.4f);
			
			yield return new WaitForSeconds(reloadTime);
			// The clip is set to full rather than topped up, and one spare clip is used whatever
			// the leftover count.
			clips--;
			bulletsLeft = bulletsPerClip;
			busy = false;
		}
	}
	/// <summary>
	/// Clears busy, since switching weapons can leave a reload coroutine unfinished.
	/// </summary>
	public virtual void WeaponChanged (){ busy = false; }
	public virtual void ShowOptics (){ if (scopeTexture != null) inScope = true; }
	public virtual void HideOptics (){ if (scopeTexture != null) inScope = false; }
	/// <summary>
	/// When the clip is empty, clips remain and the object is active, it returns the count
	/// formatted with the "*" pattern instead of the number.
	/// </summary>
	[DuckTyped()]
	public virtual object GetBulletsLeft (){ if (bulletsLeft == 0 && clips > 0 && gameObject.active) return bulletsLeft.ToString("*"); return bulletsLeft; }  
	public virtual int GetClips (){ return clips; }
}
