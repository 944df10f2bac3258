/*
 * Holds shared state for a Unity MonoBehaviour in static and instance fields: terrain, mission,
 * object-texture, sky, font and sound arrays, raw resource byte arrays, chunk tables, and
 * mesh/texture slots for several display planes. The code shown here reads those raw resources.
 * Little-endian helpers pull 16-bit, 32-bit and 16.16 fixed-point numbers, and the get_info pair
 * unpacks one 3-byte terrain cell into the map_* fields. The extract_bitmap family turns raw or
 * run-length encoded 8-bit images into Color32 arrays through a palette. The decoders report the
 * image size through extract_bitmap_sizex/sizey, not a return value, so a caller must read those
 * fields right after the call and before the next decode, as the two texture builders do.
 */
using System.Reflection;
using UnityEngine;

public partial class MENURES : MonoBehaviour {

  public static GameObject MY_CAM;

  GameObject GO_preview, GO_title;
  Mesh ME_preview, ME_title;
  MeshFilter MF_preview, MF_title;
  MeshRenderer MR_preview, MR_title;
  Vector3[] VX_preview, VX_title;
  Vector2[] UV_preview, UV_title;
  int[] TRIS_preview, TRIS_title;
  Texture2D TEX_preview, TEX_title;
  Color32[] TEX_preview_orig, TEX_title_orig;
  public Texture2D TEX_logo_mask;        // to reset the "new" text

  // Textnormal Music
    static AudioClip tn_music;
    static float[] tn_music_data;
    static float tn_music_length, tn_music_next_time;
  public static AudioSource tn_music_as;

  // Textnormal text surface ////////////////////////
  // (planes with texts to display: normal and debug text line)
  GameObject GO_text;
  Mesh ME_text;
  MeshFilter MF_text;
  MeshRenderer MR_text;
  Vector3[] VX_text;
  Vector2[] UV_text;
  int[] TRIS_text;
  Texture2D TEX_text;
  Color32[] TEX_text_orig;

  GameObject GO_debugtext_A;
  Mesh ME_debugtext_A;
  MeshFilter MF_debugtext_A;
  MeshRenderer MR_debugtext_A;
  Vector3[] VX_debugtext_A;
  Vector2[] UV_debugtext_A;
  int[] TRIS_debugtext_A;
  Texture2D TEX_debugtext_A;
  Color32[] TEX_debugtext_A_orig;
  public Texture2D TEX_SET_Menue;

  GameObject GO_debugtext_B;
  Mesh ME_debugtext_B;
  MeshFilter MF_debugtext_B;
  MeshRenderer MR_debugtext_B;
  Vector3[] VX_debugtext_B;
  Vector2[] UV_debugtext_B;
  int[] TRIS_debugtext_B;
  Texture2D TEX_debugtext_B;
  Color32[] TEX_debugtext_B_orig;
  public Texture2D TEX_RSB_Menue;     // "RSB Menue"

  // 3rd RSB-Window is for debugging...
  GameObject GO_debugtext_C;
  Mesh ME_debugtext_C;
  MeshFilter MF_debugtext_C;
  MeshRenderer MR_debugtext_C;
  Vector3[] VX_debugtext_C;
  Vector2[] UV_debugtext_C;
  int[] TRIS_debugtext_C;
  Texture2D TEX_debugtext_C;
  Color32[] TEX_debugtext_C_orig;

  GameObject GO_floor;
  Mesh ME_floor;
  MeshFilter MF_floor;
  MeshRenderer MR_floor;
  Vector3[] VX_floor;
  Vector2[] UV_floor;
  int[] TRIS_floor;
  Texture2D TEX_floor;
  Color32[] TEX_floor_orig;
  public Texture2D TEX_floor_map;
  // Laser-Pointer stuff
  GameObject GO_laser_pointer;
  Mesh ME_laser_pointer;
  MeshFilter MF_laser_pointer;
  MeshRenderer MR_laser_pointer;
  Vector3[] VX_laser_pointer;
  Vector2[] UV_laser_pointer;
  int[] TRIS_laser_pointer;
  public Texture2D TEX_laser_pointer;
  int laser_pointer_ecken = 3;
  float uv_shift_laser_pointer = 0f, uv_shift_laser_pointerB = 0f;

