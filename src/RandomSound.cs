/*
 * In Start, gives the attached AudioSource a random pitch between pitchMin and pitchMax and a
 * random clip from sounds, and plays it only if playAudio is set.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Shooter Engine/Audio/Random Sound")]
public class RandomSound : MonoBehaviour
{
    public AudioClip[] sounds;

    public float pitchMin;

    public float pitchMax;

    public bool playAudio;

    public RandomSound()
    {
        sounds = new AudioClip[1];
        pitchMin = 0.9f;
        pitchMax = 1.1f;
    }

    public virtual void Start()
    {
        audio.pitch = UnityEngine.Random.Range(pitchMin, pitchMax);
        // Integer Random.Range excludes its upper bound, so every index is valid.
        audio.clip = sounds[UnityEngine.Random.Range(0, Extensions.get_length(sounds))];
        if (playAudio)
            audio.Play();

        return;
    }

    public virtual void Main()
    {
    }
}
