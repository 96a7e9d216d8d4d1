/*
 * Drives a friendly companion character that patrols a waypoint graph, follows the player, fights
 * the nearest visible enemy and plays voice lines. Start launches the Patrol coroutine, which
 * yields into Idle, AttackPlayer, GoTogether and SearchPlayer as nested coroutines and resumes its
 * loop when each one breaks out. Movement goes through FindPath: it requests a Seeker path, and
 * PathComplete stores the points, which FindPoint advances one by one while MoveTowards steers the
 * CharacterMotor. All modes share closestEnemy (refreshed by FindClosest), the command string, and
 * timers that throttle speech. The playing flag allows only one spoken line at a time.
 */
using System.Collections;
using UnityEngine;
using Pathfinding;

[AddComponentMenu("Shooter Engine/Enemy/Friendly AI")]
[RequireComponent(typeof(CharacterController))]
[System.Serializable]
public class FriendlyAI : MonoBehaviour
{
	public float walkSpeed = 1.6f;
	public float runSpeed = 3.0f;
	/// <summary>
	/// attackRange bounds both enemy sighting in FindClosest and the length of pursuit; shootRange
	/// bounds the mid-range firing branch of AttackPlayer.
	/// </summary>
	public float attackRange = 50.0f;
	public float shootRange = 30.0f;
	/// <summary>
	/// At mid range a new burst starts only when the distance has changed by more than
	/// shootDistStep since the last burst, or shootTimeStep (randomised ±25%) has passed.
	/// </summary>
	public float shootDistStep = 5.0f;
	public float shootTimeStep = 5.0f;
	/// <summary>
	/// Degrees between the body's forward and the flattened direction to the enemy; firing needs a
	/// smaller angle.
	/// </summary>
	public float shootAngle = 4.0f;
	/// <summary>
	/// Inside this distance the character stops approaching and fires from where it stands.
	/// </summary>
	public float dontComeCloserRange = 5.0f;
	public bool  shootEnemies = true;
	public bool  moveTowardsEnemies = true;
	public bool  searchForEnemies = true;
	public float searchTimeMin = 15.0f; //time to keep searching enemy before it's switched to another one
	public float searchTimeMax = 30.0f; //time to keep searching enemy before it's switched to another one
	/// <summary>
	/// Wait before each burst while the aiming animation plays; the burst then lasts between 0.05 s
	/// and burstTimeMax.
	/// </summary>
	public float burstIntervalMin = 0.5f;
	public float burstIntervalMax = 1.0f;
	public float burstTimeMax = 0.3f;
	public string waypointsGroupName = "Shared";
	/// <summary>
	/// Arrival radius for patrol waypoints; the next two are horizontal radii for intermediate path
	/// points and for the final path point.
	/// </summary>
	public float pickNextWaypointDistance = 2.0f;
	public float pickNextFoundPosDistance = 1.0f;
	public float maxStop = 3.0f;
	public Transform player;
	/// <summary>
	/// Local offset in the player's space, turned into a world point with TransformPoint while
	/// following.
	/// </summary>
	public Vector3 offsetFromPlayer = Vector3.zero;
	public float minDistanceToPlayer = 3.0f;
	public float maxDistanceToPlayer = 6.0f;
	public float playerLostDistance = 50.0f;
	/// <summary>
	/// Each *Sound array plays on this object's AudioSource and each *Transmit array plays on the
	/// player's; the same random index is used for both.
	/// </summary>
	public AudioClip[] playerDetectionSound;
	public AudioClip[] playerDetectionTransmit;
	public AudioClip[] conversationSound;
	public AudioClip[] conversationTransmit;
	public AudioClip[] enemyDetectionSound;
	public AudioClip[] enemyDetectionTransmit;
	/// <summary>
	/// Speech intervals are scaled by a random 0.75–1.25 factor each time they are reset.
	/// </summary>
	public float enemyDetectionInterval = 10.0f;
	public AudioClip[] beforeShootSound;
	public AudioClip[] beforeShootTransmit;
	public float beforeShootInterval = 10.0f;
	public AudioClip[] playerSearchSound;
	public AudioClip[] playerSearchTransmit;
	public float playerSearchInterval = 30.0f;
	public AudioClip[] enemySearchSound;
	public AudioClip[] enemySearchTransmit;
	public float enemySearchInterval = 30.0f;
	public AudioClip[] enemyDeadSound;
	public AudioClip[] enemyDeadTransmit;
	public float enemyDeadInterval = 10.0f;
	/// <summary>
	/// Origin of the line-of-sight linecasts in CanSeeTarget.
	/// </summary>
	public Transform lookFrom;
	public LayerMask lookFromLayerMask = -1;
	public LayerMask gridProjectionMask;
	public bool		 usePathfinding = true;
	
