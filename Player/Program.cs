// The start: does the engine's part. It builds the two scenes in code, runs every script's
// Awake in scene order, then one frame per input line (FixedUpdate, Update, LateUpdate) and
// swaps the scene that SceneManager.LoadScene asked for at the end of the frame.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR;

/// <summary>
/// Shared state for one run: Load fills GameObject.all and the controller list, Frame resets and
/// feeds them, and Exceptions counts script failures across every scene.
/// </summary>
public static class Host
{
    /// <summary>
    /// Load builds the game scene only for GameScene's exact name and the menu for any other name,
    /// so a request for an unknown scene also gets the menu.
    /// </summary>
    public const string MenuScene = "Menu";
    public const string GameScene = "VR_TEST_01";

    // Exceptions the scripts threw; each is printed, and the run goes on as the engine's does.
    public static int Exceptions;
    public static string Scene;

    /// <summary>
    /// Failed lookups are stored as null too, so each (type, method) pair goes through reflection
    /// once.
    /// </summary>
    static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
    /// <summary>
    /// Filled during Load, left hand first and then right, so index 0 is the left hand and 1 the
    /// right; it is empty without VR.
    /// </summary>
    static readonly List<SteamVR_TrackedController> controllers = new List<SteamVR_TrackedController>();

    public static int Main(string[] args)
    {
        // Scripts that format or parse numbers without naming a culture then use '.' as the
        // decimal point, on this thread and on new ones.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        TN_Menu.Export_Textures = Array.IndexOf(args, "--export") >= 0;
        Run(Console.In, Array.IndexOf(args, "--vr") >= 0);
        return Exceptions == 0 ? 0 : 1;
    }

    // Reads frames until the input ends or a script quits.
    public static void Run(TextReader input, bool vr)
    {
        // The menu's Awake runs before the first line is read, with empty input.
        Start(vr);
        string line;
        while (!Application.quitRequested && (line = input.ReadLine()) != null)
        {
            int repeat = 1;
            int colon = line.IndexOf(':');
            // A leading count and colon repeat the rest: "30:left trigger" runs "left trigger" for
            // 30 frames. A count of 0 or below runs no frames, and a line whose prefix is not an
            // integer is taken whole.
            if (colon > 0 && int.TryParse(line.Substring(0, colon), out int n))
            {
                repeat = n;
                line = line.Substring(colon + 1);
            }
            for (int i = 0; i < repeat && !Application.quitRequested; i++) Frame(line);
        }
    }

    public static void Start(bool vr)
    {
        Exceptions = 0;
        // Must come before Load, because Scenes.Rig and Scenes.Controllers read XRDevice.isPresent
        // to place the headset and to decide whether hands exist.
        XRDevice.isPresent = vr;
        Application.quitRequested = false;
        SceneManager.requested = null;
        Input.SetFrame(new string[0], new Dictionary<string, float>());
        Load(MenuScene);
    }

    static void Load(string scene)
    {
        Scene = scene;
        GameObject.all.Clear();
        controllers.Clear();
        List<MonoBehaviour> scripts = scene == GameScene ? Scenes.Game(controllers) : Scenes.Menu(controllers);
        // Only the returned scripts get Awake, in list order; objects that carry just a component
        // get no Awake.
        foreach (MonoBehaviour script in scripts) Call(script, "Awake");
    }

    // One frame: a line of comma-separated tokens (held keys and buttons, Name=value axes,
    // "left ..."/"right ..." for the VR controllers).
    public static void Frame(string line)
    {
        List<string> keys = new List<string>();
        Dictionary<string, float> axes = new Dictionary<string, float>();
        foreach (SteamVR_TrackedController c in controllers)
        {
            // Buttons and poses last one frame only. Each frame starts with everything released
            // and each hand back at its rest offset, so "left x=0.1" puts the left hand at (-0.15,
            // -0.4, 0.4) in every frame that carries it, without adding up.
            c.gripped = c.triggerPressed = c.menuPressed = c.padPressed = false;
            c.pad_x = 0f;
            c.transform.localPosition = Scenes.ControllerOffset(c);
            c.transform.localRotation = Quaternion.identity;
        }
        // Only the headset's rotation is reset, and only with VR. Its position is not reset, so
        // head x/y/z offsets add up from frame to frame.
        if (XRDevice.isPresent) Camera.main.transform.localRotation = Quaternion.identity;
        foreach (string raw in line.Split(','))
        {
            string token = raw.Trim();
            if (token.Length == 0) continue;
            int eq = token.IndexOf('=');
            // Hand and head prefixes are checked before '=', so "left pad_x=0.5" reaches
            // Controller and not the axes. A later axis with the same name overwrites an earlier
            // one.
            if (token.StartsWith("left ") || token.StartsWith("right ") || token.StartsWith("head ")) Controller(token);
            else if (eq > 0) axes[token.Substring(0, eq).Trim()] = float.Parse(token.Substring(eq + 1), CultureInfo.InvariantCulture);
            else keys.Add(token);
        }
        // Input and time are set before any script runs, so every script in the frame sees the
        // same keys, axes and time.
        Input.SetFrame(keys, axes);
        Time.Step();
        Each("FixedUpdate");
        Each("Update");
        Each("LateUpdate");
        // The switch waits until every LateUpdate has run, and a quit cancels it. The request is
        // cleared before Load, so a LoadScene called during the new scene's Awake is kept for the
        // end of the next frame.
        if (SceneManager.requested != null && !Application.quitRequested)
        {
            string scene = SceneManager.requested;
            SceneManager.requested = null;
            Load(scene);
        }
    }

