// The host's part, as Unity's player plays it: builds the levels from the kit's own components the way
// a scene holds them, runs them frame by frame on the stand-in with scripted input, and prints what happens.
using System;
using UnityEngine;

static class Program
{
	/// <summary>
	/// Frame spots gunfire by finding this exact clip object in StandIn.ClipsPlayed; it is the
	/// machine gun's shotNearSound.
	/// </summary>
	static AudioClip shot = new AudioClip("shot", 0.1f);
	static GameObject player, goal;
	/// <summary>
	/// These are the last values Frame reported: shotsSeen indexes ClipsPlayed, kills mirrors
	/// GameStatus.enemiesKilled, and unlocked records whether the goal was active.
	/// </summary>
	static int shotsSeen, kills;
	static bool unlocked;
	static string level = "";

	static void Main()
	{
		StandIn.Reset();
		// Levels get build indices in the order added: Level01 is 0, Score 1 and GameOver 2.
		StandIn.AddLevel("Level01", BuildLevel01);
		StandIn.AddLevel("Score", () => new GameObject("Score").AddComponent(typeof(Score)));
		StandIn.AddLevel("GameOver", () => new GameObject("Game Over").AddComponent(typeof(GameOver)));
		// Called outside a frame, the load happens at once, so BuildLevel01 has run before the
		// next line.
		Application.LoadLevel("Level01");
		// The pause script locks the cursor in its Start, which runs on the first frame.
		RunUntil(() => Screen.lockCursor, 1);
		Console.WriteLine("cursor locked: " + Screen.lockCursor);

		// Aim with a first click, then hold Fire1 until the bullets kill the enemy.
		Tap("Fire1");
		StandIn.Hold("Fire1");
		// At 0.02 s per frame, 10 seconds allows up to 500 frames of holding fire.
		RunUntil(() => kills > 0, 10);
		StandIn.Release("Fire1");
		RunUntil(() => goal.active, 1);

		// The player walks into the level goal: the engine sends the contact.
		goal.GetComponent(typeof(LevelCompleted)).SendMessage("OnTriggerEnter", player.GetComponent(typeof(Collider)), SendMessageOptions.RequireReceiver);
		RunUntil(() => level == "Score", 10);
		// These five more frames let the new level's OnGUI draw; Labels keeps only the last pass.
		StandIn.Run(0.1f);
		foreach (string line in StandIn.Labels) Console.WriteLine("  " + line);

		Tap("space");
		RunUntil(() => level == "GameOver", 10);
		StandIn.Run(0.1f);
		foreach (string line in StandIn.Labels) if (line != "") Console.WriteLine(line);
		foreach (string error in StandIn.Errors) Console.WriteLine("error: " + error);
	}

