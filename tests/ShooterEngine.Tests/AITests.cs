/*
 * Drives the kit's AI scripts (AIAnimation, AIWeapons, AimOffscreen, EnemyAI, FriendlyAI and
 * AnimalAI) through small scenes built in code and advanced with StandIn.Step and StandIn.Run,
 * then checks the clips they play, where they move, what they hit and what sounds they make. The
 * static helpers lay out the pieces: Body assembles an AI character, Gun equips a soldier, Point
 * lays waypoints, Target places tagged box colliders and Wall blocks sight. Each test builds its
 * own scene, runs it, asserts on the visible outcome and ends by requiring StandIn.Errors to be
 * empty.
 */
using System;
using System.Reflection;
using Pathfinding;
using UnityEngine;
using Xunit;

public class AITests : SceneTest
{
	/// <summary>
	/// Counts the WeaponChanged messages its GameObject receives; the first test expects exactly
	/// one, sent on death.
	/// </summary>
	class Probe : MonoBehaviour { public int changed; void WeaponChanged() { changed++; } }

	/// <summary>
	/// A 3 by 4 by 0.5 box centred at height 1, so Wall(0, 18.5f) spans z 18.25 to 18.75 and x -1.5
	/// to 1.5, standing between an AI at the origin and a target at z 20.
	/// </summary>
	static void Wall(float x, float z) { New("Wall").At(x, 1, z).Add<BoxCollider>().size = new Vector3(3, 4, 0.5f); }

	/// <summary>
	/// The name doubles as the tag the AI scripts search for; the BoxCollider is what the ray and
	/// sphere queries find.
	/// </summary>
	static GameObject Target(string tag, float x, float z)
	{
		GameObject go = New(tag, typeof(BoxCollider), typeof(AudioSource)).At(x, 1, z);
		go.tag = tag;
		return go;
	}

