/*
 * Runs the start menu and holds game-wide options, per-mission and total statistics, and VR
 * controller references as static fields, so they outlive the scene change. Awake applies the
 * skybox, hides and locks the cursor, records which of nine fixed resolutions the display offers,
 * and looks up the menu controllers by name. Each frame, Update waits for a start input. When it
 * arrives, Update derives lighting, weapon-display and music flags from the chosen planet and
 * options, stops menu music, and saves the MENURES setting arrays through WriteSettings. It then
 * clears the mission counters and loads the VR_TEST_01 scene.
 */
using UnityEngine;
using System.IO;
using UnityEngine.SceneManagement;

public class TN_Menu : MonoBehaviour
{
    public static string MISSION = "DATA/MISS17.RES";
    public static string SOUND_RES = "DATA/DEMOSND.RES";
    public static string OBJ_RES = "DATA/RESTNOBJ.RES";
    public static string GAME_RES = "DATA/RESGAME.RES";
    public static string BASE_RES = "DATA/RESBASE.RES";
    public static string MISS_RES = "DATA/RESMISS.RES";
    public static string HELM_RES = "DATA/RESHLMHI.RES";
    public static string HLMTX_RES = "DATA/RESHLMHN.RES";

    public static bool FIRST_STARTUP = true;
    public static int last_mission = 0;
    public static int TNVR_VERSION_MAJOR = 1;
    public static int TNVR_VERSION_MINOR = 2;

    public static bool VR_Mode = false;
    public static bool Helm_visible = false;
    public static int VR_ARM_Mode = 0;
    public static bool Export_Textures = false;
    public static bool DEBUG_Mode = true;
    public static bool DEBUG_OBJ = false;
    public static bool Show_Help_on_startup = false;
    public static bool FPS_DEBUG_ANZEIGE = true;
    public static bool PLAY_MUSIC = false;
    public static bool PLAY_MUSIC_OK = false;
    public static float PLAY_MUSIC_VOL = 0.5f;
    public static float PLAY_SOUND_VOL = 0.5f;
    public static bool MUSIC_AVAIL = false;
    public static bool PLAY_RAIN = false;
    public static bool PLAY_RAIN_FULL = false;
    public static int PLAY_RAIN_ALLOWED = 0;
    public static int TEX_FILTER_MODE = 0;
    public static int RainSnowType = 2;

    /// <summary>
    /// Per-mission counters. Update zeroes all of them before each launch, except MissionsPlayed,
    /// which it sets to 1.
    /// </summary>
    public static int TreesDestroyed_Player = 0;
    public static int TreesDestroyed_Enemies = 0;
    public static int Killed_Pirate = 0;
    public static int Killed_Captain = 0;
    public static int Killed_Hegemony_Scout = 0;
    public static int Killed_Hegemony_Normal = 0;
    public static int Killed_Hegemony_Heavy = 0;
    public static int Killed_Hegemony_Clone = 0;
    public static int Killed_Hegemony_Clone_Mk2 = 0;
    public static int Killed_Hegemony_Clone_Mk3 = 0;
    public static int Killed_Drones = 0;
    public static int Killed_Objects = 0;
    public static int PlaytimeInSec = 0;
    public static int PlayerDeaths = 0;
    public static int MissionsWon = 0;
    public static int MissionsPlayed = 0;

    /// <summary>
    /// Running totals. This class never resets them, so they keep their values across missions for
    /// the life of the process.
    /// </summary>
    public static int Total_TreesDestroyed_Player = 0;
    public static int Total_TreesDestroyed_Enemies = 0;
    public static int Total_Killed_Pirate = 0;
    public static int Total_Killed_Captain = 0;
    public static int Total_Killed_Hegemony_Scout = 0;
    public static int Total_Killed_Hegemony_Normal = 0;
    public static int Total_Killed_Hegemony_Heavy = 0;
    public static int Total_Killed_Hegemony_Clone = 0;
    public static int Total_Killed_Hegemony_Clone_Mk2 = 0;
    public static int Total_Killed_Hegemony_Clone_Mk3 = 0;
    public static int Total_Killed_Drones = 0;
    public static int Total_Killed_Objects = 0;
    public static int Total_PlaytimeInSec = 0;
    public static int Total_PlayerDeaths = 0;
    public static int Total_MissionsWon = 0;
    public static int Total_MissionsPlayed = 0;

