/*
 * Builds and refreshes the in-game overlays around the main camera: a 512x512 top-down map, a
 * small target panel, a helmet sphere carrying a map window and bars, health, weapon and energy
 * quads, a strip or ring compass, a five-page help overlay and sixteen noise overlay slots with
 * sounds. Awake bakes fixed pixels into arrays and creates every mesh, texture and object.
 * LateUpdate restores those arrays each frame, draws markers, bars and text over them, uploads
 * them with Apply, and places each overlay relative to the camera. Text comes from the jprint
 * routines, which read glyph bitmaps from RES and each write to one target buffer. Public static
 * flags such as MAP_is_visible, Helm_is_visible, Helm_is_not_visible, the endscreen values and
 * PLAY_HELP_SCREEN_aktiv carry state into and out of the class, and Start_HUD_Grizzle needs Awake
 * to have run first.
 */
using UnityEngine;

public class HUDMapDisplay : MonoBehaviour {
	/// <summary>
	/// When set, LateUpdate begins the end sequence once Time.time passes endscreen_start.
	/// endscreen_visible then latches the sequence on, so the counters and the sound run once.
	/// endscreen_exit is raised after endscreen_end.
	/// </summary>
	public static bool endscreen;
	public static bool endscreen_visible;
	public static bool endscreen_exit;
	/// <summary>
	/// Both hold Time.time values. endscreen_end stays 0 until the end screen first appears and
	/// then becomes that moment plus 7 seconds, so 0 is the test that no deadline has been set yet.
	/// </summary>
	public static float endscreen_start;
	public static float endscreen_end;
	public static float endscreen_explosion_start;
	public static int endscreen_explosion_num;
	/// <summary>
	/// Four free text lines, drawn on the debug page (help state 1) at rows 50, 70, 90 and 110
	/// whenever HUD_DEBUG_OUT_ACTIVE is true.
	/// </summary>
	public static string HUD_DEBUG_OUT_A;
	public static string HUD_DEBUG_OUT_B;
	public static string HUD_DEBUG_OUT_C;
	public static string HUD_DEBUG_OUT_D;
	public static bool HUD_DEBUG_OUT_ACTIVE;
	/// <summary>
	/// fps_count and fps_add sum 1/deltaTime over 30 frames, and fps_last keeps the rounded average
	/// shown on the debug page. fps_dist holds the previous camera position, and fps_len holds the
	/// horizontal speed derived from it.
	/// </summary>
	private int fps_count;
	private float fps_add;
	private float fps_last;
	private Vector3 fps_dist;
	private float fps_len;
	private float fps_len_3d;
	
	private int debug_countx;
	
	/// <summary>
	/// Both are UI objects with a RawImage, looked up by name in Awake; HUDMAP shows map_tex and
	/// HUDENEMY shows map_enemy_tex.
	/// </summary>
	private GameObject HUDMAP;
	private GameObject HUDENEMY;
	public static GameObject HUDTARGETCROSS;
	
	public Texture2D HUDTARGETCROSS_TEX;
	
	public Mesh HUDSPHERE_MESH;
	private Texture2D HUDSPHERE_TEX;
	public static GameObject HUDSPHERE;
	
	public Texture2D HUDHEALTH_TEX;
	private Mesh HUDHEALTH_MESH;
	public static GameObject HUDHEALTH;
	/// <summary>
	/// Kept as fields because LateUpdate rewrites the health quad's corners and atlas cell every
	/// frame.
	/// </summary>
	private Vector3[] HUDHEALTH_VX;
	private Vector2[] HUDHEALTH_UV;
	
	private Texture2D HUDWEAPON_TEX;
	/// <summary>
	/// Two 256x256 buffers that Awake swaps between to add a black outline and a half-transparent
	/// halo around the weapon icons.
	/// </summary>
	private Color[] HUDWEAPON_TEX_ORIG;
	private Color[] HUDWEAPON_TEX_WORK;
	public static Mesh HUDWEAPON_MESH;
	public static GameObject HUDWEAPON;
	private Vector3[] HUDWEAPON_VX;
	private Vector2[] HUDWEAPON_UV;
	
	public Texture2D HUDENERGY_TEX;
	/// <summary>
	/// HUDENERGY_TEX is the source art, read as a 256-pixel-wide image. HUDENERGY_TEX_GFX is the
	/// 64-wide texture actually shown, rebuilt each frame from HUDENERGY_TEX_MOD, which is
	/// assembled from strips of HUDENERGY_TEX_ORIG.
	/// </summary>
	private Texture2D HUDENERGY_TEX_GFX;
	private Color[] HUDENERGY_TEX_ORIG;
	private Color[] HUDENERGY_TEX_MOD;
	private int HUDENERGY_TEX_SIZE;
	public static GameObject HUDENERGY;
	private MeshFilter HUDENERGY_MF;
    private MeshRenderer HUDENERGY_MR;
	private Mesh HUDENERGY_MESH;
	private Vector3[] HUDENERGY_VX;
	private Vector2[] HUDENERGY_UV;
	
	private Texture2D HUDDEATHBOX_TEX;
	private Color[] HUDDEATHBOX_TEX_ORIG;
	private Mesh HUDDEATHBOX_MESH;
	private GameObject HUDDEATHBOX;
	private MeshRenderer HUDDEATHBOX_MR;
    private MeshFilter HUDDEATHBOX_MF;

	/// <summary>
	/// Compass texture side, 512 or 1024. It must stay a power of two because jprint_kompass_border
	/// wraps columns using size-1 as a bit mask.
	/// </summary>
	private static int HUDKOMPASS_TEX_SIZE;
	private Texture2D HUDKOMPASS_TEX;
	/// <summary>
	/// Base compass pixels with the line and the letters. LateUpdate restores the bottom 12 rows of
	/// this array into the texture each frame before it draws the enemy ticks.
	/// </summary>
	public static Color[] HUDKOMPASS_TEX_ORIG;
	private Mesh HUDKOMPASS_MESH;
	public static GameObject HUDKOMPASS;
	private MeshRenderer HUDKOMPASS_MR;
    private MeshFilter HUDKOMPASS_MF;

	public static GameObject PLAY_HELP_SCREEN;
	private Texture2D PLAY_HELP_SCREEN_TEX_PAGE1;
	public static Texture2D PLAY_HELP_SCREEN_TEX_PAGE2;
	private Texture2D PLAY_HELP_SCREEN_TEX_PAGE3;
	private Texture2D PLAY_HELP_SCREEN_TEX_PAGE4;
	private Texture2D PLAY_HELP_SCREEN_TEX_PAGE5;
	private Color[] PLAY_HELP_SCREEN_TEX_ORIG;
	private Mesh PLAY_HELP_SCREEN_MESH;
	public static MeshRenderer PLAY_HELP_SCREEN_MESHRENDERER;
	private Vector3[] PLAY_HELP_SCREEN_VX;
	private Vector2[] PLAY_HELP_SCREEN_UV;
	/// <summary>
	/// Help overlay state: -1 hidden, 0 startup hint (page 1), 1 debug page (page 2), and 2 to 4
	/// the three help pages (textures 3 to 5). The help input steps the state 2, then 3, then 4,
	/// then -1.
	/// </summary>
	public static int PLAY_HELP_SCREEN_aktiv;
	
	public Texture2D PLAY_TEX_HELP_1;
	public Texture2D PLAY_TEX_HELP_2;
	public Texture2D PLAY_TEX_HELP_3;
	
	/// <summary>
	/// Sixteen overlay slots. HUDGRIZZLE_OFFSET_A is a slot's strength, with 0 meaning free.
	/// HUDGRIZZLE_nexttime is the Time.time at which the slot's last sound ends, so a slot is
	/// reused only after both have run out.
	/// </summary>
	public static int HUDGRIZZLE_MAX;
	public static Texture2D HUDGRIZZLE_TEX;
	public static Color[] HUDGRIZZLE_TEX_ORIG;
	public static Mesh[] HUDGRIZZLE_MESH;
	public static GameObject[] HUDGRIZZLE;
	public static MeshRenderer[] HUDGRIZZLE_MR;
	public static MeshFilter[] HUDGRIZZLE_MF;
	public static float[] HUDGRIZZLE_OFFSET_A;
	private static float[] HUDGRIZZLE_nexttime;
	private float HUDGRIZZLE_OFFSET_X;
	private float HUDGRIZZLE_OFFSET_Y;
	private float HUDGRIZZLE_ROT;
	public Texture2D HUDGRIZZLE_L_TEX;
	public Texture2D HUDGRIZZLE_N_TEX;
	private Material GrizzleMaterial;
	private static AudioSource[] HUDGRIZZLE_aud;
	private static AudioClip[] HUDGRIZZLE_clip;
	private static float[] HUDGRIZZLE_clip_length;
	
	/// <summary>
	/// 134 pixels of the helmet texture's energy bar row, saved in Awake before LateUpdate starts
	/// overwriting that row, so the full-bar colours can be redrawn at any length.
	/// </summary>
	private Color[] hlmtx_energybar;
	
	public Texture2D HELMHEALTH_TEX;
	private Color[] HELMHEALTH_TEX_ORIG;
	
	public Texture2D HELMWARNING_TEX;
	private Color[] HELMWARNING_TEX_ORIG;
	
	public float HEALTH_FORWARD;
	public float HEALTH_RIGHT;
	public float HEALTH_HEIGHT;
	
	public static bool MAP_is_visible;
	public static bool Helm_is_visible;
	public static bool Helm_is_not_visible;
	private Texture2D map_tex;
	private Color[] map_tex_orig;
	private Texture2D map_enemy_tex;
	private Color[] map_enemy_tex_orig;
	
	/// <summary>
	/// Side length of the square target-info texture; the red edge marks, the yellow border and the
	/// text rows are all placed relative to it.
	/// </summary>
	private int met_width = 64;
	
	public static bool toggle_help;
	/// <summary>
	/// Outcome shown on the end screen: 0 aborted, 1 successful, 2 failure; Awake sets it to -1.
	/// Values 1 and 2 also raise the won and death counters, and 1+escape_mode selects the end
	/// sound.
	/// </summary>
	public static int escape_mode;
	
	/// <summary>
	/// Writes into the help-screen buffer at the row-major index y*512+x and drops any point
	/// outside 0..511. Because of this, the HSCR print routines can draw outlines past the edge
	/// without checks.
	/// </summary>
	private void SetPixelHSCR(int x, int y, Color c) {
		if (x >= 0 && x < 512 && y >= 0 && y < 512) {
			int v = y * 512 + x;
			PLAY_HELP_SCREEN_TEX_ORIG[v] = c;
		}
	}
	
	/// <summary>
	/// Draws outlined text into the help-screen buffer. tncharxoff[font, ch-32] is the glyph's x
	/// start in the font bitmap, and the next entry minus it is the glyph's width, so characters
	/// are indexed from the space character. py counts down from the top, hence 511-py. With center
	/// set, px is the middle of the string: a total width of 60 at px 256 starts drawing at 226.
	/// </summary>
	private void jprint_border_HSCR(int px, int py, int font, string s, Color fg, Color bg, bool center) {
		int jp_x, jp_y, charx, charwidth, bitmapvectorsteps, bitmaph, bitmapv, i;
		int jp_x_center;
		jp_y = 511 - py;
		jp_x_center = 0;
		if (center) {
			jp_x_center = 0;
			for (i = 0; i < s.Length; i++) {
				charx = RES.tncharxoff[font, s[i] - 32]; //position of char bitmap in tnfonts
				charwidth = (RES.tncharxoff[font, s[i] - 31] - charx);//width of char bitmap
				jp_x_center += charwidth;
			}
			jp_x = px - jp_x_center / 2;
		} else {
			jp_x = px;
		}
		int jp_x_start = jp_x;
		//border into Textur
		jp_y = 511 - py;
		// First pass: every set glyph pixel stamps bg on its eight neighbours, which builds a
		// one-pixel outline. The fg pass must come second, or the outline of one letter pixel
		// would cover the body of the next.
		for (i = 0; i < s.Length; i++) {
			charx = RES.tncharxoff[font, s[i] - 32]; //position of char bitmap in tnfonts
			charwidth = (RES.tncharxoff[font, s[i] - 31] - charx);//width of char bitmap
			for (bitmapvectorsteps = 0; bitmapvectorsteps < charwidth; bitmapvectorsteps++) {
				for (bitmaph = 0; bitmaph < RES.tnbitmapheight[font]; bitmaph++) {
					if (RES.tnfonts[font, bitmaph * RES.tnbitmapwidth[font] + charx + bitmapvectorsteps].r > 0) {
						SetPixelHSCR(jp_x + bitmapvectorsteps - 1, jp_y - bitmaph, bg);
						SetPixelHSCR(jp_x + bitmapvectorsteps + 1, jp_y - bitmaph, bg);
						SetPixelHSCR(jp_x + bitmapvectorsteps - 1, jp_y - bitmaph - 1, bg);
						SetPixelHSCR(jp_x + bitmapvectorsteps + 1, jp_y - bitmaph - 1, bg);
						SetPixelHSCR(jp_x + bitmapvectorsteps - 1, jp_y - bitmaph + 1, bg);
						SetPixelHSCR(jp_x + bitmapvectorsteps + 1, jp_y - bitmaph + 1, bg);
						SetPixelHSCR(jp_x + bitmapvectorsteps, jp_y - bitmaph - 1, bg);
						SetPixelHSCR(jp_x + bitmapvectorsteps, jp_y - bitmaph + 1, bg);
					}
				}
			}
			jp_x += charwidth;
		}
		//text into Textur
		jp_x = jp_x_start;
		jp_y = 511 - py;
		for (i = 0; i < s.Length; i++) {
			charx = RES.tncharxoff[font, s[i] - 32]; //position of char bitmap in tnfonts
			charwidth = (RES.tncharxoff[font, s[i] - 31] - charx);//width of char bitmap
			for (bitmapvectorsteps = 0; bitmapvectorsteps < charwidth; bitmapvectorsteps++) {
				for (bitmaph = 0; bitmaph < RES.tnbitmapheight[font]; bitmaph++) {
					if (RES.tnfonts[font, bitmaph * RES.tnbitmapwidth[font] + charx + bitmapvectorsteps].r > 0) {
						SetPixelHSCR(jp_x + bitmapvectorsteps, jp_y - bitmaph, fg);
					}
				}
			}
			jp_x += charwidth;
		}
	}
	
	/// <summary>
	/// Antialiased variant with no outline. The glyph's red channel is read as a 0-255 coverage,
	/// scaled to 0..1 and multiplied into fg.
	/// </summary>
	private void jprint_border_HSCR_pal(int px, int py, int font, string s, Color fg, bool center) {
		int jp_x, jp_y, charx, charwidth, bitmapvectorsteps, bitmaph;
		int jp_x_center;
		if (center) {
			jp_x_center = 0;
			for (int i = 0; i < s.Length; i++) {
				charx = RES.tncharxoff[font, s[i] - 32]; //position of char bitmap in tnfonts
				charwidth = (RES.tncharxoff[font, s[i] - 31] - charx);//width of char bitmap
				jp_x_center += charwidth;
			}
			jp_x = px - jp_x_center / 2;
		} else {
			jp_x = px;
		}
		jp_y = 511 - py;
		for (int i = 0; i < s.Length; i++) {
			charx = RES.tncharxoff[font, s[i] - 32]; //position of char bitmap in tnfonts
			charwidth = (RES.tncharxoff[font, s[i] - 31] - charx);//width of char bitmap
			for (bitmapvectorsteps = 0; bitmapvectorsteps < charwidth; bitmapvectorsteps++) {
				for (bitmaph = 0; bitmaph < RES.tnbitmapheight[font]; bitmaph++) {
					float r;
					Color c = Color.black;
					r = RES.tnfonts[font, bitmaph * RES.tnbitmapwidth[font] + charx + bitmapvectorsteps].r / 255.0f;
					c.r = r * fg.r;
					c.g = r * fg.g;
					c.b = r * fg.b;
					c.a = 1.0f;
					// Coverage at or below 30/255 is skipped, so faint edge pixels leave the
					// background untouched instead of darkening it. Alpha is forced to 1 on every
					// pixel written.
					if (r > 30.0f / 255.0f) {
						SetPixelHSCR(jp_x + bitmapvectorsteps, jp_y - bitmaph, c);
					}
				}
			}
			jp_x += charwidth;
		}
	}
	
	/// <summary>
	/// Plain single-colour text into map_tex, using the same glyph lookup and top-down y. The
	/// result only shows on screen after map_tex.Apply.
	/// </summary>
	private void jprint(int px, int py, int font, string s, Color fg) {
		int jp_x = px;
		int jp_y = 511 - py;
		int charx, charwidth;
		for (int i = 0; i < s.Length; i++) {
			charx = RES.tncharxoff[font, s[i] - 32]; //position of char bitmap in tnfonts
			charwidth = (RES.tncharxoff[font, s[i] - 31] - charx); //width of char bitmap
			for (int bitmapvectorsteps = 0; bitmapvectorsteps < charwidth; bitmapvectorsteps++) {
				for (int bitmaph = 0; bitmaph < RES.tnbitmapheight[font]; bitmaph++) {
					if (RES.tnfonts[font, bitmaph * RES.tnbitmapwidth[font] + charx + bitmapvectorsteps].r > 0) {
						map_tex.SetPixel(jp_x + bitmapvectorsteps,
										jp_y - bitmaph,
										fg);
					}
				}
			}
			jp_x += charwidth;
		}
	}
	