	/// <summary>
	/// Reads FPSPlayer's non-public hitPoints field by reflection and unboxes it as float; the
	/// tests compare it with 100 and 90.
	/// </summary>
	static float HitPoints(FPSPlayer p) { return (float)typeof(FPSPlayer).GetField("hitPoints", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(p); }

	// A soldier prefab's rifle: a BulletMachineGun firing the kit's Bullet, listed in AIWeapons.
	static BulletMachineGun Gun(GameObject soldier, int bullets)
	{
		// The gun sits at the soldier's origin, and it becomes the only entry in
		// AIWeapons.weapons, replacing any earlier list.
		GameObject go = New("Gun", typeof(AudioSource)).Under(soldier);
		go.transform.localPosition = Vector3.zero;
		soldier.Get<AIWeapons>().weapons = new[] { go };
		var gun = go.Add<BulletMachineGun>();
		gun.bullet = new[] { Prefab("Bullet", typeof(Bullet)) };
		// The bullet count sets when the gun runs dry: with 1, the first Fire spends the last
		// bullet and the second finds the gun empty.
		gun.startBullets = bullets;
		return gun;
	}

	static AutoWayPoint Point(string group, float x, float z, float pause = 0)
	{
		// pauseTime defaults to 0; most tests also lay one point in the "Shared" group next to the
		// group they test.
		var p = New("Waypoint").At(x, 1, z).Add<AutoWayPoint>();
		p.groupName = group;
		p.pauseTime = pause;
		return p;
	}

	// An AI character as set up in the kit's prefabs; eyeTag is its lookFrom's tag (AnimalAI's side).
	static T Body<T>(string tag, float x, float z, string eyeTag = "Untagged") where T : Component
	{
		// The eye sits 0.5 above the body as a child, and its tag is what the AnimalAI tests vary.
		GameObject go = New(tag, typeof(CharacterMotor), typeof(HeadLookController), typeof(Seeker), typeof(Animation), typeof(AudioSource), typeof(LegAnimator)).At(x, 1, z);
		go.tag = tag;
		GameObject eye = New("Eye").At(x, 1.5f, z).Under(go);
		eye.tag = eyeTag;
		// Only soldiers get weapons, AIAnimation, a 30-bullet rifle and an AimOffscreen that turns
		// the eye; AnimalAI gets none of them.
		if (typeof(T) != typeof(AnimalAI))
		{
			go.Add<AIWeapons>();
			go.Add<AIAnimation>();
			Gun(go, 30);
			New("Aim").Under(go).Add<AimOffscreen>().aimObject = eye.transform;
		}
		// T is added after every other component, and lookFrom is then set by name; a T without a
		// public lookFrom field makes GetField return null and SetValue throw.
		T ai = go.Add<T>();
		typeof(T).GetField("lookFrom").SetValue(ai, eye.transform);
		return ai;
	}

	/// <summary>
	/// One 0.2-second clip in the array form the AI sound fields take.
	/// </summary>
	static AudioClip[] Say(string name) { return new[] { Clip(name, 0.2f) }; }

	[Fact]
	public void AIAnimationSetsUpTheWeaponClipsIdlesStopsReloadsAndDies()
	{
		Ground();
		GameObject go = New("Soldier", typeof(CharacterController), typeof(CharacterMotor), typeof(Animation), typeof(AudioSource), typeof(LegAnimator), typeof(Probe), typeof(CharacterDamage)).At(0, 1, 0);
		// weaponIndex 1 selects slot 1, so only the slot-1 clips are expected to become states:
		// "aiming0" stays absent although aimingAnims[0] is set.
		go.Add<AIWeapons>().weaponIndex = 1;
		BulletMachineGun gun = Gun(go, 1);
		go.animation.AddClip(new AnimationClip("walk", 1), "walk");
		var anim = go.Add<AIAnimation>();
		anim.aimingAnims[0] = anim.aimingAnims[1] = new AnimationClip("aim", 1);
		anim.shootAnims[1] = new AnimationClip("shoot", 1);
		anim.reloadAnims[1] = new AnimationClip("reload", 1);
		anim.locomotionAnims[1] = "walk";
		anim.idleAnimations = new[] { new AnimationClip("look", 2), new AnimationClip("stretch", 2) };
		anim.idleSounds = Say("hum");

		// After the first step the asserts check the layers and wrap mode AIAnimation gave the
		// weapon clips, the walk it started, and that it turned off the LegAnimator's automatic
		// start.
		StandIn.Step();
		Animation a = go.animation;
		Assert.Null(a["aiming0"]);
		Assert.Equal(2, a["aiming1"].layer);
		Assert.Equal(WrapMode.Loop, a["shoot1"].wrapMode);
		Assert.Equal(3, a["reload1"].layer);
		Assert.True(a.IsPlaying("walk"));
		Assert.False(go.Get<LegAnimator>().startAutomatically);

		anim.SendMessage("StartIdle");
		// The seeded Random picks the idle without a sound first, the one with it later.
		StandIn.Run(20);
		Assert.True(a.IsPlaying("idleAnimation0"));
		Assert.True(Played(anim.idleSounds[0]));

		var motor = go.Get<CharacterMotor>();
		motor.desiredMovementDirection = Vector3.forward;
		// A speed as small as 0.05 is expected to zero the motor's movement direction, which was
		// just set to forward.
		Send(anim, "SetSpeed", 0.05f);
		Assert.Equal(Vector3.zero, motor.desiredMovementDirection);

		// Fire as EnemyAI sends it: the last bullet, then the empty gun reloads.
		Send(gun, "Fire");
		Send(gun, "Fire");
		Assert.True(a.IsPlaying("reload1"));
		// 2.1 seconds of running are expected to end the reload state.
		StandIn.Run(2.1f);
		Assert.False(a.IsPlaying("reload1"));

		a.Play("aiming1");
		// 100 damage kills the soldier; the aiming state must stop and a single WeaponChanged must
		// reach the Probe.
		Send(go.Get<CharacterDamage>(), "ApplyDamage", 100f);
		Assert.False(a.IsPlaying("aiming1"));
		Assert.Equal(1, go.Get<Probe>().changed);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void AIAnimationHurtsByFallingTimeAndPlaysTheJump()
	{
		Ground();
		var jump = new AnimationClip("jump", 1);
		var land = Clip("land");
		// Each soldier starts at x and y equal to its height, so the three falls happen side by
		// side, 1.5, 7 and 12 apart on x; hasWeapon is off, so no weapon clips are needed.
		Func<float, CharacterDamage> fall = height =>
		{
			GameObject go = New("Soldier", typeof(CharacterController), typeof(CharacterMotor), typeof(Animation), typeof(AudioSource), typeof(LegAnimator), typeof(CharacterDamage)).At(height, height, 0);
			go.animation.AddClip(jump, "jump");
			var anim = go.Add<AIAnimation>();
			anim.hasWeapon = false;
			anim.jumpingAnimation = jump;
			anim.jumpingSound = land;
			return go.Get<CharacterDamage>();
		};
		// The expected outcomes are no damage from 1.5, half the hit points from 7 and death from
		// 12.
		CharacterDamage low = fall(1.5f), high = fall(7), deadly = fall(12);
		StandIn.Run(1.2f);
		Assert.True(high.animation.IsPlaying("jump"));
		StandIn.Run(1);
		Assert.Equal(100, low.hitPoints);
		Assert.Equal(50, high.hitPoints);
		// Compared with == rather than Assert.Null, following Unity's rule that a destroyed object
		// equals null.
		Assert.True(deadly == null);
		Assert.True(Played(land));

		// Stopping every state first means the later assertion can only pass on a jump started by
		// doJump.
		low.animation.Stop();
		low.gameObject.Get<CharacterMotor>().doJump = true;
		StandIn.Step();
		StandIn.Step();
		Assert.True(low.animation.IsPlaying("jump"));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void AIWeaponsShowsOrDetachesTheSelectedWeapon()
	{
		var ai = New("Soldier").Add<AIWeapons>();
		GameObject rifle = New("Rifle").Under(ai.gameObject), pistol = New("Pistol").Under(ai.gameObject);
		ai.weapons = new[] { rifle, pistol };
		ai.selectWeaponOnStart = true;
		ai.weaponIndex = 1;
		StandIn.Step();
		// With selectWeaponOnStart and index 1, only the pistol stays active after the first step.
		Assert.False(rifle.active);
		Assert.True(pistol.active);

		rifle.active = true;
		ai.detachWeapon = true;
		// With detachWeapon set, switching to the rifle is expected to unparent it and destroy the
		// previous weapon, the pistol.
		ai.SelectWeapon(0);
		StandIn.Step();
		Assert.Null(rifle.transform.parent);
		Assert.True(pistol == null);
		Assert.Equal(0, ai.weaponIndex);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void AimOffscreenAimsAtThePlayerOnlyWhileInvisible()
	{
		GameObject player = Target("Player", 10, 0);
		GameObject aim = New("Aim").Under(New("Soldier"));
		var off = aim.Add<AimOffscreen>();
		off.aimObject = aim.transform;
		off.usePlayerAsTarget = true;
		StandIn.Step();
		// While the soldier is visible the aim object keeps its forward direction.
		Assert.Equal(Vector3.forward, aim.transform.forward);

		off.SendMessage("OnBecameInvisible");
		StandIn.Step();
		Assert.True(Vector3.Angle(aim.transform.forward, player.transform.position) < 2);
		off.SendMessage("OnBecameVisible");
		// On becoming visible again the aim returns to forward at once, without another step.
		Assert.Equal(Vector3.forward, aim.transform.forward);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void EnemyAISeesAttacksAndSearchesForThePlayer()
	{
		Ground();
		Point("Shared", 0, 0);
		var player = Target("Player", 0, 20).Add<FPSPlayer>();
		var enemy = Body<EnemyAI>("Enemy", 0, 0);
		enemy.detectionSound = Say("there");
		enemy.searchSound = Say("where");

		StandIn.Run(4);
		Assert.True(Played(enemy.detectionSound[0]));
		Assert.True(HitPoints(player) < 100);
		// Within 4 seconds the enemy should have closed in on the player 20 ahead without reaching
		// it: the expected range is 3 to 17.
		float z = enemy.transform.position.z;
		Assert.True(z > 3 && z < 17, "z " + z);

		// The wall at z 18.5 hides the player at z 20, which should start a search and its sound.
		Wall(0, 18.5f);
		StandIn.Run(2);
		Assert.True(Played(enemy.searchSound[0]));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void EnemyAIPatrolsItsGroupsVisibleWaypointsWithPauses()
	{
		Ground();
		Point("Shared", 0, -1.5f);
		// Red points at (0,0) with a 2-second pause, (0,10), and (10,0) with a 100-second pause;
		// the wall at z 5 hides (0,10) from the first point, so after the pause the enemy is
		// expected to head for (10,0) and be past x 7 after 11 seconds in all.
		Point("Red", 0, 0, 2);
		Point("Red", 0, 10);
		Point("Red", 10, 0, 100);
		Wall(0, 5);
		var enemy = Body<EnemyAI>("Enemy", 0, -1.5f);
		enemy.waypointsGroupName = "Red";

		StandIn.Run(1);
		Assert.True(enemy.transform.position.x < 0.5f);
		StandIn.Run(10);
		Assert.True(enemy.transform.position.x > 7, "at " + enemy.transform.position);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void EnemyAITurnsToTheClosestVisibleTargetAndSpeaksWhenNoneIsLeft()
	{
		Ground();
		Point("Shared", 0, 0);
		// The friend at distance 8 is closer than the player at 12, so the enemy should face +x
		// first, then +z once the friend is deactivated.
		GameObject friend = Target("Friend", 8, 0), player = Target("Player", 0, 12);
		var enemy = Body<EnemyAI>("Enemy", 0, 0);
		enemy.playerDeadSound = Say("got him");

		StandIn.Run(1);
		Assert.True(enemy.transform.forward.x > 0.9f);
		friend.active = false;
		StandIn.Run(1);
		Assert.True(enemy.transform.forward.z > 0.9f);
		player.active = false;
		// With no target left active, the enemy should play playerDeadSound.
		StandIn.Run(1);
		Assert.True(Played(enemy.playerDeadSound[0]));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void FriendlyAIFollowsThePlayerStopsNearAndTalks()
	{
		Ground();
		Point("Shared", 0, 0);
		GameObject player = Target("Player", 0, 20);
		var friend = Body<FriendlyAI>("Friend", 0, 0);
		friend.playerDetectionSound = Say("hi");
		friend.playerDetectionTransmit = Say("hi radio");
		friend.conversationSound = Say("talk");
		friend.conversationTransmit = Say("talk radio");

		StandIn.Run(10);
		Assert.True(Played(friend.playerDetectionSound[0]) && Played(friend.playerDetectionTransmit[0]));
		Vector3 at = friend.transform.position;
		Assert.True(Vector3.Distance(at, player.transform.position) < 6, "at " + at);
		// Once within 6 of the player, the friend is expected to stand still: one more second
		// leaves its position unchanged.
		StandIn.Run(1);
		Assert.Equal(at, friend.transform.position);

		friend.Conversation(0, 0);
		StandIn.Run(0.5f);
		Assert.True(Played(friend.conversationSound[0]) && Played(friend.conversationTransmit[0]));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void FriendlyAIAttacksEnemiesAndReportsThemDead()
	{
		Ground();
		Point("Shared", 0, 0);
		Target("Player", -3, 0);
		var enemy = Target("Enemy", 0, 15).Add<CharacterDamage>();
		var friend = Body<FriendlyAI>("Friend", 0, 0);
		friend.enemyDetectionTransmit = Say("contact");
		friend.enemyDeadSound = Say("down");
		friend.conversationSound = Say("talk");
		// enemiesKilled is static, so it is reset here to keep counts from other tests out of the
		// assertion below.
		GameStatus.enemiesKilled = 0;

		StandIn.Run(0.5f);
		Assert.True(Played(friend.enemyDetectionTransmit[0]));
		friend.Conversation(0, 0);
		// During combat a conversation is expected to stay silent.
		StandIn.Run(0.5f);
		Assert.False(Played(friend.conversationSound[0]));

		// After 7.5 seconds in all, the friend should have killed the one enemy and played
		// enemyDeadSound.
		StandIn.Run(6.5f);
		Assert.Equal(1, GameStatus.enemiesKilled);
		Assert.True(Played(friend.enemyDeadSound[0]));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void AnimalAIAsEnemyBarksRunsAndJumpsAtThePlayer()
	{
		Ground();
		Point("Shared", 0, 5);
		BoxCollider body = Target("Player", 0, 30).Get<BoxCollider>();
		// The player's box is 1 wide and 2 tall at height 1, spanning y 0 to 2, and is moved to
		// layer 8.
		body.size = new Vector3(1, 2, 1);
		body.gameObject.layer = 8;
		var player = body.gameObject.Add<FPSPlayer>();
		var dog = Body<AnimalAI>("Enemy", 0, 0, "Enemy");
		// The jaw sits 0.6 in front of the dog's centre as its child, so it reaches the player
		// only when the dog is right against it.
		var jaw = New("Jaw").At(0, 1, 0.6f).Under(dog.gameObject).Add<MeleeStrike>();
		dog.barkSound = Say("bark");
		dog.growlSound = Say("growl");
		dog.attackSound = Say("bite");
		dog.walkSounds = Say("step");
		dog.runSounds = Say("run");
		// Turned away from its waypoint, it turns before it walks.
		dog.transform.rotation = Quaternion.Euler(0, 180, 0);
		StandIn.Step();
		// One step after the dog is turned 180 degrees, it is expected still to be turning rather
		// than walking.
		Assert.Equal(0, dog.transform.position.z);

		float top = 0;
		bool touching = false;
		for (int i = 0; i < 400; i++)
		{
			StandIn.Step();
			top = Math.Max(top, dog.transform.position.y);
			// The engine's OnTriggerEnter: the jaw's small trigger enters the player's collider.
			bool now = Vector3.Distance(body.ClosestPointOnBounds(jaw.transform.position), jaw.transform.position) < 0.2f;
			// Sent only when contact starts (false to true), so staying in contact across frames
			// gives one bite; the expected 90 hit points are one bite of 10.
			if (now && !touching) Send(jaw, "OnTriggerEnter", body);
			touching = now;
		}
		Assert.True(Played(dog.barkSound[0]) && Played(dog.growlSound[0]) && Played(dog.attackSound[0]));
		Assert.True(Played(dog.walkSounds[0]) && Played(dog.runSounds[0]));
		// The dog starts at height 1, so a peak above 1.3 shows it jumped.
		Assert.True(top > 1.3f);
		Assert.True(dog.attack);
		Assert.Equal(90, HitPoints(player));
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void AnimalAIAsFriendFollowsThePlayerAndAttacksEnemies()
	{
		Ground();
		Point("Shared", 0, 0);
		GameObject player = Target("Player", 0, 30);
		var dog = Body<AnimalAI>("Friend", 0, 0, "Friend");
		dog.attackSound = Say("bite");

		StandIn.Run(10);
		float d = Vector3.Distance(dog.transform.position, player.transform.position);
		Assert.True(d < 16 && d > 3, "distance " + d);

		// The enemy is placed 10 to the side, level with the dog, once the dog is following at a
		// distance of 3 to 16.
		Target("Enemy", 10, dog.transform.position.z);
		StandIn.Run(5);
		Assert.True(Played(dog.attackSound[0]));
		Assert.True(dog.attack);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void AnimalAIIsHurtByAFallAndIdlesAtItsWaypoint()
	{
		Ground();
		Point("Shared", 0, 0, 100);
		var dog = Body<AnimalAI>("Enemy", 0, 0, "Enemy");
		// Dropped from height 8 with a CharacterDamage attached, it is expected to play the leap
		// clip during the fall and land with 50 hit points.
		dog.transform.position = new Vector3(0, 8, 0);
		dog.gameObject.Add<CharacterDamage>();
		dog.jumpAnim = new[] { new AnimationClip("leap", 1) };
		dog.animation.AddClip(dog.jumpAnim[0], "leap");
		dog.jumpingSound = Clip("thud");
		dog.idleAnim = new[] { new AnimationClip("sniff", 2), new AnimationClip("scratch", 2) };
		dog.idleSounds = Say("pant");

		StandIn.Run(1);
		Assert.True(dog.animation.IsPlaying("leap"));
		// The seeded Random picks the idle without a sound first, the one with it later.
		StandIn.Run(20);
		Assert.Equal(50, dog.gameObject.Get<CharacterDamage>().hitPoints);
		Assert.True(Played(dog.jumpingSound));
		Assert.True(dog.animation.IsPlaying("idleAnimation0"));
		Assert.True(Played(dog.idleSounds[0]));
		Assert.Empty(StandIn.Errors);
	}
}
