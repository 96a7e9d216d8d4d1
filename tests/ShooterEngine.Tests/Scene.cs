using System;
using UnityEngine;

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

	protected static void Send(Component c, string message, object arg = null) { c.SendMessage(message, arg, SendMessageOptions.RequireReceiver); }
	protected static void Press(string key) { StandIn.Hold(key); StandIn.Step(); StandIn.Release(key); }
	protected static AudioClip Clip(string name, float length = 1) { return new AudioClip(name, length); }
	protected static bool Played(AudioClip clip) { return StandIn.ClipsPlayed.Contains(clip); }
}

public static class SceneExtensions
{
	public static T Add<T>(this GameObject go) where T : Component { return (T)go.AddComponent(typeof(T)); }
	public static T Get<T>(this GameObject go) where T : Component { return (T)go.GetComponent(typeof(T)); }
	public static GameObject At(this GameObject go, float x, float y, float z) { go.transform.position = new Vector3(x, y, z); return go; }
	public static GameObject Under(this GameObject go, GameObject parent) { go.transform.parent = parent.transform; return go; }
}
