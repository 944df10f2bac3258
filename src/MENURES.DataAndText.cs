/*
 * Tables for the data files, the two settings menus and the mission browser, plus two routines
 * that work on loaded data. parse_res turns a resource file's directory into the idx_* index:
 * first one row per chunk, then one row per sub-block of every chunk whose type is 2 or more.
 * find_chunkid looks those rows up by id. The jprint_* wrappers turn a top-based y into a texture
 * row and hand a pixel setter to one of two drawers: jprint_border_set draws an outlined string,
 * and jprint_pal_set draws a shaded one without an outline. Both drawers walk the same bitmap
 * fonts and use tncharxoff as column boundaries.
 */
using UnityEngine;

public partial class MENURES : MonoBehaviour
{
  // data files
  public static string[] ALL_RES = { "DATA/RESTNOBJ.RES", "DATA/RESGAME.RES", "DATA/RESBASE.RES", "DATA/RESMISS.RES", "DATA/RESSOUND.RES",
    "DATA/DEMO1GAM.RES", "DATA/DEMO1MIS.RES", "DATA/DEMO2GAM.RES", "DATA/DEMO2MIS.RES", "DATA/DEMOSND.RES",
    "DATA/DEMOOBJ.RES", "DATA/DEMOXTRA.RES", "DATA/RESHLMHI.RES", "DATA/RESHLMHN.RES" };
  public static string[] ALL_PLNTS = { "DATA/PLANET_0.RES", "DATA/PLANET_1.RES", "DATA/PLANET_2.RES", "DATA/PLANET_3.RES", "DATA/PLANET_4.RES" };
  public static string[] ALL_SKYS = { "DATA/SKY0.RES", "DATA/SKY1.RES", "DATA/SKY2.RES", "DATA/SKY3.RES", "DATA/SKY4.RES", "DATA/SKY0N.RES" };
  /// <summary>
  /// Index n names MAPnn, the same index as MISSnn in ALL_MISSIONS.
  /// </summary>
  public static string[] ALL_MAPS = {
    "DATA/MAP00.RES", "DATA/MAP01.RES", "DATA/MAP02.RES", "DATA/MAP03.RES", "DATA/MAP04.RES", "DATA/MAP05.RES", "DATA/MAP06.RES", "DATA/MAP07.RES",
    "DATA/MAP08.RES", "DATA/MAP09.RES", "DATA/MAP10.RES", "DATA/MAP11.RES", "DATA/MAP12.RES", "DATA/MAP13.RES", "DATA/MAP14.RES", "DATA/MAP15.RES",
    "DATA/MAP16.RES", "DATA/MAP17.RES", "DATA/MAP18.RES", "DATA/MAP19.RES", "DATA/MAP20.RES", "DATA/MAP21.RES", "DATA/MAP22.RES", "DATA/MAP23.RES",
    "DATA/MAP24.RES", "DATA/MAP25.RES", "DATA/MAP26.RES", "DATA/MAP27.RES", "DATA/MAP28.RES", "DATA/MAP29.RES", "DATA/MAP30.RES", "DATA/MAP31.RES",
    "DATA/MAP32.RES", "DATA/MAP33.RES", "DATA/MAP34.RES", "DATA/MAP35.RES", "DATA/MAP36.RES", "DATA/MAP37.RES", "DATA/MAP38.RES", "DATA/MAP39.RES",
    "DATA/MAP40.RES", "DATA/MAP41.RES", "DATA/MAP42.RES", "DATA/MAP43.RES", "DATA/MAP44.RES", "DATA/MAP45.RES", "DATA/MAP46.RES", "DATA/MAP47.RES",
    "DATA/MAP48.RES", "DATA/MAP49.RES", "DATA/MAP50.RES", "DATA/MAP51.RES", "DATA/MAP52.RES", "DATA/MAP53.RES", "DATA/MAP54.RES", "DATA/MAP55.RES" };
  public static string[] ALL_MISSIONS = {
    "DATA/MISS00.RES", "DATA/MISS01.RES", "DATA/MISS02.RES", "DATA/MISS03.RES", "DATA/MISS04.RES", "DATA/MISS05.RES", "DATA/MISS06.RES", "DATA/MISS07.RES",
    "DATA/MISS08.RES", "DATA/MISS09.RES", "DATA/MISS10.RES", "DATA/MISS11.RES", "DATA/MISS12.RES", "DATA/MISS13.RES", "DATA/MISS14.RES", "DATA/MISS15.RES",
    "DATA/MISS16.RES", "DATA/MISS17.RES", "DATA/MISS18.RES", "DATA/MISS19.RES", "DATA/MISS20.RES", "DATA/MISS21.RES", "DATA/MISS22.RES", "DATA/MISS23.RES",
    "DATA/MISS24.RES", "DATA/MISS25.RES", "DATA/MISS26.RES", "DATA/MISS27.RES", "DATA/MISS28.RES", "DATA/MISS29.RES", "DATA/MISS30.RES", "DATA/MISS31.RES",
    "DATA/MISS32.RES", "DATA/MISS33.RES", "DATA/MISS34.RES", "DATA/MISS35.RES", "DATA/MISS36.RES", "DATA/MISS37.RES", "DATA/MISS38.RES", "DATA/MISS39.RES",
    "DATA/MISS40.RES", "DATA/MISS41.RES", "DATA/MISS42.RES", "DATA/MISS43.RES", "DATA/MISS44.RES", "DATA/MISS45.RES", "DATA/MISS46.RES", "DATA/MISS47.RES",
    "DATA/MISS48.RES", "DATA/MISS49.RES", "DATA/MISS50.RES", "DATA/MISS51.RES", "DATA/MISS52.RES", "DATA/MISS53.RES", "DATA/MISS54.RES", "DATA/MISS55.RES" };
  public static string[] ALL_MUSIC = { "DATA/MUSIC0.WAV", "DATA/MUSIC1.WAV", "DATA/MUSIC2.WAV", "DATA/MUSIC3.WAV", "DATA/MUSIC4.WAV" };

