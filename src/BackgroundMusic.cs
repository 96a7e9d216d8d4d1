/*
 * Cross-fades between fight music and background music depending on whether any Player- or
 * Friend-tagged object has been detected. Each Update calls Fight() to rescan those objects, and
 * the result sets target volumes that both sources ease toward with SmoothDamp over about mixTime
 * seconds. A side only takes over once the other side's mixInterval timer has passed, and the
 * changed flag picks a new random clip when play switches over from the other mode. While
 * Time.timeScale is not 1, both sources are silenced and paused.
 */
using System;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;
using Array = UnityScript.Lang.Array;

[Serializable]
[AddComponentMenu("Shooter Engine/Audio/Background Music")]
public class BackgroundMusic : MonoBehaviour
{
    public AudioClip[] fightMusic;

    public AudioSource fightMusicSource;

    public AudioClip[] backMusic;

    public AudioSource backMusicSource;

    // time in seconds for mixing
    public float mixTime;

    // delay after which mix occurs
    public float mixInterval;

    /// <summary>
    /// Friend objects followed by Player objects, rebuilt on every Fight() call.
    /// </summary>
    private Array gos;

    private int counter;

    private bool fight;

    /// <summary>
    /// True after a background clip was chosen and false after a fight clip, so each side draws a
    /// fresh clip only when play switches over to it.
    /// </summary>
    private bool changed;

    /// <summary>
    /// Volumes read in Start are the levels each side fades back up to; they stay 1 if that source
    /// or its clip list is missing.
    /// </summary>
    private float origFightVolume;

    private float origBackVolume;

    private float currFightVolume;

    private float currBackVolume;

    /// <summary>
    /// SmoothDamp velocity state, which must persist between frames for the easing to stay smooth.
    /// </summary>
    private float fVelocity;

    private float bVelocity;

    /// <summary>
    /// The Time.time before which that side may not take over; -1 lets the first switch happen at
    /// once.
    /// </summary>
    private float mixFightTimer;

    private float mixBackTimer;

    public BackgroundMusic()
    {
        mixTime = 2f;
        mixInterval = 1f;
        gos = new Array();
        origFightVolume = 1f;
        origBackVolume = 1f;
        mixFightTimer = -1f;
        mixBackTimer = -1f;
    }

    public virtual void Start()
    {
        // Only sources that have clips are set up, and looping keeps a track going for as long as
        // its mode lasts.
        if (Extensions.get_length(fightMusic) != 0 && fightMusicSource != null)
        {
            origFightVolume = fightMusicSource.volume;
            fightMusicSource.loop = true;
            fightMusicSource.playOnAwake = false;
        }

        if (Extensions.get_length(backMusic) != 0 && backMusicSource != null)
        {
            origBackVolume = backMusicSource.volume;
            backMusicSource.loop = true;
            backMusicSource.playOnAwake = false;
        }

        return;
    }

    public virtual void Update()
    {
        if (fightMusicSource == null && backMusicSource == null)
            return;

        // Any scale other than 1, such as a pause at 0, silences and pauses both sources and skips
        // mixing.
        if (Time.timeScale != 1f)
        {
            if (fightMusicSource != null && fightMusicSource.isPlaying)
            {
                fightMusicSource.volume = 0;
                fightMusicSource.Pause();
            }

            if (backMusicSource != null && backMusicSource.isPlaying)
            {
                backMusicSource.volume = 0;
                backMusicSource.Pause();
            }

            return;
        }

        if (fightMusicSource != null)
        {
            // Easing from the current volume makes a switch fade over roughly mixTime seconds
            // instead of jumping.
            float num = Mathf.SmoothDamp(fightMusicSource.volume, currFightVolume, ref fVelocity, mixTime);
            fightMusicSource.volume = num;
        }

        if (backMusicSource != null)
        {
            float num1 = Mathf.SmoothDamp(backMusicSource.volume, currBackVolume, ref bVelocity, mixTime);
            backMusicSource.volume = num1;
        }

        if (Fight())
        {
            currBackVolume = 0;
            if (!(Time.time <= mixFightTimer))
            {
                currFightVolume = origFightVolume;
                if (Extensions.get_length(fightMusic) != 0 && fightMusicSource != null)
                {
                    if (changed)
                        fightMusicSource.clip = fightMusic[UnityEngine.Random.Range(0, Extensions.get_length(fightMusic))];

                    changed = false;
                    if (!fightMusicSource.isPlaying)
                        fightMusicSource.Play();
                }
            }

            // This is pushed forward on every fight frame, so background music returns only after
            // mixInterval seconds without detection.
            mixBackTimer = Time.time + mixInterval;
            return;
        }
        else
        {
            currFightVolume = 0;
            if (!(Time.time <= mixBackTimer))
            {
                currBackVolume = origBackVolume;
                if (Extensions.get_length(backMusic) != 0 && backMusicSource != null)
                {
                    if (!changed)
                        backMusicSource.clip = backMusic[UnityEngine.Random.Range(0, Extensions.get_length(backMusic))];

                    changed = true;
                    if (!backMusicSource.isPlaying)
                        backMusicSource.Play();
                }

                // With mixInterval 1, fight music can start no sooner than 1 second after the last
                // calm frame that reached this branch.
                mixFightTimer = Time.time + mixInterval;
            }
        }

        return;
    }

    public virtual bool Fight()
    {
        // Counts tagged objects whose root has a PlayerSpeech, FriendlyAI or AnimalAI with
        // wasDetected set; any count above zero means fight.
        GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("Player");
        Array gameObjects1 = new Array(gameObjects);
        GameObject[] gameObjectArray = GameObject.FindGameObjectsWithTag("Friend");
        Array gameObjects2 = new Array(gameObjectArray);
        gos = gameObjects2.Concat(gameObjects1);
        counter = 0;

        GameObject gameObjectValue;
        PlayerSpeech component;
        FriendlyAI component1;
        AnimalAI animalAI;
        System.Collections.IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(gos);
        while (enumerator.MoveNext())
        {
            object obj = enumerator.Current;
            if (!(obj is GameObject))
                obj = RuntimeServices.Coerce(obj, typeof(GameObject));
            gameObjectValue = (GameObject)obj;
            // Components are looked up on the root transform, so a tagged child reports its
            // owner's detection.
            component = (PlayerSpeech)gameObjectValue.transform.root.GetComponent(typeof(PlayerSpeech));
            UnityRuntimeServices.Update(enumerator, gameObjectValue);
            component1 = (FriendlyAI)gameObjectValue.transform.root.GetComponent(typeof(FriendlyAI));
            UnityRuntimeServices.Update(enumerator, gameObjectValue);
            animalAI = (AnimalAI)gameObjectValue.transform.root.GetComponent(typeof(AnimalAI));
            UnityRuntimeServices.Update(enumerator, gameObjectValue);
            if ((component != null && component.wasDetected) || (component1 != null && component1.wasDetected) || (animalAI != null && animalAI.wasDetected))
                counter = checked(counter + 1);
        }

        return (counter > 0 ? 1 : 0) != 0;
    }

    public virtual void Main()
    {
    }
}
