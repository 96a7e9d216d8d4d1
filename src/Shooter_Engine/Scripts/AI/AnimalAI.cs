/*
 * Drives a Unity creature that patrols waypoints, chases the nearest visible opponent, follows the
 * player when friendly, and plays idle, jump and sound effects. Start sets up the animation clips.
 * It then starts the Patrol and step-sound coroutines and, when pathfinding is on, re-runs
 * FindPoint every 0.2 s. Patrol runs every frame and hands control to Idle, AttackPlayer,
 * GoTogether and SearchPlayer as nested coroutines that suspend it until they finish. Movement
 * goes to a "CharacterMotor" component, found by name and driven through the reflection helpers.
 * FindPath asks a "Seeker" component for a path; PathComplete stores the points, and FindPoint
 * walks through them to set foundPosition. Update runs the jump, fall-damage and idle-animation
 * state on its own, sharing target, command, foundPosition and the playing flag with the
 * coroutines.
 */
using UnityEngine;
using System.Collections;
using Array = UnityScript.Lang.Array;

[System.Serializable]
[RequireComponent(typeof(CharacterController))]
[AddComponentMenu ("Shooter Engine/Enemy/Animal AI")]
public class AnimalAI: MonoBehaviour
{

		/// <summary>
		/// Played when Start finishes and crossfaded back to on landing and when a full-body idle
		/// ends; every use is skipped if the Animation component has no state of this name.
		/// </summary>
		public string locomotionAnim="locomotion";
		public Transform spine;
		public bool useAttackAnim;
		/// <summary>
		/// Each clip is copied into a layer-2 state named clip name + "UpperBody" and mixed from
		/// the spine, so Shoot can play it over the legs.
		/// </summary>
		public AnimationClip[] attackAnim;
		public bool jumpWhenAttack=true;
		public AnimationClip[] jumpAnim;
		/// <summary>
		/// Time offset, in seconds, at which a jump or fall clip starts playing.
		/// </summary>
		public float jumpTimeStart;
		/// <summary>
		/// Seconds airborne without a motor-reported jump before the fall clip starts.
		/// </summary>
		public float fallTimeThreshold=0.4f;
		public AudioClip jumpingSound;
		public float walkSpeed=2.5f;
		public float runSpeed=5.0f;
		public float sightRange=40.0f;
		public float attackRange=20.0f;
		/// <summary>
		/// Maximum angle in degrees between our flat forward and the target direction at which
		/// Shoot may fire.
		/// </summary>
		public float attackAngle=10.0f;	
		/// <summary>
		/// Distance under which AttackPlayer sets attack and tries to Shoot.
		/// </summary>
		public float jumpRange=2.5f;
		public float searchTimeMin=30.0f;
		public float searchTimeMax=60.0f;
		public string waypointsGroupName="Shared";
		/// <summary>
		/// Distance to the current waypoint at which Patrol counts it as reached and idles.
		/// </summary>
		public float pickNextWaypointDistance=2.0f;
		/// <summary>
		/// Horizontal distance at which FindPoint moves on from an intermediate path point.
		/// </summary>
		public float pickNextFoundPosDistance=1.0f;
        /// <summary>
        /// Arrival radius for the last path point; reaching it makes FindPoint stop the creature.
        /// </summary>
        public float maxStop = 3.0f;
		public Transform lookFrom;
		/// <summary>
		/// -1 sets every bit, so CanSeeTarget's line test hits all layers by default.
		/// </summary>
		public LayerMask lookFromLayerMask=-1;
		public AnimationClip[] idleAnim;
		public AudioClip[] idleSounds;
		/// <summary>
		/// When true, idle clips are copied as spine-masked layer-2 states so the locomotion legs
		/// keep running underneath.
		/// </summary>
		public bool idleOnlyUpperBody=true;
		public AudioClip[] walkSounds;
		public AudioClip[] runSounds;
		public AudioClip[] growlSound;
		public float growlInterval=6;
		public AudioClip[] barkSound;
		public float barkInterval=3;
		public AudioClip[] attackSound;
		public float attackInterval=1;
		/// <summary>
		/// Layers that GridProjection's downward ray may hit.
		/// </summary>
		public LayerMask gridProjectionMask;
		public bool usePathfinding=true;
		[HideInInspector]
		public bool wasDetected;
		#region hidden variable
		/// <summary>
		/// Taken from lookFrom's tag; selects which tags FindClosest treats as opponents and
		/// enables following the player.
		/// </summary>
		bool friendly;
		[HideInInspector]
		public bool attack;
		/// <summary>
		/// Candidate list that FindClosest rebuilds on every call.
		/// </summary>
		Array gos = new Array ();
		private Transform target;
		Transform player;
		CharacterController controller;
		HeadLookController headLookControl;
		/// <summary>
		/// "Walk" while a path point is being followed, "Stay" after Stop; FindPath uses it to pick
		/// between foundPosition and the raw destination.
		/// </summary>
		string command = "Stay";
		/// <summary>
		/// Path point currently being steered to; falls back to our own position when no path
		/// remains.
		/// </summary>
		Vector3 foundPosition;
		/// <summary>
		/// Path from the last PathComplete; curpoint indexes it, and curpoint equal to its length
		/// means the end was reached.
		/// </summary>
		Vector3[] points;
		int curpoint;
		bool canSearchAgain = true;
		
