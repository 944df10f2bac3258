/*
 * Runs the menu scene through Host, one input line per frame, and checks the whole menu: which
 * data set start-up finds, mission browsing and its preview, the two settings panels, saved
 * settings and statistics, help pages, screenshot, music, camera keys, quitting and starting a
 * mission, and the resource and bitmap parsers. Look turns a world point into the mouse axis
 * values that aim the view at it. Click combines Look with Row or Header and a panel position, so
 * a test can press one texel row of a panel. Settings writes a settings file before start, and
 * private fields and methods are reached by name through Run.Get and Run.Call.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests
{
    /// <summary>
    /// Looked up again on each use, so after Run.Fresh or a new Host.Start it reads the component
    /// of the scene now running.
    /// </summary>
    static MENURES Menu => GameObject.Find("Camera Rig").GetComponent<MENURES>();

    // The mouse turns the view by 8 * speed * deltaTime degrees per unit; from the eyes at 1.5
    // this aims at a world point.
    static string Look(Vector3 at)
    {
        Vector3 d = at - new Vector3(0f, 1.5f, 0f);
        // Yaw is measured from +z toward +x. Pitch is negated, so it grows as the target drops
        // below eye level; a point at (0, 1.5, 10) gives yaw 0 and pitch 0.
        double yaw = Math.Atan2(d.x, d.z) * 180 / Math.PI, pitch = -Math.Atan2(d.y, Math.Sqrt(d.x * d.x + d.z * d.z)) * 180 / Math.PI;
        // Atan2 returns -180..180; a yaw of -90 becomes 270.
        if (yaw < 0) yaw += 360;
        // Degrees the view turns per unit of mouse axis in one frame; speed 16 at a deltaTime of
        // 0.02 gives 2.56.
        double step = 8 * Run.Get<float>(Menu, "speed") * Time.deltaTime;
        // Subtracting the current head angles leaves only the turn still needed, because the axes
        // are relative.
        yaw -= Run.Get<float>(Menu, "current_head_rotation");
        pitch -= Run.Get<float>(Menu, "current_head_neigung");
        // Invariant formatting keeps a decimal point under any culture. Mouse Y is the negated
        // pitch, since pitch here grows downward.
        return FormattableString.Invariant($"Mouse X={yaw / step},Mouse Y={-pitch / step}");
    }

    // Texel rows of the two panels: row r of the settings list, or the header above them.
    static int Row(int r) => 463 - 30 * r;
    const int Header = 490;
    /// <summary>
    /// A texel row maps to a height of 1 + ty/512 on a panel starting at y 1; Row(12) lands at
    /// about 1.201. The settings panel sits near x = -1 and the builder panel near z = -1.
    /// </summary>
    static Vector3 SettingsPanel(int ty) => new Vector3(-1f, 1f + ty / 512f, 0.1f);
    static Vector3 BuilderPanel(int ty) => new Vector3(0.1f, 1f + ty / 512f, -1f);

    static void Click(Vector3 at)
    {
        // The view is aimed in one frame and the button pressed in the next, so the press sees the
        // finished turn.
        Host.Frame(Look(at));
        Host.Frame("mouse 0");
    }

    static void Settings(params byte[] pairs)
    {
        // The file is the 8-byte tag followed by raw id/value byte pairs; Settings(0, 1) sets id 0
        // to 1.
        File.WriteAllBytes("UNIVTNSettings.uts", "UNIVTNSE"u8.ToArray().Concat(pairs).ToArray());
    }

    [Fact]
    public void Menu_starts_on_the_demo1_data_and_picks_its_files()
    {
        Run.Folder();
        // Three empty frames are enough for start-up to search the data and log what it found.
        Run.Lines("", "", "");
        Assert.Equal(Host.MenuScene, Host.Scene);
        Assert.Contains("Demo 1: Files found.", File.ReadAllText("UNIVTNStartupLog.txt"));
        Assert.Equal(MENURES.ALL_RES[5], TN_Menu.GAME_RES);
        Assert.Equal(MENURES.ALL_RES[5], TN_Menu.BASE_RES);
        Assert.Equal(MENURES.ALL_RES[6], TN_Menu.MISS_RES);
        Assert.Equal(MENURES.ALL_RES[9], TN_Menu.SOUND_RES);
        Assert.Equal(MENURES.ALL_RES[10], TN_Menu.OBJ_RES);
        Assert.Equal(MENURES.ALL_MISSIONS[0], TN_Menu.MISSION);
        // At least one title texel is fully opaque.
        Assert.Contains(Run.Get<Color32[]>(Menu, "TEX_title_orig"), c => c.a == 255);   // the title shows through the mask
    }

    [Fact]
    public void Without_data_the_menu_logs_it_and_quits()
    {
        Run.Folder(false);
        // An empty DATA folder leaves no data set to find.
        Directory.CreateDirectory("DATA");
        Run.Lines("", "");
        Assert.True(Application.quitRequested);
        Assert.Contains("At least one set of files is necessary", File.ReadAllText("UNIVTNStartupLog.txt"));
    }

    [Fact]
    public void Mission_browser_skips_missing_missions_and_shows_the_preview()
    {
        Run.Folder();
        Host.Start(false);
        Color32[] text = Run.Get<Texture2D>(Menu, "TEX_text").GetPixels32();
        // Missions 1 to 4 have no files in this folder, so space skips from 0 straight to 5. The
        // empty frames between presses make each one a new key-down.
        Host.Frame("space");
        Assert.Equal(5, MENURES.current_mission);
        Assert.Equal(MENURES.ALL_MISSIONS[5], TN_Menu.MISSION);
        Assert.NotEqual(text, Run.Get<Texture2D>(Menu, "TEX_text").GetPixels32());
        Host.Frame("");
        Host.Frame("space");
        // Space past the last available mission wraps to 0, and backspace wraps back to 5.
        Assert.Equal(0, MENURES.current_mission);
        Host.Frame("");
        Host.Frame("backspace");
        Assert.Equal(5, MENURES.current_mission);

        // The preview mesh has the terrain's heights (every 4th sample, lowest at 0), the
        // preview texture the planet's colours darkened by the stored shadow.
        float[] high = MENURES.terrain_high;
        Vector3[] mesh = Run.Get<Mesh>(Menu, "ME_preview").vertices;
        Assert.Equal(129 * 129, mesh.Length);
        Assert.True(high.Max() > high.Min());
        // Every 97th vertex is checked: its height is the terrain height less the lowest one,
        // divided by 2048.
        for (int i = 0; i < mesh.Length; i += 97) Assert.Equal((high[i] - high.Min()) / 2048f, mesh[i].y, 5);
        byte[] map = Run.Get<byte[]>(Menu, "map");
        // Bytes for texel (100, 200): 3 bytes per cell, 513 cells per row, counted from the hires
        // offset.
        int cell = Run.Get<int>(Menu, "terrain_hires_offset") + 3 * (100 + 513 * 200);
        // The low 6 bits of the first byte pick one of the 64 colours of the current planet.
        Color32 planet = MENURES.texplanetG[MENURES.current_planet * 64 + (map[cell] & 63)];
        // Shadow level 0..7 comes from bit 7 of the first byte and the low two bits of the next as
        // bits 1 and 2. Each level takes off 31, so level 7 leaves 255 - 217 = 38.
        int bright = 255 - 31 * ((map[cell] >> 7) + ((map[cell + 1] & 3) << 1));
        // Texture rows are stored bottom-up, so map row 200 is texture row 311.
        Color32 shown = Run.Get<Color32[]>(Menu, "TEX_preview_orig")[100 + 512 * (511 - 200)];
        // Only the green channel is compared: the planet green scaled by bright/256.
        Assert.Equal((byte)(bright * planet.g >> 8), shown.g);
        Assert.Equal(0, Host.Exceptions);
    }

    [Fact]
    public void Panel_clicks_cycle_settings_and_the_header_applies_them()
    {
        Run.Folder();
        Host.Start(false);
        // One click moves builder row 12 to value 2, which sets a walking speed of 24.
        Click(BuilderPanel(Row(12)));
        Assert.Equal(2, MENURES.RSB_SETTINGS_VALUE[12]);
        Assert.Equal(24f, TN_Menu.Player_Speed);
        Click(SettingsPanel(Row(10)));
        Assert.Equal(1, MENURES.GAME_SETTINGS_VALUE[10]);
        Assert.Equal(1, TN_Menu.TEX_FILTER_MODE);

        // The display row is applied by a click on the header.
        Click(SettingsPanel(Row(9)));
        Host.Frame("");
        Host.Frame("mouse 0");
        Assert.Equal(3, MENURES.GAME_SETTINGS_VALUE[9]);
        Assert.Equal(1024, Screen.width);
        Click(SettingsPanel(Header));
        Assert.Equal("1280 x 800", Screen.width + " x " + Screen.height);

        // Computed shadows rebuild the preview on a header click.
        Color32[] preview = Run.Get<Color32[]>(Menu, "TEX_preview_orig").ToArray();
        Click(BuilderPanel(Row(0)));
        Assert.True(TN_Menu.Calculate_Shadows);
        // Turning on computed shadows alone leaves the preview as it was; only the header click
        // and one more frame rebuild it.
        Assert.Equal(preview, Run.Get<Color32[]>(Menu, "TEX_preview_orig"));
        Click(BuilderPanel(Header));
        Host.Frame("");
        Assert.NotEqual(preview, Run.Get<Color32[]>(Menu, "TEX_preview_orig"));
        Assert.Equal(0, Host.Exceptions);
    }

    [Fact]
    public void A_changed_setting_is_saved_on_quit_and_read_at_the_next_start()
    {
        Run.Folder();
        Host.Start(false);
        Click(BuilderPanel(Row(13)));
        Assert.True(TN_Menu.Player_TargetAssistant);
        Host.Frame("escape");
        byte[] file = File.ReadAllBytes("UNIVTNSettings.uts");
        // 72 bytes are the 8-byte tag, 16 game pairs and 16 builder pairs. Builder id 13 sits 26
        // bytes after the 32 bytes of game pairs.
        Assert.Equal(72, file.Length);
        Assert.Equal(new byte[] { 32 + 13, 1 }, file.Skip(8 + 32 + 26).Take(2));

        // Run.Fresh before the second start, so the value can only come from the saved file.
        Run.Fresh();
        Host.Start(false);
        Assert.Equal(1, MENURES.RSB_SETTINGS_VALUE[13]);
        Assert.True(TN_Menu.Player_TargetAssistant);
    }

    [Fact]
    public void Statistics_add_the_last_mission_to_the_totals()
    {
        Run.Folder();
        // The statistics file is the tag followed by 16 Int32 totals: 0, 10, ..., 150.
        byte[] totals = new byte[72];
        "UNIVTNST"u8.ToArray().CopyTo(totals, 0);
        for (int i = 0; i < 16; i++) BitConverter.GetBytes(10 * i).CopyTo(totals, 8 + 4 * i);
        File.WriteAllBytes("UNIVTNStatistics.uts", totals);
        TN_Menu.TreesDestroyed_Player = 3;
        TN_Menu.Killed_Pirate = 2;
        TN_Menu.MissionsPlayed = 1;
        Host.Start(false);
        byte[] file = File.ReadAllBytes("UNIVTNStatistics.uts");
        Assert.Equal(0 + 3, BitConverter.ToInt32(file, 8));
        Assert.Equal(20 + 2, BitConverter.ToInt32(file, 8 + 4 * 2));
        // Slot 0 gains the 3 trees, slot 2 the 2 pirates, and slot 15 the mission played.
        Assert.Equal(150 + 1, BitConverter.ToInt32(file, 8 + 4 * 15));
        Assert.Equal(151, TN_Menu.Total_MissionsPlayed);
        // Some texel of the statistics text is drawn.
        Assert.Contains(Run.Get<Texture2D>(Menu, "TEX_debugtext_C").GetPixels32(), c => c.a > 0);
    }

    [Fact]
    public void F1_cycles_the_help_pages()
    {
        Run.Folder();
        Host.Start(false);
        foreach (string page in new[] { "HELP_SCREEN_TEX_PAGE3", "HELP_SCREEN_TEX_PAGE4", "HELP_SCREEN_TEX_PAGE5" })
        {
            // Each F1 press, followed by a release frame, shows the next page from 3 to 5; the
            // fourth press hides the help screen.
            Host.Frame("f1");
            Host.Frame("");
            Assert.True(MENURES.HELP_SCREEN.activeSelf);
            Assert.Same(Run.Get<Texture2D>(Menu, page), MENURES.HELP_SCREEN_MESHRENDERER.material.mainTexture);
        }
        Host.Frame("f1");
        Assert.False(MENURES.HELP_SCREEN.activeSelf);
    }

    [Fact]
    public void F10_writes_a_screenshot()
    {
        Run.Folder();
        Run.Lines("f10");
        string shot = Assert.Single(Directory.GetFiles(".", "UNIVTN_screenshot_*.png"));
        Assert.Matches(@"UNIVTN_screenshot_\d{4}-\d\d-\d\d_\d\d-\d\d-\d\d\.png$", shot);
        // The first four bytes of the PNG signature.
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(shot).Take(4));
    }

    [Fact]
    public void Menu_music_plays_the_wav_and_loops()
    {
        Run.Folder();
        Settings(0, 1);
        byte[] wav = File.ReadAllBytes(MENURES.ALL_MUSIC[0]);
        Host.Start(false);
        Assert.True(TN_Menu.PLAY_MUSIC_OK);
        AudioClip clip = MENURES.tn_music_as.clip;
        // With a 44-byte header and one byte per sample, the clip holds length - 44 samples.
        Assert.Equal(wav.Length - 44, clip.samples);
        // Samples are unsigned 8-bit values centred on 127 and scaled by 1/128; byte 255 gives
        // 1.0.
        Assert.Equal((wav[44 + 100] - 127) / 128f, clip.data[100]);
        Assert.True(MENURES.tn_music_as.playing);
        // One clip length plus two frames is enough to pass the end once, so a playCount of 2
        // shows the clip looped.
        int frames = (int)(clip.length / Time.deltaTime) + 2;
        for (int i = 0; i < frames; i++) Host.Frame("");
        Assert.Equal(2, MENURES.tn_music_as.playCount);
    }

    [Fact]
    public void A_broken_music_file_is_logged()
    {
        Run.Folder();
        Settings(0, 1);
        // 100 zero bytes are not a readable wav.
        File.WriteAllBytes(MENURES.ALL_MUSIC[0], new byte[100]);
        Host.Start(false);
        Assert.False(TN_Menu.PLAY_MUSIC_OK);
        Assert.Contains("ERROR reading wav-file: " + MENURES.ALL_MUSIC[0], File.ReadAllText("UNIVTNStartupLog.txt"));
    }

    [Fact]
    public void Mouse_turns_keys_move_recentre_and_turn_the_preview()
    {
        Run.Folder();
        Host.Start(false);
        Transform rig = GameObject.Find("Camera Rig").transform;
        Host.Frame("Mouse Y=-1000");
        // A large negative Mouse Y pitches the view down and stops at 88 degrees.
        Assert.Equal(-Math.Sin(88 * Math.PI / 180), rig.forward.y, 4);
        Host.Frame("Mouse Y=60,Vertical=1");
        Assert.True(rig.position.x > 0f);
        Host.Frame("c");
        // C puts the rig back at eye height 1.5 over the origin, facing +x.
        Assert.Equal(new Vector3(0f, 1.5f, 0f), rig.position);
        Assert.Equal(1f, rig.forward.x, 4);
        Transform preview = GameObject.Find("GO_Preview").transform;
        Vector3 before = preview.forward;
        Host.Frame("e");
        Assert.NotEqual(before, preview.forward);
    }

    [Fact]
    public void Escape_saves_the_settings_and_quits()
    {
        Run.Folder();
        Run.Lines("escape", "", "");
        Assert.True(Application.quitRequested);
        // Time.time equals one deltaTime, so only one frame's time passed.
        Assert.Equal(Time.deltaTime, Time.time, 5);
        Assert.Equal(72, new FileInfo("UNIVTNSettings.uts").Length);
    }

    [Fact]
    public void Return_shows_the_loading_page_resets_the_counters_and_starts_the_mission()
    {
        Run.Folder();
        TN_Menu.Killed_Drones = 4;
        TN_Menu.MissionsWon = 1;
        Host.Start(false);
        Host.Frame("return");
        Assert.Same(MENURES.HELP_SCREEN_TEX_PAGE2, MENURES.HELP_SCREEN_MESHRENDERER.material.mainTexture);
        Assert.True(MENURES.HELP_SCREEN.activeSelf);
        // Starting a mission saves the settings as well.
        Assert.True(File.Exists("UNIVTNSettings.uts"));
        Assert.Equal(0, TN_Menu.Killed_Drones);
        Assert.Equal(0, TN_Menu.MissionsWon);
        Assert.Equal(1, TN_Menu.MissionsPlayed);
        Assert.Equal(Host.GameScene, Host.Scene);
    }

    [Fact]
    public void Resource_index_holds_chunks_and_their_sub_entries()
    {
        Run.Folder();
        Host.Start(false);
        byte[] res = new byte[200];
        // Offset 124 holds 128, where the index starts: a 16-bit count of 2, then the data start
        // 156, then 10-byte entries from 134.
        BitConverter.GetBytes(128).CopyTo(res, 124);
        BitConverter.GetBytes((short)2).CopyTo(res, 128);
        BitConverter.GetBytes(156).CopyTo(res, 130);
        res[134] = 7; res[140] = 5;                    // id 7, type 0, 5 bytes at 156
        res[144] = 9; res[149] = 2; res[150] = 28;     // id 9, type 2, 28 bytes at 164 (aligned)
        // The type 2 chunk at 164 has its own table: a count of 2, then offsets 16 and 20 and the
        // end 28, all relative to 164.
        res[164] = 2; res[166] = 16; res[170] = 20; res[174] = 28;
        Run.Call(Menu, "parse_res", res);
        int[] adr = Run.Get<int[]>(Menu, "idx_adr"), len = Run.Get<int[]>(Menu, "idx_len"), num = Run.Get<int[]>(Menu, "idx_num");
        Assert.Equal(4, Run.Get<int>(Menu, "idx_max"));
        // The second chunk follows 5 bytes after 156 and is rounded up from 161 to 164. Each
        // sub-entry's length is the gap to the next offset: 20 - 16 = 4 and 28 - 20 = 8.
        Assert.Equal(new[] { 156, 164, 180, 184 }, adr.Take(4));
        Assert.Equal(new[] { 5, 28, 4, 8 }, len.Take(4));
        Assert.Equal(new[] { 0, 0, 1, 2 }, num.Take(4));
        Assert.Equal(1, Run.Call(Menu, "find_chunkid", 9));
        // Id 9 is found at index 1; the absent id 8 yields 0.
        Assert.Equal(0, Run.Call(Menu, "find_chunkid", 8));
    }

    [Fact]
    public void Bitmaps_decode_raw_and_run_length_pixels()
    {
        MENURES menu = new GameObject().AddComponent<MENURES>();
        MENURES.texpalette = new Color32[256];
        MENURES.texpalette[17] = new Color32(1, 2, 3, 255);
        byte[] raw = new byte[40];
        // Byte 4 is the type (2 raw), bytes 8 and 10 are the width 2 and height 1, and pixel
        // indices start at byte 28.
        raw[4] = 2; raw[8] = 2; raw[10] = 1; raw[28] = 17;
        Color32[] pixels = (Color32[])Run.Call(menu, "extract_bitmap_with_palette", 0, raw);
        Assert.Equal(new[] { new Color32(1, 2, 3, 255), new Color32(0, 0, 0, 0) }, pixels);

        // 3x3: a fill of 3, a literal of 2, a skip of 3, the end mark, then 7 bytes and the palette.
        byte[] rle = new byte[28 + 12 + 7 + 768];
        rle[4] = 4; rle[8] = 3; rle[10] = 3;
        new byte[] { 0, 3, 5, 2, 7, 8, 0x83, 0x80, 0, 0 }.CopyTo(rle, 28);
        // Each colour's red is its index and its green is 100, so a decoded pixel shows which
        // index it came from.
        foreach (int c in new[] { 5, 7, 8 }) { rle[45 + 3 * c] = (byte)c; rle[46 + 3 * c] = 100; }
        pixels = (Color32[])Run.Call(menu, "extract_bitmap_with_palette", 0, rle);
        Color32 p5 = new Color32(5, 100, 0, 255), p7 = new Color32(7, 100, 0, 255), p8 = new Color32(8, 100, 0, 255), none = new Color32();
        // 3 fill, 2 literal and 3 skipped pixels cover 8 of the 9; the end mark leaves the ninth
        // empty as well.
        Assert.Equal(new[] { p5, p5, p5, p7, p8, none, none, none, none }, pixels);
    }

    [Fact]
    public void Settings_file_sets_game_ids_0_to_15_and_builder_ids_from_32()
    {
        Run.Folder();
        // Id 44 is builder 12 at value 4, giving speed 36 where value 2 gave 24. Id 63 is builder
        // 31.
        Settings(3, 2, 32 + 12, 4, 32 + 31, 1, 20, 1);
        Host.Start(false);
        Assert.Equal(2, MENURES.GAME_SETTINGS_VALUE[3]);
        Assert.Equal(4, MENURES.RSB_SETTINGS_VALUE[12]);
        Assert.Equal(36f, TN_Menu.Player_Speed);
        Assert.Equal(1, MENURES.RSB_SETTINGS_VALUE[31]);
        // The pair 20, 1 sets no builder value: builder slots 16 to 30 stay zero.
        Assert.Equal(new int[15], MENURES.RSB_SETTINGS_VALUE.Skip(16).Take(15));
    }

    // Demo 1 alone is the stand-in data set (the start-up test).
    [Theory]
    [InlineData("demo 2")]
    [InlineData("full")]
    public void Data_sets_are_found_by_their_files(string set)
    {
        Run.Folder();
        // File.Copy throws if a target already exists, so each target is copied only once.
        void Copy(string from, params string[] to) { foreach (string f in to) File.Copy(from, f); }
        if (set == "demo 2")
        {
            Copy(MENURES.ALL_MISSIONS[0], MENURES.ALL_MISSIONS[1..4]);
            Copy(MENURES.ALL_MAPS[0], MENURES.ALL_MAPS[1..4]);
            Copy(MENURES.ALL_SKYS[0], MENURES.ALL_SKYS[5]);
            Copy(MENURES.ALL_PLNTS[0], MENURES.ALL_PLNTS[4]);
            Copy(MENURES.ALL_RES[5], MENURES.ALL_RES[7]);
            Copy(MENURES.ALL_RES[6], MENURES.ALL_RES[8]);
            // Removing ALL_RES[6] leaves demo 1 incomplete, so only demo 2 remains.
            File.Delete(MENURES.ALL_RES[6]);
        }
        if (set == "full")
        {
            Copy(MENURES.ALL_MISSIONS[0], MENURES.ALL_MISSIONS[6..]);
            Copy(MENURES.ALL_MISSIONS[0], MENURES.ALL_MISSIONS[4]);
            Copy(MENURES.ALL_MAPS[0], MENURES.ALL_MAPS[4..]);
            Copy(MENURES.ALL_SKYS[0], MENURES.ALL_SKYS[1..]);
            Copy(MENURES.ALL_PLNTS[0], MENURES.ALL_PLNTS[1..]);
            Copy(MENURES.ALL_RES[5], MENURES.ALL_RES[0..5]);
        }
        Host.Start(false);
        Assert.Equal(set == "full", Run.Get<bool>(typeof(MENURES), "RES_DEMO1_AVAIL"));
        Assert.Equal(set == "demo 2", Run.Get<bool>(typeof(MENURES), "RES_DEMO2_AVAIL"));
        Assert.Equal(set == "full", Run.Get<bool>(typeof(MENURES), "RES_FULL_AVAIL"));
        // The full set takes its game resource from ALL_RES[1]; demo 2 takes ALL_RES[7].
        Assert.Equal(set == "full" ? MENURES.ALL_RES[1] : MENURES.ALL_RES[7], TN_Menu.GAME_RES);
    }
}
