/*
 * Runs the weapon scripts in the simulated scene. Bullet tests place boxes along +z and fire Shot
 * bullets in separate y lanes, then read hit points, velocities, spawned clones and played sounds.
 * Gun builds a first-person rig for the machine-gun tests, and Player, Target and Strike drive
 * MeleeStrike by sending trigger messages directly. The anim, arms, knife and swish fields carry
 * objects from those builders to the asserts of the same test. Every test ends by requiring
 * StandIn.Errors to be empty.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class WeaponTests : SceneTest
{
	/// <summary>
	/// The bullet starts at (x, y, 0) facing +z, turned by yaw about the y axis. Tests give each
	/// bullet its own y lane (0, 10, 20, 30) so that shots in one scene never reach another lane's
	/// boxes.
	/// </summary>
	static Bullet Shot(float x, float y, float yaw = 0)
	{
		GameObject go = New("Bullet").At(x, y, 0);
		go.transform.rotation = Quaternion.Euler(0, yaw, 0);
		return go.Add<Bullet>();
	}

	[Fact]
	public void CameraAimTargetsPlacesTargetsAlongTheForwardRay()
	{
		// The gun sits half a unit below the eye. The box centred at 10.5 has its near face at z
		// 10, so the aim target must land there, the fixed target at z 50, and aimed must be true.
		GameObject gun = New("Gun").At(0, -0.5f, 0), aim = New("Aim"), fix = New("Fix");
		var cat = New("Eye").Add<CameraAimTargets>();
		cat.angleFrom = cat.distanceFrom = gun.transform;
		cat.aimTarget = aim.transform;
		cat.fixedTarget = fix.transform;
		GameObject wall = Box("Untagged", 0, 0, 10.5f);

		StandIn.Step();
		Assert.Equal(new Vector3(0, 0, 10), aim.transform.position);
		Assert.Equal(new Vector3(0, 0, 50), fix.transform.position);
		Assert.True(CameraAimTargets.aimed);

		// With the wall moved to z 1, its near face at 0.5 becomes fixedTargetPos and aimed turns
		// false.
		wall.transform.position = new Vector3(0, 0, 1);
		StandIn.Step();
		Assert.Equal(new Vector3(0, 0, 0.5f), CameraAimTargets.fixedTargetPos);
		Assert.False(CameraAimTargets.aimed);
		// With the wall inactive and nothing hit, aimTargetPos falls back to 50 units along the
		// ray.
		wall.active = false;
		StandIn.Step();
		Assert.Equal(new Vector3(0, 0, 50), CameraAimTargets.aimTargetPos);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void BulletHitsAConcreteWallWithImpactHoleSoundDamageAndPush()
	{
		// The bullet starts at the origin facing the Concrete box centred at 5.5, so it strikes
		// the face at z 5. The test expects 20 damage (100 to 80), a push of 10 along +z, the
		// impact clone at the hit point, the hole parented to the wall, and the bullet destroyed
		// in the same step.
		GameObject impact = Prefab("Impact"), hole = Prefab("Hole");
		AudioClip sound = Clip("concrete");
		GameObject wall = Box("Concrete", 0, 0, 5.5f);
		var health = wall.Add<DamageReceiver>();
		var body = wall.Add<Rigidbody>();
		Bullet b = Shot(0, 0);
		b.bulletConcreteImpact = new[] { impact };
		b.bulletConcreteHole = new[] { hole };
		b.bulletConcreteSound = new[] { sound };

		StandIn.Step();
		Assert.True(b == null);
		Assert.Equal(80, health.hitPoints);
		Assert.Equal(new Vector3(0, 0, 10), body.velocity);
		Assert.Equal(new Vector3(0, 0, 5), Clones(impact.name)[0].transform.position);
		Assert.Equal(wall.transform, Clones(hole.name)[0].transform.parent);
		Assert.True(Played(sound));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void BulletPassesGlassAndWaterUnlessShootThroughGlassIsOff()
	{
		// There are three lanes, each ending at a DamageReceiver wall at z 20. At y 0 the bullet
		// meets Glass, at y 10 Water, and at y 20 a bullet with shootThroughGlass off meets a
		// second Glass pane.
		GameObject crack = Prefab("Crack"), splash = Prefab("Splash");
		AudioClip glassSound = Clip("glass"), waterSound = Clip("water");
		GameObject glass = Box("Glass", 0, 0, 5), pane = Box("Glass", 0, 20, 5);
		Box("Water", 0, 10, 5);
		DamageReceiver[] walls = { Box("Untagged", 0, 0, 20).Add<DamageReceiver>(), Box("Untagged", 0, 10, 20).Add<DamageReceiver>(), Box("Untagged", 0, 20, 20).Add<DamageReceiver>() };
		Bullet b = Shot(0, 0), w = Shot(0, 10), stopped = Shot(0, 20);
		b.bulletGlassHole = stopped.bulletGlassHole = new[] { crack };
		b.bulletGlassSound = new[] { glassSound };
		w.bulletWaterImpact = new[] { splash };
		w.bulletWaterSound = new[] { waterSound };
		stopped.shootThroughGlass = false;

		StandIn.Run(0.1f);
		// The first two walls take 20 each. The third stays at 100 because its bullet died at the
		// pane, which still gets a crack; the first glass gets exactly one crack.
		Assert.Equal(80, walls[0].hitPoints);
		Assert.Equal(80, walls[1].hitPoints);
		Assert.Equal(100, walls[2].hitPoints);
		Assert.True(stopped == null);
		Assert.Single(Clones(crack.name), c => c.transform.parent == glass.transform);
		Assert.Contains(Clones(crack.name), c => c.transform.parent == pane.transform);
		Assert.True(Played(glassSound) && Played(waterSound));
		Assert.NotEmpty(Clones(splash.name));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void BulletRicochetsOffMetalAtGlancingAnglesSplatsFleshAndDiesAfterLife()
	{
		StandIn.Reset(1);
		// GameStatus.projectors is static, so it is reset to 0 here so the flesh hit can be
		// checked as exactly one projector.
		GameStatus.projectorsAllowed = true;
		GameStatus.projectors = 0;
		// In the y 0 lane a bullet at yaw 60 meets a Metal box widened to 20 at a glancing angle.
		// The y 10 bullet hits Metal head on, the y 20 bullet hits an Enemy, and the y 30 bullet
		// hits nothing.
		GameObject glancing = Box("Metal", 0, 0, 3.5f), straight = Box("Metal", 0, 10, 3.5f), enemy = Box("Enemy", 0, 20, 3.5f);
		glancing.Get<BoxCollider>().size = new Vector3(20, 1, 1);
		DamageReceiver g = glancing.Add<DamageReceiver>(), s = straight.Add<DamageReceiver>();
		var flesh = enemy.Add<CharacterDamage>();
		GameObject splat = Prefab("Splat"), blood = Prefab("Blood");
		Bullet ricochet = Shot(0, 0, 60), stopped = Shot(0, 10), hit = Shot(0, 20), lost = Shot(0, 30);
		hit.bulletFleshSplat = new[] { splat };
		hit.bulletFleshHole = new[] { blood };
		GameObject chip = Prefab("Chip");
		stopped.bulletConcreteImpact = hit.bulletConcreteImpact = new[] { chip };

		StandIn.Step();
		// Glancing metal takes 10 and the bullet survives. Straight metal takes 20 and destroys
		// the bullet. Flesh takes 20 and gets one splat and a blood hole parented to the enemy. No
		// concrete chip appears for either metal or flesh.
		Assert.Equal(90, g.hitPoints);
		Assert.False(ricochet == null);
		Assert.Equal(80, s.hitPoints);
		Assert.True(stopped == null);
		Assert.Equal(80, flesh.hitPoints);
		Assert.Single(Clones(splat.name));
		Assert.Equal(1, GameStatus.projectors);
		Assert.Equal(enemy.transform, Clones(blood.name)[0].transform.parent);
		Assert.Empty(Clones(chip.name));
		// Within 3.1 s both the bullet that hit nothing and the ricochet must reach their life
		// limit and be destroyed.
		StandIn.Run(3.1f);
		Assert.True(lost == null && ricochet == null);
		Assert.Empty(StandIn.Errors);
	}

	/// <summary>
	/// Set by Gun so that a test can read FPSAnimation's flags after the rig is built.
	/// </summary>
	FPSAnimation anim;
	/// <summary>
	/// Also set by Gun, so a test can check which clips the arms play.
	/// </summary>
	Animation arms;

	// The gun under the arms of a first-person player, aimed down the sight: Fire1 fires it through FPSAnimation.
	BulletMachineGun Gun(Action<BulletMachineGun> set)
	{
		// These static flags would otherwise persist from an earlier test, so they are cleared
		// before each rig is built.
		FPSAnimation.busy = FPSCamera.downSight = false;
		Box("Untagged", 0, -0.5f, 0);
		New("Pause").Add<cg>();
		GameObject root = New("Player", typeof(Rigidbody), typeof(CapsuleCollider), typeof(AudioSource), typeof(FPSController), typeof(FPSPlayer));
		GameObject cam = New("Camera", typeof(Camera), typeof(FPSCamera)).Under(root);
		cam.tag = "MainCamera";
		arms = New("Arms").Under(cam).Add<Animation>();
		var player = root.Get<FPSPlayer>();
		player.crosshairGUI = New("Crosshair", typeof(GUITexture), typeof(FadeGUITexture)).Get<GUITexture>();
		player.currentWeapon = 1;
		anim = root.Add<FPSAnimation>();
		anim.playerObject = arms.transform;
		// Every FPSAnimation field whose name ends in "Anims" gets a two-slot array: null at index
		// 0 and a clip at index 1, matching currentWeapon 1.
		foreach (var f in typeof(FPSAnimation).GetFields().Where(f => f.Name.EndsWith("Anims"))) f.SetValue(anim, new[] { null, new AnimationClip("arms", 2) });
		var gun = New("Gun", typeof(AudioSource)).Under(arms.gameObject).Add<BulletMachineGun>();
		gun.bullet = new[] { Prefab("Bullet", typeof(Bullet)) };
		root.At(0, 1, 0);
		set(gun);
		// set runs before the first step, so values such as startBullets or the gun position are
		// in place when the scripts first update. DownSight is pressed only after that step.
		StandIn.Step();
		Press("DownSight");
		return gun;
	}

	[Fact]
	public void BulletMachineGunFiresBulletsAtItsRateThrowingHullsWithFlashAndSound()
	{
		Rigidbody hull = Prefab("Hull", typeof(EmptyHull)).Get<Rigidbody>();
		AudioClip near = Clip("near"), far = Clip("far");
		var light = New("Flash").Add<Light>();
		BulletMachineGun gun = Gun(g =>
		{
			g.startBullets = 30;
			g.emptyHull = hull;
			g.throwPos = g.transform;
			g.lightFlash = light;
			g.shotNearSound = near;
			g.shotFarSound = far;
			g.scopeTexture = new Texture();
		});

		// Fifteen held steps must yield three bullets, three hulls thrown faster than 2 along z,
		// three steps with the flash on, and three near-sound plays. Bullets left drop from 30 to
		// 27 while clips stay at 20.
		int flashes = 0;
		StandIn.Hold("Fire1");
		for (int i = 0; i < 15; i++) { StandIn.Step(); flashes += light.enabled ? 1 : 0; }
		Assert.Equal(3, Object.FindObjectsOfType(typeof(Bullet)).Length);
		Assert.Equal(3, Object.FindObjectsOfType(typeof(EmptyHull)).Length);
		Assert.True(((EmptyHull)Object.FindObjectOfType(typeof(EmptyHull))).rigidbody.velocity.z > 2);
		Assert.Equal(3, flashes);
		Assert.Equal(3, Times(near));
		Assert.False(Played(far));
		Assert.Equal(27, gun.GetBulletsLeft());
		Assert.Equal(20, gun.GetClips());
		// ShowOptics, sent directly, must put the gun in scope when a scopeTexture is set.
		Send(gun, "ShowOptics");
		Assert.True(gun.inScope);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void BulletMachineGunFireModesCycleAndLimitShotsPerTriggerPull()
	{
		// In Single mode, holding Fire1 for half a second fires one bullet. Afterwards gunIsEmpty
		// is set, shoot is clear, and triggerTime has grown past baseInaccuracy.
		BulletMachineGun gun = Gun(g => { g.startBullets = 30; g.fireMode = FireMode.Single; });
		StandIn.Hold("Fire1");
		StandIn.Run(0.5f);
		Assert.Single(Object.FindObjectsOfType(typeof(Bullet)));
		Assert.True(anim.gunIsEmpty && !anim.shoot);
		Assert.True(gun.triggerTime > gun.baseInaccuracy);
		StandIn.Release("Fire1");
		Press("BurstMode");
		Assert.Equal(FireMode.Burst, gun.fireMode);

		// Burst mode adds three bullets (four in total) over 1.5 s and drives triggerTime to
		// maximumInaccuracy. Holding BurstMode for half a second then moves to Auto and resets
		// triggerTime to baseInaccuracy.
		StandIn.Hold("Fire1");
		StandIn.Run(1.5f);
		Assert.Equal(4, Object.FindObjectsOfType(typeof(Bullet)).Length);
		Assert.Equal(gun.maximumInaccuracy, gun.triggerTime);
		StandIn.Release("Fire1");
		StandIn.Hold("BurstMode");
		StandIn.Run(0.5f);
		Assert.Equal(FireMode.Auto, gun.fireMode);
		Assert.Equal(gun.baseInaccuracy, gun.triggerTime);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void BulletMachineGunReloadsClipsThenRunsEmpty()
	{
		AudioClip reload = Clip("reload"), empty = Clip("empty"), far = Clip("far");
		BulletMachineGun gun = Gun(g =>
		{
			g.clips = 1;
			g.bulletsPerClip = 2;
			g.reloadTime = 1;
			g.reloadSound = reload;
			g.emptySound = empty;
			g.shotFarSound = far;
			// Placing the gun 20 units away is what makes the test expect shotFarSound on every
			// shot.
			g.transform.position = new Vector3(0, 1, 20);
		});

		StandIn.Hold("Fire1");
		// The first step with Fire1 held starts a reload instead of a shot: busy is set, "reload1"
		// plays, the reload sound plays, and GetBulletsLeft reports "*".
		StandIn.Step();
		Assert.True(FPSAnimation.busy && !anim.shoot);
		Assert.True(arms.IsPlaying("reload1"));
		Assert.True(Played(reload));
		Assert.Equal("*", gun.GetBulletsLeft());
		// After reloadTime 1 the reload ends without firing, leaving 2 bullets and 0 clips.
		StandIn.Run(1.1f);
		Assert.False(FPSAnimation.busy || arms.IsPlaying("reload1"));
		Assert.Empty(Object.FindObjectsOfType(typeof(Bullet)));
		Assert.Equal(2, gun.GetBulletsLeft());
		Assert.Equal(0, gun.GetClips());

		// The trigger is released for one step so the next hold is a fresh pull. Two shots then
		// empty the gun, with the far sound each time and the empty sound once.
		StandIn.Release("Fire1");
		StandIn.Step();
		StandIn.Hold("Fire1");
		StandIn.Run(0.5f);
		Assert.Equal(2, Object.FindObjectsOfType(typeof(Bullet)).Length);
		Assert.Equal(2, Times(far));
		Assert.True(anim.gunIsEmpty && !anim.shoot);
		Assert.Equal(0, gun.GetBulletsLeft());
		Assert.Equal(1, Times(empty));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void DetonatorDamageHurtsAndPushesByDistanceWithinItsRadius()
	{
		// The explosion is at the origin. The barrel 3 units away drops from 200 to 75 (125
		// damage) and is pushed up and along +x. The receiver 10 units away stays at 100.
		GameObject barrel = Box("Untagged", 3, 0, 0);
		var prop = barrel.Add<DamageReceiver>();
		prop.hitPoints = 200;
		var body = barrel.Add<Rigidbody>();
		// The enemy root has no collider of its own; the explosion reaches it through the child
		// box 1.5 units behind, and with isEnemy false it is still destroyed.
		GameObject enemy = New("Enemy", typeof(CharacterDamage));
		enemy.Get<CharacterDamage>().isEnemy = false;
		Box("Untagged", 0, 0, -1.5f).Under(enemy);
		var farAway = Box("Untagged", 10, 0, 0).Add<DamageReceiver>();
		New("Explosion").Add<DetonatorDamage>();

		StandIn.Step();
		Assert.Equal(75, prop.hitPoints);
		Assert.True(body.velocity.x > 0 && body.velocity.y > 0);
		Assert.True(enemy == null);
		Assert.Equal(100, farAway.hitPoints);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void DetonatorDamageCheckVisibilityHurtsLessBehindObstacles()
	{
		// Both boxes are 3 units from the explosion on layer 8, but a thin box at x -1.5 stands
		// between the explosion and the hidden one.
		GameObject seen = Box("Untagged", 3, 0, 0), hidden = Box("Untagged", -3, 0, 0);
		seen.layer = hidden.layer = 8;
		Box("Untagged", -1.5f, 0, 0).Get<BoxCollider>().size = new Vector3(0.5f, 4, 4);
		DamageReceiver a = seen.Add<DamageReceiver>(), b = hidden.Add<DamageReceiver>();
		a.hitPoints = b.hitPoints = 1000;
		Rigidbody ra = seen.Add<Rigidbody>(), rb = hidden.Add<Rigidbody>();
		New("Explosion").Add<DetonatorDamageCheckVisibility>();

		StandIn.Step();
		// The seen box takes 125 damage and moves at 1400. The hidden box takes 7.5 (6 percent of
		// that) and moves at 140 (10 percent).
		Assert.Equal(875, a.hitPoints);
		Assert.Equal(992.5f, b.hitPoints);
		Assert.Equal(1400, ra.velocity.magnitude, 1);
		Assert.Equal(140, rb.velocity.magnitude, 1);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void EmptyHullSoundsOnHardHitsAndIsDestroyedAfterLife()
	{
		AudioClip clink = Clip("clink");
		var hull = New("Hull", typeof(AudioSource)).Add<EmptyHull>();
		hull.audio.clip = clink;
		hull.life = 1;
		GameObject floor = Box("Untagged", 0, -1, 0);
		StandIn.Step();
		// A contact with relative velocity 3 plays the clink; one at 1 does not, so the count
		// stays at 1. With life 1, the hull is destroyed by 1.1 s.
		Send(hull, "OnCollisionEnter", new Collision(floor, new Vector3(0, 3, 0)));
		Send(hull, "OnCollisionEnter", new Collision(floor, new Vector3(0, 1, 0)));
		Assert.Equal(1, Times(clink));
		StandIn.Run(1.1f);
		Assert.True(hull == null);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void LaserSightDrawsToWhatItHitsOrItsRangeAndToggles()
	{
		// The line starts at the weapon's position, (0,1,0), and must end on the wall's near face
		// at z 10.
		GameObject weapon = New("Weapon").At(0, 1, 0);
		var line = weapon.Add<LineRenderer>();
		weapon.Add<LaserSight>().lineRenderer = line;
		GameObject wall = Box("Untagged", 0, 1, 10.5f);

		StandIn.Step();
		Assert.Equal(new Vector3(0, 1, 0), line.GetPosition(0));
		Assert.Equal(new Vector3(0, 1, 10), line.GetPosition(1));
		// With the wall inactive and LaserSight held, the end point moves to the 50-unit range and
		// the line is switched off.
		wall.active = false;
		StandIn.Hold("LaserSight");
		StandIn.Step();
		Assert.Equal(new Vector3(0, 1, 50), line.GetPosition(1));
		Assert.False(line.enabled);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void RandomMaterialPicksOneForTheRendererOrTheProjector()
	{
		Material[] materials = { new Material(), new Material() };
		GameObject mesh = Prefab("Mesh", typeof(Renderer), typeof(RandomMaterial)), decal = Prefab("Decal", typeof(Projector), typeof(RandomMaterial)), plain = Prefab("Plain", typeof(Renderer), typeof(RandomMaterial));
		// Mesh picks a material for its Renderer, and Decal uses ProjectorMaterial for its
		// Projector. Plain, with an empty list, must still instantiate without errors.
		mesh.Get<RandomMaterial>().materials = decal.Get<RandomMaterial>().materials = materials;
		decal.Get<RandomMaterial>().materialType = MaterialType.ProjectorMaterial;
		plain.Get<RandomMaterial>().materials = new Material[0];

		// The material is picked on the instantiated copies, so the asserts check the copies, not
		// the prefabs.
		var m = (GameObject)Object.Instantiate(mesh, Vector3.zero, Quaternion.identity);
		var d = (GameObject)Object.Instantiate(decal, Vector3.zero, Quaternion.identity);
		Object.Instantiate(plain, Vector3.zero, Quaternion.identity);
		Assert.Contains(m.Get<Renderer>().material, materials);
		Assert.Contains(d.Get<Projector>().material, materials);
		Assert.Empty(StandIn.Errors);
	}

	MeleeStrike knife;
	AudioClip swish;

	Collider Target(string name, int layer, GameObject parent = null)
	{
		// The CharacterDamage object goes under the given parent or a new Root, and the root's
		// layer is set. The returned BoxCollider has an attachedRigidbody through which the
		// strike's push can be read.
		GameObject go = New(name, typeof(CharacterDamage)).Under(parent ?? New("Root"));
		go.transform.root.gameObject.layer = layer;
		go.Add<Rigidbody>();
		return go.Add<BoxCollider>();
	}

	/// <summary>
	/// Sends the trigger message directly to the knife with the collider, in place of a physics
	/// contact.
	/// </summary>
	void Strike(Collider c, string message = "OnTriggerEnter") { Send(knife, message, c); }

	GameObject Player()
	{
		// The player is on layer 8 and carries a knife child with one swish clip. A step runs so
		// the knife has initialised before any strike.
		GameObject player = New("Player", typeof(FPSPlayer));
		player.layer = 8;
		knife = New("Knife", typeof(AudioSource)).Under(player).Add<MeleeStrike>();
		knife.sounds = new[] { swish = Clip("swish") };
		StandIn.Step();
		return player;
	}

	[Fact]
	public void MeleeStrikeHurtsAndPushesWhatThePlayerStrikes()
	{
		Player();
		Collider enemy = Target("Enemy", 9);
		StandIn.Hold("Fire1");
		// One strike with Fire1 held takes 10 hit points and sets the enemy's velocity to 5 along
		// +z.
		Strike(enemy);
		Assert.Equal(90, enemy.GetComponent<CharacterDamage>().hitPoints);
		Assert.Equal(new Vector3(0, 0, 5), enemy.attachedRigidbody.velocity);
		Assert.True(Played(swish));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void MeleeStrikeNeedsFireSparesItsOwnRootAndFriendsAndRepeatsWhenContinuous()
	{
		GameObject player = Player();
		Collider enemy = Target("Enemy", 9), friend = Target("Friend", 8), own = Target("Own", 8, player);
		// Without Fire1 the strike does nothing. With Fire1 held, a target under the player's own
		// root plays no swish. A friend on layer 8 is swung at (one swish) but takes no damage.
		Strike(enemy);
		Assert.Equal(100, enemy.GetComponent<CharacterDamage>().hitPoints);
		StandIn.Hold("Fire1");
		Strike(own);
		Assert.Equal(0, Times(swish));
		Strike(friend);
		Assert.Equal(100, friend.GetComponent<CharacterDamage>().hitPoints);
		Assert.Equal(1, Times(swish));

		// In continuous mode the enter message plus 75 stay messages over 75 steps land exactly
		// two 10-point hits, taking the enemy from 100 to 80.
		knife.continuous = true;
		Strike(enemy);
		for (int i = 0; i < 75; i++) { Strike(enemy, "OnTriggerStay"); StandIn.Step(); }
		Assert.Equal(80, enemy.GetComponent<CharacterDamage>().hitPoints);
		Assert.Empty(StandIn.Errors);
	}
}
