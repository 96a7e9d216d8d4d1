/*
 * Drives small scene components through scripted frames and checks their visible effects:
 * footprints and step sounds, jump pads, ladders, rotators, billboards, slow motion, timed
 * destruction, blood pools, lights, fog, camera switching, barrels, and mouse-driven spawning and
 * aiming. Tests build objects with the SceneTest helpers and advance time with StandIn.Step or
 * StandIn.Run. Where a physics event would normally fire, they send the Unity message directly
 * with Send. They then assert on positions, clone counts, played clips and StandIn.Errors. The
 * footprint tests share Walker, AddFootPrints and Prints, so the print prefab names and the
 * layer-8 ground must stay in step between them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MiscTests : SceneTest
{
	/// <summary>
	/// Gives FootPrints one clip per surface and no run sounds. Both layer masks are layer 8, the
	/// layer Walker passes to Ground. The print prefabs are named BL, BR, WL and WR so Prints can
	/// count their clones.
	/// </summary>
	static FootPrints AddFootPrints(GameObject body)
	{
		var fp = body.Add<FootPrints>();
		fp.footAudioSource = body.Get<AudioSource>();
		fp.woodSteps = new[] { Clip("Wood") };
		fp.metalSteps = new[] { Clip("Metal") };
		fp.concreteSteps = new[] { Clip("Concrete") };
		fp.sandSteps = new[] { Clip("Sand") };
		fp.runSounds = new AudioClip[0];
		fp.soundLayers = fp.footprintLayers = 1 << 8;
		fp.bloodFootprintL = Prefab("BL"); fp.bloodFootprintR = Prefab("BR");
		fp.waterFootprintL = Prefab("WL"); fp.waterFootprintR = Prefab("WR");
		// The expected counts of 2 per foot in the tests below equal this value.
		fp.numberOfFootprints = 2;
		return fp;
	}

	/// <summary>
	/// At sets the world position after parenting, so each foot sits at world height 0.1 whatever
	/// the body's height. The x argument picks the left (-0.2) or right (0.2) side.
	/// </summary>
	static Transform Foot(GameObject body, float x) { return New("Foot").Under(body).At(x, 0.1f, 0).transform; }

	// A character walking at 2.5 on wooden ground, a step every 0.28 s, feet 0.1 above the ground.
	static FootPrints Walker(out GameObject ground)
	{
		ground = Ground("Wood", 8);
		var body = New("Walker", typeof(Rigidbody), typeof(CapsuleCollider), typeof(AudioSource), typeof(LegController)).At(0, 1, 0);
		body.Get<LegController>().legs = new[] { new LegInfo { ankle = Foot(body, -0.2f) }, new LegInfo { ankle = Foot(body, 0.2f) } };
		body.Add<LegAnimator>();
		body.Get<Rigidbody>().velocity = new Vector3(0, 0, 2.5f);
		return AddFootPrints(body);
	}

	/// <summary>
	/// Clone counts in a fixed order: blood left, blood right, water left, water right. The
	/// assertions compare arrays in this order.
	/// </summary>
	static int[] Prints() { return new[] { Clones("BL").Length, Clones("BR").Length, Clones("WL").Length, Clones("WR").Length }; }

	[Fact]
	public void FootPrintsStarterStartsItsKindOfPrintsWhenAWalkerLeavesIt()
	{
		FootPrints walker = Walker(out _);
		var puddle = New("Puddle").Add<FootPrintsStarter>();
		puddle.footprintsType = FootprintsType.Water;
		// One frame runs first so Start has run on the new components before the trigger messages
		// arrive.
		StandIn.Step();
		// A crate leaves the puddle first. The final counts show that only the walker's exit
		// started prints, and only water ones.
		Send(puddle, "OnTriggerExit", New("Crate", typeof(BoxCollider)).Get<BoxCollider>());
		Send(puddle, "OnTriggerExit", walker.collider);
		// Three seconds at a step every 0.28 s is about ten steps, enough for both feet to reach
		// the two-print count.
		StandIn.Run(3);
		Assert.Equal(new[] { 0, 0, 2, 2 }, Prints());
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void FootPrintsPlaySurfaceStepsAndPlaceStartedPrintsAtTheFeet()
	{
		FootPrints walker = Walker(out _);
		var spill = New("Spill");
		spill.tag = "Blood";
		StandIn.Step();
		// A hit on a Blood-tagged object starts blood prints, as the counts 2, 2, 0, 0 confirm.
		Send(walker, "OnControllerColliderHit", new ControllerColliderHit(spill));
		StandIn.Run(3);
		Assert.Equal(new[] { 2, 2, 0, 0 }, Prints());
		// The first left print lies under the left foot's x of -0.2, on the ground's top face at y
		// 0 rather than at the foot's height of 0.1.
		Vector3 print = Clones("BL")[0].transform.position;
		Assert.Equal(-0.2f, print.x, 3);
		Assert.Equal(0f, print.y, 3);
		Assert.True(Played(walker.woodSteps[0]));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void FootPrintsFollowTheFirstPersonFootPrintMessages()
	{
		Ground("Wood", 8);
		New("Pause").Add<cg>();
		var player = New("Player", typeof(Rigidbody), typeof(CapsuleCollider), typeof(AudioSource), typeof(FPSController), typeof(FPSPlayer)).At(0, 1, 0);
		MainCamera(0, 1.8f, 0).Under(player).Add<FPSCamera>();
		player.Get<FPSPlayer>().crosshairGUI = New("Crosshair", typeof(GUITexture), typeof(FadeGUITexture)).Get<GUITexture>();
		var arms = New("Arms", typeof(Animation)).Under(player);
		var anim = player.Add<FPSAnimation>();
		anim.playerObject = arms.transform;
		anim.walkAimAnims = anim.runAimAnims = new[] { new AnimationClip("Aim", 1) };
		anim.jumpingAnimation = new AnimationClip("Jump", 1);
		arms.Get<Animation>().AddClip(anim.jumpingAnimation, "Jump");
		// Here the feet go to FPSAnimation, with no LegController or LegAnimator on the player. A
		// FootPrintsStarter left at its default type still yields blood prints from both feet.
		anim.leftFoot = Foot(player, -0.2f);
		anim.rightFoot = Foot(player, 0.2f);
		FootPrints prints = AddFootPrints(player);
		StandIn.Step();
		Send(New("Spill").Add<FootPrintsStarter>(), "OnTriggerExit", player.Get<CapsuleCollider>());
		// Holding Vertical at 1 makes the player walk, so steps, prints and wood step sounds
		// occur.
		StandIn.SetAxis("Vertical", 1);
		StandIn.Run(3);
		Assert.Equal(new[] { 2, 2, 0, 0 }, Prints());
		Assert.True(Played(prints.woodSteps[0]));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void FootPrintsStepSoundsFollowTheSurfaceAndWaterGroundStartsWaterPrints()
	{
		GameObject ground;
		FootPrints walker = Walker(out ground);
		// Each pair is a ground tag and the clip expected after 0.35 s on it. That is longer than
		// one 0.28 s step, so at least one step plays. Dirt maps to the sand clip.
		foreach (var (tag, clip) in new[] { ("Wood", "Wood"), ("Metal", "Metal"), ("Concrete", "Concrete"), ("Dirt", "Sand"), ("Sand", "Sand") })
		{
			ground.tag = tag;
			StandIn.Run(0.35f);
			Assert.Equal(clip, walker.footAudioSource.clip.name);
		}
		// Hitting Water-tagged ground starts water prints, counted as 0, 0, 2, 2.
		ground.tag = "Water";
		Send(walker, "OnControllerColliderHit", new ControllerColliderHit(ground));
		StandIn.Run(3);
		Assert.Equal(new[] { 0, 0, 2, 2 }, Prints());
	}

	/// <summary>
	/// A bare first-person controller with no player script or camera, used by the jump pad test.
	/// </summary>
	static FPSController Player() { return New("Player", typeof(Rigidbody), typeof(CapsuleCollider), typeof(FPSController)).Get<FPSController>(); }

	[Fact]
	public void JumppadSuperJumpsAPlayerOnItWithASound()
	{
		FPSController player = Player();
		var pad = New("Pad", typeof(AudioSource)).Add<Jumppad>();
		AudioClip boing = pad.audio.clip = Clip("Boing");
		StandIn.Step();
		// Neither the player's entry nor a crate staying sets superJump while trampoline is on.
		// The player's stay does, with an upward speed above 9 and one boing.
		Send(pad, "OnTriggerEnter", player.collider);
		Send(pad, "OnTriggerStay", New("Crate", typeof(BoxCollider)).Get<BoxCollider>());
		Assert.False(player.superJump);
		Send(pad, "OnTriggerStay", player.collider);
		Assert.True(player.superJump && player.jumping);
		Assert.True(player.rigidbody.velocity.y > 9);
		Assert.Equal(1, Times(boing));
		// With trampoline off, staying no longer launches or plays the sound. Entering does,
		// giving an upward speed above 19 and a second boing.
		pad.trampoline = false;
		Send(pad, "OnTriggerStay", player.collider);
		Assert.Equal(1, Times(boing));
		Send(pad, "OnTriggerEnter", player.collider);
		Assert.True(player.rigidbody.velocity.y > 19);
		Assert.Equal(2, Times(boing));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void LadderHidesItsTopToggledByToggleTop()
	{
		GameObject top = New("Top"), go = New("Ladder", typeof(BoxCollider));
		// The ladder is inactive while Ladder is added, so ladderTop is assigned before its Awake
		// and Start run. Once active again, it hides the top.
		go.active = false;
		var ladder = go.Add<Ladder>();
		ladder.ladderTop = top;
		go.active = true;
		Assert.False(top.active);
		Send(ladder, "ToggleTop");
		Assert.True(top.active);
		Send(ladder, "ToggleTop");
		Assert.False(top.active);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void ObjectRotatorTurnsAroundItsAxesAndStopsWhileInvisible()
	{
		// The fan keeps the default spin about Y and has turned 45 degrees after one second, so
		// the default rate is 45 degrees per second.
		var fan = New("Fan").Add<ObjectRotator>();
		var wheel = New("Wheel").Add<ObjectRotator>();
		// The wheel turns 90 degrees about X in one second, tipping forward (0,0,1) to (0,-1,0).
		wheel.rotateAroundY = false;
		wheel.rotateAroundX = true;
		wheel.speedX = 90;
		StandIn.Run(1);
		Near(Quaternion.Euler(0, 45, 0) * Vector3.forward, fan.transform.forward);
		Near(new Vector3(0, -1, 0), wheel.transform.forward);
		// While invisible, the fan holds its 45 degrees for a whole second, then resumes and
		// reaches 90.
		Send(fan, "OnBecameInvisible");
		StandIn.Run(1);
		Near(Quaternion.Euler(0, 45, 0) * Vector3.forward, fan.transform.forward);
		Send(fan, "OnBecameVisible");
		StandIn.Run(1);
		Near(Quaternion.Euler(0, 90, 0) * Vector3.forward, fan.transform.forward);
	}

	[Fact]
	public void PropEffectsLookAtFacesTheMainCameraWhileVisible()
	{
		// The camera sits 10 units along +z, so the prop's forward starts as +z.
		var cam = New("Camera", typeof(Camera)).At(0, 0, 10);
		cam.tag = "MainCamera";
		var prop = New("Smoke").Add<PropEffectsLookAt>();
		StandIn.Step();
		Near(Vector3.forward, prop.transform.forward);
		// Moving the camera to +x turns the prop to (1,0,0). Once invisible, the prop keeps that
		// facing when the camera moves behind it to -z, and turns to face -z only after becoming
		// visible.
		cam.At(10, 0, 0);
		StandIn.Step();
		Near(new Vector3(1, 0, 0), prop.transform.forward);
		Send(prop, "OnBecameInvisible");
		cam.At(0, 0, -10);
		StandIn.Step();
		Near(new Vector3(1, 0, 0), prop.transform.forward);
		Send(prop, "OnBecameVisible");
		StandIn.Step();
		Near(-Vector3.forward, prop.transform.forward);
	}

	[Fact]
	public void SlowMoEasesTimeAndPitchToTheMultiplierAndSnapsBack()
	{
		var slow = New("SlowMo").Add<SlowMo>();
		var music = New("Music").Add<AudioSource>();
		// Multiplier trace: [+] at 1 stays 1, and [-] halves it to 0.5. Three more [-] give 0.25,
		// then 0.125, then stay at 0.125. Each [+] doubles it back through 0.25 and 0.5 to 1.
		Press("[+]");
		Assert.Equal(1f, slow.timeMultiplier);
		Press("[-]");
		Assert.Equal(0.5f, slow.timeMultiplier);
		// Ten seconds let timeScale ease onto 0.5, and the music pitch matches timeScale exactly.
		StandIn.Run(10);
		Assert.Equal(0.5f, Time.timeScale, 2);
		Assert.Equal(Time.timeScale, music.pitch);
		for (int i = 0; i < 3; i++) Press("[-]");
		Assert.Equal(0.125f, slow.timeMultiplier);
		Press("[+]");
		Assert.Equal(0.25f, slow.timeMultiplier);
		Press("[+]");
		Press("[+]");
		StandIn.Run(10);
		Assert.Equal(1f, Time.timeScale);
		Assert.Equal(1f, music.pitch);
	}

	[Fact]
	public void TimedObjectDestructorDestroysAfterTimeOutDetachingChildrenAndCountingProjectors()
	{
		// Smoke is a child so detachChildren can be checked: it must outlive the decal with no
		// parent.
		GameObject decal = New("Decal"), smoke = New("Smoke").Under(decal);
		// The fields are set while the decal is inactive, so timeOut and the flags are in place
		// before the component's Awake and Start run.
		decal.active = false;
		var timed = decal.Add<TimedObjectDestructor>();
		timed.timeOut = 1;
		timed.detachChildren = timed.isProjector = true;
		decal.active = true;
		// The projector count starts at 3, and destroying a projector decal brings it to 2.
		GameStatus.projectors = 3;
		// The decal is alive at 0.9 s and gone by 1.1 s, bracketing the one-second timeOut.
		StandIn.Run(0.9f);
		Assert.True(decal != null);
		StandIn.Run(0.2f);
		Assert.True(decal == null && smoke != null && smoke.transform.parent == null);
		Assert.Equal(2, GameStatus.projectors);
	}

	/// <summary>
	/// Builds a body at height 1 whose Rigidbody is the pool's origin, a pool prefab starting at
	/// size 0.1, and a raycast mask on layer 8, the layer the first blood test gives Ground.
	/// </summary>
	static BloodPool Bleeder(float x)
	{
		var body = New("Body", typeof(Rigidbody)).At(x, 1, 0);
		var pool = StandIn.MakePrefab(New("Pool", typeof(Projector)));
		pool.Get<Projector>().orthographicSize = 0.1f;
		var bleeder = New("Bleeder").Add<BloodPool>();
		bleeder.bloodPoolPrefab = pool.transform;
		bleeder.bloodPoolOrigin = body.Get<Rigidbody>();
		bleeder.raycastLayerMask = 1 << 8;
		return bleeder;
	}

	[Fact]
	public void BloodPoolDropsAGrowingPoolOnTheGroundOnceTheBodyStops()
	{
		New("Game Status").Add<GameStatus>();
		GameStatus.projectors = 0;
		Ground("Untagged", 8);
		BloodPool bleeder = Bleeder(0);
		// Moving at 1 along x for 3 s carries the body to x 3, and no pool drops while it moves.
		bleeder.bloodPoolOrigin.velocity = new Vector3(1, 0, 0);
		StandIn.Run(3);
		Assert.Empty(Clones("Pool"));
		bleeder.bloodPoolOrigin.velocity = Vector3.zero;
		// After the body stops, there is no pool at 1.9 s but one at 2.1 s. It lands below the
		// body on the ground's top face, at (3,0,0).
		StandIn.Run(1.9f);
		Assert.Empty(Clones("Pool"));
		StandIn.Run(0.2f);
		GameObject pool = Clones("Pool").Single();
		Near(new Vector3(3, 0, 0), pool.transform.position);
		Assert.Equal(1, GameStatus.projectors);
		// Thirty more seconds in 0.1 s steps grow the pool from 0.1 to between 0.9 and 1.
		StandIn.Run(30, 0.1f);
		Assert.InRange(pool.Get<Projector>().orthographicSize, 0.9f, 1f);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void BloodPoolDropsAtTheBodyWithoutGroundAndNotPastMaxProjectors()
	{
		// maxProjectors 1 caps the pools: the second bleeder, at x 5 with a 3 s delay, adds none
		// within 4 s.
		New("Game Status").Add<GameStatus>().maxProjectors = 1;
		GameStatus.projectors = 0;
		Bleeder(0);
		Bleeder(5).delay = 3;
		StandIn.Run(4);
		// With no ground to hit, the one pool is placed at the body itself, at height 1.
		Near(new Vector3(0, 1, 0), Clones("Pool").Single().transform.position);
		Assert.Equal(1, GameStatus.projectors);
	}

	[Fact]
	public void FadeLightFadesAfterTheDelayAndRemovesItselfWithoutALight()
	{
		var fade = New("Lamp", typeof(Light)).Add<FadeLight>();
		// Bare has no Light and is gone after the first second.
		var bare = New("Bare").Add<FadeLight>();
		fade.delay = 1;
		fade.fadeTime = 2;
		Light light = fade.GetComponent<Light>();
		// With delay 1 and fadeTime 2, intensity is full at 1 s and half at 2 s, one second into
		// the two-second fade. It is near zero by 3.1 s.
		StandIn.Run(1);
		Assert.Equal(1f, light.intensity);
		Assert.True(bare == null);
		StandIn.Run(1);
		Assert.Equal(0.5f, light.intensity, 1);
		StandIn.Run(1.1f);
		Assert.InRange(light.intensity, -0.02f, 0.001f);
		Assert.Empty(StandIn.Errors);
	}

	static FlickeringLight Flicker(float flickering, float sound)
	{
		var light = New("Lamp", typeof(Light), typeof(AudioSource)).Add<FlickeringLight>();
		light.flickeringProbability = flickering;
		light.soundProbability = sound;
		light.sounds = new[] { Clip("Buzz") };
		return light;
	}

	[Fact]
	public void FlickeringLightFlickersItsColourWithSounds()
	{
		// The two probabilities per lamp give three cases: lamp flickers with sound, steady keeps
		// white light and plays nothing, and mute flickers silently with its AudioSource volume at
		// 0.
		FlickeringLight lamp = Flicker(1, 1), steady = Flicker(0, 1), mute = Flicker(1, 0);
		StandIn.Run(1);
		Assert.NotEqual(Color.white, lamp.GetComponent<Light>().color);
		Assert.True(Played(lamp.sounds[0]));
		Assert.Equal(Color.white, steady.GetComponent<Light>().color);
		Assert.NotEqual(Color.white, mute.GetComponent<Light>().color);
		Assert.Equal(0f, mute.audio.volume);
		Assert.False(Played(steady.sounds[0]) || Played(mute.sounds[0]));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void StartFogThickensAfterTheDelayAndThinsOverAMinute()
	{
		// After 0.1 s the fog is on at density 0.01, and at 17.6 s it has risen to 0.06. Over the
		// next 62 s it falls back to 0.01, passing the midpoint 0.035 halfway through.
		New("Fog").Add<StartFog>();
		StandIn.Step(0.1f);
		Assert.True(RenderSettings.fog);
		Assert.Equal(0.01f, RenderSettings.fogDensity);
		StandIn.Run(17.5f, 0.1f);
		Assert.Equal(0.06f, RenderSettings.fogDensity, 4);
		StandIn.Run(31, 0.1f);
		Assert.InRange(RenderSettings.fogDensity, 0.034f, 0.036f);
		StandIn.Run(31, 0.1f);
		Assert.Equal(0.01f, RenderSettings.fogDensity);
	}

	[Fact]
	public void SwitchCameraKeysEnableTheirCamerasAsWritten()
	{
		var cams = Enumerable.Range(1, 7).Select(i => New("Camera" + i).Add<Camera>()).ToArray();
		var switcher = New("Switch").Add<SwitchCamera>();
		// camera1 to camera7 are separate fields, so they are set from the array by reflection.
		for (int i = 0; i < 7; i++) typeof(SwitchCamera).GetField("camera" + (i + 1)).SetValue(switcher, cams[i]);
		StandIn.Step();
		// Each string lists, in camera order, which cameras are enabled after the key press. Keys
		// 5 and 7 leave camera 1 on alongside their own.
		foreach (var (key, on) in new[] { ("2", "0100000"), ("3", "0010000"), ("5", "1000100"), ("7", "1000001"), ("1", "1000000") })
		{
			Press(key);
			Assert.Equal(on, string.Concat(cams.Select(c => c.enabled ? "1" : "0")));
		}
	}

	[Fact]
	public void FlyingBarrelsFlyForwardAfterSixteenAndAHalfSeconds()
	{
		var barrel = New("Barrel", typeof(Rigidbody)).Add<FlyingBarrels>();
		// Turned 90 degrees about Y, the barrel's forward is +x, so its launch velocity is
		// (15,0,0).
		barrel.transform.rotation = Quaternion.Euler(0, 90, 0);
		// The barrel is still at rest at 16 s and moving by 17 s, across the 16.5 s mark.
		StandIn.Run(16, 0.5f);
		Near(Vector3.zero, barrel.rigidbody.velocity);
		StandIn.Run(1, 0.5f);
		Near(new Vector3(15, 0, 0), barrel.rigidbody.velocity);
	}

	static GameObject MainCamera(float x, float y, float z)
	{
		var cam = New("Camera", typeof(Camera)).At(x, y, z);
		cam.tag = "MainCamera";
		return cam;
	}

	[Fact]
	public void MouseInputSpawnsTheParticleWhenTheClickRayHits()
	{
		// The camera sits at the origin looking along +z toward a wall at z 10.
		MainCamera(0, 0, 0);
		New("Wall", typeof(BoxCollider)).At(0, 0, 10);
		var input = New("Input").At(1, 2, 3).Add<MouseInput>();
		input.particle = Prefab("Spark");
		// The first click, made before any mouse position is set, spawns nothing.
		Press("Fire1");
		Assert.Empty(Clones("Spark"));
		StandIn.SetMousePosition(new Vector3(512, 384, 0));
		Press("Fire1");
		// The spark appears at the input object's own position, not at the hit point on the wall.
		Near(new Vector3(1, 2, 3), Clones("Spark").Single().transform.position);
	}

	[Fact]
	public void AC130GunTurnsToWhereTheMouseRayMeetsItsPlaneAndFires()
	{
		// The camera is 10 up, pitched 90 degrees to look straight down.
		MainCamera(0, 10, 0).transform.rotation = Quaternion.Euler(90, 0, 0);
		var gun = New("Gun", typeof(AudioSource), typeof(AC130_gun)).Add<BulletMachineGun>();
		gun.bullet[0] = Prefab("Shell");
		gun.startBullets = 1;
		gun.shotFarSound = Clip("far");
		StandIn.SetMousePosition(new Vector3(768, 384, 0));
		StandIn.Step();
		Assert.Empty(Clones("Shell"));
		// Nothing fires until the comma key is pressed.
		Press(",");
		// The shell's forward of +x shows the gun turned toward where the ray from the set mouse
		// position meets its plane.
		Near(new Vector3(1, 0, 0), Clones("Shell").Single().transform.forward);
		Assert.True(Played(gun.shotFarSound));
		Assert.Empty(StandIn.Errors);
	}
}
