using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Player, weapons and HUD, each played from the start through Player's scenes, then the rules
// they rest on.
public class PlayerTests
{
    static Vector3 Rig => PlayerMovement.MY_RIG.transform.position;
    static float Ground => PrepareTerrain.READ_HIGH(Rig.x, Rig.z);
    static float Flat(Vector3 a, Vector3 b) => Mathf.Sqrt((a.x - b.x) * (a.x - b.x) + (a.z - b.z) * (a.z - b.z));
    static Vector3 Up(Vector3 p, float y) => p + new Vector3(0f, y, 0f);
    static Color32 Pixel(Texture t, int x, int y) => ((Texture2D)t).GetPixel(x, y);
    static Texture Tex(string name) => GameObject.Find(name).GetComponent<MeshRenderer>().material.mainTexture;

    // A fresh mission with the given settings file pairs (id, value; builder ids from 32) on top
    // of the FPS display off (it repaints 512x512 a frame), then frames until the player has landed.
    static void Start(params byte[] settings)
    {
        Run.Folder();
        File.WriteAllBytes("UNIVTNSettings.uts", "UNIVTNSE"u8.ToArray().Concat(new byte[] { 15, 0 }).Concat(settings).ToArray());
        Host.Start(false);
        Host.Frame("return");
        Frames("", 15);
    }

    static void Frames(string line, int n)
    {
        for (int i = 0; i < n; i++) Host.Frame(line);
    }

    static void Until(Func<bool> done, string line = "")
    {
        for (int i = 0; i < 500 && !done(); i++) Host.Frame(line);
    }

    // One frame of mouse movement that turns the view onto the point (8 * turn speed * dt degrees
    // per unit of axis), with the given keys held.
    static void Face(Vector3 p, string keys = "")
    {
        Vector3 f = Camera.main.transform.forward, d = p - Camera.main.transform.position;
        float k = 8f * PlayerMovement.turn_speed * Time.deltaTime, rad = 180f / Mathf.PI;
        float yaw = (Mathf.Atan2(d.x, d.z) - Mathf.Atan2(f.x, f.z)) * rad;
        float pitch = ((float)Math.Asin(-f.y) + Mathf.Atan2(d.y, Mathf.Sqrt(d.x * d.x + d.z * d.z))) * rad;
        Host.Frame(FormattableString.Invariant($"Mouse X={yaw / k},Mouse Y={pitch / k},{keys}"));
    }

    // Player sound slots started this frame (4/5 steps, 8/9 steps in water, 10 landing, ...).
    static int[] Started() => PlayerMovement.SpielerSound_aud.Select((s, i) => (slot: Array.IndexOf(PlayerMovement.SpielerSound_clip, s.clip), i))
        .Where(p => p.slot >= 0 && PlayerMovement.SpielerSound_nexttime[p.i] == Time.time + PlayerMovement.SpielerSound_clip_length[p.slot])
        .Select(p => p.slot).ToArray();

    static readonly List<int> Heard = new List<int>();

    // Turns to the point and walks at it, keeping the sounds heard; returns the highest the rig
    // rose above standing height (a bounce).
    static float Walk(Vector3 p, int frames)
    {
        Face(p);
        Heard.Clear();
        float up = 0f;
        for (int i = 0; i < frames; i++)
        {
            Host.Frame("Vertical=1");
            Heard.AddRange(Started());
            up = Math.Max(up, Rig.y - Ground - 2f);
        }
        return up;
    }

    static int[] Steps() => new[] { 4, 5, 8, 9 }.Where(Heard.Contains).ToArray();