    /// <summary>
    /// Set from Time.realtimeSinceStartup at launch, so it is in real seconds and unaffected by
    /// Time.timeScale.
    /// </summary>
    public static float MissionStartTime = 0f;

    public static int WasserModus = 3;
    public static bool Skip_Drop = true;
    public static float Player_Speed = 12f;
    public static float Player_TurnSpeed = 12f;
    public static bool Unlimited_Sensor_Range = false;
    public static bool Hide_Enemy_Buckets = false;
    public static float Enemies_Bucket_Distance = 40000f;
    public static bool Unlimited_Jumpjetfuel = true;
    public static float PlayerWeaponEnergy_Mult = 1.0f;
    public static bool Unlimited_PlayerWeaponEnergy = true;
    public static bool OLD_JUMP_CODE = false;
    public static bool Player_Invincible = false;
    public static bool Player_TargetAssistant = false;
    public static bool Clueless_Enemies = false;
    public static bool Walk_on_Congrete = true;
    public static bool FixDiagMovement = true;
    public static bool HUDGRIZZLE_AUTOREPAIR = true;
    public static int Kompass_Mode = 1;
    public static bool Show_Weapon = true;
    public static bool Show_Weapon_Icon = true;
    public static bool Show_WeaponEnergy = false;
    public static bool Show_Health = true;
    public static int Helm_Distance = 1;

    public static bool Calculate_Shadows = false;
    public static int Calculate_Shadows_Sunangle = 45;
    public static int Calculate_Shadows_Sun_x = 1;
    public static int Calculate_Shadows_Sun_y = 1;
    public static float Calculate_Shadows_Sun_z = 1f;
    public static float Calculate_Shadows_Ambient_Offset = 72f;
    public static float Calculate_Shadows_Light_Factor = 0.75f;
    public static float Calculate_Shadows_Shadow_Factor = 0.125f;
    public static float Calculate_Shadows_Phong_Factor = 182f;
    public static float textureatlas_light_factor = 1f;
    public static int Force_Weather = 0;
    public static bool Terrain_Simple_Triangulation = true;
    public static bool RSB_Mode = false;

    public static int[] RSB_Group = new int[5];

    public static float hmd_offset;
    public static float CONTROLLER_ANGLE;

    // videomodes
    public static bool videomode_640x480;
    public static bool videomode_800x600;
    public static bool videomode_1024x768;
    public static bool videomode_1280x960;
    public static bool videomode_1280x800;
    public static bool videomode_1440x900;
    public static bool videomode_1680x1050;
    public static bool videomode_1600x900;
    public static bool videomode_1920x1080;

    /// <summary>
    /// Assigned in the Inspector. Awake makes it the scene's skybox.
    /// </summary>
    public Material skyboxxx;

    public static GameObject controller_left;
    public static GameObject controller_right;
    /// <summary>
    /// Stay null when the matching controller object is not found in Awake.
    /// </summary>
    public static SteamVR_TrackedController VR_contr_left;
    public static SteamVR_TrackedController VR_contr_right;
    public static bool contr_left;
    public static bool contr_right;
    /// <summary>
    /// True when neither contr_left nor contr_right is set. Update then accepts joystick button 0
    /// instead of the controller grip as the start input.
    /// </summary>
    public static bool xbox_contr;

    public float hi_add_devel;

