// Stand-in for the Unity engine: the types the scripts use, and the player loop that calls them as
// Unity would. SetActive, Animation.Play and GUI.Label print what they did, in place of the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal static List<Component> scene = new List<Component>();

        /// <summary>
        /// Components of hidden objects are found here too, unlike Unity, which by default skips
        /// inactive objects.
        /// </summary>
        public static T FindObjectOfType<T>() where T : Object => scene.OfType<T>().FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => scene.OfType<T>().ToArray();
        public override string ToString() => name;
    }

    public class GameObject : Object
    {
        public Transform transform = new Transform();
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name) => this.name = name;

        public void SetActive(bool value)
        {
            activeSelf = value;
            Debug.Log(name + (value ? " shown" : " hidden"));
        }

        /// <summary>
        /// Awake and OnEnable are never called here, unlike Unity, which calls them during
        /// AddComponent; Start runs at the next Frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { name = name, gameObject = this };
            scene.Add(component);
            return component;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
    }

    public class MonoBehaviour : Component { internal bool started; }
    public class Transform : Component { public Vector3 position; }
    public class Light : Component { public Color color; }
    public class AudioClip : Object { public float length; }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float time, volume = 1;
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animation : Component
    {
        public bool playAutomatically = true;
        public bool isPlaying { get; private set; }
        public void Stop() => isPlaying = false;

        public void Play()
        {
            isPlaying = true;
            Debug.Log(name + " plays");
        }
    }

    public struct Color { public float r, g, b, a; }
    public struct Vector3 { public float x, y, z; }
    /// <summary>
    /// The arguments are ignored, unlike Unity's Rect, which stores them.
    /// </summary>
    public struct Rect { public Rect(float x, float y, float width, float height) { } }
    public enum KeyCode { B, L, X, Z }

    public class WaitForSeconds
    {
        public float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Input
    {
        internal static List<KeyCode> down;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
    }

    public static class GUI
    {
        static string shown;

        /// <summary>
        /// This prints only when the text changes from the last label, whereas Unity draws every
        /// label on each OnGUI call.
        /// </summary>
        public static void Label(Rect position, string text)
        {
            if (text != shown) Debug.Log(shown = text);
        }
    }

    // Start once, then each frame: the keys, the playing audio, the due coroutines, Update, OnGUI.
    public static class Player
    {
        public const float step = 1 / 64f;
        public static float time;
        static List<(float due, IEnumerator routine)> routines = new List<(float, IEnumerator)>();
        static List<(KeyCode key, float at)> presses = new List<(KeyCode, float)>();

        // A new, empty scene; the old one's behaviours are destroyed.
        public static void Load()
        {
            Object.scene.OfType<MonoBehaviour>().ToList().ForEach(b => Call(b, "OnDestroy"));
            Object.scene.Clear();
            routines.Clear();
            presses.Clear();
            time = 0;
        }

        public static void Press(KeyCode key, float at) => presses.Add((key, at));

        // To the next yield; a WaitForSeconds resumes it that much later, anything else next frame.
        public static void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) routines.Add((time + ((routine.Current as WaitForSeconds)?.seconds ?? 0), routine));
        }

        public static void Run(float seconds)
        {
            for (var end = time + seconds; time < end;) Frame();
        }

        public static void Frame()
        {
            var behaviours = Object.scene.OfType<MonoBehaviour>().ToList();
            foreach (var behaviour in behaviours.Where(b => !b.started))
            {
                behaviour.started = true;
                if (Call(behaviour, "Start") is IEnumerator routine) StartCoroutine(routine);
            }

            var last = time;
            time += step;
            Input.down = presses.Where(p => last < p.at && p.at <= time).Select(p => p.key).ToList();
            foreach (var source in Object.scene.OfType<AudioSource>().Where(s => s.isPlaying))
            {
                source.time = Math.Min(source.time + step, source.clip.length);
                if (source.time == source.clip.length) source.Stop();
            }

            // Due coroutines resume before Update, unlike Unity, which resumes them after Update.
            var due = routines.Where(r => r.due <= time).ToList();
            routines.RemoveAll(due.Contains);
            due.ForEach(r => StartCoroutine(r.routine));
            behaviours.ForEach(b => Call(b, "Update"));
            behaviours.ForEach(b => Call(b, "OnGUI"));
        }

        static object Call(MonoBehaviour behaviour, string method) => behaviour.GetType()
            .GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
    }
}

// Only the namespace is used, by AudioSequenceDriver's using.
namespace UnityEngine.UI { }