  // HELP-SCREEN
  public static GameObject HELP_SCREEN;
  Texture2D HELP_SCREEN_TEX_PAGE1;
  public static Texture2D HELP_SCREEN_TEX_PAGE2;
  Texture2D HELP_SCREEN_TEX_PAGE3;
  Texture2D HELP_SCREEN_TEX_PAGE4;
  Texture2D HELP_SCREEN_TEX_PAGE5;
  Color[] HELP_SCREEN_TEX_ORIG;
  Mesh HELP_SCREEN_MESH;
  public static MeshRenderer HELP_SCREEN_MESHRENDERER;
  Vector3[] HELP_SCREEN_VX;
  Vector2[] HELP_SCREEN_UV;
  int HELP_SCREEN_aktiv = 0;
  public Texture2D TEX_HELP_1;
  public Texture2D TEX_HELP_2;
  public Texture2D TEX_HELP_3;

  // Oculus-Rift VR - Controllers
  Vector3 contr_pos;
  public static bool contr_gripped = false, contr_triggerPressed = false, contr_menuPressed = false, contr_padPressed = false;
  public static bool contr_gripped_once = false, contr_triggerPressed_once = false, contr_menuPressed_once = false, contr_padPressed_once = false;
  bool contr_gripped_last, contr_triggerPressed_last, contr_menuPressed_last, contr_padPressed_last;
  bool xbox_TriggerPressed_last = false, xbox_TriggerPressed_once = false;

  Vector3 contl_pos;
  public static bool contl_gripped = false, contl_triggerPressed = false, contl_menuPressed = false, contl_padPressed = false;
  public static bool contl_gripped_once = false, contl_triggerPressed_once = false, contl_menuPressed_once = false, contl_padPressed_once = false;
  bool contl_gripped_last, contl_triggerPressed_last, contl_menuPressed_last, contl_padPressed_last;
  bool touchpad_r_is_left_last = false, touchpad_r_is_right_last = false;


  // Movement
  Vector3 blickrichtung;
  Vector3 blickrichtung_rechts;
  float current_map_rotation = 0.0f, current_head_rotation = 0.0f, current_head_neigung = 0.0f;
  float mouse_last_x, mouse_last_y;       // <- if MouseButton is not pressed...

  int key_cooldown = 0;
  public static bool HUDMAP_visible = false;

  int fps_count = 0;
  float fps_add = 0, fps_last = 1.0f;      // No Division by 0 please...

  // settings
  public static int current_planet;
  int current_sky;
  public static int current_mission;
  public const int NUMBEROFMISSIONS = 56;   // MUST be 56 for original TerraNova content
  public const int NUMBEROFMUSIC = 5;  // MS-DOS version has only 5 of 6 tracks
  /// <summary>
  /// A mutable static that starts equal to NUMBEROFMUSIC. Unlike the const, it can be changed at
  /// run time.
  /// </summary>
  static int NUMBEROFMUSIC_AVAIL = NUMBEROFMUSIC;
  bool RSB_SETTINGS_NEED_UPDATE, DISPLAY_SETTINGS_NEED_UPDATE;

  // terrain
  public static float[] terrain_high;
  public static byte[] terrain_tex;
  public static byte[] terrain_tex_rot;
  public static byte[] terrain_blasted;
  public static byte[] terrain_shadow;
  public static byte[] terrain_tree;
  public static byte[] tileset_num;
  public static byte[] tileset_tex;
  public static Vector2[] tileset_pos;
  public static byte[] tile_map_tex;
  public static Vector2[] tile_map_pos;
  public const int MAX_OBJ_PER_TILESET = 16;

  // Mission-Data
  public static Vector2 MISS_droppoint, MISS_pickup;
  public static int MISS_OBJ_NUM;
  public static byte[] MISS_OBJ_class_main, MISS_OBJ_class_sub;
  public static short[] MISS_OBJ_obj_number, MISS_OBJ_obj_reference, MISS_OBJ_rot_theta, MISS_OBJ_rot_phi, MISS_OBJ_rot_omega;
  public static float[] MISS_OBJ_pos_x, MISS_OBJ_pos_y, MISS_OBJ_pos_z;
  public static byte[] MISS_OBJ_ai_controlled, MISS_OBJ_health, MISS_OBJ_shield, MISS_OBJ_wellness;

  // object slot textures
  public const int MAX_OBJ_TEX = 2500, MAX_OBJ_TEX_USED = 64;
  public static int MAX_OBJ_TEX_TOTAL_MAX_USED;
  public static Color32[][] obj_tex;
  public static int[] obj_tex_sx, obj_tex_sy, obj_tex_chunkid, obj_tex_chunkentry;
  public static int obj_tex_num;
  public static byte[] obj_tex_index, obj_tex_reindex;
  public static Color32[] obj3d_tex;