  /// <summary>
  /// Parallel by index to the name lists above: 14 entries for ALL_RES's 14 files, 5 for the
  /// planets and 6 for the skies.
  /// </summary>
  public static int[] RES_AVAIL = new int[14], PLNT_AVAIL = new int[5], SKYS_AVAIL = new int[6];
  public static int[] MAPS_AVAIL = new int[NUMBEROFMISSIONS], MISS_AVAIL = new int[NUMBEROFMISSIONS], MUSIC_AVAIL = new int[NUMBEROFMUSIC];
  static bool RES_DEMO1_AVAIL, RES_DEMO2_AVAIL, RES_FULL_AVAIL;

  // sound chunks (demo list, 0 = end)
  int[] tn_sound_idx = { 1999, 2184, 1911, 2047, 2059, 2082, 2005, 2097, 2106, 1940, 2842, 2859, 2866, 1941, 1942, 2020, 1987, 2046, 1956, 1957, 1945, 1960, 1911, 0 };

  // look and strafe rate in the menu
  float speed = 12.0f;

  // settings (see Update_Settings); the settings file may set RSB ids 32..63
  public static int[] GAME_SETTINGS_VALUE = new int[16];
  public static int[] RSB_SETTINGS_VALUE = new int[32];
  /// <summary>
  /// Each default must lie between 0 and the maximum at the same index. For example, index 6,
  /// Height offset, defaults to 4, which is "0.0 m", and index 7 defaults to 1, which is "0 deg".
  /// </summary>
  int[] GAME_SETTINGS_DEFAULT_VALUE = { 0, 2, 0, 1, 0, 0, 4, 1, 0, 1, 0, 2, 2, 0, 0, 1 };
  /// <summary>
  /// Each maximum is the last index of the matching row of GAME_VALUES_SET_SET, for example 7 for
  /// the eight resolutions, so adding a choice means changing both tables.
  /// </summary>
  int[] GAME_SETTINGS_MAX_VALUE = { 7, 7, 2, 3, 1, 4, 7, 7, 2, 7, 2, 2, 2, 1, 1, 1 };
  int[] RSB_SETTINGS_DEFAULT_VALUE = { 0, 3, 3, 0, 0, 0, 0, 0, 0, 0, 1, 1, 1, 0, 1, 0 };
  /// <summary>
  /// As with the game settings, each maximum is the matching RSB row's length minus one, for
  /// example 5 for the six walking speeds.
  /// </summary>
  int[] RSB_SETTINGS_MAX_VALUE = { 1, 7, 4, 3, 1, 4, 4, 4, 4, 4, 2, 3, 5, 1, 2, 1 };