	/// <summary>
	/// True while an enemy was seen in AttackPlayer; cleared whenever no enemy reference remains.
	/// </summary>
	[HideInInspector]
	public bool		 wasDetected;
	
	private Transform closestEnemy;
	/// <summary>
	/// Distance at which the last mid-range burst fired; reset to shootRange so the next in-range
	/// check counts as a change.
	/// </summary>
	private float 	  currDistance;
	private CharacterController controller;
	private HeadLookController 	headLookControl;
	private AIWeapons 			aiWeapons;
	private AimOffscreen aimOffscreen;
	/// <summary>
	/// Either "Stay" or "Walk"; FindPath steers to the path point only when "Walk", otherwise
	/// straight to the destination.
	/// </summary>
	private string command = "Stay";
	/// <summary>
	/// Current steering target taken from the path, or the own position when the path is finished.
	/// </summary>
	private Vector3   foundPosition;
	private Vector3[] points;
	private int		  curpoint;
	private bool	  canSearchAgain = true;
	/// <summary>
	/// Copied from the current waypoint each patrol pass and read by Idle.
	/// </summary>
	private float	  patrolPauseTime = 10.0f;
	/// <summary>
	/// Next time a path request is allowed; limits Seeker requests to one per 0.2 s.
	/// </summary>
	private float	  startPathTimer = 0.2f;
	/// <summary>
	/// Starting at -1 lets the first check against Time.time pass immediately.
	/// </summary>
	private float enemyDetectionTimer = -1.0f;
	private float shootTimer = -1.0f;
	private float beforeShootTimer = -1.0f;
	private float playerSearchTimer = -1.0f;
	private float enemySearchTimer = -1.0f;
	private float enemyDeadTimer = -1.0f;
	/// <summary>
	/// Degrees beyond which a stopped follower turns to face the player.
	/// </summary>
	private float angleToPlayer = 90.0f;
	/// <summary>
	/// Set on the first sighting so the detection line plays once.
	/// </summary>
	private bool  playerDetected;
	private bool playing = false;
	/// <summary>
	/// Set by the Reloading coroutine; blocks new bursts and aborts a running one.
	/// </summary>
	private bool reloading = false;
	/// <summary>
	/// Volume captured at Start and reapplied before each locally played clip.
	/// </summary>
	private float vol = 0.0f;
	
	public IEnumerator Start ()
	{
		if (player == null && GameObject.FindWithTag("Player")) player = GameObject.FindWithTag("Player").transform;
		
		controller 	    = (CharacterController)GetComponent(typeof(CharacterController));
		headLookControl = (HeadLookController)GetComponent(typeof(HeadLookController));
		aiWeapons 		= (AIWeapons)GetComponent(typeof(AIWeapons));
		aimOffscreen 	= (AimOffscreen)GetComponentInChildren(typeof(AimOffscreen));
		currDistance    = shootRange;
		// Every caller of MaySpeak and IndexedSpeak depends on vol being set here.
		vol 			= audio.volume;

		foundPosition = transform.position;
		command 	  = "Stay";
		// Patrol runs whether or not pathfinding is used; the loop below only advances the path.
		StartCoroutine(Patrol());
		
		if (usePathfinding)
		{
			// A random start offset spreads the 0.2 s path polling of several agents over
			// different frames.
			yield return new WaitForSeconds(Random.value * 0.2f);
			
			while (true)
			{
				// Re-evaluating the current point lets the index advance as the character walks
				// past points.
				FindPoint(curpoint);
				yield return new WaitForSeconds(0.2f);
			}
		}
	}

	public void Update ()
	{
		if (usePathfinding) Debug.DrawLine(transform.position, foundPosition, Color.blue);
		if (closestEnemy != null) Debug.DrawLine(transform.position, closestEnemy.position, Color.red);
	}
	
	/// <summary>
	/// Receives a finished path: the index restarts at 0, and command ends as "Walk" even for an
	/// empty path; FindPoint then has set foundPosition to the own position, so MoveTowards stops
	/// within 0.5 m.
	/// </summary>
	public void PathComplete(Vector3[] newPoints)
	{
		canSearchAgain = true;
		
		points = newPoints;
		FindPoint(0);
		
		command = "Walk";
	}
	