    [Fact]
    public void Walking_moves_along_the_view_on_the_ground_bounces_off_objects_and_trees_and_splashes_in_water()
    {
        Start(44, 5);   // walking speed 60 on concrete
        Vector3 a = Rig;
        Host.Frame("Vertical=1");
        Assert.Equal(a.z + 60f * Time.deltaTime, Rig.z, 3);
        Assert.Equal(a.x, Rig.x, 3);
        Assert.Equal(Ground + 2f, Rig.y, 3);
        Host.Frame("Horizontal=1");
        Assert.Equal(a.x + 60f * Time.deltaTime, Rig.x, 3);
        Host.Frame("Mouse X=1");   // yaw + 8 x turn speed 16 x dt
        Assert.Equal(Mathf.Sin(8f * 16f * Time.deltaTime * Mathf.PI / 180f), Camera.main.transform.forward.x, 4);

        Vector3 box = (Enemies.MISS_OBJ_AABB_min[0] + Enemies.MISS_OBJ_AABB_max[0]) / 2f;
        Assert.True(Walk(box, 60) > 0.2f);   // bounced, and held at the box
        Assert.True(Flat(Rig, box) < 10f);
        Assert.Equal(new[] { 4, 5 }, Steps());

        int[] cells = Enumerable.Range(0, 512 * 512).ToArray();
        Vector3 Cell(int c) => new Vector3(c / 512 * 6 + 1539, 0f, c % 512 * 6 + 1539);
        Vector3 water = Cell(cells.Where(c => RES.terrain_tex[c % 512 + 256 + (c / 512 + 256) * 1025] < 4).OrderBy(c => Flat(Rig, Cell(c))).First());
        Walk(water, (int)(Flat(Rig, water) / 1.2f) + 30);
        Walk(water + 0.2f * (water - a), 20);   // on into the lake
        Assert.Equal(new[] { 8, 9 }, Steps());

        int t = cells.Where(c => RES.tile_map_tex[c] < 255 && RES.tile_map_size[c].x >= 1f).OrderBy(c => Flat(Rig, RES.tile_map_pos[c])).First();
        Assert.True(Walk(RES.tile_map_pos[t], (int)(Flat(Rig, RES.tile_map_pos[t]) / 1.2f) + 10) > 0.2f);   // the nearest tree
        Assert.True(Flat(Rig, RES.tile_map_pos[t]) < 10f);
        Assert.Equal(0, Host.Exceptions);
    }

    [Fact]
    public void Jump_jets_lift_the_player_keep_thrusting_while_space_is_held_and_land_with_a_sound()
    {
        Start();
        float ground = Ground;
        Host.Frame("space");
        Assert.True(GameObject.Find("PS_JumpJet").GetComponent<ParticleSystem>().playing);
        Frames("space", 20);
        float last = Rig.y;
        Host.Frame("space");
        Assert.True(Rig.y > last && Rig.y > ground + 10f);   // still climbing: a single push peaks at 10 frames
        Until(() => Rig.y < Ground + 2.001f);
        Assert.Equal(Ground + 2f, Rig.y, 3);
        Assert.Contains(10, Started());

        Host.Frame("XboxLeftTrigger=1");   // one pull of the gamepad trigger: one jump, then down again
        Assert.True(Rig.y > Ground + 2.1f);
        Frames("", 60);
        Assert.Equal(Ground + 2f, Rig.y, 3);
        Assert.Equal(0, Host.Exceptions);
    }

    [Fact]
    public void Weapons_switch_with_1_and_the_beam_hits_an_enemy_until_it_dies_and_fells_a_tree()
    {
        Start(44, 5);   // walking speed 60
        Host.Frame("1");
        Assert.Equal(1, PlayerMovement.PlayerWeaponSelected);
        Assert.Equal(140f * 140f, PlayerMovement.PlayerWeaponRange);
        Assert.Equal(4f, PlayerMovement.PlayerWeaponDamage);
        Until(() => PlayerMovement.PlayerWeaponEnergyState != 2);

        Face(Up(Enemies.Enemy_pos[0], 1.8f), "mouse 0");
        Assert.NotNull(GameObject.Find("GO_SpielerSchuss"));
        Assert.Equal(16f, Enemies.Enemy_health[0]);
        Frames("mouse 0", 4);
        Assert.Equal(0f, Enemies.Enemy_health[0]);
        Assert.False(Enemies.GO_enemy[0].activeSelf);
        Assert.Equal(1, TN_Menu.Killed_Pirate);
        Assert.Equal(Enemies.Enemy_pos[0], GameObject.Find("GO_explosion").transform.position);
        Host.Frame("");
        Assert.Null(GameObject.Find("GO_SpielerSchuss"));

        int t = Enumerable.Range(0, 512 * 512).Where(c => RES.tile_map_tex[c] < 255 && RES.tile_map_size[c].x >= 1f)
            .OrderBy(c => Flat(Rig, RES.tile_map_pos[c])).First();
        Vector3 tree = RES.tile_map_pos[t];
        Face(tree);
        Until(() => Flat(Rig, tree) < 100f, "Vertical=1");
        Face(Up(tree, RES.tile_map_size[t].y / 2f), "mouse 0");
        Assert.Equal(255, RES.tile_map_tex[t]);
        Vector2[] uv = PrepareTrees.ME_treesD[(t % 512) / 64 + 8 * (t / 512 / 64)].uv;
        Assert.All(uv.Skip(RES.tile_map_index[t] * 8).Take(8), v => Assert.True(v.x == 0f && v.y == 0f));
        Assert.Equal(1, TN_Menu.TreesDestroyed_Player);
        Assert.Equal(tree, GameObject.Find("GO_explosion").transform.position);
        Assert.Equal(0, Host.Exceptions);
    }

