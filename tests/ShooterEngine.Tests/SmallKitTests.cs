/*
 * Runs the small-kit gameplay scripts inside a simulated scene. Each test builds objects with the
 * SceneTest helpers and advances time through StandIn.Step or StandIn.Run. It then checks
 * positions, health fields, played clips and counts of spawned "(Clone)" rigidbodies.
 * PlayerHealth, DeathCam and ShootAnim keep static state that every test shares, so the
 * constructor resets it before each test. Every test ends by asserting that StandIn.Errors is
 * empty, so a logged error fails a test even when its other checks pass.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class SmallKitTests : SceneTest
{
	/// <summary>
	/// xUnit creates a new instance for each test, but PlayerHealth.us, DeathCam.isOn and the
	/// ShootAnim flags are static. They are set back to full health and all-off here so that a test
	/// which kills the player or leaves ShootAnim.On set cannot change the next test's outcome.
	/// </summary>
	public SmallKitTests()
	{
		PlayerHealth.us = 100;
		DeathCam.isOn = ShootAnim.On = ShootAnim.Reload = false;
	}

	/// <summary>
	/// Returns the prefab's Transform because the fields it is assigned to (prefabBullet,
	/// EnemyBullet, prefabShell) take a Transform. The Rigidbody is what Shots later searches for.
	/// </summary>
	static Transform Bullet(string name) { return Prefab(name, typeof(Rigidbody)).transform; }
	/// <summary>
	/// Instantiated copies carry the "(Clone)" suffix, so matching name + "(Clone)" counts only
	/// fired copies and never the prefab itself.
	/// </summary>
	static Rigidbody[] Shots(string name) { return Object.FindObjectsOfType(typeof(Rigidbody)).Cast<Rigidbody>().Where(r => r.name == name + "(Clone)").ToArray(); }
	/// <summary>
	/// One bullet object is created and reused for every message, so repeated hits all come from
	/// the same collider. Names such as "Bullet(Clone)" are passed literally so the receiver sees
	/// the name a fired copy would have.
	/// </summary>
	static void Hit(Component target, string bullet, int times = 1)
	{
		var b = New(bullet, typeof(Rigidbody));
		for (int i = 0; i < times; i++) Send(target, "OnCollisionEnter", new Collision(b, Vector3.forward));
	}
	static Animation Anim(GameObject go, params string[] clips)
	{
		var a = go.Add<Animation>();
		// Each clip is registered under its own name, so IsPlaying can be checked by that name.
		foreach (string c in clips) a.AddClip(new AnimationClip(c, 10), c);
		return a;
	}
	static AudioClip Sound(GameObject go)
	{
		// Puts a new clip on a fresh AudioSource and returns it, so a test can count plays of that
		// exact clip in StandIn.ClipsPlayed.
		var clip = Clip("shot");
		go.Add<AudioSource>().clip = clip;
		return clip;
	}

	[Fact]
	public void ActivatorEnablesAssaultAiWhenThePlayerComesNear()
	{
		// The player starts 30 units away, beyond DistToActivate 10, so the first step must leave
		// ASAssaultAiMain disabled; moving the player to 5 must enable it.
		var player = New("Player").At(0, 0, 30);
		var ai = New("AI");
		var act = ai.Add<ASActivator>();
		var main = ai.Add<ASAssaultAiMain>();
		act.Player = player.transform;
		act.DistToActivate = 10;
		StandIn.Step();
		Assert.False(main.enabled);
		player.At(0, 0, 5);
		StandIn.Step();
		Assert.True(main.enabled);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void ActualShooterFiresAtRateWhileItSeesGraphicsAndLooksAtNearTarget()
	{
		// The Graphics box stands at z 10, inside DistToBeAbleToShoot 20, while the player at z 50
		// is beyond that distance; the test expects firing in this layout.
		Box("Graphics", 0, 0, 10);
		var player = Box("Player", 0, 0, 50);
		var s = New("Shooter").Add<ASActualShooter>();
		s.prefabBullet = Bullet("Bullet");
		s.shootForce = 500;
		s.RateOfFire = 0.4f;
		s.Player = s.LookAtTarget = player.transform;
		s.DistToBeAbleToShoot = 20;
		// At RateOfFire 0.4, one second fits shots near 0, 0.4 and 0.8 s, hence three bullets,
		// each moving at 10 along +z for shootForce 500.
		StandIn.Run(1);
		Rigidbody[] shots = Shots("Bullet");
		Assert.Equal(3, shots.Length);
		Assert.Equal(10f, shots[0].velocity.z, 3);
		// At (5,0,0) the player is within 20 units and off the line to Graphics, so the shooter
		// must turn to +x and stop firing, leaving the count at three.
		player.At(5, 0, 0);
		StandIn.Run(1);
		Near(new Vector3(1, 0, 0), s.transform.forward);
		Assert.False(s.Shooting);
		Assert.Equal(3, Shots("Bullet").Length);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void AssaultAiWalksThenStopsAndLooksWhenItSeesGraphics()
	{
		var ai = New("AI").Add<AssaultAiMain>();
		var asAi = New("ASAI").Add<ASAssaultAiMain>();
		// Reaching z 1.4 after 0.2 s means walking at 7 units per second along +z before any
		// target is set.
		StandIn.Run(0.2f);
		Assert.Equal(1.4f, ai.transform.position.z, 3);
		Assert.True(ai.isWalkAnim);
		// The Graphics box becomes the LookAtTarget of both AI kinds. Seeing it must stop the walk
		// (zSpeed 0) and turn each AI toward it.
		var graphics = Box("Graphics", 3, 0, 30, 10);
		ai.LookAtTarget = asAi.LookAtTarget = graphics.transform;
		StandIn.Run(0.2f);
		Assert.True(ai.look && asAi.look);
		Assert.Equal(0f, ai.zSpeed);
		Vector3 toTarget = (graphics.transform.position - ai.transform.position).normalized;
		foreach (Component a in new Component[] { ai, asAi })
		{
			// Both AIs end at z 1.54, so they move only a short way after the box appears before
			// stopping.
			Assert.Equal(1.54f, a.transform.position.z, 3);
			Near(toTarget, a.transform.forward);
		}
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void AssaultAiTurnsAwayFromAWall()
	{
		// At 7 units per second, 1.5 s would carry an AI about 10.5 units forward. Ending below z
		// 5 with forward.z under 0.9 shows that both kinds turned away before reaching the wall.
		Box("Wall", 0, 0, 15, 20);
		var asAi = New("ASAI").Add<ASAssaultAiMain>();
		var ai = New("AI").Add<AssaultAiMain>();
		StandIn.Run(1.5f);
		foreach (Component a in new Component[] { ai, asAi })
		{
			Assert.True(a.transform.position.z < 5);
			Assert.True(a.transform.forward.z < 0.9f);
		}
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void RushAiRushesAtThePlayerBetweenMinAndMax()
	{
		// At 40 units the player is beyond DistMax 30, so neither rush AI moves in the first 0.2
		// s.
		var player = New("Player").At(0, 0, 40);
		var rush = New("Rush").Add<RushAiMain>();
		var asRush = New("ASRush").Add<ASRushAiMain>();
		rush.Player = rush.LookAtTarget = asRush.Player = asRush.LookAtTarget = player.transform;
		rush.DistMin = asRush.DistMin = 5;
		rush.DistMax = asRush.DistMax = 30;
		StandIn.Run(0.2f);
		foreach (Component a in new Component[] { rush, asRush }) Assert.Equal(Vector3.zero, a.transform.position);
		// At 20 units, between DistMin 5 and DistMax 30, both AIs walk at 7 per second (z 1.4
		// after 0.2 s). Three more seconds must leave them stopped just inside DistMin, between
		// 4.8 and 5 units away.
		player.At(0, 0, 20);
		StandIn.Run(0.2f);
		Assert.True(rush.isWalking && asRush.isWalking);
		Assert.Equal(1.4f, rush.transform.position.z, 3);
		Assert.Equal(1.4f, asRush.transform.position.z, 3);
		StandIn.Run(3);
		Assert.False(rush.isWalking || asRush.isWalking);
		Assert.InRange(rush.DistToPlayer, 4.8f, 5f);
		Assert.InRange(asRush.DistToPlayer, 4.8f, 5f);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void RushShootersFireAtRateOnceThePlayerIsWithinDistMin()
	{
		// At 20 units the player is outside DistMin 10, so no EnemyBullet may appear in the first
		// half second.
		var player = New("Player").At(0, 0, 20);
		var go = New("Rush");
		AudioClip clip = Sound(go);
		var a = go.Add<RushAiShooter>();
		var b = New("ASRush").Add<ASRushAiShooter>();
		a.EnemyBullet = b.EnemyBullet = Bullet("EnemyBullet");
		a.RateOfFire = b.RateOfFire = 0.5f;
		a.DistMin = b.DistMin = 10;
		a.Player = b.Player = player.transform;
		StandIn.Run(0.5f);
		Assert.Empty(Shots("EnemyBullet"));
		// Within range, each shooter fires every 0.5 s, so 1.2 s gives three shots each and six in
		// all. Only the RushAiShooter object has an AudioSource, so the clip is counted three
		// times.
		player.At(0, 0, 8);
		StandIn.Run(1.2f);
		Assert.Equal(6, Shots("EnemyBullet").Length);
		Assert.Equal(3, StandIn.ClipsPlayed.Count(c => c == clip));
		// Moving the player out of range and then destroying it must both stop the firing without
		// logging errors.
		player.At(0, 0, 20);
		StandIn.Run(1);
		Assert.Equal(6, Shots("EnemyBullet").Length);
		Object.Destroy(player);
		StandIn.Run(1);
		Assert.Equal(6, Shots("EnemyBullet").Length);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void SniperAiLooksAtItsTarget()
	{
		// From the origin, the direction to (10,0,0) is +x. From (0,0,10) it is (10,0,-10), which
		// normalizes to (1,0,-1)/√2.
		var target = New("Target").At(10, 0, 0);
		var a = New("Sniper").Add<SniperAi>();
		var b = New("ASniper").At(0, 0, 10).Add<ASniperAi>();
		a.LookAtTarget = b.LookAtTarget = target.transform;
		StandIn.Step();
		Near(new Vector3(1, 0, 0), a.transform.forward);
		Near(new Vector3(1, 0, -1).normalized, b.transform.forward);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void SniperShootersFireWhileTheySeeThePlayerWithinSeeingDistance()
	{
		// The player box is 10 units ahead, within SeeingDistance 20. At RateOfFire 0.5, 1.1 s
		// gives shots near 0, 0.5 and 1.0 s.
		var player = Box("YourPlayer'sName", 0, 0, 10);
		var go = New("Sniper");
		AudioClip clip = Sound(go);
		var s = go.Add<SniperAiShooter>();
		s.EnemyBullet = Bullet("SniperBullet");
		s.RateOfFire = 0.5f;
		s.Player = player.transform;
		s.SeeingDistance = 20;
		StandIn.Run(1.1f);
		Assert.Equal(3, Shots("SniperBullet").Length);
		Assert.True(Played(clip));
		// Lowering SeeingDistance to 5 puts the player out of sight, so a whole second adds no
		// shot.
		s.SeeingDistance = 5;
		StandIn.Run(1);
		Assert.Equal(3, Shots("SniperBullet").Length);
		// Restoring the distance lets one shot out within 0.1 s. Deactivating the player then
		// stops firing, so the count ends at four.
		s.SeeingDistance = 20;
		StandIn.Run(0.1f);
		player.active = false;
		StandIn.Run(1);
		Assert.Equal(4, Shots("SniperBullet").Length);

		// ASniperAiShooter is given a Graphics box 10 units ahead as its Player. Within 0.3 s it
		// must fire once and report canSeeTarget.
		var graphics = Box("Graphics", 20, 0, 10);
		var a = New("ASniper").At(20, 0, 0).Add<ASniperAiShooter>();
		a.EnemyBullet = Bullet("ASBullet");
		a.RateOfFire = 0.5f;
		a.Player = graphics.transform;
		a.SeeingDistance = 20;
		StandIn.Run(0.3f);
		Assert.Single(Shots("ASBullet"));
		Assert.True(a.canSeeTarget);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void SmallKitAiHealthDropsPerNamedHitAndTheyAreDestroyedAtZero()
	{
		// All six AIs share one target at z 5, and DistMin 10 puts that target inside the rush
		// AIs' minimum distance.
		var target = New("Target").At(0, 0, 5).transform;
		var assault = New("A").Add<AssaultAiMain>();
		var asAssault = New("B").Add<ASAssaultAiMain>();
		var rush = New("C").Add<RushAiMain>();
		var asRush = New("D").Add<ASRushAiMain>();
		var sniper = New("E").Add<SniperAi>();
		var asSniper = New("F").Add<ASniperAi>();
		assault.LookAtTarget = asAssault.LookAtTarget = rush.LookAtTarget = asRush.LookAtTarget = sniper.LookAtTarget = asSniper.LookAtTarget = target;
		rush.DistMin = asRush.DistMin = 10;
		Component[] ais = { assault, asAssault, rush, asRush, sniper, asSniper };
		// Hits from objects named "Other" and "Wall" must leave health at 100; only the
		// "Bullet(Clone)" name does damage.
		foreach (Component ai in ais)
		{
			Hit(ai, "Other");
			Send(ai, "OnCollisionEnter", new Collision(New("Wall"), Vector3.forward));
		}
		Assert.Equal(100, assault.AiHealthPoints);
		Assert.Equal(100, asAssault.AiHealthPoints);
		Assert.Equal(100, rush.health);

		// Four hits take the assault kinds from 100 to 20, so 20 per hit. Six hits leave the rush
		// and sniper kinds at 10, so 15 per hit. Every AI still has health after the step.
		Hit(assault, "Bullet(Clone)", 4);
		Hit(asAssault, "Bullet(Clone)", 4);
		Hit(rush, "Bullet(Clone)", 6);
		Hit(asRush, "Bullet(Clone)", 6);
		Hit(sniper, "Bullet(Clone)", 6);
		Hit(asSniper, "Bullet(Clone)", 6);
		Assert.Equal(20, assault.AiHealthPoints);
		Assert.Equal(10, rush.health);
		Assert.Equal(10, asSniper.SniperHealth);
		StandIn.Step();
		Assert.True(assault && asAssault && rush && asRush && sniper && asSniper);

		// One more hit brings the assault kinds to 0 and the others to -5. After the next step all
		// six must be destroyed, which Unity's Object bool conversion reports as false.
		foreach (Component ai in ais) Hit(ai, "Bullet(Clone)");
		StandIn.Step();
		Assert.True(!assault && !asAssault && !rush && !asRush && !sniper && !asSniper);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void AiAnimControllersPlayWalkWhileTheirAiWalks()
	{
		// The player at 50 is beyond DistMax 30, so the rush AI stays idle. The assault AI is
		// disabled, so no walk clip may play yet.
		var player = New("Player").At(0, 0, 50);
		var rushGo = New("Rush");
		Animation rushAnim = Anim(rushGo, "YourWalkingAnimation");
		rushGo.Add<RushAiAnimCon>();
		var rush = rushGo.Add<RushAiMain>();
		rush.Player = rush.LookAtTarget = player.transform;
		rush.DistMax = 30;
		// IdleRush sits 100 units behind the origin. After the player moves to z 20 it is still
		// about 120 units away, so its walk clip must stay off.
		var idleGo = New("IdleRush").At(0, 0, -100);
		Animation idleAnim = Anim(idleGo, "YourWalkingAnimation");
		idleGo.Add<RushAiAnimCon>();
		var idle = idleGo.Add<RushAiMain>();
		idle.Player = idle.LookAtTarget = player.transform;
		idle.DistMax = 30;
		var assaultGo = New("Assault");
		Animation assaultAnim = Anim(assaultGo, "YourWalkingAnimHere");
		assaultGo.Add<AiAnimCon>();
		var assault = assaultGo.Add<AssaultAiMain>();
		assault.enabled = false;
		StandIn.Run(0.1f);
		Assert.False(rushAnim.isPlaying || assaultAnim.isPlaying);
		assault.enabled = true;
		player.At(0, 0, 20);
		StandIn.Run(0.1f);
		Assert.True(rushAnim.IsPlaying("YourWalkingAnimation"));
		Assert.False(idleAnim.isPlaying);
		Assert.True(assaultAnim.IsPlaying("YourWalkingAnimHere"));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void CameraBobAndGunAnimPlayWalkAndRunFromKeys()
	{
		// Holding "a" must play the gun's walk clip without starting the camera clip. Adding "w"
		// and "left shift" must switch the gun to its run clip and start "RunningCam".
		Animation cam = Anim(New("Cam", typeof(CameraBobCon)), "RunningCam");
		Animation gun = Anim(New("Gun", typeof(GunAnimCon)), "RunningMaybe", "WalkingMaybe");
		StandIn.Hold("a");
		StandIn.Step();
		Assert.True(gun.IsPlaying("WalkingMaybe"));
		Assert.False(cam.isPlaying);
		StandIn.Hold("w");
		StandIn.Hold("left shift");
		StandIn.Step();
		Assert.True(gun.IsPlaying("RunningMaybe"));
		Assert.False(gun.IsPlaying("WalkingMaybe"));
		Assert.True(cam.IsPlaying("RunningCam"));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void DeathCamIsOnOnlyWhileDeathCamIsOn()
	{
		// The Camera component must stay disabled until the static DeathCam.isOn is set.
		var cam = New("Death", typeof(Camera), typeof(DeathCam)).Get<Camera>();
		StandIn.Step();
		Assert.False(cam.enabled);
		DeathCam.isOn = true;
		StandIn.Step();
		Assert.True(cam.enabled);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void FPSWalkerFallsWalksRunsAndJumps()
	{
		// The walker starts at y 3 above the Ground box. It must drop within one step and settle
		// at y 1 within a second.
		Box("Ground", 0, -20, 0, 40);
		var walker = New("Walker").At(0, 3, 0).Add<FPSWalker>();
		StandIn.Step();
		Assert.True(walker.transform.position.y < 3);
		StandIn.Run(1);
		Assert.Equal(1f, walker.transform.position.y, 3);
		// With the Vertical axis at 1, 0.5 s covers 3.5 units, a walk speed of 7. Holding left
		// shift, the next 0.5 s covers 6.5 to 7.1 units, roughly double.
		StandIn.SetAxis("Vertical", 1);
		StandIn.Run(0.5f);
		float z = walker.transform.position.z;
		Assert.Equal(3.5f, z, 2);
		StandIn.Hold("left shift");
		StandIn.Run(0.5f);
		Assert.InRange(walker.transform.position.z - z, 6.5f, 7.1f);
		// Holding space must lift the walker from its settled height of 1 to above 1.8 within 0.2
		// s.
		StandIn.Hold("space");
		StandIn.Run(0.2f);
		Assert.True(walker.transform.position.y > 1.8f);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void GuiControlShowsHealthOrDead()
	{
		// The text must match exactly, including the spaces around the colon. "You're Dead" takes
		// precedence once DeathCam.isOn is set, even though health is still 70.
		var text = New("Gui", typeof(GUIText), typeof(GuiControl)).Get<GUIText>();
		PlayerHealth.us = 70;
		StandIn.Step();
		Assert.Equal("Health : 70", text.text);
		DeathCam.isOn = true;
		StandIn.Step();
		Assert.Equal("You're Dead", text.text);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void ReloadSoundPlaysOnR()
	{
		// A step without input must not play the clip; holding "r" must play it.
		var go = New("Gun");
		AudioClip clip = Sound(go);
		go.Add<ReloadSound>();
		StandIn.Step();
		Assert.False(Played(clip));
		StandIn.Hold("r");
		StandIn.Step();
		Assert.True(Played(clip));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void ShellCasingEjectThrowsShellsAtRateAndReloadsTo30()
	{
		// Holding mouse 0 for 0.55 s at RateOfFire 0.09 throws five shells and lowers ammo from 30
		// to 25, one round per shell.
		var eject = New("Eject").Add<ShellCasingEject>();
		eject.prefabShell = Bullet("Shell");
		eject.RateOfFire = 0.09f;
		eject.shootForce = 100;
		StandIn.Hold("mouse 0");
		StandIn.Run(0.55f);
		Assert.Equal(5, Shots("Shell").Length);
		Assert.Equal(25, eject.ammo);
		StandIn.Release("mouse 0");
		// Reloading takes between 1.4 and 1.6 s: ammo is still 25 after 1.4 s and back to 30 after
		// another 0.2 s.
		StandIn.Hold("r");
		StandIn.Run(1.4f);
		Assert.Equal(25, eject.ammo);
		StandIn.Run(0.2f);
		Assert.Equal(30, eject.ammo);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void ShootAnimPlaysFromItsFlags()
	{
		// ShootAnim reads its static flags each step. On plays "Shooting"; with On cleared and
		// Reload set, it must switch to "ReloadMaybe".
		Animation anim = Anim(New("Arms", typeof(ShootAnim)), "Shooting", "ReloadMaybe");
		ShootAnim.On = true;
		StandIn.Step();
		Assert.True(anim.IsPlaying("Shooting"));
		ShootAnim.On = false;
		ShootAnim.Reload = true;
		StandIn.Step();
		Assert.False(anim.IsPlaying("Shooting"));
		Assert.True(anim.IsPlaying("ReloadMaybe"));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void BulletDiesOnCollisionAndShellAfterASecond()
	{
		var bullet = New("Bullet", typeof(bulletHit));
		var shell = New("Shell", typeof(ShellHit));
		// One Wall hit must destroy the bulletHit object within 0.9 s. The untouched ShellHit
		// object must last past 0.9 s and be gone by 1.1 s.
		Hit(bullet.transform, "Wall");
		StandIn.Run(0.9f);
		Assert.True(!bullet && shell);
		StandIn.Run(0.2f);
		Assert.False(shell);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void FdEasesGunAndFieldOfViewToAimOrHip()
	{
		// The camera is tagged MainCamera and the gun is its child, so the checks read the gun's
		// localPosition. Each state gets two seconds before the field of view (40 held, 60
		// released) and the expected positions are compared.
		var cam = New("Cam", typeof(Camera));
		cam.tag = "MainCamera";
		var gun = New("Gun").Under(cam);
		cam.Add<fd>().gun = gun.transform;
		StandIn.Hold("mouse 1");
		StandIn.Run(2);
		Assert.Equal(40f, cam.Get<Camera>().fieldOfView, 1);
		Near(new Vector3(0.05038516f, -0.4574675f, 1.129009f), gun.transform.localPosition);
		StandIn.Release("mouse 1");
		StandIn.Run(2);
		Assert.Equal(60f, cam.Get<Camera>().fieldOfView, 1);
		Near(new Vector3(0.2139281f, -0.3950858f, 1.129028f), gun.transform.localPosition);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void PlayerHealthLosesToEnemyAndSniperBulletsAndDiesAtZero()
	{
		// An EnemyBullet hit takes 10 (100 to 90). A plain "Bullet(Clone)" hit and the Ground
		// collision change nothing. Two SniperBullet hits take 40 each, leaving 10.
		var player = New("Player").Add<PlayerHealth>();
		Hit(player, "EnemyBullet(Clone)");
		Hit(player, "Bullet(Clone)");
		Send(player, "OnCollisionEnter", new Collision(New("Ground"), -Vector3.up));
		Assert.Equal(90, PlayerHealth.us);
		Hit(player, "SniperBullet(Clone)", 2);
		Assert.Equal(10, PlayerHealth.us);
		StandIn.Step();
		Assert.True(player && !DeathCam.isOn);
		// A last EnemyBullet hit reaches 0. After the step the player object must be destroyed and
		// DeathCam.isOn set.
		Hit(player, "EnemyBullet(Clone)");
		StandIn.Step();
		Assert.True(!player && DeathCam.isOn);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void ShootingFiresBulletsWithForceAnimAndSoundThenReloads()
	{
		var go = New("Gun");
		AudioClip clip = Sound(go);
		var gun = go.Add<ShootingJavaScript>();
		gun.prefabBullet = Bullet("Bullet");
		gun.shootForce = 1000;
		gun.RateOfFire = 0.09f;
		StandIn.Hold("mouse 0");
		// The first held step must fire at once, set ShootAnim.On and give the bullet a z speed of
		// 20 for shootForce 1000.
		StandIn.Step();
		Assert.True(ShootAnim.On);
		Assert.Equal(20f, Shots("Bullet")[0].velocity.z, 3);
		// After 0.53 s there are five bullets and five clip plays, one per shot, and ammo has
		// dropped from 30 to 25.
		StandIn.Run(0.53f);
		Assert.Equal(5, Shots("Bullet").Length);
		Assert.Equal(5, StandIn.ClipsPlayed.Count(c => c == clip));
		Assert.Equal(25, gun.ammo);
		StandIn.Release("mouse 0");
		// Pressing r with the trigger released sets Reload and clears On within 0.2 s. After
		// another 1.4 s ammo is 30 and Reload has cleared.
		StandIn.Hold("r");
		StandIn.Run(0.2f);
		Assert.True(ShootAnim.Reload && !ShootAnim.On);
		StandIn.Run(1.4f);
		Assert.Equal(30, gun.ammo);
		Assert.False(ShootAnim.Reload);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void ShootersStopWhenOutOfAmmoUntilReloaded()
	{
		var gun = New("Gun", typeof(AudioSource)).Add<ShootingJavaScript>();
		var eject = New("Eject").Add<ShellCasingEject>();
		gun.prefabBullet = Bullet("Bullet");
		eject.prefabShell = Bullet("Shell");
		// With ammo 2 and the trigger held for a second, each shooter must stop after two rounds
		// and hold at 0.
		gun.ammo = eject.ammo = 2;
		StandIn.Hold("mouse 0");
		StandIn.Run(1);
		Assert.Equal(2, Shots("Bullet").Length);
		Assert.Equal(2, Shots("Shell").Length);
		Assert.Equal(0, gun.ammo + eject.ammo);
		Assert.Empty(StandIn.Errors);
	}
}
