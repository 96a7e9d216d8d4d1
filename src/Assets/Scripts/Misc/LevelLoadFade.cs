/*
 * Fades the screen to a texture or solid color, loads a level, then fades back to clear. Each
 * static entry point creates a "Fade" object holding this component and a GUITexture, then starts
 * DoFade on it. DoFade keeps that object alive across the load and destroys it at the end.
 */
using UnityEngine;
using System.Collections;

#pragma warning disable 219, 414, 168

[System.Serializable]
[AddComponentMenu("Shooter Engine/Misc/Level Load Fade")]
/// <summary>
/// 
/// Level Load Fade
/// 
/// With this script you can load a level with fade 
/// 
/// *** How To Use
///
/// For Example:
///
/// LevelLoadFade.FadeAndLoadLevel( "startScene" , Color.black, 2.0 );
/// 
/// 
/// 
/// </summary>
public class LevelLoadFade : MonoBehaviour {
	public static  void  FadeAndLoadLevel ( object level , Texture2D fadeTexture , float fadeLength  )
	{
		// A null texture falls back to the Color overload with white, which builds its own
		// texture.
		if (fadeTexture ==  null)
		{
			FadeAndLoadLevel(level, Color.white, fadeLength);
			return ;
		}
		GameObject go  = (GameObject)new GameObject("Fade");
		go.AddComponent(typeof(LevelLoadFade));
		go.AddComponent(typeof(GUITexture));
		go.transform.position =  new Vector3(0.5f,0.5f,1000.0f);
		go.guiTexture.texture =  fadeTexture;
		LevelLoadFade component  = (LevelLoadFade)go.GetComponent(typeof(LevelLoadFade));
		component.StartCoroutine(component.DoFade(level, fadeLength, false));
	}

	public static  void  FadeAndLoadLevel ( object level , Color color , float fadeLength  )
	{
		// A generated 1x1 texture of the color; passing true lets DoFade destroy it afterwards,
		// while a caller-supplied texture is left alone.
		Texture2D fadeTexture  =  new Texture2D(1, 1);
		fadeTexture.SetPixel(0, 0, color);
		fadeTexture.Apply();
		GameObject go  = (GameObject)new GameObject("Fade");
		go.AddComponent(typeof(LevelLoadFade));
		go.AddComponent(typeof(GUITexture));
		go.transform.position =  new Vector3(0.5f,0.5f,1000.0f);
		go.guiTexture.texture =  fadeTexture;
		// The generated texture must survive the level load, or the fade-out would lose its image.
		UnityEngine.Object.DontDestroyOnLoad(fadeTexture);
		LevelLoadFade component  = (LevelLoadFade)go.GetComponent(typeof(LevelLoadFade));
		component.StartCoroutine(component.DoFade(level, fadeLength, true));
	}

	public virtual IEnumerator DoFade ( object level , float fadeLength , bool destroyTexture  )
	{
		DontDestroyOnLoad(gameObject);
		// Alpha starts at 0 so the overlay fades in from transparent; the RGB tint is kept.
		Color color  = new Color(guiTexture.color.r, guiTexture.color.g, guiTexture.color.b, 0);
		guiTexture.color = color;
		float mTime  =  0.0f;
		while ( mTime < fadeLength  )
		{
			mTime +=  Time.deltaTime;
			// InverseLerp clamps, so with fadeLength 2 and mTime 1 alpha is 0.5, and overshoot
			// stays at 1; a fadeLength of 0 skips both loops.
			color = new Color(guiTexture.color.r, guiTexture.color.g, guiTexture.color.b, Mathf.InverseLerp(0, fadeLength, mTime));
			guiTexture.color = color;
			yield return 0 ;
		}
		color = new Color(guiTexture.color.r, guiTexture.color.g, guiTexture.color.b, 1);
		guiTexture.color = color;
		yield return 0 ;
		// level must be a boxed int (scene index) or a string (scene name); any other type fails
		// the string cast.
		if (level is int)
		{
			Application.LoadLevel((int)level);
		}
		else
		{
			Application.LoadLevel((string)level);
		}
		mTime =  0.0f;
		while ( mTime < fadeLength  )
		{
			mTime +=  Time.deltaTime;
			// Swapped bounds make alpha fall from 1 to 0 over fadeLength.
			color = new Color(guiTexture.color.r, guiTexture.color.g, guiTexture.color.b, Mathf.InverseLerp(fadeLength, 0, mTime));
			guiTexture.color = color;
			yield return 0 ;
		}
		color = new Color(guiTexture.color.r, guiTexture.color.g, guiTexture.color.b, 0);
		guiTexture.color = color;
		yield return 0 ;
		// Destroy takes effect at frame end, so guiTexture is still reachable on the next line.
		Destroy(gameObject);
		if (destroyTexture)
		{
			Destroy(guiTexture.texture);
		}
	}
	public virtual void Main(){}

}
