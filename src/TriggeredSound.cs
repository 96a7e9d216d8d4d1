/*
 * Plays one clip when a collider carrying FPSPlayer enters the trigger, unless the source is
 * already playing. With oneTimeUse, the first such entry disables it for good.
 */
using System;
using UnityEngine;

[Serializable]
[AddComponentMenu("Shooter Engine/Audio/Triggered Sound")]
[RequireComponent(typeof(AudioSource))]
public class TriggeredSound : MonoBehaviour
{
    public AudioClip sound;

    public bool oneTimeUse;

    private bool busy;

    public TriggeredSound()
    {
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        // The lookup is on the entering collider's own object, not on its root.
        FPSPlayer component = (FPSPlayer)col.GetComponent(typeof(FPSPlayer));
        if (busy || component == null)
            return;

        if (sound != null && !this.audio.isPlaying)
        {
            this.audio.clip = sound;
            this.audio.Play();
        }

        if (oneTimeUse)
            busy = true;
        
        return;
    }

    public virtual void Main()
    {
    }
}