	/// <summary>
	/// Outlined text into map_tex. It uses the same eight-neighbour bg pass followed by an fg pass
	/// as jprint_border_HSCR, but it does no centring and writes through Texture2D.SetPixel rather
	/// than a buffer.
	/// </summary>
	private void jprint_border(int px, int py, int font, string s, Color fg, Color bg) {
		int jp_x, jp_y, charx, charwidth, bitmapvectorsteps, bitmaph, i;
		jp_x = px;
		jp_y = 511 - py;
		for (i = 0; i < s.Length; i++) {
			charx = RES.tncharxoff[font, s[i] - 32]; //position of char bitmap in tnfonts
			charwidth = (RES.tncharxoff[font, s[i] - 31] - charx); //width of char bitmap
			for (bitmapvectorsteps = 0; bitmapvectorsteps < charwidth; bitmapvectorsteps++) {
				for (bitmaph = 0; bitmaph < RES.tnbitmapheight[font]; bitmaph++) {
					if (RES.tnfonts[font, bitmaph * RES.tnbitmapwidth[font] + charx + bitmapvectorsteps].r > 0) {
						map_tex.SetPixel(jp_x + bitmapvectorsteps - 1,
							jp_y - bitmaph,
							bg);
						map_tex.SetPixel(jp_x + bitmapvectorsteps + 1,
							jp_y - bitmaph,
							bg);
						map_tex.SetPixel(jp_x + bitmapvectorsteps - 1,
							jp_y - bitmaph - 1,
							bg);
						map_tex.SetPixel(jp_x + bitmapvectorsteps + 1,
							jp_y - bitmaph - 1,
							bg);
						map_tex.SetPixel(jp_x + bitmapvectorsteps - 1,
							jp_y - bitmaph + 1,
							bg);
						map_tex.SetPixel(jp_x + bitmapvectorsteps + 1,
							jp_y - bitmaph + 1,
							bg);
						map_tex.SetPixel(jp_x + bitmapvectorsteps,
							jp_y - bitmaph - 1,
							bg);
						map_tex.SetPixel(jp_x + bitmapvectorsteps,
							jp_y - bitmaph + 1,
							bg);
					}
				}
			}
			jp_x += charwidth;
		}
		jp_x = px;
		jp_y = 511 - py;
		for (i = 0; i < s.Length; i++) {
			charx = RES.tncharxoff[font, s[i] - 32]; //position of char bitmap in tnfonts
			charwidth = (RES.tncharxoff[font, s[i] - 31] - charx); //width of char bitmap
			for (bitmapvectorsteps = 0; bitmapvectorsteps < charwidth; bitmapvectorsteps++) {
				for (bitmaph = 0; bitmaph < RES.tnbitmapheight[font]; bitmaph++) {
					if (RES.tnfonts[font, bitmaph * RES.tnbitmapwidth[font] + charx + bitmapvectorsteps].r > 0) {
						map_tex.SetPixel(jp_x + bitmapvectorsteps,
										jp_y - bitmaph,
										fg);
					}
				}
			}
			jp_x += charwidth;
		}
	}
	
	/// <summary>
	/// Antialiased text into map_tex, with the same coverage scaling and 30/255 cutoff as
	/// jprint_border_HSCR_pal.
	/// </summary>
	private void jprint_border_pal(int px, int py, int font, string s, Color fg) {
		int jp_x = px;
		int jp_y = 511 - py;
		int charx, charwidth;
		for (int i = 0; i < s.Length; i++) {
			charx = RES.tncharxoff[font, s[i] - 32]; //position of char bitmap in tnfonts
			charwidth = (RES.tncharxoff[font, s[i] - 31] - charx);//width of char bitmap
			for (int bitmapvectorsteps = 0; bitmapvectorsteps < charwidth; bitmapvectorsteps++) {
				for (int bitmaph = 0; bitmaph < RES.tnbitmapheight[font]; bitmaph++) {
					float r;
					Color c = Color.black;
					r = RES.tnfonts[font, bitmaph * RES.tnbitmapwidth[font] + charx + bitmapvectorsteps].r / 255.0f;
					c.r = r * fg.r;
					c.g = r * fg.g;
					c.b = r * fg.b;
					c.a = 1.0f;
					if (r > 30.0f / 255.0f) {
						map_tex.SetPixel(jp_x + bitmapvectorsteps,
										jp_y - bitmaph,
										c);
					}
				}
			}
			jp_x += charwidth;
		}
	}
	
	/// <summary>
	/// Text into the small target texture; y is flipped against met_width instead of 512.
	/// </summary>
	private void jprint_enemy(int px, int py, int font, string s, Color fg) {
		int jp_x = px;
		int jp_y = met_width - 1 - py;
		int charx, charwidth;
		for (int i = 0; i < s.Length; i++) {
			charx = RES.tncharxoff[font, s[i] - 32]; //position of char bitmap in tnfonts
			charwidth = (RES.tncharxoff[font, s[i] - 31] - charx); //width of char bitmap
			for (int bitmapvectorsteps = 0; bitmapvectorsteps < charwidth; bitmapvectorsteps++) {
				for (int bitmaph = 0; bitmaph < RES.tnbitmapheight[font]; bitmaph++) {
					if (RES.tnfonts[font, bitmaph * RES.tnbitmapwidth[font] + charx + bitmapvectorsteps].r > 0) {
						map_enemy_tex.SetPixel(jp_x + bitmapvectorsteps,
										jp_y - bitmaph,
										fg);
					}
				}
			}
			jp_x += charwidth;
		}
	}
	
	/// <summary>
	/// Outlined text into the target texture, using the same two-pass outline as jprint_border.
	/// </summary>
	private void jprint_enemy_border(int px, int py, int font, string s, Color fg, Color bg) {
		int jp_x, jp_y, charx, charwidth, bitmapvectorsteps, bitmaph, i;
		jp_x = px;
		jp_y = met_width - 1 - py;
		for (i = 0; i < s.Length; i++) {
			charx = RES.tncharxoff[font, s[i] - 32]; //position of char bitmap in tnfonts
			charwidth = (RES.tncharxoff[font, s[i] - 31] - charx); //width of char bitmap
			for (bitmapvectorsteps = 0; bitmapvectorsteps < charwidth; bitmapvectorsteps++) {
				for (bitmaph = 0; bitmaph < RES.tnbitmapheight[font]; bitmaph++) {
					if (RES.tnfonts[font, bitmaph * RES.tnbitmapwidth[font] + charx + bitmapvectorsteps].r > 0) {
						map_enemy_tex.SetPixel(jp_x + bitmapvectorsteps - 1,
							jp_y - bitmaph,
							bg);
						map_enemy_tex.SetPixel(jp_x + bitmapvectorsteps + 1,
							jp_y - bitmaph,
							bg);
						map_enemy_tex.SetPixel(jp_x + bitmapvectorsteps - 1,
							jp_y - bitmaph - 1,
							bg);
						map_enemy_tex.SetPixel(jp_x + bitmapvectorsteps + 1,
							jp_y - bitmaph - 1,
							bg);
						map_enemy_tex.SetPixel(jp_x + bitmapvectorsteps - 1,
							jp_y - bitmaph + 1,
							bg);
						map_enemy_tex.SetPixel(jp_x + bitmapvectorsteps + 1,
							jp_y - bitmaph + 1,
							bg);
						map_enemy_tex.SetPixel(jp_x + bitmapvectorsteps,
							jp_y - bitmaph - 1,
							bg);
						map_enemy_tex.SetPixel(jp_x + bitmapvectorsteps,
							jp_y - bitmaph + 1,
							bg);
					}
				}
			}
			jp_x += charwidth;
		}
		jp_x = px;
		jp_y = met_width - 1 - py;
		for (i = 0; i < s.Length; i++) {
			charx = RES.tncharxoff[font, s[i] - 32]; //position of char bitmap in tnfonts
			charwidth = (RES.tncharxoff[font, s[i] - 31] - charx); //width of char bitmap
			for (bitmapvectorsteps = 0; bitmapvectorsteps < charwidth; bitmapvectorsteps++) {
				for (bitmaph = 0; bitmaph < RES.tnbitmapheight[font]; bitmaph++) {
					if (RES.tnfonts[font, bitmaph * RES.tnbitmapwidth[font] + charx + bitmapvectorsteps].r > 0) {
						map_enemy_tex.SetPixel(jp_x + bitmapvectorsteps,
										jp_y - bitmaph,
										fg);
					}
				}
			}
			jp_x += charwidth;
		}
	}
	
	/// <summary>
	/// Outlined text written straight into HUDKOMPASS_TEX_ORIG. Columns wrap with the mask size-1,
	/// so a letter at x 0 spills onto the right edge and stays seamless under Repeat wrapping; rows
	/// do not wrap. l centres each glyph on px. Columns are written mirrored (charwidth-step-1)
	/// because the flat compass strip maps u from 1 at its left edge to 0 at its right.
	/// </summary>
	private void jprint_kompass_border(int px, int py, int font, string s, Color fg, Color bg) {
		int jp_x, jp_y, charx, charwidth, bitmapvectorsteps, bitmaph, binit, btex, i, l;
		int mask = HUDKOMPASS_TEX_SIZE-1;
		jp_x = px;
		jp_y = HUDKOMPASS_TEX_SIZE-1 - py;
		for (i = 0; i < s.Length; i++) {
			charx = RES.tncharxoff[font, s[i]-32]; //position of char bitmap in tnfonts
			charwidth = (RES.tncharxoff[font, s[i]-31] - charx); //width of char bitmap
			l = charwidth / 2;
			for (bitmapvectorsteps = 0; bitmapvectorsteps < charwidth; bitmapvectorsteps++) {
				for (bitmaph = 0; bitmaph < RES.tnbitmapheight[font]; bitmaph++) {
					if (RES.tnfonts[font, bitmaph*RES.tnbitmapwidth[font] + charx + bitmapvectorsteps].r > 0) {
						// Example: size 512, px 0 and glyph width 10 give l = 5. The body columns
						// become 0+10-step-1-5, running from 4 down to -5, and the mask turns
						// -5..-1 into 507..511.
						binit = (((jp_x+charwidth-bitmapvectorsteps-1-1-l)&mask) + HUDKOMPASS_TEX_SIZE*(jp_y-bitmaph));
						HUDKOMPASS_TEX_ORIG[binit] = bg;
						binit = (((jp_x+charwidth-bitmapvectorsteps-1+1-l)&mask) + HUDKOMPASS_TEX_SIZE*(jp_y-bitmaph));
						HUDKOMPASS_TEX_ORIG[binit] = bg;
						binit = (((jp_x+charwidth-bitmapvectorsteps-1-1-l)&mask) + HUDKOMPASS_TEX_SIZE*(jp_y-bitmaph-1));
						HUDKOMPASS_TEX_ORIG[binit] = bg;
						binit = (((jp_x+charwidth-bitmapvectorsteps-1+1-l)&mask) + HUDKOMPASS_TEX_SIZE*(jp_y-bitmaph-1));
						HUDKOMPASS_TEX_ORIG[binit] = bg;
						binit = (((jp_x+charwidth-bitmapvectorsteps-1-1-l)&mask) + HUDKOMPASS_TEX_SIZE*(jp_y-bitmaph+1));
						HUDKOMPASS_TEX_ORIG[binit] = bg;
						binit = (((jp_x+charwidth-bitmapvectorsteps-1+1-l)&mask) + HUDKOMPASS_TEX_SIZE*(jp_y-bitmaph+1));
						HUDKOMPASS_TEX_ORIG[binit] = bg;
						binit = (((jp_x+charwidth-bitmapvectorsteps-1-l)&mask) + HUDKOMPASS_TEX_SIZE*(jp_y-bitmaph-1));
						HUDKOMPASS_TEX_ORIG[binit] = bg;
						binit = (((jp_x+charwidth-bitmapvectorsteps-1-l)&mask) + HUDKOMPASS_TEX_SIZE*(jp_y-bitmaph+1));
						HUDKOMPASS_TEX_ORIG[binit] = bg;
					}
				}
			}
			jp_x += charwidth;
		}
		
		// The body pass uses the same mirrored, wrapped column formula as the outline pass, so the
		// two line up.
		jp_x = px;
		jp_y = HUDKOMPASS_TEX_SIZE-1 - py;
		for (i = 0; i < s.Length; i++) {
			charx = RES.tncharxoff[font, s[i]-32]; //position of char bitmap in tnfonts
			charwidth = (RES.tncharxoff[font, s[i]-31] - charx); //width of char bitmap
			l = charwidth / 2;
			for (bitmapvectorsteps = 0; bitmapvectorsteps < charwidth; bitmapvectorsteps++) {
				for (bitmaph = 0; bitmaph < RES.tnbitmapheight[font]; bitmaph++) {
					if (RES.tnfonts[font, bitmaph*RES.tnbitmapwidth[font] + charx + bitmapvectorsteps].r > 0) {
						btex = (((jp_x+charwidth-bitmapvectorsteps-1-l)&mask) + HUDKOMPASS_TEX_SIZE*(jp_y-bitmaph));
						HUDKOMPASS_TEX_ORIG[btex] = fg;
					}
				}
			}
			jp_x += charwidth;
		}
	}
	
