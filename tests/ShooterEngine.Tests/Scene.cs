/*
 * Provides the base class and helpers for the scene tests. The constructor resets StandIn before
 * each test. The static helpers build objects, prefabs, ground and boxes, count clones and played
 * clips, send messages and press keys. The extension methods return the GameObject so setup calls
 * chain.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Each test starts on an empty stand-in scene, as a fresh level would.</summary>
public abstract class SceneTest
{
	protected SceneTest() { StandIn.Reset(); }

	protected static GameObject New(string name, params Type[] components)
	{
		var go = new GameObject(name);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	protected static GameObject Prefab(string name, params Type[] components)
	{
		GameObject go = StandIn.MakePrefab(new GameObject(name));
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	protected static GameObject Ground(string tag = "Untagged", int layer = 0)
	{
		// The ground is a 200 by 1 by 200 box centred at -0.5, so its top face is at height 0.
		GameObject ground = New("Ground").At(0, -0.5f, 0);
		ground.Add<BoxCollider>().size = new Vector3(200, 1, 200);
		ground.tag = tag;
		ground.layer = layer;
		return ground;
	}

	// A box collider named and tagged as given.
	protected static GameObject Box(string tag, float x, float y, float z, float size = 1)
	{
		GameObject go = New(tag).At(x, y, z);
		go.Add<BoxCollider>().size = new Vector3(size, size, size);
		go.tag = tag;
		return go;
	}

	/// <summary>
	/// Instantiated copies carry the (Clone) suffix, so the prefab's own object is not counted.
	/// </summary>
	protected static GameObject[] Clones(string name) { return Object.FindObjectsOfType(typeof(GameObject)).Cast<GameObject>().Where(g => g.name == name + "(Clone)").ToArray(); }
	protected static void Near(Vector3 expected, Vector3 actual) { Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual); }
	protected static int Times(AudioClip clip) { return StandIn.ClipsPlayed.Count(c => c == clip); }
	/// <summary>
	/// RequireReceiver makes Unity report an error when nothing handles the message, instead of
	/// passing silently.
	/// </summary>
	protected static void Send(Component c, string message, object arg = null) { c.SendMessage(message, arg, SendMessageOptions.RequireReceiver); }
	/// <summary>
	/// The key is down for exactly one frame.
	/// </summary>
	protected static void Press(string key) { StandIn.Hold(key); StandIn.Step(); StandIn.Release(key); }
	protected static AudioClip Clip(string name, float length = 1) { return new AudioClip(name, length); }
	protected static bool Played(AudioClip clip) { return StandIn.ClipsPlayed.Contains(clip); }
}

public static class SceneExtensions
{
	public static T Add<T>(this GameObject go) where T : Component { return (T)go.AddComponent(typeof(T)); }
	public static T Get<T>(this GameObject go) where T : Component { return (T)go.GetComponent(typeof(T)); }
	/// <summary>
	/// Sets the world position, so calling it after Under still places the object in world
	/// coordinates.
	/// </summary>
	public static GameObject At(this GameObject go, float x, float y, float z) { go.transform.position = new Vector3(x, y, z); return go; }
	public static GameObject Under(this GameObject go, GameObject parent) { go.transform.parent = parent.transform; return go; }
}