    [Fact]
    public void Mouse_1_focuses_the_enemy_ahead_the_panel_shows_it_and_the_assistant_aims_the_shots()
    {
        Start(45, 1);   // target assistant on
        Face(Enemies.Enemy_pos[0], "mouse 1");
        Assert.Equal(0, Enemies.Enemy_Focus_id);
        GameObject panel = GameObject.Find("HUDENEMY");
        Assert.True(Flat(panel.transform.position, Enemies.Enemy_pos[0]) < 3f);
        Texture tex = panel.GetComponent<RawImage>().texture;
        Assert.Equal((Color32)Color.yellow, Pixel(tex, 0, 0));   // frame: inside weapon range
        Color32[] all = ((Texture2D)tex).mips[0];
        Assert.Contains((Color32)Color.white, all);   // type
        Assert.Contains((Color32)Color.red, all);     // health

        Face(Rig + Rig - Enemies.Enemy_pos[0], "mouse 0");   // turned away: the assistant aims
        Frames("mouse 0", 4);
        Assert.Equal(15f, Enemies.Enemy_health[0]);
        Assert.Equal(0, Host.Exceptions);
    }

    [Fact]
    public void M_shows_the_map_with_enemies_the_sensor_ellipse_the_player_arrow_the_count_and_the_boxes()
    {
        Start();
        Face(Up(Enemies.Enemy_pos[0], 1.8f), "mouse 0");
        Frames("mouse 0", 20);
        Host.Frame("m");
        Texture map = GameObject.Find("HUDMAP").GetComponent<RawImage>().texture;
        Vector2 At(Vector3 w) => new Vector2((int)(w.z / 6f) - 256, 511 - ((int)(w.x / 6f) - 256));
        Color32 Map(Vector3 w, int dx = 0, int dy = 0) => Pixel(map, (int)At(w).x + dx, (int)At(w).y + dy);
        int cell = (int)(Rig.z / 6f) + 20 + ((int)(Rig.x / 6f) + 20) * 1025;
        Color32 planet = RES.texplanetE[16 * RES.terrain_tex[cell]];
        float shade = RES.terrain_shadow[cell] / 255f;
        Assert.Equal((Color32)new Color(shade * planet.r / 255f, shade * planet.g / 255f, shade * planet.b / 255f), Map(Rig + new Vector3(120f, 0f, 120f)));
        Assert.Equal((Color32)Color.black, Map(Enemies.Enemy_pos[0]));          // dead: x
        for (int k = 1; k < 4; k++) Assert.Equal((Color32)Color.yellow, Map(Enemies.Enemy_pos[k]));   // alive, in sensor range: +
        Assert.Equal((Color32)Color.white, Map(Rig));
        Assert.Equal((Color32)Color.gray, Map(Rig, PlayerMovement.PlayerSensorRangePIX));
        Vector3 v = new Vector3(Camera.main.transform.forward.z, -Camera.main.transform.forward.x, 0f).normalized;
        Assert.Equal((Color32)Color.white, Pixel(map, (int)(At(Rig).x + 6f * v.x), (int)(At(Rig).y + 6f * v.y)));   // arrow
        Assert.Contains((Color32)Color.yellow, ((Texture2D)map).mips[0].Skip(512 * 11).Take(512 * 16));   // Enemies alive = 3 / 4
        for (int b = 0; b < Enemies.Enemy_Buckets_used; b++)
            Assert.Equal((Color32)Color.blue, Map(new Vector3(Enemies.Enemy_Bucket[b].x, 0f, Enemies.Enemy_Bucket[b].y), 3, 3));
        Vector3 box = Enemies.MISS_OBJ_AABB_min[0];   // the object's cell, not a row off
        Assert.Equal((Color32)Color.grey, Map(box));
        Assert.NotEqual((Color32)Color.grey, Map(box, 0, 1));
        Assert.Equal(0, Host.Exceptions);
    }