  // Planets
  public static Color32[] texplanetA, texplanetB, texplanetC, texplanetD, texplanetE, texplanetF, texplanetG;
  /// <summary>
  /// Indexed directly by raw pixel bytes in extract_bitmap and in the raw branch of
  /// extract_bitmap_with_palette. It must be loaded before those decoders run and needs an entry
  /// for each index that occurs, up to 256.
  /// </summary>
  public static Color32[] texpalette;

  // Sky and Lighting
  public static int Cloud_Height;
  public static int Horizon_Height;
  public static int Weather_Mode;
  public static int Wind_Direction;
  public static int Wind_Speed;
  public static int Hazing;
  public static int Temperature;
  public static float Gravity;
  public static int Planet, Planet_R;
  public static Color Fog_Color;
  public static float Fog_Distance_Start;
  public static float Fog_Distance_Length;
  public static float Fog_Distance_Start_Sky;
  public static float Fog_Distance_Length_Sky;
  public static Vector3 Sun_Dir;
  public static float Sun_Light;
  public static float Ambi_Light;

  // textnormal
  public static Color32[,] tnfonts;
  public static int[,] tncharxoff;
  public static int[] tnbitmapwidth;
  public static int[] tnbitmapheight;

  // Textnormal-Sounds
  public static float[][] tn_sounds;
  public static int[] tn_sounds_length, tn_sounds_samplerate;
  const int MAX_SOUNDS = 32;

  // raw resource data
  byte[] map, resplanet, ressky, resobj, resfont, resbase, ressnd;

  // helper for map data ////////////////////////
  float map_high;
  byte map_tex, map_blasted, map_shadow, map_rotation;

  const int MAX_CHUNKS = 4096;

  // resource index list
  int[] idx_cid, idx_adr, idx_con, idx_typ, idx_num, idx_len;
  int idx_max;

  // chunk list
  int[] chunkpos;
  byte[] chunktyp, chunkcon;
  int[] chunkid;

  /// <summary>
  /// Byte offsets into map where get_info_small and get_info find their 3-byte cell grids. They
  /// must be set before either method is called.
  /// </summary>
  int terrain_tile_offset, terrain_lores_offset, terrain_hires_offset;

  /// <summary>
  /// Written by extract_bitmap and extract_bitmap_with_palette, and doubled by
  /// extract_bitmap_tex_2X. They describe only the most recent decode.
  /// </summary>
  int extract_bitmap_sizex, extract_bitmap_sizey, extract_bitmap_anz;

  bool event_refresh_map;  // if a map refresh is necessary

  /// <summary>
  /// Little-endian unsigned 16-bit read. Bytes 0x34 0x12 give 0x1234 (4660). The result is always
  /// 0..65535, with no sign extension.
  /// </summary>
  int read_short(int offset, ref byte[] res)
  {
    return (res[(offset)] + (res[(offset) + 1] << 8));
  }
  /// <summary>
  /// Little-endian 32-bit read done in int arithmetic. A top byte of 0x80 or more makes the result
  /// negative: FF FF FF FF gives 255 + 65280 + 16711680 - 16777216 = -1.
  /// </summary>
  int read_int(int offset, ref byte[] res)
  {
    return (res[(offset)] + (res[(offset) + 1] << 8) + (res[(offset) + 2] << 16) + (res[(offset) + 3] << 24));
  }
  /// <summary>
  /// 16.16 fixed point. The first two bytes are the fraction over 65536 and the next two the whole
  /// part, both unsigned. Bytes 00 80 02 00 give 2 + 32768/65536 = 2.5, so the result is never
  /// negative.
  /// </summary>
  float read_fixed(int offset, ref byte[] res)
  {
    int b, a = res[(offset)] + (res[(offset) + 1] << 8);
    b = res[(offset) + 2] + (res[(offset) + 3] << 8);
    return ((float)b + (float)a / 65536.0f);
  }

  void get_info_small(int x, int y)
  {
    // Three bytes per cell in rows of 257 cells. Cell (2,1) starts at terrain_lores_offset +
    // 3*(2+257) = +777.
    int offset = terrain_lores_offset + 3 * (x + 257 * y);
    int b1 = map[offset], b2 = map[offset + 1], b3 = map[offset + 2];
    // The texture index is the low 6 bits of b1 (0..63). Blasted is bit 6 of b2, and rotation is
    // bits 2-3 of b2 (0..3).
    map_tex = (byte)(b1 & 0x3f);
    map_blasted = (byte)((b2 & 0x40) >> 6);
    // A 3-bit shade is built from b1 bit 7 (low bit) and b2 bits 0-1. It is stored inverted and
    // scaled by 31: shade 0 gives 255 and shade 7 gives 38.
    map_shadow = (byte)(255 - (((b1 >> 7) + ((b2 & 3) << 1)) * 31));
    map_rotation = (byte)((b2 & 0x0C) >> 2);
    // Height is a 12-bit two's-complement value: b3 low 7 bits are the upper bits, b2 high nibble
    // the lower four, and b3 bit 7 the sign. The result is scaled by 0.25. b3=0x01, b2=0x20 gives
    // (16+2)*0.25 = 4.5; b3=0xFF, b2=0xF0 gives (-2048+2032+15)*0.25 = -0.25.
    if ((b3 & 0x80) == 0x80)
      map_high = (-2048 + ((b3 & 0x7f) << 4) + ((b2 & 0xf0) >> 4)) * 0.25f;
    else
      map_high = (((b3 & 0x7f) << 4) + ((b2 & 0xf0) >> 4)) * 0.25f;
  }

