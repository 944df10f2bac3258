using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The game world as the program runs it, then the rules it rests on.
public class WorldTests
{
    // Starts the menu with these settings-file pairs (index, value), moves to the next mission
    // `next` times, and starts the mission.
    static void Start(byte[] settings, int next = 0)
    {
        Run.Folder();
        File.WriteAllBytes("UNIVTNSettings.uts", "UNIVTNSE"u8.ToArray().Concat(settings).ToArray());
        Host.Start(false);
        for (int i = 0; i < next; i++) Host.Frame("space");
        Host.Frame("return");
        Assert.Equal(Host.GameScene, Host.Scene);
    }

    // Chunk `id` of a data file (directory at the u32 at 124), and sub-entry k of a chunk.
    static byte[] Chunk(string file, int id)
    {
        byte[] f = File.ReadAllBytes("DATA/" + file);
        int d = BitConverter.ToInt32(f, 124), pos = BitConverter.ToInt32(f, d + 2);
        for (int e = d + 6; ; e += 10)
        {
            int len = f[e + 6] | f[e + 7] << 8 | f[e + 8] << 16;
            if (U16(f, e) == id) return f[pos..(pos + len)];
            pos = (pos + len + 3) & ~3;
        }
    }

    static byte[] Sub(byte[] chunk, int k) => chunk[BitConverter.ToInt32(chunk, 2 + 4 * k)..];

    static int U16(byte[] b, int o) => BitConverter.ToUInt16(b, o);

    // Assert.Equal, without its cost when the values match (for checks over whole maps).
    static void Is<T>(T expected, T actual)
    {
        if (!EqualityComparer<T>.Default.Equals(expected, actual)) Assert.Equal(expected, actual);
    }

    static int Rgb(Color32 c) => c.r << 16 | c.g << 8 | c.b;

    static Material Material(string name) => GameObject.Find(name).GetComponent<MeshRenderer>().material;

    static RES NewRes(params (string field, object value)[] fields)
    {
        RES res = new GameObject("RES").AddComponent<RES>();
        foreach (var (field, value) in fields) typeof(RES).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(res, value);
        return res;
    }

    [Fact]
    public void Mission_start_loads_terrain_planet_sky_objects_helmet_fonts_and_sounds()
    {
        Run.Game();
        // Heights: the data's high-res samples in cells 256..768, its low-res ones on the corners
        // of the 4x4 blocks elsewhere (both made from one height field).
        int[] quarters = Run.Get<int[]>(typeof(GameData), "hq");
        for (int r = 0; r < 1024; r++)
            for (int c = 0; c < 1024; c++)
                if (c >= 256 && c <= 768 && r >= 256 && r <= 768 || c % 4 == 0 && r % 4 == 0)
                    Is(quarters[c + 1025 * r] / 4f, RES.terrain_high[c + 1025 * r]);

        byte[] pal = Chunk("PLANET_0.RES", 50), tex = Chunk("PLANET_0.RES", 48);
        for (int i = 17; i < 256; i++) Assert.Equal(new Color32(pal[3 * i - 51], pal[3 * i - 50], pal[3 * i - 49], 255), RES.texpalette[i]);
        for (int i = 0; i < tex.Length; i++) Is(Rgb(RES.texpalette[tex[i]]), Rgb(RES.texplanetA[i]));

        byte[] sky = Sub(Chunk("SKY0.RES", 152), 0);
        Assert.Equal(sky.Skip(28).Take(64 * 64).Select(i => RES.texpalette[i]), RES.skytex.GetPixels32());

        int n = 0;
        foreach (int id in new[] { 1160, 1161, 1162, 1163, 1164 })
        {
            byte[] c = Chunk("DEMOOBJ.RES", id);
            for (int k = 0; k < c[0]; k++, n++)
                Assert.Equal((U16(Sub(c, k), 8), U16(Sub(c, k), 10)), (RES.obj_tex_sx[n], RES.obj_tex_sy[n]));
        }
        Assert.Equal(n, RES.obj_tex_num);

        // The helmet's key colour (2,2,39) is transparent.
        byte[] helm = Sub(Chunk("RESHLMHI.RES", 513), 0);
        for (int i = 0; i < 96 * 112; i++)
        {
            Color32 p = RES.texpalette[helm[28 + i]];
            Is(Rgb(p) == (2 << 16 | 2 << 8 | 39) ? 0 : 255, (int)RES.helm_tex[0][i].a);
            Is(Rgb(p), Rgb(RES.helm_tex[0][i]));
        }
        Assert.Equal((320, 400), (RES.hlmtx_tex_sx[0], RES.hlmtx_tex_sy[0]));
        Assert.Contains(RES.hlmtx_orig, c => c.a == 1f);   // the overlay shows through the mask

        // Fonts: rows, and the x-offset table at +72 (64 bytes on when +36 is 0).
        for (int k = 0; k < 9; k++)
        {
            byte[] f = Chunk("DEMO1GAM.RES", 353 + k);
            Assert.Equal(f[82], RES.tnbitmapheight[k]);
            int table = BitConverter.ToInt32(f, 72) + (f[36] == 0 ? 64 : 0);
            for (int j = 0; j < 97; j++) Assert.Equal(U16(f, table + 2 * j), RES.tncharxoff[k, j]);
        }

        int[] sounds = Run.Get<int[]>(GameObject.Find("RES").GetComponent<RES>(), "tn_sound_idx_demo");
        for (int k = 0; k < 23; k++)
        {
            byte[] s = Chunk("DEMOSND.RES", sounds[k]);
            Assert.Equal(s.Skip(32).Select(b => (b - 128) / 128f), RES.tn_sounds[k]);
            Assert.Equal(k % 2 == 0 ? 8000 : 10000, RES.tn_sounds_samplerate[k]);
        }
        Assert.Null(RES.tn_sounds[23]);

        // Mission 0 asks for rain (2); the menu's default rain-and-snow setting makes it rain B.
        Assert.Equal(4, Weather.mode);
        Assert.Equal(0, Host.Exceptions);
    }

