/*
 * Drives the game's audio components through scripted scene time and checks which clips they play,
 * when, and at what pitch and volume. Each test builds objects with New and Add, advances time
 * with StandIn.Run or StandIn.Step, and then reads StandIn.ClipsPlayed, the AudioSource state and
 * StandIn.Errors. Music, Detectable and Noisy build the shared setups. Noisy fills the hit,
 * weak-hit and move clip arrays by reflection, so one helper serves both the collision and the
 * trigger sound components.
 */
using UnityEngine;
using Xunit;

public class AudioTests : SceneTest
{

	[Fact]
	public void AmbienceRandomSoundPlaysRandomClipsOneAfterAnother()
	{
		var ambience = New("Ambience").Add<AmbienceRandomSound>();
		ambience.clips = new[] { Clip("Wind"), Clip("Bird") };
		ambience.fromStartDelay = 1;
		ambience.nextClipDelayMin = 0.5f;
		ambience.nextClipDelayMax = 1;
		ambience.audio.loop = true;
		// The 0.9 s run stays under the 1 s start delay, so no clip may have played yet. The
		// following 1.5 s run passes the delay and must allow exactly one clip.
		StandIn.Run(0.9f);
		Assert.Empty(StandIn.ClipsPlayed);
		StandIn.Run(1.5f);
		Assert.Single(StandIn.ClipsPlayed);
		StandIn.Run(20);
		// With gaps drawn between 0.5 and 1 s, the whole test must collect 11 to 15 plays and use
		// both clips. The loop flag set above is expected to have been cleared by the component.
		Assert.InRange(StandIn.ClipsPlayed.Count, 11, 15);
		Assert.Contains(ambience.clips[0], StandIn.ClipsPlayed);
		Assert.Contains(ambience.clips[1], StandIn.ClipsPlayed);
		Assert.False(ambience.audio.loop);
	}

	/// <summary>
	/// Builds a BackgroundMusic with separate fight and back sources, each given a one-clip array,
	/// for both background music tests.
	/// </summary>
	static BackgroundMusic Music()
	{
		var music = New("Music").Add<BackgroundMusic>();
		music.fightMusicSource = New("Fight").Add<AudioSource>();
		music.backMusicSource = New("Back").Add<AudioSource>();
		music.fightMusic = new[] { Clip("Battle", 30) };
		music.backMusic = new[] { Clip("Calm", 30) };
		return music;
	}

	[Fact]
	public void BackgroundMusicCrossFadesToFightMusicWhileThePlayerIsDetected()
	{
		BackgroundMusic music = Music();
		AudioSource fight = music.fightMusicSource, back = music.backMusicSource;
		var player = New("Player");
		player.tag = "Player";
		var speech = player.Add<PlayerSpeech>();
		// The component is disabled so that only the test sets wasDetected.
		speech.enabled = false;
		StandIn.Run(1);
		Assert.True(back.isPlaying && !fight.isPlaying);
		speech.wasDetected = true;
		// Eight seconds is taken as enough for the cross-fade to finish, leaving fight above 0.95
		// and back below 0.05; the reverse fade is checked the same way.
		StandIn.Run(8);
		Assert.True(fight.isPlaying);
		Assert.True(fight.volume > 0.95f && back.volume < 0.05f);
		speech.wasDetected = false;
		StandIn.Run(8);
		Assert.True(back.volume > 0.95f && fight.volume < 0.05f);
		// Lowering Time.timeScale below 1 must stop both sources within a single step.
		Time.timeScale = 0.5f;
		StandIn.Step();
		Assert.False(fight.isPlaying || back.isPlaying);
		Assert.Empty(StandIn.Errors);
	}

	/// <summary>
	/// Adds the component while the object is inactive, disables it, then reactivates the object.
	/// The component thus exists under the given tag with its behaviour off, and the test alone
	/// sets wasDetected.
	/// </summary>
	static T Detectable<T>(string tag) where T : MonoBehaviour
	{
		var go = New(tag);
		go.tag = tag;
		go.active = false;
		T ai = go.Add<T>();
		ai.enabled = false;
		go.active = true;
		return ai;
	}

