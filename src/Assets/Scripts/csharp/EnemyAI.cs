/*
 * Drives an enemy through a patrol, detect, attack and search cycle by setting properties on a
 * separately fetched CharacterMotor component through by-name runtime helpers. Start launches
 * Patrol, which walks between connected waypoints and idles at each one. When a Friend- or
 * Player-tagged object is visible, Patrol hands over to AttackPlayer, which yields to Shoot and
 * SearchPlayer. With pathfinding on, a Seeker is asked for paths; the received point list is
 * walked one point at a time through foundPosition, which Start re-checks every 0.2 seconds. Voice
 * lines share one playing flag, so at most one MaySpeak clip plays at a time.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[RequireComponent (typeof(CharacterController))]
[AddComponentMenu ("Shooter Engine/Enemy/Enemy AI")]
public class EnemyAI : MonoBehaviour {
	public float walkSpeed = 1.6f;
	public float runSpeed = 3.0f;
	
	/// <summary>
	/// A target is detected, chosen by FindClosest and pursued only within this distance; once it
	/// is farther away, AttackPlayer ends.
	/// </summary>
	public float attackRange = 50.0f;
	public float shootRange = 30.0f;
	/// <summary>
	/// In the mid-range branch a new burst starts only if the distance has changed by more than
	/// this since the last burst, or shootTimer has passed; e.g. with currDistance 20, a target at
	/// 26 fires at once, but one at 23 waits for the timer.
	/// </summary>
	public float shootDistStep = 5.0f;
	/// <summary>
	/// Base delay between mid-range bursts, scaled by a random 0.75 to 1.25 into shootTimer.
	/// </summary>
	public float shootTimeStep = 5.0f;
	/// <summary>
	/// Largest horizontal angle, in degrees, between facing and target at which a burst may start.
	/// </summary>
	public float shootAngle = 4.0f;
	/// <summary>
	/// Inside this distance the enemy stops pathing toward the target and shoots in place, provided
	/// it is more than 2 units away.
	/// </summary>
	public float dontComeCloserRange = 5.0f;
	public bool  shootEnemies = true;
	
	public bool moveTowardsEnemies = true;
	public bool searchForEnemies = true;
	/// <summary>
	/// A target closer than this turns moveTowardsEnemies and searchForEnemies on for good, even if
	/// they were disabled.
	/// </summary>
	public float moveOnRange = 10.0f;
	public float searchTimeMin = 15.0f;
	public float searchTimeMax = 30.0f;
	
	public float burstIntervalMin = 0.5f;
	public float burstIntervalMax = 1.0f;
	public float burstTimeMax = 0.3f;

	public string waypointsGroupName = "Shared";
	/// <summary>
	/// Full 3D distance to the current patrol waypoint under which Patrol switches to the next one
	/// and idles.
	/// </summary>
	public float pickNextWaypointDistance = 2.0f;
	/// <summary>
	/// Horizontal distance at which an intermediate path point counts as reached; the last point
	/// uses maxStop instead.
	/// </summary>
	public float pickNextFoundPosDistance = 1.0f;
	public float maxStop = 3.0f;

	//AI speaking
	
	public AudioClip[] detectionSound;
	/// <summary>
	/// Base pause between detection lines, scaled by a random 0.75 to 1.25; the other sound
	/// intervals below work the same way.
	/// </summary>
	public float detectionInterval = 10.0f;
	public bool oneTimeDetection;
	
	public AudioClip[] beforeShootSound;
	public float beforeShootInterval = 10.0f;
	
	public AudioClip[] searchSound;
	public float searchInterval = 30.0f;
	
	public AudioClip[] playerDeadSound;
	public float playerDeadInterval = 10.0f;

	//AI looking
	
	public Transform lookFrom;
	/// <summary>
	/// -1 sets every bit, so the sight linecast tests all layers by default.
	/// </summary>
	public LayerMask lookFromLayerMask = -1;

	//AI pathfinding
	
	public LayerMask gridProjectionMask;
	public bool usePathfinding = true;

	/// <summary>
	/// Current enemy to look at and attack; it keeps its old value when FindClosest finds nobody
	/// visible.
	/// </summary>
	private Transform target;
	/// <summary>
	/// Distance at the last mid-range burst, reset to shootRange when the target leaves range or
	/// sight.
	/// </summary>
	private float currDistance;
	private CharacterController controller;
	private HeadLookController headLookControl;
	private AIWeapons aiWeapons;
	private AimOffscreen aimOffscreen;

	/// <summary>
	/// Either "Stay" or "Walk"; FindPath follows foundPosition only while this is "Walk".
	/// </summary>
	private string command = "Stay";

	/// <summary>
	/// Path point currently steered toward, or the enemy's own position when no path is left.
	/// </summary>
	private Vector3 foundPosition;
	private Vector3[] points;
	private int curpoint;
	private bool canSearchAgain = true;

	/// <summary>
	/// Copied from the current waypoint on each Patrol pass and read by Idle.
	/// </summary>
	private float patrolPauseTime = 10.0f;

	/// <summary>
	/// Throttles path requests to at most one per 0.2 seconds.
	/// </summary>
	private float startPathTimer = 0.2f;
	/// <summary>
	/// Timers start at -1 so the first check against Time.time always passes.
	/// </summary>
	private float detectionTimer = -1f;
	private float shootTimer = -1f;
	private float beforeShootTimer = -1f;
	private float searchTimer = -1f;
	private float playerDeadTimer = -1f;

	//to play the sound only if no other audio clip is playing
	private bool wasDetected = false;
	private bool playing;
	private bool reloading;
	/// <summary>
	/// Starting AudioSource volume, which MaySpeak reapplies before each clip.
	/// </summary>
	private float vol;

	public virtual IEnumerator Start () {
		controller = GetComponent(typeof(CharacterController)) as CharacterController;
		headLookControl = GetComponent(typeof(HeadLookController)) as HeadLookController;
		aiWeapons = GetComponent(typeof(AIWeapons)) as AIWeapons;
		aimOffscreen = GetComponentInChildren(typeof(AimOffscreen)) as AimOffscreen;
		currDistance = shootRange;
		
		vol = audio.volume;
		
		foundPosition = transform.position;
		command = "Stay";
		StartCoroutine(Patrol());
		
		if (usePathfinding) {
			//avoiding coroutine blocking with all the Seeker components:
	        yield return new WaitForSeconds(Random.value * 0.2f);
	        // Re-evaluates the current path point every 0.2 seconds, so the enemy moves on to the
	        // next point even when no new path arrives.
	        for (;;) {
	            FindPoint(curpoint);
	            yield return new WaitForSeconds(0.2f);
	        }
        }
	}

	public virtual void Update () {
		if (usePathfinding)
			Debug.DrawLine(transform.position, foundPosition, Color.blue);
	}
   
   	/// <summary>
   	/// Replaces the point list and restarts at index 0. Command is set to "Walk" after FindPoint,
   	/// so it stays "Walk" even when FindPoint calls Stop. With null points (as from OnEnable),
   	/// foundPosition becomes the enemy's own position, and MoveTowards then stops it.
   	/// </summary>
   	public virtual void PathComplete (Vector3[] newPoints) {
		canSearchAgain = true;
        points = newPoints;
        FindPoint(0);
        command = "Walk";
    }
   
    public virtual void PathError () {
        canSearchAgain = true;
    }
   
    public virtual bool HasReachedTarget () {
		return (curpoint >= points.Length);
    }
   
	/// <summary>
	/// Picks foundPosition from points[cpoint], ignoring height, and recurses past points already
	/// reached. Example: with points A, B, C and the enemy within 1 unit of A, it moves on to B.
	/// Once at C (within maxStop), curpoint becomes 3, foundPosition becomes the enemy's own
	/// position and Stop is called. A one-point path never advances.
	/// </summary>
	public virtual void FindPoint (int cpoint) {
        curpoint = cpoint;

	    if (points == null || points.Length == 0 || curpoint >= points.Length) {
			foundPosition = transform.position;
	        Stop();
	    } else if (points.Length == 1) {
			foundPosition = points[0];
       		command = "Walk";
	    } else {
 			command = "Walk";
	        foundPosition = points[curpoint];
	        Vector3 pos = foundPosition;
	        pos.y = transform.position.y;
	        if (curpoint < points.Length - 1) {
		        if ((transform.position - pos).sqrMagnitude < pickNextFoundPosDistance * pickNextFoundPosDistance) {
		        	curpoint = curpoint + 1;
		        	FindPoint(curpoint);
		        }
	        } else {
		        if ((transform.position - pos).sqrMagnitude < maxStop * maxStop) {
		        	curpoint = curpoint + 1;
		        	FindPoint(curpoint);
		        }
	        }
        }
	}

	public virtual void Stop () {
		command = "Stay";
		SendMessage("SetSpeed", 0.0f, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Drops the destination onto the ground within 50 units, then requests a path when the
	/// throttle allows. It steers to foundPosition while walking a path, or straight to the
	/// destination otherwise.
	/// </summary>
	public virtual void FindPath (Vector3 destination) {
		if (usePathfinding) {
			Component aseeker = GetComponent("Seeker");
			Vector3 startPos = transform.position;
			Vector3 endPos = GridProjection(destination, 50);
	
			if (Time.time > startPathTimer) {
				UnityScript.Lang.UnityRuntimeServices.Invoke(aseeker, "StartPath", new object[2] {startPos, endPos}, typeof(MonoBehaviour));
				startPathTimer = Time.time + 0.2f;
			}
        }
		if (command == "Walk")
			MoveTowards(foundPosition);
		else
			MoveTowards(destination);
	}

	/// <summary>
	/// Runs once per frame for the enemy's lifetime; the waypoint group is resolved once, at the
	/// start.
	/// </summary>
	public virtual IEnumerator Patrol () {
		Component characterMotor = GetComponent("CharacterMotor");
		AutoWayPoint closestWaypoint = AutoWayPoint.FindClosest(transform.position, waypointsGroupName);
        while (true) {
	        if (shootEnemies) {
	        	headLookControl.effect = 0;
				headLookControl.targetTransform = target;
	        }
			if (FindClosest() != null)
				target = FindClosest().transform;

	        Vector3 destination = closestWaypoint.transform.position;
			patrolPauseTime = closestWaypoint.pauseTime;
	        
	        if (Vector3.Distance(destination, transform.position) < pickNextWaypointDistance) {
	         	closestWaypoint = PickNextWaypoint(closestWaypoint);
				SendMessage("StartIdle", SendMessageOptions.DontRequireReceiver);
				// Patrol waits here until Idle ends, either after its pause or on first sight of a
				// target.
				yield return StartCoroutine("Idle");
 	        }

        	// Only a target in sight within attackRange starts an attack; the detection line is
        	// rate-limited, and oneTimeDetection allows it only once.
        	if (CanSeeTarget(target, attackRange)) {
        		if (detectionSound.Length != 0 && Time.time > detectionTimer && !wasDetected) {
    				StartCoroutine(MaySpeak(detectionSound, 0.3f));
					detectionTimer = Time.time + Random.Range(0.75f, 1.25f) * detectionInterval;
					if (oneTimeDetection)
						wasDetected = true;
				}
        		if (shootEnemies) {
					Boo.Lang.Runtime.RuntimeServices.SetProperty(characterMotor, "maxForwardSpeed", runSpeed);
	        		yield return StartCoroutine("AttackPlayer");
    			}
        	}
        	// Restores walking speed after any attack, before resuming the route.
        	Boo.Lang.Runtime.RuntimeServices.SetProperty(characterMotor, "maxForwardSpeed", walkSpeed);
   			FindPath(destination);
			yield return null;
		}
	}

	/// <summary>
	/// Stands still for patrolPauseTime times a random 0.75 to 1.25 (e.g. 10 gives 7.5 to 12.5
	/// seconds), ending early if a target becomes visible.
	/// </summary>
	public virtual IEnumerator Idle () {
		float timeout;
		timeout = Random.Range(0.75f, 1.25f) * patrolPauseTime;
		while (timeout > 0) {     
			if (FindClosest() != null)
				target = FindClosest().transform;
			if (CanSeeTarget(target, attackRange))
				break;
			Stop();
			timeout -= Time.deltaTime;
			yield return null;
		}       
	}

	/// <summary>
	/// Checks distance first, then linecasts from lookFrom. Success requires the first hit to be
	/// the target's own transform, so the target needs its collider on that object rather than on a
	/// child.
	/// </summary>
	public virtual bool CanSeeTarget (Transform target, float distanceToTarget) {
	    if (target != null && target.gameObject.active) {
			if (Vector3.Distance(transform.position, target.position) > distanceToTarget)
				return false;

			RaycastHit hit;
			return Physics.Linecast(lookFrom.position, target.position, out hit, lookFromLayerMask.value) && hit.transform == target;
			
		} else {
			return false;
		
		}
	}

	/// <summary>
	/// Plays the aim animation, waits a random burst interval, then broadcasts Fire every frame for
	/// 0.05 to burstTimeMax seconds. While the target is out of sight, each frame has about an 80%
	/// chance of ending the burst, and reloading ends it at once.
	/// </summary>
	public virtual IEnumerator Shoot () {
		float timeout;
		timeout = Random.Range(0.05f, burstTimeMax);
		animation.CrossFade("aiming" + aiWeapons.weaponIndex, 0.1f);
		yield return new WaitForSeconds(Random.Range(burstIntervalMin, burstIntervalMax));
		animation.CrossFade("shoot" + aiWeapons.weaponIndex, 0);
		yield return new WaitForSeconds(Random.Range(0, 0.1f));
	
		while (timeout > 0) {
			if ((!CanSeeTarget(target, shootRange) && Random.value > 0.2f) || reloading) {
				animation.Stop("shoot" + aiWeapons.weaponIndex);	
				yield break;
			}
			if (target != null && target.gameObject.active)
				RotateTowards(target.position);
			
			BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
			timeout -= Time.deltaTime;
			yield return null;
		}

		animation.Stop("shoot" + aiWeapons.weaponIndex);
	}

	public virtual IEnumerator Reloading ( float reloadTime) {
		// Shoot and AttackPlayer skip firing while this flag is set.
		reloading = true;
		yield return new WaitForSeconds(reloadTime);
		reloading = false;
	}

	public virtual IEnumerator AttackPlayer () {	
		// Last seen target position, kept so SearchPlayer can head there after sight is lost.
		Vector3 position = target.position;
		
		while (true) {
	        headLookControl.effect = 0;
			headLookControl.targetTransform = target;
			
			if (FindClosest() != null)
				target = FindClosest().transform;
			
			// A missing or deactivated target ends the attack, with the player-dead line played if
			// its timer allows.
			if (target == null || !target.gameObject.active) {			
				if (playerDeadSound.Length != 0 && Time.time > playerDeadTimer) {
	    			StartCoroutine(MaySpeak(playerDeadSound, 0.3f));
					playerDeadTimer = Time.time + Random.Range(0.75f, 1.25f) * playerDeadInterval;
				}
				yield break;
			} else {
				float distanceToTarget = Vector3.Distance(transform.position, target.position);
				if (distanceToTarget <= attackRange) {			
		        	if (CanSeeTarget(target, attackRange)) {
						position = target.position;
						Vector3 forward = transform.TransformDirection(Vector3.forward);
						var delta = position - transform.position;
			        	delta.y = 0;
						// Horizontal angle between facing and target, compared with shootAngle.
						var angle = Vector3.Angle(delta, forward);
			        	
			        	if (distanceToTarget < moveOnRange) {
				        	if (!(moveTowardsEnemies && searchForEnemies)) {
				     			moveTowardsEnemies = true;
				     			searchForEnemies = true;
				        	}
			        	}
			        	if (moveTowardsEnemies && distanceToTarget > dontComeCloserRange)
							FindPath(position);
						// Close range: the enemy holds position and turns to fire, except within 2
						// units, where it backs off instead.
						if (distanceToTarget < dontComeCloserRange) {
							currDistance = dontComeCloserRange;
				        	if (beforeShootSound.Length != 0 && Time.time > beforeShootTimer) {
				        		StartCoroutine(MaySpeak(beforeShootSound, 0.1f));
								beforeShootTimer = Time.time + Random.Range(0.75f, 1.25f) * beforeShootInterval;
					        }
							RotateTowards(position);
							if (distanceToTarget > 2.0f && angle < shootAngle) {
								if (!reloading) {
					headLookControl.effect = 1;
					aimOffscreen.target = target;
									yield return StartCoroutine("Shoot");
					}
							}
						} else if (distanceToTarget < shootRange && distanceToTarget > dontComeCloserRange && (Mathf.Abs(distanceToTarget - currDistance) > shootDistStep || Time.time > shootTimer)) {
				        	// Mid range: reached between dontComeCloserRange and shootRange when
				        	// the distance has changed enough or shootTimer has expired.
				        	if (beforeShootSound.Length != 0 && Time.time > beforeShootTimer) {
				        		StartCoroutine(MaySpeak(beforeShootSound, 0.1f));
								beforeShootTimer = Time.time + Random.Range(0.75f, 1.25f) * beforeShootInterval;
					        }
							RotateTowards(position);
							if (angle < shootAngle && !reloading) {
					headLookControl.effect = 1;
					aimOffscreen.target = target;
								yield return StartCoroutine("Shoot");
					// Records the distance and schedules the next timed burst only after a burst
					// actually ran.
					currDistance = distanceToTarget;
								shootTimer = Time.time + Random.Range(0.75f, 1.25f) * shootTimeStep;
							}
						}
			        	if (distanceToTarget > shootRange)
							currDistance = shootRange;
						// Steps away from a target closer than 2 units; e.g. at 1.5 units the goal
						// lies 0.75 units behind, which MoveBackwards accepts because it is under
						// 2.
						if(distanceToTarget < 2.0f){
							var newPosition = transform.position - delta * (2.0f - distanceToTarget);
							MoveBackwards(newPosition);
						}
		        	} else {
						// Sight lost: the enemy searches at the last seen position, then ends the
						// attack unless the target is visible again.
						currDistance = shootRange;
						if (searchForEnemies) {
			        		yield return StartCoroutine("SearchPlayer",position);
						}
						if (!CanSeeTarget(target, attackRange))
							yield break;
			        }
			        yield return null;
				} else {
					yield break;
				}
			}
		}        
	}

	/// <summary>
	/// Paths toward the last seen position for searchTimeMin to searchTimeMax seconds. It stops as
	/// soon as the target is seen again, or at once if the target is gone.
	/// </summary>
	public virtual IEnumerator SearchPlayer (Vector3 position) {       	
		float timeout;
		timeout = Random.Range(searchTimeMin, searchTimeMax);
		while (timeout > 0) {
			if (shootEnemies) {
		        headLookControl.effect = 0;
				headLookControl.targetTransform = target;
			}
			if (target != null && target.gameObject.active) {
				if (!CanSeeTarget(target, attackRange)) {
									FindPath(position);
 		        	if (searchSound.Length != 0 && Time.time > searchTimer) {
		        		StartCoroutine(MaySpeak(searchSound, 0.5f));
						searchTimer = Time.time + Random.Range(0.75f, 1.25f) * searchInterval;
			        }
					timeout -= Time.deltaTime;
					yield return null;
					continue;
				}
			}
			break;
		}
	}
	
	/// <summary>
	/// Stops forward motion so the enemy turns in place; offsets under 0.1 units are ignored,
	/// leaving the facing unchanged.
	/// </summary>
	public virtual void RotateTowards (Vector3 position) {
        Component controller = GetComponent("CharacterMotor");
		Stop();

		var delta = position - transform.position;
        delta.y = 0;
		if (delta.magnitude < 0.1) {
			return;
 		}
		var direction = delta;
		if (direction.magnitude > 1) direction = direction.normalized;
		Boo.Lang.Runtime.RuntimeServices.SetProperty(controller, "desiredFacingDirection", direction);
	}

	/// <summary>
	/// Stops within 0.5 units. Otherwise it faces the goal and scales speed by the clamped dot
	/// product of forward and goal direction, so the enemy turns before it walks: a goal 90 degrees
	/// off gives speed 0, one straight ahead gives maxForwardSpeed.
	/// </summary>
	public virtual void MoveTowards (Vector3 position) {
        Component characterMotor = GetComponent("CharacterMotor");

		var delta = position - transform.position;
        delta.y = 0;
		if (delta.magnitude < 0.5f) {
			Stop();
			return;
 		}
		var direction = delta;
		if (direction.magnitude > 1) direction = direction.normalized;
		Boo.Lang.Runtime.RuntimeServices.SetProperty(characterMotor, "desiredFacingDirection", direction);
	
		Vector3 localDirection = transform.TransformDirection(Vector3.forward);
		
		float directionLength = Vector3.Dot(localDirection, delta.normalized);
		directionLength = Mathf.Clamp01(directionLength);
				
		delta = localDirection * System.Convert.ToSingle(UnityScript.Lang.UnityRuntimeServices.GetProperty(characterMotor, "maxForwardSpeed")) * directionLength;
		
		var movement = Vector3.forward * directionLength;
		if (movement.magnitude > 1) movement = movement.normalized;
		Boo.Lang.Runtime.RuntimeServices.SetProperty(characterMotor, "desiredMovementDirection", movement);
		
		SendMessage("SetSpeed", System.Convert.ToSingle(UnityScript.Lang.UnityRuntimeServices.GetProperty(characterMotor, "maxForwardSpeed")) * directionLength, SendMessageOptions.DontRequireReceiver);

	}

	/// <summary>
	/// Walks straight backward at maxForwardSpeed, keeping the current facing; it stops instead if
	/// the goal is over 2 units away.
	/// </summary>
	public virtual void MoveBackwards (Vector3 position) {
        Component characterMotor = GetComponent("CharacterMotor");
		
		var delta = position - transform.position;
        delta.y = 0;
		if (delta.magnitude > 2.0f) {
			Stop();
			return;
 		}

		var movement = Vector3.forward;
		if (movement.magnitude > 1) movement = movement.normalized;
		Boo.Lang.Runtime.RuntimeServices.SetProperty(characterMotor, "desiredMovementDirection", -movement);

		SendMessage("SetSpeed", UnityScript.Lang.UnityRuntimeServices.GetProperty(characterMotor, "maxForwardSpeed"), SendMessageOptions.DontRequireReceiver);

	}
		
	/// <summary>
	/// Chooses the connected waypoint lying most in front of the enemy. The starting bias of -10 is
	/// below any possible dot product of -1, so any connected waypoint other than the current one
	/// wins; with none, the current waypoint is kept.
	/// </summary>
	public virtual AutoWayPoint PickNextWaypoint (AutoWayPoint currentWaypoint) {
		Vector3 forward = transform.TransformDirection(Vector3.forward);
		AutoWayPoint closestWaypoint = currentWaypoint;
		float closestWaypointForwardsBias = -10.0f;
		foreach (AutoWayPoint waypoint in currentWaypoint.connected) {
			Vector3 direction = Vector3.Normalize(waypoint.transform.position - transform.position);
			float forwardsBias = Vector3.Dot(direction, forward);		
		    if (forwardsBias > closestWaypointForwardsBias && waypoint != currentWaypoint) {
		        closestWaypointForwardsBias = forwardsBias;
		        closestWaypoint = waypoint;
		    }
		}
		return closestWaypoint;
	}

	/// <summary>
	/// Returns the nearest Friend- or Player-tagged object, by squared distance, that passes
	/// CanSeeTarget, or null if none does.
	/// </summary>
	public virtual GameObject FindClosest () {
		var enemyFriends = GameObject.FindGameObjectsWithTag ("Friend");
		var enemyPlayers = GameObject.FindGameObjectsWithTag ("Player");
		var enemies = new UnityScript.Lang.Array((IEnumerable)enemyFriends).Concat(new UnityScript.Lang.Array((IEnumerable)enemyPlayers));
		GameObject closest = null;
		var distance = Mathf.Infinity;
		Vector3 position = transform.position;
		foreach (GameObject enemy in enemies) {
			var diff = enemy.transform.position - position;
			var curdistance = diff.sqrMagnitude;
			if (curdistance < distance && CanSeeTarget(enemy.transform, attackRange)) {
				closest = enemy;
				distance = curdistance;
			}
		}
		return closest;
	}
	
   	/// <summary>
   	/// After the delay, plays a random clip from the array unless another is already playing; a
   	/// clip that finds another still playing is dropped, not queued.
   	/// </summary>
   	public virtual IEnumerator MaySpeak (AudioClip[] sound, float delay) {
		yield return new WaitForSeconds(delay);

 	    if (!playing) {
			playing = true;
			audio.clip = sound[Random.Range (0, sound.Length)];
			audio.volume = vol;
			audio.Play();
			yield return new WaitForSeconds(audio.clip.length);
			playing = false;
		}
	}
	
	/// <summary>
	/// Casts down from the point up to the given distance and returns the hit point on
	/// gridProjectionMask layers, or the point itself if nothing is hit.
	/// </summary>
	public virtual Vector3 GridProjection (Vector3 target, float gridProjectionDist) {
		RaycastHit hit;
		Vector3 endPos;
		if (Physics.Raycast (target, -Vector3.up, out hit, gridProjectionDist, gridProjectionMask.value)) {
			Debug.DrawRay (target, -Vector3.up*hit.distance, Color.cyan);
			endPos = hit.point;
		} else {
			endPos = target;
     	}
     	return endPos;
	}

	public virtual void OnEnable () {
		if (usePathfinding) {
			// Clears any old path so a re-enabled enemy stands still until a new path arrives.
			foundPosition = transform.position;
			PathComplete(null);
		}
	}
}
