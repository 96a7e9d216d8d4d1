/*
 * Fades a Light's intensity linearly to zero after a delay, and removes itself if there is no
 * Light.
 */
using System;
using UnityEngine;

[Serializable]
public class FadeLight : MonoBehaviour	{
public float delay;
public float fadeTime;

float fadeSpeed;
float intensity;
Color color;

public virtual void Start() {
	if (!GetComponent<Light>()){
		Destroy(this);
		return;
	}

	intensity=GetComponent<Light>().intensity;
	fadeTime=Mathf.Abs(fadeTime);
	// With intensity 2 and fadeTime 0.5 the speed is 4 per second; a zero fadeTime fades over one
	// second.
	if (fadeTime>0f)
		fadeSpeed=intensity/fadeTime;
	else
		fadeSpeed=intensity;
}
public virtual void Update() {
	if (delay>0f)
		delay-=Time.deltaTime;
	else if (intensity>0f){
		intensity-=fadeSpeed*Time.deltaTime;
		GetComponent<Light>().intensity=intensity;
	}
}
}
