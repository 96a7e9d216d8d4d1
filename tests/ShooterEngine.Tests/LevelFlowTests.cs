/*
 * Exercises level flow: enemy counting, score totals, level loading with fades, key doors, the
 * Trigger actions and instant-death volumes. Helpers build a tagged player with FPSPlayer and a
 * BoxCollider, build a Trigger with a given type, action and target, deliver OnTriggerEnter
 * followed by one step, and press a button afresh. Tests advance StandIn's scripted frames, then
 * check GameStatus static counters, active flags, drawn labels, loaded level names and the absence
 * of logged errors. GameStatus counters are static and shared between tests, and the assembly
 * disables test parallelization.
 */
using UnityEngine;
using Xunit;

public class LevelFlowTests : SceneTest
{
	[Fact]
	public void LevelStatusCountsSpawnedEnemiesAndUnlocksTheExitWhenTheyAreKilled()
	{
		New("Game Status", typeof(GameStatus));
		GameObject enemy = Prefab("Enemy", typeof(CharacterDamage));
		var spawn = New("Spawn").Add<EnemyRespawn>();
		spawn.enemyPrefab = enemy;
		GameObject gate = New("Gate"), goal = New("Goal");
		var level = New("Level").Add<LevelStatus>();
		level.needToKillAllEnemies = true;
		level.exitGateway = gate;
		level.levelGoal = goal;

		// One step lets the spawner create its single enemy, and LevelStatus hides the goal while
		// enemies remain.
		StandIn.Step();
		Assert.Equal(1, GameStatus.enemiesOnLevel);
		Assert.False(goal.active);
		var spawned = (CharacterDamage)Object.FindObjectOfType(typeof(CharacterDamage));
		// Damage of 100 must kill the spawned enemy. After 0.1 s it is destroyed, the kill is
		// counted, the gate is hidden and the goal is shown.
		Send(spawned, "ApplyDamage", 100f);
		StandIn.Run(0.1f);

		Assert.True(spawned == null);
		Assert.Equal(1, GameStatus.enemiesKilled);
		Assert.False(gate.active);
		Assert.True(goal.active);
		Assert.Empty(StandIn.Errors);
	}

	/// <summary>
	/// The default x of 1 places the player one unit from triggers at the origin; a trigger placed
	/// elsewhere is then that far away.
	/// </summary>
	static GameObject Player(float x = 1)
	{
		GameObject p = New("Player", typeof(FPSPlayer), typeof(BoxCollider)).At(x, 0, 0);
		p.tag = "Player";
		return p;
	}

	static Trigger On(ActionType action, GameObject target, TriggerType type = TriggerType.onCollide)
	{
		var t = New("Trigger").Add<Trigger>();
		t.triggerType = type; t.actionType = action; t.actionObject = target;
		return t;
	}

	/// <summary>
	/// Needs a Collider on other for Get to find. The step after the send lets work started by the
	/// enter run before the caller asserts.
	/// </summary>
	static void Enter(Component c, GameObject other)
	{
		Send(c, "OnTriggerEnter", other.Get<Collider>());
		StandIn.Step();
	}

	/// <summary>
	/// Releasing first and then holding gives the step a fresh press, even if the button was
	/// already held earlier in the test.
	/// </summary>
	static void PressAndHold(string button)
	{
		StandIn.Release(button); StandIn.Hold(button); StandIn.Step();
	}

	/// <summary>
	/// Counts NoKey messages delivered to the player, so a test can check that a refused lock sends
	/// exactly one.
	/// </summary>
	class NoKeyProbe : MonoBehaviour { public int count; void NoKey() { count++; } }