  /// <summary>
  /// Same cell layout and decoding as get_info_small, on the grid at terrain_hires_offset with rows
  /// of 513 cells.
  /// </summary>
  void get_info(int x, int y)
  {
    int offset = terrain_hires_offset + 3 * (x + 513 * y);
    int b1 = map[offset], b2 = map[offset + 1], b3 = map[offset + 2];
    map_tex = (byte)(b1 & 0x3f);
    map_blasted = (byte)((b2 & 0x40) >> 6);
    map_shadow = (byte)(255 - (((b1 >> 7) + ((b2 & 3) << 1)) * 31));
    map_rotation = (byte)((b2 & 0x0C) >> 2);
    if ((b3 & 0x80) == 0x80)
      map_high = (-2048 + ((b3 & 0x7f) << 4) + ((b2 & 0xf0) >> 4)) * 0.25f;
    else
      map_high = (((b3 & 0x7f) << 4) + ((b2 & 0xf0) >> 4)) * 0.25f;
  }

  Color32 hack_helper(byte r, byte g, byte b)
  {
    // Starts from white, then overwrites all four channels, so the result is exactly (r, g, b,
    // 255).
    Color32 c = (Color32)Color.white;
    c.r = r;
    c.g = g;
    c.b = b;
    c.a = 255;
    return c;
  }
  Color32 hack_plnt0_col(int h)
  {
    // Any h outside 0..16 keeps this opaque magenta.
    Color32 c = (Color32)Color.white;
    c.r = 255;
    c.g = 0;
    c.b = 255;
    c.a = 255;

    // Index 0 is fully transparent black. Indexes 1..16 are replaced by fixed opaque colors below.
    if (h == 0)
    {
      c.r = 0;
      c.g = 0;
      c.b = 0;
      c.a = 0;
    }
    if (h == 1)
      c = hack_helper(156, 189, 189);
    if (h == 2)
      c = hack_helper(135, 163, 163);
    if (h == 3)
      c = hack_helper(103, 135, 131);
    if (h == 4)
      c = hack_helper(87, 119, 115);
    if (h == 5)
      c = hack_helper(72, 104, 96);
    if (h == 6)
      c = hack_helper(63, 95, 83);
    if (h == 7)
      c = hack_helper(51, 83, 67);
    if (h == 8)
      c = hack_helper(43, 75, 59);
    if (h == 9)
      c = hack_helper(39, 67, 47);
    if (h == 10)
      c = hack_helper(31, 59, 39);
    if (h == 11)
      c = hack_helper(29, 55, 37);
    if (h == 12)
      c = hack_helper(28, 50, 35);
    if (h == 13)
      c = hack_helper(26, 46, 33);
    if (h == 14)
      c = hack_helper(24, 41, 30);
    if (h == 15)
      c = hack_helper(23, 37, 28);
    if (h == 16)
      c = hack_helper(7, 28, 16);

    return c;
  }