    [Fact]
    public void H_shows_the_helmet_with_the_map_window_around_the_player_and_the_weapon_picture()
    {
        Start();
        Host.Frame("h");
        Texture helm = Tex("GO_HUDSPHERE");
        Assert.Equal((Color32)Color.white, Pixel(helm, 256, 198));   // the player's cross, mid window
        Color32 W(int s, int x, int y) { Color32 c = RES.helm_tex[s][(y + 6) * RES.helm_tex_sx[s] + x]; c.a = 255; return c; }
        for (int x = 0; x < RES.helm_tex_sx[0]; x += 7)
            for (int y = 0; y < 100; y += 9) Assert.Equal(W(0, x, y), Pixel(helm, 359 + x, 236 - y));
        Host.Frame("1");
        Color c1 = W(1, 50, 50);
        Assert.Equal((Color32)new Color(c1.r * 0.5f, c1.g * 0.5f, c1.b * 0.5f), Pixel(helm, 409, 186));   // dimmed while switching
        Host.Frame("h");
        Assert.Null(GameObject.Find("GO_HUDSPHERE"));
        Assert.Equal(0, Host.Exceptions);
    }

    [Fact]
    public void Hud_icons_show_compass_ticks_health_weapon_and_energy()
    {
        Start(5, 4);   // no arms: the weapon icon shows
        Texture compass = Tex("GO_HUDKOMPASS");
        int near = (int)(Enemies.Enemy_Angle[0] * 512), far = (int)(Enemies.Enemy_Angle[3] * 512);
        Assert.Equal((Color32)Color.red, Pixel(compass, near, 0));   // in weapon range: full tick
        Assert.Equal((Color32)Color.red, Pixel(compass, far, 5));    // in sensor range: short tick
        Assert.NotEqual((Color32)Color.red, Pixel(compass, far, 0));

        PlayerMovement.PlayerHealth = 40f;
        Host.Frame("1");
        Vector2[] health = GameObject.Find("GO_HUDHEALTH").GetComponent<MeshFilter>().mesh.uv;
        Assert.Equal(new Vector2(0.25f, 0.25f), health[0]);
        Assert.Equal(new Vector2(0.5f, 0.5f), health[2]);
        Assert.NotNull(GameObject.Find("GO_HUDWEAPON"));
        Assert.Equal(0.58f, HUDMapDisplay.HUDWEAPON_MESH.uv[0].x, 5);   // weapon 2, upper band while switching
        Assert.Equal(0.95f, HUDMapDisplay.HUDWEAPON_MESH.uv[0].y, 5);
        Until(() => PlayerMovement.PlayerWeaponEnergyState != 2);
        Assert.Equal(0.08f, HUDMapDisplay.HUDWEAPON_MESH.uv[2].y, 5);   // lower band once ready
        Assert.NotNull(GameObject.Find("GO_HUDENERGY"));
        Assert.Equal(0, Host.Exceptions);
    }