  /// <summary>
  /// Setting names, parallel by index to the value rows, defaults and maximums: name i offers row i
  /// of GAME_VALUES_SET_SET.
  /// </summary>
  string[] GAME_SETTINGS = { "Music", "Sound volume", "Rain sound", "HUD", "Mission start", "VR arms", "Height offset", "Controller angle",
    "Display mode", "Resolution", "Texture filter", "Rain and snow", "Water", "Help on startup", "Debug mode", "FPS display" };
  /// <summary>
  /// Row 14 lists "On" before "Off", unlike rows 13 and 15, so its value 0, which is the default,
  /// means On.
  /// </summary>
  string[][] GAME_VALUES_SET_SET = {
    new string[] { "Off", "On 100%", "On 75%", "On 50%", "On 40%", "On 30%", "On 20%", "On 10%" },
    new string[] { "100%", "75%", "50%", "40%", "30%", "20%", "10%", "Off" },
    new string[] { "Off", "From data files", "Built-in" },
    new string[] { "Off", "Flat compass", "Ring compass", "Ring + helmet" },
    new string[] { "On the ground", "Drop from the air" },
    new string[] { "Both arms", "Right arm", "Both with controllers", "Right with controller", "No arms" },
    new string[] { "Auto (1.8 m)", "+0.3 m", "+0.2 m", "+0.1 m", "0.0 m", "-0.1 m", "-0.2 m", "-0.3 m" },
    new string[] { "-15 deg", "0 deg", "-20 deg", "-10 deg", "-5 deg", "+5 deg", "+10 deg", "+15 deg" },
    new string[] { "Window", "Fullscreen window", "Fullscreen" },
    new string[] { "640x480", "1024x768", "1280x960", "1280x800", "1440x900", "1680x1050", "1600x900", "1920x1080" },
    new string[] { "Point", "Bilinear", "Trilinear" },
    new string[] { "Off", "Type A", "Type B" },
    new string[] { "Plain", "Retro", "Animated" },
    new string[] { "Off", "On" },
    new string[] { "On", "Off" },
    new string[] { "Off", "On" } };

  /// <summary>
  /// Parallel by index to RSB_VALUES_SET_SET and to the RSB defaults and maximums.
  /// </summary>
  string[] RSB_SETTINGS = { "Computed shadows", "Sun direction", "Sun height", "Weather", "Builder groups", "Group 1", "Group 2", "Group 3",
    "Group 4", "Group 5", "Repair", "Fuel and energy", "Walking speed", "Target assistant", "Enemy display", "Clueless enemies" };
  /// <summary>
  /// Row 11 gives the same label to values 1 to 3, so three different stored values all read
  /// "Unlimited".
  /// </summary>
  string[][] RSB_VALUES_SET_SET = {
    new string[] { "Off", "On" },
    new string[] { "0 deg", "45 deg", "90 deg", "135 deg", "180 deg", "225 deg", "270 deg", "315 deg" },
    new string[] { "0 deg", "10 deg", "25 deg", "45 deg", "75 deg" },
    new string[] { "From mission", "Clear", "Rain", "Snow" },
    new string[] { "Off", "On" },
    new string[] { "Set 1", "Set 2", "Set 3", "Set 4", "Set 5" },
    new string[] { "Set 1", "Set 2", "Set 3", "Set 4", "Set 5" },
    new string[] { "Set 1", "Set 2", "Set 3", "Set 4", "Set 5" },
    new string[] { "Set 1", "Set 2", "Set 3", "Set 4", "Set 5" },
    new string[] { "Set 1", "Set 2", "Set 3", "Set 4", "Set 5" },
    new string[] { "Off", "Autorepair", "Invincible" },
    new string[] { "Normal", "Unlimited", "Unlimited", "Unlimited" },
    new string[] { "12", "12, diagonal fix", "24, diagonal fix", "24, no slowdown", "36, no slowdown", "60, no slowdown" },
    new string[] { "Off", "On" },
    new string[] { "Groups hidden", "Groups shown", "Unlimited sensor" },
    new string[] { "Off", "On" } };