  /// <summary>
  /// The image header gives the compression word at offset+4, width at +8 and height at +10, each
  /// 16-bit little-endian; pixel data starts at offset+28. Returns a width*height Color32 array and
  /// records the size in extract_bitmap_sizex/sizey.
  /// </summary>
  Color32[] extract_bitmap(int offset, ref byte[] res)
  {
    int i, j, k, rep, decoded, x, y, compr;
    k = offset + 4;
    compr = res[k + 0] + (res[k + 1] << 8);
    k = offset + 8;
    x = res[k + 0] + (res[k + 1] << 8);
    k = offset + 10;
    y = res[k + 0] + (res[k + 1] << 8);
    byte b, g, n, t;
    Color32[] bitmap = null;
    decoded = 0;
    // Images wider or taller than 256 are forced to a compression value that matches neither
    // branch, so they fall through to the 16x16 placeholder.
    if (x > 256 || y > 256)
      compr = 1742;
    // Uncompressed: one palette index byte per pixel, row by row. For example, a 4x2 image reads 8
    // bytes from offset+28.
    if (compr == 2)
    {
      bitmap = new Color32[x * y];
      for (j = 0; j < y; j++)
      {
        for (i = 0; i < x; i++)
        {
          t = res[offset + 28 + i + j * x];
          k = i + j * x;
          bitmap[k] = texpalette[t];
        }
      }
      decoded = 1;
    }
    // Run-length encoded. The first byte of each opcode selects the case, and the second and third
    // bytes (g, n) serve as counts or colors. Pixels that no opcode reaches stay all-zero.
    if (compr == 4)
    {
      bitmap = new Color32[x * y];
      k = 0;
      int read = offset + 28, readx;

      // Safety:
      for (i = 0; i < x * y; i++)
      {
        // Only r, g and b are cleared. Alpha keeps the new array's default of zero, so skipped
        // pixels come out transparent black.
        bitmap[i].r = 0;
        bitmap[i].g = 0;
        bitmap[i].b = 0;
      }
      k = 0;
      j = 0;

      // Decoding stops when all width*height pixels are filled or the end marker sets j.
      while (k < x * y && j == 0)
      {
        readx = read;
        b = res[read];
        g = res[read + 1];
        n = res[read + 2];
        // Run: g copies of palette entry n, 3 bytes consumed. Bytes 00 05 07 write five pixels of
        // entry 7.
        if (b == 0)
        {
          for (i = 0; i < g; i++)
          {
            bitmap[k] = texpalette[n];
            k++;
          }
          read += 3;
        }
        // Literal: b index bytes follow the opcode byte, each written as one pixel.
        if (b > 0 && b < 0x80)
        {
          read++;
          for (i = 0; i < b; i++)
          {
            bitmap[k] = texpalette[res[read]];
            k++;
            read++;
          }
        }
        // Extended opcode with a 15-bit count from n's low 7 bits and g. For example, g=0x10,
        // n=0x01 gives 256.
        if (b == 0x80)
        {
          i = ((n & 0x7F) << 8) + g;
          // A zero count is the end-of-image marker.
          if (i == 0)
          {
            j = 1;
            read += 3;
          }
          // Skip count pixels without writing them.
          if (i > 0 && n < 0x80)
          {
            k += (((n & 0x7F) << 8) + g);
            read += 3;
          }
          // Long literal: after the 3-byte opcode, count index bytes follow.
          if (n >= 0x80 && n < 0xC0)
          {
            read += 3;
            i = ((n & 0x7F) << 8) + g;
            for (rep = 0; rep < i; rep++)
            {
              bitmap[k] = texpalette[res[read]];
              k++;
              read++;
            }
          }
          // For 0xC0 only the opcode is skipped, and no pixels are written.
          if (n == 0xC0)
          {
            read += 3;
          }
          // Long run: a 14-bit count from n's low 6 bits and g, then one color byte repeated count
          // times.
          if (n > 0xC0)
          {
            read += 3;
            i = ((n & 0x3F) << 8) + g;
            t = res[read];
            read++;
            for (rep = 0; rep < i; rep++)
            {
              bitmap[k] = texpalette[t];
              k++;
            }
          }
        }
        // Short skip: b's low 7 bits give the pixels to leave untouched, and one byte is consumed.
        if (b > 0x80)
        {
          k += (b & 0x7f);
          read++;
        }
        // Logs the position and opcode bytes if an iteration left the read pointer where it
        // started.
        if (readx == read)
        {
          Debug.Log("**NIX** " + read + ", " + b + ", " + g + ", " + n);
        }
      }
      decoded = 1;
    }
    // Unknown compression, or an oversized image, yields a 16x16 gradient: red grows by row, blue
    // by column, green with their sum.
    if (decoded == 0)
    {
      x = 16;
      y = 16;
      bitmap = new Color32[x * y];  // bitmap.length must not be 0 because planes will turn black...
      for (j = 0; j < y; j++)
      {
        for (i = 0; i < x; i++)
        {
          bitmap[i + j * x].r = (byte)(j << 4);
          bitmap[i + j * x].g = (byte)((i + j) << 3);
          bitmap[i + j * x].b = (byte)(i << 4);
          bitmap[i + j * x].a = (byte)(255);
        }
      }
    }
    // Callers rely on these fields for the dimensions of the returned array, including the 16x16
    // fallback.
    extract_bitmap_sizex = x;
    extract_bitmap_sizey = y;

    return bitmap;
  }
  