	[Fact]
	public void GameStatusResetsTotalsInTheStartMenuSumsLevelScoresAndLimitsProjectors()
	{
		StandIn.AddLevel("StartMenu"); StandIn.AddLevel("Level01");
		// Loading level 0, the start menu, must make GameStatus reset the totals on its first
		// step.
		Application.LoadLevel(0);
		GameStatus.totalScore = 5; GameStatus.totalEnemies = 3; GameStatus.projectors = 2;
		var status = New("Game Status").Add<GameStatus>();
		status.maxProjectors = 2;
		StandIn.Step();
		Assert.Equal(0, GameStatus.totalScore);
		// With projectors at 2 and maxProjectors 2, projectors must be reported as not allowed.
		Assert.False(GameStatus.projectorsAllowed);

		status.ResetScore();
		GameStatus.enemiesOnLevel = 3; GameStatus.enemiesKilled = 2; GameStatus.playerDeaths = 1;
		StandIn.Step(10);
		// Three enemies, two killed and one death after ten steps must give 1490000. The level
		// score becomes the total, totalEnemies stays 3, and the projector count is cleared.
		status.GetScore();
		Assert.Equal(1, GameStatus.enemiesLeftAlive);
		Assert.Equal(1490000, GameStatus.levelScore);
		Assert.Equal(3, GameStatus.totalEnemies);
		Assert.Equal(GameStatus.levelScore, GameStatus.totalScore);
		Assert.Equal(0, GameStatus.projectors);

		// Loading a level other than the start menu re-enables projectors and keeps the status
		// object alive until ResetGame destroys it.
		Application.LoadLevel("Level01");
		StandIn.Step();
		Assert.True(GameStatus.projectorsAllowed);
		Assert.True(status != null);
		status.ResetGame();
		StandIn.Step();
		Assert.True(status == null);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void LevelStatusCountsBossesAndWithoutAGoalCompletesTheLevelOnceItemsAreFound()
	{
		StandIn.AddLevel("Score");
		New("Game Status", typeof(GameStatus));
		GameObject boss = Prefab("Boss", typeof(DamageReceiver)), enemy = Prefab("Enemy", typeof(CharacterDamage));
		boss.Get<DamageReceiver>().isBoss = true;
		var mass = New("Mass Spawn").Add<EnemyMassRespawn>();
		mass.enemyPrefab = boss; mass.numberOfEnemies = 2;
		var spawn = New("Spawn").Add<EnemyRespawn>();
		spawn.enemyPrefab = enemy; spawn.numberOfEnemies = 3;
		var level = New("Level").Add<LevelStatus>();
		level.needToKillAllEnemies = true; level.useLevelGoal = false; level.itemsNeeded = 1; level.nextLevel = "Level02";

		StandIn.Step();
		// The two mass-spawned bosses are counted only as bosses, so enemiesOnLevel 3 comes from
		// the ordinary spawner alone.
		Assert.Equal(3, GameStatus.enemiesOnLevel);
		Assert.Equal(2, GameStatus.bossesOnLevel);
		Assert.Equal(0, GameStatus.enemiesKilled);
		// Damaging every DamageReceiver kills the bosses. The loop then finds and kills one
		// remaining CharacterDamage each 0.04 s, three in all.
		foreach (DamageReceiver d in Object.FindObjectsOfType(typeof(DamageReceiver))) d.ApplyDamage(100);
		for (int i = 0; i < 3; i++)
		{
			StandIn.Run(0.04f);
			((CharacterDamage)Object.FindObjectOfType(typeof(CharacterDamage))).ApplyDamage(100);
		}
		StandIn.Run(3);
		Assert.Equal(2, GameStatus.bossesKilled);
		Assert.Equal(3, GameStatus.enemiesKilled);
		// All enemies are dead, but the one needed item is missing, so no fade may have started.
		Assert.Null(Object.FindObjectOfType(typeof(LevelLoadFade)));

		// Once the item count reaches itemsNeeded, a level without a goal must fade to Score and
		// store Level02 as the next level.
		GameStatus.itemsFound = 1;
		StandIn.Run(4.5f);
		Assert.Equal("Score", Application.loadedLevelName);
		Assert.Equal("Level02", GameStatus.nextLevel);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void LevelCompletedPlaysForThePlayerOnceThenLoadsTheScoreLevel()
	{
		StandIn.AddLevel("Score");
		New("Game Status", typeof(GameStatus));
		New("Level", typeof(LevelStatus));
		var goal = New("Goal", typeof(Animation)).Add<LevelCompleted>();
		goal.sound = Clip("fanfare");
		goal.animation.clip = new AnimationClip("open", 1);
		GameObject player = Player(), box = New("Box", typeof(BoxCollider));
		StandIn.Step();

		// The box enter is ignored. Two player enters must still play the fanfare only once and
		// start the animation.
		Enter(goal, box);
		Assert.Empty(StandIn.ClipsPlayed);
		Enter(goal, player);
		Enter(goal, player);
		Assert.Single(StandIn.ClipsPlayed);
		Assert.True(goal.animation.isPlaying);
		// No fade may have begun by 0.9 s; by 3.1 s in total the Score level must be loaded.
		StandIn.Run(0.9f);
		Assert.Null(Object.FindObjectOfType(typeof(LevelLoadFade)));
		StandIn.Run(2.2f);
		Assert.Equal("Score", Application.loadedLevelName);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void GameOverDrawsItsTitleAndAnyKeyResetsTheGameToTheStartMenu()
	{
		StandIn.AddLevel("StartMenu");
		var status = New("Game Status").Add<GameStatus>();
		New("Game Over", typeof(GameOver));
		StandIn.Step();
		Assert.Contains("Game Over", StandIn.Labels);
		// Any newly pressed key, here space, must load the start menu and destroy the status
		// object.
		PressAndHold("space");
		Assert.Equal("StartMenu", Application.loadedLevelName);
		Assert.True(status == null);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void ScoreDrawsTheLevelAndTotalsAndAnyKeyFadesToTheNextLevel()
	{
		StandIn.AddLevel("Score"); StandIn.AddLevel("Level02");
		var status = New("Game Status").Add<GameStatus>();
		GameStatus.nextLevel = "Level02"; GameStatus.currentLevelName = "The Docks";
		GameStatus.enemiesOnLevel = 4; GameStatus.enemiesKilled = 3; GameStatus.levelTime = 75; GameStatus.totalScore = 1200;
		New("Score", typeof(Score));
		StandIn.Step();
		Assert.Contains("The Docks", StandIn.Labels);
		// Levels are displayed as killed from on-level, 3 from 4. levelTime 75 is 1 min 15 s, so
		// it shows as 01:15.
		Assert.Contains("Enemies Killed: 3 from 4", StandIn.Labels);
		Assert.Contains("Level Time: 01:15", StandIn.Labels);
		Assert.Contains("Total Score: 1200", StandIn.Labels);
		PressAndHold("return");
		// Return starts a fade to GameStatus.nextLevel; the status object survives because the
		// target is not the start menu.
		StandIn.Run(2.1f);
		Assert.Equal("Level02", Application.loadedLevelName);
		Assert.True(status != null);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void ScoreFormatsHoursShowsWebProgressAndResetsTheGameBeforeTheStartMenu()
	{
		StandIn.AddLevel("StartMenu");
		StandIn.SetPlatform(RuntimePlatform.WindowsWebPlayer);
		var status = New("Game Status").Add<GameStatus>();
		GameStatus.nextLevel = "StartMenu"; GameStatus.totalGameTime = 3725;
		var score = New("Score").Add<Score>();
		score.progressBarGUI = New("Bar").Add<GUITexture>();
		StandIn.Step();
		// 3725 s is 1 h 2 min 5 s, so hours appear as 01:02:05; 36000 s is exactly 10 h.
		Assert.Contains("Total Game Time: 01:02:05", StandIn.Labels);
		Assert.Equal("10:00:00", score.TimeConverter(36000));
		Assert.False(score.progressBarGUI.enabled);
		// On the web player the hidden progress bar is shown and reports 100%. The status object
		// is destroyed before the fade to the start menu.
		PressAndHold("return");
		Assert.Contains("Loaded 100%", StandIn.Labels);
		Assert.True(score.progressBarGUI.enabled);
		Assert.True(status == null);
		StandIn.Run(2.1f);
		Assert.Equal("StartMenu", Application.loadedLevelName);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void LevelLoadFadeFadesInLoadsTheLevelFadesOutAndGoes()
	{
		StandIn.AddLevel("Menu"); StandIn.AddLevel("Level01");
		GameObject old = New("Old");
		// Over a 1 s fade the overlay alpha must be near 0.5 at the halfway mark.
		LevelLoadFade.FadeAndLoadLevel("Level01", Color.black, 1);
		var fade = (LevelLoadFade)Object.FindObjectOfType(typeof(LevelLoadFade));
		Texture texture = fade.guiTexture.texture;
		StandIn.Run(0.5f);
		Assert.InRange(fade.guiTexture.color.a, 0.4f, 0.6f);
		// By 1.1 s the level has loaded and the old object is gone, but the fade object survives
		// the load. About 1.1 s later it and the texture it created are destroyed.
		StandIn.Run(0.6f);
		Assert.Equal("Level01", Application.loadedLevelName);
		Assert.True(old == null && fade != null);
		StandIn.Run(1.1f);
		Assert.True(fade == null);
		Assert.True(texture == null);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void LevelLoadFadeTakesATextureAndALevelIndexAndKeepsTheTexture()
	{
		StandIn.AddLevel("Menu"); StandIn.AddLevel("Level01");
		var texture = new Texture2D(1, 1);
		// A texture supplied by the caller is used directly and must survive after the fade object
		// is gone.
		LevelLoadFade.FadeAndLoadLevel(1, texture, 0.5f);
		var fade = (LevelLoadFade)Object.FindObjectOfType(typeof(LevelLoadFade));
		Assert.Same(texture, fade.guiTexture.texture);
		StandIn.Run(1.2f);
		Assert.Equal(1, Application.loadedLevel);
		Assert.True(fade == null && texture != null);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void KeyOpensDoorWithoutTheKeyRefusesAndAllThreeKeysUnlockTheExit()
	{
		New("Game Status", typeof(GameStatus));
		GameObject gate = New("Gate");
		New("Level").Add<LevelStatus>().exitGateway = gate;
		GameObject player = Player();
		var fps = player.Get<FPSPlayer>();
		var probe = player.Add<NoKeyProbe>();
		fps.hasFirstKey = fps.hasSecondKey = true;
		AudioClip locked = Clip("locked"), beep = Clip("beep");
		var doors = new GameObject[3];
		// Lock i gets KeyType i. The player holds the first two keys, so only the third lock, i =
		// 2, must refuse.
		for (int i = 0; i < 3; i++)
		{
			var key = New("Lock", typeof(AudioSource)).Add<KeyOpensDoor>();
			key.lockType = (KeyType)i; key.lockedSound = locked; key.doorObject = doors[i] = New("Door", typeof(AudioSource), typeof(Animation));
			key.openSound = beep;
		}
		GameObject door = doors[0];
		door.audio.clip = Clip("creak");
		door.animation.clip = new AnimationClip("slide", 1);
		StandIn.Step();

		// One press reaches all three locks: the third shows the red-card message, plays the
		// locked sound and sends NoKey once. The others play the beep and open their doors.
		PressAndHold("Action");
		Assert.Contains("Red access card required", StandIn.Labels);
		Assert.Equal(1, probe.count);
		Assert.True(Played(locked));
		Assert.True(Played(beep));
		// After 0.6 s the first door plays its own clip and animation; after a further second the
		// two opened doors are inactive, while the gate stays up.
		StandIn.Run(0.6f);
		Assert.True(Played(door.audio.clip) && door.animation.isPlaying);
		StandIn.Run(1);
		Assert.True(!doors[0].active && !doors[1].active && doors[2].active);
		Assert.True(gate.active);

		// With all keys held, the third door opens, the gate is hidden, and no further NoKey is
		// sent.
		fps.hasThirdKey = true;
		PressAndHold("Action");
		Assert.Contains("Red access card used", StandIn.Labels);
		StandIn.Run(1);
		Assert.False(doors[2].active);
		Assert.False(gate.active);
		Assert.Equal(1, probe.count);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void TriggerOnTheActionKeyPlaysItsSoundThenItsActionAfterTheDelay()
	{
		Player();
		GameObject music = New("Music", typeof(AudioSource));
		music.audio.clip = Clip("music", 10);
		var trigger = On(ActionType.PlayAudio, music, TriggerType.ActionKey);
		trigger.gameObject.Add<AudioSource>();
		trigger.triggerSound = Clip("click");
		trigger.actionDelay = 0.5f;
		StandIn.Step();

		// The trigger's own click plays at once, while the music action waits for the 0.5 s
		// actionDelay.
		PressAndHold("Action");
		Assert.True(Played(trigger.triggerSound));
		Assert.False(music.audio.isPlaying);
		StandIn.Run(0.6f);
		Assert.True(music.audio.isPlaying);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void TriggerTypesFireOnCollideFromStartOnDamageAndOnDetonate()
	{
		StandIn.AddLevel("GameOver");
		New("Game Status", typeof(GameStatus));
		GameObject player = Player(), box = New("Box", typeof(BoxCollider));
		GameObject a = New("A"), b = New("B"), c = New("C"), d = New("D"), e = New("E");
		var collide = On(ActionType.ActiveInactiveTrigger, a);
		collide.oneTimeUse = true;
		On(ActionType.SetInactive, b, TriggerType.ActionKey).gameObject.At(5, 0, 0);
		On(ActionType.SetInactive, c, TriggerType.fromStart).fromStartDelay = 1;
		On(ActionType.SetInactive, d, TriggerType.onDamage);
		GameObject barrel = On(ActionType.SetInactive, e, TriggerType.onDetonate).gameObject.At(20, 0, 0);
		barrel.Add<BoxCollider>(); barrel.Add<DamageReceiver>();
		GameObject reactor = On(ActionType.GameOver, null, TriggerType.onDetonate).gameObject.At(40, 0, 0);
		reactor.Add<BoxCollider>(); reactor.Add<DamageReceiver>().hitPoints = 50;
		GameObject damage = New("Damage"), damage2 = New("Damage");
		damage.tag = damage2.tag = "Damage";
		StandIn.Step();

		// The box is ignored. The one-time toggle deactivates a on the first player enter, and the
		// second enter must leave it inactive.
		Enter(collide, box);
		Assert.True(a.active);
		Enter(collide, player);
		Enter(collide, player);
		Assert.False(a.active);
		// The action-key trigger sits 4 units from the player at x = 1, and b must stay active.
		PressAndHold("Action");
		Assert.True(b.active);
		// At 0.5 s neither c, which waits its 1 s start delay, nor d has changed.
		StandIn.Run(0.5f);
		Assert.True(c.active && d.active);
		// Destroying one of the two Damage-tagged objects must fire the onDamage trigger. By 1.1 s
		// c's delay has also passed.
		Object.Destroy(damage);
		StandIn.Run(0.6f);
		Assert.False(c.active || d.active);
		Assert.True(e.active);
		// A blast at the barrel's position destroys it and fires its onDetonate trigger; the
		// reactor with 50 hit points does the same and ends the game.
		New("Blast").At(20, 0, 0).Add<DetonatorDamage>();
		StandIn.Run(0.1f);
		Assert.False(e.active);
		Assert.True(barrel == null);
		New("Blast").At(40, 0, 0).Add<DetonatorDamage>();
		StandIn.Run(0.1f);
		Assert.Contains("MISSION FAILED", StandIn.Labels);
		StandIn.Run(5);
		Assert.Equal("GameOver", Application.loadedLevelName);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void TriggerAudioAndAnimationActionsPlayStopPauseAndToggle()
	{
		GameObject player = Player();
		GameObject music = New("Music", typeof(AudioSource)), door = New("Door", typeof(Animation));
		AudioSource audio = music.audio;
		audio.clip = Clip("music", 10);
		door.animation.clip = new AnimationClip("open", 10);
		Trigger play = On(ActionType.PlayAudio, music), stop = On(ActionType.StopAudio, music),
			playStop = On(ActionType.AudioPlayStopTrigger, music), playPause = On(ActionType.AudioPlayPauseTrigger, music),
			volume = On(ActionType.AudioChangeVolTrigger, music), animPlay = On(ActionType.PlayAnimation, door),
			animStop = On(ActionType.StopAnimation, door), animToggle = On(ActionType.AnimationPlayStopTrigger, door);
		volume.audioNewVolume = 0.3f;
		StandIn.Step();

		Enter(play, player); Assert.True(audio.isPlaying);
		// Stop silences the music. Each play/stop enter then flips the playing state.
		Enter(stop, player); Assert.False(audio.isPlaying);
		Enter(playStop, player); Assert.True(audio.isPlaying);
		Enter(playStop, player); Assert.False(audio.isPlaying);
		// Play/pause resumes rather than restarts, so after a second of play the paused time
		// exceeds 1.
		Enter(playPause, player);
		StandIn.Run(1);
		Enter(playPause, player); Assert.False(audio.isPlaying); Assert.True(audio.time > 1);
		// The volume trigger first starts playback, then sets audioNewVolume 0.3, then restores
		// volume 1.
		Enter(volume, player); Assert.True(audio.isPlaying);
		Enter(volume, player); Assert.Equal(0.3f, audio.volume);
		Enter(volume, player); Assert.Equal(1, audio.volume);
		Enter(animPlay, player); Assert.True(door.animation.isPlaying);
		Enter(animStop, player); Assert.False(door.animation.isPlaying);
		Enter(animToggle, player); Assert.True(door.animation.isPlaying);
		Enter(animToggle, player); Assert.False(door.animation.isPlaying);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void TriggerObjectActionsSetActiveDetonateDestroyShowTextAndEndTheGame()
	{
		StandIn.AddLevel("GameOver");
		New("Game Status", typeof(GameStatus));
		GameObject player = Player(), box = New("Box");
		Trigger toggle = On(ActionType.ActiveInactiveTrigger, box), off = On(ActionType.SetInactive, box),
			on = On(ActionType.SetActive, box), detonate = On(ActionType.BroadcastMsgDetonate, null),
			destroy = On(ActionType.DestroyObject, New("Crate")), info = On(ActionType.InfoText, null),
			over = On(ActionType.GameOver, null);
		GameObject mine = New("Mine", typeof(DamageReceiver)).Under(detonate.gameObject);
		info.infoText = "Find the key";
		StandIn.Step();

		Enter(toggle, player); Assert.False(box.active);
		Enter(toggle, player); Assert.True(box.active);
		Enter(off, player); Assert.False(box.active);
		Enter(on, player); Assert.True(box.active);
		// With a null actionObject, the detonate action must destroy the DamageReceiver placed
		// under the trigger.
		Enter(detonate, player);
		Assert.True(mine == null);
		Enter(destroy, player);
		Assert.True(destroy.actionObject == null);
		Enter(info, player);
		Assert.Contains("Find the key", StandIn.Labels);
		Enter(over, player);
		Assert.Contains("MISSION FAILED", StandIn.Labels);
		StandIn.Run(5.1f);
		Assert.Equal("GameOver", Application.loadedLevelName);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void JustInCaseLoadsTheFirstLevel()
	{
		StandIn.AddLevel("Menu");
		StandIn.AddLevel("Level01", () => New("Just In Case", typeof(JustInCase)));
		Application.LoadLevel(1);
		// One step of JustInCase in level 1 must load level 0.
		StandIn.Step();
		Assert.Equal(0, Application.loadedLevel);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void InstantDeathColliderKillsThePlayer()
	{
		StandIn.AddLevel("GameOver");
		New("Game Status", typeof(GameStatus));
		GameStatus.playerDeaths = 0;
		GameObject player = Player();
		var death = New("Death").Add<InstantDeathCollider>();
		StandIn.Step();
		Enter(death, player);
		// The death volume counts one player death and, 5.1 s later, loads the GameOver level.
		Assert.Equal(1, GameStatus.playerDeaths);
		StandIn.Run(5.1f);
		Assert.Equal("GameOver", Application.loadedLevelName);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void InstantDeathColliderDetonatesCharactersAndMinesShortensTimersAndDestroysTheRest()
	{
		GameStatus.enemiesKilled = 0;
		var death = New("Death").Add<InstantDeathCollider>();
		// Reset must give the volume a BoxCollider and make it a trigger.
		death.Reset();
		Assert.True(death.collider is BoxCollider && death.collider.isTrigger);
		GameObject monster = New("Monster", typeof(CharacterDamage));
		GameObject limb = New("Limb", typeof(BoxCollider)).Under(monster);
		GameObject mine = New("Mine", typeof(DamageReceiver), typeof(BoxCollider));
		GameObject bomb = New("Bomb", typeof(TimedObjectDestructor), typeof(BoxCollider));
		var fuse = New("Fuse").Under(bomb).Add<TimedObjectDestructor>();
		GameObject part = New("Part", typeof(BoxCollider), typeof(Rigidbody));
		GameObject rock = New("Rock", typeof(BoxCollider));
		// The limb enter kills its CharacterDamage parent and counts one kill, and the mine is
		// destroyed. The bomb survives while its child timer is shortened to 3; the rigidbody part
		// and the plain rock are destroyed.
		foreach (GameObject g in new[] { limb, mine, bomb, part, rock }) Enter(death, g);
		Assert.True(monster == null && mine == null);
		Assert.Equal(1, GameStatus.enemiesKilled);
		Assert.Equal(3, fuse.timeOut);
		Assert.True(bomb != null && part == null && rock == null);
		Assert.Empty(StandIn.Errors);
	}
}
