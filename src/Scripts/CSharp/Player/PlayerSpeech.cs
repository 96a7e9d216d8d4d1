using UnityEngine;
using System.Collections;

/// <summary>
/// Handles all player speech based on various conditions.
/// </summary>
[AddComponentMenu("Shooter Engine/Player/Player Speech")]
public class PlayerSpeech : MonoBehaviour {
	
	/// <summary>
	/// Radius that detects nearby enemies.
	/// </summary>
	public float seekRange = 30;
	
	/// <summary>
	/// Distance at which the player will stop and 
	/// start speaking to a friend.
	/// </summary>
	public float conversationDistance = 4;
	
	/// <summary>
	/// Distance at which a friend is detected/lost.
	/// </summary>
	public float friendLostDistance = 30;
	
	/// <summary>
	/// A list of sounds to play at the start of the level with identical priority.
	/// </summary>
	public AudioClip[] atLevelStartSound;
	
	/// <summary>
	/// The delay before the sounds in the list start playing.
	/// </summary>
	public float atLevelStartDelay = 1;
	
	/// <summary>
	/// A list of sounds to play when the player enters a trigger with identical priority.
	/// </summary>
	public AudioClip[] triggeredSound;
	
	/// <summary>
	/// A list of sounds to play when the player tries to 
	/// open a door but doesn't have the correct key with identical priority.
	/// </summary>
	public AudioClip[] noKeySound;
	
	/// <summary>
	/// A list of sounds to play when the player collects health with maximum priority.
	/// </summary>
	public AudioClip[] getHealthSound;
	
	/// <summary>
	/// A list of sounds to play when the player collects a life with maximum priority.
	/// </summary>
	public AudioClip[] getLifeSound;
	
	/// <summary>
	/// A list of sounds to play when the player collects an item with maximum priority.
	/// </summary>
	public AudioClip[] getItemSound;
	
	/// <summary>
	/// A list of sounds to play when a friend is detected with identical priority.
	/// </summary>
	public AudioClip[] friendDetectionSound;
	
	/// <summary>
	/// A list of sounds to play when a friend is within hear
	/// distance (up to conversationDistance) with identical priority.
	/// </summary>
	public AudioClip[] conversationSound;
	
	/// <summary>
	/// The minimum conversation "cooldown" time.
	/// </summary>
	public float conversationInterval = 10;
	
	/// <summary>
	/// A list of sounds to play when an enemy is detected (almost) with identical priority.
	/// </summary>
	public AudioClip[] enemyDetectionSound;
	public float enemyDetectionInterval = 10;
	
	/// <summary>
	/// A list of sounds to play when an enemy is seen in the sights of 
	/// the player's weapon (rather than isDetected) with identical priority.
	/// </summary>
	public AudioClip[] inSightSound;
	public float inSightInterval = 10;
	
	/// <summary>
	/// A list of sounds to play when a shot is being fired at an enemy with identical priority.
	/// </summary>
	public AudioClip[] shootSound;
	public float shootInterval = 10;
	
	/// <summary>
	/// A list of sounds to play when a shot is being fired at a friend with identical priority.
	/// </summary>
	public AudioClip[] friendlyShootSound;
	public float friendlyShootInterval = 2;
	
	/// <summary>
	/// A list of sounds to play when a friend has been lost for a while with identical priority.
	/// </summary>
	public AudioClip[] friendSearchSound;
	public float friendSearchInterval = 30;
	
	/// <summary>
	/// A list of sounds to play when an enemy has been lost for a while with identical priority.
	/// </summary>
	public AudioClip[] enemySearchSound;
	public float enemySearchInterval = 30;
	
	/// <summary>
	/// A list of sounds to play when the enemy
	/// that was detected has been defeated with identical priority.
	/// </summary>
	public AudioClip[] currEnemyDeadSound;
	public float currEnemyDeadInterval = 10;
	
	/// <summary>
	/// A list of sounds to play when an enemy has been defeated,
	/// as long as it's not the enemy that was detected. Identical
	/// priority.
	/// </summary>
	public AudioClip[] enemyDeadSound;
	public float enemyDeadInterval = 10;
	
	/// <summary>
	/// LayerMask to use for raycasting.
	/// </summary>
	public LayerMask layerMask = -1;
	