	static void BuildLevel01()
	{
		Add(new GameObject("Game Status"), typeof(GameStatus));
		Add(new GameObject("Pause"), typeof(cg));
		// Position -0.5 and height 1 put the ground's top face at y 0.
		GameObject ground = Add(new GameObject("Ground"), typeof(BoxCollider));
		ground.transform.position = new Vector3(0, -0.5f, 0);
		((BoxCollider)ground.GetComponent(typeof(BoxCollider))).size = new Vector3(100, 1, 100);

		// As a prefab the enemy is out of the scene and its scripts stay asleep; only
		// EnemyRespawn's copies take part.
		GameObject enemy = StandIn.MakePrefab(new GameObject("Enemy"));
		Add(enemy, typeof(CharacterDamage), typeof(BoxCollider));
		((BoxCollider)enemy.GetComponent(typeof(BoxCollider))).size = new Vector3(1, 2, 1);
		GameObject spawn = Add(new GameObject("Enemy Spawn"), typeof(EnemyRespawn));
		spawn.transform.position = new Vector3(0, 1.5f, 12);
		((EnemyRespawn)spawn.GetComponent(typeof(EnemyRespawn))).enemyPrefab = enemy;

		goal = Add(new GameObject("Level Goal"), typeof(BoxCollider), typeof(LevelCompleted));
		goal.transform.position = new Vector3(0, 1, 30);
		var status = (LevelStatus)Add(new GameObject("Level Status"), typeof(LevelStatus)).GetComponent(typeof(LevelStatus));
		status.levelNameToShow = "Level 01";
		status.needToKillAllEnemies = true;
		status.levelGoal = goal;

		GameObject crosshair = Add(new GameObject("Crosshair"), typeof(GUITexture), typeof(FadeGUITexture));

		player = Add(new GameObject("Player"), typeof(Rigidbody), typeof(CapsuleCollider), typeof(AudioSource), typeof(FPSPlayer), typeof(FPSController));
		player.tag = "Player";
		player.transform.position = new Vector3(0, 1, 0);
		((CapsuleCollider)player.GetComponent(typeof(CapsuleCollider))).height = 2;
		GameObject body = Add(new GameObject("Body"), typeof(Animation));
		body.transform.parent = player.transform;

		GameObject camera = Add(new GameObject("Main Camera"), typeof(Camera), typeof(FPSCamera), typeof(CameraAimTargets));
		camera.tag = "MainCamera";
		camera.transform.parent = player.transform;
		// The camera sits 0.6 above the player's centre and turns with it as a child.
		camera.transform.localPosition = new Vector3(0, 0.6f, 0);
		var aim = (CameraAimTargets)camera.GetComponent(typeof(CameraAimTargets));
		aim.angleFrom = aim.distanceFrom = camera.transform;

		GameObject weapons = Add(new GameObject("Weapons"), typeof(PlayerWeapons));
		weapons.transform.parent = camera.transform;
		((PlayerWeapons)weapons.GetComponent(typeof(PlayerWeapons))).selectWeaponOnStart = false;
		GameObject bullet = StandIn.MakePrefab(new GameObject("Bullet"));
		bullet.AddComponent(typeof(Bullet));
		GameObject gun = Add(new GameObject("Machine Gun"), typeof(AudioSource), typeof(BulletMachineGun), typeof(AimWeapons));
		gun.transform.parent = weapons.transform;
		gun.transform.localPosition = new Vector3(0.2f, -0.2f, 0.5f);
		var machineGun = (BulletMachineGun)gun.GetComponent(typeof(BulletMachineGun));
		machineGun.bullet = new[] { bullet };
		machineGun.startBullets = 30;
		machineGun.shotNearSound = shot;

		var fpsPlayer = (FPSPlayer)player.GetComponent(typeof(FPSPlayer));
		fpsPlayer.crosshairGUI = (GUITexture)crosshair.GetComponent(typeof(GUITexture));
		// Slot 0 stays empty: the cameras allow looking down the sight only when currentWeapon is
		// not 0, and 1 selects the machine gun.
		fpsPlayer.weapon = new[] { null, machineGun };
		fpsPlayer.hasWeapon = new[] { true, true };
		fpsPlayer.currentWeapon = 1;
		// AddComponent runs its Awake and OnEnable at once; the fields below are set before its
		// Start, which the next frame calls.
		var animation = (FPSAnimation)player.AddComponent(typeof(FPSAnimation));
		animation.playerObject = body.transform;
		animation.standAnims = Clips("stand"); animation.standAimAnims = Clips("standAim"); animation.standShootAnims = Clips("standShoot");
		animation.walkAnims = Clips("walk"); animation.walkAimAnims = Clips("walkAim"); animation.walkShootAnims = Clips("walkShoot");
		animation.runAnims = Clips("run"); animation.runAimAnims = Clips("runAim"); animation.runShootAnims = Clips("runShoot");
		animation.reloadAnims = Clips("reload");
		animation.idleAnimations = new AnimationClip[0];
	}

	/// <summary>
	/// Each list holds null at index 0 and a one-second clip at index 1, like the weapon slots.
	/// </summary>
	static AnimationClip[] Clips(string name) { return new[] { null, new AnimationClip(name, 1) }; }

	static GameObject Add(GameObject go, params Type[] components)
	{
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// Holding for one frame and then releasing gives one frame where the key reads as just pressed
	/// and one where it reads as just released.
	/// </summary>
	static void Tap(string key)
	{
		StandIn.Hold(key);
		Frame();
		StandIn.Release(key);
		Frame();
	}

	/// <summary>
	/// The loop checks done before each frame; with 1 second it allows at most 50 frames, and it
	/// stops at once if done already holds.
	/// </summary>
	static void RunUntil(Func<bool> done, float seconds)
	{
		for (float t = 0; t < seconds && !done(); t += 0.02f) Frame();
	}

	// One frame, and what it changed.
	static void Frame()
	{
		StandIn.Step();
		// The loop walks only the clips played since the last call, so each shot is printed once.
		for (; shotsSeen < StandIn.ClipsPlayed.Count; shotsSeen++)
			if (StandIn.ClipsPlayed[shotsSeen] == shot) Console.WriteLine("shot fired");
		if (GameStatus.enemiesKilled > kills) Console.WriteLine("enemy killed");
		kills = GameStatus.enemiesKilled;
		// goal != null uses the engine's equality, so a destroyed goal counts as null.
		if (goal != null && goal.active && !unlocked) Console.WriteLine("exit unlocked");
		unlocked = goal != null && goal.active;
		// The assignment inside the message updates level, so each change prints once.
		if (Application.loadedLevelName != level) Console.WriteLine("level loaded: " + (level = Application.loadedLevelName));
	}
}
