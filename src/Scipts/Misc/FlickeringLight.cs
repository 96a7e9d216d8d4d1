/*
 * Each frame multiplies the light's starting color by EvalWave. EvalWave returns 1 except, with
 * flickeringProbability per frame, a random level, and it may also play a random clip.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Misc/Flickering Light")]
public class FlickeringLight : MonoBehaviour	{
public float	@base; //-1..1 dc offset
public float amplitude = 1.0f; // peak amplitude
public float 	phase; // start angle (divided by 360)
public float	frequency = 0.5f; // oscillations per second
public float	flickeringProbability=0.05f;
public float	soundProbability=0.5f;
public AudioClip[] sounds;

Color originalColor;
float originalVolume;


public virtual void Start() {
	// Captured once, so the multiplier never compounds across frames.
	originalColor=GetComponent<Light>().color;	
	if (GetComponent<AudioSource>()) originalVolume=GetComponent<AudioSource>().volume;	
}

public virtual void Update() {
	GetComponent<Light>().color=originalColor*EvalWave();
}

public virtual float EvalWave() {
	float result;
	// On a flicker frame, amplitude 1 and base 0 give a multiplier anywhere in -1..1.
	if (UnityEngine.Random.value<=flickeringProbability){
		if (GetComponent<AudioSource>() && sounds.Length>0 && UnityEngine.Random.value<=soundProbability){
			GetComponent<AudioSource>().volume=originalVolume;
			if (!GetComponent<AudioSource>().isPlaying)
				GetComponent<AudioSource>().PlayOneShot(sounds[UnityEngine.Random.Range(0, sounds.Length)], originalVolume);
		}
		else if (GetComponent<AudioSource>())
			GetComponent<AudioSource>().volume=0;

		float x=(Time.time+phase)*frequency;
		x-=Mathf.Floor(x); // normalized value (0..1)
		float y;
		y=1f-UnityEngine.Random.value*2;
		result=y*amplitude+@base;
	}
	else
		result=1f;		

    return result;
}
}
