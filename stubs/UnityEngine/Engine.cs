// Stand-in for the engine's input, time, screen, application, audio, particle, scene, XR, UI and
// EventSystems API. No sound output: clips keep their data. The start (Player) sets the input,
// steps the time and swaps the scenes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { F1, F10, Mouse1 }
    public enum CursorLockMode { None, Locked }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, Windowed }
    public enum AudioRolloffMode { Logarithmic, Linear }

    public static class Input
    {
        // Key and button names held this frame and last frame; axis values this frame.
        internal static HashSet<string> held = new HashSet<string>(), heldBefore = new HashSet<string>();
        internal static Dictionary<string, float> axes = new Dictionary<string, float>();

        internal static void SetFrame(IEnumerable<string> keys, Dictionary<string, float> axisValues)
        {
            heldBefore = held;
            held = new HashSet<string>(keys);
            axes = axisValues;
        }

        static string Name(KeyCode key) => key == KeyCode.Mouse1 ? "mouse 1" : key.ToString().ToLowerInvariant();

        public static bool GetKey(string name) => held.Contains(name);
        public static bool GetKeyDown(string name) => held.Contains(name) && !heldBefore.Contains(name);
        public static bool GetKeyDown(KeyCode key) => GetKeyDown(Name(key));
        public static bool GetButtonDown(string name) => GetKeyDown(name);
        public static bool GetMouseButton(int button) => GetKey("mouse " + button);
        public static bool GetMouseButtonDown(int button) => GetKeyDown("mouse " + button);
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
    }

    public static class Time
    {
        // One frame is one fixed step.
        public static float deltaTime = 0.02f;
        public static float timeScale = 1f;
        public static float time;
        public static float realtimeSinceStartup;

        internal static void Step()
        {
            time += deltaTime;
            realtimeSinceStartup += deltaTime;
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;

        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        internal static int width = 1920, height = 1080;

        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 800, height = 600, refreshRate = 60 },
            new Resolution { width = 1024, height = 768, refreshRate = 60 },
            new Resolution { width = 1280, height = 800, refreshRate = 60 },
            new Resolution { width = 1600, height = 900, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
        };

        public static Resolution currentResolution => new Resolution { width = width, height = height, refreshRate = 60 };

        public static void SetResolution(int w, int h, bool fullscreen) =>
            SetResolution(w, h, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed);

        public static void SetResolution(int w, int h, FullScreenMode mode)
        {
            width = w;
            height = h;
        }
    }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
    }

    public static class Application
    {
        internal static bool quitRequested;

        public static void Quit() { quitRequested = true; }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();

        public static void SetString(string key, string value) { values[key] = value; }
        public static string GetString(string key) => values.TryGetValue(key, out string v) ? v : "";
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class AudioClip : Object
    {
        internal float[] data;
        internal int samples, channels, frequency;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };

        public float length => (float)samples / frequency;

        public bool SetData(float[] values, int offsetSamples)
        {
            Array.Copy(values, 0, data, offsetSamples * channels, Math.Min(values.Length, data.Length - offsetSamples * channels));
            return true;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, spatialBlend;
        public bool spatialize;
        public AudioRolloffMode rolloffMode;
        // Nothing is heard: playing only marks the source.
        internal bool playing;
        internal int playCount;

        public void Play() { playing = true; playCount++; }
        public void Stop() { playing = false; }
    }

    public class ParticleSystem : Component
    {
        internal bool playing;

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene asked for; the start swaps it in at the end of the frame.
        internal static string requested;

        public static void LoadScene(string sceneName) { requested = sceneName; }
    }
}

namespace UnityEngine.XR
{
    public enum UserPresenceState { Unsupported = -1, NotPresent, Present, Unknown }

    public static class XRDevice
    {
        public static bool isPresent { get; internal set; }
        public static UserPresenceState userPresence => isPresent ? UserPresenceState.Present : UserPresenceState.Unsupported;
    }
}

namespace UnityEngine.UI
{
    public class RawImage : Behaviour
    {
        public Texture texture;
    }
}

namespace UnityEngine.EventSystems
{
    // The scripts import this namespace; they use nothing from it.
    internal static class Unused { }
}