    [Fact]
    public void F1_cycles_the_help_pages_and_the_debug_page_shows_fps_and_speed()
    {
        Start(15, 1);   // FPS display on
        Assert.Equal(1, HUDMapDisplay.PLAY_HELP_SCREEN_aktiv);
        Texture2D debug = HUDMapDisplay.PLAY_HELP_SCREEN_TEX_PAGE2;
        Assert.Same(debug, HUDMapDisplay.PLAY_HELP_SCREEN_MESHRENDERER.material.mainTexture);
        Color32[] still = (Color32[])debug.mips[0].Clone();
        Frames("Vertical=1", 20);
        Color32[] walking = (Color32[])debug.mips[0].Clone();
        bool Changed(int x0, int x1) => Enumerable.Range(0, 512 * 120).Any(i => i % 512 >= x0 && i % 512 < x1 && !still[i].Equals(walking[i]));
        Assert.True(Changed(0, 256) && Changed(448, 512));   // Speed: 0 -> 43 km/h, FPS: 0 -> 50
        Texture[] pages = new Texture[4];
        for (int i = 0; i < 4; i++)
        {
            Host.Frame("");
            Host.Frame("f1");
            Assert.Equal(i < 3 ? i + 2 : -1, HUDMapDisplay.PLAY_HELP_SCREEN_aktiv);
            pages[i] = HUDMapDisplay.PLAY_HELP_SCREEN_MESHRENDERER.material.mainTexture;
        }
        Assert.Equal(3, pages.Take(3).Distinct().Count());
        Assert.DoesNotContain(debug, pages.Take(3));
        Assert.Null(GameObject.Find("GO_PLAY_HELP_SCREEN"));
        Host.Frame("");
        Assert.Equal(1, HUDMapDisplay.PLAY_HELP_SCREEN_aktiv);
        Assert.Equal(0, Host.Exceptions);
    }

    [Fact]
    public void Game_music_plays_the_planets_wav_and_loops_and_a_broken_wav_is_logged()
    {
        Start(0, 1);   // music on
        AudioSource music = GameObject.Find("Camera (ears)").components.OfType<AudioSource>().Single(a => a.clip != null && a.clip.name == "TN_Music");
        Assert.True(music.playing);
        Assert.Equal(2, music.clip.channels);   // DATA/MUSIC1.WAV: 1 s of stereo
        Frames("", 30);
        Assert.Equal(1, music.playCount);
        Frames("", 10);
        Assert.Equal(2, music.playCount);

        byte[] wav = File.ReadAllBytes("DATA/MUSIC1.WAV");
        wav[0] = (byte)'X';
        File.WriteAllBytes("DATA/MUSIC1.WAV", wav);
        Host.Start(false);
        Host.Frame("return");
        Assert.False(TN_Menu.PLAY_MUSIC_OK);
        Assert.Contains("ERROR reading wav-file: DATA/MUSIC1.WAV", File.ReadAllText("UNIVTNStartupLog.txt"));
        Assert.Equal(0, Host.Exceptions);
    }

    // Rules the play above rests on.

    // The slope factor of a walk axis on a ramp rising `rise` per 6-unit cell along x, probed one
    // frame step ahead: uphill 1/(1+slope) squared, downhill 1-slope up to 1.5, 1 on concrete, 0.5
    // in water; the axis keeps its sign (backing up a hill is slowed too).
    [Theory]
    [InlineData(6f, 1f, 1f, false, false, 0.25f)]
    [InlineData(6f, -1f, -1f, false, false, -0.25f)]
    [InlineData(1.8f, -1f, 1f, false, false, 1.3f)]
    [InlineData(6f, -1f, 1f, false, false, 1.5f)]
    [InlineData(6f, 1f, 1f, true, false, 1f)]
    [InlineData(6f, 1f, 1f, false, true, 0.5f)]
    public void Slope_factor_slows_uphill_speeds_up_downhill_and_is_fixed_on_concrete_and_in_water(float rise, float dir, float axis, bool concrete, bool water, float factor)
    {
        Run.Folder(false);
        RES.terrain_high = new float[1025 * 1025];
        for (int i = 0; i < RES.terrain_high.Length; i++) RES.terrain_high[i] = rise * (i / 1025);
        PlayerMovement.speed = 12f;
        TN_Menu.Walk_on_Congrete = concrete;
        PlayerMovement player = new GameObject("[CameraRig]").AddComponent<PlayerMovement>();
        BindingFlags own = BindingFlags.Instance | BindingFlags.NonPublic;
        typeof(PlayerMovement).GetField("walking_on_water", own).SetValue(player, water);
        Vector3 at = new Vector3(33f, PrepareTerrain.READ_HIGH(33f, 33f) + PlayerMovement.hi_add_devel, 33f);
        object bk = typeof(PlayerMovement).GetMethod("calc_bodenkoeffizient", own).Invoke(player, new object[] { at, new Vector3(dir, 0f, 0f), axis, false });
        Assert.Equal(factor, (float)bk, 4);
    }