    [Fact]
    public void Terrain_is_256_chunks_on_the_heights_with_a_mipped_atlas_and_animated_water()
    {
        Run.Game();
        int[] waterTiles = { 0, 1, 2, 3, 20, 21, 22, 23, 63 };
        MeshRenderer water = null;
        for (int i = 0; i < 256; i++)
        {
            GameObject chunk = GameObject.Find($"GO_chunk_A_{i % 16:X}{i / 16:X}");
            Mesh mesh = chunk.GetComponent<MeshFilter>().mesh;
            Assert.Same(PrepareTerrain.ME_terrainA[i], mesh);
            foreach (Vector3 v in mesh.vertices) Is(RES.terrain_high[(int)v.z / 6 + 1025 * ((int)v.x / 6)], v.y);
            bool wet = false;
            for (int z = 0; z < 64; z++)
                for (int x = 0; x < 64; x++)
                    wet |= waterTiles.Contains(RES.terrain_tex[64 * (i % 16) + x + 1025 * (64 * (i / 16) + z)]);
            MeshRenderer renderer = chunk.GetComponent<MeshRenderer>();
            Assert.Equal(wet ? "Unlit/RMS_WaterTexAnim" : "Unlit/RMS_UnlitTexVC", renderer.material.shader.name);
            if (wet) water = renderer;
        }
        Assert.NotNull(water);

        // Atlas: tile t's 64x64 texels in the middle of slot t of the 8x8 slots of 128 texels;
        // level 1 the truncated 2x2 mean, levels 8-10 plain grey.
        Texture2D atlas = (Texture2D)water.material.mainTexture;
        Color32[] level0 = atlas.GetPixels32(0);
        for (int t = 0; t < 16; t++)
            for (int r = 0; r < 64; r++)
                for (int i = 0; i < 64; i++)
                    Is(RES.texplanetA[4096 * t + 64 * r + i], level0[128 * (t & 7) + 32 + i + 2048 * (128 * (t >> 3) + 32 + r)]);
        Color32 mip = atlas.GetPixels32(1)[100 + 1024 * 50];
        Assert.Equal((level0[200 + 2048 * 100].g + level0[201 + 2048 * 100].g + level0[200 + 2048 * 101].g + level0[201 + 2048 * 101].g) / 4, mip.g);
        for (int l = 8; l <= 10; l++) Assert.All(atlas.GetPixels32(l), c => Assert.Equal(new Color32(100, 100, 100, 255), c));
        // The first crossing overlay (chunk 1164) stamped into the middle of each slot of the right half.
        int cross = Array.IndexOf(RES.obj_tex_chunkid, 1164);
        Assert.Equal(Rgb(RES.obj_tex[cross][32 + 64 * 32]), Rgb(level0[1024 + 3 * 128 + 64 + 2048 * (5 * 128 + 64)]));

        // Water: the next of the 64 frames every second LateUpdate, and the sky offset.
        Color32[][] frames = Run.Get<Color32[][]>(typeof(PrepareTerrain), "WasserAllConverted");
        for (int k = 0; k < 64; k++) frames[k][0] = new Color32((byte)k, 0, 0, 255);
        for (int n = 1; n <= 5; n++)
        {
            Host.Frame("");
            Assert.Equal(n >> 1, ((Texture2D)water.material.properties["_SkyOff"]).GetPixels32()[0].r);
            Assert.Equal(PrepareSky.sky_offset.y, water.material.properties["_MySkyOFFY"]);
        }

        // READ_HIGH blends the four corners of a cell (x along rows, z along columns).
        float H(int c, int r) => RES.terrain_high[c + 1025 * r];
        float expected = 0.75f * (0.25f * H(300, 500) + 0.75f * H(301, 500)) + 0.25f * (0.25f * H(300, 501) + 0.75f * H(301, 501));
        Assert.Equal(expected, PrepareTerrain.READ_HIGH(6 * 500 + 1.5f, 6 * 300 + 4.5f), 3);
        Assert.Equal(0, Host.Exceptions);
    }