	/// <summary>
	/// Used in conjunction with the cooldown timers.
	/// </summary>
	private float conversationTimer;
	private float enemyDetectionTimer = -1;
	private float inSightTimer = -1;
	private float shootTimer = -1;
	private float friendlyShootTimer = -1;
	private float friendSearchTimer;
	private float enemySearchTimer;
	private float currEnemyDeadTimer = -1;
	private float enemyDeadTimer = -1;
	
	/// <summary>
	/// Used to determine if the friend was detected or not.
	/// </summary>
	private bool friendDetected = false;
	
	[HideInInspector]
	public bool wasDetected = false;
	private bool playing;
	private bool played;
	private bool aim;
	private bool shoot;
	
	private Transform friend;
	private Transform enemy;
	private Transform currentEnemy;
	private FPSPlayer player;
	private FPSAnimation fpsAnim;
	private PlayerAnimation playerAnim;
	private Transform playerObject;
	
	private float vol;
	
	/// <summary>
	/// Called at object creation.
	/// </summary>
	public void Start() {
		
		player = (FPSPlayer)GetComponent(typeof(FPSPlayer));
		fpsAnim = (FPSAnimation)GetComponent(typeof(FPSAnimation));
		playerAnim = (PlayerAnimation)GetComponent(typeof(PlayerAnimation));
		playerObject = GameObject.FindWithTag("Player").transform;
		vol = audio.volume;
		
		//check for a friend at the start of the level
		if(FindClosestFriend() != null)
			friendDetected = true;
		
		//speak at the start of the level
		if(atLevelStartSound.Length != 0)
			StartCoroutine(MaySpeak(atLevelStartSound, atLevelStartDelay));
		
	}
	
