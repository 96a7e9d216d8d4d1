/*
 * Drives a character's legacy Unity Animation component from player input each frame. Update
 * pushes a movement and facing vector into a CharacterMotor component by reflection, runs a jump,
 * fall and landing state machine that also applies fall damage, plays idle clips after standing
 * still, and turns Fire1, Fire2 and Zoom presses into aim and shoot states plus the static
 * OrbitCamera.downSight flag. Start must run first: it registers the upper-body clips under
 * generated names such as "aiming0", "cshoot1" or "reload2", and later code looks them up by
 * prefix plus player.currentWeapon. Reloading, WeaponChanged and DeactivateBomb are coroutines
 * that hold the static busy flag, shared by every instance, while their clip plays. They save
 * down-sight in inSight so it can be restored afterwards.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[AddComponentMenu("Shooter Engine/Player/Player Animation")]
public class PlayerAnimation : MonoBehaviour
{
    /// <summary>
    /// Scales the desired movement vector while crouched; with the default 0.8, full stick input
    /// becomes 0.8.
    /// </summary>
    public float crouchMultiplier;

    /// <summary>
    /// Applied when the shift state differs from defaultIsWalk. Update also rewrites it through
    /// CrossFadeMaxSpeed: toward currWalkMultiplier while aiming, and toward 1 otherwise. At 1 the
    /// shift scaling is skipped and defaultIsWalk is cleared.
    /// </summary>
    public float walkMultiplier;

    /// <summary>
    /// When true, plain movement is the slow one and shift gives full speed. Update sets it while
    /// aiming with a non-zero weapon and clears it when walkMultiplier is 1 or busy is set.
    /// </summary>
    public bool defaultIsWalk;

    [HideInInspector]
    public bool aim;

    [HideInInspector]
    public bool shoot;

    [HideInInspector]
    public bool gunIsEmpty;

    /// <summary>
    /// Seconds since lastFireTime after which aiming drops, but only while moving faster than 0.3;
    /// zero or less disables the timeout.
    /// </summary>
    public float aimTime;

    /// <summary>
    /// Mixing root for clip 0 of SetupAnimations when player.hasWeapon[0] is true; every other
    /// upper-body clip mixes from spine instead.
    /// </summary>
    public Transform handsSpine;

    public Transform spine;

    public AnimationClip[] aimingAnims;

    public AnimationClip[] shootAnims;

    public AnimationClip[] reloadAnims;

    public AnimationClip[] crouchAimingAnims;

    public AnimationClip[] crouchShootAnims;

    public AnimationClip[] crouchReloadAnims;

    public AnimationClip changeWeaponAnim;

    public AnimationClip crouchChangeWeapon;

    public bool setTimeForChange;

    public float timeForChangeWeapon;

    public AnimationClip deactivateAnimation;

    /// <summary>
    /// Clip names indexed by player.currentWeapon, so each weapon index used needs an entry here
    /// and in locomotionCrouch.
    /// </summary>
    public string[] locomotionAnims;

    public string[] locomotionCrouch;

    public AnimationClip jumpingAnimation;

    /// <summary>
    /// Time offset into the jump clip at which each jump or fall crossfade starts.
    /// </summary>
    public float jumpTimeStart;

    /// <summary>
    /// Seconds airborne without a jump before the jump clip is played as a falling pose. It also
    /// separates the short-air branch from the fall-damage branch.
    /// </summary>
    public float fallTimeThreshold;

    public AudioClip jumpingSound;

    public AnimationClip[] idleAnimations;

    /// <summary>
    /// idleSounds[i] is played with idle clip i only when the array is long enough to have that
    /// index.
    /// </summary>
    public AudioClip[] idleSounds;

    /// <summary>
    /// When true, idle clips are registered as "idleAnimation"+i on layer 2, masked to the spine.
    /// Otherwise they play full body under their own names and hand back to locomotion when idling
    /// ends.
    /// </summary>
    public bool idleOnlyUpperBody;

    /// <summary>
    /// Lets ArmIK hold the left hand on the weapon outside of aiming; includingJump and
    /// includingIdle extend that to airborne and idle states.
    /// </summary>
    public bool alwaysSnapHandToWeapon;

    public bool includingJump;

    public bool includingIdle;

    /// <summary>
    /// Crouch applies this value and the two below; the matching curr* fields hold the standing
    /// values captured in Start, which Crouch restores.
    /// </summary>
    public float crouchedControllerHeight;

    public float crouchedControllerCenterY;

    public float crouchedPlayerObjectY;

    /// <summary>
    /// Static, so one reload, weapon change or bomb deactivation blocks aiming, idling and hand
    /// snapping on every instance.
    /// </summary>
    public static bool busy;

    /// <summary>
    /// Local rotation at Start; it is applied before the camera rotation when building the desired
    /// facing direction.
    /// </summary>
    private Quaternion originalRotation;

    private CharacterController controller;

    private FPSPlayer player;

    private Transform playerObject;

    private OrbitCamera orbitScript;

    private FadeGUITexture crosshair;

    private AimWeapons[] aimWeapons;

    private HeadLookController headLookControl;

    /// <summary>
    /// HeadLook rotationMultiplier read at Start. Shooting sets the property to zero and this value
    /// restores it.
    /// </summary>
    private float headLookRotation;

    private bool crouch;

    private bool doJumping;

    private bool doWaiting;

    /// <summary>
    /// Starts true, but Start clears it when a jump clip exists. The first grounded report from the
    /// motor then runs the landing branch, which crossfades into locomotion.
    /// </summary>
    private bool grounded;

    /// <summary>
    /// Seconds spent airborne. It is compared with fallTimeThreshold and with the 0.5, 0.9 and 1.2
    /// second fall-consequence marks, and reset on landing.
    /// </summary>
    private float fallingTimer;

    private float idleTimer;

    private bool jumpSound;

    private bool jump;

    /// <summary>
    /// Set while airborne and applied on landing: jumpSound plays the landing clip, injured deals
    /// half of max hit points, and dead deals double.
    /// </summary>
    private bool injured;

    private bool dead;

    /// <summary>
    /// True once an idle clip has been started; the next move, aim, busy or crouch state stops it.
    /// </summary>
    private bool waiting;

    /// <summary>
    /// True while DeactivateBomb runs; WeaponChanged then leaves busy alone, and the head-look
    /// effect is not faded out.
    /// </summary>
    private bool deactivate;

    /// <summary>
    /// Remembers that down-sight was on when something forced it off, so reload, weapon change,
    /// deactivation or regaining the target can turn it back on.
    /// </summary>
    private bool inSight;

    private float lastFireTime;

    private float currWalkMultiplier;

    private float currControllerHeight;

    private float currControllerCenterY;

    private float currPlayerObjectY;

    /// <summary>
    /// Last pose passed to SetupAiming; it is only stored.
    /// </summary>
    private AnimationClip aimPose;

    /// <summary>
    /// AudioSource volume captured at Start, used for the landing one-shot and restored before idle
    /// sounds play.
    /// </summary>
    private float vol;

    /// <summary>
    /// Inspector defaults. Each clip and name array starts with one null slot; the Setup methods
    /// skip null clips, so those names stay unregistered.
    /// </summary>
    public PlayerAnimation()
    {
        this.crouchMultiplier = 0.8f;
        this.walkMultiplier = 0.5f;
        this.aimTime = 2f;
        this.aimingAnims = new AnimationClip[1];
        this.shootAnims = new AnimationClip[1];
        this.reloadAnims = new AnimationClip[1];
        this.crouchAimingAnims = new AnimationClip[1];
        this.crouchShootAnims = new AnimationClip[1];
        this.crouchReloadAnims = new AnimationClip[1];
        this.timeForChangeWeapon = 0.3f;
        this.locomotionAnims = new String[1];
        this.locomotionCrouch = new String[1];
        this.fallTimeThreshold = 0.2f;
        this.idleOnlyUpperBody = true;
        this.includingJump = true;
        this.includingIdle = true;
        this.crouchedControllerHeight = 0.9f;
        this.crouchedControllerCenterY = 0.47f;
        this.crouchedPlayerObjectY = 0.8f;
        this.grounded = true;
    }

    static PlayerAnimation()
    {
        busy = false;
    }

    public virtual void Start()
    {
        originalRotation = base.transform.localRotation;
        currWalkMultiplier = walkMultiplier;
        // Components are fetched once here; a missing FPSPlayer, CharacterController or
        // HeadLookController fails at these lookups rather than in Update.
        controller = (CharacterController)base.GetComponent(typeof(CharacterController));
        player = (FPSPlayer)base.GetComponent(typeof(FPSPlayer));
        crosshair = (FadeGUITexture)player.crosshairGUI.gameObject.GetComponent(typeof(FadeGUITexture));
        // The object tagged "Player" is moved up and down in local Y by Crouch.
        playerObject = GameObject.FindWithTag("Player").transform;
        orbitScript = (OrbitCamera)Camera.main.GetComponent(typeof(OrbitCamera));
        aimWeapons = (AimWeapons[])UnityEngine.Object.FindObjectsOfType(typeof(AimWeapons));
        headLookControl = (HeadLookController)base.GetComponent(typeof(HeadLookController));
        // Head look starts off; SetupAiming raises it while aiming.
        headLookControl.effect = 0;
        // HeadLook is found by type name and read through the UnityScript runtime, so the property
        // name must match that component exactly.
        Component component = base.GetComponent("HeadLook");
        if (component != null)
        {
            headLookRotation = RuntimeServices.UnboxSingle(UnityRuntimeServices.GetProperty(component, "rotationMultiplier"));
        }
        currControllerHeight = controller.height;
        currControllerCenterY = controller.center.y;
        currPlayerObjectY = playerObject.localPosition.y;
        vol = GetComponent<UnityEngine.AudioSource>().volume;
        // Layer choice sets which clip wins over which: aiming and shooting sit on layer 2, reload
        // and weapon change on layer 3, above both locomotion and aiming.
        if (Extensions.get_length(aimingAnims) != 0)
        {
            SetupAnimations(aimingAnims, "aiming", 2);
        }
        if (Extensions.get_length(shootAnims) != 0)
        {
            SetupAnimations(shootAnims, "shoot", 2);
        }
        if (Extensions.get_length(reloadAnims) != 0)
        {
            // Reload clips go through SetupAnims, so they always mix from spine, never from
            // handsSpine.
            SetupAnims(reloadAnims, "reload", 3);
        }
        if (Extensions.get_length(crouchAimingAnims) != 0)
        {
            SetupAnimations(crouchAimingAnims, "caiming", 2);
        }
        if (Extensions.get_length(crouchShootAnims) != 0)
        {
            SetupAnimations(crouchShootAnims, "cshoot", 2);
        }
        if (Extensions.get_length(crouchReloadAnims) != 0)
        {
            SetupAnims(crouchReloadAnims, "creload", 3);
        }
        if (changeWeaponAnim != null)
        {
            SetupAnimation(changeWeaponAnim, "changeWeaponUpperBody", 3);
        }
        if (crouchChangeWeapon != null)
        {
            SetupAnimation(crouchChangeWeapon, "cchangeWeaponUpperBody", 3);
        }
        if (deactivateAnimation != null)
        {
            SetupAnimation(deactivateAnimation, "deactivateUpperBody", 2);
        }
        if (jumpingAnimation != null)
        {
            // ClampForever holds the last jump frame while airborne, until landing crossfades
            // away.
            GetComponent<UnityEngine.Animation>()[jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
            doJumping = true;
            grounded = false;
        }
        if (Extensions.get_length(idleAnimations) != 0)
        {
            if (idleOnlyUpperBody)
            {
                SetupAnims(idleAnimations, "idleAnimation", 2);
            }
            else
            {
                int num = 0;
                AnimationClip[] array = idleAnimations;
                int length = array.Length;
                while (num < length)
                {
                    // Full-body idles keep their own clip names, so they must already be in the
                    // Animation component.
                    GetComponent<UnityEngine.Animation>()[array[num].name].wrapMode = WrapMode.Loop;
                    num++;
                }
            }
            doWaiting = true;
        }
        // Automatic playback is disabled on both the Animation and the LegAnimator, so the Play
        // below starts the current weapon's locomotion clip.
        GetComponent<UnityEngine.Animation>().playAutomatically = false;
        Component component2 = base.GetComponent("LegAnimator");
        RuntimeServices.SetProperty(component2, "startAutomatically", false);
        if (GetComponent<UnityEngine.Animation>()[locomotionAnims[player.currentWeapon]] != null)
        {
            GetComponent<UnityEngine.Animation>().Play(locomotionAnims[player.currentWeapon]);
        }
    }

    /// <summary>
    /// Registers clip i as newNames+i so the index matches player.currentWeapon; for example three
    /// aiming clips become "aiming0", "aiming1" and "aiming2". Every state loops on the given
    /// layer, masked to the spine except the handsSpine case.
    /// </summary>
    public virtual void SetupAnimations(AnimationClip[] animationClips, string newNames, int animLayers)
    {
        for (int i = 0; i < animationClips.Length; i++)
        {
            if (animationClips[i] != null)
            {
                GetComponent<UnityEngine.Animation>().AddClip(animationClips[i], newNames + i);
                AnimationState animationState = GetComponent<UnityEngine.Animation>()[newNames + i];
                if (player.hasWeapon[0] && i == 0)
                {
                    animationState.AddMixingTransform(handsSpine);
                }
                else
                {
                    animationState.AddMixingTransform(spine);
                }
                animationState.wrapMode = WrapMode.Loop;
                animationState.layer = animLayers;
            }
        }
    }

    /// <summary>
    /// Same naming and looping as SetupAnimations, but always masked to spine.
    /// </summary>
    public virtual void SetupAnims(AnimationClip[] animClip, string n, int l)
    {
        for (int i = 0; i < animClip.Length; i++)
        {
            if (animClip[i] != null)
            {
                GetComponent<UnityEngine.Animation>().AddClip(animClip[i], n + i);
                AnimationState animationState = GetComponent<UnityEngine.Animation>()[n + i];
                animationState.AddMixingTransform(spine);
                animationState.wrapMode = WrapMode.Loop;
                animationState.layer = l;
            }
        }
    }

    /// <summary>
    /// Registers one clip under a fixed name. There is no null check, so Start calls it only for
    /// assigned clips.
    /// </summary>
    public virtual void SetupAnimation(AnimationClip animationClip, string newName, int animLayer)
    {
        GetComponent<UnityEngine.Animation>().AddClip(animationClip, newName);
        AnimationState animationState = GetComponent<UnityEngine.Animation>()[newName];
        animationState.AddMixingTransform(spine);
        animationState.wrapMode = WrapMode.Loop;
        animationState.layer = animLayer;
    }

    public virtual void Update()
    {
        // Motor and ArmIK are looked up by type name every frame; ArmIK may be absent and is
        // null-checked below.
        Component component = base.GetComponent("CharacterMotor");
        Component component2 = base.GetComponent("ArmIK");
        Vector3 desiredMovementDirection =  default(Vector3);
        // Direct mapping applies when combined controls are off, while aiming, when the orbit
        // camera is not in third person, or in down-sight. Horizontal maps to x and Vertical to z,
        // clamped to length 1, so (1,0,1) with length 1.414 becomes (0.707,0,0.707).
        if (!GameStatus.combinedControls || aim || !orbitScript.startThirdPerson || OrbitCamera.downSight)
        {
            desiredMovementDirection = new Vector3(Input.GetAxis("Horizontal"), 0f, Input.GetAxis("Vertical"));
            if (!(desiredMovementDirection.magnitude <= 1f))
            {
                desiredMovementDirection = desiredMovementDirection.normalized;
            }
        }
        else if (GameStatus.combinedControls)
        {
            // Camera-relative mapping. The input is clamped in the XY plane, then its length is
            // squared for a softer response, so 0.5 becomes 0.25. It is rotated by the camera, the
            // camera's back axis is turned onto the character's up, and the result is taken into
            // the character's local space.
            desiredMovementDirection = new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), 0f);
            if (!(desiredMovementDirection.magnitude <= 1f))
            {
                desiredMovementDirection = desiredMovementDirection.normalized;
            }
            desiredMovementDirection = desiredMovementDirection.normalized * Mathf.Pow(desiredMovementDirection.magnitude, 2f);
            desiredMovementDirection = OrbitCamera.rotation * desiredMovementDirection;
            Quaternion rotation = Quaternion.FromToRotation(OrbitCamera.rotation * -Vector3.forward, base.transform.up);
            desiredMovementDirection = rotation * desiredMovementDirection;
            desiredMovementDirection = Quaternion.Inverse(base.transform.rotation) * desiredMovementDirection;
        }
        // This is an exclusive-or of shift with defaultIsWalk. With walkMultiplier 0.5 and
        // crouching at 0.8, full input becomes 0.4.
        if (walkMultiplier != 1f && (Input.GetKey("left shift") || Input.GetKey("right shift")) != defaultIsWalk)
        {
            desiredMovementDirection *= walkMultiplier;
        }
        if (crouch)
        {
            desiredMovementDirection *= crouchMultiplier;
        }
        RuntimeServices.SetProperty(component, "desiredMovementDirection", desiredMovementDirection);
        if (!GameStatus.combinedControls || aim || !orbitScript.startThirdPerson || OrbitCamera.downSight)
        {
            // Facing follows the camera's forward in this mode; the camera-relative branch passes
            // zero instead.
            RuntimeServices.SetProperty(component, "desiredFacingDirection", originalRotation * OrbitCamera.rotation * Vector3.forward);
        }
        else if (GameStatus.combinedControls)
        {
            RuntimeServices.SetProperty(component, "desiredFacingDirection", Vector3.zero);
        }
        // The order of branches matters. A motor jump comes first, then leaving the ground, then
        // landing, then short airtime, and last a long fall.
        if (doJumping)
        {
            if (RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(component, "jumping")))
            {
                grounded = false;
                jump = true;
                // jump=true below stops the falling branch from restarting the same clip.
                GetComponent<UnityEngine.Animation>().CrossFade(jumpingAnimation.name, 0.1f);
                GetComponent<UnityEngine.Animation>()[jumpingAnimation.name].time = jumpTimeStart;
                GetComponent<UnityEngine.Animation>()[jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
            }
            else if (grounded && !RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(component, "grounded")))
            {
                // Walking off a ledge: mark airborne so the falling timer starts on the next
                // frames.
                grounded = false;
            }
            else if (!grounded && RuntimeServices.ToBool(UnityRuntimeServices.GetProperty(component, "grounded")))
            {
                // Landing: the consequences set during the fall are applied once here, then
                // cleared.
                if (jumpSound)
                {
                    if (jumpingSound != null)
                    {
                        GetComponent<AudioSource>().PlayOneShot(jumpingSound, vol);
                    }
                    jumpSound = false;
                }
                if (injured)
                {
                    // With maximumHitPoints of 100 this deals 50; the dead case below deals 200.
                    BroadcastMessage("ApplyDamage", 0.5f * player.maximumHitPoints);
                    injured = false;
                }
                if (dead)
                {
                    BroadcastMessage("ApplyDamage", 2f * player.maximumHitPoints);
                    dead = false;
                }
                if (!crouch)
                {
                    if (GetComponent<UnityEngine.Animation>()[locomotionAnims[player.currentWeapon]] != null)
                    {
                        GetComponent<UnityEngine.Animation>().CrossFade(locomotionAnims[player.currentWeapon], 0.1f);
                    }
                }
                else if (GetComponent<UnityEngine.Animation>()[locomotionCrouch[player.currentWeapon]] != null)
                {
                    GetComponent<UnityEngine.Animation>().CrossFade(locomotionCrouch[player.currentWeapon], 0.1f);
                }
                // Resets the air state so the next takeoff starts counting from zero.
                fallingTimer = 0;
                jump = false;
                grounded = true;
            }
            else if (!grounded && !(fallingTimer >= fallTimeThreshold))
            {
                // Short airtime. Once the timer reaches fallTimeThreshold (0.2 s by default)
                // without a jump, the jump clip plays as a fall.
                fallingTimer += Time.deltaTime;
                if (fallingTimer >= fallTimeThreshold && !jump)
                {
                    GetComponent<UnityEngine.Animation>().CrossFade(jumpingAnimation.name, 0.2f);
                    GetComponent<UnityEngine.Animation>()[jumpingAnimation.name].time = jumpTimeStart;
                    GetComponent<UnityEngine.Animation>()[jumpingAnimation.name].wrapMode = WrapMode.ClampForever;
                }
            }
            else if (!grounded && !(fallingTimer <= fallTimeThreshold))
            {
                // Long fall: the timer keeps counting from takeoff, and passing 0.5, 0.9 and 1.2
                // seconds flags landing sound, injury and death.
                fallingTimer += Time.deltaTime;
                if (fallingTimer > 0.5f)
                {
                    jumpSound = true;
                }
                if (fallingTimer > 0.9f)
                {
                    injured = true;
                }
                if (fallingTimer > 1.2f)
                {
                    dead = true;
                }
            }
        }
        if (doWaiting)
        {
            if (controller.velocity.magnitude == 0f && !aim && !busy && !crouch)
            {
                // Counts still time; after more than 3 seconds a random idle index is chosen from
                // 0 to the last clip.
                idleTimer += Time.deltaTime;
                if (!(idleTimer <= 3f) && controller.velocity.magnitude == 0f && !aim && !busy && !crouch)
                {
                    int num = UnityEngine.Random.Range(0, Extensions.get_length(idleAnimations));
                    String name = null;
                    if (idleOnlyUpperBody)
                    {
                        // Upper-body idles are looked up by their generated name, full-body idles
                        // by their clip name.
                        name = GetComponent<UnityEngine.Animation>()["idleAnimation" + num].name;
                    }
                    else
                    {
                        name = idleAnimations[num].name;
                    }
                    if (Extensions.get_length(idleSounds) > num)
                    {
                        GetComponent<UnityEngine.AudioSource>().clip = idleSounds[num];
                    }
                    // The clip is only (re)started if it is at time zero or has reached its
                    // length, so a playing idle is not cut off.
                    if (GetComponent<UnityEngine.Animation>()[name].time == 0f || !(GetComponent<UnityEngine.Animation>()[name].time < GetComponent<UnityEngine.Animation>()[name].length))
                    {
                        GetComponent<UnityEngine.Animation>()[name].time = 0f;
                        GetComponent<UnityEngine.Animation>().CrossFade(name, 0.3f);
                        GetComponent<UnityEngine.Animation>()[name].wrapMode = WrapMode.Loop;
                        if (Extensions.get_length(idleSounds) > num)
                        {
                            GetComponent<UnityEngine.AudioSource>().volume = vol;
                            GetComponent<UnityEngine.AudioSource>().Play();
                        }
                        waiting = true;
                    }
                    // A negative timer delays the next idle. For example, Random.value 0.5 gives
                    // -4, so the next pick comes after another 7 seconds still; the range is 5 to
                    // 9 seconds.
                    idleTimer = -(2 + 4 * UnityEngine.Random.value);
                }
            }
            else if (controller.velocity.magnitude > 0f || aim || busy || crouch || !grounded)
            {
                // Leaving idle: upper-body idles are stopped by name, while full-body idles hand
                // back to the current locomotion clip if grounded and standing.
                if (waiting)
                {
                    if (idleOnlyUpperBody)
                    {
                        int i = 0;
                        while (i < idleAnimations.Length)
                        {
                            if (idleAnimations[i] != null && GetComponent<UnityEngine.Animation>().IsPlaying("idleAnimation" + i))
                            {
                                GetComponent<UnityEngine.Animation>().Stop("idleAnimation" + i);
                            }
                            i++;
                        }
                    }
                    else if (grounded && !crouch && GetComponent<UnityEngine.Animation>()[locomotionAnims[player.currentWeapon]] != null)
                    {
                        GetComponent<UnityEngine.Animation>().CrossFade(locomotionAnims[player.currentWeapon]);
                    }
                    idleTimer = 0;
                    waiting = false;
                }
            }
        }
        // Aiming starts only with a locked cursor, on a Fire2 press or while Zoom is held. Zoom
        // does not restore down-sight from inSight.
        if (Screen.lockCursor && ((Input.GetButtonDown("Fire2") && !aim) || Input.GetButton("Zoom")))
        {
            if (inSight && !Input.GetButton("Zoom"))
            {
                OrbitCamera.downSight = true;
            }
            lastFireTime = Time.time;
            aim = true;
        }
        else if (Screen.lockCursor && Input.GetButtonDown("Fire2") && aim && !Input.GetButton("Zoom"))
        {
            // A second Fire2 press ends aiming; an active down-sight is dropped but remembered in
            // inSight.
            if (OrbitCamera.downSight)
            {
                OrbitCamera.downSight = false;
                inSight = true;
            }
            aim = false;
        }
        if (Screen.lockCursor && Input.GetButtonDown("Fire1") && aim)
        {
            shoot = true;
            if (!crouch)
            {
                // When the shoot and aiming clips are the same length, the shoot clip starts at
                // the aiming clip's time so the pose does not jump.
                if (GetComponent<UnityEngine.Animation>()["shoot" + player.currentWeapon].length == GetComponent<UnityEngine.Animation>()["aiming" + player.currentWeapon].length)
                {
                    GetComponent<UnityEngine.Animation>()["shoot" + player.currentWeapon].time = GetComponent<UnityEngine.Animation>()["aiming" + player.currentWeapon].time;
                }
                // Weapon 0 blends into shooting over 0.2 seconds; every other weapon switches at
                // once.
                if (player.currentWeapon == 0)
                {
                    GetComponent<UnityEngine.Animation>().CrossFadeQueued("shoot" + player.currentWeapon, 0.2f, QueueMode.PlayNow);
                }
                else
                {
                    GetComponent<UnityEngine.Animation>().CrossFadeQueued("shoot" + player.currentWeapon, 0, QueueMode.PlayNow);
                }
            }
            else
            {
                if (GetComponent<UnityEngine.Animation>()["cshoot" + player.currentWeapon].length == GetComponent<UnityEngine.Animation>()["caiming" + player.currentWeapon].length)
                {
                    GetComponent<UnityEngine.Animation>()["cshoot" + player.currentWeapon].time = GetComponent<UnityEngine.Animation>()["caiming" + player.currentWeapon].time;
                }
                if (player.currentWeapon == 0)
                {
                    GetComponent<UnityEngine.Animation>().CrossFadeQueued("cshoot" + player.currentWeapon, 0.2f, QueueMode.PlayNow);
                }
                else
                {
                    GetComponent<UnityEngine.Animation>().CrossFadeQueued("cshoot" + player.currentWeapon, 0, QueueMode.PlayNow);
                }
            }
            Component component3 = base.GetComponent("HeadLook");
            if (component3 != null)
            {
                // Head rotation is zeroed while shooting and restored from headLookRotation once
                // shoot is false.
                RuntimeServices.SetProperty(component3, "rotationMultiplier", 0f);
            }
        }
        else if (Screen.lockCursor && Input.GetButtonDown("Fire1") && !aim)
        {
            // Fire1 while not aiming only raises aim without shooting; the shot comes on the next
            // press.
            if (inSight)
            {
                OrbitCamera.downSight = true;
            }
            lastFireTime = Time.time;
            shoot = false;
            aim = true;
        }
        if (Screen.lockCursor && Input.GetButton("Fire1") && aim && shoot)
        {
            // Sent every frame Fire1 is held; DontRequireReceiver avoids an error when nothing
            // handles Fire.
            BroadcastMessage("Fire", SendMessageOptions.DontRequireReceiver);
            lastFireTime = Time.time;
        }
        if (Input.GetButtonUp("Fire1") && shoot)
        {
            shoot = false;
        }
        if (!shoot)
        {
            // Stops the standing shoot clip if it plays; otherwise it stops the crouched one,
            // whether or not it is playing.
            if (GetComponent<UnityEngine.Animation>().IsPlaying("shoot" + player.currentWeapon))
            {
                GetComponent<UnityEngine.Animation>().Stop("shoot" + player.currentWeapon);
            }
            else
            {
                GetComponent<UnityEngine.Animation>().Stop("cshoot" + player.currentWeapon);
            }
            Component component4 = base.GetComponent("HeadLook");
            if (component4 != null)
            {
                RuntimeServices.SetProperty(component4, "rotationMultiplier", headLookRotation);
            }
        }
        // For example, with aimTime 2 and the last shot at 10 s, aiming drops at any time after 12
        // s while moving faster than 0.3. Standing still keeps aim.
        if (aim && !(aimTime <= 0f) && !(Time.time - lastFireTime <= aimTime) && !(controller.velocity.magnitude <= 0.3f))
        {
            aim = false;
        }
        // The hand snaps only for non-zero weapons with a leftArmPos, when not aiming or busy. It
        // applies grounded and not idle, airborne if includingJump, or idle if includingIdle.
        if (component2 != null && player.currentWeapon != 0 && player.weapon[player.currentWeapon].leftArmPos != null && alwaysSnapHandToWeapon && !aim && !busy && (grounded && !waiting || includingJump && !grounded || includingIdle && waiting))
        {
            RuntimeServices.SetProperty(component2, "aimWeapon", player.weapon[player.currentWeapon].leftArmPos);
            RuntimeServices.SetProperty(component2, "adjustment", 1);
        }
        else if (component2 != null && alwaysSnapHandToWeapon && (!aim || busy))
        {
            // Releases the hand when snapping is enabled but the snap conditions fail, for example
            // when busy.
            RuntimeServices.SetProperty(component2, "adjustment", 0);
        }
        if (aim && !busy)
        {
            // The aiming clip is re-requested every frame with zero fade while not shooting, and
            // SetupAiming raises head look step by step.
            if (!shoot && !crouch)
            {
                GetComponent<UnityEngine.Animation>().CrossFadeQueued("aiming" + player.currentWeapon, 0, QueueMode.PlayNow);
                SetupAiming(GetComponent<UnityEngine.Animation>()["aiming" + player.currentWeapon].clip);
            }
            else if (!shoot)
            {
                GetComponent<UnityEngine.Animation>().CrossFadeQueued("caiming" + player.currentWeapon, 0, QueueMode.PlayNow);
                SetupAiming(GetComponent<UnityEngine.Animation>()["caiming" + player.currentWeapon].clip);
            }
            if (player.currentWeapon != 0)
            {
                if (component2 != null && player.weapon[player.currentWeapon].leftArmPos != null)
                {
                    RuntimeServices.SetProperty(component2, "aimWeapon", player.weapon[player.currentWeapon].leftArmPos);
                    RuntimeServices.SetProperty(component2, "adjustment", 1);
                }
                defaultIsWalk = true;
                // The crosshair and down-sight follow CameraAimTargets.aimed; losing the target
                // drops down-sight and saves it in inSight for when the target is regained.
                if (!CameraAimTargets.aimed)
                {
                    crosshair.Fade(false);
                    if (OrbitCamera.downSight)
                    {
                        OrbitCamera.downSight = false;
                        inSight = true;
                    }
                }
                else if (!OrbitCamera.downSight)
                {
                    crosshair.Fade(true);
                    if (inSight)
                    {
                        OrbitCamera.downSight = true;
                    }
                }
                int j = 0;
                AimWeapons[] array = aimWeapons;
                int length = array.Length;
                while (j < length)
                {
                    array[j].on = true;
                    j++;
                }
            }
            // Started every frame in this branch; once walkMultiplier equals the goal, the
            // coroutine ends at once.
            StartCoroutine_Auto(CrossFadeMaxSpeed(currWalkMultiplier, 0.3f));
        }
        else
        {
            if (GetComponent<UnityEngine.Animation>().IsPlaying("aiming" + player.currentWeapon))
            {
                GetComponent<UnityEngine.Animation>().Stop("aiming" + player.currentWeapon);
            }
            else
            {
                GetComponent<UnityEngine.Animation>().Stop("caiming" + player.currentWeapon);
            }
            if (!deactivate)
            {
                // Each frame moves the effect 12×deltaTime of the way to 0, so 1 becomes 0.76 at
                // 0.02 s frames; it snaps to 0 within 0.01.
                if (!(Mathf.Abs(0f - headLookControl.effect) <= 0.01f))
                {
                    headLookControl.effect = Mathf.Lerp(headLookControl.effect, 0f, Time.deltaTime * 12f);
                }
                else
                {
                    headLookControl.effect = 0f;
                }
            }
            if (component2 != null && !alwaysSnapHandToWeapon)
            {
                RuntimeServices.SetProperty(component2, "adjustment", 0);
            }
            if (walkMultiplier == 1f || busy)
            {
                defaultIsWalk = false;
            }
            crosshair.Fade(false);
            int k = 0;
            AimWeapons[] array2 = aimWeapons;
            int length2 = array2.Length;
            while (k < length2)
            {
                array2[k].on = false;
                k++;
            }
            StartCoroutine_Auto(CrossFadeMaxSpeed(1f, 0.3f));
        }
        // Down-sight forces aim and refreshes lastFireTime, so the aimTime timeout cannot end it.
        if (OrbitCamera.downSight)
        {
            aim = true;
            crosshair.Fade(false);
            inSight = false;
            lastFireTime = Time.time;
        }
        if (Input.GetButtonDown("Crouch"))
        {
            Crouch();
        }
    }

    /// <summary>
    /// Moves headLookControl.effect toward 1 with the same 12×deltaTime step used for fading it
    /// out, snapping to 1 within 0.01.
    /// </summary>
    public virtual void SetupAiming(AnimationClip pose)
    {
        if (aimPose != pose)
        {
            aimPose = pose;
        }
        if (!(Mathf.Abs(1f - headLookControl.effect) <= 0.01f))
        {
            headLookControl.effect = Mathf.Lerp(headLookControl.effect, 1f, Time.deltaTime * 12f);
        }
        else
        {
            headLookControl.effect = 1f;
        }
    }

    /// <summary>
    /// Fades walkMultiplier linearly over fadeLength; from 0.5 to 1 over 0.3 s, it is 0.75 at 0.15
    /// s. The last assignment lands exactly on the goal.
    /// </summary>
    public virtual IEnumerator CrossFadeMaxSpeed(float goalValue, float fadeLength)
    {
        if (walkMultiplier == goalValue)
        {
            yield break;
        }
        float startTime = Time.time;
        float startValue = walkMultiplier;
        while (Time.time < startTime + fadeLength)
        {
            walkMultiplier = Mathf.Lerp(startValue, goalValue, Mathf.InverseLerp(startTime, startTime + fadeLength, Time.time));
            yield return null;
        }
        walkMultiplier = goalValue;
    }

    /// <summary>
    /// Toggles crouch. Crouching shrinks the controller, lowers its center and the tagged player
    /// object, and blends to the crouched locomotion clip. Standing restores the values captured in
    /// Start.
    /// </summary>
    public virtual void Crouch()
    {
        if (!crouch)
        {
            controller.height = crouchedControllerHeight;
            Vector3 center = controller.center;
            controller.center = new Vector3(center.x, crouchedControllerCenterY, center.z);
            Vector3 localPosition = playerObject.localPosition;
            playerObject.localPosition = new Vector3(localPosition.x, crouchedPlayerObjectY, localPosition.z);
            GetComponent<UnityEngine.Animation>().CrossFade(locomotionCrouch[player.currentWeapon], 0.3f);
            crouch = true;
        }
        else
        {
            controller.height = currControllerHeight;
            Vector3 center2 = controller.center;
            controller.center = new Vector3(center2.x, currControllerCenterY, center2.z);
            Vector3 localPosition2 = playerObject.localPosition;
            playerObject.localPosition = new Vector3(localPosition2.x, currPlayerObjectY, localPosition2.z);
            GetComponent<UnityEngine.Animation>().CrossFade(locomotionAnims[player.currentWeapon], 0.3f);
            crouch = false;
        }
    }

    /// <summary>
    /// Holds busy for reloadTime while the standing or crouched reload clip for the current weapon
    /// plays on layer 3, then stops it and restores down-sight.
    /// </summary>
    public virtual IEnumerator Reloading(float reloadTime)
    {
        busy = true;
        shoot = false;
        if (OrbitCamera.downSight)
        {
            OrbitCamera.downSight = false;
            inSight = true;
        }
        if (!crouch)
        {
            GetComponent<UnityEngine.Animation>().CrossFade("reload" + player.currentWeapon, 0.3f);
        }
        else
        {
            GetComponent<UnityEngine.Animation>().CrossFade("creload" + player.currentWeapon, 0.3f);
        }
        yield return new WaitForSeconds(reloadTime);
        // Stops whichever reload clip is playing, so a crouch toggle during the wait is still
        // handled.
        if (GetComponent<UnityEngine.Animation>().IsPlaying("reload" + player.currentWeapon))
        {
            GetComponent<UnityEngine.Animation>().Stop("reload" + player.currentWeapon);
        }
        else
        {
            GetComponent<UnityEngine.Animation>().Stop("creload" + player.currentWeapon);
        }
        if (inSight)
        {
            OrbitCamera.downSight = true;
        }
        gunIsEmpty = false;
        busy = false;
    }

    /// <summary>
    /// Does not touch busy while DeactivateBomb runs, so the deactivation keeps control of the
    /// flag.
    /// </summary>
    public virtual IEnumerator WeaponChanged()
    {
        if (!deactivate)
        {
            busy = true;
        }
        shoot = false;
        if (OrbitCamera.downSight)
        {
            OrbitCamera.downSight = false;
            inSight = true;
        }
        if (!crouch)
        {
            GetComponent<UnityEngine.Animation>().CrossFade("changeWeaponUpperBody", 0.3f);
        }
        else
        {
            GetComponent<UnityEngine.Animation>().CrossFade("cchangeWeaponUpperBody", 0.3f);
        }
        // The wait is either the fixed timeForChangeWeapon or the length of the clip matching the
        // current crouch state.
        if (setTimeForChange)
        {
            yield return new WaitForSeconds(timeForChangeWeapon);
        }
        else if (!crouch)
        {
            yield return new WaitForSeconds(GetComponent<UnityEngine.Animation>()["changeWeaponUpperBody"].length);
        }
        else if (crouch)
        {
            yield return new WaitForSeconds(GetComponent<UnityEngine.Animation>()["cchangeWeaponUpperBody"].length);
        }
        if (GetComponent<UnityEngine.Animation>().IsPlaying("changeWeaponUpperBody"))
        {
            GetComponent<UnityEngine.Animation>().Stop("changeWeaponUpperBody");
        }
        else
        {
            GetComponent<UnityEngine.Animation>().Stop("cchangeWeaponUpperBody");
        }
        // Switching to weapon 0 enters aiming straight away.
        if (player.currentWeapon == 0)
        {
            aim = true;
        }
        if (inSight)
        {
            OrbitCamera.downSight = true;
        }
        gunIsEmpty = false;
        if (!deactivate)
        {
            busy = false;
        }
    }

    /// <summary>
    /// Forces a crouch for the whole deactivation and stands back up at the end only if the
    /// character was standing when it began.
    /// </summary>
    public virtual IEnumerator DeactivateBomb(float deactivateTime)
    {
        deactivate = true;
        busy = true;
        shoot = false;
        if (OrbitCamera.downSight)
        {
            OrbitCamera.downSight = false;
            inSight = true;
        }
        bool wasCrouch = false;
        if (!crouch)
        {
            Crouch();
        }
        else
        {
            wasCrouch = true;
        }
        // The 0.3 second wait matches Crouch's crossfade before the deactivation clip starts. The
        // remaining wait makes the total deactivateTime.
        yield return new WaitForSeconds(0.3f);
        GetComponent<UnityEngine.Animation>().CrossFade("deactivateUpperBody", 0);
        // Head look is forced fully on during deactivation, and Update does not fade it while
        // deactivate is set.
        headLookControl.effect = 1;
        yield return new WaitForSeconds(deactivateTime - 0.3f);
        GetComponent<UnityEngine.Animation>().Stop("deactivateUpperBody");
        headLookControl.effect = 0;
        if (!wasCrouch)
        {
            Crouch();
        }
        if (inSight)
        {
            OrbitCamera.downSight = true;
        }
        busy = false;
        deactivate = false;
    }

    /// <summary>
    /// Clearing shoot stops the Fire broadcast even if Fire1 stays held.
    /// </summary>
    public virtual void GunIsEmpty()
    {
        gunIsEmpty = true;
        shoot = false;
    }

    /// <summary>
    /// Clears pending fall consequences so a later landing does not deal damage or play the landing
    /// sound. It also ends aiming, stands the character up and turns off down-sight.
    /// </summary>
    public virtual void IsDead()
    {
        if (doJumping)
        {
            grounded = false;
            jumpSound = false;
            injured = false;
            dead = false;
        }
        aim = false;
        shoot = false;
        if (crouch)
        {
            Crouch();
        }
        OrbitCamera.downSight = false;
    }

    public virtual void Main()
    {
    }
}