    [Fact]
    public void Trees_stand_on_the_ground_sized_by_their_own_texture()
    {
        Run.Game();
        Vector3[][] blocks = PrepareTrees.ME_treesD.Select(m => m?.vertices).ToArray();
        int[] trees = new int[64];
        for (int m = 0; m < 512 * 512; m++)
        {
            int tex = RES.tile_map_tex[m];
            if (tex == 255) continue;
            int block = m % 512 / 64 + 8 * (m / 512 / 64);
            trees[block]++;
            Vector3 p = RES.tile_map_pos[m];
            Vector3 foot = blocks[block][8 * RES.tile_map_index[m]], top = blocks[block][8 * RES.tile_map_index[m] + 2];
            Vector2 size = new Vector2(RES.obj_tex_sx[tex] / 80f, RES.obj_tex_sy[tex] / 40f);
            Assert.Equal(PrepareTerrain.READ_HIGH(p.x, p.z), p.y, 3);
            Assert.Equal(size, RES.tile_map_size[m]);
            Assert.Equal((p.y, p.y + size.y), (foot.y, top.y));
            Assert.Equal(size.x * Mathf.Cos(Mathf.PI / 4), foot.x - p.x, 3);
        }
        for (int b = 0; b < 64; b++) Assert.Equal(8 * trees[b], blocks[b]?.Length ?? 0);
        Assert.Same(PrepareTrees.ME_treesD[0], GameObject.Find("GO_treesD_00").GetComponent<MeshFilter>().mesh);
        Assert.Equal(0, Host.Exceptions);

        // Computed shading at sun angle 0 from -x -y: each tree takes the atlas column of its
        // ground's shade, and trees on ground darker than 8 the darkest one, 7.
        Start(new byte[] { 32 + 0, 1, 32 + 1, 7, 32 + 2, 0 });
        int dark = 0;
        for (int m = 0; m < 512 * 512; m++)
        {
            if (RES.tile_map_tex[m] == 255) continue;
            int shadow = RES.terrain_shadow[256 + m % 512 + 1025 * (256 + m / 512)];
            if (shadow < 8) dark++;
            Vector2 uv = PrepareTrees.ME_treeD_UV[m % 512 / 64 + 8 * (m / 512 / 64)][8 * RES.tile_map_index[m]];
            Assert.Equal(0.00125f + Math.Min((255 - shadow) / 31, 7) * 0.125f, uv.x, 5);
        }
        Assert.True(dark > 0);
        Assert.Equal(0, Host.Exceptions);
    }