  // texts of the mission browser
  string[] MISSION_TYPE = {
    "Mission 1: Training", "Mission 2: Patrol", "Mission 3: Recon", "Mission 4: Search and destroy",
    "Mission 5: Patrol", "Mission 6: Recon", "Mission 7: Defend the base", "Mission 8: Escort",
    "Mission 9: Raid", "Mission 10: Rescue", "Mission 11: Search and destroy", "Mission 12: Patrol",
    "Mission 13: Hold the line", "Mission 14: Recon", "Mission 15: Escort", "Mission 16: Raid",
    "Mission 17: Defend the base", "Mission 18: Search and destroy", "Mission 19: Rescue", "Mission 20: Patrol",
    "Mission 21: Ambush", "Mission 22: Recon", "Mission 23: Escort", "Mission 24: Raid",
    "Mission 25: Hold the line", "Mission 26: Search and destroy", "Mission 27: Rescue", "Mission 28: Patrol",
    "Mission 29: Defend the base", "Mission 30: Ambush", "Mission 31: Recon", "Mission 32: Raid",
    "Mission 33: Escort", "Mission 34: Search and destroy", "Mission 35: Hold the line", "Mission 36: Rescue",
    "Mission 37: Patrol", "Mission 38: Ambush", "Mission 39: Defend the base", "Mission 40: Raid",
    "Mission 41: Recon", "Mission 42: Escort", "Mission 43: Search and destroy", "Mission 44: Hold the line",
    "Mission 45: Rescue", "Mission 46: Ambush", "Mission 47: Patrol", "Mission 48: Raid",
    "Mission 49: Defend the base", "Mission 50: Recon", "Mission 51: Escort", "Mission 52: Search and destroy",
    "Mission 53: Hold the line", "Mission 54: Raid", "Mission 55: Assault", "Mission 56: Final assault" };
  /// <summary>
  /// Ten labels: the five planets with stored shadows, then the same five with computed shadows, so
  /// label 5+p is planet p with computed shadows.
  /// </summary>
  string[] planet_text = {
    "Planet 1, stored shadows", "Planet 2, stored shadows", "Planet 3, stored shadows", "Planet 4, stored shadows", "Planet 5 (night), stored shadows",
    "Planet 1, computed shadows", "Planet 2, computed shadows", "Planet 3, computed shadows", "Planet 4, computed shadows", "Planet 5 (night), computed shadows" };
  /// <summary>
  /// Three weathers, then the same three marked forced, each group in the order clear, snow, rain.
  /// </summary>
  string[] weather_text = { "Weather: clear", "Weather: snow", "Weather: rain", "Weather: clear (forced)", "Weather: snow (forced)", "Weather: rain (forced)" };