    static void Controller(string token)
    {
        // The split is at the first space only: "left pad_x=0.5" gives "left" and "pad_x=0.5". The
        // caller's prefix check guarantees a second part.
        string[] parts = token.Split(' ', 2);
        string what = parts[1].Trim();
        if (parts[0] == "head")
        {
            Pose(Camera.main.transform, what);
            return;
        }
        // Any prefix other than "left" means the right hand. Without VR the list is empty and hand
        // tokens do nothing, while head tokens still move the camera.
        int index = parts[0] == "left" ? 0 : 1;
        if (index >= controllers.Count) return;
        SteamVR_TrackedController c = controllers[index];
        if (what == "grip") c.gripped = true;
        else if (what == "trigger") c.triggerPressed = true;
        else if (what == "menu") c.menuPressed = true;
        else if (what == "pad") c.padPressed = true;
        else if (what.StartsWith("pad_x=")) c.pad_x = float.Parse(what.Substring(6), CultureInfo.InvariantCulture);
        else Pose(c.transform, what);
    }

    // A hand's or the headset's pose for this frame: an offset from its place (x, y, z) or a turn
    // (yaw, pitch) in degrees.
    static void Pose(Transform t, string what)
    {
        int eq = what.IndexOf('=');
        if (eq < 0) return;
        string key = what.Substring(0, eq);
        // The number is parsed before the key is checked, so an unknown key with a malformed
        // number still throws.
        float value = float.Parse(what.Substring(eq + 1), CultureInfo.InvariantCulture);
        // Positions add to the current local position, and turns multiply onto the current
        // rotation, so yaw=10 and yaw=20 in one line give 30 degrees about the local up axis.
        if (key == "x") t.localPosition += new Vector3(value, 0f, 0f);
        else if (key == "y") t.localPosition += new Vector3(0f, value, 0f);
        else if (key == "z") t.localPosition += new Vector3(0f, 0f, value);
        else if (key == "yaw") t.localRotation = t.localRotation * Quaternion.Euler(0f, value, 0f);
        else if (key == "pitch") t.localRotation = t.localRotation * Quaternion.Euler(value, 0f, 0f);
    }

    static void Each(string method)
    {
        // Snapshots of the object and component lists let scripts add or remove objects during a
        // phase. Objects made in the middle of a phase are first reached in the next phase.
        foreach (GameObject g in GameObject.all.ToArray())
        {
            foreach (Component c in g.components.ToArray())
            {
                // enabled and activeInHierarchy are read at call time, so a script switched off
                // earlier in the same phase is skipped.
                if (c is MonoBehaviour b && b.enabled && g.activeInHierarchy) Call(b, method);
            }
        }
    }

    static void Call(MonoBehaviour script, string method)
    {
        Type type = script.GetType();
        if (!methods.TryGetValue((type, method), out MethodInfo m))
        {
            methods[(type, method)] = m = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
        }
        if (m == null) return;
        // Invoke wraps the script's own exception. Only that wrapper is caught, and its inner
        // exception is what gets logged.
        try
        {
            m.Invoke(script, null);
        }
        catch (TargetInvocationException e)
        {
            Exceptions++;
            Debug.Log(e.InnerException);
        }
    }
}

// The two scenes, as the editor would have saved them: objects, scripts and their inspector
// fields. Art that is not in the data files is a blank placeholder.
public static class Scenes
{
    static Texture2D Blank(int width, int height) => new Texture2D(width, height, TextureFormat.RGBA32, false);

    // A mask that keeps every pixel of the data's picture.
    static Texture2D White(int width, int height)
    {
        Texture2D mask = Blank(width, height);
        Color[] white = new Color[width * height];
        Array.Fill(white, Color.white);
        mask.SetPixels(white);
        return mask;
    }