    [Fact]
    public void Sky_is_a_cloud_plane_moved_by_the_wind_with_a_sun_sprite()
    {
        Start(new byte[] { 32 + 0, 1 });   // computed shadows on (sun angle 45, sun at +x +y)
        Mesh plane = GameObject.Find("GO_sky").GetComponent<MeshFilter>().mesh;
        Assert.All(plane.vertices, v => Assert.Equal(900f, v.y));   // the mission's cloud height
        Material sky = Material("GO_sky");
        Assert.Same(RES.skytex, sky.mainTexture);

        // Wind a quarter turn round at speed 3000: 3000/65536/12 per step along -y; the
        // material gets the offset of the step before.
        float step = 3000 / 65536f / 12f;
        for (int n = 1; n <= 3; n++)
        {
            Host.Frame("");
            Assert.Equal(-n * step, PrepareSky.sky_offset.y, 6);
            Assert.Equal(-(n - 1) * step, ((Vector2)sky.properties["_MainTex_ST_offset"]).y, 6);
        }
        Assert.Equal(0f, PrepareSky.sky_offset.x, 6);

        Vector3 toSun = new Vector3(3f, 1.7f, 3f).normalized;
        Vector3 sun = GameObject.Find("GO_SUNSPRITE").transform.position - Camera.main.transform.position;
        Assert.Equal(0f, (sun - 2000f * toSun).magnitude, 2);
        Assert.Equal(0, Host.Exceptions);
    }

    [Theory]
    [InlineData(0, 0, "PS_Rain-Type_B", true)]   // the rain mission, rain sound allowed
    [InlineData(1, 0, "PS_Snow-Type_B", false)]  // the snow mission
    [InlineData(1, 2, "PS_Rain-Type_B", true)]   // the menu forces rain on the snow mission
    public void Weather_effect_follows_the_camera_as_the_mission_or_menu_asks(int next, byte force, string effect, bool rain)
    {
        Start(new byte[] { 2, 1, 32 + 3, force }, next);
        for (int i = 0; i < 10; i++) Host.Frame("Vertical=1,Mouse X=2");
        for (int i = 0; i < 20; i++) Host.Frame("");   // at rest, whichever of Weather and PlayerMovement updates first
        foreach (string name in new[] { "PS_Snow-Type_A", "PS_Snow-Type_B", "PS_Rain-Type_A", "PS_Rain-Type_B" })
            Assert.Equal(name == effect, GameObject.Find(name) != null);

        Transform cam = Camera.main.transform;
        Vector3 ahead = cam.TransformDirection(Vector3.forward) * (rain ? 15f : 7f);
        Vector3 at = GameObject.Find(effect).transform.position - cam.position;
        Assert.Equal(ahead.x, at.x, 3);
        Assert.Equal(ahead.z, at.z, 3);
        Assert.Equal(rain ? (PlayerMovement.precalc_jump * 2f + 2f) * 10f : 3f, at.y, 4);
        AudioSource sound = Run.Get<AudioSource>(GameObject.Find("[CameraRig]").GetComponent<PlayerMovement>(), "tn_rain_as");
        Assert.Equal(rain, sound != null && sound.playing);
        Assert.Equal(0, Host.Exceptions);
    }

    // A PNG as the stand-in writes it (RGBA, 8 bits, filter 0), rows bottom-up like a texture.
    static Color32[] Png(string file)
    {
        byte[] f = File.ReadAllBytes(file);
        int Big(int o) => f[o] << 24 | f[o + 1] << 16 | f[o + 2] << 8 | f[o + 3];
        int w = Big(16), h = Big(20);
        Assert.Equal((8, 6), (f[24], f[25]));
        MemoryStream idat = new MemoryStream(), raw = new MemoryStream();
        for (int p = 8; p < f.Length; p += 12 + Big(p))
            if (f[p + 4] == 'I' && f[p + 5] == 'D') idat.Write(f, p + 8, Big(p));
        idat.Position = 0;
        new ZLibStream(idat, CompressionMode.Decompress).CopyTo(raw);
        byte[] d = raw.ToArray();
        Color32[] pixels = new Color32[w * h];
        for (int y = 0; y < h; y++)
        {
            Assert.Equal(0, d[y * (4 * w + 1)]);
            for (int x = 0, o = y * (4 * w + 1) + 1; x < w; x++, o += 4) pixels[x + w * (h - 1 - y)] = new Color32(d[o], d[o + 1], d[o + 2], d[o + 3]);
        }
        return pixels;
    }

    [Fact]
    public void Export_writes_the_terrain_and_tree_atlases_as_png()
    {
        Run.Folder();
        Console.SetIn(new StringReader("return"));
        Assert.Equal(0, Host.Main(new[] { "--export" }));
        Assert.True(((Texture2D)Material("GO_chunk_A_00").mainTexture).GetPixels32().SequenceEqual(Png("export_Terrain_0.png")));
        Assert.True(((Texture2D)Material("GO_treesD_00").mainTexture).GetPixels32().SequenceEqual(Png("export_Trees_MISS00.png")));
        Assert.Equal(0, Host.Exceptions);
    }

