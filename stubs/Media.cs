// Stand-in for UnityEngine's audio, animation, rendering and GUI types (Unity is the host and is not rebuilt here):
// values are held and logged, nothing is drawn or heard.
using System.Collections.Generic;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
		public float length { get; }
	}

	public class AudioSource : Behaviour
	{
		bool playing;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public float minDistance { get; set; } = 1f;
		public bool isPlaying => playing;

		// From the start when already playing; otherwise from `time` (0 after Stop or the end, kept by Pause or a set).
		public void Play()
		{
			if (clip == null) return;
			if (playing) time = 0f;
			playing = true;
			StandIn.LogClip(clip);
		}

		public void Pause() { playing = false; }
		public void Stop() { playing = false; time = 0f; }
		public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
		/// <summary>
		/// volumeScale is ignored here and the clip is only logged; Unity plays it once at the
		/// source's volume times volumeScale.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale) { if (clip != null) StandIn.LogClip(clip); }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
			if (clip == null) return;
			var go = new GameObject("One shot audio");
			go.transform.position = position;
			var source = (AudioSource)go.AddComponent(typeof(AudioSource));
			source.clip = clip;
			source.Play();
			Object.Destroy(go, clip.length);
		}

		internal override void StandInUpdate(float dt)
		{
			if (!playing || clip == null) return;
			time += dt * pitch;
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else Stop();
		}
	}

	public class AnimationClip : Object
	{
		public AnimationClip(string name, float length) { this.name = name; this.length = length; }
		public float length { get; }
	}

	public class AnimationState
	{
		internal List<Transform> mixingTransforms = new List<Transform>();
		internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float length => clip != null ? clip.length : 0f;
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public int layer { get; set; }
		public bool enabled { get; set; }
		public void AddMixingTransform(Transform mix) { mixingTransforms.Add(mix); }

		internal AnimationState Copy()
		{
			var copy = (AnimationState)MemberwiseClone();
			copy.mixingTransforms = new List<Transform>(mixingTransforms);
			return copy;
		}
	}

	public class Animation : Behaviour
	{
		Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		AnimationClip defaultClip;

		public AnimationClip clip
		{
			get => defaultClip;
			set { defaultClip = value; if (value != null && !states.ContainsKey(value.name)) AddClip(value, value.name); }
		}
		public bool playAutomatically { get; set; } = true;

		public AnimationState this[string name] => name != null && states.TryGetValue(name, out var s) ? s : null;

		public bool isPlaying
		{
			get { foreach (var s in states.Values) if (s.enabled) return true; return false; }
		}

		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState(newName, clip); }

		public bool Play() { return clip != null && Play(clip.name); }

		// Stops the other states of its layer; an already playing state is not rewound (as Unity).
		public bool Play(string animation)
		{
			var state = this[animation];
			if (state == null) return false;
			foreach (var s in states.Values)
				if (s != state && s.layer == state.layer) { s.enabled = false; s.time = 0f; }
			state.enabled = true;
			return true;
		}

		public void CrossFade(string animation) { Play(animation); }
		/// <summary>
		/// fadeLength is ignored and the state plays at once at full weight; Unity blends it in
		/// over fadeLength seconds.
		/// </summary>
		public void CrossFade(string animation, float fadeLength) { Play(animation); }

		/// <summary>
		/// Plays the state at once and returns it, ignoring fadeLength and queue; Unity queues per
		/// QueueMode and returns a new queued state.
		/// </summary>
		public AnimationState CrossFadeQueued(string animation, float fadeLength, QueueMode queue)
		{
			Play(animation);
			return this[animation];
		}

		public void Stop() { foreach (var s in states.Values) { s.enabled = false; s.time = 0f; } }

		public void Stop(string name)
		{
			var state = this[name];
			if (state != null) { state.enabled = false; state.time = 0f; }
		}

		public bool IsPlaying(string name) { var state = this[name]; return state != null && state.enabled; }

		internal override void StandInUpdate(float dt)
		{
			foreach (var s in states.Values)
			{
				if (!s.enabled) continue;
				s.time += dt * s.speed;
				float length = s.length;
				if (s.wrapMode == WrapMode.Loop)
				{
					if (length > 0f) { s.time %= length; if (s.time < 0f) s.time += length; }
				}
				else if (s.wrapMode == WrapMode.ClampForever)
				{
					if (s.time > length) s.time = length;
					if (s.time < 0f) s.time = 0f;
				}
				else if (s.time >= length || s.time < 0f)
				{
					s.enabled = false;
					s.time = 0f;
				}
			}
		}

		internal override void StandInCopied()
		{
			var copies = new Dictionary<string, AnimationState>();
			foreach (var pair in states) copies[pair.Key] = pair.Value.Copy();
			states = copies;
		}
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; }
	}

	public class LineRenderer : Renderer
	{
		Vector3[] positions = new Vector3[0];
		public void SetVertexCount(int count) { System.Array.Resize(ref positions, count); }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
		public Vector3 GetPosition(int index) { return positions[index]; }

		internal override void StandInCopied() { positions = (Vector3[])positions.Clone(); }
	}

	public class Material : Object { }

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		/// <summary>
		/// Width and height are dropped and SetPixel and Apply do nothing, so no pixels are stored;
		/// Unity keeps and uploads them.
		/// </summary>
		public Texture2D(int width, int height) { }
		public void SetPixel(int x, int y, Color color) { }
		public void Apply() { }
	}

	public class Projector : Behaviour
	{
		public float orthographicSize { get; set; } = 10f;
		public Material material { get; set; }
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1f;
		public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	}

	public class ParticleEmitter : Component
	{
		public bool emit { get; set; } = true;
	}

	public class GUIText : Behaviour
	{
		public string text { get; set; }
	}

	public class GUITexture : Behaviour
	{
		public Texture texture { get; set; }
		public Color color { get; set; } = new Color(0.5f, 0.5f, 0.5f, 0.5f);
		public Rect pixelInset { get; set; }
	}

	public class GUISkin : Object { }

	public class GUIStyle
	{
		/// <summary>
		/// Any string gives a fresh default style here; Unity looks the named style up in the
		/// current skin.
		/// </summary>
		public static implicit operator GUIStyle(string str) { return new GUIStyle(); }
	}

	public class GUI
	{
		/// <summary>
		/// The values are discarded; in Unity they affect every GUI call drawn after.
		/// </summary>
		public static GUISkin skin { set { } }
		public static Color color { set { } }
		public static Matrix4x4 matrix { set { } }

		public static void Label(Rect position, string text, GUIStyle style) { StandIn.LogLabel(text); }
	}

	public class GUILayout
	{
		public static void Label(string text, GUIStyle style) { StandIn.LogLabel(text); }
		public static void BeginArea(Rect screenRect) { }
		public static void EndArea() { }
		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void Space(float pixels) { }
	}

	public class RenderSettings
	{
		public static bool fog { get; set; }
		public static float fogDensity { get; set; }

		internal static void StandInReset() { fog = false; fogDensity = 0f; }
	}
}