    static GameObject Child(string name, GameObject parent)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent.transform);
        return g;
    }

    /// <summary>
    /// The camera is tagged MainCamera so that Camera.main finds it. Controllers and Host.Frame
    /// rely on this, so Rig must run before Controllers in each scene.
    /// </summary>
    static GameObject Rig(string name)
    {
        GameObject rig = new GameObject(name);
        GameObject camera = Child("Camera (eye)", rig);
        camera.tag = "MainCamera";
        // The headset, when present, at a standing head height.
        if (XRDevice.isPresent) camera.transform.localPosition = new Vector3(0f, 1.7f, 0f);
        camera.AddComponent<Camera>();
        Child("Camera (ears)", camera);
        return rig;
    }

    // The VR stand-in: two hand controllers at fixed offsets from the camera.
    public static Vector3 ControllerOffset(SteamVR_TrackedController c) =>
        new Vector3(c.name.EndsWith("left") ? -0.25f : 0.25f, -0.4f, 0.4f);

    /// <summary>
    /// Does nothing without VR. Otherwise it adds left, then right, under the main camera at their
    /// rest offsets, which gives Host its left-0, right-1 order.
    /// </summary>
    static void Controllers(string prefix, List<SteamVR_TrackedController> controllers)
    {
        if (!XRDevice.isPresent) return;
        GameObject camera = Camera.main.gameObject;
        foreach (string side in new[] { "left", "right" })
        {
            SteamVR_TrackedController c = Child(prefix + side, camera).AddComponent<SteamVR_TrackedController>();
            c.transform.localPosition = ControllerOffset(c);
            controllers.Add(c);
            if (prefix == "Controller ") Child("Model", c.gameObject);
        }
    }

    /// <summary>
    /// One rig carries both scripts, and TN_Menu is returned first so its Awake runs before
    /// MENURES's.
    /// </summary>
    public static List<MonoBehaviour> Menu(List<SteamVR_TrackedController> controllers)
    {
        GameObject rig = Rig("Camera Rig");
        TN_Menu menu = rig.AddComponent<TN_Menu>();
        MENURES res = rig.AddComponent<MENURES>();
        res.TEX_logo_mask = White(640, 512);
        res.TEX_SET_Menue = Blank(512, 512);
        res.TEX_RSB_Menue = Blank(512, 512);
        res.TEX_HELP_1 = Blank(512, 512);
        res.TEX_HELP_2 = Blank(512, 512);
        res.TEX_HELP_3 = Blank(512, 512);
        Controllers("Menue Controller ", controllers);
        return new List<MonoBehaviour> { menu, res };
    }

    /// <summary>
    /// Each script gets its own new object named after its type, so the creation order here is also
    /// the order in GameObject.all.
    /// </summary>
    static T Script<T>() where T : MonoBehaviour => new GameObject(typeof(T).Name).AddComponent<T>();

    // The scripts' objects are made in Awake order, so they also update in that order.
    public static List<MonoBehaviour> Game(List<SteamVR_TrackedController> controllers)
    {
        RES res = Script<RES>();
        res.hlmtx_mask = White(640, 400);
        res.Sternenhimmel = Blank(512, 512);
        Enemies enemies = Script<Enemies>();
        Weather weather = Script<Weather>();
        PrepareSky sky = Script<PrepareSky>();
        sky.SUNSPRITE_TEX = Blank(64, 64);
        PrepareTerrain terrain = Script<PrepareTerrain>();
        terrain.WasserTexturAllInOne = Blank(2048, 2048);
        terrain.nightsky_tex = Blank(512, 512);
        terrain.rauschen_tex = Blank(256, 256);
        PrepareTrees trees = Script<PrepareTrees>();

        GameObject rig = Rig("[CameraRig]");
        PlayerMovement player = rig.AddComponent<PlayerMovement>();
        Mesh weapon = new Mesh();
        weapon.vertices = new Vector3[4];
        player.ARM_WEAPON_A_RECHTS_OBJ = weapon;
        player.ARM_WEAPON_B_RECHTS_OBJ = weapon;
        player.ARM_RECHTS_TEX_COLOR = Blank(256, 256);
        player.ARM_RECHTS_TEX_ALPHA = Blank(256, 256);
        player.laser_tex_rot = Blank(64, 64);
        player.laser_tex_blau = Blank(64, 64);
        player.tn_rain = AudioClip.Create("tn_rain", 22050, 1, 22050, false);
        Controllers("Controller ", controllers);

        HUDMapDisplay hud = Script<HUDMapDisplay>();
        hud.HELMHEALTH_TEX = Blank(512, 512);
        hud.HELMWARNING_TEX = Blank(128, 128);
        hud.PLAY_TEX_HELP_1 = Blank(512, 512);
        hud.PLAY_TEX_HELP_2 = Blank(512, 512);
        hud.PLAY_TEX_HELP_3 = Blank(512, 512);
        hud.HUDENERGY_TEX = Blank(256, 256);
        PrepareUpdate update = Script<PrepareUpdate>();

        new GameObject("PS_JumpJet").AddComponent<ParticleSystem>();
        foreach (string effect in new[] { "PS_Snow-Type_A", "PS_Snow-Type_B", "PS_Rain-Type_A", "PS_Rain-Type_B" })
        {
            new GameObject(effect).AddComponent<ParticleSystem>();
        }
        foreach (string image in new[] { "HUDMAP", "HUDTARGETCROSS", "HUDENEMY" })
        {
            new GameObject(image).AddComponent<RawImage>();
        }
        return new List<MonoBehaviour> { res, enemies, weather, sky, terrain, trees, player, hud, update };
    }
}
