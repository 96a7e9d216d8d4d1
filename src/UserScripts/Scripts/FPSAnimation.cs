/*
 * Drives the first-person arms' animations and related movement state from input and controller
 * state every frame. Start caches sibling components and registers each per-weapon clip array on
 * the Animation component under indexed names such as "walk0" and "walk1". Update then picks clips
 * by using player.currentWeapon as the index, together with velocity, the run, aim and shoot flags
 * and the ground state. It also times falls to broadcast ApplyDamage, plays random idle clips,
 * sends footstep messages, drives an "ArmIK" component's members by reflection and eases the
 * crouch height. The Reloading, WeaponChanged and DeactivateBomb coroutines hold the static busy
 * flag while they run, which blocks shooting, idles and aim arm snapping.
 */
using UnityEngine;
using System.Collections;
using System.Reflection;

[System.Serializable]
[AddComponentMenu("Shooter Engine/Player/FPS Animation")]
public class FPSAnimation : MonoBehaviour
{

/// <summary>
/// Factors multiply together: a base ground speed of 10 gives 7 when walking and 6.3 when walking
/// crouched.
/// </summary>
public float crouchMultiplier = 0.9f;
public float walkMultiplier = 0.7f;
/// <summary>
/// Update compares whether shift is held against this value, so when it is true, holding shift
/// runs; when false, holding shift walks.
/// </summary>
public bool defaultIsWalk = true;
/// <summary>
/// Seconds after lastFireTime before aim is dropped while moving; zero or less turns the timeout
/// off.
/// </summary>
public float aimTime;
public Animation animatedMesh;
/// <summary>
/// Each clip array is indexed by weapon index, and element i is registered as the array's base name
/// plus i, for example "stand2".
/// </summary>
public AnimationClip[] standAnims = new AnimationClip[1];
public AnimationClip[] standAimAnims = new AnimationClip[1];
public AnimationClip[] standShootAnims = new AnimationClip[1];
public float standAnimsSpeed = 1.0f;
public AnimationClip[] walkAnims = new AnimationClip[1];
public AnimationClip[] walkAimAnims = new AnimationClip[1];
public AnimationClip[] walkShootAnims = new AnimationClip[1];
public float walkAnimsSpeed = 1.0f;
public float walkHeadBobMultiplier = 1.0f;
public AnimationClip[] runAnims = new AnimationClip[1];
public AnimationClip[] runAimAnims = new AnimationClip[1];
public AnimationClip[] runShootAnims = new AnimationClip[1];
public float runAnimsSpeed = 1.0f;
public float runHeadBobMultiplier = 1.0f;
public AnimationClip[] reloadAnims = new AnimationClip[1];
public AnimationClip changeWeaponAnim;
public bool setTimeForChange;
public float timeForChangeWeapon = 0.3f;
public AnimationClip jumpingAnimation;
public AudioClip jumpingSound;
/// <summary>
/// Seconds airborne before a plain fall starts the falling clip; a jump is only treated as landed
/// after this time too.
/// </summary>
public float fallTimeThreshold = 0.2f;
public bool fallingDamage = true;
/// <summary>
/// Falls longer than this broadcast half of maximumHitPoints as damage; falls longer than
/// deadTimeThreshold add twice the maximum.
/// </summary>
public float injuredTimeThreshold = 1.0f;
public float deadTimeThreshold = 2.0f;
public AnimationClip[] idleAnimations;
public AudioClip[] idleSounds;
public bool alwaysSnapHandToWeapon;
/// <summary>
/// These extend alwaysSnapHandToWeapon to airborne frames and to idle clips.
/// </summary>
public bool includingJump = true;
public bool includingIdle = true;
public Transform leftFoot;
public Transform rightFoot;
public Transform playerObject;
/// <summary>
/// Local Y that playerObject eases toward while crouched.
/// </summary>
public float crouchedPlayerObjectY;
public float crouchedColliderHeight = 1.0f;
public float crouchedColliderCenterY = -0.5f;
[HideInInspector]
public bool grounded = true;
[HideInInspector]
public bool aim;
[HideInInspector]
public bool shoot;
[HideInInspector]
public bool gunIsEmpty;
[HideInInspector]
public float playerObjectPos;
/// <summary>
/// Static, so it is shared by every instance; true while reload, weapon change or bomb deactivation
/// runs.
/// </summary>
public static bool busy;

private Rigidbody rb;
private FPSController c;
private FPSCamera cam;
private FPSPlayer player;
private FadeGUITexture crosshair;
private AimWeapons[] aimWeapons;

private bool crouch;
private bool run;
private bool doJumping;
private bool doWaiting;
private float fallingTimer;
private float idleTimer;
private bool jumpSound;
private bool jump;
private bool superJump;
private bool injured;
private bool dead;
private bool waiting;
/// <summary>
/// Standing collider and playerObject values captured in Start; Crouch restores them when standing
/// up.
/// </summary>
private float currColliderHeight;
private float currColliderCenterY;
private float currPlayerObjectY;
private float playerObjectVelocity;
/// <summary>
/// Base values captured once, so the multipliers in Update never compound from frame to frame.
/// </summary>
private float curGroundSpeed;
private Vector2 curHeadBobDist;
/// <summary>
/// Refreshed on aim, fire and down-sight; the aimTime timeout is measured from it.
/// </summary>
private float lastFireTime;
private string pauseFilterEffect;
private float footstepTime;
/// <summary>
/// Time.time before which no further footstep is sent.
/// </summary>
private float footstepTimer;
private bool swapFoot;
/// <summary>
/// AudioSource volume at Start, reused for the jump one-shot and idle sounds.
/// </summary>
private float vol;
private string idleClip;


public virtual void Start() 
{
	rb = GetComponent<Rigidbody>();
	c = (FPSController)GetComponent(typeof(FPSController));
	cam = (FPSCamera)Camera.main.GetComponent(typeof(FPSCamera));
	player = (FPSPlayer)GetComponent(typeof(FPSPlayer));
	crosshair = (FadeGUITexture)player.crosshairGUI.gameObject.GetComponent(typeof(FadeGUITexture));
	aimWeapons = FindObjectsOfType(typeof(AimWeapons)) as AimWeapons[];
	// Name of a component on the main camera that IsDead looks up by name and disables.
	pauseFilterEffect = ((cg)FindObjectOfType(typeof(cg))).pauseFilterEffect;
	
	// Falls back to the first Animation in the children when none is assigned or its object is
	// inactive.
	if(animatedMesh == null || !animatedMesh.gameObject.active) animatedMesh = (Animation)gameObject.GetComponentInChildren(typeof(Animation));
	currColliderHeight = GetComponent<CapsuleCollider>().height;
	currColliderCenterY = GetComponent<CapsuleCollider>().center.y;
	currPlayerObjectY = playerObject.localPosition.y;
	playerObjectPos = currPlayerObjectY;
	curGroundSpeed = c.groundSpeed;
	curHeadBobDist = cam.headBobDistance;
	vol = GetComponent<AudioSource>().volume;
		
	if(player.currentWeapon == 0) aim = false; // make sure that arms starts initial at rest position
		
	// Setup animations
	if(standAnims.Length!=0) SetupAnimation(standAnims, "stand", 2, standAnimsSpeed);
	// Shoot and reload clips sit on layer 4 and the jump on layer 3, above the movement clips on
	// layer 2, so they override them on shared bones.
	if(standAimAnims.Length!=0) SetupAnimation(standAimAnims, "standAim", 2, standAnimsSpeed);
	if(standShootAnims.Length!=0) SetupAnimation(standShootAnims, "standShoot", 4, standAnimsSpeed);
	if(walkAnims.Length!=0) SetupAnimation(walkAnims, "walk", 2, walkAnimsSpeed);
	if(walkAimAnims.Length!=0) SetupAnimation(walkAimAnims, "walkAim", 2, walkAnimsSpeed);
	if(walkShootAnims.Length!=0) SetupAnimation(walkShootAnims, "walkShoot", 4, walkAnimsSpeed);
	if(runAnims.Length!=0) SetupAnimation(runAnims, "run", 2, runAnimsSpeed);
	if(runAimAnims.Length!=0) SetupAnimation(runAimAnims, "runAim", 2, runAnimsSpeed);
	if(runShootAnims.Length!=0) SetupAnimation(runShootAnims, "runShoot", 4, runAnimsSpeed);
	if(reloadAnims.Length!=0) SetupAnimation(reloadAnims, "reload", 4, 1.0f);
	
	// Setup change weapon animation
	if(changeWeaponAnim!=null)
	{
		// The change weapon clip keeps its own clip name and is not renamed per weapon.
		animatedMesh[changeWeaponAnim.name].wrapMode = WrapMode.Once;
		animatedMesh[changeWeaponAnim.name].layer = 4;
	}
	
	// Setup jumping and falling animation
	if(jumpingAnimation!=null)
	{
		// ClampForever holds the last frame through the whole time in the air, until Stop is
		// called on landing.
		animatedMesh[jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
		animatedMesh[jumpingAnimation.name].layer = 3;
		doJumping = true;
		// Starting ungrounded makes the first frame on the ground run the landing branch, which
		// resets the timers.
		grounded = false;
	}
	
	// Setup idle animations
	if(idleAnimations.Length!=0)
	{
		foreach(AnimationClip anim in idleAnimations)
		{
			animatedMesh[anim.name].wrapMode = WrapMode.Once;
			animatedMesh[anim.name].layer = 2;
		}
		doWaiting = true;
	}

	animatedMesh.playAutomatically = false;
}


/// <summary>
/// Registers each non-null clip as newName plus its index, so walkAnims[2] becomes "walk2"; null
/// entries are skipped and their names never exist.
/// </summary>
public virtual void SetupAnimation(AnimationClip[] animationClip, string newName, int animLayer, float speed) 
{
	for(int i=0; i<animationClip.Length; i++)
	{
		if(animationClip[i] != null)
		{
			animatedMesh.AddClip(animationClip[i], newName+i);
			animatedMesh[newName+i].wrapMode = WrapMode.Once;
			animatedMesh[newName+i].layer = animLayer;
			animatedMesh[newName+i].speed = speed;
		}
	}
}


/// <summary>
/// Sets a public field by name, or else a property, after converting the value with
/// Convert.ChangeType, so the int 1 can go into a float member; if neither member exists, nothing
/// is set.
/// </summary>
private static void SetComponentValue(Component target, string memberName, object value)
{
	System.Type type = target.GetType();
	FieldInfo field = type.GetField(memberName);
	if(field != null)
	{
		field.SetValue(target, System.Convert.ChangeType(value, field.FieldType));
		return;
	}
	PropertyInfo property = type.GetProperty(memberName);
	if(property != null) property.SetValue(target, System.Convert.ChangeType(value, property.PropertyType), null);
}


public virtual void Update() 
{
   	// Looked up by type name every frame; each later use checks it for null.
   	Component a = GetComponent("ArmIK");
   	
   	// Set speed
   	if(FPSCamera.downSight || (Input.GetKey("left shift") || Input.GetKey("right shift")) != defaultIsWalk)
   	{
   		// Walk branch. With defaultIsWalk true and shift released, false != true holds, so the
   		// player walks. Crouching or down-sight applies crouchMultiplier on top of walkMultiplier.
   		c.groundSpeed = !crouch && !FPSCamera.downSight ? curGroundSpeed * walkMultiplier : curGroundSpeed * crouchMultiplier * walkMultiplier;
   		run = false;
   	}
   	else if(!FPSCamera.downSight)
   	{
   		// Run branch: full base speed, scaled only by crouchMultiplier while crouched.
   		c.groundSpeed = !crouch ? curGroundSpeed : curGroundSpeed * crouchMultiplier;
   		run = true;
   	}
   	
   	// Set head bob
   	cam.headBobDistance = !crouch && !FPSCamera.downSight ? curHeadBobDist : curHeadBobDist * crouchMultiplier;
   	
   	// Falling and jumping behaviour
   	if(doJumping)
   	{
   		// A new jump restarts the jumping clip from time 0.
   		if(c.jumping)
   		{
   			grounded = false;
   			jump = true;
   			// A super jump is exempt from fall damage until landing clears the flag.
   			if(c.superJump) superJump = true;
   			animatedMesh.CrossFade(jumpingAnimation.name, 0.1f);
	   		animatedMesh[jumpingAnimation.name].time = 0;
   			animatedMesh[jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
   		}
   		else if(grounded && !c.grounded) grounded = false;
   		else
   		{
   			// Landing: the controller is grounded while this script is not; after a jump, this
   			// only counts once fallingTimer has passed fallTimeThreshold.
   			if(!grounded && c.grounded && (!jump || (jump && fallingTimer > fallTimeThreshold)))
   			{
   				// Play sound
   				if(jumpSound)
   				{
   					if(jumpingSound != null) GetComponent<AudioSource>().PlayOneShot(jumpingSound, vol);
   					jumpSound = false;
   				}
   				
   				// Damage
   				if(injured)
   				{
   					// Both flags can be set, so a fall past deadTimeThreshold broadcasts 0.5 and
   					// then 2.0 times maximumHitPoints.
   					BroadcastMessage("ApplyDamage", 0.5f * player.maximumHitPoints);
   					injured = false;
   				}
   				if(dead)
   				{
   					BroadcastMessage("ApplyDamage", 2.0f * player.maximumHitPoints);
   					dead = false;
   				}

   				animatedMesh.Stop(jumpingAnimation.name);
	   			fallingTimer = 0;
	   			jump = false;
	   			superJump = false;
   				grounded = true;
   			}
   			else if(!grounded && fallingTimer < fallTimeThreshold)
   			{
   				// First phase of a fall: the falling clip starts only for non-jump falls, once the
   				// threshold is reached.
   				fallingTimer += Time.deltaTime;
   				if(fallingTimer >= fallTimeThreshold && !jump)
   				{
   					animatedMesh.CrossFade(jumpingAnimation.name, 0.2f);
   					animatedMesh[jumpingAnimation.name].time = 0;
	   				animatedMesh[jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
   				}
   			}
   			else if(!grounded && fallingTimer > fallTimeThreshold)
   			{
   				fallingTimer += Time.deltaTime;
   				// A landing sound is only queued after more than 0.5 s in the air.
   				if(fallingTimer > 0.5) jumpSound = true;
   				if(fallingTimer > injuredTimeThreshold && !superJump && fallingDamage) injured = true;
   				if(fallingTimer > deadTimeThreshold && !superJump && fallingDamage) dead = true;
   			}
   		}
   	}
   	
   	// Idle animations
   	if(doWaiting)
   	{
   		// The idle timer counts only while nearly still, not aiming, not busy and standing.
   		if(rb.velocity.magnitude < 0.3f && !aim && !busy && !crouch)
   		{
   			idleTimer += Time.deltaTime;
   			if(idleTimer > 3)
   			{
   				if(rb.velocity.magnitude < 0.3f && !aim && !busy && !crouch)
		   		{

			   		int index = UnityEngine.Random.Range(0, idleAnimations.Length); //select random number for idle
		   			string clipName = null;
		   			clipName = idleAnimations[index].name;
		   			// Idle sounds pair with idle clips by index; a clip with no matching sound
		   			// plays silently.
		   			if(idleSounds.Length>index) GetComponent<AudioSource>().clip = idleSounds[index];
		   			// A clip is only restarted if it has not started or has run to its end, so a
		   			// playing idle is not cut off.
		   			if(animatedMesh[clipName].time == 0 ||
		   				animatedMesh[clipName].time >= animatedMesh[clipName].length)
		   			{
		   				animatedMesh[clipName].time = 0;
			   			animatedMesh.CrossFade(clipName, 0.3f); //Play selected animation
			   			animatedMesh[clipName].wrapMode = WrapMode.Once;
			   			if(idleSounds.Length>index)
			   			{
			   				GetComponent<AudioSource>().volume = vol;
			   				GetComponent<AudioSource>().Play();
			   			}
			   			idleClip = clipName;
			   			waiting = true;
			   		}
			   		// Resetting to between -6 and -2 means the next idle comes after 5 to 9 more
			   		// seconds of stillness.
			   		idleTimer = -(2+4*UnityEngine.Random.value);
		   		}
   			}
   		}
   		else if(rb.velocity.magnitude >= 0.3f || aim ||  busy || crouch || !grounded)
   		{
   			if(waiting)
   			{
   				if(idleClip != null) animatedMesh.Stop(idleClip);
   				idleTimer = 0;
		   		waiting = false;
   			}
   		}
   	}
	
	// Aim
	if(Screen.lockCursor && Input.GetButtonDown("DownSight") && !aim)
	{
   		// Aim toggles only while the cursor is locked; lastFireTime restarts the aimTime timeout.
   		lastFireTime = Time.time;
   		aim = true;
	}
	else if(Screen.lockCursor && Input.GetButtonDown("DownSight") && aim)
	{
		aim = false;
	}

	// Shoot
	if(Screen.lockCursor && Input.GetButtonDown("Fire1") && aim && !busy) shoot = true;
	else if(Screen.lockCursor && Input.GetButtonDown("Fire1") && !aim) // allow quick aim & shoot
	{
   		// Firing while not aiming only raises the weapon; a later press starts shooting.
   		lastFireTime = Time.time;
		shoot = false;
   		aim = true;
	}
	if(Screen.lockCursor && Input.GetButton("Fire1") && aim && shoot) 
	{
		// Sent every frame while Fire1 is held and shooting is on.
		BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver); 
		lastFireTime = Time.time;
	}
	if(Input.GetButtonUp("Fire1") && shoot) shoot = false;

	// Shoot animations
	if(shoot)
	{
		// Chooses the walking shoot clip above 0.6 speed when not running, the running one when
		// running, otherwise the standing one; a null entry for the weapon skips that branch.
		if(rb.velocity.magnitude > 0.6 && !run && walkShootAnims[player.currentWeapon] != null)
        {
        	// When the shoot and aim clips have equal length, copying the time keeps their cycles
        	// in step. Weapon 0 blends over 0.2 s, while other weapons switch at once.
        	if(animatedMesh["walkShoot" + player.currentWeapon].length == animatedMesh["walkAim" + player.currentWeapon].length)
            animatedMesh["walkShoot" + player.currentWeapon].time = animatedMesh["walkAim" + player.currentWeapon].time;
            if(player.currentWeapon == 0) animatedMesh.CrossFade("walkShoot" + player.currentWeapon, 0.2f);
            else animatedMesh.CrossFade("walkShoot" + player.currentWeapon, 0);
        }
        else if(rb.velocity.magnitude > 0.6 && run && runShootAnims[player.currentWeapon] != null)
        {
        	if(animatedMesh["runShoot" + player.currentWeapon].length == animatedMesh["runAim" + player.currentWeapon].length)
        	animatedMesh["runShoot" + player.currentWeapon].time = animatedMesh["runAim" + player.currentWeapon].time;
            if(player.currentWeapon == 0) animatedMesh.CrossFade("runShoot" + player.currentWeapon, 0.2f);
            else animatedMesh.CrossFade("runShoot" + player.currentWeapon, 0);
		}
		else if(standShootAnims[player.currentWeapon] != null)
        {
        	if(animatedMesh["standShoot" + player.currentWeapon].length == animatedMesh["standAim" + player.currentWeapon].length)
            animatedMesh["standShoot" + player.currentWeapon].time = animatedMesh["standAim" + player.currentWeapon].time;
            if(player.currentWeapon == 0)  animatedMesh.CrossFade("standShoot" + player.currentWeapon, 0.2f);
            else animatedMesh.CrossFade("standShoot" + player.currentWeapon, 0);
        }
	}
    else if(walkShootAnims[player.currentWeapon] != null && animatedMesh.IsPlaying("walkShoot" + player.currentWeapon))
    {
        // When not shooting, only the first shoot clip found playing is stopped in a given frame.
        animatedMesh.Stop("walkShoot" + player.currentWeapon);
    }
    else if(runShootAnims[player.currentWeapon] != null && animatedMesh.IsPlaying("runShoot" + player.currentWeapon))
    {
        animatedMesh.Stop("runShoot" + player.currentWeapon);
    }
    else if(standShootAnims[player.currentWeapon] != null && animatedMesh.IsPlaying("standShoot" + player.currentWeapon))
    {
        animatedMesh.Stop("standShoot" + player.currentWeapon);
    }

	// Regular animations
    if(rb.velocity.magnitude > 0.6 && !run)
    {
    	// The aim clip is used while aiming, and also when the plain walk clip is missing.
    	if(!aim && walkAnims[player.currentWeapon] != null) animatedMesh.CrossFade("walk" + player.currentWeapon, 0.2f);
        else if(walkAimAnims[player.currentWeapon] != null) animatedMesh.CrossFade("walkAim" + player.currentWeapon, 0.2f);
        // Bob speed is pi over half the clip's cycle time: a 1 s walkAim clip with speed and
        // multiplier 1 gives pi / 0.5 = 2pi, one bob cycle per second.
        cam.headBobSpeed = walkAnimsSpeed * Mathf.PI / (0.5f * walkHeadBobMultiplier * animatedMesh[(walkAimAnims[player.currentWeapon] != null ? "walkAim" : "walk") + player.currentWeapon].length);
		// Footsteps need a jumping clip assigned (doJumping), the player grounded and the step
		// timer expired.
		if(doJumping && grounded && Time.time > footstepTimer)
		{
			// Feet alternate; if leftFoot is null, the right foot is used every step. FootPrint is
			// held back on ladders, but OnFootStrike is always sent.
			if(leftFoot != null && swapFoot)
   			{
   				if(!c.ladderClimbing) BroadcastMessage("FootPrint", leftFoot, SendMessageOptions.DontRequireReceiver);
   				swapFoot = !swapFoot;
   			}
			else if(rightFoot != null)
   			{
   				if(!c.ladderClimbing) BroadcastMessage("FootPrint", rightFoot, SendMessageOptions.DontRequireReceiver);
   				swapFoot = !swapFoot;
   			}
			BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
			// The next step is half a cycle away: a 1 s clip with speed and multiplier 1 gives 0.5
			// s, so two steps per cycle.
			footstepTimer = Time.time + 0.5f * walkHeadBobMultiplier * animatedMesh[(walkAimAnims[player.currentWeapon] != null ? "walkAim" : "walk") + player.currentWeapon].length / walkAnimsSpeed;
		}
    }
    else if(rb.velocity.magnitude > 0.6 && run)
    {
    	if(!aim && runAnims[player.currentWeapon] != null) animatedMesh.CrossFade("run" + player.currentWeapon, 0.2f);
        else if(runAimAnims[player.currentWeapon] != null) animatedMesh.CrossFade("runAim" + player.currentWeapon, 0.2f);
        // Same bob and footstep timing as walking, using the run clips and run multipliers.
        cam.headBobSpeed = runAnimsSpeed * Mathf.PI / (0.5f * runHeadBobMultiplier * animatedMesh[(runAimAnims[player.currentWeapon] != null ? "runAim" : "run") + player.currentWeapon].length);
		if(doJumping && grounded && Time.time > footstepTimer)
		{
			if(leftFoot != null && swapFoot)
   			{
   				if(!c.ladderClimbing) BroadcastMessage("FootPrint", leftFoot, SendMessageOptions.DontRequireReceiver);
   				swapFoot = !swapFoot;
   			}
			else if(rightFoot != null)
   			{
   				if(!c.ladderClimbing) BroadcastMessage("FootPrint", rightFoot, SendMessageOptions.DontRequireReceiver);
   				swapFoot = !swapFoot;
   			}
			BroadcastMessage("OnFootStrike", SendMessageOptions.DontRequireReceiver);
			footstepTimer = Time.time + 0.5f * runHeadBobMultiplier * animatedMesh[(runAimAnims[player.currentWeapon] != null ? "runAim" : "run") + player.currentWeapon].length / runAnimsSpeed;
		}
    }
    else if(!waiting)
    {
        // Skipped while an idle clip plays, so the idle is not blended away.
        if(!aim && standAnims[player.currentWeapon] != null) animatedMesh.CrossFade("stand" + player.currentWeapon, 0.2f);
        else if(standAimAnims[player.currentWeapon] != null) animatedMesh.CrossFade("standAim" + player.currentWeapon, 0.2f);
    }
    
    // Snap left arm onto the weapon
	if(a != null && player.currentWeapon != 0 && player.weapon[player.currentWeapon].leftArmPos != null
		&& alwaysSnapHandToWeapon && !aim && !busy && ((!waiting && grounded) || (includingJump && !grounded) || (includingIdle && waiting)))
    {
   		// Not aiming: snaps the left hand to the weapon's leftArmPos if grounded and not idling,
   		// or airborne with includingJump, or idling with includingIdle.
   		SetComponentValue(a, "aimWeapon", player.weapon[player.currentWeapon].leftArmPos);
   		SetComponentValue(a, "adjustment", 1);
    }
	else if(a != null && alwaysSnapHandToWeapon && (!aim  || busy)) SetComponentValue(a, "adjustment", 0);
    // Aiming with a weapon other than 0 snaps the hand, updates the crosshair and turns on every
    // AimWeapons.
    if(aim && !busy) 
    {
    	// Snap left arm onto the weapon
    	if(player.currentWeapon != 0) 
    	{
	   		if(a != null && player.weapon[player.currentWeapon].leftArmPos != null)
	   		{
		   		SetComponentValue(a, "aimWeapon", player.weapon[player.currentWeapon].leftArmPos);
		   		SetComponentValue(a, "adjustment", 1);
	   		}
			// Without a camera aim target, the crosshair is hidden and down-sight is cleared; with
			// one, the crosshair shows unless already down-sighted.
			if(!CameraAimTargets.aimed)
			{
				crosshair.Fade(false);
				FPSCamera.downSight = false;
			}
			else if(!FPSCamera.downSight) crosshair.Fade(true);
   			foreach(AimWeapons i in aimWeapons) {i.on = true;}
   		}
    }
    else
    {
	    // Releases the hand only when alwaysSnapHandToWeapon is off, since that case is handled
	    // above.
	    if(a != null && !alwaysSnapHandToWeapon) SetComponentValue(a, "adjustment", 0);
   		crosshair.Fade(false);
   		foreach(AimWeapons i in aimWeapons) {i.on = false;}
   	}
	// Down-sight forces aim and keeps lastFireTime fresh, so aimTime never ends it.
	if(FPSCamera.downSight)
	{
		aim = true;
		crosshair.Fade(false);
   		lastFireTime = Time.time;
	}
	
   	// With aimTime 2 and a last fire at 10 s, moving at 12.1 s drops aim, while standing still
   	// keeps it.
   	if(aim && aimTime > 0 && (Time.time - lastFireTime) > aimTime)
   	{
   		if(rb.velocity.magnitude > 0.6) aim = false;
   	}
   	// Weapon 0 can never aim.
   	if(player.currentWeapon == 0) aim = false;
   	
	// Crouch
	Vector3 objectPosition = playerObject.localPosition;
	// Eases toward playerObjectPos over about 0.2 s; playerObjectVelocity carries the damping
	// state between frames.
	objectPosition.y = Mathf.SmoothDamp(playerObject.localPosition.y, playerObjectPos, ref playerObjectVelocity, 0.2f);
	playerObject.localPosition = objectPosition;
	if(Input.GetButtonDown("Crouch")) Crouch();
}


/// <summary>
/// Toggles between the crouched and standing collider height, center Y and playerObject target;
/// only the Y of the center changes.
/// </summary>
public virtual void Crouch() 
{
	if(!crouch) 
   	{
   		GetComponent<CapsuleCollider>().height = crouchedColliderHeight;
   		Vector3 center = GetComponent<CapsuleCollider>().center;
   		center.y = crouchedColliderCenterY;
   		GetComponent<CapsuleCollider>().center = center;
   		playerObjectPos = crouchedPlayerObjectY;
   		crouch = true;
   	}
   	else
   	{
   		GetComponent<CapsuleCollider>().height = currColliderHeight;
   		Vector3 center = GetComponent<CapsuleCollider>().center;
   		center.y = currColliderCenterY;
   		GetComponent<CapsuleCollider>().center = center;
   		playerObjectPos = currPlayerObjectY;
   		crouch = false;
   	}
}    


/// <summary>
/// Holds busy for reloadTime while the reload clip plays, stops the clip if it is still running,
/// then clears gunIsEmpty.
/// </summary>
public virtual IEnumerator Reloading(float reloadTime) 
{
	busy = true;
	shoot = false;
    if(reloadAnims[player.currentWeapon] != null) animatedMesh.CrossFade("reload" + player.currentWeapon, 0.2f);
    yield return new WaitForSeconds(reloadTime);
    if(reloadAnims[player.currentWeapon] != null && animatedMesh.IsPlaying("reload" + player.currentWeapon)) 
    	animatedMesh.Stop("reload" + player.currentWeapon);
    gunIsEmpty = false;
    busy = false;
}    


/// <summary>
/// Re-resolves animatedMesh in case the active arms changed. It waits either the fixed time or the
/// clip length; with neither, it finishes without waiting.
/// </summary>
public virtual IEnumerator WeaponChanged() 
{
	busy = true;
	shoot = false;
	if(animatedMesh == null || !animatedMesh.gameObject.active) animatedMesh = (Animation)gameObject.GetComponentInChildren(typeof(Animation));
	if(changeWeaponAnim!=null) animatedMesh.CrossFade(changeWeaponAnim.name, 0.2f);
    if(setTimeForChange) yield return new WaitForSeconds(timeForChangeWeapon);
    else if(changeWeaponAnim!=null) yield return new WaitForSeconds(animatedMesh[changeWeaponAnim.name].length);
	if(changeWeaponAnim!=null && animatedMesh.IsPlaying(changeWeaponAnim.name)) animatedMesh.Stop(changeWeaponAnim.name);
    if(player.currentWeapon == 0) aim = false;
    gunIsEmpty = false;
    busy = false;
}    


/// <summary>
/// Crouches for deactivateTime if the player was standing and stands up afterward; a player who was
/// already crouched stays crouched.
/// </summary>
public virtual IEnumerator DeactivateBomb(float deactivateTime) 
{
	busy = true;
	shoot = false;
	bool wasCrouch = false;
	if(!crouch) Crouch();
	else wasCrouch = true;
    yield return new WaitForSeconds(deactivateTime);
    if(!wasCrouch) Crouch();
    busy = false;
}    


/// <summary>
/// Stops shooting until a reload or weapon change clears the flag.
/// </summary>
public virtual void  GunIsEmpty() 
{
	gunIsEmpty = true;
	shoot = false;
}        


/// <summary>
/// Clears pending fall sound and damage so no landing damage follows death, lowers aim, stands the
/// player up and disables the named camera effect if present.
/// </summary>
public virtual void  IsDead() 
{
	if(doJumping)
	{
		grounded = false;
		jumpSound = false;
		injured = false;
		dead = false;
	}
	aim = false;
	shoot = false;
	if(crouch) Crouch();
	
	// disable screen effects if applicable
	if(Camera.main.gameObject.GetComponent(pauseFilterEffect) != null) ((Behaviour)Camera.main.gameObject.GetComponent(pauseFilterEffect)).enabled = false;
}
}