	public void PathError()
	{
		canSearchAgain = true;
	}

	public bool HasReachedTarget()
	{
		// True once the index has moved past the last point.
		return curpoint >= points.Length;
	}

	/// <summary>
	/// Advances recursively through points using horizontal distance only. Example with 3 points
	/// and pickNextFoundPosDistance 1: within 1 m of point 0 the index moves to 1 and is checked
	/// again; the last point uses maxStop (3 m); passing it sets the index to Length, which stops
	/// the character.
	/// </summary>
	public void FindPoint(int cpoint)
	{
		curpoint = cpoint;
		
		if (points == null || points.Length == 0 || curpoint >= points.Length)
		{
			foundPosition = transform.position;
			
			Stop ();
			return;
		}

		// A single point is never advanced past, so it stays the target.
		if (points.Length == 1)
		{
			foundPosition = points[0];
			command = "Walk";
			return;
		}

		command = "Walk";
		foundPosition = points[curpoint];
		Vector3 pos = foundPosition;
		pos.y = transform.position.y;
		
		if (curpoint < points.Length - 1)
		{
			if ((transform.position - pos).sqrMagnitude < pickNextFoundPosDistance * pickNextFoundPosDistance) 
			{
				curpoint++;
				FindPoint(curpoint);
			}
		}
		else
		{
			if ((transform.position - pos).sqrMagnitude < maxStop * maxStop) 
			{
				curpoint++;
				FindPoint(curpoint);
			}
		}
	}

	public void Stop ()
	{
		command = "Stay";

		// Inform the motor that it should stop heading in a desired direction.
	    // Think of it as a way of telling the character to slow down to a complete stop.
		SendMessage("SetSpeed", 0.0f, SendMessageOptions.DontRequireReceiver);		
	}
	
	/// <summary>
	/// The destination is dropped onto the ground below (up to 50 units) before the request. The
	/// path arrives later through PathComplete, so until then the character steers toward
	/// foundPosition from the previous path.
	/// </summary>
	public void FindPath (Vector3 destination)
	{
		if (usePathfinding)
		{
			Seeker seeker = (Seeker)GetComponent("Seeker");
			
			Vector3 start = transform.position;
			Vector3 end   = GridProjection(destination, 50);
			
			if (Time.time > startPathTimer) 
			{
				seeker.StartPath(start, end);
				startPathTimer = Time.time + 0.2f;
			}
		}
		
		if (command == "Walk") MoveTowards(foundPosition);
		else MoveTowards(destination);
	}
	
	/// <summary>
	/// Main behaviour loop, running once per frame. Each pass refreshes the enemy, walks toward the
	/// current waypoint, and hands control to attack or follow modes when their target is visible.
	/// </summary>
	public IEnumerator Patrol ()
	{
		CharacterMotor motor = (CharacterMotor)GetComponent("CharacterMotor");
		
		// Pick the closest waypoint to start patrolling!
		AutoWayPoint currentWaypoint = AutoWayPoint.FindClosest(transform.position, waypointsGroupName);

		while (true)
		{
			if (shootEnemies)
			{
				// Aiming while moving takes a little processing power, so we disable it while node-based patrolling.
				headLookControl.effect = 0;
				headLookControl.targetTransform = closestEnemy;
			}
			if (FindClosest() != null) closestEnemy = FindClosest().transform;
			if (closestEnemy == null) wasDetected = false;
		
			Vector3 target = currentWaypoint.transform.position;
					
			// Set the patrol pause time based on the current waypoint. Don't tell anyone, but we're actually polling here!
			patrolPauseTime = currentWaypoint.pauseTime;
					
			if (Vector3.Distance(target, transform.position) < pickNextWaypointDistance)
			{
				currentWaypoint = PickNextWaypoint(currentWaypoint);
						
				// Pause between waypoints!
				SendMessage("StartIdle", SendMessageOptions.DontRequireReceiver);
						
				// Waits out the pause, which Idle cuts short when an enemy or the player comes
				// into view.
				yield return StartCoroutine("Idle");
			}

			// Enemies are checked before the player, so combat takes precedence; after
			// AttackPlayer returns, the same pass may still start following the player.
			if (CanSeeTarget(closestEnemy, attackRange))
			{
				// Speaks only if clips exist and the timer has passed; with interval 10 the next
				// line is allowed after 7.5–12.5 s.
				if (enemyDetectionSound.Length != 0 || enemyDetectionTransmit.Length != 0)
				if (Time.time > enemyDetectionTimer)
				{
					StartCoroutine(MaySpeak(enemyDetectionSound, enemyDetectionTransmit, 0.3f));
					enemyDetectionTimer = Time.time + Random.Range(0.75f, 1.25f)*enemyDetectionInterval;
				}
					
				if (shootEnemies)
				{
					motor.maxForwardSpeed = runSpeed;
					yield return StartCoroutine("AttackPlayer");
				}
			}
				
			if (CanSeeTarget(player, playerLostDistance))
			{
				if (playerDetectionSound.Length != 0 || playerDetectionTransmit.Length != 0)
				if (!playerDetected)
				{
					StartCoroutine(MaySpeak(playerDetectionSound, playerDetectionTransmit, 0.5f));
					playerDetected = true;
				}
					
				motor.maxForwardSpeed = runSpeed;
				yield return StartCoroutine("GoTogether");
			}

			// Walking speed is restored on every pass after running modes return.
			motor.maxForwardSpeed = walkSpeed;
			FindPath(target);
			
			yield return null;
		}
	}