	[Fact]
	public void BackgroundMusicFightsForADetectedFriendOrAnimal()
	{
		BackgroundMusic music = Music();
		var friend = Detectable<FriendlyAI>("Friend");
		// The animal is tagged Player; the music must still switch to fight when its wasDetected
		// is set.
		var dog = Detectable<AnimalAI>("Player");
		StandIn.Run(1);
		friend.wasDetected = true;
		StandIn.Run(2);
		Assert.True(music.fightMusicSource.isPlaying);
		friend.wasDetected = false;
		StandIn.Run(8);
		Assert.True(music.fightMusicSource.volume < 0.05f);
		dog.wasDetected = true;
		StandIn.Run(8);
		Assert.True(music.fightMusicSource.volume > 0.95f);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void DistanceRandomSoundPicksTheNearOrFarClipByCameraDistance()
	{
		var cam = New("Camera", typeof(Camera));
		cam.tag = "MainCamera";
		var sound = New("Gunfire").At(0, 0, 10).Add<DistanceRandomSound>();
		sound.nearSounds = new[] { Clip("Near") };
		sound.farSounds = new[] { Clip("Far") };
		sound.playAudio = true;
		StandIn.Step();
		Assert.Equal(new[] { sound.nearSounds[0] }, StandIn.ClipsPlayed);
		Assert.InRange(sound.audio.pitch, 0.9f, 1.1f);
		cam.At(0, 0, 100);
		StandIn.Step();
		Assert.Same(sound.farSounds[0], sound.audio.clip);
	}

	/// <summary>
	/// GetField returns null for a name T does not declare as a public instance field, so SetValue
	/// would then throw. Each field receives a one-element array holding the matching clip.
	/// </summary>
	static T Noisy<T>(string name, out AudioClip hit, out AudioClip weak, out AudioClip slide) where T : MonoBehaviour
	{
		T noisy = New(name).Add<T>();
		hit = Clip("Hit"); weak = Clip("Tick"); slide = Clip("Slide");
		foreach (var (field, clip) in new[] { ("hitSound", hit), ("weakHitSound", weak), ("moveSound", slide) })
			typeof(T).GetField(field).SetValue(noisy, new[] { clip });
		return noisy;
	}

	[Fact]
	public void OnCollisionSoundPlaysHitsOnHardCollisionsAndTheMoveSoundWhileSliding()
	{
		AudioClip hit, weak, slide;
		var crate = Noisy<OnCollisionSound>("Crate", out hit, out weak, out slide);
		GameObject floor = New("Floor"), pebble = New("Pebble");
		pebble.tag = "SmallThing";
		StandIn.Step();
		Send(crate, "OnCollisionEnter", new Collision(floor, new Vector3(0, -2, 0)));
		Send(crate, "OnCollisionEnter", new Collision(floor, new Vector3(0, -3, 0)));
		Send(crate, "OnCollisionEnter", new Collision(pebble, new Vector3(0, -3, 0)));
		// Three impacts must yield exactly two clips, hit then weak, so one of them stays silent.
		Assert.Equal(new[] { hit, weak }, StandIn.ClipsPlayed);
		Send(crate, "OnCollisionStay", new Collision(floor, new Vector3(1, 0, 0)));
		Assert.True(crate.audio.isPlaying && crate.audio.clip == slide);
		// Exit pauses rather than rewinds the slide sound: time stays above zero, and only after
		// about ten more seconds must it be back at 0.
		StandIn.Run(0.5f);
		Send(crate, "OnCollisionExit", new Collision(floor, Vector3.zero));
		Assert.False(crate.audio.isPlaying);
		Assert.True(crate.audio.time > 0);
		StandIn.Run(10.1f);
		Assert.Equal(0f, crate.audio.time);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void OnTriggerSoundPlaysHitsAndTheMoveSoundForItsMovingRigidbody()
	{
		AudioClip hit, weak, slide;
		var ball = Noisy<OnTriggerSound>("Ball", out hit, out weak, out slide);
		Collider floor = New("Floor").Add<BoxCollider>(), pebble = New("Pebble").Add<BoxCollider>();
		pebble.tag = "SmallThing";
		StandIn.Step();
		Send(ball, "OnTriggerEnter", floor);
		// The first enter comes while the rigidbody is still; this one comes after it is given a
		// speed of 3 along x. The pair must still produce only hit then weak.
		ball.rigidbody.velocity = new Vector3(3, 0, 0);
		Send(ball, "OnTriggerEnter", floor);
		Send(ball, "OnTriggerEnter", pebble);
		Assert.Equal(new[] { hit, weak }, StandIn.ClipsPlayed);
		Send(ball, "OnTriggerStay", floor);
		Assert.False(ball.audio.isPlaying);
		// A trigger stay alone leaves the move sound silent; only after an OnCollisionStay does
		// the next trigger stay start it.
		Send(ball, "OnCollisionStay", new Collision(floor.gameObject, Vector3.zero));
		Send(ball, "OnTriggerStay", floor);
		Assert.True(ball.audio.isPlaying && ball.audio.clip == slide);
		ball.rigidbody.velocity = Vector3.zero;
		StandIn.Step();
		Send(ball, "OnTriggerStay", floor);
		Assert.False(ball.audio.isPlaying);
		Assert.True(ball.audio.time > 0);
		StandIn.Run(10.1f);
		Assert.Equal(0f, ball.audio.time);
		Assert.Empty(StandIn.Errors);
	}

	[Fact]
	public void RandomSoundPicksAClipAndPitchAtStartAndPlaysWhenAsked()
	{
		var quiet = New("Quiet").Add<RandomSound>();
		var loud = New("Loud").Add<RandomSound>();
		quiet.sounds = loud.sounds = new[] { Clip("One"), Clip("Two") };
		loud.playAudio = true;
		StandIn.Step();
		Assert.Contains(quiet.audio.clip, quiet.sounds);
		Assert.InRange(quiet.audio.pitch, 0.9f, 1.1f);
		// Pitch is drawn between 0.9 and 1.1 and must have moved off the default 1. Only loud,
		// with playAudio set, may have played, and only its chosen clip, once.
		Assert.NotEqual(1f, quiet.audio.pitch);
		Assert.Equal(new[] { loud.audio.clip }, StandIn.ClipsPlayed);
	}

	[Fact]
	public void TriggeredSoundPlaysOnceWhenThePlayerEnters()
	{
		var once = New("Alarm").Add<TriggeredSound>();
		var again = New("Siren").Add<TriggeredSound>();
		once.sound = Clip("Alarm");
		again.sound = Clip("Siren");
		once.oneTimeUse = true;
		// The player object carries FPSPlayer and a CapsuleCollider but no tag; the crate has
		// neither component, and its enter must play nothing.
		var player = New("Player", typeof(CapsuleCollider), typeof(FPSPlayer)).Get<CapsuleCollider>();
		StandIn.Step();
		Send(once, "OnTriggerEnter", New("Crate").Add<BoxCollider>());
		Assert.Empty(StandIn.ClipsPlayed);
		Send(once, "OnTriggerEnter", player);
		Send(again, "OnTriggerEnter", player);
		Send(again, "OnTriggerEnter", player);
		Assert.Equal(new[] { once.sound, again.sound }, StandIn.ClipsPlayed);
		// Both player enters on again within the first second gave one clip. After 1.1 s again
		// plays once more while the one-time alarm stays silent.
		StandIn.Run(1.1f);
		Send(once, "OnTriggerEnter", player);
		Send(again, "OnTriggerEnter", player);
		Assert.Equal(new[] { once.sound, again.sound, again.sound }, StandIn.ClipsPlayed);
		Assert.Empty(StandIn.Errors);
	}
}