  /// <summary>
  /// Diagnostic only: logs the header fields the decoders read and prints an extra marker line for
  /// 640x480 images. It decodes nothing.
  /// </summary>
  void info_for_extract_bitmap(int offset, ref byte[] res)
  {
    int k, compr, x, y;
    k = offset + 4;
    compr = res[k] + (res[k + 1] << 8);
    k = offset + 8;
    x = res[k] + (res[k + 1] << 8);
    k = offset + 10;
    y = res[k] + (res[k + 1] << 8);
    Debug.Log("INFO_EXTR_BITMAP: compr: " + compr + ", sx = " + x + ", sy = " + y);
    if (x == 640 && y == 480)
      Debug.Log("***************************!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!**********************");
  }

  // like extract_bitmap(), but the 256 color palette is read from behind the pixel data
  Color32[] extract_bitmap_with_palette(int offset, ref byte[] res)
  {
    // When true, logs the header and a hex dump of the first 1024 bytes from offset, as 128 rows
    // of 8.
    bool verbose = false; // Set this to true to enable debug messages

    int i, j, k, rep, decoded, x, y, compr, read, readx, pal;
    byte b, g, n, t;

    Color32[] colors = new Color32[256];

    k = offset + 4;
    compr = res[k] + (res[k + 1] << 8);
    k = offset + 8;
    x = res[k] + (res[k + 1] << 8);
    k = offset + 10;
    y = res[k] + (res[k + 1] << 8);

    if (verbose)
    {
      Debug.Log("EXTR_BITMAP_WITH_PAL: compr: " + compr + ", sx = " + x + ", sy = " + y);
    }
    if (verbose)
    {
      read = offset;
      for (i = 0; i < 128; i++)
      {
        Debug.Log((i * 8).ToString("X2") + ":   " + res[read].ToString("X2") + " " + res[read + 1].ToString("X2") + " " + res[read + 2].ToString("X2") + " " + res[read + 3].ToString("X2") + " " + res[read + 4].ToString("X2") + " " + res[read + 5].ToString("X2") + " " + res[read + 6].ToString("X2") + " " + res[read + 7].ToString("X2") + " ");
        read += 8;
      }
    }

    Color32[] bitmap = null;
    decoded = 0;
    // The uncompressed branch still maps through the global texpalette, not an embedded palette.
    // This method has no 256-pixel size cap.
    if (compr == 2)
    {
      bitmap = new Color32[x * y];
      for (j = 0; j < y; j++)
      {
        for (i = 0; i < x; i++)
        {
          t = res[offset + 28 + i + j * x];
          k = i + j * x;
          bitmap[k] = texpalette[t];
        }
      }
      decoded = 1;
    }
    if (compr == 4)
    {
      // first pass: walk over the compressed pixel data to find the palette behind it
      k = 0;
      // The first pass follows the same opcode rules as the decoder but only advances k and read.
      // Its purpose is to find where the compressed stream ends.
      read = offset + 28;
      j = 0;

      while (k < x * y && j == 0)
      {
        readx = read;
        b = res[read];
        g = res[read + 1];
        n = res[read + 2];
        if (b == 0)
        {
          k += g;
          read += 3;
        }
        if (b > 0 && b < 0x80)
        {
          read++;
          k += b;
          read += b;
        }
        if (b == 0x80)
        {
          i = ((n & 0x7F) << 8) + g;
          if (i == 0)
          {
            j = 1;
            read += 3;
          }
          if (i > 0 && n < 0x80)
          {
            k += (((n & 0x7F) << 8) + g);
            read += 3;
          }
          if (n >= 0x80 && n < 0xC0)
          {
            read += 3;
            i = ((n & 0x7F) << 8) + g;
            k += i;
            read += i;
          }
          if (n == 0xC0)
          {
            read += 3;
          }
          if (n > 0xC0)
          {
            read += 3;
            i = ((n & 0x3F) << 8) + g;
            read++;
            k += i;
          }
        }
        if (b > 0x80)
        {
          k += (b & 0x7f);
          read++;
        }
        if (readx == read)
        {
          Debug.Log("**NIX** " + read + ", " + b + ", " + g + ", " + n);
        }
      }

      // the palette: 256 RGB entries, color 0 is transparent
      pal = read + 7;
      for (i = 0; i < 256; i++)
      {
        colors[i].r = res[pal];
        pal++;
        colors[i].g = res[pal];
        pal++;
        colors[i].b = res[pal];
        pal++;
        colors[i].a = 255;
      }
      colors[0].a = 0;

      // second pass: decode the pixel data with the palette
      bitmap = new Color32[x * y];
      // The second pass restarts at the pixel data and decodes it with the palette just read
      // instead of texpalette.
      read = offset + 28;

      // Safety:
      for (i = 0; i < x * y; i++)
      {
        // Here alpha is cleared too, so skipped pixels come out fully transparent. Palette entry 0
        // is transparent as well.
        bitmap[i].r = 0;
        bitmap[i].g = 0;
        bitmap[i].b = 0;
        bitmap[i].a = 0;
      }
      k = 0;
      j = 0;

      // Same opcode handling as extract_bitmap. Run and literal colors come from the embedded
      // palette.
      while (k < x * y && j == 0)
      {
        readx = read;
        b = res[read];
        g = res[read + 1];
        n = res[read + 2];
        if (b == 0)
        {
          for (i = 0; i < g; i++)
          {
            bitmap[k] = colors[n];
            k++;
          }
          read += 3;
        }
        if (b > 0 && b < 0x80)
        {
          read++;
          for (i = 0; i < b; i++)
          {
            bitmap[k] = colors[res[read]];
            k++;
            read++;
          }
        }
        if (b == 0x80)
        {
          i = ((n & 0x7F) << 8) + g;
          if (i == 0)
          {
            j = 1;
            read += 3;
          }
          if (i > 0 && n < 0x80)
          {
            k += (((n & 0x7F) << 8) + g);
            read += 3;
          }
          if (n >= 0x80 && n < 0xC0)
          {
            read += 3;
            i = ((n & 0x7F) << 8) + g;
            for (rep = 0; rep < i; rep++)
            {
              bitmap[k] = colors[res[read]];
              k++;
              read++;
            }
          }
          if (n == 0xC0)
          {
            read += 3;
          }
          if (n > 0xC0)
          {
            read += 3;
            i = ((n & 0x3F) << 8) + g;
            t = res[read];
            read++;
            for (rep = 0; rep < i; rep++)
            {
              bitmap[k] = colors[t];
              k++;
            }
          }
        }
        if (b > 0x80)
        {
          k += (b & 0x7f);
          read++;
        }
        if (readx == read)
        {
          Debug.Log("**NIX** " + read + ", " + b + ", " + g + ", " + n);
        }
      }
      decoded = 1;
    }

    // Same 16x16 gradient placeholder as extract_bitmap, for any compression other than 2 or 4.
    if (decoded == 0)
    {
      x = 16;
      y = 16;
      bitmap = new Color32[x * y];  // bitmap.length must not be 0 because planes will turn black...
      for (j = 0; j < y; j++)
      {
        for (i = 0; i < x; i++)
        {
          bitmap[i + j * x].r = (byte)(j << 4);
          bitmap[i + j * x].g = (byte)((i + j) << 3);
          bitmap[i + j * x].b = (byte)(i << 4);
          bitmap[i + j * x].a = (byte)(255);
        }
      }
    }
    extract_bitmap_sizex = x;
    extract_bitmap_sizey = y;

    return bitmap;
  }

