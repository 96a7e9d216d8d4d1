/*
 * Picks a random pitch and a random index once in Start. It then keeps the attached AudioSource on
 * the near or far clip at that index, depending on whether the main camera is within
 * distanceThreshold.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Shooter Engine/Audio/Distance Random Sound")]
public class DistanceRandomSound : MonoBehaviour
{
    public AudioClip[] nearSounds;

    public AudioClip[] farSounds;

    public float pitchMin;

    public float pitchMax;

    public float distanceThreshold;

    public bool playAudio;

    private int randomNum;

    public DistanceRandomSound()
    {
        nearSounds = new AudioClip[1];
        farSounds = new AudioClip[1];
        pitchMin = 0.9f;
        pitchMax = 1.1f;
        distanceThreshold = 50f;
    }

    public virtual void Start()
    {
        audio.pitch = UnityEngine.Random.Range(pitchMin, pitchMax);
        // One index serves both arrays, so it is limited to the shorter one; for lengths 3 and 2
        // it is 0 or 1.
        randomNum = UnityEngine.Random.Range(0, Mathf.Min(Extensions.get_length(nearSounds), Extensions.get_length(farSounds)));
        if (Camera.main != null)
        {
            if (Vector3.Distance(Camera.main.transform.position, transform.position) < distanceThreshold)
                audio.clip = nearSounds[randomNum];
            else
                audio.clip = farSounds[randomNum];
        }

        if (playAudio)
            audio.Play();

        return;
    }

    public virtual void Update()
    {
        // The playing state is taken before the clip is reassigned, so playback that stopped
        // during the swap is restarted below.
        bool playing = audio.isPlaying;
        if (Camera.main != null)
        {
            if (Vector3.Distance(Camera.main.transform.position, transform.position) < distanceThreshold)
                audio.clip = nearSounds[randomNum];
            else
                audio.clip = farSounds[randomNum];
        }
        if (playing && !audio.isPlaying)
            audio.Play();

        return;
    }

    public virtual void Main()
    {
    }
}