	/// <summary>
	/// Called once per frame.
	/// </summary>
	public void Update() {
		
		//find a valid enemy and friend, if there are any.
		if(FindClosestEnemy() != null)
			enemy = FindClosestEnemy().transform;
		if(FindClosestFriend() != null)
			friend = FindClosestFriend().transform;
		
		//calculate the distance to the enemy except if none can be detected
		float distanceToEnemy = 0;
		if(enemy != null)
			distanceToEnemy = Vector3.Distance(playerObject.position, enemy.position);
			
		//we need this because weapons use different animations
		aim = (fpsAnim != null) ? fpsAnim.aim : playerAnim.aim;
		shoot = (fpsAnim != null) ? fpsAnim.shoot : playerAnim.shoot;
		
		//determine if the enemy has gone out of range or is dead.
		if(wasDetected && enemy == null) {
			if(distanceToEnemy < seekRange && enemy == currentEnemy &&
				currEnemyDeadSound.Length != 0 && Time.time > currEnemyDeadTimer) {
				StartCoroutine(MaySpeak(currEnemyDeadSound, 0.5f));
				currEnemyDeadTimer = Time.time + Random.Range(0.75f, 1.25f) * currEnemyDeadInterval;
			} else if(distanceToEnemy < seekRange
				&& enemyDeadSound.Length != 0 && Time.time > enemyDeadTimer) {
				StartCoroutine(MaySpeak(enemyDeadSound, 0.5f));
				enemyDeadTimer = Time.time + Random.Range(0.75f, 1.25f) * enemyDeadInterval;
			}
			wasDetected = false;
		}
		
		//handle lost friend detection
		if(friend == null || !friend.gameObject.active)
			friendDetected = false;
		else {
			var	distanceToFriend = Vector3.Distance(playerObject.position, friend.position);
			if(distanceToFriend > friendLostDistance)
				friendDetected = false;
			
			//start talking if the friend is close and we have sounds and can't see an enemy
			if(conversationSound.Length != 0
				&& !CanSeeTarget(enemy, seekRange)
				&& distanceToFriend < conversationDistance) {
				
				//we need to do this because we use SendMessage in FriendlyAI
				conversationTimer += Time.deltaTime;
				if(conversationTimer > conversationInterval && !played) {
					var convoIndex = Random.Range(0, conversationSound.Length);
					StartCoroutine(IndexedSpeak(conversationSound[convoIndex], 0));
					//tell the friend that's speaking that we are in the conversation
					if(((FriendlyAI)friend.transform.root.GetComponent(typeof(FriendlyAI))))
						((FriendlyAI)friend.transform.root.GetComponent(typeof(FriendlyAI))).
							Conversation(convoIndex, conversationSound[convoIndex].length);
					played = true;
				}
			} else {
				conversationTimer = 0;
				played = false;
			}
			
			//handle friend lost and friend detected
			if(CanSeeTarget(friend, friendLostDistance)) {
				if(friendDetectionSound.Length != 0 && !friendDetected) {
					//whenever we greet our friend
					StartCoroutine(MaySpeak(friendDetectionSound, 0.5f));
					friendDetected = true;
				}
			} else if(friendSearchSound.Length != 0 && friendDetected) {
				friendSearchTimer += Time.deltaTime;
				if(friendSearchTimer > friendSearchInterval) {
					StartCoroutine(MaySpeak(friendSearchSound, 0.5f));
					friendSearchTimer = 0;
				}
			}
		}
		
		//don't run this part of the code if we're in third person
		if(player.currentWeapon != 0) {
			//get the current weapon sight transform
			var sight = player.weapon[player.currentWeapon].sightTarget;
			//we can't just use sight.forward as that won't work past 180 degrees.
			var forward = player.weapon[player.currentWeapon].sightTarget.forward;
			//cast a ray through the sight forward within range
			var ray = new Ray(sight.position, forward);
			var hit = new RaycastHit();
			if(!CanSeeTarget(enemy, seekRange) && Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask.value)
				&& aim && OrbitCamera.downSight
				&& hit.transform.tag == "Enemy"
				&& inSightSound.Length != 0 && Time.time > inSightTimer) {
				StartCoroutine(MaySpeak(inSightSound, 0.3f));
				inSightTimer = Time.time + Random.Range(0.75f, 1.25f) * inSightInterval;
			}
			
			//handle being shot at
			if(Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask.value) && shoot)
			if(hit.transform.tag == "Enemy") {
				hit.transform.root.SendMessage("OnFire", SendMessageOptions.DontRequireReceiver);
				if(shootSound.Length != 0 && Time.time > shootTimer) {
					StartCoroutine(MaySpeak(shootSound, 0.1f));
					shootTimer = Time.time + Random.Range(0.75f, 1.25f) * shootInterval;
				}
			} else if(hit.transform.tag == "Friend") {
				hit.transform.root.SendMessage("FrendlyFire", SendMessageOptions.DontRequireReceiver);
				if(friendlyShootSound.Length != 0 && Time.time > friendlyShootTimer) {
					StartCoroutine(MaySpeak(friendlyShootSound, 0.1f));
					friendlyShootTimer = Time.time + Random.Range(0.75f, 1.25f) * friendlyShootInterval;
				}
			}
			
		}
		
		//detect enemies
		if(CanSeeTarget(enemy, seekRange)) {
			if(enemyDetectionSound.Length != 0 && !wasDetected && Time.time > enemyDetectionTimer) {
				StartCoroutine(MaySpeak(enemyDetectionSound, 0.5f));
				enemyDetectionTimer = Time.time + Random.Range(0.75f, 1.25f) * enemyDetectionInterval;
				wasDetected = true;
				currentEnemy = enemy;
			}
		} else if(distanceToEnemy < seekRange && enemySearchSound.Length != 0 && enemy != null && wasDetected) {
			enemySearchTimer += Time.deltaTime;
			if(enemySearchTimer > enemySearchInterval) {
				StartCoroutine(MaySpeak(enemySearchSound, 0.5f));
				enemySearchTimer = 0;
			}
		}
		
	}
	
	/// <summary>
	/// Plays a sound when the player enters a trigger.
	/// </summary>
	/// <param name="index">
	/// A <see cref="System.Int32"/>
	/// </param>
	public void TriggeredSound(int index) {
		if(triggeredSound.Length != 0)
			StartCoroutine(IndexedSpeak(triggeredSound[index], 0));
	}
	
	/// <summary>
	/// Plays a sound when the player tries to enter a 
	/// locked door with the wrong key.
	/// </summary>
	public void NoKey() {
		if(noKeySound.Length != 0)
			StartCoroutine(MaySpeak(noKeySound, 1));
	}
	
	/// <summary>
	/// Plays a sound when the player picks up health.
	/// </summary>
	public void GetHealth() {
		if(getHealthSound.Length != 0)
			StartCoroutine(PrioritySpeak(getHealthSound, 1));
	}
	
	/// <summary>
	/// Plays a sound when the player picks up a life.
	/// </summary>
	public void GetLife() {
		if(getLifeSound.Length != 0)
			StartCoroutine(PrioritySpeak(getLifeSound, 1));
	}
	
	/// <summary>
	/// Plays a sound when the player picks up an item.
	/// </summary>
	public void GetItem() {
		if(getItemSound.Length != 0)
			StartCoroutine(PrioritySpeak(getItemSound, 1));
	}
	
	/// <summary>
	/// Picks a random sound from a list of sounds and only
	/// plays it if another sound isn't being played in the list.
	/// </summary>
	/// <param name="sound">
	/// A <see cref="AudioClip[]"/>
	/// </param>
	/// <param name="delay">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <returns>
	/// A <see cref="IEnumerator"/>
	/// </returns>
	public IEnumerator MaySpeak(AudioClip[] sound, float delay) {
		yield return new WaitForSeconds(delay);
		if(!playing) {
			playing = true;
			AudioClip clip = audio.clip = sound[Random.Range(0, sound.Length)];
			audio.loop = false;
			audio.volume = vol;
			audio.Play();
			yield return new WaitForSeconds(audio.clip.length);
			if(audio.clip == clip) playing = false;
		}
	}
	
	/// <summary>
	/// Picks a random sound from a list of sounds and always plays it.
	/// </summary>
	/// <param name="sound">
	/// A <see cref="AudioClip[]"/>
	/// </param>
	/// <param name="delay">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <returns>
	/// A <see cref="IEnumerator"/>
	/// </returns>
	public IEnumerator PrioritySpeak(AudioClip[] sound, float delay) {
		yield return new WaitForSeconds(delay);
		playing = true;
		audio.Stop();
		AudioClip clip = audio.clip = sound[Random.Range(0, sound.Length)];
		audio.loop = false;
		audio.volume = vol;
		audio.Play();
		yield return new WaitForSeconds(audio.clip.length);
		if(audio.clip == clip) playing = false;		//let other sounds play first
	}
	
	/// <summary>
	/// Picks a specified sound and never loops it.
	/// </summary>
	/// <param name="sound">
	/// A <see cref="AudioClip"/>
	/// </param>
	/// <param name="delay">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <returns>
	/// A <see cref="IEnumerator"/>
	/// </returns>
	public IEnumerator IndexedSpeak(AudioClip sound, float delay) {
		yield return new WaitForSeconds(delay);
		playing = true;
		audio.Stop();
		audio.clip = sound;
		audio.loop = false;
		audio.volume = vol;
		audio.Play();
		yield return new WaitForSeconds(audio.clip.length);
		if(audio.clip == sound) playing = false;
	}
	
	/// <summary>
	/// Casts a line between the player and given target object to see if we can hear it.
	/// </summary>
	/// <param name="target">
	/// A <see cref="Transform"/>
	/// </param>
	/// <param name="distanceToTarget">
	/// A <see cref="System.Single"/>
	/// </param>
	/// <returns>
	/// A <see cref="System.Boolean"/>
	/// </returns>
	public bool CanSeeTarget(Transform target, float distanceToTarget) {
		if(target != null && target.gameObject.active) {
			if(Vector3.Distance(playerObject.position, target.position) > distanceToTarget)
				return false;
			else {
				var hit = new RaycastHit();
				return (Physics.Linecast(playerObject.position, target.position, out hit, layerMask.value) && hit.transform == target);
			}
		} else
			return false;
	}
	
	/// <summary>
	/// Finds a visible enemy closest to the player.
	/// </summary>
	/// <returns>
	/// A <see cref="GameObject"/>
	/// </returns>
	public GameObject FindClosestEnemy() {
		GameObject[] gos;
		gos = GameObject.FindGameObjectsWithTag("Enemy");
		GameObject closest = null;
		var distance = Mathf.Infinity;
		var position = playerObject.position;
		foreach(GameObject go in gos) {
			var diff = (go.transform.position - position);
			var thisDistance = diff.sqrMagnitude;
			if(thisDistance < distance && CanSeeTarget(go.transform, seekRange)) {
				closest = go;
				distance = thisDistance;
			}
		}
		return closest;
	}
	
	/// <summary>
	/// Finds a visible friend closest to the player.
	/// </summary>
	/// <returns>
	/// A <see cref="GameObject"/>
	/// </returns>
	public GameObject FindClosestFriend() {
		GameObject[] gos;
		gos = GameObject.FindGameObjectsWithTag("Friend");
		GameObject closest = null;
		var distance = Mathf.Infinity;
		var position = playerObject.position;
		foreach(GameObject go in gos) {
			var diff = (go.transform.position - position);
			var thisDistance = diff.sqrMagnitude;
			if(thisDistance < distance && CanSeeTarget(go.transform, friendLostDistance)) {
				closest = go;
				distance = thisDistance;
			}
		}
		return closest;
	}
	
}