    [Theory]
    [InlineData(0x05, 0x30, 0x02, 5, 0, 255, 0, 8.75f)]
    [InlineData(0xC7, 0x0E, 0x81, 7, 1, 100, 3, -508f)]
    [InlineData(0x3F, 0xF7, 0x7F, 63, 0, 69, 1, 511.75f)]
    public void A_terrain_sample_packs_texture_blasted_shadow_rotation_and_signed_height(byte b0, byte b1, byte b2, byte tex, byte blasted, byte shadow, byte rotation, float height)
    {
        Run.Fresh();
        // Sample (1,2) of the high-res grid (513 wide) at 0 and of the low-res one (257 wide)
        // at 1536 are the same three bytes.
        byte[] map = new byte[3 * (1 + 2 * 513) + 3];
        (map[^3], map[^2], map[^1]) = (b0, b1, b2);
        RES res = NewRes(("map", map), ("terrain_hires_offset", 0), ("terrain_lores_offset", 3 * 512));
        foreach (string reader in new[] { "get_info", "get_info_small" })
        {
            Run.Call(res, reader, 1, 2);
            Assert.Equal((tex, blasted, shadow, rotation, height),
                (Run.Get<byte>(res, "map_tex"), Run.Get<byte>(res, "map_blasted"), Run.Get<byte>(res, "map_shadow"), Run.Get<byte>(res, "map_rotation"), Run.Get<float>(res, "map_high")));
        }
    }

    [Fact]
    public void Four_byte_offsets_read_little_endian()
    {
        Run.Fresh();
        Assert.Equal(0x12345678, Run.Call(NewRes(), "read_int", 1, new byte[] { 0, 0x78, 0x56, 0x34, 0x12 }));
    }

    [Fact]
    public void Outside_the_high_res_square_each_4x4_block_is_filled_from_its_corners()
    {
        Run.Game();
        // Each cell (x,z) of a block: the mean of four others, or a quarter step from the corner
        // (0,0) to (4,0) or (0,4) on the edges.
        int[][] means = {
            new[] { 2, 2, 0, 0, 0, 4, 4, 0, 4, 4 }, new[] { 1, 1, 0, 0, 2, 0, 0, 2, 2, 2 }, new[] { 3, 1, 4, 0, 2, 0, 4, 2, 2, 2 },
            new[] { 1, 3, 0, 4, 2, 4, 0, 2, 2, 2 }, new[] { 3, 3, 4, 4, 2, 4, 4, 2, 2, 2 }, new[] { 2, 1, 2, 0, 1, 1, 3, 1, 2, 2 },
            new[] { 1, 2, 1, 1, 0, 2, 2, 2, 1, 3 }, new[] { 3, 2, 3, 1, 2, 2, 4, 2, 3, 3 }, new[] { 2, 3, 2, 2, 1, 3, 3, 3, 2, 4 } };
        for (int j = 0; j < 256; j++)
            for (int i = 0; i < 256; i++)
            {
                if (i >= 63 && i <= 192 && j >= 63 && j <= 192) continue;   // touches cells 256..768
                int a = 4 * i + 4 * 1025 * j;
                float H(int x, int z) => RES.terrain_high[a + x + 1025 * z];
                int S(int x, int z) => RES.terrain_shadow[a + x + 1025 * z];
                for (int k = 1; k < 4; k++)
                {
                    Is(((4 - k) * H(0, 0) + k * H(4, 0)) / 4, H(k, 0));
                    Is(((4 - k) * H(0, 0) + k * H(0, 4)) / 4, H(0, k));
                    Is(((4 - k) * S(0, 0) + k * S(4, 0)) >> 2, S(k, 0));
                    Is(((4 - k) * S(0, 0) + k * S(0, 4)) >> 2, S(0, k));
                }
                foreach (int[] c in means)
                {
                    Is((H(c[2], c[3]) + H(c[4], c[5]) + H(c[6], c[7]) + H(c[8], c[9])) / 4, H(c[0], c[1]));
                    Is((S(c[2], c[3]) + S(c[4], c[5]) + S(c[6], c[7]) + S(c[8], c[9])) >> 2, S(c[0], c[1]));
                }
            }
    }

