/*
 * Plays impact and scraping sounds from trigger events, judging speed by this object's own
 * rigidbody rather than a relative velocity. Entering a trigger faster than 2 plays a one-shot, at
 * 30% volume for SmallThing objects. Staying inside faster than 0.15 starts a looping move clip,
 * but only while a physical collision is also in progress. Slow movement or leaving the trigger
 * pauses the clip, and StopSound stops it after 10 seconds if it is still paused.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Shooter Engine/Audio/On Trigger Collision Sound")]
public class OnTriggerSound : MonoBehaviour
{
    public AudioClip[] weakHitSound;

    public AudioClip[] hitSound;

    public AudioClip[] moveSound;

    private bool stop;

    /// <summary>
    /// Set by OnCollisionStay and cleared by OnCollisionExit, this gates the move sound so it plays
    /// only while touching a solid collider.
    /// </summary>
    private bool collision;

    private float vol;

    public OnTriggerSound()
    {
    }

    public virtual void Start()
    {
        if (this.audio != null)
        {
            this.vol = this.audio.volume;
            this.audio.loop = true;
            this.audio.playOnAwake = false;
        }
    }

    public virtual void OnTriggerEnter(Collider col)
    {
        if (RuntimeServices.op_Equality(weakHitSound, null) || RuntimeServices.op_Equality(hitSound, null) || this.audio == null)
            return;

        // Only this body's speed counts, so a fast object entering while this one is still makes
        // no sound.
        if (!(this.rigidbody.velocity.magnitude <= 2) && col.gameObject.tag == "SmallThing")
        {
            this.audio.PlayOneShot(weakHitSound[UnityEngine.Random.Range(0, Extensions.get_length(weakHitSound))], vol * 0.3f);
            return;
        }
        else if (!(this.rigidbody.velocity.magnitude <= 2) && col.gameObject.tag != "SmallThing")
        {
            this.audio.PlayOneShot(hitSound[UnityEngine.Random.Range(0, Extensions.get_length(hitSound))], Mathf.Min(vol, 1.0f));
            return;
        }
    }

    public virtual void OnTriggerStay()
    {
        if (RuntimeServices.op_Equality(moveSound, null) || this.audio == null)
            return;

        if (!(this.rigidbody.velocity.magnitude <= 0.15f) && collision && !this.audio.isPlaying)
        {
            this.audio.clip = moveSound[UnityEngine.Random.Range(0, Extensions.get_length(moveSound))];
            this.audio.volume = vol * 0.3f;
            this.audio.Play();
            return;
        }
        else if (!(this.rigidbody.velocity.magnitude > 0.15f) && this.audio.isPlaying)
        {
            this.audio.Pause();
            if (!stop)
                StartCoroutine(StopSound());

            return;
        }
    }

    public virtual void OnTriggerExit()
    {
        if (RuntimeServices.op_Equality(moveSound, null) || this.audio == null)
            return;

        this.audio.Pause();
        if (!stop)
            StartCoroutine(StopSound());

        return;
    }

    public virtual void OnCollisionStay()
    {
        this.collision = true;
    }

    public virtual void OnCollisionExit()
    {
        this.collision = false;
    }

    public virtual IEnumerator StopSound()
    {
        stop = true;
        // The flag is cleared after the wait, so a later pause can schedule another stop.
        yield return new WaitForSeconds(10);
        if (!this.audio.isPlaying)
            this.audio.Stop();

        stop = false;
    }

    public virtual void Main()
    {
    }
}
