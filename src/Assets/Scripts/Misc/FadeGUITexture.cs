using UnityEngine;

/// <summary>
/// Fades the GUITexture it is on (the crosshair) in or out.
/// </summary>
[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Fade GUI Texture")]
public class FadeGUITexture : MonoBehaviour {
	public float fadeTime = 0.2f;
	private float goalAlpha;

	public virtual void Fade (bool fadeIn)
	{
		goalAlpha = fadeIn ? 1.0f : 0.0f;
	}

	public virtual void Update ()
	{
		Color color = guiTexture.color;
		float step = Time.deltaTime / fadeTime;
		if (Mathf.Abs(goalAlpha - color.a) <= step)
			color.a = goalAlpha;
		else
			color.a += color.a < goalAlpha ? step : -step;
		guiTexture.color = color;
	}
}