    [Fact]
    public void Computed_shading_follows_the_slope_toward_the_sun_and_the_shadow_ray()
    {
        Start(new byte[] { 32 + 0, 1 });   // sun angle 45 at +x +y: phong 162, ambient 100, lit 0.75, shadow 0.175
        float sunAngle = Mathf.Atan(2.5f / 3f) / 1.5707963f;
        (byte lit, byte dark) Shade(int i, int j)
        {
            float slope = Mathf.Atan((RES.terrain_high[i + 1025 * j] - RES.terrain_high[Math.Min(i + 1, 1024) + 1025 * Math.Min(j + 1, 1024)]) / 3f) / 1.5707963f;
            float shade = Math.Clamp(162f + 162f * (slope - sunAngle), 0f, 255f);
            return ((byte)Math.Clamp(100f + shade * 0.75f, 0f, 255f), (byte)Math.Clamp(100f + shade * 0.175f, 0f, 255f));
        }
        int blocked = 0;
        for (int j = 0; j < 1025; j++)
            for (int i = 0; i < 1025; i++)
            {
                (byte lit, byte dark) = Shade(i, j);
                byte shadow = RES.terrain_shadow[i + 1025 * j];
                if (i >= 1023 || j >= 1023) Is(lit, shadow);   // the ray leaves the map at once
                else if (RES.terrain_high[i + 1 + 1025 * (j + 1)] > RES.terrain_high[i + 1025 * j] + 2.5f)
                {
                    Is(dark, shadow);   // the next cell toward the sun is above the ray
                    blocked++;
                }
                else if (shadow != dark) Is(lit, shadow);
            }
        Assert.True(blocked > 0);
        Assert.Equal(167, RES.terrain_shadow[562 + 1025 * 462]);   // a flat lake in the sun
        Assert.Equal(Shade(744, 744).dark, RES.terrain_shadow[744 + 1025 * 744]);   // before the 250 high hill at (850,850)
    }

    [Fact]
    public void Sky_upscaler_in_filter_mode_1_wraps_a_non_square_bitmap_on_both_axes()
    {
        Run.Fresh();
        TN_Menu.TEX_FILTER_MODE = 1;
        RES.texpalette = Enumerable.Range(0, 256).Select(i => new Color32((byte)i, (byte)(255 - i), 60, 255)).ToArray();
        RES res = NewRes();
        Texture2D Upscale(int w, int h, Func<int, int, int> pix)
        {
            byte[] bitmap = new byte[28 + w * h];
            (bitmap[4], bitmap[8], bitmap[10]) = (2, (byte)w, (byte)h);
            for (int i = 0; i < w * h; i++) bitmap[28 + i] = (byte)pix(i % w, i / w);
            return (Texture2D)Run.Call(res, "extract_bitmap_tex_8S", 0, bitmap, false, false);
        }
        Func<int, int, int> clouds = (x, y) => (x * x + 3 * y) % 5 * 50;
        Texture2D wide = Upscale(8, 4, clouds), tall = Upscale(4, 8, (x, y) => clouds(y, x));
        Assert.Equal((64, 32, FilterMode.Bilinear), (wide.width, wide.height, wide.filterMode));
        // Both axes alike: the tall bitmap's result is the wide one's, transposed.
        Color32[] a = wide.GetPixels32(), b = tall.GetPixels32();
        Assert.True(a.Distinct().Count() > 4);
        for (int y = 0; y < 32; y++)
            for (int x = 0; x < 64; x++)
                Assert.Equal(a[x + 64 * y], b[y + 32 * x]);
    }

    [Fact]
    public void Sounds_are_unsigned_8_bit_with_a_big_endian_length_and_a_missing_id_takes_the_first_chunk()
    {
        Run.Folder();
        // One sound, id 1999 (the first of the 23): 259 samples at 1000000/(256-56) Hz.
        byte[] f = new byte[144 + 32 + 259];
        (f[124], f[128], f[130], f[134], f[135], f[140], f[141]) = (128, 1, 144, 1999 & 255, 1999 >> 8, (32 + 259) & 255, (32 + 259) >> 8);
        (f[144 + 28], f[144 + 29], f[144 + 30], f[176], f[177], f[178]) = (1, 3, 56, 0, 128, 255);
        File.WriteAllBytes("DATA/DEMOSND.RES", f);
        Host.Start(false);
        Host.Frame("return");
        for (int k = 0; k < 23; k++)
        {
            Assert.Equal((259, 5000), (RES.tn_sounds[k].Length, RES.tn_sounds_samplerate[k]));
            Assert.Equal(new[] { -1f, 0f, 127 / 128f, -1f }, RES.tn_sounds[k].Take(4));
        }
        Assert.Equal(0, Host.Exceptions);
    }
}