	public IEnumerator Idle ()
	{
		float timeout = 0.0f;
		// Example: pauseTime 4 gives a pause of 3–5 s; Stop is repeated every frame so the
		// character stays still.
		timeout = Random.Range(0.75f, 1.25f)*patrolPauseTime;
		
		while (timeout > 0.0f)
		{
			if (FindClosest() != null) closestEnemy = FindClosest().transform;
					
			if (CanSeeTarget(closestEnemy, attackRange) || CanSeeTarget(player, playerLostDistance)) break;
					
			Stop();
					
			timeout -= Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Follow mode; it breaks back to Patrol when the player is gone, too far, lost after a search,
	/// or when an enemy can be shot.
	/// </summary>
	public IEnumerator GoTogether ()
	{
		Vector3 position = player.position;
		
		while (true)
		{
			if (shootEnemies)
			{
				// Aiming while moving takes a little processing power, so we disable it while node-based patrolling.
				headLookControl.effect = 0;
				headLookControl.targetTransform = closestEnemy;
			}
			if (FindClosest() != null) closestEnemy = FindClosest().transform;
			if (closestEnemy == null) wasDetected = false;

			// Lost the follow target?
			if (player == null || !player.gameObject.active) break;
			
			// If there's someone we can shoot, then go back to the usual patrol, which attacks it!
			if (CanSeeTarget(closestEnemy, attackRange))
			{
				// When shooting is enabled, the loop breaks so Patrol starts AttackPlayer;
				// otherwise the enemy is only announced while following continues.
				if (shootEnemies) break;
				if (enemyDetectionSound.Length != 0 || enemyDetectionTransmit.Length != 0)
				if (Time.time > enemyDetectionTimer)
				{
					StartCoroutine(MaySpeak(enemyDetectionSound, enemyDetectionTransmit, 0.3f));
					enemyDetectionTimer = Time.time + Random.Range(0.75f, 1.25f)*enemyDetectionInterval;
				}
			}
			
			// Distance from player
			float distance = Vector3.Distance(transform.position, player.position);
			if (distance > playerLostDistance) break;

			// Try to see player
			if (CanSeeTarget(player, playerLostDistance))
			{
				// Player is visible

				Vector3 forward = transform.TransformDirection(Vector3.forward);
				Vector3 dirToPlayer = player.position - transform.position;
				dirToPlayer.y = 0;
				float angle = Vector3.Angle(dirToPlayer, forward);
					
				// Should we stop near player?
				if (distance < minDistanceToPlayer)
				{
					// Close to the player the character halts and turns only when the angle
					// exceeds angleToPlayer (90°).
					Stop ();
					
					// Rotate towards player
					if (angle > angleToPlayer) RotateTowards(player.position);
					SendMessage("StartIdle", SendMessageOptions.DontRequireReceiver);
				}

				// Between minDistanceToPlayer and maxDistanceToPlayer no movement call is made;
				// example: min 3, max 6, at 4 m the character neither stops nor moves.
				position = player.TransformPoint(offsetFromPlayer);
				
				// Far enough? Run to player
				if (distance > maxDistanceToPlayer) FindPath(position);		
			}
			else
			{
				// Lost the player? Try to find 'em!
				yield return StartCoroutine("SearchPlayer", player);
				// Leaves follow mode if the search timed out without regaining sight.
				if (!CanSeeTarget(player, playerLostDistance)) break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Fails on null or inactive targets, then on distance, then on a linecast whose first hit must
	/// be the target's own transform; an obstacle or another collider in between counts as not
	/// seen.
	/// </summary>
	public bool CanSeeTarget (Transform target, float distanceToTarget)
	{
		if (target != null && target.gameObject.active)
		{
			if (Vector3.Distance(transform.position, target.position) > distanceToTarget)
			return false;
			
			RaycastHit hit = new RaycastHit();
			
			bool found = Physics.Linecast (lookFrom.position, target.position, out hit, lookFromLayerMask.value);
		
			return (found && hit.transform == target);
		}
		
		return false;
	}
	
	/// <summary>
	/// Plays the aiming animation, waits the burst interval, switches to the shooting animation,
	/// then broadcasts Fire to this object and its children every frame for 0.05–burstTimeMax
	/// seconds.
	/// </summary>
	public IEnumerator Shoot ()
	{
		float timeout = 0.0f;
		timeout = Random.Range(0.05f, burstTimeMax);
		
		// Aim
		animation.CrossFade("aiming" + aiWeapons.weaponIndex, 0.1f);
		yield return new WaitForSeconds(Random.Range(burstIntervalMin, burstIntervalMax));

		animation.CrossFade("shoot" + aiWeapons.weaponIndex, 0.0f);
		yield return new WaitForSeconds(Random.Range(0.0f, 0.1f));

		while (timeout > 0.0f)
		{
			// Losing sight ends the burst with 80% chance per frame (Random.value > 0.2);
			// reloading always ends it.
			if ((!CanSeeTarget(closestEnemy, shootRange) && Random.value > 0.2f) || reloading)
			{
				animation.Stop("shoot" + aiWeapons.weaponIndex);
				yield break;
			}
			
			if (closestEnemy != null) RotateTowards(closestEnemy.position);
			
			BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
			
			timeout -= Time.deltaTime;
			yield return null;
		}
		
		animation.Stop("shoot" + aiWeapons.weaponIndex);
	}
	/// <summary>
	/// Expects the reload duration; the flag is true only while the wait runs.
	/// </summary>
	public IEnumerator Reloading(float reloadTime)
	{
		reloading = true;
		yield return new WaitForSeconds(reloadTime);
		reloading = false;
	}
	/// <summary>
	/// Combat loop against closestEnemy; it retargets each frame to the nearest visible enemy and
	/// returns to Patrol when no enemy remains, the enemy moves beyond attackRange, or it stays
	/// hidden after a search.
	/// </summary>
	public IEnumerator AttackPlayer ()
	{
		// closestEnemy is non-null here when entered from Patrol, since CanSeeTarget just passed
		// for it.
		Vector3 position = closestEnemy.position;

		while (true)
		{
			// make head look at the target object
			headLookControl.effect = 0;
			headLookControl.targetTransform = closestEnemy;
			if (FindClosest() != null) closestEnemy = FindClosest().transform;

			if (closestEnemy == null)
			{
				wasDetected = false;
				
				if (enemyDeadSound.Length != 0 || enemyDeadTransmit.Length != 0)
				if (Time.time > enemyDeadTimer)
				{
					StartCoroutine(MaySpeak(enemyDeadSound, enemyDeadTransmit, 0.5f));
					enemyDeadTimer = Time.time + Random.Range(0.75f, 1.25f)*enemyDeadInterval;
				}
				
				break;
			}

			// Distance from an enemy
			float distance = Vector3.Distance(transform.position, closestEnemy.position);
			if (distance > attackRange) break;

			// Try to see enemy
			if (CanSeeTarget(closestEnemy, attackRange))
			{
				wasDetected = true;
				
				// Enemy is visible

				position = closestEnemy.position;

				Vector3 forward = transform.TransformDirection(Vector3.forward);
				Vector3 dirToEnemy = position - transform.position;
				dirToEnemy.y = 0;
				float angle = Vector3.Angle(dirToEnemy, forward);
				
				// Approaches only while outside dontComeCloserRange.
				if (moveTowardsEnemies && distance > dontComeCloserRange) FindPath(position);

				// Close range fires whenever the body faces within shootAngle, the enemy is beyond
				// 2 m, and no reload runs.
				if (distance < dontComeCloserRange)
				{
					currDistance = dontComeCloserRange;
					
					if (beforeShootSound.Length != 0 || beforeShootTransmit.Length != 0)
					if (Time.time > beforeShootTimer)
					{
						StartCoroutine(MaySpeak(beforeShootSound, beforeShootTransmit, 0.1f));
						beforeShootTimer = Time.time + Random.Range(0.75f, 1.25f)*beforeShootInterval;
					}
					
					RotateTowards(position);
					
					// We are dangerous close!
					if (distance > 2.0f && angle < shootAngle && !reloading)
					{
						headLookControl.effect = 1;
						aimOffscreen.target = closestEnemy;
						
						// Shoot!
						yield return StartCoroutine("Shoot");
					}
				}
				else if (distance < shootRange && distance > dontComeCloserRange && (Mathf.Abs(distance - currDistance) > shootDistStep || Time.time > shootTimer))
				{
					// Mid range. Example: shootDistStep 5 and the last burst at 20 m; at 26 m the
					// difference of 6 starts a burst before shootTimer expires.
					if (beforeShootSound.Length != 0 || beforeShootTransmit.Length != 0)
					if (Time.time > beforeShootTimer)
					{
						StartCoroutine(MaySpeak(beforeShootSound, beforeShootTransmit, 0.1f));
						beforeShootTimer = Time.time + Random.Range(0.75f, 1.25f)*beforeShootInterval;
					}
					
					RotateTowards(position);
					
					// It's time to change the direction to face more towards the enemy!
					if (angle < shootAngle && !reloading)
					{
						headLookControl.effect = 1;
						aimOffscreen.target = closestEnemy;
						
						// Shoot!
						yield return StartCoroutine("Shoot");
						
						// Recording distance and time here is what limits the next mid-range
						// burst.
						currDistance = distance;
						shootTimer = Time.time + Random.Range(0.75f, 1.25f)*shootTimeStep;
					}
				}
					
				// Beyond shootRange, resetting makes the next in-range check count as a change.
				if (distance > shootRange) currDistance = shootRange;
				if (distance < 2.0f)
				{
					// Closer than 2 m the character backs off. Example: at 1.5 m with a flat
					// direction of length 1.5, the offset is 0.75 long, under MoveBackwards' 2 m
					// limit, so it moves.
					Vector3 back = transform.position - dirToEnemy*(2.0f - distance);
					MoveBackwards(back);
				}
			}
			else
			{
				// Hidden enemy: the next sighting counts as a distance change.
				currDistance = shootRange;
				
				// If enemy is out of sight, then try to find them!
				if (searchForEnemies)
				{
					yield return StartCoroutine("SearchPlayer", closestEnemy);
				}
				if (!CanSeeTarget(closestEnemy, attackRange)) break;
			}

			yield return null;
		}
	}

	/// <summary>
	/// Walks to the target's position captured once at the start. The timeout is
	/// searchTimeMin–searchTimeMax for the enemy; for the player, integer Random.Range gives 60–119
	/// whole seconds.
	/// </summary>
	public IEnumerator SearchPlayer (Transform target)
	{
		float timeout = 0.0f;
		Vector3 position = new Vector3();
		
		if (target == closestEnemy)
		{
			timeout = Random.Range(searchTimeMin, searchTimeMax);
			position = closestEnemy.position;
		}
		else
		{
			timeout = Random.Range(60, 120);
			position = player.position;
		}
		
		while (timeout > 0.0f)
		{
			if (shootEnemies)
			{
				// Aiming while moving takes a little processing power, so we disable it while node-based patrolling.
				headLookControl.effect = 0;
				headLookControl.targetTransform = closestEnemy;
			}
			if (FindClosest() != null) closestEnemy = FindClosest().transform;
		
			// A destroyed or inactive target ends the search.
			if (target != null && target.gameObject.active)
			{
				if (target == player)
				if (CanSeeTarget(target, playerLostDistance)) break;
			
				// Any visible enemy ends either kind of search; regaining sight of the player ends
				// only a player search.
				if (CanSeeTarget(closestEnemy, attackRange)) break;
				
				// Try to find last position
				FindPath(position);
				
				if (target == player)
				if (playerSearchSound.Length != 0 || playerSearchTransmit.Length != 0)
				if (Time.time > playerSearchTimer)
				{
					StartCoroutine(MaySpeak(playerSearchSound, playerSearchTransmit, 0.5f));
					playerSearchTimer = Time.time + Random.Range(0.75f, 1.25f)*playerSearchInterval;
				}
				
				if (target == closestEnemy)
				if (enemySearchSound.Length != 0 || enemySearchTransmit.Length != 0)
				if (Time.time > enemySearchTimer)
				{
					StartCoroutine(MaySpeak(enemySearchSound, enemySearchTransmit, 0.5f));
					enemySearchTimer = Time.time + Random.Range(0.75f, 1.25f)*enemySearchInterval;
				}
			}
			else break;
			
			timeout -= Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Stops first so the turn happens in place. Offsets under 0.1 m are ignored, and the facing
	/// vector is kept at length 1 or less.
	/// </summary>
	public void RotateTowards(Vector3 position)
	{
		CharacterMotor motor = (CharacterMotor)GetComponent("CharacterMotor");
		
		Stop ();
		
		Vector3 direction = position - transform.position;
		direction.y = 0;
			
		if (direction.magnitude < 0.1) return;
		// Set the direction to where the destination is!
		Vector3 dir1 = direction;
		if (dir1.magnitude <= 1) dir1 = Vector3.ClampMagnitude(direction, 1);
		else dir1 = dir1.normalized;
		motor.desiredFacingDirection = dir1;
	}

	public void MoveTowards(Vector3 position)
	{
		CharacterMotor motor = (CharacterMotor)GetComponent("CharacterMotor");
		
		Vector3 direction = position - transform.position;
		direction.y = 0;
		
		// Within 0.5 m horizontally the character stops instead of steering.
		if (direction.magnitude < 0.5f)
		{
			Stop();
		}
		else
		{
			// Set the direction to where the destination is!
			Vector3 dir1 = direction;
			if (dir1.magnitude <= 1) dir1 = Vector3.ClampMagnitude(direction, 1);
			else dir1 = dir1.normalized;
			motor.desiredFacingDirection = dir1;
			
			// Get forward direction
			Vector3 forward = transform.TransformDirection(Vector3.forward);
			
			// Calculate move speed to decrease it when character is not facing in the target direction
			float forwardSpeed = Vector3.Dot(forward, direction.normalized);
			forwardSpeed = Mathf.Clamp01(forwardSpeed);
			
			// Reduce move speed when character is turned away from movement direction
			direction = forward * motor.maxForwardSpeed * forwardSpeed;
		
			// Move towards the destination!
			Vector3 dir2 = Vector3.forward * forwardSpeed;
			// Movement is set along local forward, so the motor walks where the body faces while
			// it turns toward desiredFacingDirection.
			if (dir2.magnitude <= 1) dir2 = Vector3.ClampMagnitude(dir2, 1);
			else dir2 = dir2.normalized;
			motor.desiredMovementDirection = dir2;
			
			// Inform the motor that it should head in the given direction.
			SendMessage("SetSpeed", motor.maxForwardSpeed*forwardSpeed, SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Backs straight away along local backward at full speed; offsets longer than 2 m stop the
	/// character instead.
	/// </summary>
	public void MoveBackwards(Vector3 position)
	{
		CharacterMotor motor = (CharacterMotor)GetComponent("CharacterMotor");
		
		Vector3 direction = position - transform.position;
		direction.y = 0;
		
		if (direction.magnitude > 2.0f)
		{
			Stop();
		}
		else
		{
			// Get forward direction
			Vector3 forward = Vector3.forward;
			if (forward.magnitude <= 1) forward = Vector3.ClampMagnitude(forward, 1);
			else forward = forward.normalized;

			// Move towards the destination!
			Vector3 dir3 = -forward;
			if (dir3.magnitude <= 1) dir3 = Vector3.ClampMagnitude(dir3, 1);
			else dir3 = dir3.normalized;
			motor.desiredMovementDirection = dir3;
			
			// Inform the motor that it should head in the given direction.
			SendMessage("SetSpeed", motor.maxForwardSpeed, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	/// <summary>
	/// Picks the connected waypoint most in front of the body by largest dot product; -10 lies
	/// below any dot value (minimum -1), so any connected waypoint other than the current one wins,
	/// and with none the current waypoint is returned.
	/// </summary>
	public AutoWayPoint PickNextWaypoint (AutoWayPoint currentWaypoint)
	{
		// Get forward direction
		Vector3 forward = transform.TransformDirection(Vector3.forward);

		// Check all possible waypoints
		AutoWayPoint bestWaypoint = currentWaypoint;
		float bestWay = -10.0f;
		
		foreach (AutoWayPoint next in currentWaypoint.connected)
		{
			Vector3 dirToPoint = Vector3.Normalize(next.transform.position - transform.position);
		
			// How much is waypoint in the front of our direction?
			float way = Vector3.Dot(dirToPoint, forward);

			// We need the waypoint which is the closest to our direction, since we don't want to move back or sideways
			if (way > bestWay && next != currentWaypoint)
			{
				// It will be connected to the current one and will be forward
				bestWay = way;
				bestWaypoint = next;
			}
		}

		return bestWaypoint;
	}

	/// <summary>
	/// Nearest "Enemy"-tagged object by squared distance that is also visible within attackRange;
	/// the distance test runs first, so farther objects skip the linecast. Returns null when none
	/// is visible.
	/// </summary>
	public GameObject FindClosest ()
	{
		GameObject[] objects = null;
		
		objects = GameObject.FindGameObjectsWithTag("Enemy");

		GameObject closest = null;
		float distance = Mathf.Infinity;
		Vector3 position = transform.position;
		
		// Iterate through them and find the closest one
		foreach (GameObject obj in objects)
		{
			Vector3 diff = obj.transform.position - position;
			float curDistance = diff.sqrMagnitude;
			if (curDistance < distance)
			if (CanSeeTarget(obj.transform, attackRange))
			{
				closest = obj;
				distance = curDistance;
			}
		}
		return closest;
	}
	/// <summary>
	/// After the delay a line plays only if none is playing; lines that arrive meanwhile are
	/// dropped, not queued. Example: 3 local clips and 2 transmitted, with rand 2, plays only the
	/// local clip.
	/// </summary>
	public IEnumerator MaySpeak (AudioClip[] sound, AudioClip[] transmitted, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		if (!playing)
		{
			playing = true;
			
			int rand = 0;
			if (sound.Length != 0)	rand = Random.Range(0, sound.Length);
			else					rand = Random.Range(0, transmitted.Length);
		
			if (sound.Length != 0)
			if (sound[rand] != null)
			{
				audio.clip = sound[rand];
				audio.volume = vol;
				audio.Play();
			}
	
			if (transmitted.Length > rand)
			if (transmitted[rand] != null)
			player.audio.PlayOneShot(transmitted[rand], player.audio.volume);

			// Waiting for the clip length keeps playing set until the line ends.
			if (sound.Length != 0 && sound[rand] != null) yield return new WaitForSeconds(sound[rand].length);
			else if (transmitted.Length > rand && transmitted[rand] != null) yield return new WaitForSeconds(transmitted[rand].length);

			playing = false;
		}
	}
	/// <summary>
	/// Same flow as MaySpeak, but with the given clips; either may be null.
	/// </summary>
	public IEnumerator IndexedSpeak (AudioClip sound, AudioClip transmitted, float delay)
	{
		yield return new WaitForSeconds(delay);
		
		if (!playing)
		{
			playing = true;
			
			if (sound != null)
			{
				audio.clip = sound;
				audio.volume = vol;
				audio.Play();
			}
			if (transmitted != null) player.audio.PlayOneShot(transmitted, player.audio.volume);

			if (sound != null)		yield return new WaitForSeconds(sound.length);
			else if (transmitted != null) yield return new WaitForSeconds(transmitted.length);

			playing = false;
		}
	}
	/// <summary>
	/// index selects the same entry in both arrays; conversation is skipped while an enemy is
	/// visible, and 0.3 s is added to the delay.
	/// </summary>
	public void Conversation (int index, float delay)
	{
		if (conversationSound.Length != 0 || conversationTransmit.Length != 0)
		if (!CanSeeTarget(closestEnemy, attackRange))
		if (conversationSound.Length == 0) StartCoroutine(IndexedSpeak(null, conversationTransmit[index], delay + 0.3f));
		else
		if (conversationTransmit.Length == 0) StartCoroutine(IndexedSpeak(conversationSound[index], null, delay + 0.3f));
		else StartCoroutine(IndexedSpeak(conversationSound[index], conversationTransmit[index], delay + 0.3f));
	}

	/// <summary>
	/// Casts down from target up to gridProjectionDist against gridProjectionMask; returns the
	/// ground point, or the target unchanged when nothing is hit.
	/// </summary>
	public Vector3 GridProjection (Vector3 target, float gridProjectionDist)
	{
		RaycastHit hit = new RaycastHit();
		bool found = false;
		
		found = Physics.Raycast(target, -Vector3.up, out hit, gridProjectionDist, gridProjectionMask.value);		

		if (found)
		{
			Debug.DrawRay(target, -Vector3.up*hit.distance, Color.cyan);
			return hit.point;
		}
	
		return target;
	}
	
	void OnEnable ()
	{
		// Get vector when enabled
		
		if (usePathfinding)
		{
			foundPosition = transform.position;
			// Clears any old path so a re-enabled agent stands still until a new path arrives.
			PathComplete(null);
		}
	}
}
