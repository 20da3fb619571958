/*
 * Plays a clip after a lead-in delay, then converts its playback time into a beat position each
 * frame and fires callbacks registered against beats. Callers register through the static
 * RegisterEvent, which fills a static table keyed by shifted beat. Update fires every key crossed
 * since the last frame and raises OnBeatHit when the whole beat changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class AudioSequenceController : MonoBehaviour
{
    public AudioSource src;
    /// <summary>
    /// This offset can be modified to align the reference beats to the actual beats 
    /// of the audio file if they start off alignment.
    /// </summary>
    public float beatTimeOffset;
    public float bpm = 105f; // Beats per minute
    public float leadInTime = 1f; // When to start the audio clip
    private float secondsPerBeat;

    public static float beatTime;
    public static float oldBeatTime;

    public static int beatStartOffset = 2;
    public static int maxBeats = 500;

    static Dictionary<float, List<Action<float>>> events = new Dictionary<float, List<Action<float>>>();

    public static event Action<int> OnBeatHit;

    private IEnumerator Start()
    {
        src.Stop();
        secondsPerBeat = 60f / bpm;

        oldBeatTime = beatTime = -1;

        yield return new WaitForSeconds(leadInTime);

        src.Play();
    }

    public static void RegisterEvent(float beat, Action<float> action, float repeatEvery = 0, int repeatFor = -1)
    {
        // Shifts caller beats so beat 0 becomes key 2 with the default offset; Update subtracts it
        // again before calling actions.
        beat += beatStartOffset;

        if (repeatEvery == 0) AddEvent(beat, action);
        else
        {
            // From beat 19 with repeatEvery 4 and repeatFor 4, keys 21, 25, 29 and 33 are added;
            // -1 means 500 copies.
            if (repeatFor == -1) repeatFor = maxBeats;

            for (var i = 0; i < repeatFor; i++)
            {
                AddEvent(beat + repeatEvery * i, action);
            }
        }
    }

    private static void AddEvent(float beat, Action<float> action)
    {
        if (!events.ContainsKey(beat))
            events[beat] = new List<Action<float>>();

        events[beat].Add(action);
    }

    // The events outlive the scene; the next scene's driver registers its own.
    private void OnDestroy()
    {
        events.Clear();
    }

    public void FadeAudio(float t)
    {
        src.DOFade(0, t);
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.L))
        {
            src.time = src.clip.length - 15f;
        }

        if (Input.GetKeyDown(KeyCode.X))
        {
            src.time += 5f;
        }
        if (Input.GetKeyDown(KeyCode.Z))
        {
            src.time -= 5f;
        }

        oldBeatTime = beatTime;
        // Calculate the position in beats.
        beatTime = (src.time + beatTimeOffset) / secondsPerBeat;

        int oldb = Mathf.FloorToInt(oldBeatTime);
        int newb = Mathf.FloorToInt(beatTime);

        if(oldb != newb && OnBeatHit != null)
        {
            OnBeatHit(newb - beatStartOffset);
        }

        foreach (var pair in events)
        {
            // The window is half-open, (old, new]. Seeking forward fires every skipped key in one
            // frame. Seeking backward makes the window empty, so nothing fires.
            if(oldBeatTime < pair.Key && pair.Key <= beatTime)
            {
                foreach (var f in pair.Value)
                {
                    f(beatTime - beatStartOffset);
                }
            }
        }
    }
}
