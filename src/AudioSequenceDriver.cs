/*
 * Builds the show's timeline by registering callbacks on the beat clock in
 * AudioSequenceController. Start finds the scene's PredefinedArray objects and the Growl.Array,
 * then calls Sequence. Its Beat calls wrap named arrays, animations, lights and plain actions into
 * beat callbacks, and the debug field cuts the timeline short. Beat numbers here are unshifted,
 * since RegisterEvent adds the offset.
 */
using System;
using Growl;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class AudioSequenceDriver : MonoBehaviour
{
    private Growl.Array array;
    public ContraZoom zoom;
    public GameObject sphereThing, shockwave;
    public static PredefinedArray[] predefinedArrays;
    public GameObject textActivateAtEnd;
    public GameObject introText;
    public AudioSequenceController audioSequence;
    public Animation cameraAnimation1, cameraAnimation2, cameraAnimation3, cameraAnimation4, cameraAnimation5;
    public Light centerLight, backgroundLight, extraLight;
    public int debug;
    public Color orange, blue, pink, green;
    public GlitchEffect glitchEffect;
    public BearDither ditherEffect;
    public BearEdgeDetection edgeDetectionEffect;
    public QuadTreeEffect quadTreeEffect;

    private float guiBeat;

    void Sequence()
    {
        sphereThing.SetActive(false);
        shockwave.SetActive(false);

        // Repeats every beat for 500 beats, so the label shows the fractional beat at which the
        // last whole beat fired.
        Beat(0, f => UpdateGUI(f), 1f);
        
        if (debug == 1)
        {
            // Debug 1 registers only the GUI update plus these two repeating events; debug 2 keeps
            // only the GUI update.
            Beat(0, "IntroContinued", 4);
            Beat(0, array.RestartAllRefs, 10);
            return;
        }
        if (debug == 2)
        {
            return;
        }

        Beat(0, f => glitchEffect.Beat(), 1f, 4);

        Beat(3, "Slow Big Intro");
        Beat(10, array.RestartAllRefs);

        Beat(3, f => introText.SetActive(false));

        Beat(19, "IntroContinued");
        // Fires at beats 19, 23, 27 and 31.
        Beat(19, array.RestartAllRefs, 4f, 4);
        Beat(19, f => glitchEffect.Beat());


        Beat(28, f => glitchEffect.BeatDistortion());
        Beat(35, "Spinning Niceness 1");
        Beat(50, "Spinning Niceness 2");
        Beat(62, "IntroContinued");

        Beat(66, "Swirly Nice 3");
        Beat(66, array.RestartAllRefs, 8, 2);
        Beat(68, f => glitchEffect.Beat(), 4, 8);
        Beat(80, "IntroContinued");

        Beat(84, "Swirly Nice 4");
        Beat(84, array.RestartAllRefs, 8, 2);

        //Spheeeere
        Beat(99, f => sphereThing.SetActive(true));
        Beat(99, f => shockwave.SetActive(true));
        // Sixteen glitch pulses every two beats, from 99 to 129.
        Beat(99, f => glitchEffect.Beat(),2, 16);
        Beat(99, "Rotating thing 00");
        Beat(110, "IntroContinued");
        Beat(115, "Rotating thing 01");
        Beat(126, "IntroContinued");
        Beat(131, "Rotating thing 02");
        Beat(142, "Spinning Niceness 1");
        Beat(142, () => textActivateAtEnd.SetActive(true));

        // Fades the volume to zero over four seconds.
        Beat(152, () => audioSequence.FadeAudio(4));
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.B))
        {
            // Prints the shifted beat, not the beat numbers used in Sequence.
            Debug.Log(AudioSequenceController.beatTime);
        }

    }

    private void UpdateGUI(float beat)
    {
        guiBeat = beat;
    }

    void OnGUI()
    {
        // guiBeat changes only when the per-beat event fires, not every frame.
        GUI.Label(new Rect(10, 10, 200, 20), "Beat: " + guiBeat);
    }

    public void Beat(float beat, string predefinedArrayName, float repeatEvery = 0, int repeatFor = -1)
    {
        AudioSequenceController.RegisterEvent(beat, _ => array.TriggerArray(predefinedArrayName), repeatEvery, repeatFor);
    }

    public void Beat(float beat, Animation animation, float repeatEvery = 0, int repeatFor = -1)
    {
        if (animation == null)
        {
            Debug.Log("Animation was null");
            return;
        }

        // The animation is stopped and kept from auto-playing at registration, so it first plays
        // when its beat arrives. A null animation registers nothing.
        animation.Stop();
        animation.playAutomatically = false;
        AudioSequenceController.RegisterEvent(beat, _ =>
        {
            Debug.Log("Playing "+ animation);
            animation.Play();
        }, repeatEvery, repeatFor);
    }

    public void Beat(float beat, Action<float> action, float repeatEvery = 0, int repeatFor = -1)
    {
        AudioSequenceController.RegisterEvent(beat, action, repeatEvery, repeatFor);
    }

    public void Beat(float beat, Action action, float repeatEvery = 0, int repeatFor = -1)
    {
        AudioSequenceController.RegisterEvent(beat, _ => action(), repeatEvery, repeatFor);
    }

    public void Beat(float beat, Light light, Color c, Vector3 position, float repeatEvery = 0, int repeatFor = -1)
    {
        // Color and Vector3 are structs, so their values are copied when Beat is called, and later
        // changes to the caller's variables don't reach the event.
        AudioSequenceController.RegisterEvent(beat, _ =>
        {
            light.color = c;
            light.transform.position = position;
        }, repeatEvery, repeatFor);
    }

    public void Beat(float beat, Light light, Color c, float repeatEvery = 0, int repeatFor = -1)
    {
        AudioSequenceController.RegisterEvent(beat, _ => light.color = c, repeatEvery, repeatFor);
    }
    public void Beat(float beat, Light light, Vector3 position, float repeatEvery = 0, int repeatFor = -1)
    {
        AudioSequenceController.RegisterEvent(beat, _ => light.transform.position = position, repeatEvery, repeatFor);
    }

	void Start ()
	{
	    // Sequence binds array.RestartAllRefs as it registers, so array must be set before it
	    // runs.
	    predefinedArrays = FindObjectsOfType<PredefinedArray>();
	    array = FindObjectOfType<Growl.Array>();

		Sequence();
	}
}
