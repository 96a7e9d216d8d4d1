/*
 * Plays randomly chosen clips one after another on the attached AudioSource. It waits
 * fromStartDelay seconds first, then after each clip waits that clip's length plus a random gap
 * between nextClipDelayMin and nextClipDelayMax.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Shooter Engine/Audio/Ambience Random Sound")]
public class AmbienceRandomSound : MonoBehaviour
{
    public AudioClip[] clips;

    public float fromStartDelay;

    public float nextClipDelayMin;

    public float nextClipDelayMax;

    public AmbienceRandomSound()
    {
        clips = new AudioClip[1];
    }

    public virtual IEnumerator Start()
    {
        audio.loop = false;
        yield return new WaitForSeconds(fromStartDelay);

        while (true)
        {
            audio.clip = clips[UnityEngine.Random.Range(0, Extensions.get_length(clips))];
            audio.Play();
            // An empty array slot leaves the clip null, and yielding one frame then avoids reading
            // a null clip's length.
            if (audio.clip)
                yield return new WaitForSeconds(audio.clip.length + UnityEngine.Random.Range(nextClipDelayMin, nextClipDelayMax));
            else
                yield return null;
        }
    }

    public virtual void Main()
    {
    }
}