  /// <summary>
  /// Builds the chunk index from a whole file held in memory; the int at header offset 124 gives
  /// the directory's position.
  /// </summary>
  void parse_res(ref byte[] res)
  {
    int i, j, entry, wert1, wert2;
    // Start of the directory, which holds a short chunk count and, at +2, the int offset of the
    // first chunk's data.
    int fu_start = read_int(124, ref res);
    int num = read_short(fu_start, ref res);
    int ptr = read_int(fu_start + 2, ref res);

    // Starting again from 0 makes each call replace the previous file's index.
    idx_max = 0;
    for (i = 0; i < num; i++)
    {
      // directory entry: id +0, type +5, length (24 bit) +6, flag +9
      entry = fu_start + 6 + i * 10;
      // While this first loop runs, idx_max equals i, so row i of the index is directory entry i.
      chunkpos[i] = ptr;
      chunkid[i] = read_short(entry, ref res);
      chunktyp[i] = res[entry + 5];
      chunkcon[i] = res[entry + 9];
      idx_cid[idx_max] = chunkid[i];
      idx_adr[idx_max] = ptr;
      idx_typ[idx_max] = chunktyp[i];
      idx_con[idx_max] = chunkcon[i];
      // Only the low 24 bits count as the length.
      idx_len[idx_max] = read_int(entry + 6, ref res) & 0xffffff;
      // Sub-block number 0 marks a row that covers a whole chunk; sub-blocks are numbered from 1.
      idx_num[idx_max] = 0;
      ptr += idx_len[idx_max];
      idx_max++;
      // Chunks lie back to back, and each starts at the previous end rounded up to a multiple of
      // 4: an end at 0x105 puts the next chunk at 0x108, while an end at 0x104 stays.
      if ((ptr & 3) > 0)
        ptr = (ptr & 0x0ffffffc) + 4;
    }

    // Unter-Blocks (type >= 2): count, then count+1 chunk-relative offsets
    for (i = 0; i < num; i++)
    {
      // Types 0 and 1 are plain chunks; only types 2 and up hold a sub-block table.
      if (chunktyp[i] < 2)
        continue;
      for (j = 0; j < read_short(chunkpos[i], ref res); j++)
      {
        // Offset j sits at +2+4j, and offset j+1, right after it, marks where block j ends. With
        // offsets 0x10 and 0x30, block j starts 0x10 into the chunk and is 0x20 long.
        entry = chunkpos[i] + 2 + j * 4;
        wert1 = read_int(entry, ref res) & 0xffffff;
        wert2 = read_int(entry + 4, ref res) & 0xffffff;
        idx_cid[idx_max] = chunkid[i];
        idx_adr[idx_max] = chunkpos[i] + wert1;
        idx_typ[idx_max] = chunktyp[i];
        idx_con[idx_max] = chunkcon[i];
        idx_len[idx_max] = wert2 - wert1;
        idx_num[idx_max] = j + 1;
        idx_max++;
      }
    }
  }

  /// <summary>
  /// Directory rows come before sub-block rows, so a hit is always the whole-chunk row, found by a
  /// linear scan.
  /// </summary>
  int find_chunkid(int id)
  {
    // first row with this id, row 0 if there is none
    for (int i = 0; i < idx_max; i++)
    {
      if (idx_cid[i] == id)
        return i;
    }
    return 0;
  }

  // text output (fonts from GAME_RES); py counts from the top
  void jprint_border(int px, int py, int font, string s, Color fg, Color bg) { jprint_border_set(TEX_text.SetPixel, px, 511 - py, font, s, fg, bg); }
  void jprint_border_debugA(int px, int py, int font, string s, Color fg, Color bg) { jprint_border_set(TEX_debugtext_A.SetPixel, px, 511 - py, font, s, fg, bg); }
  void jprint_border_debugB(int px, int py, int font, string s, Color fg, Color bg) { jprint_border_set(TEX_debugtext_B.SetPixel, px, 511 - py, font, s, fg, bg); }
  void jprint_border_debugC(int px, int py, int font, string s, Color fg, Color bg) { jprint_border_set(TEX_debugtext_C.SetPixel, px, 511 - py, font, s, fg, bg); }
  /// <summary>
  /// With center, the start moves left by half the string width, and SetPixelHSCR clips whatever
  /// falls outside.
  /// </summary>
  void jprint_border_HSCR(int px, int py, int font, string s, Color fg, Color bg, bool center) { jprint_border_set(SetPixelHSCR, jprint_start_x(px, font, s, center), 511 - py, font, s, fg, bg); }
  void jprint_border_debugA_pal(int px, int py, int font, string s, Color fg) { jprint_pal_set(TEX_debugtext_A.SetPixel, px, 511 - py, -1, font, s, fg); }
  void jprint_border_debugB_pal(int px, int py, int font, string s, Color fg) { jprint_pal_set(TEX_debugtext_B.SetPixel, px, 511 - py, -1, font, s, fg); }
  void jprint_border_debugC_pal(int px, int py, int font, string s, Color fg) { jprint_pal_set(TEX_debugtext_C.SetPixel, px, 511 - py, -1, font, s, fg); }
  void jprint_border_HSCR_pal(int px, int py, int font, string s, Color fg, bool center) { jprint_pal_set(SetPixelHSCR, jprint_start_x(px, font, s, center), 511 - py, -1, font, s, fg); }
  // the title rows are stored top first (see UV_title), so its text runs downwards from py
  void jprint_border_TNLOGO_pal(int px, int py, int font, string s, Color fg) { jprint_pal_set(TEX_title.SetPixel, px, py, 1, font, s, fg); }

