/*
 * Exercises the player rigs end to end: speech lines, weapon selection, reloading and optics,
 * first-person walking, aiming, shooting, jumping, ladders, crouching and bomb defusing,
 * third-person movement and aiming, and fall deaths in both views. The constructor clears the
 * static flags and settings the player scripts share, and Common builds the ground, the pause
 * object and the crosshair. Fps, Tps or Arsenal then assemble a full rig whose weapons, animation
 * clips and cameras the tests drive through StandIn input and frames. Animation checks rely on the
 * clip names added here and on states named by weapon index, such as walk1 or reload3.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayerTests : SceneTest
{
	/// <summary>
	/// Its type name matches the pauseFilterEffect string set in Common, and it is attached
	/// disabled to the first-person camera.
	/// </summary>
	class PauseBlur : MonoBehaviour { }
	/// <summary>
	/// Counts the OnFire and FrendlyFire messages it receives, so the shooting test can tell which
	/// one a hit produced.
	/// </summary>
	class Target : MonoBehaviour { public int fired, friendly; void OnFire() { fired++; } void FrendlyFire() { friendly++; } }

	GameObject root, cam, arms;
	FPSPlayer player;
	FPSController ctl;
	FPSAnimation anim;
	Animation mesh;
	GUITexture cross;

	public PlayerTests()
	{
		// These statics are shared by every test in the run. xUnit builds a new instance per test,
		// so the constructor restores them each time.
		FPSCamera.downSight = OrbitCamera.downSight = FPSAnimation.busy = PlayerAnimation.busy = CameraAimTargets.aimed = false;
		CameraAimTargets.aimTargetPos = Vector3.zero;
		GameStatus.combinedControls = GameStatus.scrollSelectsWeapons = true;
		GameStatus.mouseSensitivityX = 4; GameStatus.mouseSensitivityY = 1.6f; GameStatus.playerDeaths = 0;
	}

	/// <summary>
	/// Returns four slots sharing one clip, with slots below from left null. Anims("aim", 1) gives
	/// null, aim, aim, aim, so only weapon indexes 1 to 3 have a clip.
	/// </summary>
	static AnimationClip[] Anims(string n, int from = 0) { var c = new AnimationClip(n, 1); return new[] { c, c, c, c }.Select((x, i) => i < from ? null : x).ToArray(); }

	void Common()
	{
		Ground();
		New("Pause").Add<cg>().pauseFilterEffect = "PauseBlur";
		cross = New("Crosshair", typeof(GUITexture), typeof(FadeGUITexture)).Get<GUITexture>();
	}

	/// <summary>
	/// The gun is parented first, then moved to the parent's world position, and it is its own
	/// sight target. Its bullet prefab is tagged Bullet so tests can find fired bullets by tag.
	/// </summary>
	BulletMachineGun Gun(string name, GameObject parent)
	{
		var g = New(name, typeof(AudioSource), typeof(BulletMachineGun), typeof(AimWeapons)).Under(parent).Get<BulletMachineGun>();
		g.transform.position = parent.transform.position; g.startBullets = 10; g.sightTarget = g.transform; g.bullet[0] = Prefab("Bullet"); g.bullet[0].tag = "Bullet";
		return g;
	}

	/// <summary>
	/// Places the root at height 1 with the camera 0.6 above it and the arms under the camera.
	/// Passing gun as false leaves the weapon array empty for Arsenal to fill.
	/// </summary>
	void Fps(bool gun = true)
	{
		Common();
		root = New("Player", typeof(Rigidbody), typeof(CapsuleCollider), typeof(AudioSource), typeof(FPSController), typeof(FPSPlayer)).At(0, 1, 0);
		root.tag = "Player";
		cam = New("Camera", typeof(Camera), typeof(FPSCamera), typeof(CameraAimTargets), typeof(PauseBlur)).Under(root).At(0, 1.6f, 0);
		cam.tag = "MainCamera"; cam.Get<PauseBlur>().enabled = false;
		var aims = cam.Get<CameraAimTargets>(); aims.angleFrom = aims.distanceFrom = cam.transform;
		arms = New("Arms", typeof(Animation)).Under(cam).At(0.3f, 1.4f, 0.2f);
		mesh = arms.Get<Animation>();
		player = root.Get<FPSPlayer>(); player.crosshairGUI = cross;
		player.hasWeapon = new[] { true, true, true, true }; player.weapon = new BulletMachineGun[4];
		if (gun) { player.weapon[1] = Gun("Rifle", arms); player.currentWeapon = 1; }
		ctl = root.Get<FPSController>();
		anim = root.Add<FPSAnimation>(); anim.playerObject = arms.transform; anim.animatedMesh = mesh;
		// Each name fills the FPSAnimation field named with it plus Anims, by reflection.
		foreach (string k in new[] { "stand", "standAim", "standShoot", "walk", "walkAim", "walkShoot", "run", "runAim", "runShoot", "reload" })
			typeof(FPSAnimation).GetField(k + "Anims").SetValue(anim, Anims(k));
		anim.jumpingAnimation = new AnimationClip("jump", 1); anim.idleAnimations = new[] { new AnimationClip("idle", 1) };
		anim.changeWeaponAnim = new AnimationClip("change", 0.5f);
		// The clips are added to the mesh under their clip names, since the tests check IsPlaying
		// by jump, idle and change.
		foreach (var c in new[] { anim.jumpingAnimation, anim.idleAnimations[0], anim.changeWeaponAnim }) mesh.AddClip(c, c.name);
	}

	PlayerSpeech Speech() { Fps(); return root.Add<PlayerSpeech>(); }

	BulletMachineGun[] Arsenal()
	{
		Fps(false);
		// Weapons holds two SwitchWeapons groups: Rifles, with RifleA as primary index 1 and
		// RifleB as secondary index 2, and Pistol, with index 3. Slot 0 of the weapon array stays
		// null.
		GameObject rifles = New("Rifles", typeof(SwitchWeapons)), pistol = New("Pistol", typeof(SwitchWeapons)), weapons = New("Weapons");
		rifles.Under(weapons); pistol.Under(weapons); weapons.Under(arms);
		var g = new[] { null, Gun("RifleA", rifles), Gun("RifleB", rifles), Gun("Pistol", pistol) };
		var s = rifles.Get<SwitchWeapons>();
		s.primaryWeapon = g[1].gameObject; s.primaryIndex = 1; s.secondaryWeapon = g[2].gameObject; s.secondaryIndex = 2;
		s = pistol.Get<SwitchWeapons>(); s.primaryWeapon = g[3].gameObject; s.primaryIndex = 3;
		player.weapon = g; player.currentWeapon = 1;
		// PlayerWeapons is added only after the weapon array and both groups are set up.
		weapons.Add<PlayerWeapons>();
		return g;
	}

	/// <summary>
	/// Builds a third-person rig: a CharacterController centred 1 up, and a Body child tagged
	/// Player at height 1 whose local height the crouch test reads. The camera is free and not
	/// parented to the player.
	/// </summary>
	PlayerAnimation Tps()
	{
		Common();
		root = New("Player", typeof(CharacterController), typeof(CharacterMotor), typeof(AudioSource), typeof(Animation),
			typeof(HeadLookController), typeof(LegAnimator), typeof(FPSPlayer));
		root.Get<CharacterController>().center = new Vector3(0, 1, 0);
		arms = New("Body").Under(root).At(0, 1, 0); arms.tag = "Player";
		cam = New("Camera", typeof(Camera), typeof(OrbitCamera), typeof(CameraAimTargets)); cam.tag = "MainCamera";
		var aims = cam.Get<CameraAimTargets>(); aims.angleFrom = aims.distanceFrom = cam.transform;
		mesh = root.Get<Animation>();
		player = root.Get<FPSPlayer>(); player.crosshairGUI = cross; player.hasWeapon = new[] { true, true };
		player.weapon = new[] { null, Gun("Rifle", root) }; player.currentWeapon = 1;
		var pa = root.Add<PlayerAnimation>();
		pa.aimingAnims = Anims("aim", 1); pa.shootAnims = Anims("shoot", 1); pa.reloadAnims = Anims("reload", 1);
		// The locomotion entries are clip names, matched by the walk and crouch clips added to the
		// mesh below.
		pa.locomotionAnims = new[] { "walk", "walk" }; pa.locomotionCrouch = new[] { "crouch", "crouch" };
		pa.jumpingAnimation = new AnimationClip("jump", 1);
		foreach (var c in new[] { pa.jumpingAnimation, new AnimationClip("walk", 1), new AnimationClip("crouch", 1) }) mesh.AddClip(c, c.name);
		return pa;
	}

	[Fact]
	public void PlayerSpeechSpeaksAtStartOnEnemiesAndPickupsButNotOverAnotherLine()
	{
		var s = Speech();
		AudioClip start = Clip("start"), seen = Clip("seen", 0.2f), noKey = Clip("noKey"), health = Clip("health"), dead = Clip("dead");
		s.atLevelStartSound = new[] { start }; s.enemyDetectionSound = new[] { seen }; s.noKeySound = new[] { noKey };
		s.getHealthSound = new[] { health }; s.currEnemyDeadSound = new[] { dead };
		var enemy = New("Enemy", typeof(BoxCollider)).At(0, 1, 10); enemy.tag = "Enemy";
		StandIn.Run(0.6f);
		// The expected order puts the enemy line first, then the start line, then health. The
		// NoKey line, sent together with GetHealth, never appears, and destroying the enemy adds
		// the dead line.
		player.SendMessage("NoKey"); player.SendMessage("GetHealth");
		StandIn.Run(2.4f);
		Object.Destroy(enemy);
		StandIn.Run(1);
		Assert.Equal(new[] { seen, start, health, dead }, StandIn.ClipsPlayed);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void PlayerSpeechTriggerSpeaksItsLineAfterTheDelayOnce()
	{
		var s = Speech();
		AudioClip a = Clip("a"), b = Clip("b", 0.1f);
		s.triggeredSound = new[] { a, b };
		var once = New("Once", typeof(BoxCollider), typeof(PlayerSpeechTrigger)).Get<PlayerSpeechTrigger>();
		var kept = New("Kept", typeof(BoxCollider), typeof(PlayerSpeechTrigger)).Get<PlayerSpeechTrigger>();
		once.soundIndex = 1; once.delay = 0.5f; kept.deleteAfterUse = false;
		StandIn.Step();
		// A collider on the crosshair object is not the player's and starts nothing. The player's
		// entry plays index 1 after the 0.5 s delay, so nothing has played at 0.4 s and b has
		// played by 0.6 s, after which the trigger is destroyed.
		Send(once, "OnTriggerEnter", cross.gameObject.AddComponent(typeof(BoxCollider)));
		Send(once, "OnTriggerEnter", root.Get<Collider>());
		StandIn.Run(0.4f);
		Assert.Empty(StandIn.ClipsPlayed);
		StandIn.Run(0.2f);
		Assert.Equal(new[] { b }, StandIn.ClipsPlayed);
		Assert.True(once == null);
		// Kept is entered twice, 1.1 s apart, yet adds only one line, a. It survives because
		// deleteAfterUse is false.
		for (int i = 0; i < 2; i++) { Send(kept, "OnTriggerEnter", root.Get<Collider>()); StandIn.Run(1.1f); }
		Assert.Equal(new[] { b, a }, StandIn.ClipsPlayed);
		Assert.True(kept != null);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void PlayerWeaponsReloadsSelectsByKeyAndWheelAndHidesWeaponsForOptics()
	{
		var g = Arsenal();
		var sight = New("laserSight", typeof(LineRenderer)).Under(g[3].gameObject).Get<LineRenderer>();
		var body = New("Body", typeof(Renderer)).Under(g[3].gameObject).Get<Renderer>();
		g[3].scopeTexture = new Texture2D(1, 1);
		StandIn.Step();
		// At start, only the primary of the first group is active.
		Assert.True(g[1].gameObject.active); Assert.False(g[2].gameObject.active); Assert.False(g[3].gameObject.active);
		// Holding key 1 for 0.2 s selects weapon 3, the pistol, and hides RifleA.
		StandIn.Hold("1"); StandIn.Run(0.2f);
		Assert.Equal(3, player.currentWeapon);
		Assert.True(g[3].gameObject.active); Assert.False(g[1].gameObject.active);
		// Reload plays reload3 for the pistol. 2.1 s later the pistol holds 30 bullets and busy is
		// clear.
		StandIn.Hold("Reload"); StandIn.Step();
		Assert.True(mesh.IsPlaying("reload3"));
		StandIn.Run(2.1f);
		Assert.Equal(30, g[3].GetBulletsLeft());
		Assert.False(FPSAnimation.busy);
		// With a scopeTexture set, zooming hides the Body renderer but keeps the laserSight line
		// on. Releasing shows the body again.
		StandIn.Hold("Zoom"); StandIn.Step();
		Assert.False(body.enabled); Assert.True(sight.enabled); Assert.True(g[3].inScope);
		StandIn.Release("Zoom"); StandIn.Step();
		Assert.True(body.enabled);
		// Scrolling down moves from weapon 3 to weapon 2, switching groups.
		StandIn.SetAxis("Mouse ScrollWheel", -1); StandIn.Step();
		Assert.Equal(2, player.currentWeapon);
		Assert.True(g[2].gameObject.active); Assert.False(g[3].gameObject.active);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void SwitchWeaponsSwapsPrimaryAndSecondary()
	{
		var g = Arsenal();
		StandIn.Run(0.2f);
		// SwitchWeapon on the rifles group swaps to the secondary, plays change and sets busy.
		// Busy is clear again 0.6 s later, past the 0.5 s change clip.
		Press("SwitchWeapon");
		Assert.Equal(2, player.currentWeapon);
		Assert.True(g[2].gameObject.active); Assert.False(g[1].gameObject.active);
		Assert.True(mesh.IsPlaying("change")); Assert.True(FPSAnimation.busy);
		StandIn.Run(0.6f);
		Assert.False(FPSAnimation.busy);
		// Holding SwitchWeapon again swaps back to weapon 1.
		StandIn.Hold("SwitchWeapon"); StandIn.Step();
		Assert.Equal(1, player.currentWeapon);
		Assert.True(g[1].gameObject.active); Assert.False(g[2].gameObject.active);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void FpsAnimationWalksBobsAimsAndShoots()
	{
		Fps();
		anim.walkAimAnims = Anims("walkAim", 2); anim.runAimAnims = Anims("runAim", 2);
		var gun = player.weapon[1].transform;
		GameObject wall = New("Wall", typeof(BoxCollider)).At(0, 0, 5);
		wall.Get<BoxCollider>().size = new Vector3(10, 10, 1);
		StandIn.Step();
		// At rest groundSpeed is 2.8, which is 0.7 of 4. The crouch test reads 4 while running and
		// 3.6 crouched.
		Assert.Equal(4 * 0.7f, ctl.groundSpeed, 3);
		// 0.2 s of walking covers more than 0.4. The camera, 0.6 above the root at rest, has
		// bobbed above 0.61.
		StandIn.SetAxis("Vertical", 1); StandIn.Run(0.2f);
		Assert.True(root.transform.position.z > 0.4f);
		Assert.True(cam.transform.localPosition.y > 0.61f);
		Assert.True(mesh.IsPlaying("walk1"));
		StandIn.Hold("left shift"); StandIn.Run(0.2f); StandIn.Release("left shift");
		Assert.True(mesh.IsPlaying("run1"));
		// One frame of Mouse Y at 10 tilts the view up, so the aimed gun must point upward, with
		// forward.y above 0.2, and at the aim target within half a degree.
		StandIn.SetAxis("Vertical", 0); StandIn.SetAxis("Mouse Y", 10); StandIn.Step(); StandIn.SetAxis("Mouse Y", 0);
		Press("DownSight"); StandIn.Run(0.4f);
		Assert.True(anim.aim); Assert.True(mesh.IsPlaying("standAim1"));
		Assert.Equal(1, cross.color.a, 3);
		Assert.True(gun.GetComponent<AimWeapons>().on);
		Assert.True(Vector3.Angle(gun.forward, CameraAimTargets.aimTargetPos - gun.position) < 0.5f && gun.forward.y > 0.2f);
		StandIn.Hold("Fire1"); StandIn.Run(0.1f);
		Assert.True(anim.shoot); Assert.True(mesh.IsPlaying("standShoot1"));
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Bullet"));
		StandIn.Release("Fire1");
		// With the wall 1.2 in front of the camera, holding Zoom leaves downSight off.
		wall.transform.position = cam.transform.position + new Vector3(0, 0, 1.2f);
		StandIn.Hold("Zoom"); StandIn.Run(0.2f);
		Assert.False(FPSCamera.downSight);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void PlayerAnimationMovesFacesAimsAndShootsInThirdPerson()
	{
		var pa = Tps();
		var gun = player.weapon[1];
		// With two idle clips, the state idleAnimation1 plays after 3.5 s standing.
		pa.idleAnimations = new[] { new AnimationClip("idle", 1), new AnimationClip("yawn", 1) };
		pa.idleSounds = new[] { Clip("sigh") };
		StandIn.Run(3.5f);
		Assert.True(mesh.IsPlaying("idleAnimation1"));
		StandIn.SetAxis("Vertical", 1); StandIn.Run(0.5f); StandIn.SetAxis("Vertical", 0);
		Assert.True(root.transform.position.z > 0.5f);
		// A frame of Mouse X at 10 turns the camera. Aiming then turns the body to face the
		// camera's forward within 1 degree, which points toward +x.
		StandIn.SetAxis("Mouse X", 10); StandIn.Step(); StandIn.SetAxis("Mouse X", 0);
		Press("Fire2"); StandIn.Run(0.4f);
		Assert.True(pa.aim); Assert.True(mesh.IsPlaying("aiming1"));
		Assert.True(Vector3.Angle(root.transform.forward, cam.transform.forward) < 1 && cam.transform.forward.x > 0.5f);
		Assert.Equal(1, cross.color.a, 3);
		Assert.True(gun.GetComponent<AimWeapons>().on);
		StandIn.Hold("Fire1"); StandIn.Run(0.1f);
		Assert.True(pa.shoot); Assert.True(mesh.IsPlaying("shoot1"));
		Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Bullet"));
		// Zoom sets OrbitCamera.downSight only while it is held.
		StandIn.Release("Fire1"); StandIn.Hold("Zoom"); StandIn.Run(0.2f);
		Assert.True(OrbitCamera.downSight);
		StandIn.Release("Zoom"); StandIn.Step();
		Assert.False(OrbitCamera.downSight);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void ShootingAtAnEnemyOrAFriendIsReportedAndSpoken()
	{
		var s = Speech();
		AudioClip shot = Clip("shot", 0.1f), oops = Clip("oops");
		s.shootSound = new[] { shot }; s.friendlyShootSound = new[] { oops };
		// The enemy and the friend occupy the same spot ahead, and the friend starts inactive. The
		// two are swapped after 0.3 s of fire, so each is hit in turn.
		var enemy = New("Enemy", typeof(BoxCollider), typeof(Target)).At(0, 1.5f, 10); enemy.tag = "Enemy";
		var friend = New("Friend", typeof(BoxCollider), typeof(Target)).At(0, 1.5f, 10); friend.tag = "Friend"; friend.active = false;
		// DownSight and Fire1 stay held for the rest of the test.
		StandIn.Hold("DownSight"); StandIn.Step(); StandIn.Hold("Fire1"); StandIn.Run(0.3f);
		Assert.True(Played(shot)); Assert.True(enemy.Get<Target>().fired > 0);
		enemy.active = false; friend.active = true; StandIn.Run(0.3f);
		Assert.True(Played(oops)); Assert.True(friend.Get<Target>().friendly > 0);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void FallDamageKillsTheFirstPersonPlayerAndEndsTheGame()
	{
		Fps();
		New("Game Status", typeof(GameStatus)); StandIn.AddLevel("GameOver");
		anim.jumpingSound = Clip("land");
		// Dropped from height 60, the player plays the jump clip while falling and still aiming.
		root.At(0, 60, 0);
		StandIn.Hold("DownSight"); StandIn.Run(0.3f);
		Assert.True(mesh.IsPlaying("jump")); Assert.True(anim.aim);
		// By 2.8 s the player has landed with the land sound, counted one death and dropped aim. 6
		// s later the GameOver level, registered with AddLevel, is loaded.
		StandIn.Run(2.5f);
		Assert.True(Played(anim.jumpingSound));
		Assert.Equal(1, GameStatus.playerDeaths);
		Assert.False(anim.aim);
		StandIn.Run(6);
		Assert.Equal("GameOver", Application.loadedLevelName);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void JumpButtonAndLadderLiftTheFirstPersonPlayer()
	{
		Fps();
		// A jump rises above 1.5 within 0.2 s. By 1.2 s the player is back between 0.5 and 1.1,
		// grounded and no longer playing jump.
		StandIn.Step(); Press("Jump");
		Assert.True(ctl.jumping); Assert.True(mesh.IsPlaying("jump"));
		StandIn.Run(0.2f);
		Assert.True(root.transform.position.y > 1.5f);
		StandIn.Run(1);
		Assert.False(ctl.jumping); Assert.True(ctl.grounded); Assert.False(mesh.IsPlaying("jump"));
		Assert.InRange(root.transform.position.y, 0.5f, 1.1f);
		// The ladder is inactive while Ladder is added, so ladderTop is set before the component
		// starts.
		var ladder = New("Ladder", typeof(BoxCollider)); ladder.active = false; ladder.Add<Ladder>().ladderTop = New("Top"); ladder.active = true;
		// Entering the ladder trigger with Vertical held climbs above 2 in 0.5 s. Leaving it ends
		// climbing, and the player is grounded again within 1 s.
		Send(ctl, "OnTriggerEnter", ladder.Get<Collider>());
		StandIn.SetAxis("Vertical", 1); StandIn.Run(0.5f);
		Assert.True(ctl.ladderClimbing); Assert.True(root.transform.position.y > 2);
		Send(ctl, "OnTriggerExit", ladder.Get<Collider>());
		StandIn.Run(1);
		Assert.False(ctl.ladderClimbing); Assert.True(ctl.grounded);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void FpsAnimationIdlesRunsCrouchesAndDeactivatesBombs()
	{
		Fps();
		// Uses two identical idle entries and an idle sound; after 3.3 s standing still, idle
		// plays.
		anim.idleAnimations = new[] { anim.idleAnimations[0], anim.idleAnimations[0] };
		anim.idleSounds = new[] { Clip("sigh") };
		var capsule = root.Get<CapsuleCollider>();
		StandIn.Run(3.3f);
		Assert.True(mesh.IsPlaying("idle"));
		StandIn.Hold("left shift"); StandIn.Step();
		Assert.Equal(4, ctl.groundSpeed, 3);
		// Crouching halves the capsule to height 1 with centre -0.5 and lowers the arms to a local
		// height near 0. GroundSpeed becomes 3.6, which is 0.9 of 4, with shift still held.
		Press("Crouch"); StandIn.Run(1);
		Assert.Equal(1, capsule.height); Assert.Equal(-0.5f, capsule.center.y);
		Assert.Equal(4 * 0.9f, ctl.groundSpeed, 3);
		Assert.Equal(0, arms.transform.localPosition.y, 1);
		Assert.False(mesh.IsPlaying("idle"));
		StandIn.Hold("Crouch"); StandIn.Step();
		// DeactivateBomb with 1 s keeps busy set and the capsule crouched. After 1.1 s, busy
		// clears and the capsule stands at height 2.
		Send(player, "DeactivateBomb", 1f);
		Assert.True(FPSAnimation.busy); Assert.Equal(1, capsule.height);
		StandIn.Run(1.1f);
		Assert.False(FPSAnimation.busy); Assert.Equal(2, capsule.height);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void ThirdPersonFallDamageKillsTheCrouchedPlayerWhoStandsUp()
	{
		var pa = Tps();
		var cc = root.Get<CharacterController>();
		// The player starts 10 up. Crouching in mid-air gives height 0.9 and body local height
		// 0.8, and plays crouch.
		root.At(0, 10, 0);
		StandIn.Step(); StandIn.Hold("Crouch"); StandIn.Step();
		Assert.Equal(0.9f, cc.height, 3); Assert.Equal(0.8f, arms.transform.localPosition.y, 3);
		Assert.True(mesh.IsPlaying("crouch"));
		StandIn.Run(0.3f);
		Assert.True(mesh.IsPlaying("jump"));
		// After landing, one death is counted and the player is stood up: height 2, body at 1,
		// walk playing.
		StandIn.Run(1.5f);
		Assert.Equal(1, GameStatus.playerDeaths);
		Assert.Equal(2, cc.height, 3); Assert.Equal(1, arms.transform.localPosition.y, 3);
		Assert.True(mesh.IsPlaying("walk"));
		Assert.Empty(StandIn.Errors);
	}
}