  /// <summary>
  /// Decodes with extract_bitmap and wraps the pixels in a Texture2D of the decoded size. tex_clamp
  /// picks clamp or repeat wrapping, and gen_mipmaps controls mipmap creation.
  /// </summary>
  Texture2D extract_bitmap_tex(int offset, ref byte[] res, bool tex_clamp, bool gen_mipmaps)
  {
    Color32[] colors = extract_bitmap(offset, ref res);

    // extract_bitmap() sets the size of the bitmap
    int sizex = extract_bitmap_sizex;
    // Read immediately, before any other decode can overwrite the shared size fields.
    int sizey = extract_bitmap_sizey;

    // Create a new Texture2D with the appropriate dimensions
    Texture2D tex = new Texture2D(sizex, sizey, TextureFormat.RGB24, gen_mipmaps);
    // RGB24 has no alpha channel, so transparency from the decoder is dropped. SetPixels32 needs
    // exactly width*height colors, which the decoder's size fields guarantee.
    tex.SetPixels32(colors);

    // Apply texture settings
    if (tex_clamp)
      tex.wrapMode = TextureWrapMode.Clamp;
    else
      tex.wrapMode = TextureWrapMode.Repeat;
    tex.filterMode = FilterMode.Bilinear;
    // Uploads the pixels; mipmaps are recalculated only when gen_mipmaps is true.
    tex.Apply(gen_mipmaps);

    return tex;
  }