		/// <summary>
		/// Copied from the current waypoint each frame and used by Idle as its base wait.
		/// </summary>
		float patrolPauseTime=10;
		/// <summary>
		/// Earliest Time.time for the next Seeker request, which limits requests to one per 0.2 s.
		/// </summary>
		float startPathTimer=0.2f;
		/// <summary>
		/// These timers hold the Time.time after which the next growl, bark or attack is allowed;
		/// -1 lets the first one happen at once.
		/// </summary>
		float growlTimer=-1;
		float barkTimer=-1;
		float attackTimer=-1;
		
		/// <summary>
		/// Update's jump state; jumpSound, injured and dead are latched during a long fall and
		/// acted on at landing.
		/// </summary>
		bool grounded=true;
		bool doJumping;
		bool doWaiting;
		float fallingTimer=0.0f;
		float idleTimer=0.0f;
		bool jumpSound=false;
		bool jump=false;
		bool injured=false;
		bool dead;
		bool waiting;
		bool idle;
		/// <summary>
		/// True while PlaySounds is playing a clip; growl, bark, attack and idle-sound starts check
		/// it so they don't overlap.
		/// </summary>
		bool playing;
		/// <summary>
		/// Audio volume at start; later volumes derive from it because step sounds halve
		/// audio.volume.
		/// </summary>
		float vol;
		#endregion
		#region unityfunctions
		/// <summary>
		/// Returns IEnumerator, so Unity runs it as a coroutine; with pathfinding on it never ends,
		/// refreshing the path point forever.
		/// </summary>
		public IEnumerator Start ()
		{
				
				// Any tag other than these two leaves friendly false.
				if (lookFrom.tag=="Enemy")
					friendly=false;
				else if (lookFrom.tag=="Friend")
					friendly=true;
			
				if (player==null&&GameObject.FindWithTag ("Player"))
						player = GameObject.FindWithTag ("Player").transform;
			
				controller = GetComponent (typeof(CharacterController))as CharacterController;
				headLookControl=GetComponent (typeof(HeadLookController))as HeadLookController;
				// The motor is reached by name and reflection; the creature starts at walking
				// speed.
				Component cm = GetComponent ("CharacterMotor");
				SetMemberValue (cm, "maxForwardSpeed", walkSpeed);
				vol = audio.volume;

				// Each attack clip must already exist under its own name, because its clip is read
				// from that state and re-added under the "UpperBody" name.
				if (attackAnim.Length != 0 && useAttackAnim) {
						foreach	(AnimationClip myAnimationClip in attackAnim) {
								animation.AddClip (animation [myAnimationClip.name].clip, myAnimationClip.name + "UpperBody");
								animation [myAnimationClip.name + "UpperBody"].AddMixingTransform (spine);
								animation [myAnimationClip.name + "UpperBody"].wrapMode = WrapMode.Loop;
								animation [myAnimationClip.name + "UpperBody"].layer = 2;
					
						}
			
				}
			
				if (jumpAnim.Length != 0) {

						foreach (AnimationClip myAnimationClip in jumpAnim) {
								// ClampForever holds the last frame until Update crossfades back
								// to locomotion on landing.
								animation [myAnimationClip.name].wrapMode = WrapMode.ClampForever;
						}
			
						// With grounded false, Update's landing branch runs once the motor reports
						// grounded, starting locomotion and resetting the fall timer.
						doJumping = true;
						grounded = false;
				}
			
				if (idleAnim.Length != 0) {
						if (idleOnlyUpperBody) {
								// States are named by array index, not clip name, so null entries
								// keep the indices aligned with idleSounds.
								for (int i = 0; i<idleAnim.Length; i++) {
										if (idleAnim [i] != null) {
												animation.AddClip (idleAnim [i], "idleAnimation" + i);
												animation ["idleAnimation" + i].AddMixingTransform (spine);
												animation ["idleAnimation" + i].wrapMode = WrapMode.Loop;
												animation ["idleAnimation" + i].layer = 2;
										}
								}
						} else {
								foreach (AnimationClip myAnimationClip in idleAnim) {
										animation [myAnimationClip.name].wrapMode = WrapMode.Loop;
								}
						}
						doWaiting = true;
				}

				// Turning off automatic playback here and in LegAnimator leaves this script in
				// control of which clip starts.
				animation.playAutomatically=false;
				Component myLegAnimationStarter = GetComponent ("LegAnimator");
				SetMemberValue (myLegAnimationStarter, "startAutomatically", false);

				if (animation [locomotionAnim] != null)
						animation.Play (locomotionAnim);

				foundPosition = transform.position;
				command = "Stay";

				StartCoroutine (Patrol ());
				StartCoroutine (PlayStepSounds ());
				
				if (usePathfinding) {
						// The random 0–0.2 s delay spreads the refreshes of many animals across
						// different frames.
						yield return new WaitForSeconds (Random.value * 0.2f);
						
						// Re-checks the current point even when no new path arrives, so arrival is
						// detected while walking.
						while (true) {
								FindPoint (curpoint);
								yield return new WaitForSeconds (0.2f);
						}
				}
		}
		/// <summary>
		/// PathComplete(null) makes FindPoint fall back to our own position and Stop; then
		/// PathComplete sets command to "Walk".
		/// </summary>
		public void OnEnable ()
		{
	
				if (usePathfinding) {
						foundPosition = transform.position;
						PathComplete (null);
				}
		}
		public void Update ()
		{
				Component myCharacterMotor = gameObject.GetComponent ("CharacterMotor");
				if (usePathfinding)
						Debug.DrawLine (transform.position, foundPosition, Color.blue);
		if (target!=null) {
			Debug.DrawLine (transform.position, target.position, Color.red);
			Debug.DrawRay (target.position, Vector3.up * 10, Color.red);
		}

				// Example with fallTimeThreshold 0.4: after walking off a ledge grounded turns
				// false, fallingTimer builds up, and at 0.4 s the fall clip starts; past 0.5 s a
				// landing sound is queued, past 1 s 50 damage, past 1.4 s also 150 damage, all
				// sent on landing.
				if (doJumping) {

						// A motor jump crossfades in quickly and sets jump, which keeps the fall
						// branch from restarting the clip.
						if (GetMemberBool (myCharacterMotor, "jumping")) {
								grounded = false;
								jump = true;
								AnimationClip jumpAni = jumpAnim [Random.Range (0, jumpAnim.Length)];
								animation.CrossFade (jumpAni.name, 0.1f);
								animation [jumpAni.name].time = jumpTimeStart;
								animation [jumpAni.name].wrapMode = WrapMode.ClampForever;
						} else if (grounded && !GetMemberBool (myCharacterMotor, "grounded"))
								grounded = false;
						else if (!grounded && GetMemberBool (myCharacterMotor, "grounded")) {
								

								// Landing: the effects latched during the fall are played or sent
								// once and cleared.
								if (jumpSound) {
										if (jumpingSound != null)
												audio.PlayOneShot (jumpingSound,vol);
										
										jumpSound = false;
								}
								if (injured) {
										BroadcastMessage ("ApplyDamage", 50);
										
										injured = false;
								}
								if (dead) {
										BroadcastMessage ("ApplyDamage", 150);
										
										dead = false;
								}
								if (animation [locomotionAnim]!=null)
										animation.CrossFade (locomotionAnim, 0.1f);
								// Resetting the timer lets the next fall be measured from zero.
								fallingTimer = 0;
								jump = false;
								grounded = true;
						
						} else if (!grounded && fallingTimer < fallTimeThreshold) {
								fallingTimer += Time.deltaTime;
								if (fallingTimer >= fallTimeThreshold && !jump) {
										AnimationClip jumpAni = jumpAnim [Random.Range (0, jumpAnim.Length)];
										animation.CrossFade (jumpAni.name, 0.2f);
										animation [jumpAni.name].time = jumpTimeStart;
										animation [jumpAni.name].wrapMode = WrapMode.ClampForever;
								}
						} else if (!grounded && fallingTimer > fallTimeThreshold) {
								fallingTimer += Time.deltaTime;
								if (fallingTimer > 0.5f)
										jumpSound = true;
								if (fallingTimer > 1)
										injured = true;
				                if (fallingTimer > 1.4f)
				                    dead = true;
        }
				}
			
				// Idle clips only run while the controller is fully still and idle was set by
				// Patrol or GoTogether.
				if (doWaiting) {
						if (controller.velocity.magnitude == 0 && idle) {
								idleTimer += Time.deltaTime;
								// After 3 s of stillness a random clip is chosen; the timer is
								// then reset to between -2 and -6, e.g. 2 + 4 * 0.5 gives -4, so
								// the next pick needs 7 s more.
								if (idleTimer > 3)
										if (controller.velocity.magnitude == 0 && idle) {
												int i = Random.Range (0, idleAnim.Length);
												string s = null;
				
												if (idleOnlyUpperBody)
														s = animation ["idleAnimation" + i].name;
												else
														s = idleAnim [i].name;

												// A sound with the same index as the clip is paired
												// with it when one exists.
												if (idleSounds.Length > i)
														audio.clip = idleSounds [i];

												// The clip is restarted only when its time is 0 or
												// at or past its length, so one that is still
												// running is not cut off.
												if (animation [s].time == 0 || animation [s].time >= animation [s].length) {
														animation [s].time = 0;
														animation.CrossFade (s, 0.3f);			
														animation [s].wrapMode = WrapMode.Loop;
														if (idleSounds.Length > i) {
																audio.loop = true;
																audio.volume = vol;
																audio.Play ();
														}
														playing = true;
														waiting = true;
												}		
												idleTimer = -(2 + 4 * Random.value);
										}
				
						} else if (controller.velocity.magnitude > 0 || !grounded) {
				
								// Moving or leaving the ground undoes the idle: upper-body states
								// stop, or a full-body idle crossfades back to locomotion when
								// grounded.
								if (waiting) {

										if (idleOnlyUpperBody) {
												for (int i =0; i<idleAnim.Length; i++) {
														if (idleAnim [i] != null && animation.IsPlaying ("idleAnimation" + i))
																animation.Stop ("idleAnimation" + i);
												}
										} else if (grounded && animation [locomotionAnim] != null)
												animation.CrossFade (locomotionAnim);
										audio.loop = false;
					
										idleTimer = 0;
										idle = false;
										playing = false;
										waiting = false;
								}
						}
				}
		}
		#endregion	
		#region AI calculation functions
		/// <summary>
		/// Path result callback: replaces the points, restarts at index 0 and resumes walking.
		/// </summary>
		public void PathComplete (Vector3[] newPoints)
		{
				canSearchAgain = true;
		
				points = newPoints;
						
				FindPoint (0);

				command = "Walk";
		}
		public void PathError ()
		{
				canSearchAgain = true;
		}
		/// <summary>
		/// Needs points to be set; true once FindPoint has advanced past the last point.
		/// </summary>
		public bool HasReachedTarget ()
		{
				return curpoint >= points.Length;
		}
		/// <summary>
		/// Advances recursively. Example with points A, B, C, pickNextFoundPosDistance 1 and
		/// maxStop 3: within 1 m of A go to B and re-check; at C advance once within 3 m, leaving
		/// curpoint 3, which falls back to our own position and calls Stop.
		/// </summary>
		public virtual void FindPoint(int cpoint)
		{	
			curpoint = cpoint;
			
			if(points==null||points.Length==0||curpoint>=points.Length)
			{
				foundPosition=this.transform.position;
		
				Stop();

			}else if(points.Length == 1){
				foundPosition=points[0];
		
				command = "Walk";
			}else{
				command = "Walk";
				foundPosition = points[curpoint];
				Vector3 p;
				p=foundPosition;
				// Uses our own height so only horizontal distance counts.
				p.y=this.transform.position.y;
			
				if(curpoint<points.Length-1){
					if((transform.position-p).sqrMagnitude < (pickNextFoundPosDistance*pickNextFoundPosDistance)){
						curpoint++;
						FindPoint(curpoint);	
					}
				}else if((transform.position-p).sqrMagnitude < (maxStop*maxStop)){
					curpoint++;
					FindPoint(curpoint);	
				}
			}
		}
		#endregion	
		#region AI functions
		/// <summary>
		/// Clears the motor's movement and sets "Stay", so FindPath then steers to the raw
		/// destination.
		/// </summary>
		public virtual void Stop()
		{
				Component myCharacterMotor = gameObject.GetComponent ("CharacterMotor");
				SetMemberValue (myCharacterMotor, "desiredMovementDirection", Vector3.zero);
				command = "Stay";
				return;
		}	
		/// <summary>
		/// Asks the Seeker for a path at most every 0.2 s, with the start projected up to 2.5 units
		/// down and the destination up to 50; the result arrives later through PathComplete or
		/// PathError.
		/// </summary>
		public virtual void FindPath (Vector3 destination)
		{
				if(usePathfinding){
						Component seeker = gameObject.GetComponent ("Seeker");
						Vector3 lookFromGridProjection=GridProjection(lookFrom.position,2.5f);
						Vector3 destinationGridProjection=GridProjection(destination,50);
						if(Time.time > startPathTimer){
								// InvokeMember finds StartPath by the runtime argument types, here
								// two Vector3s.
								InvokeMember (seeker, "StartPath", lookFromGridProjection, destinationGridProjection);
								startPathTimer=Time.time+0.2f;
						}
				}
				if (command == "Walk"){		
						MoveTowards (foundPosition);	
				}else{
						MoveTowards (destination);
				}
		}
		/// <summary>
		/// Each iteration of the inner loop is one patrol frame; nested coroutines started with
		/// yield return suspend this loop until they finish.
		/// </summary>
		public virtual IEnumerator Patrol ()
		{

				while (true) {
						Component	myCharacterMotor = gameObject.GetComponent ("CharacterMotor");
						AutoWayPoint currentWaypoint = AutoWayPoint.FindClosest (transform.position, waypointsGroupName);
						while (true) {
								// Head look is switched off while patrolling and re-enabled by the
								// chase coroutines.
								headLookControl.effect=0;
								headLookControl.targetTransform=target;


								// When nothing is visible, target keeps its previous value.
								if (FindClosest() != null)
									target = FindClosest().transform;
								

								if (target == null || !target.gameObject.active){
									 wasDetected=false;
								}

								Vector3 destination = currentWaypoint.transform.position;
								patrolPauseTime = currentWaypoint.pauseTime;
								 // See if we've reached the current waypoint
								if (Vector3.Distance (destination, transform.position) < pickNextWaypointDistance) {
										// The next waypoint is chosen before idling, so the
										// creature walks on to it afterwards.
										currentWaypoint = PickNextWaypoint (currentWaypoint);
										idle=true;
										yield return StartCoroutine ("Idle");
								}
			
								// Talk to the squad
								if (CanSeeTarget (target,sightRange)) {
										
										// Example: barkInterval 3 gives the next bark 2.25–3.75 s
										// later.
										if (barkSound.Length != 0 && Time.time > barkTimer && !playing) {
												StartCoroutine (PlaySounds (barkSound [Random.Range (0, barkSound.Length)], vol));
												barkTimer = Time.time + Random.Range (0.75f, 1.25f) * barkInterval;
										}

										yield return StartCoroutine ("AttackPlayer");
								}
										
								// See if we've detected someone as they tell us to check out someplace
								if (friendly && CanSeeTarget(player,sightRange)) {
										yield return StartCoroutine ("GoTogether");
								}
			
								// Go to the waypoint, but stop if we see someone
								SetMemberValue (myCharacterMotor, "maxForwardSpeed", walkSpeed);
								FindPath (destination);

								// Use a yield so the game doesn't hang if it loops too many times
								yield return null;
						}
				}
		}
		/// <summary>
		/// Waits 75–125 % of the waypoint's pause time, e.g. 7.5–12.5 s for 10, calling Stop every
		/// frame; it ends early once a target is visible.
		/// </summary>
		public virtual IEnumerator Idle ()
		{

				float timeout = Random.Range (0.75f, 1.25f) * patrolPauseTime;
		
				while (timeout > 0) {


						if (FindClosest() != null)
							target = FindClosest().transform;
				

						if (CanSeeTarget (target,sightRange)) {
								yield break;
						}	
						Stop ();
						timeout -= Time.deltaTime;
						yield return null;
				}
		}
		/// <summary>
		/// Follows the player until the player is gone or inactive, an opponent is visible within
		/// attackRange, the player is beyond sightRange, or a search fails to find the player
		/// again.
		/// </summary>
		public virtual IEnumerator GoTogether ()
		{
				Component cm = GetComponent ("CharacterMotor");
				while (true) {
						headLookControl.effect=1;
						headLookControl.targetTransform=player;

				if (FindClosest() != null)
					target = FindClosest().transform;

				if (target == null || !target.gameObject.active)
						 wasDetected=false;

				if(player == null || !player.gameObject.active){
						break;
				}
									
						if (CanSeeTarget (target,attackRange))
								break;
		
						// Runs while beyond attackRange and walks when closer.
						float distance = Vector3.Distance (transform.position, player.position);
					
						if (distance > sightRange * 1) {
								headLookControl.effect=0;
								SetMemberValue (cm, "maxForwardSpeed", walkSpeed);
								break;
						} else if (distance > attackRange)
								SetMemberValue (cm, "maxForwardSpeed", runSpeed);
						else
								SetMemberValue (cm, "maxForwardSpeed", walkSpeed);
									
						if (CanSeeTarget (player,sightRange)) {
								Vector3 forward = transform.TransformDirection (Vector3.forward);
								Vector3 targetDirection = player.position - transform.position;
								targetDirection.y = 0;
								float angle = Vector3.Angle (targetDirection, forward);
								// Stops and idles within 5 units; from 15 units up it paths to the
								// player; in between no new move is issued.
								if (distance < 5){
										Stop ();
										idle=true;
								}
								if (distance > 15)
										FindPath (player.position);
						} else {
								yield return StartCoroutine ("SearchPlayer", player);
								if (!CanSeeTarget (player,sightRange))
										break;
						}
			yield return null;		
				}
		}				
		/// <summary>
		/// A target counts as seen only if it is active, within distanceToTarget, and is what the
		/// line from lookFrom hits first; a collider on a child of the target gives false.
		/// </summary>
		public virtual bool CanSeeTarget (Transform target,float distanceToTarget)
		{
				if (target != null && target.gameObject.active) {
						if (Vector3.Distance (transform.position, target.position) > distanceToTarget)
								return false;
			
						RaycastHit hit = new RaycastHit ();
			
						if (Physics.Linecast (
					lookFrom.position, target.position, out hit,lookFromLayerMask.value) && hit.transform == target)
						 {
								return true;
						}
				}
			
				return false;
	
		}
		/// <summary>
		/// Plays an attack sound, then the upper-body attack clip for its full length, then sets
		/// the motor's doJump so the creature lunges; AttackPlayer waits for all of it.
		/// </summary>
		public virtual IEnumerator Shoot ()
		{
				if (attackSound.Length != 0 && !playing) {
						StartCoroutine (PlaySounds (attackSound [Random.Range (0, attackSound.Length)], vol));
				}

				

						if (attackAnim.Length != 0 && useAttackAnim) {
								AnimationClip attackAni = attackAnim [Random.Range (0, attackAnim.Length)];
								animation.CrossFade (attackAni.name + "UpperBody", 0.2f);
								yield return new WaitForSeconds (animation [attackAni.name + "UpperBody"].length);
								animation.Stop (attackAni.name + "UpperBody");

						}

						if (jumpWhenAttack) {
								Component jumpObject = GetComponent ("CharacterMotor");
								SetMemberValue (jumpObject, "doJump", true);
						}


		}
		/// <summary>
		/// Chases the target: walks and growls beyond attackRange, runs inside it, and tries Shoot
		/// within jumpRange; it ends when the target is gone, beyond sightRange, or not found after
		/// a search.
		/// </summary>
		public virtual IEnumerator AttackPlayer ()
		{
				
				// attack while seeing player

				Component cm = GetComponent ("CharacterMotor");
				// update our knowledge of the players locations
				Vector3 lastKnowPlayerPosition = target.position;
				// while we can attack player...
				while (true) { 
				
						headLookControl.effect=1;
						headLookControl.targetTransform=target; 
				// The target may switch each frame to a closer visible opponent.
				if (FindClosest() != null)
					target = FindClosest().transform;
				if (target == null || !target.gameObject.active) {
						wasDetected = false;
						yield break;
				}

						float distance = Vector3.Distance (transform.position, target.position);
						if (distance > sightRange * 1) {
								headLookControl.effect=0;
								SetMemberValue (cm, "maxForwardSpeed", walkSpeed);
								yield break;
						}		

				if (CanSeeTarget (target,sightRange)) {
						// we have been detected!
						wasDetected = true;

						lastKnowPlayerPosition = target.position;
						
						Vector3 forward = transform.TransformDirection (Vector3.forward);
						Vector3 targetDirection = target.position - transform.position;
						targetDirection.y = 0;
						float angle = Vector3.Angle (targetDirection, forward);
				
						// Growls only while far away; see PickNextWaypoint's bark example for the
						// randomized interval.
						if (distance > attackRange) {
								SetMemberValue (cm, "maxForwardSpeed", walkSpeed);

								if (growlSound.Length != 0 && Time.time > growlTimer && !playing) {
										StartCoroutine (PlaySounds (growlSound [Random.Range (0, growlSound.Length)], vol));
										growlTimer = Time.time + Random.Range (0.75f, 1.25f) * growlInterval;
								}
						}else
								SetMemberValue (cm, "maxForwardSpeed", runSpeed);		

						FindPath (lastKnowPlayerPosition);
						


						// attack stays true within jumpRange, which keeps SearchPlayer from
						// barking.
						if (distance < jumpRange) {
				
							attack=true;

								// Example: attackInterval 1 gives a 0.75–1.25 s cooldown; when out
								// of the angle it keeps turning toward the target instead.
								if (angle < attackAngle && Time.time > attackTimer) {			
										attackTimer = Time.time + Random.Range (0.75f, 1.25f) * attackInterval;
										yield return StartCoroutine ("Shoot");
								}else
										MoveTowards (lastKnowPlayerPosition);
						} else{
							attack=false;
						}
						
				} else {

						// If the search ends without regaining sight, the chase ends and Patrol
						// resumes.
						yield return StartCoroutine ("SearchPlayer", target);
						if (!CanSeeTarget (target,sightRange))
								break;
				}

				yield return null;
				}
		}
		/// <summary>
		/// Steers to the position last known when the search began, for a random time:
		/// searchTimeMin to searchTimeMax for the target, otherwise 60–119 whole seconds (integer
		/// Random.Range excludes 120) at the player's position.
		/// </summary>
		public virtual IEnumerator SearchPlayer (Transform @object)
		{
				float timeout;
				Vector3 lastKnowObjectPosition;
		
				if (@object == target) {
						timeout = Random.Range (searchTimeMin, searchTimeMax);
						lastKnowObjectPosition = target.position;	
				} else {
						timeout = Random.Range (60, 120);
						lastKnowObjectPosition = player.position;	
				}
		
				// go to where you saw the player

				

				while (timeout > 0) {  
						headLookControl.effect=1;
						headLookControl.targetTransform=@object;
				if (FindClosest() != null)
					target = FindClosest().transform;
				// The search ends early if the object disappears, a friendly creature sees the
				// player again, or any target becomes visible.
				if (@object == null || !@object.gameObject.active)
						break;
				if (friendly && @object == player && CanSeeTarget (player,sightRange))
				break; 
				if (CanSeeTarget (target,sightRange)){
						break;
				    }
						FindPath (lastKnowObjectPosition);
			
						// Barks only while searching for an opponent and not attacking.
						if (@object == target && barkSound.Length != 0 && Time.time > barkTimer && !attack && !playing) {
								StartCoroutine (PlaySounds (barkSound [Random.Range (0, barkSound.Length)], vol));
								barkTimer = Time.time + Random.Range (0.75f, 1.25f) * barkInterval;
						
						}
						timeout -= Time.deltaTime;
						yield return null;
				}
		}
		#endregion
		#region calculation functions
		/// <summary>
		/// Stops moving and sets only the facing; offsets under 0.1 units are ignored and longer
		/// ones normalized.
		/// </summary>
		public virtual void RotateTowards (Vector3 position)
		{
				Component myCharacterMotor = gameObject.GetComponent ("CharacterMotor");
				Stop ();
				Vector3 rotateDirection = position - transform.position;
				rotateDirection.y = 0;
				if (rotateDirection.magnitude < 0.1f)
						return;
				// Rotate towards the target.
				// Set rotateDirection length to 1
				if (rotateDirection.magnitude > 1)
						rotateDirection = rotateDirection.normalized;
				SetMemberValue (myCharacterMotor, "desiredFacingDirection", rotateDirection);
		}
		/// <summary>
		/// Within 0.5 flat units it stops. Otherwise it sets the facing and scales forward movement
		/// by the cosine to the target, clamped to 0–1: 60° off gives 0.5, and 90° or more gives
		/// none, so the creature turns in place.
		/// </summary>
		public virtual void MoveTowards (Vector3 position)
		{
				Component myCharacterMotor = gameObject.GetComponent ("CharacterMotor");
				Vector3 desiredMovementDirection = position - transform.position;
				desiredMovementDirection.y = 0;
		
				if (desiredMovementDirection.magnitude <0.5f) {
						Stop ();
				} else {
						// Rotate towards the target.	
						// Set rotateDirection length to 1
						Vector3 t = desiredMovementDirection;
						if (t.magnitude > 1)
								t = t.normalized;
						SetMemberValue (myCharacterMotor, "desiredFacingDirection", t);
			
						// Modify movement by a cosine falloff with respect to the forward vector 
						// Only move forward if the game object is taking the direction it wants to go			
						// Movement speed will slow to zero as the game object turns up to 90-degrees towards its target direction
						// Best if this number is equal to the trun turnSpeed of the object
						Vector3 forward = transform.TransformDirection (Vector3.forward);
						float directionFallof= Vector3.Dot (forward, desiredMovementDirection.normalized);
				
						// Make sure we don't move sideways or backwards
						directionFallof = Mathf.Clamp01 (directionFallof);
				
						desiredMovementDirection = forward * (float)GetMemberValue (myCharacterMotor, "maxForwardSpeed") * directionFallof;
				
						// Apply the direction to the CharacterMotor
						// Set rotateDirection length to 1
						Vector3 s = Vector3.forward * directionFallof;
						if (s.magnitude > 1)
								s = s.normalized;
						SetMemberValue (myCharacterMotor, "desiredMovementDirection", s);
				}

		}
		/// <summary>
		/// Picks the connected waypoint most directly ahead; bestDot starts at -10, below any dot
		/// of unit vectors, so any other connected waypoint wins, and with none the current one is
		/// returned.
		/// </summary>
		public virtual AutoWayPoint PickNextWaypoint (AutoWayPoint currentWaypoint)
		{
				 
				Vector3 forward = transform.TransformDirection (Vector3.forward);
				AutoWayPoint bestWaypoint = currentWaypoint;
				float bestDot = -10.0f;
		
				foreach (AutoWayPoint candidateWaypoint in currentWaypoint.connected) {			
						// See if the waypoint is more in front of us than the waypoint we're targetting
						// has to score better for this one to beat it
						Vector3 direction = Vector3.Normalize (candidateWaypoint.transform.position - transform.position);
						float dot = Vector3.Dot (direction, forward);
				
						// See if we actually want to go to this waypoint next
						if (dot > bestDot && candidateWaypoint != currentWaypoint) { 
								bestDot = dot;
								bestWaypoint = candidateWaypoint;
						}
				}
		
				return bestWaypoint;
	
		}
        /// <summary>
        /// Opponents are "Friend" and "Player" tags for non-friendly creatures and "Enemy" for
        /// friendly ones; returns the nearest one visible within sightRange, or null.
        /// </summary>
        public virtual GameObject FindClosest() {

            if (!friendly)
            {
                GameObject[] enemies = GameObject.FindGameObjectsWithTag("Friend");
                Array enemyarray = new Array(enemies);
                GameObject[] myplayer = GameObject.FindGameObjectsWithTag("Player");
                Array playerarray = new Array(myplayer);
                gos = enemyarray.Concat(playerarray);
            }
            else
            {
                GameObject[] enemies = GameObject.FindGameObjectsWithTag("Enemy");
                gos = new Array(enemies);
            }
			GameObject closest=null;
			float distance = Mathf.Infinity;
			Vector3 position = transform.position;
			
			foreach (GameObject go in gos) {
				Vector3 diff = (go.transform.position - position);
				float curDistance = diff.sqrMagnitude;

                // The cheap distance test runs first, so the line cast happens only for candidates
                // closer than the best so far.
                if (curDistance < distance && CanSeeTarget(go.transform, sightRange)) {
					closest = go;
					distance = curDistance;
				}
			}

			return closest;
	}			
		/// <summary>
		/// Looks up a public property first, then a public field; returns null if neither exists.
		/// </summary>
		object GetMemberValue (Component component, string memberName)
		{
				System.Type type = component.GetType ();
				System.Reflection.PropertyInfo property = type.GetProperty (memberName);
				if (property != null)
						return property.GetValue (component, null);
				System.Reflection.FieldInfo field = type.GetField (memberName);
				if (field != null)
						return field.GetValue (component);
				return null;
		}
		/// <summary>
		/// A missing member reads as false; a non-bool value counts as true.
		/// </summary>
		bool GetMemberBool (Component component, string memberName)
		{
				object value = GetMemberValue (component, memberName);
				if (value is bool)
						return (bool)value;
				return value != null;
		}
		/// <summary>
		/// Does nothing when no matching member exists; the value must be assignable to the
		/// member's type, e.g. a boxed float for maxForwardSpeed.
		/// </summary>
		void SetMemberValue (Component component, string memberName, object value)
		{
				System.Type type = component.GetType ();
				System.Reflection.PropertyInfo property = type.GetProperty (memberName);
				if (property != null) {
						property.SetValue (component, value, null);
						return;
				}
				System.Reflection.FieldInfo field = type.GetField (memberName);
				if (field != null)
						field.SetValue (component, value);
		}
		/// <summary>
		/// Matches the method by the runtime types of args, so every argument must be non-null;
		/// with no match nothing is called.
		/// </summary>
		void InvokeMember (Component component, string methodName, params object[] args)
		{
				System.Type[] argTypes = new System.Type[args.Length];
				for (int i = 0; i < args.Length; i++)
						argTypes [i] = args [i].GetType ();
				System.Reflection.MethodInfo method = component.GetType ().GetMethod (methodName, argTypes);
				if (method != null)
						method.Invoke (component, args);
		}
		#endregion
		#region sound functions		
		/// <summary>
		/// While grounded and moving faster than 0.3, chooses the walk or run set by comparing the
		/// motor's maxForwardSpeed with walkSpeed or runSpeed, starts the clip at a random point in
		/// its first half and waits for the rest, e.g. 0.8 s clip from 0.3 s waits 0.5 s.
		/// </summary>
		public virtual IEnumerator PlayStepSounds ()
		{
				Component myCharacterMotor = GetComponent ("CharacterMotor");
				while (true) {
			if (controller.isGrounded && controller.velocity.magnitude > 0.3f && (walkSounds.Length != 0 || runSounds.Length != 0)) {
								if (walkSounds.Length != 0 && object.Equals (GetMemberValue (myCharacterMotor, "maxForwardSpeed"), walkSpeed))
										audio.clip = walkSounds [Random.Range (0, walkSounds.Length)];
				
								if (runSounds.Length != 0 && object.Equals (GetMemberValue (myCharacterMotor, "maxForwardSpeed"), runSpeed))
										audio.clip = runSounds [Random.Range (0, runSounds.Length)];

								audio.loop=false;
								audio.volume = vol * 0.5f;
								audio.Play ();
				
								float halfTime = Random.Range (0.0f, audio.clip.length * 0.5f);
								audio.time = halfTime;
								
								yield return new WaitForSeconds (audio.clip.length - halfTime);
						} else {
								yield return null;
						}
				}

		}
		/// <summary>
		/// Marks playing for the clip's whole length so other sounds wait.
		/// </summary>
		public virtual IEnumerator PlaySounds (AudioClip sound,float soundVolume)
		{
				playing = true;

				audio.PlayOneShot (sound,soundVolume);

				yield return new WaitForSeconds (sound.length);

				playing = false;
		}
		#endregion
		/// <summary>
		/// Drops the point onto the first surface within gridProjectionDist below it, or returns it
		/// unchanged.
		/// </summary>
		public virtual Vector3 GridProjection(Vector3 target, float gridProjectionDist)
		{			
			RaycastHit gridHit;

                if (Physics.Raycast(target, -Vector3.up,out gridHit,gridProjectionDist, gridProjectionMask.value))
                {
					
						Debug.DrawRay(target, - Vector3.up * gridHit.distance,Color.cyan);
						return gridHit.point;
				
				}else{
					return target;
				}
			}

		/// <summary>
		/// Clears the pending fall effects and sets grounded false, so the next grounded frame runs
		/// the landing branch with nothing to send.
		/// </summary>
		public virtual void IsDead ()
		{
				if (doJumping) {
						grounded = false;
						jumpSound = false;
						injured = false;
						dead = false;
				}
		}
		public void Main ()
		{
		}
		
}
