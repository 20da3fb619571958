using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace Example
{
    // The host's part: builds the scene in code, as the scene file would, and plays it.
    public static class Program
    {
        public static AudioSequenceDriver BuildScene(int debug)
        {
            // Load must come first: it destroys the previous scene's behaviours and clears queued
            // presses and coroutines, so any key presses have to be queued after BuildScene
            // returns.
            Player.Load();
            var music = new GameObject("Music");
            var controller = music.AddComponent<AudioSequenceController>();
            controller.src = music.AddComponent<AudioSource>();
            // Enough for beat 152 at 105 bpm and the 4 s fade.
            controller.src.clip = new AudioClip { length = 95 };

            var driver = new GameObject("Sequence").AddComponent<AudioSequenceDriver>();
            driver.debug = debug;
            driver.audioSequence = controller;
            driver.sphereThing = new GameObject("Sphere");
            driver.shockwave = new GameObject("Shockwave");
            driver.introText = new GameObject("Intro text");
            driver.textActivateAtEnd = new GameObject("End text");
            // The end text starts hidden so that the schedule can reveal it later.
            driver.textActivateAtEnd.SetActive(false);
            driver.glitchEffect = new GameObject("Camera").AddComponent<GlitchEffect>();

            // These refs are what Array.RestartAllRefs stops and replays, and each one logs "Ref N
            // plays".
            new GameObject("Array").AddComponent<Growl.Array>().refs = new[]
            {
                new GameObject("Ref 1").AddComponent<Animation>(), new GameObject("Ref 2").AddComponent<Animation>()
            };
            // Array.TriggerArray looks presets up by these exact names, so a name that does not
            // match only logs a message and leaves every preset as it is.
            foreach (var name in new[] { "Slow Big Intro", "IntroContinued", "Spinning Niceness 1", "Spinning Niceness 2",
                         "Swirly Nice 3", "Swirly Nice 4", "Rotating thing 00", "Rotating thing 01", "Rotating thing 02" })
                new GameObject(name).AddComponent<Growl.PredefinedArray>();
            return driver;
        }

        // A whole number sets the debug mode; KEY@SECONDS, such as X@12, presses that key then.
        public static void Main(string[] args)
        {
            // Only the first argument without '@' counts, and int.Parse throws if it is not a
            // whole number.
            var debug = args.FirstOrDefault(a => !a.Contains('@'));
            var driver = BuildScene(debug == null ? 0 : int.Parse(debug));
            // "X@12" splits into "X" and "12", which queues X at 12 s; the invariant culture makes
            // "12.5" parse the same everywhere, and a key outside B, L, X and Z throws.
            foreach (var press in args.Where(a => a.Contains('@')).Select(a => a.Split('@')))
                Player.Press(Enum.Parse<KeyCode>(press[0]), float.Parse(press[1], CultureInfo.InvariantCulture));

            var controller = driver.audioSequence;
            // The player runs whole frames of 1/64 s until its clock passes the lead-in plus the
            // clip length.
            Player.Run(controller.leadInTime + controller.src.clip.length);
            Debug.Log("Music volume at the end: " + controller.src.volume);
        }
    }
}