  /// <summary>
  /// Decodes a bitmap and doubles it in both directions. Each source pixel becomes a 2x2 block, and
  /// a corner takes a neighbour's color when that neighbour matches an adjacent one, in the manner
  /// of Scale2x/EPX. A 64x32 bitmap gives a 128x64 texture.
  /// </summary>
  Texture2D extract_bitmap_tex_2X(int offset, ref byte[] res, bool tex_clamp, bool gen_mipmaps)
  {
    Color32[] bitmap = extract_bitmap(offset, ref res);
    // Allocated from the sizes just set by extract_bitmap, before they are doubled below.
    Color32[] newbitmap = new Color32[extract_bitmap_sizex * 2 * extract_bitmap_sizey * 2];

    int x, y, le, ri, ol, or, ox, ux, oy, oz, uy, uz;
    Color32 center, left, right, oben, unten;
    bool b1, b2, b3, b4;

    for (y = 0; y < extract_bitmap_sizey; y++)
    {
      for (x = 0; x < extract_bitmap_sizex; x++)
      {
        // Neighbours wrap around the edges, so column 0's left neighbour is the last column and
        // row 0's upper neighbour is the last row. This suits textures that tile.
        le = x - 1;
        if (le < 0)
          le = extract_bitmap_sizex - 1;
        ri = x + 1;
        if (ri == extract_bitmap_sizex)
          ri = 0;
        ol = y - 1;
        if (ol < 0)
          ol = extract_bitmap_sizey - 1;
        or = y + 1;
        if (or == extract_bitmap_sizey)
          or = 0;

        // oben is the pixel above, unten the pixel below. Colors are compared on all four
        // channels.
        center = bitmap[(x + y * extract_bitmap_sizex)];
        oben = bitmap[(x + ol * extract_bitmap_sizex)];
        right = bitmap[(ri + y * extract_bitmap_sizex)];
        left = bitmap[(le + y * extract_bitmap_sizex)];
        unten = bitmap[(x + or * extract_bitmap_sizex)];

        ox = x * 2;
        ux = x * 2 + 1;
        oy = y * 2;
        oz = y * 2 + 1;
        uy = y * 2;
        uz = y * 2 + 1;

        // All four cells of the block start as the center color. They are top-left, top-right,
        // bottom-left and bottom-right, at indices (2x,2y), (2x+1,2y), (2x,2y+1) and (2x+1,2y+1).
        newbitmap[ox + (2 * extract_bitmap_sizex * oy)] = center;
        newbitmap[ux + (2 * extract_bitmap_sizex * uy)] = center;
        newbitmap[ox + (2 * extract_bitmap_sizex * uz)] = center;
        newbitmap[ux + (2 * extract_bitmap_sizex * oz)] = center;

        b1 = false;
        if ((oben.r == right.r) && (oben.g == right.g) && (oben.b == right.b) && (oben.a == right.a))
          b1 = true;

        b2 = false;
        if ((oben.r == left.r) && (oben.g == left.g) && (oben.b == left.b) && (oben.a == left.a))
          b2 = true;

        b4 = false;
        if ((right.r == unten.r) && (right.g == unten.g) && (right.b == unten.b) && (right.a == unten.a))
          b4 = true;

        b3 = false;
        if ((left.r == unten.r) && (left.g == unten.g) && (left.b == unten.b) && (left.a == unten.a))
          b3 = true;

        // A corner is replaced only when its two bordering neighbours match and neither matches
        // the neighbour on the opposite side. For example, top-left takes oben when oben equals
        // left, left differs from unten and oben differs from right.
        if (b2 && !b3 && !b1)
          newbitmap[ox + (2 * extract_bitmap_sizex * oy)] = oben;
        if (b1 && !b2 && !b4)
          newbitmap[ux + (2 * extract_bitmap_sizex * uy)] = right;
        if (b3 && !b4 && !b2)
          newbitmap[ox + (2 * extract_bitmap_sizex * oz)] = left;
        if (b4 && !b1 && !b3)
          newbitmap[ux + (2 * extract_bitmap_sizex * uz)] = unten;
      }
    }

    // The shared size fields now describe the doubled texture, so later reads see twice the
    // decoded width and height.
    extract_bitmap_sizex *= 2;
    extract_bitmap_sizey *= 2;

    // Built like extract_bitmap_tex: RGB24 drops alpha, the same wrap choice applies, and
    // filtering is bilinear.
    Texture2D tex = new Texture2D(extract_bitmap_sizex, extract_bitmap_sizey, TextureFormat.RGB24, gen_mipmaps);
    tex.SetPixels32(newbitmap);
    if (tex_clamp)
      tex.wrapMode = TextureWrapMode.Clamp;
    else
      tex.wrapMode = TextureWrapMode.Repeat;
    tex.filterMode = FilterMode.Bilinear;
    tex.Apply(gen_mipmaps);

    return tex;
  }
}