    /// <summary>
    /// Saves the MENURES setting arrays as a fixed 72-byte file made of an 8-byte tag and 32
    /// key/value byte pairs.
    /// </summary>
    private void WriteSettings()
    {
        // FileMode.Create replaces any existing file, and the relative name resolves against the
        // working directory. Disposing the writer at the end of the using block flushes and closes
        // the file.
        using (BinaryWriter writer = new BinaryWriter(File.Open("UNIVTNSettings.uts", FileMode.Create)))
        {
            // BinaryWriter's default UTF-8 encoding writes each of these ASCII letters as one
            // byte.
            writer.Write('U');
            writer.Write('N');
            writer.Write('I');
            writer.Write('V');
            writer.Write('T');
            writer.Write('N');
            writer.Write('S');
            writer.Write('E');

            // Each game setting is written as its index followed by its value. For example,
            // GAME_SETTINGS_VALUE[3] = 2 becomes bytes 03 02. The byte cast keeps only the low 8
            // bits, so 300 would be stored as 44.
            for (int i = 0; i < 16; i++)
            {
                writer.Write((byte)i);
                writer.Write((byte)MENURES.GAME_SETTINGS_VALUE[i]);
            }

            for (int i = 0; i < 16; i++)
            {
                // RSB keys are offset by 32, so entry 5 is written with key 37. The two key
                // ranges, 0–15 and 32–47, therefore never collide.
                writer.Write((byte)(32 + i));
                writer.Write((byte)MENURES.RSB_SETTINGS_VALUE[i]);
            }
        }
    }

    private void Awake()
    {
        // Must run before the first frame renders so the menu never shows the default sky.
        RenderSettings.skybox = skyboxxx;

        Cursor.visible = false;

        // query video modes
        videomode_640x480 = false;
        videomode_800x600 = false;
        videomode_1024x768 = false;
        videomode_1280x960 = false;
        videomode_1280x800 = false;
        videomode_1440x900 = false;
        videomode_1680x1050 = false;
        videomode_1600x900 = false;
        videomode_1920x1080 = false;
        // Each flag is cleared first and then set only on an exact width and height match. Modes
        // that differ only in refresh rate set the same flag again, which is harmless.
        foreach (Resolution res in Screen.resolutions)
        {
            if (res.width == 640 && res.height == 480) videomode_640x480 = true;
            if (res.width == 800 && res.height == 600) videomode_800x600 = true;
            if (res.width == 1024 && res.height == 768) videomode_1024x768 = true;
            if (res.width == 1280 && res.height == 960) videomode_1280x960 = true;
            if (res.width == 1280 && res.height == 800) videomode_1280x800 = true;
            if (res.width == 1440 && res.height == 900) videomode_1440x900 = true;
            if (res.width == 1680 && res.height == 1050) videomode_1680x1050 = true;
            if (res.width == 1600 && res.height == 900) videomode_1600x900 = true;
            if (res.width == 1920 && res.height == 1080) videomode_1920x1080 = true;
        }

        // GameObject.Find returns null when no active object has this name. GetComponent is
        // therefore only called when the object exists.
        controller_left = GameObject.Find("Menue Controller left");
        contr_left = false;
        if (controller_left != null)
        {
            VR_contr_left = controller_left.GetComponent<SteamVR_TrackedController>();
        }

        controller_right = GameObject.Find("Menue Controller right");
        contr_right = false;
        if (controller_right != null)
        {
            VR_contr_right = controller_right.GetComponent<SteamVR_TrackedController>();
        }

        // Chooses the input scheme from the two controller flags that were just assigned above.
        if (!contr_left && !contr_right) xbox_contr = true;
        else xbox_contr = false;

        // Locking keeps the hidden cursor centred in the window.
        Cursor.lockState = CursorLockMode.Locked;
    }