    // Energy regains 0.5 a frame and a shot costs the fire rate a frame; below 0 the weapon is
    // drained (0) until energy passes 25; a switch (2) blocks shots and switches until its sound
    // ends, then the weapon is ready (1) or drained (0) by the same limit.
    [Fact]
    public void Weapon_energy_drains_to_a_dead_weapon_recharges_past_25_and_a_switch_blocks_until_its_end()
    {
        Start(43, 0);   // energy and fuel limited
        PlayerMovement.PlayerWeaponEnergy = 0.1f;
        Host.Frame("mouse 0");
        Assert.Equal(0f, PlayerMovement.PlayerWeaponEnergy);
        Assert.Equal(0, PlayerMovement.PlayerWeaponEnergyState);
        Frames("mouse 0", 50);
        Assert.Null(GameObject.Find("GO_SpielerSchuss"));
        Assert.Equal(25f, PlayerMovement.PlayerWeaponEnergy, 3);
        Assert.Equal(0, PlayerMovement.PlayerWeaponEnergyState);
        Host.Frame("mouse 0");
        Assert.Equal(1, PlayerMovement.PlayerWeaponEnergyState);
        Assert.NotNull(GameObject.Find("GO_SpielerSchuss"));
        Assert.Equal(25.5f - 0.65f, PlayerMovement.PlayerWeaponEnergy, 3);

        Host.Frame("1");
        Assert.Equal(2, PlayerMovement.PlayerWeaponEnergyState);
        Host.Frame("mouse 0");
        Assert.Null(GameObject.Find("GO_SpielerSchuss"));
        Host.Frame("1");
        Assert.Equal(1, PlayerMovement.PlayerWeaponSelected);
        PlayerMovement.PlayerWeaponEnergy = 10f;
        Until(() => PlayerMovement.PlayerWeaponEnergyState != 2);
        Assert.Equal(0, PlayerMovement.PlayerWeaponEnergyState);
        Assert.Equal(0, Host.Exceptions);
    }

    // Mission 0's enemies stand at their cells on the ground, turned to the camera wherever it
    // goes; a killed one hides, and the explosion shows at it for about a second.
    [Fact]
    public void Enemies_stand_as_sprites_facing_the_camera_and_a_killed_one_explodes()
    {
        Start();
        (int a, int b)[] cells = { (8, 6), (-25, 30), (-28, 34), (35, -30) };   // from the drop point, cell 256 + 256
        for (int turn = 0; turn < 2; turn++)
        {
            for (int k = 0; k < 4; k++)
            {
                Transform sprite = Enemies.GO_enemy[k].transform;
                float x = 6f * (512 + cells[k].b), z = 6f * (512 + cells[k].a);
                Assert.Equal(new Vector3(x, PrepareTerrain.READ_HIGH(x, z), z), sprite.position);
                Assert.NotNull(sprite.GetComponent<BillboardSprite>());
                Vector3 away = sprite.position - Camera.main.transform.position;
                away.y = 0f;
                Assert.True(Vector3.Dot(sprite.forward, away.normalized) > 0.9999f);
            }
            Frames("Vertical=1,Mouse X=0.5", 30);
        }
        Face(Up(Enemies.Enemy_pos[0], 1.8f));
        Until(() => Enemies.Enemy_health[0] < 1f, "mouse 0");
        Assert.False(Enemies.GO_enemy[0].activeSelf);
        Transform explosion = GameObject.Find("GO_explosion").transform;
        Assert.Equal(Enemies.Enemy_pos[0], explosion.position);
        Frames("", 45);
        Assert.True(explosion.gameObject.activeSelf);
        Frames("", 10);
        Assert.False(explosion.gameObject.activeSelf);
        Assert.Equal(0, Host.Exceptions);
    }

    // The beam looks for trees only on the tree map (cells 256..767): toward the map's edge it is
    // still drawn, past the edge, and throws nothing.
    [Fact]
    public void A_beam_toward_the_edge_of_the_map_is_drawn_past_it()
    {
        Start();
        PlayerMovement.MY_RIG.transform.position = new Vector3(4560f, PrepareTerrain.READ_HIGH(4560f, 2736f) + 2f, 2736f);
        Host.Frame("");
        Face(Camera.main.transform.position + new Vector3(100f, 0f, 0f), "mouse 0");
        Assert.True(GameObject.Find("GO_SpielerSchuss").GetComponent<MeshFilter>().mesh.vertices[1].x > 4608f);
        Assert.Equal(0, Host.Exceptions);
    }