	/// <summary>
	/// Builds every HUD object once. It reads RES, Enemies and TN_Menu, bakes the base pixel
	/// arrays, creates meshes, textures and GameObjects, and sets the state LateUpdate relies on.
	/// Camera.main and scene objects named HUDMAP and HUDENEMY must exist at this point, because
	/// GameObject.Find returns null otherwise.
	/// </summary>
	void Awake() {
		HUD_DEBUG_OUT_ACTIVE = false;
		HUD_DEBUG_OUT_A = "line A";
		HUD_DEBUG_OUT_B = "line B";
		HUD_DEBUG_OUT_C = "line C";
		HUD_DEBUG_OUT_D = "line D";
		//MapDisplay
		map_tex = new Texture2D (512, 512, TextureFormat.RGB24, false);
		map_tex_orig = new Color[512*512];
		Color tempcol = Color.red;
		float flo_shade;
		int i, c, mtx_shadex, mtx_shadey, mtx_planet;
		for (mtx_shadex = 0; mtx_shadex < 512; mtx_shadex++) {
			for (mtx_shadey = 0; mtx_shadey < 512; mtx_shadey++) {
				// The terrain arrays form a grid 1025 wide. Map pixel (x,y) reads grid cell
				// (x+256, y+256), the central 512x512 window, with x stepping through grid rows.
				// Writing to index y+512*(511-x) turns each grid row into a texture row counted
				// from the top.
				mtx_planet = mtx_shadey + 256 + (mtx_shadex + 256) * 1025;
				// The shadow byte scales the terrain colour. texplanetE is sampled at 16 times the
				// terrain texture id, and its 0-255 channels are divided down to 0..1.
				flo_shade = RES.terrain_shadow[mtx_planet] / 255.0f;
				tempcol.r = flo_shade * RES.texplanetE[16 * RES.terrain_tex[mtx_planet]].r / 255.0f;
				tempcol.g = flo_shade * RES.texplanetE[16 * RES.terrain_tex[mtx_planet]].g / 255.0f;
				tempcol.b = flo_shade * RES.texplanetE[16 * RES.terrain_tex[mtx_planet]].b / 255.0f;
				// On planet 4 only, texels with alpha under 128 are dimmed to 30% brightness.
				if (RES.texplanetE[16 * RES.terrain_tex[mtx_planet]].a < 128 && RES.Planet == 4) {
					tempcol.r = tempcol.r * 0.3f;
					tempcol.g = tempcol.g * 0.3f;
					tempcol.b = tempcol.b * 0.3f;
				}
				map_tex_orig[mtx_shadey + 512 * (511 - mtx_shadex)] = tempcol;
			}
		}
		// Each enemy bucket gets a 7x7 blue outline. World to map uses value/6-256, with the y
		// component giving the column and the x component giving the row counted from the top: x =
		// 3072 gives 3072/6-256 = 256, so row 511-256 = 255. The outline needs its centre at least
		// 3 pixels inside the map to stay within the array.
		for (i = 0; i < Enemies.Enemy_Buckets_used; i++) {
			tempcol = Color.blue;
			int mid_x = (int)(Enemies.Enemy_Bucket[i].y / 6.0f) - 256;
			int mid_y = 511 - ((int)(Enemies.Enemy_Bucket[i].x / 6.0f) - 256);
			int size = 7;
			int half = 3;
			for (int a = 0; a < size; a++) {
				map_tex_orig[mid_x - half + a + 512 * (mid_y - half)] = tempcol;
				map_tex_orig[mid_x - half + a + 512 * (mid_y + half)] = tempcol;
				map_tex_orig[mid_x - half + 512 * (mid_y - half + a)] = tempcol;
				map_tex_orig[mid_x + half + 512 * (mid_y - half + a)] = tempcol;
			}
		}
		Vector3 aabb_min, aabb_max;
		int x1, x2, y1, y2, min_x, min_y, max_x, max_y;
		// Mission object boxes. Subtracting 1536 and then dividing by 6 is the same value/6-256
		// mapping, with x giving the flipped row and z giving the column.
		for (i = 0; i < Enemies.MISS_OBJ_anzahl; i++) {
			aabb_min = Enemies.MISS_OBJ_AABB_min[i];
			aabb_max = Enemies.MISS_OBJ_AABB_max[i];
			aabb_min.x -= 1536.0f;
			aabb_min.x /= 6.0f;
			aabb_min.z -= 1536.0f;
			aabb_min.z /= 6.0f;
			aabb_max.x -= 1536.0f;
			aabb_max.x /= 6.0f;
			aabb_max.z -= 1536.0f;
			aabb_max.z /= 6.0f;
			y1 = 511 - (int)aabb_min.x;
			x1 = (int)aabb_min.z;
			y2 = 511 - (int)aabb_max.x;
			x2 = (int)aabb_max.z;
			tempcol = Color.grey;
			// The row flip can reverse the order, so both axes are sorted before drawing. For
			// example, x from 1536+600 to 1536+1200 gives rows 411 and 311, hence min_y 311 and
			// max_y 411.
			if (x1 > x2) {
				min_x = x2;
				max_x = x1;
			} else {
				min_x = x1;
				max_x = x2;
			}
			if (y1 > y2) {
				min_y = y2;
				max_y = y1;
			} else {
				min_y = y1;
				max_y = y2;
			}
			for (y1 = min_y; y1 <= max_y; y1++) {
				map_tex_orig[min_x + 512 * y1] = tempcol;
			}
			for (y1 = min_y; y1 <= max_y; y1++) {
				map_tex_orig[max_x + 512 * y1] = tempcol;
			}
			for (x1 = min_x; x1 <= max_x; x1++) {
				map_tex_orig[x1 + 512 * min_y] = tempcol;
			}
			for (x1 = min_x; x1 <= max_x; x1++) {
				map_tex_orig[x1 + 512 * max_y] = tempcol;
			}
		}
		// Filter setting 0 selects point filtering, and 1 and 2 select bilinear; any other value
		// leaves the texture's default filter. The same pattern repeats for the textures below.
		map_tex.SetPixels(map_tex_orig);
		map_tex.wrapMode = TextureWrapMode.Clamp;
		if (TN_Menu.TEX_FILTER_MODE == 0) map_tex.filterMode = FilterMode.Point;
		if (TN_Menu.TEX_FILTER_MODE == 1) map_tex.filterMode = FilterMode.Bilinear;
		if (TN_Menu.TEX_FILTER_MODE == 2) map_tex.filterMode = FilterMode.Bilinear;
		map_tex.Apply (false);
		HUDMAP = GameObject.Find ("HUDMAP");
		HUDMAP.GetComponent<UnityEngine.UI.RawImage> ().texture = map_tex;
		// The static MAP_is_visible is not reset here, so the map opens in whatever state it was
		// last left.
		HUDMAP.SetActive (MAP_is_visible);
		HUDTARGETCROSS = GameObject.Find ("HUDTARGETCROSS");
		HUDTARGETCROSS.GetComponent<UnityEngine.UI.RawImage> ().texture = HUDTARGETCROSS_TEX;
		HUDTARGETCROSS.SetActive (true);
		// Target panel background: fully transparent except for red marks on the middle half of
		// each edge, from met_width/4 to 3/4, which is 16..47 for a width of 64.
		map_enemy_tex = new Texture2D (met_width, met_width, TextureFormat.RGBA32, false);
		map_enemy_tex_orig = new Color[met_width*met_width];
		tempcol = Color.black;
		tempcol.a = 0;
		for (i = 0; i < met_width; i++) {
			for (int j = 0; j < met_width; j++) {
                map_enemy_tex_orig[j + met_width * i] = tempcol;
			}
		}
		int met_mid = met_width/2;
		int met_dif = met_width/4;
		tempcol = Color.red;
		tempcol.a = 255;
		for (i = met_dif; i < met_mid+met_dif; i++) {
			int j = 0;
			map_enemy_tex_orig[j + met_width * i] = tempcol;
			map_enemy_tex_orig[i + met_width * j] = tempcol;
			j = met_width-1;
			map_enemy_tex_orig[j + met_width * i] = tempcol;
			map_enemy_tex_orig[i + met_width * j] = tempcol;
		}
		map_enemy_tex.SetPixels(map_enemy_tex_orig);
		map_enemy_tex.wrapMode = TextureWrapMode.Clamp;
		if (TN_Menu.TEX_FILTER_MODE == 0) map_enemy_tex.filterMode = FilterMode.Point;
		if (TN_Menu.TEX_FILTER_MODE == 1) map_enemy_tex.filterMode = FilterMode.Bilinear;
		if (TN_Menu.TEX_FILTER_MODE == 2) map_enemy_tex.filterMode = FilterMode.Bilinear;
		map_enemy_tex.Apply (false);
		HUDENEMY = GameObject.Find ("HUDENEMY");
		HUDENEMY.GetComponent<UnityEngine.UI.RawImage> ().texture = map_enemy_tex;
		HUDENEMY.SetActive (false);
		
		//Helm
		HUDSPHERE = new GameObject ("GO_HUDSPHERE");
		HUDSPHERE.AddComponent (typeof(MeshFilter));
		HUDSPHERE.GetComponent<MeshFilter> ().mesh = HUDSPHERE_MESH;
		MeshRenderer hsmr = HUDSPHERE.AddComponent (typeof(MeshRenderer)) as MeshRenderer;
		HUDSPHERE_TEX = new Texture2D (512, 512, TextureFormat.RGBA32, false);
		HUDSPHERE_TEX.SetPixels (RES.hlmtx_orig);
		HUDSPHERE_TEX.wrapMode = TextureWrapMode.Clamp;
		if (TN_Menu.TEX_FILTER_MODE == 0)
			HUDSPHERE_TEX.filterMode = FilterMode.Point;
		if (TN_Menu.TEX_FILTER_MODE == 1)
			HUDSPHERE_TEX.filterMode = FilterMode.Bilinear;
		if (TN_Menu.TEX_FILTER_MODE == 2)
			HUDSPHERE_TEX.filterMode = FilterMode.Bilinear;
		HUDSPHERE_TEX.Apply (false);
		hsmr.material.shader = Shader.Find ("Unlit/RMS_UnlitTexTranspOverlay");
		hsmr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		hsmr.material.color = Color.white;
		hsmr.material.mainTexture = HUDSPHERE_TEX;
		HUDSPHERE.transform.SetParent (Camera.main.transform);
		if (TN_Menu.Helm_Distance == 0) HUDSPHERE.transform.localScale = new Vector3 (0.32f, 0.32f, 0.32f);
		if (TN_Menu.Helm_Distance == 1) HUDSPHERE.transform.localScale = new Vector3 (0.21f, 0.21f, 0.21f);
		if (TN_Menu.Helm_Distance == 2) HUDSPHERE.transform.localScale = new Vector3 (0.12f, 0.12f, 0.12f);
		HUDSPHERE.SetActive (Helm_is_visible);
		
		//HealthDisplay
		if (TN_Menu.Show_Health) {
			HUDHEALTH_VX = new Vector3[4];
			HUDHEALTH_UV = new Vector2[4];
			int[] triangles = new int[6];
			HUDHEALTH_VX [0] = new Vector3 (0, 0, 0);
			HUDHEALTH_VX [1] = new Vector3 (0.1f, 0, 0);
			HUDHEALTH_VX [2] = new Vector3 (0.1f, 0.1f, 0);
			HUDHEALTH_VX [3] = new Vector3 (0, 0.1f, 0);
			HUDHEALTH_UV [0] = new Vector2 (0, 0);
			HUDHEALTH_UV [1] = new Vector2 (0.25f, 0);
			HUDHEALTH_UV [2] = new Vector2 (0.25f, 0.25f);
			HUDHEALTH_UV [3] = new Vector2 (0, 0.25f);
			// Triangles 2,1,0 and 3,2,0. Every quad built here uses this index order, so they all
			// face the same way.
			triangles [0] = 2;
			triangles [1] = 1;
			triangles [2] = 0;
			triangles [3] = 3;
			triangles [4] = 2;
			triangles [5] = 0;
			HUDHEALTH_MESH = new Mesh ();
			HUDHEALTH_MESH.name = "HUD_HEALTH";
			HUDHEALTH_MESH.vertices = HUDHEALTH_VX;
			HUDHEALTH_MESH.uv = HUDHEALTH_UV;
			HUDHEALTH_MESH.triangles = triangles;
			HUDHEALTH = new GameObject ("GO_HUDHEALTH");
			(HUDHEALTH.AddComponent (typeof(MeshFilter))).GetComponent<MeshFilter> ().mesh = HUDHEALTH_MESH;
			MeshRenderer hemr = HUDHEALTH.AddComponent (typeof(MeshRenderer)) as MeshRenderer;
			hemr.material.shader = Shader.Find ("Unlit/RMS_UnlitTexTranspOverlay");
			hemr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			hemr.material.mainTexture = HUDHEALTH_TEX;
			hemr.material.color = Color.white;
			Vector3 hepos = Camera.main.transform.position + 1.1f * Camera.main.transform.forward + 1.1f * Camera.main.transform.right;
			hepos.y -= 1.1f;
			HUDHEALTH.transform.position = hepos;
			HUDHEALTH.SetActive (true);
		}
		
		//WeaponDisplay
		if (TN_Menu.Show_Weapon) {
			HUDWEAPON_VX = new Vector3[4];
			HUDWEAPON_UV = new Vector2[4];
			int[] triangles = new int[6];
			float size = 0.20f;
			float hud_w = size * 1.2f;
			float hud_h = size;
			HUDWEAPON_VX [0] = new Vector3 (0, 0, 0);
			HUDWEAPON_VX [1] = new Vector3 (hud_w, 0, 0);
			HUDWEAPON_VX [2] = new Vector3 (hud_w, hud_h, 0);
			HUDWEAPON_VX [3] = new Vector3 (0, hud_h, 0);
			HUDWEAPON_UV [0] = new Vector2 (0.08f, 0.45f);
			HUDWEAPON_UV [1] = new Vector2 (0.42f, 0.45f);
			HUDWEAPON_UV [2] = new Vector2 (0.42f, 0.08f);
			HUDWEAPON_UV [3] = new Vector2 (0.08f, 0.08f);
			triangles [0] = 2;
			triangles [1] = 1;
			triangles [2] = 0;
			triangles [3] = 3;
			triangles [4] = 2;
			triangles [5] = 0;
			HUDWEAPON_MESH = new Mesh ();
			HUDWEAPON_MESH.name = "HUD_WEAPON";
			HUDWEAPON_MESH.vertices = HUDWEAPON_VX;
			HUDWEAPON_MESH.uv = HUDWEAPON_UV;
			HUDWEAPON_MESH.triangles = triangles;
			HUDWEAPON = new GameObject ("GO_HUDWEAPON");
			HUDWEAPON.AddComponent (typeof(MeshFilter));
			HUDWEAPON.GetComponent<MeshFilter> ().mesh = HUDWEAPON_MESH;
			// 256x256 working buffers, cleared to transparent. The two weapon icons go side by
			// side in rows 0..127, each centred in a 128-pixel cell.
			HUDWEAPON_TEX_ORIG = new Color[65536];
			HUDWEAPON_TEX_WORK = new Color[65536];
			for (i=0; i<65536; i++) HUDWEAPON_TEX_ORIG[i] = new Color(0,0,0,0);
			//3dHud Tex 1
			int x_off, y_off, addr;
			Color col;
			Color32 col32;
			// Centring offset: an icon 100 pixels wide gets x_off = (128-100)/2 = 14. Source rows
			// below 2 are not copied.
			x_off = (128-RES.helm_tex_sx[0])/2;
			y_off = (128-RES.helm_tex_sy[0])/2;
			for (int y=RES.helm_tex_sy[0]-1; y >= 2; y--) {
				for (int x=0; x<RES.helm_tex_sx[0]; x++) {
					c = x_off + x + (y_off+y)*256;
					addr = x + y*RES.helm_tex_sx[0];
					col32 = RES.helm_tex[0][addr];
					// Pixels of exactly (2,2,39) are a colour key and are made transparent.
					if (col32.r == 2 && col32.g == 2 && col32.b == 39) {
						col32.a = 0;
					}
					HUDWEAPON_TEX_ORIG[c] = col32;
				}
			}
			//3dHud Tex 2
			x_off = (128-RES.helm_tex_sx[1])/2;
			y_off = (128-RES.helm_tex_sy[1])/2;
			for (int y=RES.helm_tex_sy[1]-1; y >= 2; y--) {
				for (int x=0; x<RES.helm_tex_sx[1]; x++) {
					c = x_off + x + 128 + (y_off+y)*256;
					addr = x + y*RES.helm_tex_sx[1];
					col32 = RES.helm_tex[1][addr];
					if (col32.r == 2 && col32.g == 2 && col32.b == 39) {
						col32.a = 0;
					}
					HUDWEAPON_TEX_ORIG[c] = col32;
				}
			}
			// Outline step 1: every 4-neighbour of a clearly opaque pixel (alpha over 0.5) becomes
			// opaque black in WORK.
			for (int y=0; y<128; y++) {
				for (int x=0; x<256; x++) {
					c = x + y*256;
					col = HUDWEAPON_TEX_ORIG[c];
					if (col.a > 0.5f) {
						addr = c-1;
						HUDWEAPON_TEX_WORK[addr] = new Color(0,0,0,1);
						addr = c+1;
						HUDWEAPON_TEX_WORK[addr] = new Color(0,0,0,1);
						addr = c-256;
						HUDWEAPON_TEX_WORK[addr] = new Color(0,0,0,1);
						addr = c+256;
						HUDWEAPON_TEX_WORK[addr] = new Color(0,0,0,1);
					}
				}
			}
			// Step 2 copies the icon pixels over that black ring, leaving the icon plus a
			// one-pixel black outline in WORK.
			for (int y=0; y<128; y++) {
				for (int x=0; x<256; x++) {
					c = x + y*256;
					col = HUDWEAPON_TEX_ORIG[c];
					if (col.a > 0.1f) {
						HUDWEAPON_TEX_WORK[c] = col;
					}
				}
			}
			// Step 3: ORIG receives 50% black around everything visible in WORK, which forms a
			// second, softer ring.
			for (int y=0; y<128; y++) {
				for (int x=0; x<256; x++) {
					c = x + y*256;
					col = HUDWEAPON_TEX_WORK[c];
					if (col.a > 0.1f) {
						addr = c-1;
						HUDWEAPON_TEX_ORIG[addr] = new Color(0,0,0,0.5f);
						addr = c+1;
						HUDWEAPON_TEX_ORIG[addr] = new Color(0,0,0,0.5f);
						addr = c-256;
						HUDWEAPON_TEX_ORIG[addr] = new Color(0,0,0,0.5f);
						addr = c+256;
						HUDWEAPON_TEX_ORIG[addr] = new Color(0,0,0,0.5f);
					}
				}
			}
			// Step 4 lays WORK back over ORIG. The result is the icon, then a black outline, then
			// a half-transparent halo.
			for (int y=0; y<128; y++) {
				for (int x=0; x<256; x++) {
					c = x + y*256;
					col = HUDWEAPON_TEX_WORK[c];
					if (col.a > 0.1f) {
						HUDWEAPON_TEX_ORIG[c] = col;
					}
				}
			}
			// Copies rows 0..127 to rows 128..255 (32768 is 128 rows of 256) with alpha at 60%,
			// making a faded second copy of both icons.
			for (int y=0; y<128; y++) {
				for (int x=0; x<256; x++) {
					c = x + y*256;
					col = HUDWEAPON_TEX_ORIG[c];
					col.a = col.a*0.6f;
					HUDWEAPON_TEX_ORIG[c+32768] = col;
				}
			}
			HUDWEAPON_TEX = new Texture2D (256, 256, TextureFormat.RGBA32, false);
			HUDWEAPON_TEX.SetPixels (HUDWEAPON_TEX_ORIG);
			HUDWEAPON_TEX.wrapMode = TextureWrapMode.Clamp;
			if (TN_Menu.TEX_FILTER_MODE == 0)
				HUDWEAPON_TEX.filterMode = FilterMode.Point;
			if (TN_Menu.TEX_FILTER_MODE == 1)
				HUDWEAPON_TEX.filterMode = FilterMode.Bilinear;
			if (TN_Menu.TEX_FILTER_MODE == 2)
				HUDWEAPON_TEX.filterMode = FilterMode.Bilinear;
			HUDWEAPON_TEX.Apply (false);
			MeshRenderer hwmr = HUDWEAPON.AddComponent (typeof(MeshRenderer)) as MeshRenderer;
			hwmr.material.shader = Shader.Find ("Unlit/RMS_UnlitTexTranspOverlay");
			hwmr.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			hwmr.material.mainTexture = HUDWEAPON_TEX;
			hwmr.material.color = Color.white;
			HUDWEAPON.transform.position = Camera.main.transform.position + 1.1f * Camera.main.transform.forward - 0.8f * Camera.main.transform.right - 0.6f * Camera.main.transform.up;
			HUDWEAPON.SetActive (true);
		}
		//WeaponEnergyDisplay
		if (TN_Menu.Show_WeaponEnergy) {
			HUDENERGY_VX = new Vector3[4];
			HUDENERGY_UV = new Vector2[4];
			int[] triangles = new int[6];
			float size = 0.3f;
			float hud_w = size * 0.18f;
			float hud_h = size * 1.0f;
			HUDENERGY_VX [0] = new Vector3 (0, 0, 0);
			HUDENERGY_VX [1] = new Vector3 (hud_w, 0, 0);
			HUDENERGY_VX [2] = new Vector3 (hud_w, hud_h, 0);
			HUDENERGY_VX [3] = new Vector3 (0, hud_h, 0);
			HUDENERGY_UV [0] = new Vector2 (0.25f, 0.05f);
			HUDENERGY_UV [1] = new Vector2 (0.75f, 0.05f);
			HUDENERGY_UV [2] = new Vector2 (0.75f, 0.95f);
			HUDENERGY_UV [3] = new Vector2 (0.25f, 0.95f);
			triangles [0] = 2;
			triangles [1] = 1;
			triangles [2] = 0;
			triangles [3] = 3;
			triangles [4] = 2;
			triangles [5] = 0;
			HUDENERGY_MESH = new Mesh ();
			HUDENERGY_MESH.name = "HUD_ENERGY";
			HUDENERGY_MESH.vertices = HUDENERGY_VX;
			HUDENERGY_MESH.uv = HUDENERGY_UV;
			HUDENERGY_MESH.triangles = triangles;
			HUDENERGY = new GameObject ("GO_HUDENERGY");
			HUDENERGY_MF = HUDENERGY.AddComponent (typeof(MeshFilter)) as MeshFilter;
			HUDENERGY_MF.mesh = HUDENERGY_MESH;
			HUDENERGY_TEX_SIZE = 256;
			HUDENERGY_TEX_GFX = new Texture2D (64, HUDENERGY_TEX_SIZE, TextureFormat.RGBA32, false);
			HUDENERGY_TEX_ORIG = new Color[HUDENERGY_TEX_SIZE * HUDENERGY_TEX_SIZE];
			HUDENERGY_TEX_MOD = new Color[64 * HUDENERGY_TEX_SIZE];
			// HUDENERGY_TEX must be readable and is indexed as 256 pixels wide with at least 256
			// rows. Its leftmost 64 columns become the initial shown texture.
			HUDENERGY_TEX_ORIG = HUDENERGY_TEX.GetPixels ();
			int kand, kmod;
			for (int row = 0; row < HUDENERGY_TEX_SIZE; row++) {
				for (int pos = 0; pos < 64; pos++) {
					kand = pos + row * HUDENERGY_TEX_SIZE;
					kmod = pos + row * 64;
					HUDENERGY_TEX_MOD [kmod] = HUDENERGY_TEX_ORIG [kand];
				}
			}
			HUDENERGY_TEX_GFX.SetPixels (HUDENERGY_TEX_MOD);
			HUDENERGY_TEX_GFX.wrapMode = TextureWrapMode.Clamp;
			if (TN_Menu.TEX_FILTER_MODE == 0)
				HUDENERGY_TEX_GFX.filterMode = FilterMode.Point;
			if (TN_Menu.TEX_FILTER_MODE == 1)
				HUDENERGY_TEX_GFX.filterMode = FilterMode.Bilinear;
			if (TN_Menu.TEX_FILTER_MODE == 2)
				HUDENERGY_TEX_GFX.filterMode = FilterMode.Bilinear;
			HUDENERGY_TEX_GFX.Apply (false);
			HUDENERGY_MR = HUDENERGY.AddComponent (typeof(MeshRenderer)) as MeshRenderer;
			HUDENERGY_MR.material.shader = Shader.Find ("Unlit/RMS_UnlitTexTranspOverlay");
			HUDENERGY_MR.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			HUDENERGY_MR.material.mainTexture = HUDENERGY_TEX_GFX;
			HUDENERGY_MR.material.color = Color.white;
			HUDENERGY.transform.position = Camera.main.transform.position + 1.1f * Camera.main.transform.forward - 0.3f * Camera.main.transform.right - 0.6f * Camera.main.transform.up;
			HUDENERGY.SetActive (true);
		}
		
		//Helm
		HELMHEALTH_TEX_ORIG = new Color[262144];
		HELMHEALTH_TEX_ORIG = HELMHEALTH_TEX.GetPixels ();
		HELMWARNING_TEX_ORIG = new Color[16384];
		HELMWARNING_TEX_ORIG = HELMWARNING_TEX.GetPixels ();
		
		//Compass
		HUDKOMPASS_TEX_SIZE=512;
		if (TN_Menu.Kompass_Mode > 1) {
			HUDKOMPASS_TEX_SIZE=1024;
		}
		HUDKOMPASS_TEX = new Texture2D (HUDKOMPASS_TEX_SIZE, HUDKOMPASS_TEX_SIZE, TextureFormat.RGBA32, false);
		HUDKOMPASS_TEX_ORIG = new Color[HUDKOMPASS_TEX_SIZE*HUDKOMPASS_TEX_SIZE];
		int kx,ky;
		//clean tex
		for (kx=0; kx<HUDKOMPASS_TEX_SIZE; kx++) {
			for (ky=0; ky<HUDKOMPASS_TEX_SIZE; ky++) {
				HUDKOMPASS_TEX_ORIG[ky+HUDKOMPASS_TEX_SIZE*kx] = new Color(0,0,0,0);
			}
		}
		//draw line
		for (ky=0; ky<HUDKOMPASS_TEX_SIZE; ky++) {
			HUDKOMPASS_TEX_ORIG[ky+HUDKOMPASS_TEX_SIZE*5] = new Color(1,1,1,0.25f);
		}
		int lpos;
		// Letters are placed every quarter of the width: N at 0, W at 1/4, S at 1/2 and E at 3/4.
		lpos = HUDKOMPASS_TEX_SIZE/4;
		//print letters
		if (HUDKOMPASS_TEX_SIZE > 1000) {
			jprint_kompass_border(0,1012,6,"N",Color.white,Color.black);
			jprint_kompass_border(lpos*1,1012,6,"W",Color.white,Color.black);
			jprint_kompass_border(lpos*2,1012,6,"S",Color.white,Color.black);
			jprint_kompass_border(lpos*3,1012,6,"E",Color.white,Color.black);
		} else {
			jprint_kompass_border(0,500,6,"N",Color.white,Color.black);
			jprint_kompass_border(lpos*1,500,6,"W",Color.white,Color.black);
			jprint_kompass_border(lpos*2,500,6,"S",Color.white,Color.black);
			jprint_kompass_border(lpos*3,500,6,"E",Color.white,Color.black);
		}
		HUDKOMPASS_TEX.SetPixels(HUDKOMPASS_TEX_ORIG);
		// Repeat wrapping lets LateUpdate slide the strip UVs past 1 or below 0 as the player
		// turns.
		HUDKOMPASS_TEX.wrapMode = TextureWrapMode.Repeat;
		if (TN_Menu.TEX_FILTER_MODE == 0) HUDKOMPASS_TEX.filterMode = FilterMode.Point;
		if (TN_Menu.TEX_FILTER_MODE == 1) HUDKOMPASS_TEX.filterMode = FilterMode.Bilinear;
		if (TN_Menu.TEX_FILTER_MODE == 2) HUDKOMPASS_TEX.filterMode = FilterMode.Bilinear;
		HUDKOMPASS_TEX.Apply(false);
		// Mode 1: a flat 3.0 by 0.15 strip whose u runs from 1 at the left vertex to 0 at the
		// right. LateUpdate overwrites these UVs every frame.
		if (TN_Menu.Kompass_Mode == 1) {
			Vector3[] new_MESH_VX = new Vector3[4];
			Vector2[] new_MESH_UV = new Vector2[4];
			int[] new_MESH_TR = new int[6];
			float kompass_size = 3.0f;
			float kompass_hei = 0.15f;
			new_MESH_VX [0] = new Vector3 ( 0 , 0 , 0);
			new_MESH_VX [1] = new Vector3 ( kompass_size , 0 , 0);
			new_MESH_VX [2] = new Vector3 ( kompass_size , kompass_hei , 0);
			new_MESH_VX [3] = new Vector3 ( 0 , kompass_hei , 0);
			new_MESH_UV [0] = new Vector2 ( 1.0f, 0);
			new_MESH_UV [1] = new Vector2 ( 0, 0);
			new_MESH_UV [2] = new Vector2 ( 0.0f, 0.0125f);
			new_MESH_UV [3] = new Vector2 ( 1.0f, 0.0125f);
			new_MESH_TR [0] = 2;
			new_MESH_TR [1] = 1;
			new_MESH_TR [2] = 0;
			new_MESH_TR [3] = 3;
			new_MESH_TR [4] = 2;
			new_MESH_TR [5] = 0;
			HUDKOMPASS_MESH = new Mesh ();
			HUDKOMPASS_MESH.name = "HUD_KOMPASS";
			HUDKOMPASS_MESH.vertices = new_MESH_VX;
			HUDKOMPASS_MESH.uv = new_MESH_UV;
			HUDKOMPASS_MESH.triangles = new_MESH_TR;
		}
		// Ring modes: 64 segments around a unit circle, 0.05 high. The loop makes 65 vertex pairs,
		// so the first and last pairs sit at the same place with u 0 and u 1, which lets the
		// texture close the seam.
		if (TN_Menu.Kompass_Mode > 1) {
			int cyl_steps = 64;
			Vector3[] new_MESH_VX = new Vector3[(cyl_steps+1)*2];
			Vector2[] new_MESH_UV = new Vector2[(cyl_steps+1)*2];
			int[] new_MESH_TR = new int[3*cyl_steps*2];
			float start=0.0f;
			float inc=6.283185f/cyl_steps;
			float tu=0.0f;
			float tu_step=1.0f/cyl_steps;
			float tx,ty;
			int px1,px2,px3;
			for (px1 = 0; px1 < cyl_steps+1; px1++) {
				tx = Mathf.Cos(start);
				ty = Mathf.Sin(start);
				new_MESH_VX [px1*2] = new Vector3 (tx, 0.05f, ty);
				new_MESH_VX [px1*2+1] = new Vector3 (tx, 0.00f, ty);
				new_MESH_UV [px1*2] = new Vector2 (tu, 0.0125f);
				new_MESH_UV [px1*2+1] = new Vector2 (tu, 0.0f);
				start += inc;
				tu += tu_step;
			}
			// Each segment joins the top/bottom pairs c and c+1 with two triangles: (bottom c, top
			// c+1, top c) and (bottom c, bottom c+1, top c+1).
			for (c=0; c<cyl_steps; c++) {
				px1 = c*2; px2 = 1+c*2; px3 = 2+c*2;
				new_MESH_TR[c*6+2]=px1; new_MESH_TR[c*6+1]=px3; new_MESH_TR[c*6+0]=px2;
				new_MESH_TR[c*6+5]=px3; new_MESH_TR[c*6+4]=px3+1; new_MESH_TR[c*6+3]=px1+1;
			}
			HUDKOMPASS_MESH = new Mesh ();
			HUDKOMPASS_MESH.name = "HUD_KOMPASS";
			HUDKOMPASS_MESH.vertices = new_MESH_VX;
			HUDKOMPASS_MESH.uv = new_MESH_UV;
			HUDKOMPASS_MESH.triangles = new_MESH_TR;
		}
		// Compass object for modes 1 and up, first placed 1.4 above the camera and turned 180
		// degrees; LateUpdate moves it each frame.
		if (TN_Menu.Kompass_Mode > 0) {
			HUDKOMPASS = new GameObject ("GO_HUDKOMPASS");
			HUDKOMPASS_MF = HUDKOMPASS.AddComponent (typeof(MeshFilter)) as MeshFilter;
			HUDKOMPASS_MF.mesh = HUDKOMPASS_MESH;
			HUDKOMPASS_MR = HUDKOMPASS.AddComponent (typeof(MeshRenderer)) as MeshRenderer;
			HUDKOMPASS_MR.material.shader = Shader.Find ("Unlit/RMS_UnlitTexTranspOverlay");
			HUDKOMPASS_MR.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			HUDKOMPASS_MR.material.mainTexture = HUDKOMPASS_TEX;
			HUDKOMPASS_MR.material.color = Color.white;
			Vector3 hopos = Camera.main.transform.position;
			hopos.y += 1.4f;
			HUDKOMPASS.transform.position = hopos;
			HUDKOMPASS.transform.rotation = Quaternion.Euler(0.0f, 180.0f, 0.0f);
			HUDKOMPASS.SetActive (true);
		}
		
		// Help overlay: a 0.6-unit quad centred on its origin, showing the full texture. Five
		// pages share one 512x512 buffer, so each page is copied into its own texture before the
		// buffer is refilled for the next page.
		PLAY_HELP_SCREEN_VX = new Vector3[4];
		PLAY_HELP_SCREEN_UV = new Vector2[4];
		int[] h_triangles = new int[6];
		float h_size = 0.3f;
		PLAY_HELP_SCREEN_VX [0] = new Vector3 (-h_size, -h_size, 0);
		PLAY_HELP_SCREEN_VX [1] = new Vector3 (h_size, -h_size, 0);
		PLAY_HELP_SCREEN_VX [2] = new Vector3 (h_size, h_size, 0);
		PLAY_HELP_SCREEN_VX [3] = new Vector3 (-h_size, h_size, 0);
		PLAY_HELP_SCREEN_UV [0] = new Vector2 (0, 0);
		PLAY_HELP_SCREEN_UV [1] = new Vector2 (1, 0);
		PLAY_HELP_SCREEN_UV [2] = new Vector2 (1, 1);
		PLAY_HELP_SCREEN_UV [3] = new Vector2 (0, 1);
		h_triangles [0] = 2;
		h_triangles [1] = 1;
		h_triangles [2] = 0;
		h_triangles [3] = 3;
		h_triangles [4] = 2;
		h_triangles [5] = 0;
		PLAY_HELP_SCREEN_MESH = new Mesh ();
		PLAY_HELP_SCREEN_MESH.name = "PLAY_HELP_SCREEN";
		PLAY_HELP_SCREEN_MESH.vertices = PLAY_HELP_SCREEN_VX;
		PLAY_HELP_SCREEN_MESH.uv = PLAY_HELP_SCREEN_UV;
		PLAY_HELP_SCREEN_MESH.triangles = h_triangles;
		PLAY_HELP_SCREEN_TEX_ORIG = new Color[512 * 512];
		for (c=0; c<512*512; c++) PLAY_HELP_SCREEN_TEX_ORIG[c] = new Color(0,0,0,0);
		int row_height;
		int px,py;
		// Page 1, the startup hint: five centred lines in font 4, one font-height apart starting
		// at row 360, then a smaller outlined line in font 3 four pixels further down.
		row_height = RES.tnbitmapheight[4];
		jprint_border_HSCR_pal (256, 360, 4, "for HELP press", new Color (0.9f, 0.9f, 0.9f), true);
		jprint_border_HSCR_pal (256, 360 + row_height, 4, "F1 on keyboard", new Color (0.9f, 0.9f, 0.9f), true);
		jprint_border_HSCR_pal (256, 360 + 2 * row_height, 4, "Y on Xbox controller", new Color (0.9f, 0.9f, 0.9f), true);
		jprint_border_HSCR_pal (256, 360 + 3 * row_height, 4, "A on left Index controller", new Color (0.9f, 0.9f, 0.9f), true);
		jprint_border_HSCR_pal (256, 360 + 4 * row_height, 4, "Grip on left Vive controller", new Color (0.9f, 0.9f, 0.9f), true);
		jprint_border_HSCR (256, 360+5*row_height+4,3, "press HELP for next page, disable this message in settings", new Color(0.9f, 0.9f, 0.9f), new Color (0.2f, 0.2f, 0.2f),true);
		PLAY_HELP_SCREEN_TEX_PAGE1 = new Texture2D (512, 512, TextureFormat.RGBA32, false);
		PLAY_HELP_SCREEN_TEX_PAGE1.SetPixels (PLAY_HELP_SCREEN_TEX_ORIG);
		PLAY_HELP_SCREEN_TEX_PAGE1.wrapMode = TextureWrapMode.Clamp;
		PLAY_HELP_SCREEN_TEX_PAGE1.filterMode = FilterMode.Bilinear;
		PLAY_HELP_SCREEN_TEX_PAGE1.Apply (false);
		//Debug Screen
		for (c=0; c<512*512; c++) PLAY_HELP_SCREEN_TEX_ORIG[c] = new Color(0,0,0,0);
		jprint_border_HSCR_pal (256, 420, 5, "Debug Screen", new Color (0.9f, 0.9f, 0.9f), true);
		PLAY_HELP_SCREEN_TEX_PAGE2 = new Texture2D (512, 512, TextureFormat.RGBA32, false);
		PLAY_HELP_SCREEN_TEX_PAGE2.SetPixels (PLAY_HELP_SCREEN_TEX_ORIG);
		PLAY_HELP_SCREEN_TEX_PAGE2.wrapMode = TextureWrapMode.Clamp;
		PLAY_HELP_SCREEN_TEX_PAGE2.filterMode = FilterMode.Bilinear;
		PLAY_HELP_SCREEN_TEX_PAGE2.Apply (false);
		//Help Screen1
		for (py = 0; py < 512; py++) {
			for (px = 0; px < 512; px++) {
				c = py*512+px;
				PLAY_HELP_SCREEN_TEX_ORIG[c] = PLAY_TEX_HELP_1 .GetPixel(px, py);
			}
		}
		Color jprint_fg, jprint_bg;
		jprint_fg = new Color (0.7f, 0.7f, 0.7f);
		jprint_bg = new Color (0.2f, 0.2f, 0.2f);
		int fontnr = 6;
		// c counts text rows and py adds extra gaps. Each line sits at py+c*row_height, and py
		// grows by 28 after each heading.
		c=0;
		row_height = RES.tnbitmapheight[fontnr];
		int l_x, l_t;
		l_x = 32;
		l_t = 50;
		py = 5;
		jprint_border_HSCR_pal (256, py + c * row_height, 4, "About this project", new Color (0.9f, 0.9f, 0.9f), true); py+=28;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "UNIVTN is an unofficial noncommercial fan-project that reimplements parts", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "of the 1996 classic DOS game \"Terra Nova: Strike Force Centauri\".", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "More information including installation guide, full credits and legal stuff", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "can be found on   https://univtn.example/univtn", jprint_fg, jprint_bg, false);c++;py+=28;
		jprint_border_HSCR_pal (256, py + c * row_height, 4, "In Game Controls", new Color (0.9f, 0.9f, 0.9f), true);py+=28;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "UNIVTN can be played on a standard monitor with keyboard and mouse or Xbox", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "controller. Playing on a VR headset is supported with motion controllers", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "or Xbox controller. If motion controllers are detected, the Xbox controller", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "is disabled. Press HELP for next page.", jprint_fg, jprint_bg, false);c++;
		py+=28;
		jprint_border_HSCR_pal (256, py + c * row_height, 4, "Keyboard & Mouse", new Color (0.9f, 0.9f, 0.9f), true);py+=28;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "Mouse = Look and Turn", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "Mouse Left Button = Fire", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "Mouse Right Button = Select next target", jprint_fg, jprint_bg, false);c++;
		c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "W/S = Forward/Backward", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "A/D = Sidestep Left/Right", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "space = Jump", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "1 = Switch Weapon (key above Q)", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "T = Select next target", jprint_fg, jprint_bg, false);c++;
		c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "M = Show Map", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "H = Toggel Helmet", jprint_fg, jprint_bg, false);c++;
		c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "F1 = Help", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "F10 = Screenshot", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py + c * row_height, fontnr, "ESC = Exit", jprint_fg, jprint_bg, false);c++;
		PLAY_HELP_SCREEN_TEX_PAGE3 = new Texture2D (512, 512, TextureFormat.RGBA32, false);
		PLAY_HELP_SCREEN_TEX_PAGE3.SetPixels (PLAY_HELP_SCREEN_TEX_ORIG);
		PLAY_HELP_SCREEN_TEX_PAGE3.wrapMode = TextureWrapMode.Clamp;
		PLAY_HELP_SCREEN_TEX_PAGE3.filterMode = FilterMode.Bilinear;
		PLAY_HELP_SCREEN_TEX_PAGE3.Apply (false);
		//Help Screen2
		for (py = 0; py < 512; py++) {
			for (px = 0; px < 512; px++) {
				c = py*512+px;
				PLAY_HELP_SCREEN_TEX_ORIG[c] = PLAY_TEX_HELP_2 .GetPixel(px, py);
			}
		}
		// Page 4 lists bindings as a label centred at l_x, with the description starting at l_t. A
		// double c++ leaves an empty row.
		jprint_border_HSCR_pal (256, 5, 4, "Xbox Controller", new Color (0.9f, 0.9f, 0.9f), true);
		fontnr = 6;
		c=0;
		row_height = RES.tnbitmapheight[fontnr];
		l_x = 32;
		l_t = 50;
		py = 32;
		jprint_border_HSCR (l_x, py+c*row_height, fontnr, "LS", jprint_fg, jprint_bg, true);jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Up/Down = Forward/Backward, Left/Right = Sidestep Left/Right", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py+c*row_height, fontnr, "RS", jprint_fg, jprint_bg, true);jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Up/Down = Look Up/Down, Left/Right = Turn Left/Right", jprint_fg, jprint_bg, false);c++;c++;
		jprint_border_HSCR (l_x, py+c*row_height, fontnr, "RT", jprint_fg, jprint_bg, true);jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Fire", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py+c*row_height, fontnr, "RB", jprint_fg, jprint_bg, true);jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Switch Weapon", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py+c*row_height, fontnr, "LT", jprint_fg, jprint_bg, true);jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Jump", jprint_fg, jprint_bg, false);c++;c++;
		jprint_border_HSCR (l_x, py+c*row_height, fontnr, "A", jprint_fg, jprint_bg, true);jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Select next target", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py+c*row_height, fontnr, "B", jprint_fg, jprint_bg, true);jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Show Map", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py+c*row_height, fontnr, "X", jprint_fg, jprint_bg, true);jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Toggel Helmet", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py+c*row_height, fontnr, "Y", jprint_fg, jprint_bg, true);jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Help", jprint_fg, jprint_bg, false);c++;c++;
		jprint_border_HSCR (l_x, py+c*row_height, fontnr, "H", jprint_fg, jprint_bg, true);jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Exit", jprint_fg, jprint_bg, false);c++;
		jprint_border_HSCR (l_x, py+c*row_height, fontnr, "M", jprint_fg, jprint_bg, true);jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Steam Menue", jprint_fg, jprint_bg, false);c++;
		PLAY_HELP_SCREEN_TEX_PAGE4 = new Texture2D (512, 512, TextureFormat.RGBA32, false);
		PLAY_HELP_SCREEN_TEX_PAGE4.SetPixels (PLAY_HELP_SCREEN_TEX_ORIG);
		PLAY_HELP_SCREEN_TEX_PAGE4.wrapMode = TextureWrapMode.Clamp;
		PLAY_HELP_SCREEN_TEX_PAGE4.filterMode = FilterMode.Bilinear;
		PLAY_HELP_SCREEN_TEX_PAGE4.Apply (false);
		//Help Screen3
		for (py = 0; py < 512; py++) {
			for (px = 0; px < 512; px++) {
				c = py*512+px;
				PLAY_HELP_SCREEN_TEX_ORIG[c] = PLAY_TEX_HELP_3 .GetPixel(px, py);
			}
		}
		// Page 5: a binding list from row 32, then a dimmer block whose right column starts 150
		// pixels past l_t.
		jprint_border_HSCR_pal (256, 5, 4, "Index Controller", new Color (0.9f, 0.9f, 0.9f), true);
		fontnr = 6;
		c=0;
		row_height = RES.tnbitmapheight[fontnr];
		l_x = 32;
		l_t = 32;
		py = 32;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "VR Headset = Look and Turn", jprint_fg, jprint_bg, false); c+=2;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Right Trigger = Fire", jprint_fg, jprint_bg, false); c++;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Right B = Switch Weapon", jprint_fg, jprint_bg, false); c++;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Right A = Select next target", jprint_fg, jprint_bg, false); c++;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Right Stick Up = Show Map", jprint_fg, jprint_bg, false); c+=2;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Left Stick Up/Down = Forward/Backward", jprint_fg, jprint_bg, false); c++;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Left Stick Left/Right = Sidestep Left/Right", jprint_fg, jprint_bg, false); c++;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Left Trigger = Jump", jprint_fg, jprint_bg, false); c++;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Left B = Help", jprint_fg, jprint_bg, false); c++;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Left A = Toggle Helmet", jprint_fg, jprint_bg, false); c+=2;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "Left Trigger Above Head: Exit", jprint_fg, jprint_bg, false); c+=2;
		jprint_fg = new Color (0.5f, 0.5f, 0.5f);
		int l_mid = l_t + 150;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "VIVE Controller Touchpad", jprint_fg, jprint_bg, false);
		jprint_border_HSCR (l_mid, py+c*row_height, fontnr, "= Index Controller Stick", jprint_fg, jprint_bg, false); c++;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "VIVE Controller Grip", jprint_fg, jprint_bg, false);
		jprint_border_HSCR (l_mid, py+c*row_height, fontnr, "= Index Controller A", jprint_fg, jprint_bg, false); c++;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "VIVE Controller Menue", jprint_fg, jprint_bg, false);
		jprint_border_HSCR (l_mid, py+c*row_height, fontnr, "= Index Controller B", jprint_fg, jprint_bg, false); c++;
		jprint_border_HSCR (l_t, py+c*row_height, fontnr, "VIVE Controller Trigger", jprint_fg, jprint_bg, false);
		jprint_border_HSCR (l_mid, py+c*row_height, fontnr, "= Index Controller Trigger", jprint_fg, jprint_bg, false); c++;
		PLAY_HELP_SCREEN_TEX_PAGE5 = new Texture2D (512, 512, TextureFormat.RGBA32, false);
		PLAY_HELP_SCREEN_TEX_PAGE5.SetPixels (PLAY_HELP_SCREEN_TEX_ORIG);
		PLAY_HELP_SCREEN_TEX_PAGE5.wrapMode = TextureWrapMode.Clamp;
		PLAY_HELP_SCREEN_TEX_PAGE5.filterMode = FilterMode.Bilinear;
		PLAY_HELP_SCREEN_TEX_PAGE5.Apply (false);
		// Clears the buffer so the debug page drawn in LateUpdate starts empty.
		for (c=0; c<512*512; c++) PLAY_HELP_SCREEN_TEX_ORIG[c] = new Color(0,0,0,0);
		//info display
		PLAY_HELP_SCREEN = new GameObject ("GO_PLAY_HELP_SCREEN");
		PLAY_HELP_SCREEN.AddComponent (typeof(MeshFilter));
		PLAY_HELP_SCREEN.GetComponent<MeshFilter> ().mesh = PLAY_HELP_SCREEN_MESH;
		PLAY_HELP_SCREEN_MESHRENDERER = PLAY_HELP_SCREEN.AddComponent (typeof(MeshRenderer)) as MeshRenderer;
		PLAY_HELP_SCREEN_MESHRENDERER.material.shader = Shader.Find ("Unlit/RMS_UnlitTexTranspOverlay");
		PLAY_HELP_SCREEN_MESHRENDERER.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		PLAY_HELP_SCREEN_MESHRENDERER.material.mainTexture = PLAY_HELP_SCREEN_TEX_PAGE1;
		PLAY_HELP_SCREEN_MESHRENDERER.material.color = Color.white;
		// Startup choice: state 0 shows page 1, and state -1 hides the overlay.
		if (TN_Menu.Show_Help_on_startup) {
			PLAY_HELP_SCREEN_aktiv = 0;
			PLAY_HELP_SCREEN.SetActive (true);
		} else {
			PLAY_HELP_SCREEN_aktiv = -1;
			PLAY_HELP_SCREEN.SetActive (false);
		}
		// Template quad for the overlay slots; Start_HUD_Grizzle later replaces its corners per
		// slot.
		Vector3[] grz_MESH_VX = new Vector3[4];
		Vector2[] grz_MESH_UV = new Vector2[4];
		int[] grz_MESH_TR = new int[6];
		float zl_x1, zl_y1, zl_x2, zl_y2, zl_x3, zl_y3, zl_x4, zl_y4;
		zl_x1 = -0.5f;
		zl_y1 = -0.5f;
		zl_x2 = 0.5f;
		zl_y2 = -0.5f;
		zl_x3 = 0.5f;
		zl_y3 = 0.5f;
		zl_x4 = -0.5f;
		zl_y4 = 0.5f;
		//x,y aussen pre translation
		Vector3 Translation;
		Translation.x = 0f;
		Translation.y = 0f; //y aussen pre rotation
		Translation.z = 0f;
		Quaternion Rotation;
		float scale_x = 1f; //x aussen pre skalierung
		float scale_y = 1f; //y aussen pre skalierung
		Rotation.x = 0f;
		Rotation.y = 0f;
		// Only Rotation.z is read, and it is used as an angle of 0.5 radians for the 2D rotation
		// below, not as a quaternion component.
		Rotation.z = 0.5f;
		Rotation.w = 0f;
		zl_x1 *= scale_x; zl_y1 *= scale_y; zl_x2 *= scale_x; zl_y2 *= scale_y; zl_x3 *= scale_x; zl_y3 *= scale_y; zl_x4 *= scale_x; zl_y4 *= scale_y;
		Vector2 zl_temp;
		zl_temp.x = zl_x1;
		zl_temp.y = zl_y1;
		// The rotation is x' = x cos + y sin, y' = y cos - x sin. With cos 0.878 and sin 0.479,
		// (-0.5,-0.5) turns to about (-0.679,-0.199). Scale 1 and translation 0 change nothing.
		zl_x1 = zl_temp.x * Mathf.Cos (Rotation.z) + zl_temp.y * Mathf.Sin (Rotation.z);
		zl_y1 = zl_temp.y * Mathf.Cos (Rotation.z) - zl_temp.x * Mathf.Sin (Rotation.z);
		zl_temp.x = zl_x2;
		zl_temp.y = zl_y2;
		zl_x2 = zl_temp.x * Mathf.Cos (Rotation.z) + zl_temp.y * Mathf.Sin (Rotation.z);
		zl_y2 = zl_temp.y * Mathf.Cos (Rotation.z) - zl_temp.x * Mathf.Sin (Rotation.z);
		zl_temp.x = zl_x3;
		zl_temp.y = zl_y3;
		zl_x3 = zl_temp.x * Mathf.Cos (Rotation.z) + zl_temp.y * Mathf.Sin (Rotation.z);
		zl_y3 = zl_temp.y * Mathf.Cos (Rotation.z) - zl_temp.x * Mathf.Sin (Rotation.z);
		zl_temp.x = zl_x4;
		zl_temp.y = zl_y4;
		zl_x4 = zl_temp.x * Mathf.Cos (Rotation.z) + zl_temp.y * Mathf.Sin (Rotation.z);
		zl_y4 = zl_temp.y * Mathf.Cos (Rotation.z) - zl_temp.x * Mathf.Sin (Rotation.z);
		zl_x1 += Translation.x; zl_y1 += Translation.y; zl_x2 += Translation.x; zl_y2 += Translation.y; zl_x3 += Translation.x; zl_y3 += Translation.y; zl_x4 += Translation.x; zl_y4 += Translation.y;
		grz_MESH_VX [0] = new Vector3 (zl_x1, zl_y1, 0);
		grz_MESH_VX [1] = new Vector3 (zl_x2, zl_y2, 0);
		grz_MESH_VX [2] = new Vector3 (zl_x3, zl_y3, 0);
		grz_MESH_VX [3] = new Vector3 (zl_x4, zl_y4, 0);
		grz_MESH_UV [0] = new Vector2 (0, 0);
		grz_MESH_UV [1] = new Vector2 (1, 0);
		grz_MESH_UV [2] = new Vector2 (1, 1);
		grz_MESH_UV [3] = new Vector2 (0, 1);
		grz_MESH_TR [0] = 2;
		grz_MESH_TR [1] = 1;
		grz_MESH_TR [2] = 0;
		grz_MESH_TR [3] = 3;
		grz_MESH_TR [4] = 2;
		grz_MESH_TR [5] = 0;
		
		//Grizzle
		HUDGRIZZLE_MAX = 16;
		HUDGRIZZLE_MESH = new Mesh[HUDGRIZZLE_MAX];
		HUDGRIZZLE = new GameObject[HUDGRIZZLE_MAX];
		HUDGRIZZLE_MR = new MeshRenderer[HUDGRIZZLE_MAX];
		HUDGRIZZLE_MF = new MeshFilter[HUDGRIZZLE_MAX];
		HUDGRIZZLE_OFFSET_A = new float[HUDGRIZZLE_MAX];
		HUDGRIZZLE_nexttime = new float[HUDGRIZZLE_MAX];
		GrizzleMaterial = new Material (Shader.Find ("Unlit/RMS_UnlitTexGrizzleOverlay"));
		GrizzleMaterial.SetTexture ("_MainTex", HUDGRIZZLE_L_TEX);
		GrizzleMaterial.SetTexture ("_NoiseTex", HUDGRIZZLE_N_TEX);
		GrizzleMaterial.color = Color.white;
		for (int i1 = 0; i1 < HUDGRIZZLE_MAX; i1++) {
			HUDGRIZZLE_MESH [i1] = new Mesh ();
			HUDGRIZZLE_MESH[i1].name = "HUD_GRIZZLE";
			HUDGRIZZLE_MESH[i1].vertices = grz_MESH_VX;
			HUDGRIZZLE_MESH[i1].uv = grz_MESH_UV;
			HUDGRIZZLE_MESH[i1].triangles = grz_MESH_TR;
			HUDGRIZZLE[i1] = new GameObject ("GO_HUDGRIZZLE");
			HUDGRIZZLE_MF[i1] = HUDGRIZZLE[i1].AddComponent (typeof(MeshFilter)) as MeshFilter;
			HUDGRIZZLE_MF[i1].mesh = HUDGRIZZLE_MESH [i1];
			HUDGRIZZLE_MR[i1] = HUDGRIZZLE[i1].AddComponent (typeof(MeshRenderer)) as MeshRenderer;
			HUDGRIZZLE_MR[i1].material = GrizzleMaterial;
			HUDGRIZZLE[i1].transform.position = Camera.main.transform.position;
			HUDGRIZZLE[i1].SetActive (false);
			HUDGRIZZLE_OFFSET_A[i1] = 0.0f;
			HUDGRIZZLE_nexttime[i1] = 0.0f;
		}
		HUDGRIZZLE_OFFSET_X = 0.0f;
		HUDGRIZZLE_OFFSET_Y = 0.0f;
		HUDGRIZZLE_ROT = 0.0f;
		// Three mono clips built from RES sounds 0, 6 and 1. A clip's length in seconds is samples
		// over sample rate; for example, 22050 samples at 11025 Hz gives 2 s. Start_HUD_Grizzle
		// uses this length to know when a slot's sound ends.
		HUDGRIZZLE_aud = new AudioSource[HUDGRIZZLE_MAX];
		HUDGRIZZLE_clip = new AudioClip[3];
		HUDGRIZZLE_clip[0] = AudioClip.Create ("HGRZLSND0", RES.tn_sounds_length[0], 1, RES.tn_sounds_samplerate[0], false);
		HUDGRIZZLE_clip[0].SetData (RES.tn_sounds[0], 0);
		HUDGRIZZLE_clip[1] = AudioClip.Create ("HGRZLSND6", RES.tn_sounds_length[6], 1, RES.tn_sounds_samplerate[6], false);
		HUDGRIZZLE_clip[1].SetData (RES.tn_sounds[6], 0);
		HUDGRIZZLE_clip[2] = AudioClip.Create ("HGRZLSND1", RES.tn_sounds_length[1], 1, RES.tn_sounds_samplerate[1], false);
		HUDGRIZZLE_clip[2].SetData (RES.tn_sounds[1], 0);
		HUDGRIZZLE_clip_length = new float[3];
		HUDGRIZZLE_clip_length[0] = (float)RES.tn_sounds_length[0] / (float)RES.tn_sounds_samplerate[0];
		HUDGRIZZLE_clip_length[1] = (float)RES.tn_sounds_length[6] / (float)RES.tn_sounds_samplerate[6];
		HUDGRIZZLE_clip_length[2] = (float)RES.tn_sounds_length[1] / (float)RES.tn_sounds_samplerate[1];
		// One fully 3D AudioSource per slot with linear rolloff. The volume is read from the menu
		// setting only here.
		for (i = 0; i < HUDGRIZZLE_MAX; i++) {
			HUDGRIZZLE_aud[i] = HUDGRIZZLE[i].AddComponent<AudioSource>();
			HUDGRIZZLE_aud[i].spatialize = false;
			HUDGRIZZLE_aud[i].spatialBlend = 1.0f;
			HUDGRIZZLE_aud[i].volume = TN_Menu.PLAY_SOUND_VOL;
			HUDGRIZZLE_aud[i].rolloffMode = AudioRolloffMode.Linear;
			HUDGRIZZLE_aud[i].clip = HUDGRIZZLE_clip[0];
		}
		
		// Row 511-33 = 478 of the helmet image, columns 263..396. The 134 pixels saved here are
		// the full-bar colours.
		int hlm_x, hlm_y, hlm_h, hlm_v, hlm_pos;
		hlmtx_energybar = new Color[134];
		for (hlm_x = 0; hlm_x < 134; hlm_x++) {
			hlm_y = 0;
			hlm_v = 511 - (hlm_y * 100 + 33);
			hlm_h = (hlm_x * 1 + 263);
			hlm_pos = hlm_v * 512 + hlm_h;
			hlmtx_energybar[hlm_x] = RES.hlmtx_orig[hlm_pos];
		}
		
		// Resets the end-screen, help-hide and FPS state; these statics otherwise keep their
		// values from a previous scene.
		endscreen = false;
		Helm_is_not_visible = false;
		endscreen_visible = false;
		endscreen_exit = false;
		endscreen_start = 0.0f;
		endscreen_end = 0.0f;
		endscreen_explosion_start = 0.0f;
		endscreen_explosion_num = 0;
		escape_mode = -1;
		fps_count = 0;
		fps_add = 0.0f;
		fps_last = 0.0f;
		fps_dist.x = 0;
		fps_dist.y = 0;
		fps_dist.z = 0;
		fps_len = 0;
		fps_len_3d = 0;
		debug_countx = 0;
	}
	
	/// <summary>
	/// Bresenham line into map_tex. dy is kept negative, so err = dx-|dy| balances both steps. From
	/// (0,0) to (3,1) it draws (0,0), (1,0), (2,1) and (3,1), stopping once the end point is
	/// plotted.
	/// </summary>
	private void line_2d(int x0, int y0, int x1, int y1, Color col) {
		var dx = x1 - x0;
		if (dx < 0) dx = -dx;
		var sx = x0 < x1 ? 1 : -1;
		var dy = y1 - y0;
		if (dy > 0) dy = -dy;
		var sy = y0 < y1 ? 1 : -1;
		var err = dx + dy;
		while (true) {
			map_tex.SetPixel(x0, y0, col);
			if (x0 == x1 && y0 == y1) break;
			var e2 = 2 * err;
			if (e2 > dy) {
				err += dy;
				x0 += sx;
			}
			if (e2 < dx) {
				err += dx;
				y0 += sy;
			}
		}
	}
	
	/// <summary>
	/// Ellipse outline with half-axes a and b around (xm,ym), plotting four mirrored points per
	/// step while y falls from b to 0. Comparing e2 against the next x and y terms decides whether
	/// to step x, y or both. The closing loop fills the tips at y 0 for very flat ellipses, where x
	/// has not yet reached a.
	/// </summary>
	private void ellipse_2d(int xm, int ym, int a, int b, Color col) {
		int x = 0;
		int y = b;
		long a2 = a*a;
		long b2 = b*b;
		long err = b2-(2*b-1)*a2;
		do {
			map_tex.SetPixel(xm+x, ym+y, col);
			map_tex.SetPixel(xm-x, ym+y, col);
			map_tex.SetPixel(xm-x, ym-y, col);
			map_tex.SetPixel(xm+x, ym-y, col);

			long e2 = 2 * err;
			if (e2 < (2 * x + 1) * b2) {
				x++;
				err += (2 * x + 1) * b2;
			}
			if (e2 > -(2 * y - 1) * a2) {
				y--;
				err -= (2 * y - 1) * a2;
			}
		} while (y >= 0);
		while (x++ < a) {
			map_tex.SetPixel(xm+x, ym, col);
			map_tex.SetPixel(xm-x, ym, col);
		}
	}
	
	/// <summary>
	/// Plus sign reaching 2 pixels each way; LateUpdate uses it for the player and for live
	/// enemies.
	/// </summary>
	private void paintcross(int x, int y, Color col) {
		map_tex.SetPixel(x, y, col);
		map_tex.SetPixel(x+1, y, col);
		map_tex.SetPixel(x+2, y, col);
		map_tex.SetPixel(x-1, y, col);
		map_tex.SetPixel(x-2, y, col);
		map_tex.SetPixel(x, y+1, col);
		map_tex.SetPixel(x, y+2, col);
		map_tex.SetPixel(x, y-1, col);
		map_tex.SetPixel(x, y-2, col);
	}
	
	/// <summary>
	/// Diagonal X of the same size; LateUpdate uses it for dead enemies.
	/// </summary>
	private void paintmark(int x, int y, Color col) {
		map_tex.SetPixel(x, y, col);
		map_tex.SetPixel(x+1, y+1, col);
		map_tex.SetPixel(x+2, y+2, col);
		map_tex.SetPixel(x-1, y-1, col);
		map_tex.SetPixel(x-2, y-2, col);
		map_tex.SetPixel(x-1, y+1, col);
		map_tex.SetPixel(x-2, y+2, col);
		map_tex.SetPixel(x+1, y-1, col);
		map_tex.SetPixel(x+2, y-2, col);
	}
	
	/// <summary>
	/// 7x7 outline, the same shape Awake bakes around enemy buckets.
	/// </summary>
	private void paintbox(int x, int y, Color col) {
		int c;
		int size = 7;
		int half = 3;
		for (c = 0; c < size; c++) {
			map_tex.SetPixel(x-half+c, y-half, col);
			map_tex.SetPixel(x-half+c, y+half, col);
			map_tex.SetPixel(x-half, y-half+c, col);
			map_tex.SetPixel(x+half, y-half+c, col);
		}
	}
	
	/// <summary>
	/// Adds one noise overlay. It uses the slot arrays, so Awake must have run first. A slot is
	/// free when its strength is 0 and its last sound has ended; setting i to HUDGRIZZLE_MAX stops
	/// the search at the first free slot.
	/// </summary>
	public static void Start_HUD_Grizzle() {
		int i=0, nextfreeslot = -1;
		for (i = 0; i < HUDGRIZZLE_MAX; i++) {
			if (HUDGRIZZLE_OFFSET_A[i] == 0.0f && HUDGRIZZLE_nexttime[i] < Time.time) {
				nextfreeslot = i;
				i = HUDGRIZZLE_MAX;
			}
		}
		if (nextfreeslot >= 0) {
			Vector3[] new_MESH_VX = new Vector3[4];
			Vector2[] new_MESH_UV = new Vector2[4];
			float vx1, vy1, vx2, vy2, vx3, vy3, vx4, vy4;
			float dx, dy, sx, sy, x1, y1, x2, y2, x3, y3, x4, y4;
			vx1 = -0.5f;
			vy1 = -0.5f;
			vx2 = 0.5f;
			vy2 = -0.5f;
			vx3 = 0.5f;
			vy3 = 0.5f;
			vx4 = -0.5f;
			vy4 = 0.5f;
			// Random shape: a shift of up to 0.25 each way, a scale of 0.75..1.25 per axis, and a
			// turn of 0..π, applied with the same rotation formula as the Awake template.
			dx = UnityEngine.Random.Range(-0.25f, 0.25f);
			dy = UnityEngine.Random.Range(-0.25f, 0.25f);
			sx = UnityEngine.Random.Range(0.75f, 1.25f);
			sy = UnityEngine.Random.Range(0.75f, 1.25f);
			float rot = UnityEngine.Random.Range(0.0f, 3.1415925f);
			float rx, ry;
			// Picks one of 9 cells of a 3x3 atlas: rr is 0..8, the column is rr/3 and the row is
			// rr%3. For example, rr 7 gives column 2, row 1, so the UVs start at (0.6666, 0.3333).
			int rr = (int)UnityEngine.Random.Range (0.0f, 8.999999f);
			int rxi = rr / 3;
			int ryi = rr - rxi * 3;
			rx = rxi * 0.3333f;
			ry = ryi * 0.3333f;
			vx1 *= sx; vy1 *= sy;
			vx2 *= sx; vy2 *= sy;
			vx3 *= sx; vy3 *= sy;
			vx4 *= sx; vy4 *= sy;
			float sina = Mathf.Sin(rot);
			float cosa = Mathf.Cos(rot);
			x1 = vx1 * cosa + vy1 * sina;
			y1 = vy1 * cosa - vx1 * sina;
			x2 = vx2 * cosa + vy2 * sina;
			y2 = vy2 * cosa - vx2 * sina;
			x3 = vx3 * cosa + vy3 * sina;
			y3 = vy3 * cosa - vx3 * sina;
			x4 = vx4 * cosa + vy4 * sina;
			y4 = vy4 * cosa - vx4 * sina;
			x1 += dx; y1 += dy;
			x2 += dx; y2 += dy;
			x3 += dx; y3 += dy;
			x4 += dx; y4 += dy;
			new_MESH_VX [0] = new Vector3 (x1, y1, 0);
			new_MESH_VX [1] = new Vector3 (x2, y2, 0);
			new_MESH_VX [2] = new Vector3 (x3, y3, 0);
			new_MESH_VX [3] = new Vector3 (x4, y4, 0);
			new_MESH_UV [0] = new Vector2 (rx + 0     , ry + 0     );
			new_MESH_UV [1] = new Vector2 (rx + 0.3333f, ry + 0     );
			new_MESH_UV [2] = new Vector2 (rx + 0.3333f, ry + 0.3333f);
			new_MESH_UV [3] = new Vector2 (rx + 0     , ry + 0.3333f);
			HUDGRIZZLE_MESH [nextfreeslot].vertices = new_MESH_VX;
			HUDGRIZZLE_MESH [nextfreeslot].uv = new_MESH_UV;
			HUDGRIZZLE_MF[nextfreeslot].mesh = HUDGRIZZLE_MESH [nextfreeslot];
			// Strength is 2..9. With auto-repair on, LateUpdate subtracts 0.01 per frame, so the
			// overlay lasts 200 to 900 frames, while the shader sees at most 1.
			HUDGRIZZLE_OFFSET_A [nextfreeslot] = UnityEngine.Random.Range (2.0f, 9.0f);
			HUDGRIZZLE [nextfreeslot].SetActive (true);
			// Random clip 0..2; the slot stays reserved until Time.time passes the end of that
			// clip.
			int snda = (int)UnityEngine.Random.Range (0.0f, 2.999999f);
			HUDGRIZZLE_aud[nextfreeslot].clip = HUDGRIZZLE_clip[snda];
			HUDGRIZZLE_aud[nextfreeslot].Play();
			HUDGRIZZLE_nexttime[nextfreeslot] = Time.time + HUDGRIZZLE_clip_length [snda];
		} else {
			// All slots busy: only a sound plays, on the first slot whose sound has ended, and no
			// overlay changes.
			nextfreeslot = -1;
			for (i = 0; i < HUDGRIZZLE_MAX; i++) {
				if (HUDGRIZZLE_nexttime[i] < Time.time) {
					nextfreeslot = i;
					i = HUDGRIZZLE_MAX;
				}
			}
			if (nextfreeslot >= 0) {
				int snda = (int)UnityEngine.Random.Range (0.0f, 2.999999f);
				HUDGRIZZLE_aud[nextfreeslot].clip = HUDGRIZZLE_clip[snda];
				HUDGRIZZLE_aud[nextfreeslot].Play();
				HUDGRIZZLE_nexttime[nextfreeslot] = Time.time + HUDGRIZZLE_clip_length [snda];
			}
		}
	}
	
	/// <summary>
	/// Runs after the frame's other updates, so it reads the final camera pose and game state.
	/// Order matters: end screen, map, target panel, cross, overlays, helmet (which copies from the
	/// freshly drawn map), sensor count, compass, quads, debug page, help input, and finally
	/// placement of the help overlay.
	/// </summary>
	void LateUpdate () {
		Vector3 new_hud_pos, hus_pos, hus_forward, hus_right, hus_up;
		int i, c;
		// The camera pose is read once here; every overlay below is placed relative to it.
		hus_pos = Camera.main.transform.position;
		hus_forward = Camera.main.transform.forward;
		hus_right = Camera.main.transform.right;
		hus_up = Camera.main.transform.up;
		new_hud_pos = hus_forward;
        // End screen start. In debug mode it shows at once and counts the result immediately.
        // Setting both times to 1.0 makes the next check see a deadline already set, so counting
        // happens only once and the exit follows soon after.
        if (endscreen && !endscreen_visible) {
			if (TN_Menu.DEBUG_Mode) {
				endscreen_visible = true;
				endscreen_start = 1.0f;
				endscreen_end = 1.0f;
				if (escape_mode == 1) {
                    TN_Menu.MissionsWon++;
                }
				if (escape_mode == 2) {
                    TN_Menu.PlayerDeaths++;
                }
			}
			// Outside debug mode it waits for endscreen_start. The first frame past it sets a
			// 7-second deadline, counts a win or a death and plays sound 1+escape_mode;
			// endscreen_visible then stops this branch from running again.
			if (endscreen_start < Time.time) {
				endscreen_visible = true;
				if (endscreen_end == 0.0f) {
					endscreen_end = Time.time + 7.0f;
					if (escape_mode == 1) {
                        TN_Menu.MissionsWon++;
                    }
					if (escape_mode == 2) {
                        TN_Menu.PlayerDeaths++;
                    }
					PlayerMovement.Play_SpielerSound (1 + escape_mode);
				}
			}
		}
		// While the end screen is up, the map is forced open. Once the deadline passes,
		// endscreen_exit is raised.
		if (endscreen_visible) {
			MAP_is_visible = true;
			if (endscreen_end < Time.time) {
				endscreen_exit = true;
			}
		}
		// Help pages set Helm_is_not_visible, which hides the map regardless of MAP_is_visible.
		if (Helm_is_not_visible) {
			HUDMAP.SetActive (false);
		} else {
			HUDMAP.SetActive (MAP_is_visible);
		}
		int px, py;
		Color col;
		int mx, my;
		float line_x, line_y;
		// The map is also redrawn when only the helmet is shown, because the helmet copies a
		// window of map_tex. Each frame starts from the baked base.
		if (MAP_is_visible || Helm_is_visible) {
			map_tex.SetPixels(map_tex_orig);
			int enems = 0;
			col = Color.yellow;
			for (i = 0; i < Enemies.Enemy_number; i ++)	{
				// Live enemies (health at least 1) are counted and drawn as yellow crosses when
				// inside sensor range, when the range is unlimited, or on the end screen. Dead
				// enemies always get a black X. Positions use the world/6-256 mapping from Awake.
				if (Enemies.Enemy_health[i] >= 1.0f) {
					enems += 1;
					if (Enemies.Enemy_Dist[i] < PlayerMovement.PlayerSensorRange
						|| TN_Menu.Unlimited_Sensor_Range || endscreen) {
                        px = (int)(Enemies.Enemy_pos[i].z / 6.0f) - 256;
                        py = 511 - ((int)(Enemies.Enemy_pos[i].x / 6.0f) -
                            256);
						paintcross(px, py, col);
					}
				} else {
					px = (int)(Enemies.Enemy_pos[i].z / 6.0f) - 256;
					py = 511 - ((int)(Enemies.Enemy_pos[i].x / 6.0f) -
						256);
					paintmark(px, py, Color.black);
				}
			}
			//print info to maps when endscreen is active
			if (endscreen_visible) {
				if (escape_mode == 0) {
					jprint_border_pal (12, 10, 5, "Mission Aborted", Color.white);
				}
				if (escape_mode == 1) {
					jprint_border_pal (12, 10, 5, "Mission Successful", Color.white);
				}
				if (escape_mode == 2) {
					jprint_border_pal (12, 10, 5, "Mission Failure", Color.white);
				}
				// Seconds left, truncated: 6.7 s shows as Exit in 6.
				int endscreentime = (int)(endscreen_end - Time.time);
				jprint_border (400, 484, 8, "Exit in " + endscreentime, Color.green, Color.black);
			}
			jprint_border (12, 484, 8, "Enemies alive = " + enems + " / " + Enemies.Enemy_number, Color.yellow, Color.black);
			//show player position on radar
			hus_pos = Camera.main.transform.position;
			px = (int)(hus_pos.z / 6.0f) - 256;
			py = 511 - ((int)(hus_pos.x / 6.0f) - 256);
			col = Color.white;
			paintcross(px, py, col);
			//show sensor range as ellipse around players position
			ellipse_2d(px, py, PlayerMovement.PlayerSensorRangePIX, PlayerMovement.PlayerSensorRangePIX, Color.gray);
			// Map columns follow world z and rows follow negative world x, so the view direction
			// (x,z) becomes (z,-x) on the map. Twelve unit steps from the player's cross draw the
			// heading line.
			Vector2 vekfc = new Vector2 (hus_forward.z, -hus_forward.x);
			vekfc.Normalize ();
			//draw forward line/arrow on map
			line_x = px;
			line_y = py;
			for (int loopx = 0; loopx < 12; loopx++) {
				line_x += vekfc.x;
				line_y += vekfc.y;
				px = (int)line_x;
				py = (int)line_y;
				map_tex.SetPixel (px, py, col);
			}
			// A single upload after all the SetPixel calls.
			map_tex.Apply(false);
			// The map plane sits 1.4 ahead and 0.25 lower in VR, or 1.0 ahead otherwise, and faces
			// along the view.
			if (TN_Menu.VR_Mode) {
				new_hud_pos = hus_pos + 1.4f*hus_forward;
				new_hud_pos.y -= 0.25f;
			} else {
				new_hud_pos = hus_pos + 1.0f*hus_forward;
			}
			HUDMAP.transform.position = new_hud_pos;
			HUDMAP.transform.forward = hus_forward;
		}
		Vector3 n_vec, en_vec;
		float en_dis, en_size;
		int en_h;
		Color lencol;
		// The target panel shows when a focused enemy exists, lies inside sensor range, and the
		// map is closed. The id test comes first, so Enemy_Dist is not indexed with a negative id.
		if (Enemies.Enemy_Focus_id >= 0 && Enemies.Enemy_Dist[Enemies.Enemy_Focus_id] < PlayerMovement.PlayerSensorRange && !MAP_is_visible) {
			HUDENEMY.SetActive(true);
			en_h = (int)Enemies.Enemy_health[Enemies.Enemy_Focus_id];
			// The yellow or grey number is the distance; Enemy_Dist holds it squared.
			int en_range = (int)(Mathf.Sqrt(Enemies.Enemy_Dist[Enemies.Enemy_Focus_id]));
            map_enemy_tex.SetPixels(map_enemy_tex_orig); //clean map
			// Inside weapon range, a full yellow border is drawn over the red edge marks.
			if (Enemies.Enemy_Dist[Enemies.Enemy_Focus_id] < PlayerMovement.PlayerWeaponRange) {
				lencol = Color.yellow;
				for (my = 0; my < met_width; my++) {
					mx = 0;
					map_enemy_tex.SetPixel(mx, my, lencol);
					map_enemy_tex.SetPixel(my, mx, lencol);
					mx = met_width-1;
					map_enemy_tex.SetPixel(mx, my, lencol);
					map_enemy_tex.SetPixel(my, mx, lencol);
				}
			}
			//draw border & text in enemy display
			if (Enemies.Enemy_type[Enemies.Enemy_Focus_id] == 0)
				jprint_enemy_border(4, 5, 0, "Pirate", Color.white, Color.black);
			if (Enemies.Enemy_type[Enemies.Enemy_Focus_id] == 1)
				jprint_enemy_border(4, 5, 0, "Captain", Color.white, Color.black);
			if (Enemies.Enemy_type[Enemies.Enemy_Focus_id] == 2)
				jprint_enemy_border(4, 5, 0, "ScoutPBA", Color.white, Color.black);
			if (Enemies.Enemy_type[Enemies.Enemy_Focus_id] == 3)
				jprint_enemy_border(4, 5, 0, "Std.PBA", Color.white, Color.black);
			if (Enemies.Enemy_type[Enemies.Enemy_Focus_id] == 4)
				jprint_enemy_border(4, 5, 0, "HeavyPBA", Color.white, Color.black);
			if (Enemies.Enemy_type[Enemies.Enemy_Focus_id] == 5)
				jprint_enemy_border(4, 5, 0, "Heg.Scout", Color.white, Color.black);
			if (Enemies.Enemy_type[Enemies.Enemy_Focus_id] == 6)
				jprint_enemy_border(4, 5, 0, "Heg.Std.", Color.white, Color.black);
			if (Enemies.Enemy_type[Enemies.Enemy_Focus_id] == 7)
				jprint_enemy_border(4, 5, 0, "Heg.Heavy", Color.white, Color.black);
			if (Enemies.Enemy_type[Enemies.Enemy_Focus_id] == 8)
				jprint_enemy_border(4, 5, 0, "Clone 1", Color.white, Color.black);
			if (Enemies.Enemy_type[Enemies.Enemy_Focus_id] == 9)
				jprint_enemy_border(4, 5, 0, "Clone 2", Color.white, Color.black);
			if (Enemies.Enemy_type[Enemies.Enemy_Focus_id] == 10)
				jprint_enemy_border(4, 5, 0, "Clone 3", Color.white, Color.black);
			// Type ids 0 to 10 get a name at row 5; other ids show none. Health is shown in red at
			// row 30, and the whole-number distance at row 45, yellow inside weapon range and grey
			// outside.
			jprint_enemy_border(4, 30, 7, en_h.ToString (), Color.red, Color.black);
			if (Enemies.Enemy_Dist[Enemies.Enemy_Focus_id] < PlayerMovement.PlayerWeaponRange)
				jprint_enemy_border(4, 45, 7, en_range.ToString (), Color.yellow, Color.black);
			else
				jprint_enemy_border(4, 45, 7, en_range.ToString (), Color.gray, Color.black);
			map_enemy_tex.Apply(false);
			// The panel floats 1.8 above the enemy position, pulled 4% of the way toward the
			// camera and facing along the view ray. Beyond 10 units its scale is distance/1000 (50
			// units gives 0.05), keeping its apparent size about constant; closer in, the scale
			// stays 0.01.
			en_vec = Enemies.Enemy_pos[Enemies.Enemy_Focus_id];
			en_vec.y += 1.8f;
			n_vec = en_vec - hus_pos;
			en_dis = n_vec.magnitude;
			en_size = 0.01f;
			if (en_dis > 10.0f) en_size = en_dis/1000.0f;
			HUDENEMY.transform.forward = n_vec / en_dis;
			HUDENEMY.transform.position = en_vec - 0.04f * n_vec;
			HUDENEMY.transform.localScale = new Vector3 (en_size, en_size, en_size);
		} else {
			HUDENEMY.SetActive(false);
		}
		// Target cross, placed 4 units ahead, shown outside VR while the map is closed and no help
		// page is open (state below 2).
		if (!MAP_is_visible && !TN_Menu.VR_Mode && PLAY_HELP_SCREEN_aktiv < 2) {
			HUDTARGETCROSS.transform.position = hus_pos + 4.0f*hus_forward;
			HUDTARGETCROSS.transform.forward = hus_forward;
			HUDTARGETCROSS.SetActive(true);
		}
		// The noise offsets advance once per frame by fixed steps and wrap back below 1, so they
		// animate at the frame rate.
		HUDGRIZZLE_OFFSET_X += 0.1234567f;
		while (HUDGRIZZLE_OFFSET_X > 1.0f) HUDGRIZZLE_OFFSET_X -= 1.0f;
		HUDGRIZZLE_OFFSET_Y += 0.1765431f;
		while (HUDGRIZZLE_OFFSET_Y > 1.0f) HUDGRIZZLE_OFFSET_Y -= 1.0f;
		// Active slots follow the view 0.5 ahead. If strength reaches 0 while the slot's sound
		// still plays, it is held at 0.01, so the overlay vanishes and frees the slot only once
		// the sound has ended. Without auto-repair, strength stays where Start_HUD_Grizzle set it.
		for (i = 0; i < HUDGRIZZLE_MAX; i++) {
			if (HUDGRIZZLE_OFFSET_A[i] > 0.0f) {
				HUDGRIZZLE [i].transform.position = hus_pos+0.5f*hus_forward;
				HUDGRIZZLE [i].transform.forward = hus_forward;
				if (TN_Menu.HUDGRIZZLE_AUTOREPAIR)
					HUDGRIZZLE_OFFSET_A [i] -= 0.01f;
				if (HUDGRIZZLE_OFFSET_A [i] <= 0.0f) {
					if (HUDGRIZZLE_nexttime [i] < Time.time) {
						HUDGRIZZLE_OFFSET_A [i] = 0.0f;
						HUDGRIZZLE [i].SetActive (false);
					} else {
						HUDGRIZZLE_OFFSET_A [i] = 0.01f;
					}
				}
				// The shader receives strength clamped to 1, so values 2..9 only set how long the
				// full effect lasts.
				float merk = HUDGRIZZLE_OFFSET_A [i]; if (merk > 1.0f) merk = 1.0f;
				HUDGRIZZLE_MR[i].material.SetFloat("_NoiseOFFA", merk);
				HUDGRIZZLE_MR[i].material.SetFloat("_NoiseOFFX", HUDGRIZZLE_OFFSET_X);
				HUDGRIZZLE_MR[i].material.SetFloat("_NoiseOFFY", HUDGRIZZLE_OFFSET_Y);
			}
		}
		if (Helm_is_not_visible) {
			HUDSPHERE.SetActive (false);
		} else {
			HUDSPHERE.SetActive (Helm_is_visible);
		}
		int x, y, s, sx, sy, p;
		int lens;
		int hlm_x, hlm_y, hlm_h, hlm_v, hlm_pos;
		// Helmet texture refresh. A 128x100 window of map_tex centred on the player is copied into
		// columns 192..319 and rows 148..247 of the helmet image. The window origin is clamped to
		// 0..383 and 0..411 so it stays on the 512 map: a player at map (300,200) gives origin
		// (236,150).
		if (Helm_is_visible) {
			Color hltemp;
			hus_pos = Camera.main.transform.position;
			x = (int)(hus_pos.z / 6.0f) - 256;
			y = 511 - ((int)(hus_pos.x / 6.0f) - 256);
			x -= 64;
			if (x < 0) x = 0;
			if (x > 383) x = 383;
			y -= 50;
			if (y < 0) y = 0;
			if (y > 411) y = 411;
			for (hlm_x = 0; hlm_x < 100; hlm_x++) {
				for (hlm_y = 0; hlm_y < 128; hlm_y++) {
					hlm_h = 511 - (hlm_y + 64 + 128);
					hlm_v = 511 - (hlm_x + 165 + 99);
					hlm_pos = hlm_v * 512 + hlm_h;
					RES.hlmtx_orig[hlm_pos] = map_tex.GetPixel(x+(127-hlm_y), y+(99-hlm_x));
				}
			}
			//energy bar
			lens = (int) (134.0f*PlayerMovement.PlayerWeaponEnergy / 100.0f);
			for (hlm_x = 0; hlm_x < lens; hlm_x++) {
				hlm_y = 0;
				hlm_v = 511 - (hlm_y * 100 + 33);
				hlm_h = (hlm_x * 1 + 263);
				hlm_pos = hlm_v * 512 + hlm_h;
				hltemp = hlmtx_energybar[hlm_x];
				if (PlayerMovement.PlayerWeaponEnergyState == 0) {
					hltemp.r *= 0.5f;
					hltemp.g *= 0.5f;
					hltemp.b *= 0.5f;
				}
				RES.hlmtx_orig[hlm_pos] = hltemp;
				RES.hlmtx_orig[hlm_pos + 512] = hltemp;
				RES.hlmtx_orig[hlm_pos + 1024] = hltemp;
				RES.hlmtx_orig[hlm_pos + 1536] = hltemp;
			}
			// Empty columns copy the pixel four rows lower (row 474) into the four bar rows, which
			// erases the bar there.
			for (hlm_x = lens; hlm_x < 134; hlm_x++) {
				hlm_y = 0;
				hlm_v = 511 - (hlm_y * 100 + 33);
				hlm_h = (hlm_x * 1 + 263);
				hlm_pos = hlm_v * 512 + hlm_h;
				hltemp = RES.hlmtx_orig[hlm_pos-4*512];
				RES.hlmtx_orig[hlm_pos] = hltemp;
				RES.hlmtx_orig[hlm_pos + 512] = hltemp;
				RES.hlmtx_orig[hlm_pos + 1024] = hltemp;
				RES.hlmtx_orig[hlm_pos + 1536] = hltemp;
			}
			//healthbar
			float hlt1 = ((100f - PlayerMovement.PlayerHealth) / 100.0f) * 15.999f;
			x = (int)(hlt1 / 4.0f);
			y = (int)(hlt1 - x * 4.0f);
			for (hlm_x = 0; hlm_x < 100; hlm_x++) {
				for (hlm_y = 0; hlm_y < 100; hlm_y++) {
					hlm_h = hlm_y + 14 + 47;
					hlm_v = 511 - (hlm_x + 175 + 99);
					hlm_pos = hlm_v * 512 + hlm_h;
					sx = y * 100 + hlm_y;
					sy = 511 - (x * 100 + hlm_x);
					lens = sy * 512 + sx;
					RES.hlmtx_orig[hlm_pos] = HELMHEALTH_TEX_ORIG[lens];
				}
			}
			//weapon
			s = PlayerMovement.PlayerWeaponSelected;
			for (hlm_x = 0; hlm_x < 100; hlm_x++) {
				for (hlm_y = 0; hlm_y < RES.helm_tex_sx[s]; hlm_y++) {
					hlm_h = hlm_y + 337 + 22;
					hlm_v = 511 - (hlm_x + 175 + 100);
					hlm_pos = hlm_v * 512 + hlm_h;
					p = (hlm_x+6) * RES.helm_tex_sx[s] + hlm_y;
					hltemp = RES.helm_tex[s][p];
					if (PlayerMovement.PlayerWeaponEnergyState == 2 && hltemp.a == 1.0f) {
						hltemp.r *= 0.5f;
						hltemp.g *= 0.5f;
						hltemp.b *= 0.5f;
					}
					hltemp.a = 1.0f;
					RES.hlmtx_orig [hlm_pos] = hltemp;
				}
			}
			//enemy position
			sx = 0;
			sy = 1; // set to "ENEMY OUT OF SENSOR RANGE NO WARNING"
			for (hlm_x = 0; hlm_x < 27; hlm_x++) {
				for (hlm_y = 0; hlm_y < 43; hlm_y++) {
					hlm_h = hlm_y + 234;
					hlm_v = 511 - (hlm_x + 225);
					hlm_pos = hlm_v * 512 + hlm_h;
					if (PlayerMovement.Enemies_in_SensorRange > 0) {
						sy = 0; // set to "ENEMY IN SENSOR RANGE, WARNING !"
					} else {
						sy = 1; // set to "ENEMY OUT OF SENSOR RANGE NO WARNING"
					}
					s = (127-(sy*27+hlm_x))*128 + (sx*43 + hlm_y);
					RES.hlmtx_orig [hlm_pos] = HELMWARNING_TEX_ORIG[s];
				}
			}
			// The whole helmet image is uploaded once per frame.
			HUDSPHERE_TEX.SetPixels (RES.hlmtx_orig);
			HUDSPHERE_TEX.Apply (false);
		}
		//check how many enemies are in sensor range
		x = 0;
		for (y = 0; y < Enemies.Enemy_number; y++) {
			if (Enemies.Enemy_health [y] >= 1.0f && Enemies.Enemy_Dist[y] < PlayerMovement.PlayerSensorRange) {
				x += 1;
			}
		}
		if (x > PlayerMovement.Enemies_in_SensorRange) {
			PlayerMovement.Play_SpielerSound (6); //play enemy detected
		}
		PlayerMovement.Enemies_in_SensorRange = x;
		//kompass
		Vector3 kompath;
		float kom1;
		float kom2;
		float kom3;
		Vector3 vek3r;
		Vector2 vek2r;
		float normang;
		Vector2[] new_MESH_UV;
		Vector3 kompos;
		if (TN_Menu.Kompass_Mode > 0) {
			// Restores rows 0..11 from the base array, then draws a red tick for each enemy in
			// sensor range at column Enemy_Angle times the width, treating the angle as a fraction
			// of a turn. Ticks span rows 3..7, or 0..11 inside weapon range.
			HUDKOMPASS_TEX.SetPixels(0,0,HUDKOMPASS_TEX_SIZE,12,HUDKOMPASS_TEX_ORIG);
			for (x=0; x<Enemies.Enemy_number; x++) {
				if (Enemies.Enemy_Dist[x] < PlayerMovement.PlayerSensorRange) {
					y = (int)(Enemies.Enemy_Angle[x] * HUDKOMPASS_TEX_SIZE);
					s = 3; sy = 8;
					if (Enemies.Enemy_Dist[x] < PlayerMovement.PlayerWeaponRange) {
						s = 0;
						sy = 12;
					}
					for (p=s; p<sy; p++) {
						HUDKOMPASS_TEX.SetPixel(y,p,Color.red);
					}
				}
			}
			HUDKOMPASS_TEX.Apply(false);
			// Flat strip: the heading angle atan2(z,x) over 2π, in -0.5..0.5, slides the UVs, and
			// Repeat wrapping handles negative u. v spans 0..0.025, which is 12.8 rows of the 512
			// texture. The strip sits 2.5 ahead, 1.5 left and 1.3 up.
			if (TN_Menu.Kompass_Mode == 1) {
				kompath = hus_forward;
				vek3r = new Vector2 (kompath.x, kompath.z);
				vek2r = vek3r.normalized;
				normang = Mathf.Atan2 (vek2r.y, vek2r.x) / 6.283185f;
				new_MESH_UV = new Vector2[4];
				new_MESH_UV [0] = new Vector2 (1.0f+normang, 0);
				new_MESH_UV [1] = new Vector2 (0+normang, 0);
				new_MESH_UV [2] = new Vector2 (0.0f+normang, 0.025f);
				new_MESH_UV [3] = new Vector2 (1.0f+normang, 0.025f);
				HUDKOMPASS_MESH.uv = new_MESH_UV;
				new_hud_pos = hus_pos+1.5f*hus_forward;
				new_hud_pos.y += 0.35f;
				HUDKOMPASS.transform.position = hus_pos + 2.5f*hus_forward - 1.5f*hus_right + 1.3f*hus_up;
				HUDKOMPASS.transform.forward = hus_forward;
			}
			// Ring around the head, 0.35 above the camera, so the player stands inside it.
			if (TN_Menu.Kompass_Mode == 2) {
				new_hud_pos = hus_pos;
				new_hud_pos.y += 0.35f;
				HUDKOMPASS.transform.position = new_hud_pos;
			}
			// Ring placed 1.5 ahead and 0.65 up.
			if (TN_Menu.Kompass_Mode == 3) {
				new_hud_pos = hus_pos+1.5f*hus_forward;
				new_hud_pos.y += 0.65f;
				HUDKOMPASS.transform.position = new_hud_pos;
			}
			// The ring's tilt follows the view. kom1 is atan(fy*fz) in degrees, so looking level
			// gives 0, and looking 45° up along z gives atan(0.5), about 26.6°. kom3 does the same
			// with x and is applied negated.
			if (TN_Menu.Kompass_Mode > 1) {
				kompos = hus_forward;
				kom1 = Mathf.Atan (kompos.y * kompos.z) / 3.1415925f * 180.0f;
				kom2 = 180.0f;
				kom3 = Mathf.Atan (kompos.y * kompos.x) / 3.1415925f * 180.0f;
				HUDKOMPASS.transform.rotation = Quaternion.Euler (kom1, kom2, -kom3);
			}
		}
		// The compass is hidden while the map or a help page (state 2 and up) is shown.
		if (TN_Menu.Kompass_Mode > 0) {
			if (MAP_is_visible || PLAY_HELP_SCREEN_aktiv >= 2) {
				HUDKOMPASS.SetActive (false);
			} else {
				HUDKOMPASS.SetActive (true);
			}
		}
		// The weapon and energy quads only show without the helmet, which carries its own weapon
		// and energy display.
		if (TN_Menu.Show_Weapon) {
			if (!Helm_is_visible) {
				new_hud_pos = hus_pos + 1.1f * hus_forward;
				new_hud_pos -= 0.7f * hus_right ;
				new_hud_pos -= 0.6f * hus_up;
				HUDWEAPON.transform.position = new_hud_pos;
				HUDWEAPON.transform.forward = hus_forward;
				HUDWEAPON.SetActive (true);
			} else {
				HUDWEAPON.SetActive (false);
			}
		}
		if (TN_Menu.Show_WeaponEnergy) {
			if (!Helm_is_visible) {
				new_hud_pos = hus_pos + 1.1f * hus_forward;
				new_hud_pos -= 0.8f * hus_right ;
				new_hud_pos -= 0.6f * hus_up;
				HUDENERGY.transform.position = new_hud_pos;
				HUDENERGY.transform.forward = hus_forward;
				// Energy fill: rows 23..233, columns 18..46 of the shown texture, taken from the
				// source at offset 0, or 128 in energy state 0, plus 64 for filled rows. g2 is
				// twice the energy, so at 50, rows 23..128 (row-29 < 100) are filled. The fill
				// grows upward because pixel rows count from the bottom.
				int g2 = 2 * (int)(PlayerMovement.PlayerWeaponEnergy);
				c = 0;
				if (PlayerMovement.PlayerWeaponEnergyState == 0) c = 128;
				int kand, kmod, pos;
				for (int row = 23; row < 234; row++) {
					kand = row * HUDENERGY_TEX_SIZE;
					kmod = row * 64;
					if (row - 29 < g2) {
						pos = 64 + c + kand;
					} else {
						pos = c + kand;
					}
					for (int pos2 = 18; pos2 < 47; pos2++) {
						HUDENERGY_TEX_MOD [pos2 + kmod] = HUDENERGY_TEX_ORIG [pos2 + pos];
					}
				}
				HUDENERGY_TEX_GFX.SetPixels (HUDENERGY_TEX_MOD);
				HUDENERGY_TEX_GFX.Apply (false);
				HUDENERGY.SetActive (true);
			} else {
				HUDENERGY.SetActive (false);
			}
		}
		Vector2 uv1 = new Vector2();
		// The health quad grows to 0.22 units and shows one atlas cell. Cells count from the top
		// while v counts up, hence 3 minus the row. Health 40 gives row 2, column 1, so u
		// 0.25..0.5 and v 0.25..0.5. The quad sits 1.1 ahead, 0.55 right and 0.6 down.
		if (TN_Menu.Show_Health) {
			if (!Helm_is_visible) {
				HUDHEALTH_VX[0] = new Vector3 (0, 0, 0);
				HUDHEALTH_VX[1] = new Vector3 (0.22f, 0, 0);
				HUDHEALTH_VX[2] = new Vector3 (0.22f, 0.22f, 0);
				HUDHEALTH_VX[3] = new Vector3 (0, 0.22f, 0);
				float hlt1 = ((100f - PlayerMovement.PlayerHealth) / 100.0f) * 15.999f;
				Vector2 uv2; int uv1x, uv2x;
				uv1x = (int)(hlt1 / 4.0f);
				uv2x = (int)(hlt1 - uv1x * 4.0f);
				uv1x = 3 - uv1x;
				uv1.x = uv2x * 0.25f;
				uv2.x = uv1.x + 0.25f;
				uv1.y = uv1x * 0.25f;
				uv2.y = uv1.y + 0.25f;
				HUDHEALTH_UV[0] = new Vector2 (uv1.x, uv1.y);
				HUDHEALTH_UV[1] = new Vector2 (uv2.x, uv1.y);
				HUDHEALTH_UV[2] = new Vector2 (uv2.x, uv2.y);
				HUDHEALTH_UV[3] = new Vector2 (uv1.x, uv2.y);
				HUDHEALTH_MESH.vertices = HUDHEALTH_VX;
				HUDHEALTH_MESH.uv = HUDHEALTH_UV;
				HUDHEALTH.transform.position = hus_pos + 1.1f * hus_forward;
				HUDHEALTH.transform.position += 0.55f * hus_right ;
				HUDHEALTH.transform.position -= 0.6f * hus_up;
				HUDHEALTH.transform.forward = hus_forward;
				HUDHEALTH.SetActive (true);
			} else {
				HUDHEALTH.SetActive (false);
			}
		}
		
		// FPS is the mean of 1/deltaTime over 30 frames, truncated to two decimals; 30 frames of
		// 1/60 s give 60. Speed is the horizontal camera movement per second times 3.6, which is
		// km/h when a unit is a metre.
		if (TN_Menu.FPS_DEBUG_ANZEIGE) {
			fps_add += 1.0f / Time.deltaTime;
			fps_count++;
			if (fps_count == 30) {
				float avg = fps_add / fps_count;
				fps_last = ((int)(avg * 100.0f)) / 100.0f;
				fps_count = 0;
				fps_add = 0.0f;
			}
			Vector3 old_p = fps_dist;
			Vector3 new_p = Camera.main.transform.position;
			fps_dist = new_p;
			Vector2 old_p2 = new Vector2 (old_p.x, old_p.z);
			Vector2 new_p2 = new Vector2 (new_p.x, new_p.z);
			Vector2 dis = new_p2 - old_p2;
			fps_len = dis.magnitude / Time.deltaTime;
            fps_len *= 3.6f;
		}
		
		// Debug page (state 1): clear the buffer, write FPS and speed at row 400 plus the optional
		// debug lines, then upload the result to page 2's texture.
		if (PLAY_HELP_SCREEN_aktiv == 1) {
			//clear overlay
			for (c=0; c<512*512; c++) PLAY_HELP_SCREEN_TEX_ORIG[c] = new Color(0,0,0,0);
			for (c=0; c<RES.tnbitmapheight[6]; c++) {
				py = (110-c)*512;
				for (px=449; px<512; px++) PLAY_HELP_SCREEN_TEX_ORIG[py+px] = new Color(0,0,0,0);
			}
			//fps
			string dbg_str = "FPS: " + fps_last;
			jprint_border_HSCR (450, 400, 6, dbg_str, new Color(0.8f, 0.8f, 0.8f), new Color (0.2f, 0.2f, 0.2f), false);
			
			if (fps_len_3d < 1) 
				fps_len_3d = 0;
			dbg_str = "Speed: " + fps_len.ToString("f0") + " km/h";
			jprint_border_HSCR (0, 400, 6, dbg_str, new Color(0.8f, 0.8f, 0.2f), new Color (0.2f, 0.2f, 0.0f), false);
			if (HUD_DEBUG_OUT_ACTIVE) {
				jprint_border_HSCR (4, 50, 6, HUD_DEBUG_OUT_A, new Color(0.8f, 0.8f, 0.4f), new Color (0.2f, 0.2f, 0.0f), false);
				jprint_border_HSCR (4, 70, 6, HUD_DEBUG_OUT_B, new Color(0.8f, 0.8f, 0.4f), new Color (0.2f, 0.2f, 0.0f), false);
				jprint_border_HSCR (4, 90, 6, HUD_DEBUG_OUT_C, new Color(0.8f, 0.8f, 0.4f), new Color (0.2f, 0.2f, 0.0f), false);
				jprint_border_HSCR (4, 110, 6, HUD_DEBUG_OUT_D, new Color(0.8f, 0.8f, 0.4f), new Color (0.2f, 0.2f, 0.0f), false);
			}
			PLAY_HELP_SCREEN_TEX_PAGE2.SetPixels (PLAY_HELP_SCREEN_TEX_ORIG);
			PLAY_HELP_SCREEN_TEX_PAGE2.Apply (false);
		}
		// With the FPS display on, a hidden overlay switches to the debug page, so closing the
		// help pages returns to it on the next frame.
		if (TN_Menu.FPS_DEBUG_ANZEIGE && PLAY_HELP_SCREEN_aktiv == -1) {
			PLAY_HELP_SCREEN_aktiv = 1;
			PLAY_HELP_SCREEN_MESHRENDERER.material.mainTexture = PLAY_HELP_SCREEN_TEX_PAGE2;
			PLAY_HELP_SCREEN.SetActive (true);
		}
		// Help input is F1, the Fire4 button, or toggle_help. y keeps the state from before the
		// press, so each press moves one step: hidden, hint or debug go to page 3, then 4, then 5,
		// then hidden. Helm_is_not_visible is set while the pages are open and cleared on closing.
		if (Input.GetKeyDown (KeyCode.F1) || Input.GetButtonDown ("Fire4") || toggle_help) {
			y = PLAY_HELP_SCREEN_aktiv;
			if (y == -1) {
				PLAY_HELP_SCREEN_aktiv = 2;
				PLAY_HELP_SCREEN_MESHRENDERER.material.mainTexture = PLAY_HELP_SCREEN_TEX_PAGE3;
				PLAY_HELP_SCREEN.SetActive (true);
				Helm_is_not_visible = true;
			}
			if (y == 0 || y == 1) {
				PLAY_HELP_SCREEN_aktiv = 2;
				PLAY_HELP_SCREEN_MESHRENDERER.material.mainTexture = PLAY_HELP_SCREEN_TEX_PAGE3;
				Helm_is_not_visible = true;
			}
			if (y == 2) {
				PLAY_HELP_SCREEN_aktiv = 3;
				PLAY_HELP_SCREEN_MESHRENDERER.material.mainTexture = PLAY_HELP_SCREEN_TEX_PAGE4;
				Helm_is_not_visible = true;
			}
			if (y == 3) {
				PLAY_HELP_SCREEN_aktiv = 4;
				PLAY_HELP_SCREEN_MESHRENDERER.material.mainTexture = PLAY_HELP_SCREEN_TEX_PAGE5;
				Helm_is_not_visible = true;
			}
			if (y == 4) {
				PLAY_HELP_SCREEN_aktiv = -1;
				PLAY_HELP_SCREEN.SetActive (false);
				Helm_is_not_visible = false;
			}
		}
		
		// The help overlay follows the view: 0.75 ahead and 0.2 lower in VR, 0.6 ahead otherwise.
		new_hud_pos = hus_forward;
		if (TN_Menu.VR_Mode) {
			new_hud_pos = hus_pos + 0.75f*hus_forward;
			new_hud_pos.y -= 0.2f;
		} else {
			new_hud_pos = hus_pos + 0.6f*hus_forward;
		}
		PLAY_HELP_SCREEN.transform.position = new_hud_pos;
		PLAY_HELP_SCREEN.transform.forward = hus_forward;
		// F10 saves a screenshot named with the current local time, which is first stored in
		// PlayerPrefs under date_time.
		if (Input.GetKeyDown (KeyCode.F10)) {
			PlayerPrefs.SetString("date_time", System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
			UnityEngine.ScreenCapture.CaptureScreenshot ("UNIVTN_screenshot_" + PlayerPrefs.GetString("date_time")+".png");
		}
	}
}