    private void Update()
    {
        // In Xbox mode, holding Return or pressing joystick button 0 starts the mission. Otherwise
        // Return or MENURES.contr_gripped_once does. GetKey stays true on every frame the key is
        // held, so the launch steps can repeat until the scene change takes effect.
        if ((xbox_contr && (Input.GetKey("return") || Input.GetKeyDown("joystick button 0"))) || (!xbox_contr && (Input.GetKey("return") || MENURES.contr_gripped_once)))
        {
            // Shows the second help page as the screen seen during the switch.
            MENURES.HELP_SCREEN_MESHRENDERER.material.mainTexture = MENURES.HELP_SCREEN_TEX_PAGE2;
            MENURES.HELP_SCREEN.SetActive(true);

            bool texres_fact = false;
            // The atlas light factor is halved on planet 4 without shadow calculation, or with
            // shadow calculation at sun angle 0. For example, planet 4 with shadows off gives 0.5,
            // and planet 2 with sun angle 45 gives 1.0.
            if (MENURES.current_planet == 4 && !TN_Menu.Calculate_Shadows) texres_fact = true;
            if (TN_Menu.Calculate_Shadows && TN_Menu.Calculate_Shadows_Sunangle == 0) texres_fact = true;
            TN_Menu.textureatlas_light_factor = 1.0f;
            if (texres_fact) TN_Menu.textureatlas_light_factor = 0.5f;

            // ARM modes 0 and 1 always hide the weapon model. Modes 2 and 3 hide it only when
            // contr_right is set. Every other case follows Show_Weapon_Icon.
            if (TN_Menu.VR_ARM_Mode == 0 || TN_Menu.VR_ARM_Mode == 1 || ((TN_Menu.VR_ARM_Mode == 2 || TN_Menu.VR_ARM_Mode == 3) && contr_right))
            {
                TN_Menu.Show_Weapon = false;
            }
            else
            {
                TN_Menu.Show_Weapon = TN_Menu.Show_Weapon_Icon;
            }

            if (TN_Menu.PLAY_MUSIC)
            {
                // Recomputed only when PLAY_MUSIC is on. Otherwise it keeps its previous value.
                MUSIC_AVAIL = false;

                // Maps each planet to a MUSIC_AVAIL slot: planets 0 and 4 use slot 1, planet 1
                // uses slot 4, planet 2 uses slot 3, and planet 3 uses slot 2.
                if (MENURES.current_planet == 0 || MENURES.current_planet == 4)
                {
                    if (MENURES.MUSIC_AVAIL[1] == 1) MUSIC_AVAIL = true;
                }

                if (MENURES.current_planet == 1 && MENURES.MUSIC_AVAIL[4] == 1) MUSIC_AVAIL = true;
                if (MENURES.current_planet == 2 && MENURES.MUSIC_AVAIL[3] == 1) MUSIC_AVAIL = true;
                if (MENURES.current_planet == 3 && MENURES.MUSIC_AVAIL[2] == 1) MUSIC_AVAIL = true;
            }

            // Stops the menu music only if PLAY_MUSIC_OK marks it as playing, then clears the flag
            // for the next scene.
            if (PLAY_MUSIC_OK) MENURES.tn_music_as.Stop();
            PLAY_MUSIC_OK = false;

            // Saves settings before leaving the menu and remembers the mission that was chosen.
            WriteSettings();
            last_mission = MENURES.current_mission;

            TreesDestroyed_Player = 0;
            TreesDestroyed_Enemies = 0;
            Killed_Pirate = 0;
            Killed_Captain = 0;
            Killed_Hegemony_Scout = 0;
            Killed_Hegemony_Normal = 0;
            Killed_Hegemony_Heavy = 0;
            Killed_Hegemony_Clone = 0;
            Killed_Hegemony_Clone_Mk2 = 0;
            Killed_Hegemony_Clone_Mk3 = 0;
            Killed_Drones = 0;
            Killed_Objects = 0;
            PlayerDeaths = 0;
            MissionsWon = 0;
            MissionsPlayed = 1;

            // Taken just before the scene load, so the recorded time includes the load itself.
            MissionStartTime = Time.realtimeSinceStartup;

            // The static fields set above carry over into the loaded scene, while this menu object
            // is destroyed with the current scene.
            SceneManager.LoadScene("VR_TEST_01");
        }
    }
}