  // outline pass in bg, then the text in fg; jp_y is the top row, text runs downwards
  void jprint_border_set(System.Action<int, int, Color> setpixel, int px, int jp_y, int font, string s, Color fg, Color bg)
  {
    // Two full passes over the string: pass 0 paints the bg outline around every lit pixel, then
    // pass 1 paints the fg text, so no outline can cover a neighbouring glyph's text.
    int jp_x, charx, charwidth, bx, bh, dx, dy;
    for (int pass = 0; pass < 2; pass++)
    {
      jp_x = px;
      for (int i = 0; i < s.Length; i++)
      {
        // tncharxoff holds column boundaries starting from the space character: character c starts
        // at entry c-32 and ends where c+1 starts, so 'A' (65) spans entries 33 to 34.
        charx = tncharxoff[font, s[i] - 32];
        charwidth = tncharxoff[font, s[i] - 31] - charx;
        // The font strip is stored row by row, tnbitmapwidth wide, and any nonzero red marks a lit
        // pixel.
        for (bx = 0; bx < charwidth; bx++)
          for (bh = 0; bh < tnbitmapheight[font]; bh++)
            if (tnfonts[font, bh * tnbitmapwidth[font] + charx + bx].r > 0)
            {
              // All eight neighbours of a lit pixel get bg, so the outline is one pixel wide on
              // every side, diagonals included.
              if (pass == 1)
                setpixel(jp_x + bx, jp_y - bh, fg);
              else
                for (dx = -1; dx <= 1; dx++)
                  for (dy = -1; dy <= 1; dy++)
                    if (dx != 0 || dy != 0)
                      setpixel(jp_x + bx + dx, jp_y - bh + dy, bg);
            }
        jp_x += charwidth;
      }
    }
  }

  // anti-aliased, no outline; font pixels at 30/255 or below are left out; jp_dy is the row step
  void jprint_pal_set(System.Action<int, int, Color> setpixel, int px, int jp_y, int jp_dy, int font, string s, Color fg)
  {
    int jp_x = px, charx, charwidth, bx, bh;
    float r;
    for (int i = 0; i < s.Length; i++)
    {
      charx = tncharxoff[font, s[i] - 32];
      charwidth = tncharxoff[font, s[i] - 31] - charx;
      for (bx = 0; bx < charwidth; bx++)
        for (bh = 0; bh < tnbitmapheight[font]; bh++)
        {
          r = tnfonts[font, bh * tnbitmapwidth[font] + charx + bx].r / 255.0f;
          // Alpha is 1 and the scaled colour replaces the pixel, so faint glyph edges darken fg
          // rather than blend with what was there.
          if (r > 30.0f / 255.0f)
            setpixel(jp_x + bx, jp_y + jp_dy * bh, new Color(r * fg.r, r * fg.g, r * fg.b, 1.0f));
        }
      jp_x += charwidth;
    }
  }

  // help screen: into HELP_SCREEN_TEX_ORIG (512x512), pixels outside are dropped
  void SetPixelHSCR(int x, int y, Color c)
  {
    // Drops anything outside the 512x512 area, such as centred text that starts left of 0; the
    // buffer is row-major and 512 wide.
    if (x >= 0 && x < 512 && y >= 0 && y < 512)
      HELP_SCREEN_TEX_ORIG[x + 512 * y] = c;
  }

  // centred text starts half its width to the left
  int jprint_start_x(int px, int font, string s, bool center)
  {
    // The total glyph width is halved with integer division: a 101-wide string centred at 256
    // starts at 206. Without center, px is returned unchanged.
    int w = 0;
    if (center)
      for (int i = 0; i < s.Length; i++)
        w += tncharxoff[font, s[i] - 31] - tncharxoff[font, s[i] - 32];
    return px - w / 2;
  }
}
