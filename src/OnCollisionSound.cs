/*
 * Plays impact and scraping sounds for a rigidbody from collision events. A hit faster than 2
 * plays a one-shot, quieter for objects tagged SmallThing. Contact moving faster than 0.15 starts
 * a looping move clip, and slower contact or separation pauses it. StopSound then fully stops a
 * still-paused clip after 10 seconds, and the stop flag keeps only one such wait running.
 */
using System;
using System.Collections;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
[RequireComponent(typeof(Rigidbody))]
[RequireComponent(typeof(AudioSource))]
[AddComponentMenu("Shooter Engine/Audio/On Collision Triggered Sound")]
public class OnCollisionSound : MonoBehaviour
{
    public AudioClip[] weakHitSound;

    public AudioClip[] hitSound;

    public AudioClip[] moveSound;

    private bool stop;

    /// <summary>
    /// The inspector volume is read once in Start, so it stays the base even after the move sound
    /// lowers the source's volume.
    /// </summary>
    private float vol;

    public OnCollisionSound()
    {
    }

    public virtual void Start()
    {
        if (this.audio != null)
        {
            vol = this.audio.volume;
            this.audio.loop = true;
            this.audio.playOnAwake = false;
        }
    }

    public virtual void OnCollisionEnter(Collision collision)
    {
        if (RuntimeServices.op_Equality(weakHitSound, null) || RuntimeServices.op_Equality(hitSound, null) || this.audio == null)
            return;

        // relativeVelocity is the closing speed of both bodies, so a resting object struck by a
        // fast one still sounds.
        if (!(collision.relativeVelocity.magnitude <= 2) && collision.transform.tag == "SmallThing")
        {
            if (Extensions.get_length(weakHitSound) != 0)
                this.audio.PlayOneShot(weakHitSound[UnityEngine.Random.Range(0, Extensions.get_length(weakHitSound))], vol * 0.3f);
            return;
        }
        else if (!(collision.relativeVelocity.magnitude <= 2) && collision.transform.tag != "SmallThing")
        {
            this.audio.PlayOneShot(hitSound[UnityEngine.Random.Range(0, Extensions.get_length(hitSound))], Mathf.Min(vol, 1.0f));
            return;
        }
    }

    public virtual void OnCollisionStay(Collision collision)
    {
        if (RuntimeServices.op_Equality(moveSound, null) || this.audio == null)
            return;

        // The move clip repeats until paused because Start set the source to loop.
        if (!(collision.relativeVelocity.magnitude <= 0.15f) && !this.audio.isPlaying)
        {
            this.audio.clip = moveSound[UnityEngine.Random.Range(0, Extensions.get_length(moveSound))];
            this.audio.volume = vol * 0.3f;
            this.audio.Play();
            return;
        }
        else if (!(collision.relativeVelocity.magnitude > 0.15f) && this.audio.isPlaying)
        {
            this.audio.Pause();
            if (!stop)
                StartCoroutine(StopSound());

            return;
        }
    }

    public virtual void OnCollisionExit()
    {
        if (RuntimeServices.op_Equality(moveSound, null) || this.audio == null)
            return;

        this.audio.Pause();
        if (!stop)
            StartCoroutine(StopSound());

        return;
    }

    public virtual IEnumerator StopSound()
    {
        stop = true;
        yield return new WaitForSeconds(10);
        // If contact resumed and the clip is playing again, it is left alone.
        if (!this.audio.isPlaying)
            this.audio.Stop();

        stop = false;
    }

    public virtual void Main()
    {
    }
}