    // A take-off costs 10 energy: a press with less leaves the player on the ground, also where
    // the ground is lower than at the last take-off.
    [Fact]
    public void A_jump_press_without_the_energy_for_a_take_off_stays_on_the_ground()
    {
        Start(43, 0);   // energy and fuel limited
        float dropped = Ground;
        Vector3[] around = { Rig + new Vector3(40f, 0f, 0f), Rig - new Vector3(40f, 0f, 0f), Rig + new Vector3(0f, 0f, 40f), Rig - new Vector3(0f, 0f, 40f) };
        Walk(around.OrderBy(p => PrepareTerrain.READ_HIGH(p.x, p.z)).First(), 30);
        Assert.True(Ground < dropped - 0.1f);
        PlayerMovement.PlayerWeaponEnergy = 5f;
        Host.Frame("space");
        Assert.Equal(Ground + 2f, Rig.y, 3);
        Assert.Equal(0, Host.Exceptions);
    }

    // `t` takes the next living enemy after the focus within 60 degrees of the view: within weapon
    // range when one there is that close, else within 360; none gives -1; past 360 the focus drops.
    [Fact]
    public void Target_search_keeps_to_weapon_range_when_it_can_then_360_takes_the_next_and_drops_far_ones()
    {
        Start(44, 5);   // walking speed 60
        Vector3 e0 = Enemies.Enemy_pos[0], e3 = Enemies.Enemy_pos[3];
        Face(Rig + (e0 - Rig).normalized + (e3 - Rig).normalized, "t");   // both ahead: 60 and 200 away
        Assert.Equal(0, Enemies.Enemy_Focus_id);
        Host.Frame("");
        Host.Frame("t");
        Assert.Equal(0, Enemies.Enemy_Focus_id);
        Host.Frame("");
        Face(e3, "t");
        Assert.Equal(3, Enemies.Enemy_Focus_id);
        Host.Frame("");
        Face(Enemies.Enemy_pos[2], "t");   // 1 (234 away) and 2 (264) ahead
        Assert.Equal(1, Enemies.Enemy_Focus_id);
        Host.Frame("");
        Host.Frame("t");
        Assert.Equal(2, Enemies.Enemy_Focus_id);
        Host.Frame("");
        Face(Rig + Rig - e0, "t");   // none ahead
        Assert.Equal(-1, Enemies.Enemy_Focus_id);
        Host.Frame("");
        Face(Enemies.Enemy_pos[1], "t");
        Assert.Equal(1, Enemies.Enemy_Focus_id);
        Frames("Vertical=-1", 120);   // backs off to 370
        Assert.Equal(-1, Enemies.Enemy_Focus_id);
        Assert.Equal(0, Host.Exceptions);
    }

    // Help states: -1 hidden, 0 start-up notice, 1 debug page, 2..4 help pages; f1 goes from -1, 0
    // or 1 to 2, then 3, 4 and hidden. A page hides the map; closing the help shows it again; the
    // next mission shows it even when the last one was left on a page.
    [Fact]
    public void Help_pages_open_from_the_notice_or_hidden_hide_the_map_and_a_new_mission_shows_it()
    {
        Start(13, 1);   // help on start-up
        Assert.Equal(0, HUDMapDisplay.PLAY_HELP_SCREEN_aktiv);
        Host.Frame("m");
        Assert.NotNull(GameObject.Find("HUDMAP"));
        foreach (int page in new[] { 2, 3, 4, -1, 2 })
        {
            Host.Frame("f1");
            Host.Frame("");
            Assert.Equal(page, HUDMapDisplay.PLAY_HELP_SCREEN_aktiv);
            Assert.Equal(page == -1, GameObject.Find("HUDMAP") != null);
        }
        Host.Start(false);
        Host.Frame("return");
        Host.Frame("m");
        Assert.NotNull(GameObject.Find("HUDMAP"));
        Assert.Equal(0, Host.Exceptions);
    }
}
