using UnityEngine;
using UnityEngine.UI; 
using System.IO;

public class RES : MonoBehaviour {

	// Terrain
	public static float[] terrain_high;
	/// <summary>
	/// Together with terrain_high these arrays hold the 1025 x 1025 terrain grid, one entry per
	/// point at index i + j*1025. Awake fills them from the coarse 257 x 257 grid at every fourth
	/// point, interpolates between those points, and then lays the 513 x 513 detail grid over
	/// points 256 to 768.
	/// </summary>
	public static byte[] terrain_tex;
	public static byte[] terrain_tex_rot;
	public static byte[] terrain_blasted;
	public static byte[] terrain_shadow;
	/// <summary>
	/// A 128 x 128 map of tileset numbers, one per tile; 0 means no tileset and a value n means
	/// tileset n-1.
	/// </summary>
	public static byte[] terrain_tree;

	/// <summary>
	/// Holds up to 30 tilesets of up to 30 objects each. tileset_num[s] is the object count of set
	/// s; tileset_tex and tileset_pos hold object t of set s at index s*30 + t, as a texture number
	/// and an offset in grid points.
	/// </summary>
	public static byte[] tileset_num;
	public static byte[] tileset_tex;
	public static Vector2[] tileset_pos;

	/// <summary>
	/// A 512 x 512 grid of object slots, four per tile in each direction, indexed x + y*512.
	/// tile_map_tex is 255 where no object stands, and tile_map_pos holds the world position of the
	/// object in a slot.
	/// </summary>
	public static byte[] tile_map_tex;
	public static Vector3[] tile_map_pos;
	public static Vector2[] tile_map_size;
	public static int[] tile_map_index;
	/// <summary>
	/// Cap on the number of distinct textures used by all tilesets together; obj_tex_index has this
	/// many entries.
	/// </summary>
	public const int MAX_OBJ_PER_TILESET = 16;
	// more or less constants for Airwarrior and MAD, adapt this if game gets extended
	public const int MAX_OBJ_TEX          = 2500;	// keep this value fix for constant loading of 3D-models
	public const int MAX_OBJ_TEX_USED     =   64;	// keep this value fix for constant loading of 3D-models
	public static int MAX_OBJ_TEX_TOTAL_MAX_USED; // overall number of textures in AIRWARR.RES and TNARES.CMP

	/// <summary>
	/// obj_tex holds every decoded object texture in load order, obj_tex_sx and obj_tex_sy hold its
	/// size, and obj_tex_num holds the count. An index n refers to a loaded texture only when n is
	/// below obj_tex_num.
	/// </summary>
	public static Color32[][] obj_tex;
	public static int[] obj_tex_sx;
	public static int[] obj_tex_sy;
	/// <summary>
	/// obj_tex_chunkid and obj_tex_chunkentry record where each texture came from: the chunk id,
	/// and either the 1-based sub-entry number (plain bitmap chunks) or the 0-based bitmap number
	/// (directory chunks 800 to 879).
	/// </summary>
	public static int[] obj_tex_chunkid;
	public static int[] obj_tex_chunkentry;
	public static int obj_tex_num;
	/// <summary>
	/// Lists the distinct tileset texture numbers in the order they were first seen.
	/// </summary>
	public static byte[] obj_tex_index;
	/// <summary>
	/// Maps a tileset texture number to its position in obj_tex_index, or to 255 if no tileset uses
	/// it. It is indexed directly by texture number, so those numbers must be below
	/// MAX_OBJ_TEX_USED.
	/// </summary>
	public static byte[] obj_tex_reindex;

	public static Color32[] obj3d_tex;

	// Planets
	public static Color32[] texplanetA;
	/// <summary>
	/// texplanetA to texplanetG each hold up to 64 square planet textures stored one after another,
	/// at 64, 32, 16, 8, 4, 2 and 1 pixels per side. Each level is a 2 x 2 average of the level
	/// before it.
	/// </summary>
	public static Color32[] texplanetB;
	public static Color32[] texplanetC;
	public static Color32[] texplanetD;
	public static Color32[] texplanetE;
	public static Color32[] texplanetF;
	public static Color32[] texplanetG;
	/// <summary>
	/// The 256-entry palette that turns every 8-bit bitmap into colours. Entries 0 to 16 come from
	/// hack_plnt0_col and the rest from the planet resource file.
	/// </summary>
	public static Color32[] texpalette;
	// Sky
	public static Texture2D skytex;
	/// <summary>
	/// Texture assigned in the Unity inspector. It is used as the sky instead of a decoded bitmap
	/// when Planet is 3 or 4.
	/// </summary>
	public Texture2D Sternenhimmel;
	
	// Weather
	public static int Cloud_Height;
	/// <summary>
	/// Cloud_Height to Gravity are read raw from the mission's chunk 178 record. Temperature is
	/// logged minus 273, and Gravity is a 16.16 fixed-point value.
	/// </summary>
	public static int Horizon_Height;
	public static int Weather_Mode;
	public static int Wind_Direction;
	public static int Wind_Speed;
	public static int Hazing;
	public static int Temperature;
	public static float Gravity;
	
	/// <summary>
	/// Planet chooses the fog and light preset and ranges from 0 to 5. Planet_R chooses per-planet
	/// texture handling; only the value 0 makes blue-dominated pixels of certain planet textures
	/// transparent.
	/// </summary>
	public static int Planet;
	public static int Planet_R;
	
	/// <summary>
	/// Fog and light settings start from the preset for Planet and are then darkened or greyed
	/// according to the shadow and weather options.
	/// </summary>
	public static Color Fog_Color;
	public static float Fog_Distance_Start;
	public static float Fog_Distance_Length;

	public static float Fog_Distance_Start_Sky;
	public static float Fog_Distance_Length_Sky;
	
	/// <summary>
	/// Normalised sun direction. It is replaced from the menu's sun steps when shadows are
	/// calculated.
	/// </summary>
	public static Vector3 Sun_Dir;
    public static float Sun_Light;
    public static float Ambi_Light;


	// Missionfile Settings

	public static Vector2 MISS_droppoint;
	/// <summary>
	/// Drop point and pickup in world units, computed as 6 * (256 + file value), the same scale and
	/// offset used for tile object positions.
	/// </summary>
	public static Vector2 MISS_pickup;

	/// <summary>
	/// Each MISS_OBJ_* array holds one entry per mission object and is allocated once the object
	/// count from chunk 173 is read; index p corresponds to sub-entry p+1 of that chunk.
	/// </summary>
	public static int MISS_OBJ_NUM;
	public static byte[] MISS_OBJ_class_main;
	public static byte[] MISS_OBJ_class_sub;
	public static short[] MISS_OBJ_obj_number;
	public static short[] MISS_OBJ_obj_reference;
	public static float[] MISS_OBJ_pos_x;
	public static float[] MISS_OBJ_pos_y;
	public static float[] MISS_OBJ_pos_z;
	public static short[] MISS_OBJ_rot_theta;
	public static short[] MISS_OBJ_rot_phi;
	public static short[] MISS_OBJ_rot_omega;
	public static byte[] MISS_OBJ_ai_controlled;
	public static byte[] MISS_OBJ_health;
	public static byte[] MISS_OBJ_shield;
	public static byte[] MISS_OBJ_wellness;

	/// <summary>
	/// Nine font bitmaps, each row a fixed 1986 pixels wide, so pixel (x, y) of font k is
	/// tnfonts[k, x + y*1986]; there is room for 40 rows per font.
	/// </summary>
	public static Color32[,] tnfonts;
	/// <summary>
	/// Holds 97 horizontal character offsets per font, read from the font's offset table.
	/// </summary>
	public static int[,] tncharxoff;
	public static int[] tnbitmapwidth;
	public static int[] tnbitmapheight;

	/// <summary>
	/// Decoded cockpit bitmaps for the chunk ids in helm_tex_gesucht, with pixels of colour (2, 2,
	/// 39) made transparent.
	/// </summary>
	public static Color32[][] helm_tex;
	public static int[] helm_tex_sx;
	public static int[] helm_tex_sy;
	
	/// <summary>
	/// Decoded bitmap for chunk 750, the source of hlmtx_orig.
	/// </summary>
	public static Color32[][] hlmtx_tex;
	public static int[] hlmtx_tex_sx;
	public static int[] hlmtx_tex_sy;
	/// <summary>
	/// Mask assigned in the inspector. Where its red channel is below 0.5, the matching hlmtx_orig
	/// pixel is cleared to transparent black.
	/// </summary>
	public Texture2D hlmtx_mask;
	
	/// <summary>
	/// A 512 x 512 resampled and vertically flipped copy of hlmtx_tex[0]; the rows beyond the 400
	/// source rows stay black.
	/// </summary>
	public static Color[] hlmtx_orig;

	/// <summary>
	/// Sound samples as floats from -1 to just under 1, with their sample counts and rates, one
	/// entry per slot in the sound id tables.
	/// </summary>
	public static float[][] tn_sounds;
	public static int[] tn_sounds_length;
	public static int[] tn_sounds_samplerate;

	/// <summary>
	/// Size of the sound arrays; the id tables hold fewer non-zero entries than this.
	/// </summary>
	private const int MAX_SOUNDS = 32;

	int helm_tex_anzahl = 2;
	/// <summary>
	/// Chunk ids searched for the helm_tex_anzahl cockpit bitmaps; the array must hold at least
	/// helm_tex_anzahl ids.
	/// </summary>
	int[] helm_tex_gesucht = { 513, 519 };
	
	int hlmtx_tex_anzahl = 1;
	/// <summary>
	/// Chunk id searched for the single hlmtx bitmap.
	/// </summary>
	int[] hlmtx_tex_gesucht = { 750 };
	
	/// <summary>
	/// Sound chunk ids in slot order; loading stops at the first 0, so slot numbers match array
	/// positions. This list supplies the ids unless MENURES.RES_AVAIL[4] is 1.
	/// </summary>
	int[] tn_sound_idx_demo = { 1999, 2184, 1911, 2047, 2059, 2082, 2005, 2097, 2106, 1940, 2842, 2859, 2866, 1941, 1942, 2020, 1987, 2046, 1956, 1957, 1945, 1960, 1911, 0, 0 };
	/// <summary>
	/// Same slots as the demo list, with the ids used for the full resource file.
	/// </summary>
	int[] tn_sound_idx_full = { 1999, 2184, 1911, 2047, 2059, 2082, 2005, 2097, 2106, 1940, 2933, 2963, 2970, 1941, 1942, 2020, 1987, 2046, 1956, 1957, 1945, 1960, 1910, 0, 0 };


	/// <summary>
	/// Whole-file byte buffers. map holds the mission file first and is then replaced by the planet
	/// terrain file.
	/// </summary>
	byte[] map;
	byte[] resplanet;
	byte[] ressky;
	byte[] resobj;
	byte[] resfont;
	byte[] ressnd;
	byte[] reshelm;
	byte[] reshlmtx;
	
	// internal variables
	float map_high;
	/// <summary>
	/// The map_* fields are the outputs of get_info_small and get_info, and callers read them right
	/// after each call.
	/// </summary>
	byte  map_tex;
	byte  map_blasted;
	byte  map_shadow;
	byte  map_rotation;

	// parseable resource structure
	const int MAX_CHUNKS = 4096;

	/// <summary>
	/// Chunk index built by parse_res over the buffer parsed last. Entry n gives the chunk id,
	/// start address, type, the byte read as con, the sub-entry number (0 for a whole chunk, j+1
	/// for its sub-entry j) and the length. All whole chunks come first, followed by every
	/// sub-entry.
	/// </summary>
	int[] idx_cid;
	int[] idx_adr;
	int[] idx_con;
	int[] idx_typ;
	int[] idx_num;
	int[] idx_len;
	/// <summary>
	/// Number of valid index entries. Each parse_res call resets it, so an older index is lost.
	/// </summary>
	int   idx_max;

	/// <summary>
	/// Per-chunk values from the directory of the last parsed file, stored by directory position.
	/// </summary>
	int[] chunkpos;
	byte[] chunktyp;
	byte[] chunkcon;
	int[] chunkid;
	
	// Informations for terrainparser
	int terrain_tile_offset;
	/// <summary>
	/// Addresses of chunks 83, 85 and 86 in the planet file: the tileset map, the 257 x 257 coarse
	/// grid and the 513 x 513 detail grid.
	/// </summary>
	int terrain_lores_offset;
	int terrain_hires_offset;

	/// <summary>
	/// Width and height of the last decoded bitmap. Every extract_* call overwrites them, so
	/// callers copy them before the next decode.
	/// </summary>
	int extract_bitmap_sizex;
	int extract_bitmap_sizey;
	
	/// <summary>
	/// Bitmap count found by the last extract_dirbitmap call, or 0 if the stored count was outside
	/// 1 to 16.
	/// </summary>
	int extract_bitmap_anz;

	/// <summary>
	/// Reads an unsigned little-endian 16-bit value; bytes 0x34 0x12 give 0x1234.
	/// </summary>
	int read_short(int offset, ref byte[] res)
	{
		return res[offset] | (res[offset+1] << 8);
	}

	/// <summary>
	/// Reads a little-endian 32-bit value; a top byte of 0x80 or more gives a negative int.
	/// </summary>
	int read_int(int offset, ref byte[] res)
	{
		return res[offset] | (res[offset+1] << 8) | (res[offset+2] << 16) | (res[offset+3] << 24);
	}
	
	/// <summary>
	/// Reads a 16.16 fixed-point value with the fraction first: bytes 00 80 05 00 give 5 +
	/// 32768/65536 = 5.5. The integer half is read unsigned, so results range from 0 to just under
	/// 65536.
	/// </summary>
	float read_fixed(int offset, ref byte[] res)
	{
		float frac = res[offset] | (res[offset+1] << 8);
		int   inte = res[offset+2] | (res[offset+3] << 8);
		return (float) inte + frac / 65536.0f;
	}

	/// <summary>
	/// Decodes the three-byte cell (x, y) of the coarse grid into the map_* fields. The first byte
	/// holds the texture (bits 0 to 5), the blasted flag (bit 6) and the low shade bit. The second
	/// holds two more shade bits, the rotation (bits 2 and 3) and the low four height bits. The
	/// third holds seven height bits and a sign bit.
	/// </summary>
	void get_info_small(int x, int y)
	{
		int adr;
		int wert1;
		int wert2;
		int wert3;

		// Cells are 3 bytes each, row after row, 257 cells per row.
		adr = terrain_lores_offset + 3 * (x + y*257);
		wert1 = map[adr+0];
		wert2 = map[adr+1];
		wert3 = map[adr+2];

		map_tex      = (byte) (wert1 & 0x3f);
		map_blasted  = (byte) ((wert1 & 0x40) >> 6);
		// The three shade bits form a value from 0 to 7, so map_shadow runs from 255 down to 255 -
		// 217 = 38 in steps of 31.
		map_shadow   = (byte) (255 - 31 * ((wert1 >> 7) + ((wert2 & 3) << 1)));
		map_rotation = (byte) ((wert2 & 12) >> 2);
		// Height is an 11-bit value (the low seven bits of wert3 times 16, plus the high nibble of
		// wert2) scaled by 0.25, with 2048 subtracted first when bit 7 is set. Example: wert3 0x81
		// and wert2 0x30 give (-2048 + 16 + 3) * 0.25 = -507.25. The range is -512 to 511.75.
		if ((wert3 & 128) == 128){ map_high = 0.25f * (-2048 + ((wert3 & 127) << 4) + ((wert2 & 240) >> 4)); }
		else                     { map_high = 0.25f * (((wert3 & 127) << 4) + ((wert2 & 240) >> 4)); }

	}
	
	/// <summary>
	/// Same decoding as get_info_small, applied to cell (x, y) of the 513-wide detail grid.
	/// </summary>
	void get_info(int x, int y)
	{
		int adr;
		int wert1;
		int wert2;
		int wert3;

		adr = terrain_hires_offset + 3 * (x + y*513);
		wert1 = map[adr+0];
		wert2 = map[adr+1];
		wert3 = map[adr+2];

		map_tex      = (byte) (wert1 & 0x3f);
		map_blasted  = (byte) ((wert1 & 0x40) >> 6);
		map_shadow   = (byte) (255 - 31 * ((wert1 >> 7) + ((wert2 & 3) << 1)));
		map_rotation = (byte) ((wert2 & 12) >> 2);
		if ((wert3 & 128) == 128){ map_high = 0.25f * (-2048 + ((wert3 & 127) << 4) + ((wert2 & 240) >> 4)); }
		else                     { map_high = 0.25f * (((wert3 & 127) << 4) + ((wert2 & 240) >> 4)); }
	}

	/// <summary>
	/// Builds an opaque colour from three components.
	/// </summary>
	Color32 hack_helper(byte r, byte g, byte b)
	{
		Color32 c = Color.white;
		c.r = r;
		c.g = g;
		c.b = b;
		c.a = 255;
		return c;
	}

	/// <summary>
	/// Fixed colours for palette entries 0 to 16. Entry 0 is fully transparent black, 1 to 16 are
	/// fixed opaque colours, and any other h returns opaque magenta.
	/// </summary>
	Color32 hack_plnt0_col(int h)
	{
		Color32 c = Color.white;
		c.r = 255;
		c.g = 0;
		c.b = 255;
		c.a = 255;
		if (h==0)
		{
			c.r = 0;
			c.g = 0;
			c.b = 0;
			c.a = 0;
		}
		if (h==1)
		{
			c = hack_helper(156,189,189);
		}
		if (h==2)
		{
			c = hack_helper(135,163,163);
		}
		if (h==3)
		{
			c = hack_helper(103,135,131);
		}
		if (h==4)
		{
			c = hack_helper(87,119,115);
		}
		if (h==5)
		{
			c = hack_helper(72,104,96);
		}
		if (h==6)
		{
			c = hack_helper(63,95,83);
		}
		if (h==7)
		{
			c = hack_helper(51,83,67);
		}
		if (h==8)
		{
			c = hack_helper(43,75,59);
		}
		if (h==9)
		{
			c = hack_helper(39,67,47);
		}
		if (h==10)
		{
			c = hack_helper(31,59,39);
		}
		if (h==11)
		{
			c = hack_helper(29,55,37);
		}
		if (h==12)
		{
			c = hack_helper(28,50,35);
		}
		if (h==13)
		{
			c = hack_helper(26,46,33);
		}
		if (h==14)
		{
			c = hack_helper(24,41,30);
		}
		if (h==15)
		{
			c = hack_helper(23,37,28);
		}
		if (h==16)
		{
			c = hack_helper(7,28,16);
		}
		return c;
	}
	
	/// <summary>
	/// Decodes one palette-indexed bitmap at offset into a row-major Color32 array and sets
	/// extract_bitmap_sizex and sizey. Format 2 is raw bytes and format 4 is run-length coded. Any
	/// other format, or a size above 320 x 400, yields a 16 x 16 colour gradient instead.
	/// texpalette must be filled before the call.
	/// </summary>
	Color32[] extract_bitmap(int offset, ref byte[] res)
	{
		int status;
		int bitmapform;
		int sx;
		int sy;

		int adr, adr_r, zaehl;
		int w, d;
		int i, o;
		byte code_d, code_a, code_b, code_c;

		byte b;
		Color32[] a=null;

		// Header layout: format at +4, width at +8, height at +10, all 16-bit; pixel bytes start
		// at +28.
		adr = offset + 4;
		bitmapform = res[adr+0] | (res[adr+1] << 8);
		adr = offset + 8;
		sx = res[adr+0] | (res[adr+1] << 8);
		adr = offset + 10;
		sy = res[adr+0] | (res[adr+1] << 8);

		status = 0;

		// check if valid (sizes!) else make a color code
		if (sx > 320 || sy > 400){ bitmapform = 1742; }

		// Raw format: one palette index per pixel, stored row after row.
		if (bitmapform == 2)
		{
			a = new Color32[sx*sy];
			// convert the ugly 8bit palette into 32 RGBA texture with RGBA components per channel
			for(int y = 0; y < sy; y++)
			{
				for(int x = 0; x < sx; x++)
				{
					b = res[offset+28+x+y*sx];
					adr = x+y*sx;
					a[adr] = texpalette[b];
				}
			}
			status = 1;
		}

		// RLE format. The new array starts all zero, so pixels that a skip code passes over stay
		// transparent black.
		if (bitmapform == 4)
		{
			a = new Color32[sx*sy];
			adr = 0;
			adr_r = offset + 28;
			for (zaehl = 0; zaehl < sx*sy; zaehl++)
			{
				a[zaehl].r = 0;
				a[zaehl].g = 0;
				a[zaehl].b = 0;
			}
			adr = 0;
			i = 0;
			// convert the ugly 8bit palette into 32 RGBA texture with RGBA components per channel
			while (adr < sx*sy && i == 0)
			{
				// do the rle-decoding
				o = adr_r;
				// Each code uses up to three bytes; which of them belong to the code depends on
				// code_a and code_c.
				code_a = res[adr_r+0];
				code_b = res[adr_r+1];
				code_c = res[adr_r+2];
				// Short run: code_b pixels of palette entry code_c, three bytes in all. Example:
				// 00 05 07 writes five pixels of entry 7.
				if (code_a == 0)
				{
					for(zaehl = 0; zaehl < code_b; zaehl++)
					{
						a[adr]=texpalette[code_c];
						adr++;
					}
					adr_r += 3;
				}
				// Short literal: code_a palette bytes follow the code byte.
				if (code_a > 0 && code_a < 128)
				{
					adr_r++;
					for (w = 0; w < code_a; w++)
					{
						a[adr]=texpalette[res[adr_r]];
						adr++;
						adr_r++;
					}
				}
				// Long codes use a 15-bit count d built from the low seven bits of code_c and from
				// code_b; the action depends on the top bits of code_c.
				if (code_a == 128)
				{
					d = ((code_c & 127) << 8) | code_b;
					// A zero count is the end marker and stops decoding even if pixels remain.
					if (d == 0)
					{
						// 'exit - tue nix am me'
						i = 1;
						adr_r += 3;
					}
					// Skips d pixels, which stay transparent.
					if (d > 0 && code_c < 128)
					{
						adr += ((code_c & 127) << 8) | code_b;
						adr_r += 3;
					}
					// Long literal: d palette bytes follow the three-byte code.
					if (code_c >= 128 && code_c < 192)
					{
						adr_r += 3;
						d = ((code_c & 127) << 8) | code_b;
						for (w = 0; w < d; w++)
						{
							a[adr]=texpalette[res[adr_r]];
							adr++;
							adr_r++;
						}							
					}
					if (code_c == 192)
					{
						// undefined encoding
						adr_r += 3;
					}
					// Long run: the count comes from the low six bits of code_c and from code_b,
					// and the colour from the fourth byte. Example: 80 10 C1 05 writes 0x110 = 272
					// pixels of entry 5.
					if (code_c > 192)
					{
						adr_r += 3;
						d = ((code_c & 63) << 8) | code_b;
						code_d = res[adr_r];
						adr_r++;
						for (w = 0; w < d; w++)
						{
							a[adr]=texpalette[code_d];
							adr++;
						}
					}
				}
				// Short skip: code_a minus 128 pixels, one byte in all.
				if (code_a > 128)
				{
					adr += code_a & 127;
					adr_r += 1;
				}
				// Logs the code bytes if none of the cases above moved the read position.
				if (o == adr_r)
				{
					Debug.Log("**NIX** " + adr_r + ", " + code_a + ", " + code_b + ", " + code_c);
				}
			}
			status = 1;
		}

		// Fallback for unknown formats or oversized bitmaps: a 16 x 16 opaque gradient, with red
		// rising down the rows, blue rising across the columns and green along the diagonal.
		if (status == 0)
		{
			sx = 16;
			sy = 16;
			a = new Color32[sx*sy];
			for(int y = 0; y < sy; y++)
			{
				for(int x = 0; x < sx; x++)
				{
					a[x+y*sx].r = (byte) (y << 4);
					a[x+y*sx].g = (byte) ((x+y) << 3);
					a[x+y*sx].b = (byte) (x << 4);
					a[x+y*sx].a = 255;
				}
			}

		}

		// Set even for the fallback, so callers then size their textures to 16 x 16.
		extract_bitmap_sizex = sx;
		extract_bitmap_sizey = sy;

		return a;
	}

	/// <summary>
	/// Builds a Texture2D at the decoded size from one bitmap. tex_clamp chooses clamp or repeat
	/// wrapping, and gen_mipmaps both allocates and fills the mip chain.
	/// </summary>
	Texture2D extract_bitmap_tex(int offset, ref byte[] res, bool tex_clamp, bool gen_mipmaps)
	{
		Texture2D tex;
		Color32[] cols;

		cols = extract_bitmap(offset, ref res);
		
		tex = new Texture2D(extract_bitmap_sizex, extract_bitmap_sizey, TextureFormat.RGBA32, gen_mipmaps);
		tex.SetPixels32(cols);
		if (tex_clamp == false)	{tex.wrapMode = TextureWrapMode.Repeat;}
		else 					{tex.wrapMode = TextureWrapMode.Clamp;}
		// TEX_FILTER_MODE values 0, 1 and 2 select point, bilinear or trilinear filtering; any
		// other value keeps the texture's default filter.
		if (TN_Menu.TEX_FILTER_MODE == 0)	{ tex.filterMode = FilterMode.Point; }
		if (TN_Menu.TEX_FILTER_MODE == 1)	{ tex.filterMode = FilterMode.Bilinear; }
		if (TN_Menu.TEX_FILTER_MODE == 2)	{ tex.filterMode = FilterMode.Trilinear; }
		tex.Apply(gen_mipmaps);
		
		return tex;
	}
	
	/// <summary>
	/// Decodes a bitmap and doubles it with the Scale2x rule. Each pixel becomes a 2 x 2 block, and
	/// a block corner takes a neighbour's colour when the two neighbours meeting at that corner are
	/// equal and the other two differ from them. Neighbours wrap around the edges, as for a tiling
	/// texture.
	/// </summary>
	Texture2D extract_bitmap_tex_2X(int offset, ref byte[] res, bool tex_clamp, bool gen_mipmaps)
	{
		Texture2D tex;
		Color32[] cols;
		Color32[] cols2;
		
		cols = extract_bitmap(offset, ref res);
		
		cols2 = new Color32[extract_bitmap_sizex * 2 * extract_bitmap_sizey * 2];
		
		Color32 cur;
		Color32 t, l, r, d;
		for (int y = 0; y < extract_bitmap_sizey; y++)
		{
			for (int x = 0; x < extract_bitmap_sizex; x++)
			{
				// xl, xr, yt and yd are the wrapped left, right, upper and lower neighbour
				// coordinates; for example x = 0 uses the last column as its left neighbour.
				int xl = x - 1;
				if (xl < 0)
					xl = extract_bitmap_sizex - 1;
				int xr = x + 1;
				if (xr == extract_bitmap_sizex)
					xr = 0;
			
				int yt = y - 1;
				if (yt < 0)
					yt = extract_bitmap_sizey - 1;
				int yd = y + 1;
				if (yd == extract_bitmap_sizey)
					yd = 0;
			
			
			
				cur = cols[x + y * extract_bitmap_sizex];
				
				t = cols[x + yt * extract_bitmap_sizex];
				// l reads the right neighbour (xr) and r the left one (xl); the corner rules below
				// are written for these contents.
				l = cols[xr + y * extract_bitmap_sizex];
				r = cols[xl + y * extract_bitmap_sizex];
				d = cols[x + yd * extract_bitmap_sizex];
				
				int x2 = x * 2;
				int y2 = y * 2;
				
				int x3 = x * 2 + 1;
				int y3 = y * 2;
				
				int x4 = x * 2;
				int y4 = y * 2 + 1;
				
				int x5 = x * 2 + 1;
				int y5 = y * 2 + 1;
				
				// All four output pixels start as the source pixel; the rules below may replace
				// single corners.
				cols2[x2 + 2 * extract_bitmap_sizex * y2] = cur;
				cols2[x3 + 2 * extract_bitmap_sizex * y3] = cur;
				cols2[x4 + 2 * extract_bitmap_sizex * y4] = cur;
				cols2[x5 + 2 * extract_bitmap_sizex * y5] = cur;
				
				
				bool tl_eq = false;
				if (t.r == l.r && t.g == l.g && t.b == l.b && t.a == l.a)
					tl_eq = true;
				
				bool tr_eq = false;
				if (t.r == r.r && t.g == r.g && t.b == r.b && t.a == r.a)
					tr_eq = true;
				
				bool ld_eq = false;
				if (l.r == d.r && l.g == d.g && l.b == d.b && l.a == d.a)
					ld_eq = true;
				
				bool rd_eq = false;
				if (r.r == d.r && r.g == d.g && r.b == d.b && r.a == d.a)
					rd_eq = true;
				
				// The upper-left corner takes the upper neighbour when it equals the left
				// neighbour (r), the left differs from the lower, and the upper differs from the
				// right (l). The next three lines apply the same rule to the other corners.
				if (tr_eq && !rd_eq && !tl_eq)
					cols2[x2 + 2 * extract_bitmap_sizex * y2] = t;
				if (tl_eq && !tr_eq && !ld_eq)
					cols2[x3 + 2 * extract_bitmap_sizex * y3] = l;
				if (rd_eq && !ld_eq && !tr_eq)
					cols2[x4 + 2 * extract_bitmap_sizex * y4] = r;
				if (ld_eq && !tl_eq && !rd_eq)
					cols2[x5 + 2 * extract_bitmap_sizex * y5] = d;
			}
		}

		// The reported size doubles so that the Texture2D and any later reader use the enlarged
		// dimensions.
		extract_bitmap_sizex *= 2;
		extract_bitmap_sizey *= 2;

		tex = new Texture2D(extract_bitmap_sizex, extract_bitmap_sizey, TextureFormat.RGBA32, gen_mipmaps);
		tex.SetPixels32(cols2);
		if (tex_clamp == false)	{tex.wrapMode = TextureWrapMode.Repeat;}
		else 					{tex.wrapMode = TextureWrapMode.Clamp;}
		if (TN_Menu.TEX_FILTER_MODE == 0)	{ tex.filterMode = FilterMode.Point; }
		if (TN_Menu.TEX_FILTER_MODE == 1)	{ tex.filterMode = FilterMode.Bilinear; }
		if (TN_Menu.TEX_FILTER_MODE == 2)	{ tex.filterMode = FilterMode.Trilinear; }
		tex.Apply(gen_mipmaps);
		
		return tex;
	}

	/// <summary>
	/// Runs two Scale2x passes: source to cols2 at double size, then cols2 to cols3 at four times
	/// the size. Example: a 64 x 64 bitmap becomes 256 x 256.
	/// </summary>
	Texture2D extract_bitmap_tex_4X(int offset, ref byte[] res, bool tex_clamp, bool gen_mipmaps)
	{
		Texture2D tex;
		Color32[] cols;
		Color32[] cols2;
		Color32[] cols3;

		cols = extract_bitmap(offset, ref res);

		cols2 = new Color32[extract_bitmap_sizex * 2 * extract_bitmap_sizey * 2];
		cols3 = new Color32[extract_bitmap_sizex * 4 * extract_bitmap_sizey * 4];

		Color32 cur;
		Color32 t, l, r, d;
		for (int y = 0; y < extract_bitmap_sizey; y++)
		{
			for (int x = 0; x < extract_bitmap_sizex; x++)
			{
				int xl = x - 1;
				if (xl < 0)
					xl = extract_bitmap_sizex - 1;
				int xr = x + 1;
				if (xr == extract_bitmap_sizex)
					xr = 0;

				int yt = y - 1;
				if (yt < 0)
					yt = extract_bitmap_sizey - 1;
				int yd = y + 1;
				if (yd == extract_bitmap_sizey)
					yd = 0;



				cur = cols[x + y * extract_bitmap_sizex];

				t = cols[x + yt * extract_bitmap_sizex];
				l = cols[xr + y * extract_bitmap_sizex];
				r = cols[xl + y * extract_bitmap_sizex];
				d = cols[x + yd * extract_bitmap_sizex];

				int x2 = x * 2;
				int y2 = y * 2;

				int x3 = x * 2 + 1;
				int y3 = y * 2;

				int x4 = x * 2;
				int y4 = y * 2 + 1;

				int x5 = x * 2 + 1;
				int y5 = y * 2 + 1;

				cols2[x2 + 2 * extract_bitmap_sizex * y2] = cur;
				cols2[x3 + 2 * extract_bitmap_sizex * y3] = cur;
				cols2[x4 + 2 * extract_bitmap_sizex * y4] = cur;
				cols2[x5 + 2 * extract_bitmap_sizex * y5] = cur;


				bool tl_eq = false;
				if (t.r == l.r && t.g == l.g && t.b == l.b && t.a == l.a)
					tl_eq = true;

				bool tr_eq = false;
				if (t.r == r.r && t.g == r.g && t.b == r.b && t.a == r.a)
					tr_eq = true;

				bool ld_eq = false;
				if (l.r == d.r && l.g == d.g && l.b == d.b && l.a == d.a)
					ld_eq = true;

				bool rd_eq = false;
				if (r.r == d.r && r.g == d.g && r.b == d.b && r.a == d.a)
					rd_eq = true;

				if (tr_eq && !rd_eq && !tl_eq)
					cols2[x2 + 2 * extract_bitmap_sizex * y2] = t;
				if (tl_eq && !tr_eq && !ld_eq)
					cols2[x3 + 2 * extract_bitmap_sizex * y3] = l;
				if (rd_eq && !ld_eq && !tr_eq)
					cols2[x4 + 2 * extract_bitmap_sizex * y4] = r;
				if (ld_eq && !tl_eq && !rd_eq)
					cols2[x5 + 2 * extract_bitmap_sizex * y5] = d;
			}
		}
		
		extract_bitmap_sizex *= 2;
		extract_bitmap_sizey *= 2;

		// The second pass runs over the doubled size, reading cols2 and writing cols3 with the
		// same rule.
		for (int y = 0; y < extract_bitmap_sizey; y++)
		{
			for (int x = 0; x < extract_bitmap_sizex; x++)
			{
				int xl = x - 1;
				if (xl < 0)
					xl = extract_bitmap_sizex - 1;
				int xr = x + 1;
				if (xr == extract_bitmap_sizex)
					xr = 0;

				int yt = y - 1;
				if (yt < 0)
					yt = extract_bitmap_sizey - 1;
				int yd = y + 1;
				if (yd == extract_bitmap_sizey)
					yd = 0;



				cur = cols2[x + y * extract_bitmap_sizex];

				t = cols2[x + yt * extract_bitmap_sizex];
				l = cols2[xr + y * extract_bitmap_sizex];
				r = cols2[xl + y * extract_bitmap_sizex];
				d = cols2[x + yd * extract_bitmap_sizex];

				int x2 = x * 2;
				int y2 = y * 2;

				int x3 = x * 2 + 1;
				int y3 = y * 2;

				int x4 = x * 2;
				int y4 = y * 2 + 1;

				int x5 = x * 2 + 1;
				int y5 = y * 2 + 1;

				cols3[x2 + 2 * extract_bitmap_sizex * y2] = cur;
				cols3[x3 + 2 * extract_bitmap_sizex * y3] = cur;
				cols3[x4 + 2 * extract_bitmap_sizex * y4] = cur;
				cols3[x5 + 2 * extract_bitmap_sizex * y5] = cur;


				bool tl_eq = false;
				if (t.r == l.r && t.g == l.g && t.b == l.b && t.a == l.a)
					tl_eq = true;

				bool tr_eq = false;
				if (t.r == r.r && t.g == r.g && t.b == r.b && t.a == r.a)
					tr_eq = true;

				bool ld_eq = false;
				if (l.r == d.r && l.g == d.g && l.b == d.b && l.a == d.a)
					ld_eq = true;

				bool rd_eq = false;
				if (r.r == d.r && r.g == d.g && r.b == d.b && r.a == d.a)
					rd_eq = true;

				if (tr_eq && !rd_eq && !tl_eq)
					cols3[x2 + 2 * extract_bitmap_sizex * y2] = t;
				if (tl_eq && !tr_eq && !ld_eq)
					cols3[x3 + 2 * extract_bitmap_sizex * y3] = l;
				if (rd_eq && !ld_eq && !tr_eq)
					cols3[x4 + 2 * extract_bitmap_sizex * y4] = r;
				if (ld_eq && !tl_eq && !rd_eq)
					cols3[x5 + 2 * extract_bitmap_sizex * y5] = d;
			}
		}

		extract_bitmap_sizex *= 2;
		extract_bitmap_sizey *= 2;


		tex = new Texture2D(extract_bitmap_sizex, extract_bitmap_sizey, TextureFormat.RGBA32, gen_mipmaps);
		tex.SetPixels32(cols3);
		if (tex_clamp == false)	{tex.wrapMode = TextureWrapMode.Repeat;}
		else 					{tex.wrapMode = TextureWrapMode.Clamp;}
		if (TN_Menu.TEX_FILTER_MODE == 0)	{ tex.filterMode = FilterMode.Point; }
		if (TN_Menu.TEX_FILTER_MODE == 1)	{ tex.filterMode = FilterMode.Bilinear; }
		if (TN_Menu.TEX_FILTER_MODE == 2)	{ tex.filterMode = FilterMode.Trilinear; }
		tex.Apply(gen_mipmaps);

		return tex;
	}
	
	/// <summary>
	/// Runs three Scale2x passes, each doubling width and height, for eight times the size. A 64 x
	/// 64 bitmap becomes 512 x 512, and cols4 holds 64 times as many pixels as the source.
	/// </summary>
	Texture2D extract_bitmap_tex_8X(int offset, ref byte[] res, bool tex_clamp, bool gen_mipmaps)
	{
		Texture2D tex;
		Color32[] cols;
		Color32[] cols2;
		Color32[] cols3;
		Color32[] cols4;
		
		cols = extract_bitmap(offset, ref res);

		cols2 = new Color32[extract_bitmap_sizex * 2 * extract_bitmap_sizey * 2];
		cols3 = new Color32[extract_bitmap_sizex * 4 * extract_bitmap_sizey * 4];
		cols4 = new Color32[extract_bitmap_sizex * 8 * extract_bitmap_sizey * 8];
		
		Color32 cur;
		Color32 t, l, r, d;
		cur.r = 0; cur.g = 0; cur.b = 0; cur.a = 0;
		for (int y = 0; y < extract_bitmap_sizey; y++)
		{
			for (int x = 0; x < extract_bitmap_sizex; x++)
			{
				int xl = x - 1;
				if (xl < 0)
					xl = extract_bitmap_sizex - 1;
				int xr = x + 1;
				if (xr == extract_bitmap_sizex)
					xr = 0;
				
				int yt = y - 1;
				if (yt < 0)
					yt = extract_bitmap_sizey - 1;
				int yd = y + 1;
				if (yd == extract_bitmap_sizey)
					yd = 0;
				

				
				cur = cols[x + y * extract_bitmap_sizex];
				
				t = cols[x + yt * extract_bitmap_sizex];
				l = cols[xr + y * extract_bitmap_sizex];
				r = cols[xl + y * extract_bitmap_sizex];
				d = cols[x + yd * extract_bitmap_sizex];
				
				int x2 = x * 2;
				int y2 = y * 2;
				
				int x3 = x * 2 + 1;
				int y3 = y * 2;
				
				int x4 = x * 2;
				int y4 = y * 2 + 1;
				
				int x5 = x * 2 + 1;
				int y5 = y * 2 + 1;
				
				cols2[x2 + 2 * extract_bitmap_sizex * y2] = cur;
				cols2[x3 + 2 * extract_bitmap_sizex * y3] = cur;
				cols2[x4 + 2 * extract_bitmap_sizex * y4] = cur;
				cols2[x5 + 2 * extract_bitmap_sizex * y5] = cur;
				
				
				bool tl_eq = false;
				if (t.r == l.r && t.g == l.g && t.b == l.b && t.a == l.a)				tl_eq = true;
				bool tr_eq = false;
				if (t.r == r.r && t.g == r.g && t.b == r.b && t.a == r.a)				tr_eq = true;
				
				bool ld_eq = false;
				if (l.r == d.r && l.g == d.g && l.b == d.b && l.a == d.a)			ld_eq = true;
				bool rd_eq = false;
				if (r.r == d.r && r.g == d.g && r.b == d.b && r.a == d.a)				rd_eq = true;
				
				if (tr_eq && !rd_eq && !tl_eq)											cols2[x2 + 2 * extract_bitmap_sizex * y2] = t;
				if (tl_eq && !tr_eq && !ld_eq)											cols2[x3 + 2 * extract_bitmap_sizex * y3] = l;
				if (rd_eq && !ld_eq && !tr_eq)											cols2[x4 + 2 * extract_bitmap_sizex * y4] = r;
				if (ld_eq && !tl_eq && !rd_eq)											cols2[x5 + 2 * extract_bitmap_sizex * y5] = d;
			}
		}
		
		extract_bitmap_sizex *= 2;
		extract_bitmap_sizey *= 2;

		for (int y = 0; y < extract_bitmap_sizey; y++)
		{
			for (int x = 0; x < extract_bitmap_sizex; x++)
			{
				int xl = x - 1;
				if (xl < 0)
					xl = extract_bitmap_sizex - 1;
				int xr = x + 1;
				if (xr == extract_bitmap_sizex)
					xr = 0;

				int yt = y - 1;
				if (yt < 0)
					yt = extract_bitmap_sizey - 1;
				int yd = y + 1;
				if (yd == extract_bitmap_sizey)
					yd = 0;
				

				
				cur = cols2[x + y * extract_bitmap_sizex];
				
				t = cols2[x + yt * extract_bitmap_sizex];
				l = cols2[xr + y * extract_bitmap_sizex];
				r = cols2[xl + y * extract_bitmap_sizex];
				d = cols2[x + yd * extract_bitmap_sizex];
				
				int x2 = x * 2;
				int y2 = y * 2;
				
				int x3 = x * 2 + 1;
				int y3 = y * 2;
				
				int x4 = x * 2;
				int y4 = y * 2 + 1;
				
				int x5 = x * 2 + 1;
				int y5 = y * 2 + 1;
				
				cols3[x2 + 2 * extract_bitmap_sizex * y2] = cur;
				cols3[x3 + 2 * extract_bitmap_sizex * y3] = cur;
				cols3[x4 + 2 * extract_bitmap_sizex * y4] = cur;
				cols3[x5 + 2 * extract_bitmap_sizex * y5] = cur;
				
				
				bool tl_eq = false;
				if (t.r == l.r && t.g == l.g && t.b == l.b && t.a == l.a)				tl_eq = true;
				bool tr_eq = false;
				if (t.r == r.r && t.g == r.g && t.b == r.b && t.a == r.a)				tr_eq = true;
				
				bool ld_eq = false;
				if (l.r == d.r && l.g == d.g && l.b == d.b && l.a == d.a)			ld_eq = true;
				bool rd_eq = false;
				if (r.r == d.r && r.g == d.g && r.b == d.b && r.a == d.a)				rd_eq = true;
				
				if (tr_eq && !rd_eq && !tl_eq)											cols3[x2 + 2 * extract_bitmap_sizex * y2] = t;
				if (tl_eq && !tr_eq && !ld_eq)											cols3[x3 + 2 * extract_bitmap_sizex * y3] = l;
				if (rd_eq && !ld_eq && !tr_eq)											cols3[x4 + 2 * extract_bitmap_sizex * y4] = r;
				if (ld_eq && !tl_eq && !rd_eq)											cols3[x5 + 2 * extract_bitmap_sizex * y5] = d;
			}
		}

		extract_bitmap_sizex *= 2;
		extract_bitmap_sizey *= 2;

		for (int y = 0; y < extract_bitmap_sizey; y++)
		{
			for (int x = 0; x < extract_bitmap_sizex; x++)
			{
				int xl = x - 1;
				if (xl < 0)
					xl = extract_bitmap_sizex - 1;
				int xr = x + 1;
				if (xr == extract_bitmap_sizex)
					xr = 0;

				int yt = y - 1;
				if (yt < 0)
					yt = extract_bitmap_sizey - 1;
				int yd = y + 1;
				if (yd == extract_bitmap_sizey)
					yd = 0;



				cur = cols3[x + y * extract_bitmap_sizex];

				t = cols3[x + yt * extract_bitmap_sizex];
				l = cols3[xr + y * extract_bitmap_sizex];
				r = cols3[xl + y * extract_bitmap_sizex];
				d = cols3[x + yd * extract_bitmap_sizex];

				int x2 = x * 2;
				int y2 = y * 2;

				int x3 = x * 2 + 1;
				int y3 = y * 2;

				int x4 = x * 2;
				int y4 = y * 2 + 1;

				int x5 = x * 2 + 1;
				int y5 = y * 2 + 1;

				cols4[x2 + 2 * extract_bitmap_sizex * y2] = cur;
				cols4[x3 + 2 * extract_bitmap_sizex * y3] = cur;
				cols4[x4 + 2 * extract_bitmap_sizex * y4] = cur;
				cols4[x5 + 2 * extract_bitmap_sizex * y5] = cur;


				bool tl_eq = false;
				if (t.r == l.r && t.g == l.g && t.b == l.b && t.a == l.a)				tl_eq = true;
				bool tr_eq = false;
				if (t.r == r.r && t.g == r.g && t.b == r.b && t.a == r.a)				tr_eq = true;

				bool ld_eq = false;
				if (l.r == d.r && l.g == d.g && l.b == d.b && l.a == d.a)				ld_eq = true;
				bool rd_eq = false;
				if (r.r == d.r && r.g == d.g && r.b == d.b && r.a == d.a)				rd_eq = true;

				if (tr_eq && !rd_eq && !tl_eq)											cols4[x2 + 2 * extract_bitmap_sizex * y2] = t;
				if (tl_eq && !tr_eq && !ld_eq)											cols4[x3 + 2 * extract_bitmap_sizex * y3] = l;
				if (rd_eq && !ld_eq && !tr_eq)											cols4[x4 + 2 * extract_bitmap_sizex * y4] = r;
				if (ld_eq && !tl_eq && !rd_eq)											cols4[x5 + 2 * extract_bitmap_sizex * y5] = d;
			}
		}
		
		extract_bitmap_sizex *= 2;
		extract_bitmap_sizey *= 2;

		tex = new Texture2D(extract_bitmap_sizex, extract_bitmap_sizey, TextureFormat.RGBA32, gen_mipmaps);
		tex.SetPixels32(cols4);
		if (tex_clamp == false)	{tex.wrapMode = TextureWrapMode.Repeat;}
		else 					{tex.wrapMode = TextureWrapMode.Clamp;}
		if (TN_Menu.TEX_FILTER_MODE == 0)	{ tex.filterMode = FilterMode.Point; }
		if (TN_Menu.TEX_FILTER_MODE == 1)	{ tex.filterMode = FilterMode.Bilinear; }
		if (TN_Menu.TEX_FILTER_MODE == 2)	{ tex.filterMode = FilterMode.Trilinear; }
		tex.Apply(gen_mipmaps);
		
		return tex;
	}

	// smooth the bitmap src into dst, the alpha of all written pixels is taken from col
	void smooth_bitmap(Color32[] src, Color32[] dst, Color32 col)
	{
		Color32 cur;
		Color32 t, l, r, d;
		// Works on the current extract_bitmap_sizex x sizey and wraps at the edges like the
		// scaling passes. src and dst must be separate arrays, because neighbours are read from
		// src while dst is being written.
		for (int y = 0; y < extract_bitmap_sizey; y++)
		{
			for (int x = 0; x < extract_bitmap_sizex; x++)
			{
				int xl = x - 1;
				if (xl < 0)											xl = extract_bitmap_sizex - 1;
				int xr = x + 1;
				if (xr == extract_bitmap_sizex)						xr = 0;
				int yt = y - 1;
				if (yt < 0)											yt = extract_bitmap_sizey - 1;
				int yd = y + 1;
				if (yd == extract_bitmap_sizey)						yd = 0;
				cur = src[x + y * extract_bitmap_sizex];
				t = src[x + yt * extract_bitmap_sizex];
				l = src[xr + y * extract_bitmap_sizex];
				r = src[xl + y * extract_bitmap_sizex];
				d = src[x + yd * extract_bitmap_sizex];

				// Each channel is a weighted average: the centre counts twice and each of the four
				// neighbours once, divided by 6. Example: a centre of 120 with neighbours of 60
				// gives (240 + 240) / 6 = 80.
				col.r = (byte) ((2*cur.r + t.r + l.r + r.r + d.r)/6);
				col.g = (byte) ((2*cur.g + t.g + l.g + r.g + d.g)/6);
				col.b = (byte) ((2*cur.b + t.b + l.b + r.b + d.b)/6);

				// Alpha is not taken from the source; every output pixel gets col's alpha.
				dst[x + extract_bitmap_sizex*y] = col;
			}
		}
	}

	// double the size of the bitmap src into dst
	void scale2x_bitmap(Color32[] src, Color32[] dst)
	{
		Color32 cur;
		Color32 t, l, r, d;
		for (int y = 0; y < extract_bitmap_sizey; y++)
		{
			for (int x = 0; x < extract_bitmap_sizex; x++)
			{
				int xl = x - 1;
				if (xl < 0)											xl = extract_bitmap_sizex - 1;
				int xr = x + 1;
				if (xr == extract_bitmap_sizex)						xr = 0;
				int yt = y - 1;
				if (yt < 0)											yt = extract_bitmap_sizey - 1;
				int yd = y + 1;
				if (yd == extract_bitmap_sizey)						yd = 0;
				cur = src[x + y * extract_bitmap_sizex];
				t = src[x + yt * extract_bitmap_sizex];
				l = src[xr + y * extract_bitmap_sizex];
				r = src[xl + y * extract_bitmap_sizex];
				d = src[x + yd * extract_bitmap_sizex];

				int x2 = x * 2;
				int y2 = y * 2;
				int x3 = x * 2 + 1;
				int y3 = y * 2;
				int x4 = x * 2;
				int y4 = y * 2 + 1;
				int x5 = x * 2 + 1;
				int y5 = y * 2 + 1;

				// Same Scale2x rule as in extract_bitmap_tex_2X, as a reusable step. dst must hold
				// four times the current pixel count, and the caller doubles extract_bitmap_sizex
				// and sizey afterwards.
				dst[x2 + 2 * extract_bitmap_sizex * y2] = cur;
				dst[x3 + 2 * extract_bitmap_sizex * y3] = cur;
				dst[x4 + 2 * extract_bitmap_sizex * y4] = cur;
				dst[x5 + 2 * extract_bitmap_sizex * y5] = cur;

				bool tl_eq = false;
				if (t.r == l.r && t.g == l.g && t.b == l.b && t.a == l.a)			tl_eq = true;
				bool tr_eq = false;
				if (t.r == r.r && t.g == r.g && t.b == r.b && t.a == r.a)			tr_eq = true;
				bool ld_eq = false;
				if (l.r == d.r && l.g == d.g && l.b == d.b && l.a == d.a)			ld_eq = true;
				bool rd_eq = false;
				if (r.r == d.r && r.g == d.g && r.b == d.b && r.a == d.a)			rd_eq = true;

				if (tr_eq && !rd_eq && !tl_eq)										dst[x2 + 2 * extract_bitmap_sizex * y2] = t;
				if (tl_eq && !tr_eq && !ld_eq)										dst[x3 + 2 * extract_bitmap_sizex * y3] = l;
				if (rd_eq && !ld_eq && !tr_eq)										dst[x4 + 2 * extract_bitmap_sizex * y4] = r;
				if (ld_eq && !tl_eq && !rd_eq)										dst[x5 + 2 * extract_bitmap_sizex * y5] = d;
			}
		}
	}
	
	/// <summary>
	/// Sky texture variant. It optionally darkens and greys the decoded bitmap, then smooths and
	/// applies Scale2x three times, and ends with a final smooth, giving eight times the size with
	/// softened steps. Example: 64 x 64 becomes 512 x 512.
	/// </summary>
	Texture2D extract_bitmap_tex_8S(int offset, ref byte[] res, bool tex_clamp, bool gen_mipmaps)
	{
		Texture2D tex;
		Color32[] cols;
		Color32[] cols2;
		Color32[] cols3;
		Color32[] cols4;
		Color32[] cols5;
		
		cols = extract_bitmap(offset, ref res);
		cols2 = new Color32[extract_bitmap_sizex * 2 * extract_bitmap_sizey * 2];
		cols3 = new Color32[extract_bitmap_sizex * 4 * extract_bitmap_sizey * 4];
		cols4 = new Color32[extract_bitmap_sizex * 8 * extract_bitmap_sizey * 8];
		cols5 = new Color32[extract_bitmap_sizex * 8 * extract_bitmap_sizey * 8];

		// ctmp is scratch in the adjustment loop and is then passed to every smooth_bitmap call,
		// where it sets the output alpha: 0 if the loop does not run, otherwise the alpha of the
		// last source pixel.
		Color32 ctmp = Color.white;

		ctmp.r = 0; ctmp.g = 0; ctmp.b = 0; ctmp.a = 0;

		// Float planets might look awful if this Shadecombine3D is applied
		if (TN_Menu.Calculate_Shadows || TN_Menu.Force_Weather >= 2)
		{
			for (int y = 0; y < extract_bitmap_sizey; y++)
			{
				for (int x = 0; x < extract_bitmap_sizex; x++)
				{
					ctmp = cols[x + extract_bitmap_sizex*y];
					if (TN_Menu.Calculate_Shadows == true)
					{
						// Brightness factors per sun angle match the fog darkening in Awake: 0.1
						// at angle 0, 0.32 at 10 and 0.7 at 25; other angles leave the colour
						// unchanged.
						if (TN_Menu.Calculate_Shadows_Sunangle == 0) 
						{ 
							ctmp.r = (byte) (ctmp.r*0.1f);
							ctmp.g = (byte) (ctmp.g*0.1f);
							ctmp.b = (byte) (ctmp.b*0.1f);
						}
						if (TN_Menu.Calculate_Shadows_Sunangle == 10)
						{
							ctmp.r = (byte) (ctmp.r*0.32f);
							ctmp.g = (byte) (ctmp.g*0.32f);
							ctmp.b = (byte) (ctmp.b*0.32f);
						}
						if (TN_Menu.Calculate_Shadows_Sunangle == 25)
						{
							ctmp.r = (byte) (ctmp.r*0.7f);
							ctmp.g = (byte) (ctmp.g*0.7f);
							ctmp.b = (byte) (ctmp.b*0.7f);
						}
					}
					if (TN_Menu.Force_Weather >= 2)
					{
						// Grey weather mixes 30% colour with 70% luminance, using weights 0.299,
						// 0.587 and 0.114. Example: (200, 100, 50) has luminance 124, so r = 60 +
						// 86.8, stored as 146.
						byte bri = (byte) (ctmp.r*0.299f + ctmp.g*0.587f + ctmp.b*0.114f);
						ctmp.r = (byte) (ctmp.r*0.3f + bri*0.7f);
						ctmp.g = (byte) (ctmp.g*0.3f + bri*0.7f);
						ctmp.b = (byte) (ctmp.b*0.3f + bri*0.7f);
					}
					cols[x + extract_bitmap_sizex*y] = ctmp;
				}
			}
		}

		// Smoothing into cols3 and copying back leaves a smoothed cols at the current size; cols3
		// is big enough because it is sized for four times each side.
		smooth_bitmap(cols, cols3, ctmp);
		System.Array.Copy(cols3, cols, extract_bitmap_sizex * extract_bitmap_sizey);
		scale2x_bitmap(cols, cols2);

		// The size doubles after each scale step so that the next smooth and scale read the
		// enlarged bitmap.
		extract_bitmap_sizex *= 2;
		extract_bitmap_sizey *= 2;

		smooth_bitmap(cols2, cols3, ctmp);
		System.Array.Copy(cols3, cols2, extract_bitmap_sizex * extract_bitmap_sizey);
		scale2x_bitmap(cols2, cols3);

		extract_bitmap_sizex *= 2;
		extract_bitmap_sizey *= 2;

		smooth_bitmap(cols3, cols5, ctmp);
		System.Array.Copy(cols5, cols3, extract_bitmap_sizex * extract_bitmap_sizey);
		scale2x_bitmap(cols3, cols4);

		extract_bitmap_sizex *= 2;
		extract_bitmap_sizey *= 2;

		// The final smooth at eight times the size uses cols5, the only spare buffer that large,
		// and the result is copied back into cols4.
		smooth_bitmap(cols4, cols5, ctmp);
		System.Array.Copy(cols5, cols4, extract_bitmap_sizex * extract_bitmap_sizey);
		
		tex = new Texture2D(extract_bitmap_sizex, extract_bitmap_sizey, TextureFormat.RGBA32, gen_mipmaps);
		tex.SetPixels32(cols4);
		if (tex_clamp == false)	{tex.wrapMode = TextureWrapMode.Repeat;}
		else 					{tex.wrapMode = TextureWrapMode.Clamp;}
		if (TN_Menu.TEX_FILTER_MODE == 0)	{ tex.filterMode = FilterMode.Point; }
		if (TN_Menu.TEX_FILTER_MODE == 1)	{ tex.filterMode = FilterMode.Bilinear; }
		if (TN_Menu.TEX_FILTER_MODE == 2)	{ tex.filterMode = FilterMode.Trilinear; }
		tex.Apply(gen_mipmaps);
		
		return tex;
	}
	
	/// <summary>
	/// Three smoothing passes at the original size, alternating between cols and cols2 and ending
	/// in cols3; there is no enlargement.
	/// </summary>
	Texture2D extract_bitmap_tex_3WA(int offset, ref byte[] res, bool tex_clamp, bool gen_mipmaps)
	{
		Texture2D tex;
		Color32[] cols;
		Color32[] cols2;
		Color32[] cols3;
		
		cols = extract_bitmap(offset, ref res);
		
		cols2 = new Color32[extract_bitmap_sizex * extract_bitmap_sizey];
		cols3 = new Color32[extract_bitmap_sizex * extract_bitmap_sizey];
		
		Color32 ctmp = Color.white;
		ctmp.r = 0; ctmp.g = 0; ctmp.b = 0; ctmp.a = 0;

		smooth_bitmap(cols, cols2, ctmp);
		smooth_bitmap(cols2, cols, ctmp);
		smooth_bitmap(cols, cols3, ctmp);
		
		tex = new Texture2D(extract_bitmap_sizex, extract_bitmap_sizey, TextureFormat.RGBA32, gen_mipmaps);
		tex.SetPixels32(cols3);
		if (tex_clamp == false)	{tex.wrapMode = TextureWrapMode.Repeat;}
		else 					{tex.wrapMode = TextureWrapMode.Clamp;}
		if (TN_Menu.TEX_FILTER_MODE == 0)	{ tex.filterMode = FilterMode.Point; }
		if (TN_Menu.TEX_FILTER_MODE == 1)	{ tex.filterMode = FilterMode.Bilinear; }
		if (TN_Menu.TEX_FILTER_MODE == 2)	{ tex.filterMode = FilterMode.Trilinear; }
		tex.Apply(gen_mipmaps);
		
		return tex;
	}
	
	/// <summary>
	/// Five smoothing passes at the original size; otherwise the same as extract_bitmap_tex_3WA.
	/// </summary>
	Texture2D extract_bitmap_tex_5WA(int offset, ref byte[] res, bool tex_clamp, bool gen_mipmaps)
	{
		Texture2D tex;
		Color32[] cols;
		Color32[] cols2;
		Color32[] cols3;
		
		cols = extract_bitmap(offset, ref res);
		
		cols2 = new Color32[extract_bitmap_sizex * extract_bitmap_sizey];
		cols3 = new Color32[extract_bitmap_sizex * extract_bitmap_sizey];
		
		Color32 ctmp = Color.white;
		ctmp.r = 0; ctmp.g = 0; ctmp.b = 0; ctmp.a = 0;

		smooth_bitmap(cols, cols2, ctmp);
		smooth_bitmap(cols2, cols, ctmp);
		smooth_bitmap(cols, cols2, ctmp);
		smooth_bitmap(cols2, cols, ctmp);
		smooth_bitmap(cols, cols3, ctmp);
		
		tex = new Texture2D(extract_bitmap_sizex, extract_bitmap_sizey, TextureFormat.RGBA32, gen_mipmaps);
		tex.SetPixels32(cols3);
		if (tex_clamp == false)	{tex.wrapMode = TextureWrapMode.Repeat;}
		else 					{tex.wrapMode = TextureWrapMode.Clamp;}
		if (TN_Menu.TEX_FILTER_MODE == 0)	{ tex.filterMode = FilterMode.Point; }
		if (TN_Menu.TEX_FILTER_MODE == 1)	{ tex.filterMode = FilterMode.Bilinear; }
		if (TN_Menu.TEX_FILTER_MODE == 2)	{ tex.filterMode = FilterMode.Trilinear; }
		tex.Apply(gen_mipmaps);
		
		return tex;
	}


	/// <summary>
	/// Decodes bitmap number num from a directory chunk at off_in. The chunk starts with a 16-bit
	/// bitmap count; only counts of 1 to 16 are accepted, and otherwise extract_bitmap_anz is 0 and
	/// null is returned, which the object loader uses to stop. There is no size cap and no
	/// fallback: an unknown format is logged and a zeroed array of the header's size is returned.
	/// </summary>
	Color32[] extract_dirbitmap(int off_in, ref byte[] res, int num)
	{
		int status;
		int bitmapform;
		int sx;
		int sy;
		int anzahl;
		
		int adr, adr_r, zaehl;
		int adr_ref, w, d;
		int i, o;
		
		byte b;
		Color32[] a=null;
		
		extract_bitmap_anz = 0;
		adr = off_in + 0;
			anzahl = res[adr+0] | (res[adr+1] << 8);
		if (anzahl > 0 && anzahl < 17)
		{
			extract_bitmap_anz = anzahl;
			
			// anzahl nur testweise aus der Datei auslesen
			// index_num aus Chunkheader abholen - kann wohl nur 0...15 sein
			adr = off_in + 13 + num*4;
				// The entry for num sits at off_in + 13 + num*4 and holds a 16-bit offset relative
				// to off_in; the bitmap header there has the same layout as in extract_bitmap.
				adr_ref = off_in + (res[adr+0] | (res[adr+1] << 8)); 

			adr = adr_ref + 4;
				bitmapform = res[adr+0] | (res[adr+1] << 8);
			adr = adr_ref + 8;
				sx = res[adr+0] | (res[adr+1] << 8);
			adr = adr_ref + 10;
				sy = res[adr+0] | (res[adr+1] << 8);
				
			extract_bitmap_sizex = sx;
			extract_bitmap_sizey = sy;
			
			a = new Color32[sx*sy];
			
			status = 0;
			
			if (bitmapform == 2)
			{
				i = 0;
				for(int y = 0; y < sy; y++)
				{
					for(int x = 0; x < sx; x++)
					{
						// Pixel data starts at +0x20 here, not at +28 as in extract_bitmap.
						b = res[adr_ref+0x20+x+y*sx];
						adr = x+y*sx;
						a[adr] = texpalette[b];
					}
				}
				status = 1;
			}
			
			if (bitmapform == 4)
			{
				adr = 0;
				adr_r = adr_ref + 0x20;
				for (zaehl = 0; zaehl < sx*sy; zaehl++)
				{
					a[zaehl].r = 0;
					a[zaehl].g = 0;
					a[zaehl].b = 0;
					a[zaehl].a = 0;
				}
				adr = 0;
				i = 0;
				// Same run-length codes as extract_bitmap; skipped pixels stay zero, alpha
				// included.
				while (adr < sx*sy && i == 0)
				{
					byte code_a, code_b, code_c, code_d;
					
					// do the rle-decoding
					o = adr_r;
					code_a = res[adr_r+0];
					code_b = res[adr_r+1];
					code_c = res[adr_r+2];
					
					if (code_a == 0)
					{
						for(zaehl = 0; zaehl < code_b; zaehl++)
						{
							a[adr]=texpalette[code_c];
							adr++;
						}
						adr_r += 3;
					}
					if (code_a > 0 && code_a < 128)
					{
						adr_r++;
						for (w = 0; w < code_a; w++)
						{
							a[adr]=texpalette[res[adr_r]];
							adr++;
							adr_r++;
						}
					}
					if (code_a == 128)
					{
						d = ((code_c & 127) << 8) | code_b;
						if (d == 0)
						{
							// 'exit - tue nix am me'
							i = 1;
							adr_r += 3;
						}
						if (d > 0 && code_c < 128)
						{
							adr += ((code_c & 127) << 8) | code_b;
							adr_r += 3;
						}
						if (code_c >= 128 && code_c < 192)
						{
							adr_r += 3;
							d = ((code_c & 127) << 8) | code_b;
							for (w = 0; w < d; w++)
							{
								a[adr]=texpalette[res[adr_r]];
								adr++;
								adr_r++;
							}
						}
						if (code_c == 192)
						{
							Debug.Log("**UNDEFINED BITMAP COMPRESSION ENCOUNTERED!! (offset="+adr_ref+")");
							// bitmap compression might become 192, reserved for future use
							adr_r += 3;
						}
						if (code_c > 192)
						{
							adr_r += 3;
							d = ((code_c & 63) << 8) | code_b;
							code_d = res[adr_r];
							adr_r++;
							for (w = 0; w < d; w++)
							{
								a[adr]=texpalette[code_d];
								adr++;
							}
						}
					}
					if (code_a > 128)
					{
						adr += code_a & 127;
						adr_r += 1;
					}
					if (o == adr_r)
					{
						Debug.Log("**NIX** " + adr_r + ", " + code_a + ", " + code_b + ", " + code_c);
					}
				}
				status = 1;
			}
			
			if (status == 0)
			{
				Debug.Log("**UNDEFINED BITMAP FORMAT ENCOUNTERED!! (offset="+adr_ref+")");
			}
		}
		return a;
	}
	
	Texture2D extract_dirbitmap_tex(int offset, ref byte[] res, bool tex_clamp, bool gen_mipmaps, int num)
	{
		Texture2D tex;
		Color32[] cols;
		
		cols = extract_dirbitmap(offset, ref res, num);
		
		tex = new Texture2D(extract_bitmap_sizex, extract_bitmap_sizey, TextureFormat.RGBA32, gen_mipmaps);
		tex.SetPixels32(cols);
		if (tex_clamp == false)	{tex.wrapMode = TextureWrapMode.Repeat;}
		else 					{tex.wrapMode = TextureWrapMode.Clamp;}
		if (TN_Menu.TEX_FILTER_MODE == 0)	{ tex.filterMode = FilterMode.Point; }
		if (TN_Menu.TEX_FILTER_MODE == 1)	{ tex.filterMode = FilterMode.Bilinear; }
		if (TN_Menu.TEX_FILTER_MODE == 2)	{ tex.filterMode = FilterMode.Trilinear; }
		tex.Apply(gen_mipmaps);
		
		return tex;
	}

	/// <summary>
	/// Builds the chunk index of one resource file. The 32-bit value at byte 124 points to a
	/// directory: a 16-bit chunk count, the 32-bit address of the first chunk, then 10 bytes per
	/// chunk with the id at +0, type at +5, 24-bit length at +6 and con at +9. Chunks follow one
	/// another, each start rounded up to a multiple of 4. A second pass adds an entry for each
	/// sub-entry of every chunk whose type is 2 or more.
	/// </summary>
	void parse_res(ref byte[] res)
	{
		// fu_start contains the base address where all resources are called in a fu-file
		int fu_start = res[124] | (res[125] << 8) | (res[126] << 16) | (res[127] << 24);

		int num = res[fu_start+0] | (res[fu_start+1] << 8);

		int ptr = res[fu_start+2] | (res[fu_start+2+1] << 8) | (res[fu_start+2+2] << 16) | (res[fu_start+2+3] << 24);
		
		idx_max = 0;

		int chunk_adr = ptr;
		int entry;
		for (int i = 0; i < num; i++)
		{
			chunkpos[i] = chunk_adr;
			// Directory entries start 6 bytes into the directory, after the count and the
			// first-chunk address.
			entry = fu_start + 6 + i * 10;
				chunkid[i] = res[entry+0] | (res[entry+1] << 8);
			chunktyp[i] = res[entry+5];
			chunkcon[i] = res[entry+9];

			// Gesamtlaenge des RES-Chunks aus dem Verzeichniseintrag
			int wert3 = res[entry+6] | (res[entry+7] << 8) | (res[entry+8] << 16);

			// in Indextabelle eintragen
			idx_cid[idx_max] = chunkid[i];
			idx_adr[idx_max] = chunk_adr;
			idx_typ[idx_max] = chunktyp[i];
			idx_con[idx_max] = chunkcon[i];
			idx_len[idx_max] = wert3;
			idx_num[idx_max] = 0;
			idx_max++;
			
			chunk_adr += wert3;
			// und zum naechsten Chunk schreiten und padden
			if ((chunk_adr & 3) > 0)
			{
				// Rounds up to the next multiple of 4: 0x1002 becomes 0x1000 + 4 = 0x1004. The
				// mask also clears the top four bits of the address.
				chunk_adr = (chunk_adr & 0x0ffffffc) + 4;
			}
		}

		// zweiter durchlauf, alle UNTER-blocks herausholen
		
		for (int i = 0; i < num; i++)
		{
			// The sub-entry table is a 16-bit count followed by 4-byte slots, each holding a
			// 24-bit offset from the chunk start.
			if (chunktyp[i] >= 2)
			{
				// hole ANZAHL-Angabe ind chunk (2 bytes)
				int anzahl = res[chunkpos[i]] | (res[chunkpos[i]+1] << 8);
				// gehe reihum zu allen unterreslets, schreibe startadresse und laenge in die 
				// indextabelle und setze index_count rauf
				for (int j = 0; j < anzahl; j++)
				{
					entry = chunkpos[i] + 2 + j*4;
					
					int wert1 = res[entry+0] | (res[entry+1] << 8) | (res[entry+2] << 16);
					int wert2 = res[entry+4] | (res[entry+5] << 8) | (res[entry+6] << 16);
					
					// in Indextabelle eintragen
					idx_cid[idx_max] = chunkid[i];
					idx_adr[idx_max] = chunkpos[i] + wert1;
					idx_typ[idx_max] = chunktyp[i];
					idx_con[idx_max] = chunkcon[i];
					// The length is the next slot's offset minus this one, so reading entry j also
					// reads the offset in slot j+1.
					idx_len[idx_max] = wert2 - wert1;
					idx_num[idx_max] = j+1;
					idx_max++;
				}
			}
		}
	}


	/// <summary>
	/// Returns the lowest index entry with the given chunk id. Because parse_res writes every whole
	/// chunk before any sub-entry, this is the whole-chunk entry when one exists. If the id is
	/// missing it returns 0, the file's first chunk, with no signal.
	/// </summary>
	int find_chunkid(int id)
	{
		int i;
		int j = 0;
		for (i = idx_max-1; i >= 0; i--)
		{
			if (idx_cid[i] == id)
			{
				j = i;
			}
		}
		return j;	// default: first entry
	}

	// downsample planet textures of size 2*dst_size into textures of size dst_size
	void shrink_planet_tex(Color32[] src, Color32[] dst, int dst_size, int num)
	{
		// Each dst pixel averages, per channel, the 2 x 2 src block under it and copies that
		// block's top-left alpha. num textures are stacked, each taking src_size squared pixels in
		// src and dst_size squared in dst. Example: dst_size 32 reads blocks from 64 x 64 textures
		// of 4096 pixels.
		int src_size = dst_size * 2;
		Color32 c = Color.white;
		for (int h = 0; h < num; h++)
		{
			for (int y = 0; y < dst_size; y++)
			{
				for (int x = 0; x < dst_size; x++)
				{
					int q = src_size * src_size * h;
					int p0 = q + (y << 1) * src_size + (x << 1);
					int p1 = p0 + 1;
					int p2 = p0 + src_size;
					int p3 = p2 + 1;
					c.r = (byte) ((src[p0].r + src[p1].r + src[p2].r + src[p3].r) >> 2);
					c.g = (byte) ((src[p0].g + src[p1].g + src[p2].g + src[p3].g) >> 2);
					c.b = (byte) ((src[p0].b + src[p1].b + src[p2].b + src[p3].b) >> 2);
					c.a = src[p0].a;
					dst[dst_size * dst_size * h + y * dst_size + x] = c;
				}
			}
		}
	}

	// resolve a resource file name and make sure it lies inside the data folder
	private string data_file(string name)
	{
		// Resolves both the data folder and the given name against the working directory. It
		// returns the full path only when that path starts with the data folder's path, compared
		// ordinally, and otherwise throws IOException. Names built from file contents, such as the
		// planet and sky, go through it.
		string basedir = Path.GetFullPath("DATA/");
		string full = Path.GetFullPath(name);
		if (!full.StartsWith(basedir, System.StringComparison.Ordinal))
		{
			throw new IOException("Resource file outside of data folder: " + name);
		}
		return full;
	}

	// set height and shadow of target to the average of four other points
	void average_height_shadow(int target, int a0, int a1, int a2, int a3)
	{
		// The height average is exact; the shadow average sums four bytes and shifts right by 2,
		// dropping the remainder.
		terrain_high[target] = (terrain_high[a0] + terrain_high[a1] + terrain_high[a2] + terrain_high[a3])/4;
		terrain_shadow[target] = (byte) ((terrain_shadow[a0] + terrain_shadow[a1] + terrain_shadow[a2] + terrain_shadow[a3]) >> 2);
	}

	// Use this for initialization
	void Awake()
	{
		// Awake reads in order: the mission file; the planet terrain file with its resource and
		// sky files; the object, cockpit, overlay, font and sound resources; and finally it looks
		// up the VR controllers. Each step parses its buffer into the shared index, so chunk
		// lookups between steps refer to the file just parsed. A missing file throws from
		// File.Open and stops the remaining loading.
		string sky = "DATA/";
		string planet = "DATA/";
		string planet_res_file = "DATA/";
		int   o;
		int   p;
		int   i;
		int   j;
		int   k;
		int   l;
		int   m;
		int   n;
		int   q;
		int   r;
		int   s;
		int   t;
		int   v;

		// f is a scratch colour reused for palette entries and font pixels.
		Color32 f = Color.white;
		f.r = 255;
		f.g = 255;
		f.b = 0;
		f.a = 255;

		// The index arrays are sized once for MAX_CHUNKS entries and shared by every parse_res
		// call.
		idx_cid = new int[MAX_CHUNKS];
		idx_adr = new int[MAX_CHUNKS];
		idx_con = new int[MAX_CHUNKS];
		idx_typ = new int[MAX_CHUNKS];
		idx_num = new int[MAX_CHUNKS];
		idx_len = new int[MAX_CHUNKS];

		chunkpos = new int[MAX_CHUNKS];
		chunktyp = new byte[MAX_CHUNKS];
		chunkcon = new byte[MAX_CHUNKS];
		chunkid = new int[MAX_CHUNKS];
		
		// Each level holds 64 textures: 512*512 = 64 * 64 * 64, 256*256 = 64 * 32 * 32, down to
		// 8*8 = 64 * 1 * 1.
		texplanetA = new Color32[512*512];
		texplanetB = new Color32[256*256];
		texplanetC = new Color32[128*128];
		texplanetD = new Color32[ 64* 64];
		texplanetE = new Color32[ 32* 32];
		texplanetF = new Color32[ 16* 16];
		texplanetG = new Color32[  8*  8];
		texpalette = new Color32[256];


		

		// The mission file is read whole into map and indexed, so the chunk reads below use map.
		using (BinaryReader binReader = new BinaryReader(File.Open(TN_Menu.MISSION, FileMode.Open, FileAccess.Read)))
		{
			map = new byte[binReader.BaseStream.Length];
			binReader.Read(map, 0, (int)binReader.BaseStream.Length);

			parse_res(ref map);

			// read SKY and PLANET from Mission
			i = idx_adr[find_chunkid(170)];
			j = 0;

			// Chunk 170 holds a zero-terminated file name, which is appended to the DATA/ prefix
			// and uppercased to form the planet path. Chunk 178 is read the same way to form the
			// sky path.
			while (map[i+j] != 0)             // Schleife wird nach letzten Character vom Dateinamen beendet
			{
			  planet += (char)map[i+j];
			  j++;
			}		
			planet = planet.ToUpper();

			i = idx_adr[find_chunkid(178)];
			j = 0;

			while (map[i+j] != 0)             // Schleife wird nach letzten Character vom Dateinamen beendet
			{
			  sky += (char)map[i+j];
			  j++;            
			}        

			sky = sky.ToUpper();

			// i still points at chunk 178, so map[i+3] and map[i+4] are the fourth and fifth
			// characters of the sky name, and the weather values below come from the same record.
			Planet = 0;
			Planet_R = 0;
			

			// read Planet-ID (used for color variation)
			if (map[i+3] == 48 && map[i+4] != 46){ Planet = 5; Planet_R = 0; }
			// Characters '1' to '3' give Planet and Planet_R 1 to 3. '4' gives Planet 4 with
			// Planet_R 0, and '0' not followed by '.' gives Planet 5 with Planet_R 0. Any other
			// character leaves both at 0.
			if (map[i+3] == 49){ Planet = 1; Planet_R = 1; }
			if (map[i+3] == 50){ Planet = 2; Planet_R = 2; }
			if (map[i+3] == 51){ Planet = 3; Planet_R = 3; }
			if (map[i+3] == 52){ Planet = 4; Planet_R = 0; }
			
			// When weather is forced to setting 1 and MENURES.SKYS_AVAIL[0] is 1, a Planet 5 sky
			// name is shortened and Planet is reset to 0.
			if (TN_Menu.Force_Weather == 1 && MENURES.SKYS_AVAIL[0] == 1)
			{
				if (map[i+3] == 48 && map[i+4] != 46)
				{
					int wert1 = sky.Length;
					string svert = "";
					int count;
					// count stops at the first '.' and then steps back one, so the name loses the
					// character before the extension and gets .RES. Example: DATA/ABC0X.RES
					// becomes DATA/ABC0.RES.
					for (count = 0; count < wert1 && sky[count] != '.'; count++);
					count --;
					
					for (int ci = 0; ci < count; ci++)
						svert += sky[ci];
					svert += ".";
					svert += "R";
					svert += "E";
					svert += "S";
					
					sky = svert;
					Planet = 0;
					Planet_R = 0;
				}
			}
			
			// load and parse the weather informations, WIND and material constants, like temperature and such
			Cloud_Height = read_short(i+35, ref map);
			// The weather fields come from fixed offsets of the chunk 178 record, the same record
			// that holds the sky name.
			Horizon_Height = read_short(i+37, ref map);
			Weather_Mode = read_short(i+39, ref map);
			Wind_Direction = read_short(i+29, ref map);
			Wind_Speed = read_short(i+31, ref map);
			Hazing = read_short(i+16, ref map);
			Temperature = read_short(i+19, ref map);
			Gravity = read_fixed(i+21, ref map);
			
			if (TN_Menu.DEBUG_OBJ == true)
			{
				Debug.Log("Cloud_Height = " + Cloud_Height);
				Debug.Log("Horizon_Height = " + Horizon_Height);
				if (Cloud_Height != Horizon_Height)
				{
					Debug.Log ("************* CLOUDHEIGHT != HORIZON_HEIGHT ***********");
				}
				Debug.Log("Weather = " + Weather_Mode);
				Debug.Log("Wind_Direction = " + Wind_Direction);
				Debug.Log("Wind_Speed = " + Wind_Speed);
				Debug.Log("Hazing = " + Hazing);
				Debug.Log("Temperature = " + (Temperature-273));
				Debug.Log("Gravity = " + Gravity);
			}
			
			// Only the low two bits of the file's weather mode are used. Forced weather settings 1
			// to 3 then give modes 0 to 2, RainSnowType 0 forces mode 0, and RainSnowType 2 turns
			// modes 1 and 2 into 3 and 4.
			Weather.mode = Weather_Mode & 3;
			// override weather omde if user wants fixed weather
			if (TN_Menu.Force_Weather == 1) { Weather.mode = 0; }
			if (TN_Menu.Force_Weather == 2) { Weather.mode = 1; }
			if (TN_Menu.Force_Weather == 3) { Weather.mode = 2; }
			if (TN_Menu.RainSnowType == 0)  { Weather.mode = 0; }
			if (TN_Menu.RainSnowType == 2)
			{
				if (Weather.mode == 1) { Weather.mode = 3; }
				if (Weather.mode == 2) { Weather.mode = 4; }
			}

			// Missiondateien auslesen
			i = idx_adr[find_chunkid(176)];
			// Chunk 176 holds the drop point at +0 and +4 and the pickup at +248 and +252, as
			// 16.16 values. Example: a stored 10 becomes 6 * (256 + 10) = 1596.
			MISS_droppoint.x = 6 * (256 + read_fixed(i+0, ref map));
			MISS_droppoint.y = 6 * (256 + read_fixed(i+4, ref map));
			MISS_pickup.x = 6 * (256 + read_fixed(i+248, ref map));
			MISS_pickup.y = 6 * (256 + read_fixed(i+248+4, ref map));
			if (TN_Menu.DEBUG_OBJ == true)
			{
				Debug.Log("DROPPOINT " + MISS_droppoint);
			}

			i = idx_adr[find_chunkid(177)];
			for (j = 0; j < idx_max; j++)
			{
				// Chunk 173's whole-chunk entry precedes its sub-entries in the index, so the
				// arrays are allocated before any object record is written.
				if (idx_cid[j] == 173)
				{
					if (idx_num[j] == 0)
					{
						// The object count is the first byte of the chunk, so there are at most
						// 255 objects.
						MISS_OBJ_NUM = map[idx_adr[j]];
						MISS_OBJ_class_main      = new byte [MISS_OBJ_NUM];
						MISS_OBJ_class_sub       = new byte [MISS_OBJ_NUM];
						MISS_OBJ_obj_number      = new short[MISS_OBJ_NUM];
						MISS_OBJ_obj_reference   = new short[MISS_OBJ_NUM];
						MISS_OBJ_pos_x           = new float[MISS_OBJ_NUM];
						MISS_OBJ_pos_y           = new float[MISS_OBJ_NUM];
						MISS_OBJ_pos_z           = new float[MISS_OBJ_NUM];
						MISS_OBJ_rot_theta       = new short[MISS_OBJ_NUM];
						MISS_OBJ_rot_phi         = new short[MISS_OBJ_NUM];
						MISS_OBJ_rot_omega       = new short[MISS_OBJ_NUM];
						MISS_OBJ_ai_controlled   = new byte [MISS_OBJ_NUM];
						MISS_OBJ_health          = new byte [MISS_OBJ_NUM];
						MISS_OBJ_shield          = new byte [MISS_OBJ_NUM];
						MISS_OBJ_wellness        = new byte [MISS_OBJ_NUM];
					}
					else
					{
						// Sub-entry n fills object n-1 from a 30-byte record.
						p = idx_num[j] - 1;
						r = idx_adr[j];
	
						MISS_OBJ_class_main[p]    = map[r];
						r +=1;
						MISS_OBJ_class_sub[p]     = map[r];
						r +=1;
						MISS_OBJ_obj_number[p]    = (short) read_short(r, ref map);
						r +=2;
						MISS_OBJ_obj_reference[p] = (short) read_short(r, ref map);
						r +=2;
						// Two bytes of each record are skipped here.
						r +=2;
						MISS_OBJ_pos_x[p]         = read_fixed(r, ref map);
						r +=4;
						MISS_OBJ_pos_y[p]         = read_fixed(r, ref map);
						r +=4;
						MISS_OBJ_pos_z[p]         = read_fixed(r, ref map);
						r +=4;
						MISS_OBJ_rot_theta[p]     = (short) read_short(r, ref map);
						r +=2;
						MISS_OBJ_rot_phi[p]       = (short) read_short(r, ref map);
						r +=2;
						MISS_OBJ_rot_omega[p]     = (short) read_short(r, ref map);
						r +=2;
						MISS_OBJ_ai_controlled[p] = map[r];
						r +=1;
						MISS_OBJ_health[p]        = map[r];
						r +=1;
						MISS_OBJ_shield[p]        = map[r];
						r +=1;
						MISS_OBJ_wellness[p]      = map[r];
						r +=1;
					}
				}
			}

			if (TN_Menu.DEBUG_OBJ == true)
			{
				for (i = 0; i < MISS_OBJ_NUM; i++)
				{
					Debug.Log(
						"MISS_OBJ[" + i + "] = "+ MISS_OBJ_class_main[i] + "/" + MISS_OBJ_class_sub[i] + " -> id/ref= "
						+ MISS_OBJ_obj_number[i] + "/" + MISS_OBJ_obj_reference[i] + "  POS = "
						+ MISS_OBJ_pos_x[i] + ", " + MISS_OBJ_pos_y[i] + ", " + MISS_OBJ_pos_z[i] + "  ROT = "
						+ MISS_OBJ_rot_theta[i] + ", " + MISS_OBJ_rot_phi[i] + ", " + MISS_OBJ_rot_omega[i]
						+ "  AI = " + MISS_OBJ_ai_controlled[i] + ", health= " + MISS_OBJ_health[i]
						+ ", shield= " + MISS_OBJ_shield[i] + ", wellness= " + MISS_OBJ_wellness[i]);
				}
			}

			// Main Program Atmosphere Settings
			Fog_Color.r = 0.7f;
			// Default atmosphere, overridden below by the preset for Planet 1 to 5; Planet 0 keeps
			// these defaults.
			Fog_Color.g = 0.7f;
			Fog_Color.b = 0.9f;
			Fog_Distance_Start = 1000.0f;
			Fog_Distance_Length = 1000.0f;
			Fog_Distance_Start_Sky = 5000.0f;
			Fog_Distance_Length_Sky = 3000.0f;
			Sun_Dir.x = 0.0f;
			Sun_Dir.y = 0.5f;
			Sun_Dir.z = 0.5f;
			Sun_Dir.Normalize ();
			Sun_Light = 1.0f;
			Ambi_Light = 0.25f;

			if (Planet == 1) {
				Fog_Color.r = 0.6f;
				Fog_Color.g = 0.6f;
				Fog_Color.b = 0.6f;
				Fog_Distance_Start = 1000.0f;
				Fog_Distance_Length = 1000.0f;
				Fog_Distance_Start_Sky = 5000.0f;
				Fog_Distance_Length_Sky = 3000.0f;
				Sun_Dir.x = 0.0f;
				Sun_Dir.y = 0.5f;
				Sun_Dir.z = 0.5f;
				Sun_Dir.Normalize ();
				Sun_Light = 1.0f;
				Ambi_Light = 0.1f;
			}
			if (Planet == 2) {
				Fog_Color.r = 1.0f;
				Fog_Color.g = 0.85882352f;
				Fog_Color.b = 0.74509803f;
				Fog_Distance_Start = 500.0f;
				Fog_Distance_Length = 3000.0f;
				Fog_Distance_Start_Sky = 6000.0f;
				Fog_Distance_Length_Sky = 4000.0f;
				Sun_Dir.x = 0.0f;
				Sun_Dir.y = 0.5f;
				Sun_Dir.z = 0.5f;
				Sun_Dir.Normalize ();
				Sun_Light = 1.0f;
				Ambi_Light = 0.1f;
				
			}
			if (Planet == 3) {
				Fog_Color.r = 0.0f;
				Fog_Color.g = 0.0f;
				Fog_Color.b = 0.0f;
				Fog_Distance_Start = 1000.0f;
				Fog_Distance_Length = 1000.0f;
				Fog_Distance_Start_Sky = 5000.0f;
				Fog_Distance_Length_Sky = 3000.0f;
				Sun_Dir.x = 0.0f;
				Sun_Dir.y = 0.5f;
				Sun_Dir.z = 0.5f;
				Sun_Dir.Normalize ();
				Sun_Light = 1.0f;
				Ambi_Light = 0.1f;

			}
			if (Planet == 4) {
				Fog_Color.r = 0.0f;
				Fog_Color.g = 0.0f;
				Fog_Color.b = 0.0f;
				Fog_Distance_Start = 1000.0f;
				Fog_Distance_Length = 1000.0f;
				Fog_Distance_Start_Sky = 5000.0f;
				Fog_Distance_Length_Sky = 3000.0f;
				Sun_Dir.x = 0.0f;
				Sun_Dir.y = 0.5f;
				Sun_Dir.z = 0.5f;
				Sun_Dir.Normalize ();
				Sun_Light = 1.0f;
				Ambi_Light = 0.1f;
				
			}
			if (Planet == 5) {
				Fog_Color.r = 0.3f;
				Fog_Color.g = 0.3f;
				Fog_Color.b = 0.3f;
				Fog_Distance_Start = 700.0f;
				Fog_Distance_Length = 1000.0f;
				Fog_Distance_Start_Sky = 4000.0f;
				Fog_Distance_Length_Sky = 3000.0f;
				Sun_Dir.x = 0.0f;
				Sun_Dir.y = 0.5f;
				Sun_Dir.z = 0.5f;
				Sun_Dir.Normalize ();
				Sun_Light = 1.0f;
				Ambi_Light = 0.1f;
				
			}
		}
		
		
		// Changing fog_color and other stuff due to settings
		if (TN_Menu.Calculate_Shadows == true)
		{
			// Fog darkens by the same factors as the sky texture for sun angles 0, 10 and 25;
			// angles 45 and 75 keep it unchanged.
			if (TN_Menu.Calculate_Shadows_Sunangle == 0) { Fog_Color = Fog_Color*0.1f; }
			if (TN_Menu.Calculate_Shadows_Sunangle == 10) { Fog_Color = Fog_Color*0.32f; }
			if (TN_Menu.Calculate_Shadows_Sunangle == 25) { Fog_Color = Fog_Color*0.7f; }
			// use default values for higher sun angles
			if (TN_Menu.Calculate_Shadows_Sunangle == 45) { Fog_Color = Fog_Color*1.0f; }
			if (TN_Menu.Calculate_Shadows_Sunangle == 75) { Fog_Color = Fog_Color*1.0f; }
		}
		
		if (TN_Menu.Force_Weather >= 2)
		{
			// Grey weather mixes the fog colour with its luminance in the same 30/70 proportion as
			// the sky texture.
			float bri = Fog_Color.r*0.299f + Fog_Color.g*0.587f + Fog_Color.b*0.114f;
			Fog_Color.r = Fog_Color.r*0.3f + bri*0.7f;
			Fog_Color.g = Fog_Color.g*0.3f + bri*0.7f;
			Fog_Color.b = Fog_Color.b*0.3f + bri*0.7f;
		}
		

		// read the planet file with the terrain
		using (BinaryReader binReader = new BinaryReader(File.Open(data_file(planet), FileMode.Open, FileAccess.Read)))
		{
			// map now holds the planet terrain file; its index is rebuilt again after the resource
			// and sky files have been parsed.
			map = new byte[binReader.BaseStream.Length];
			binReader.Read(map, 0, (int)binReader.BaseStream.Length);

			parse_res(ref map);

			// name of the resource file with palette and planet textures
			i = idx_adr[find_chunkid(80)] + 20;
			j = 0;
			// The resource file name starts 20 bytes into chunk 80 and ends at a zero byte.
			while (map[i+j] != 0)
			{
				planet_res_file += (char)map[i+j];
				j++;
			}
			planet_res_file = planet_res_file.ToUpper();

			using (BinaryReader planetReader = new BinaryReader(File.Open(data_file(planet_res_file), FileMode.Open, FileAccess.Read)))
			{
				resplanet = new byte[planetReader.BaseStream.Length];
				planetReader.Read(resplanet, 0, (int)planetReader.BaseStream.Length);

				parse_res(ref resplanet);

				// s is the palette (chunk 50), r the texture pixels (chunk 48), and t the texture
				// count from the first byte of chunk 41. texplanetA has room for 64 textures.
				s = idx_adr[find_chunkid(50)];
				r = idx_adr[find_chunkid(48)];
				t = resplanet[idx_adr[find_chunkid(41)]];

				// palette: the first 17 colors are fixed, the rest comes from the file
				for (i = 0; i < 256; i++)
				{
					if (i < 17)
					{
						f = hack_plnt0_col(i);
					}
					else
					{
						// Palette entry i (17 to 255) is the RGB triple at s + 3*(i-17), so the
						// file supplies 239 triples.
						k = s + 3 * (i - 17);
						f.r = resplanet[k];
						f.g = resplanet[k+1];
						f.b = resplanet[k+2];
						f.a = 255;
					}
					texpalette[i] = f;
				}

				// planet textures 64x64
				for (i = 0; i < t; i++)
				{
					for (j = 0; j < 64; j++)
					{
						for (l = 0; l < 64; l++)
						{
							// The 64 x 64 indices of texture i start at r + 4096*i and are
							// converted through the palette just built.
							k = resplanet[r + 4096*i + j*64 + l];
							texplanetA[4096*i + j*64 + l] = texpalette[k];
							if (Planet_R == 0)
							{
								// For these texture numbers, when Planet_R is 0, pixels whose
								// palette colour has more blue than red and more blue than green
								// become transparent.
								if (i == 0 || i == 1 || i == 2 || i == 3 || i == 20 || i == 21 || i == 22 || i == 23 || i == 63)
								{
									// blue pixels of these textures become transparent
									if (texpalette[k].r < texpalette[k].b && texpalette[k].g < texpalette[k].b)
									{
										texplanetA[4096*i + j*64 + l].a = 0;
									}
								}
							}
						}
					}
				}

				// smaller versions of the planet textures
				shrink_planet_tex(texplanetA, texplanetB, 32, t);
				// Each level halves the previous one, for all t textures.
				shrink_planet_tex(texplanetB, texplanetC, 16, t);
				shrink_planet_tex(texplanetC, texplanetD, 8, t);
				shrink_planet_tex(texplanetD, texplanetE, 4, t);
				shrink_planet_tex(texplanetE, texplanetF, 2, t);
				shrink_planet_tex(texplanetF, texplanetG, 1, t);
			}

			// Himmel auslesen
			using (BinaryReader skyReader = new BinaryReader(File.Open(data_file(sky), FileMode.Open, FileAccess.Read)))
			{
				ressky = new byte[skyReader.BaseStream.Length];
				skyReader.Read(ressky, 0, (int)skyReader.BaseStream.Length);

				parse_res(ref ressky);

				i = 0;
				// The sky bitmap is the first sub-entry of chunk 152. If several entries match,
				// the last one wins; if none matches, address 0 is decoded.
				for (j = 0; j < idx_max; j++)
				{
					if (idx_cid[j] ==152 && idx_num[j] == 1)
						i = idx_adr[j];
				}
				if(Planet == 3 || Planet == 4)
				{
					skytex = Sternenhimmel;
				}
				else
				{
					// Point filtering keeps the sky at its stored size, while bilinear and
					// trilinear use the eight-times smoothed version; any other filter value
					// leaves skytex as it was.
					if (TN_Menu.TEX_FILTER_MODE == 0)
					{
						skytex = extract_bitmap_tex(i, ref ressky, false, true);
					}
					if (TN_Menu.TEX_FILTER_MODE == 1)
					{
						skytex = extract_bitmap_tex_8S(i, ref ressky, false, true);
					}
					if (TN_Menu.TEX_FILTER_MODE == 2)
					{
						skytex = extract_bitmap_tex_8S(i, ref ressky, false, true);
					}}
			}

			// make sure that the terrain data is parseable again
			parse_res(ref map);

			// Details zur Terrain- und TNT-Datei auslesen
			terrain_tile_offset   = idx_adr[find_chunkid(83)];
			terrain_lores_offset  = idx_adr[find_chunkid(85)];
			terrain_hires_offset  = idx_adr[find_chunkid(86)];

			// parse terrain and setup displayhigh-variables
			terrain_high        = new float[1025*1025];
			// Every terrain array is reallocated with 1025 * 1025 = 1,050,625 entries.
			terrain_tex         = new byte[1025*1025];
			terrain_tex_rot     = new byte[1025*1025];
			terrain_blasted     = new byte[1025*1025];
			terrain_shadow      = new byte[1025*1025];

			float border_max_high = -10000;

			for (j = 1020; j < 1025; j++)
			{
				for (i = 0; i < 1025; i++)
				{
					// The last five rows and columns of the 1025 grid lie past the final 4x4
					// block. They are filled from the coarse grid at i/4, j/4 first, so the block
					// loops below always read defined corners. border_max_high collects the
					// highest of these heights.
					get_info_small (i/4, j/4);
					if (border_max_high < map_high)
						border_max_high = map_high;
					k = i + j*1025;
					terrain_high[k] = map_high;
					terrain_tex[k] = map_tex;
					terrain_tex_rot[k] = map_rotation;
					terrain_blasted[k] = map_blasted;
					terrain_shadow[k] = map_shadow;
				}
			}
			for (j = 0; j < 1025; j++)
			{
				for (i = 1020; i < 1025; i++)
				{
					// Fills the last five columns of every row the same way.
					get_info_small (i/4, j/4);
					k = i + j*1025;
					terrain_high[k] = map_high;
					terrain_tex[k] = map_tex;
					terrain_tex_rot[k] = map_rotation;
					terrain_blasted[k] = map_blasted;
					terrain_shadow[k] = map_shadow;
				}
			}	
			
			// Coarse cell (i, j) lands on grid point (4i, 4j); with 257 cells this covers 0 to
			// 1024 and overwrites the border values at multiples of 4.
			for (j = 0; j < 257; j++)
			{
				for (i = 0; i < 257; i++)
				{
					get_info_small (i, j);
					k = i*4 + j*4*1025;
					terrain_high[k] = map_high;
					terrain_tex[k] = map_tex;
					terrain_tex_rot[k] = map_rotation;
					terrain_blasted[k] = map_blasted;
					terrain_shadow[k] = map_shadow;
				}
			}
			
			// Column 1024 copies column 1023, replacing the coarse value written there above.
			for (j = 0; j < 1025; j++)
			{
				i = 1023 + j*1025;
				k = 1024 + j*1025;
				terrain_high[k] = terrain_high[i];
				terrain_tex[k] = terrain_tex[i];
				terrain_tex_rot[k] = terrain_tex_rot[i];
				terrain_blasted[k] = terrain_blasted[i];
				terrain_shadow[k] = terrain_shadow[i];
			}
			for (j = 0; j < 1025; j++)
			{
				// 1048575 = 1023*1025 and 1049600 = 1024*1025, so this copies row 1023 into row
				// 1024.
				i = j + 1048575;
				k = j + 1049600;
				terrain_high[k] = terrain_high[i];
				terrain_tex[k] = terrain_tex[i];
				terrain_tex_rot[k] = terrain_tex_rot[i];
				terrain_blasted[k] = terrain_blasted[i];
				terrain_shadow[k] = terrain_shadow[i];
			}
			
			int addr;
			int addr_t;
			int addr_b;
			int addr_3;
			float height_c;
			float height_t;
			float height_b;
			float height_3;
			int shadow_c;
			int shadow_t;
			int shadow_b;
			int shadow_3;
			
			// Create higher detail in terrain by a lot of Fractals
			
			for (j = 0; j < 256; j++)
			{
				for (i = 0; i < 256; i++)
				{
					// For each 4 x 4 cell, addr is the top-left corner, addr_t the corner to its
					// right, addr_b the corner below and addr_3 the opposite corner.
					addr = i*4+1025*(j*4);
					addr_t = (i+1)*4+1025*(j*4);
					addr_b = i*4+1025*((j+1)*4);
					addr_3 = (i+1)*4+1025*((j+1)*4);
					
					height_c = terrain_high[addr];
					height_b = terrain_high[addr_b];
					height_t = terrain_high[addr_t];
					height_3 = terrain_high[addr_3];
					// Points on the top and left edges are linear blends at quarters. Example:
					// corners of 10 and 30 give 15, 20 and 25.
					terrain_high[addr+1] = (3*height_c + 1*height_t)/4;
					terrain_high[addr+2] = (2*height_c + 2*height_t)/4;
					terrain_high[addr+3] = (1*height_c + 3*height_t)/4;
					
					terrain_high[addr+1025] = (3*height_c + 1*height_b)/4;
					terrain_high[addr+2050] = (2*height_c + 2*height_b)/4;
					terrain_high[addr+3075] = (1*height_c + 3*height_b)/4;
					
					// The cell centre, two points right and two points down, gets the average of
					// the four corners.
					terrain_high[addr+2+2050] = (height_c + height_b + height_t + height_3)/4;
					
					// Every other point of the cell takes the corner's texture and blasted flag
					// and a random rotation from 0 to 3; integer Random.Range excludes its upper
					// bound 4.
					for (l = 0; l < 4; l++)
					{
						for (k = 0; k < 4; k++)
						{
							if (k > 0 || l > 0)
							{
								m = addr + k + 1025*l;
								terrain_tex[m] = terrain_tex[addr];
								terrain_tex_rot[m] = (byte) Random.Range (0, 4);
								terrain_blasted[m] = terrain_blasted[addr];
							}
						}
					}
					
					shadow_c = terrain_shadow[addr];
					shadow_b = terrain_shadow[addr_b];
					shadow_t = terrain_shadow[addr_t];
					shadow_3 = terrain_shadow[addr_3];

					// Shadows use the same quarter blends in integer arithmetic, rounding down.
					terrain_shadow[addr+1] = (byte) (((3*shadow_c + 1*shadow_t ) >> 2));
					terrain_shadow[addr+2] = (byte) (((2*shadow_c + 2*shadow_t ) >> 2));
					terrain_shadow[addr+3] = (byte) (((1*shadow_c + 3*shadow_t ) >> 2));
					
					terrain_shadow[addr+1025] = (byte) (((3*shadow_c + 1*shadow_b ) >> 2));
					terrain_shadow[addr+2050] = (byte) (((2*shadow_c + 2*shadow_b ) >> 2));
					terrain_shadow[addr+3075] = (byte) (((1*shadow_c + 3*shadow_b ) >> 2));
					
					terrain_shadow[addr+2+2050] = (byte) (((shadow_c + shadow_b + shadow_t + shadow_3 ) >> 2));
				}
			}
			
			// third height and shadow fractal
			for (j = 0; j < 256; j++)
			{
				for (i = 0; i < 256; i++)
				{
					addr = i*4+1025*(j*4);
					addr_t = (i+1)*4+1025*(j*4);
					addr_b = i*4+1025*((j+1)*4);
					addr_3 = (i+1)*4+1025*((j+1)*4);
					
					// The third pass fills the diagonal points (1,1), (3,1), (1,3) and (3,3) of
					// each cell from the nearest corner, the two nearby edge midpoints and the
					// centre. The right and lower midpoints are read through addr_t and addr_b,
					// from the neighbouring cell's left column and top row, which earlier steps
					// have set.
					average_height_shadow(addr+1+1025, addr, addr+2, addr+2050, addr+2+2050);
					average_height_shadow(addr+3+1025, addr_t, addr_t-2, addr_t+2050, addr_t-2+2050);
					average_height_shadow(addr+1+3075, addr_b, addr_b+2, addr_b-2050, addr_b+2-2050);
					average_height_shadow(addr+3+3075, addr_3, addr_3-2, addr_3-2050, addr_3-2-2050);
				}
			}
			
			
			// fourth height and shadow fractal
			for (j = 0; j < 256; j++)
			{
				for (i = 0; i < 256; i++)
				{
					addr = i*4+1025*(j*4);
					
					// The fourth pass fills the remaining points (2,1), (1,2), (3,2) and (2,3)
					// from their four direct neighbours, all of which earlier passes have set.
					m = addr+2+1025;
					average_height_shadow(m, m-1025, m-1, m+1, m+1025);
					m = addr+1+2050;
					average_height_shadow(m, m-1025, m-1, m+1, m+1025);
					m = addr+3+2050;
					average_height_shadow(m, m-1025, m-1, m+1, m+1025);
					m = addr+2+3075;
					average_height_shadow(m, m-1025, m-1, m+1, m+1025);
				}
			}
			
			// copy tile textures into neighbouring sub-tiles
			for (j = 1; j < 256; j++)
			{
				for (i = 1; i < 256; i++)
				{
					// The loops start at 1 because the writes reach up to two columns and rows
					// before the cell's corner.
					addr = i*4+1025*(j*4);
					
					// Copies texture numbers across cell borders. addr+1024, +2048 and +3074 lie
					// in the previous cell's columns (one, two and one to the left) on rows 1 to
					// 3, and addr+1-1025, +2-2050 and +3-1025 lie in the previous cell's rows on
					// columns 1 to 3. Each takes the texture of a point inside this cell.
					terrain_tex[addr+1024] = terrain_tex[addr+1025];
					terrain_tex[addr+2048] = terrain_tex[addr+1+2050];
					terrain_tex[addr+3074] = terrain_tex[addr+3075];
					terrain_tex[addr+1-1025] = terrain_tex[addr+1];
					terrain_tex[addr+2-2050] = terrain_tex[addr+2+1025];
					terrain_tex[addr+3-1025] = terrain_tex[addr+3];
				}
			}
			
			// The 513 x 513 detail grid overwrites the centre, points 256 to 768 in both
			// directions, replacing the interpolated values there.
			for (j = 0; j < 513; j++)
			{
				for (i = 0; i < 513; i++)
				{
					get_info (i, j);
					k = (i+256) + (j+256)*1025 ;
					terrain_high[k] = map_high;
					terrain_tex[k] = map_tex;
					terrain_tex_rot[k] = map_rotation;
					terrain_blasted[k] = map_blasted;
					terrain_shadow[k] = map_shadow;
				}
			}
			
			// T-Junction repair, to remove aliasing artefacts
			for (j = 0; j < 513; j++)
			{
				// Along the four edges of the detail area (column 256, row 256, column 768 and row
				// 768), the shadow is reset to the mean of the two points on either side of the
				// edge line.
				k = (256) + (j+256)*1025 ;
				terrain_shadow[k] = (byte) ((terrain_shadow[k-1] + terrain_shadow[k+1]) >> 1);
				l = j + 256 + 256*1025 ;
				terrain_shadow[l] = (byte) ((terrain_shadow[l-1025] + terrain_shadow[l+1025]) >> 1);
				m = (768) + (j+256)*1025 ;
				terrain_shadow[m] = (byte) ((terrain_shadow[m-1] + terrain_shadow[m+1]) >> 1);
				n = j + 256 + 768*1025 ;
				terrain_shadow[n] = (byte) ((terrain_shadow[n-1025] + terrain_shadow[n+1025]) >> 1);
			}
			
			// Rows 769, 770 and 771 take their textures from rows 768 and 772.
			for (j = 0; j < 513; j++)
			{
				l = j + 256 + 769*1025 ;
				terrain_tex[l] = terrain_tex[l-1025];
				m = j + 256 + 772*1025 ;
				n = j + 256 + 771*1025 ;
				terrain_tex[n] = terrain_tex[m];
				terrain_tex[n-1025] = terrain_tex[m];
			}
				

			// planet shading if user wants it
			if (TN_Menu.Calculate_Shadows == true)
			{
				float heightmap0;
				float heightmap1;
				int heightline0;
				int heightline1;
				float height;
				float shade;
				bool visible;
				
				// Default lighting constants, replaced below for sun angles 0, 10, 25 and 75. They
				// are written to TN_Menu statics, so they stay set there after loading.
				float shadowfactor=2.5f;
				TN_Menu.Calculate_Shadows_Phong_Factor = 162;
				TN_Menu.Calculate_Shadows_Ambient_Offset = 100;
				TN_Menu.Calculate_Shadows_Light_Factor = 0.75f;
				TN_Menu.Calculate_Shadows_Shadow_Factor = 0.175f;
				
				// Sun_Dir is rebuilt from the menu's grid step and the default factor 2.5, before
				// the per-angle values below replace shadowfactor; light and ambient are both set
				// to 0.5.
				Sun_Dir.x = TN_Menu.Calculate_Shadows_Sun_x;
				Sun_Dir.y = TN_Menu.Calculate_Shadows_Sun_y;
				Sun_Dir.z = shadowfactor/3.0f;
				Sun_Dir.Normalize ();
				Sun_Light = 0.5f;
				Ambi_Light = 0.5f;
				
				if (TN_Menu.Calculate_Shadows_Sunangle == 0) { 
					shadowfactor = 1f; 
					TN_Menu.Calculate_Shadows_Phong_Factor = 255; 
					TN_Menu.Calculate_Shadows_Ambient_Offset = 0; 
					TN_Menu.Calculate_Shadows_Light_Factor = 0.25f; 
					TN_Menu.Calculate_Shadows_Shadow_Factor = TN_Menu.Calculate_Shadows_Light_Factor; 
				}
				if (TN_Menu.Calculate_Shadows_Sunangle == 10)
				{
					shadowfactor = 1f;
					TN_Menu.Calculate_Shadows_Phong_Factor = 210;
					TN_Menu.Calculate_Shadows_Ambient_Offset = 30;
					TN_Menu.Calculate_Shadows_Light_Factor = 0.5f;
					TN_Menu.Calculate_Shadows_Shadow_Factor = TN_Menu.Calculate_Shadows_Light_Factor;
				}
				if (TN_Menu.Calculate_Shadows_Sunangle == 25)
				{
					shadowfactor = 1f; 
					TN_Menu.Calculate_Shadows_Phong_Factor = 128;
					TN_Menu.Calculate_Shadows_Ambient_Offset = 36;
					TN_Menu.Calculate_Shadows_Light_Factor = 0.75f;
					TN_Menu.Calculate_Shadows_Shadow_Factor = 0.125f;
				}
				if (TN_Menu.Calculate_Shadows_Sunangle == 75)
				{
					shadowfactor = 4.5f; 
					TN_Menu.Calculate_Shadows_Phong_Factor = 182;
					TN_Menu.Calculate_Shadows_Ambient_Offset = 120;
					TN_Menu.Calculate_Shadows_Light_Factor = 0.85f;
					TN_Menu.Calculate_Shadows_Shadow_Factor = 0.2f;
				}
				
				// sun_ang is the ray's elevation, atan(shadowfactor / 3), scaled so that a right
				// angle is 1. Example: shadowfactor 1 gives atan(1/3) / (pi/2) = 0.2048.
				float sun_ang = Mathf.Atan (shadowfactor / 3.0f ) / 1.5707963f;
				
				for (j = 0;  j < 1025;  j++)
				{
					for (i = 0;  i < 1025;  i++) 
					{
						int hmd = i + j*1025;
						visible = true;
						// Ray marching runs only for sun angles above 15. From each point the ray
						// steps Calculate_Shadows_Sun_x and _y grid points and rises by
						// shadowfactor per step; it ends in shadow as soon as the terrain is
						// higher than the ray, and lit once it reaches the grid border.
						if (TN_Menu.Calculate_Shadows_Sunangle > 15)
						{
							shade = terrain_high[hmd];
							heightline0 = i;
							heightline1 = j;
							
							int count = 0;
							while (visible == true && count == 0)
							{
								heightline0 += TN_Menu.Calculate_Shadows_Sun_x;
								heightline1 += TN_Menu.Calculate_Shadows_Sun_y;
								shade += shadowfactor;
								
								// The border test also stops at 0 and 1024 themselves, so the ray
								// ends one point before either edge.
								if(heightline0 <= 0 || heightline0 >= 1024 || heightline1 <= 0 || heightline1 >= 1024)
								{
									count = 1;
								}
								else
								{
									height = terrain_high[heightline0 + heightline1*1025];
									
									if (shade < height)
									{
										visible = false;
									}
								}
							}
						}
						int hmx = i;
						int hmy = j;
						// The slope sample is the point one sun step away, clamped to the grid.
						int hmc = hmx + TN_Menu.Calculate_Shadows_Sun_x; if (hmc < 0) { hmc = 0; } if (hmc > 1024) { hmc = 1024; }
						int hmr = hmy + TN_Menu.Calculate_Shadows_Sun_y; if (hmr < 0) { hmr = 0; } if (hmr > 1024) { hmr = 1024; }
						
						hmd = hmx + hmy*1025;
						int hme = hmc + hmr*1025;

						heightmap0 = terrain_high[hmd];
						heightmap1 = terrain_high[hme];
						// height is the normalised slope angle towards the sun minus sun_ang, and
						// shade = phong * (1 + height), clamped to 0..255. Example: sun angle 25
						// on flat ground gives 128 * (1 - 0.2048) = 101.8, which is lit, so 36 +
						// 101.8 * 0.75 = 112.
						height = Mathf.Atan((heightmap0-heightmap1)/3.0f) / 1.5707963f - sun_ang;
						shade = TN_Menu.Calculate_Shadows_Phong_Factor + TN_Menu.Calculate_Shadows_Phong_Factor*height;
						if (shade < 0) { shade = 0; }
						if (shade > 255) { shade = 255; }
						// Lit points scale the shade by the light factor and shadowed points by
						// the shadow factor; at sun angles 0 and 10 the two factors are equal, so
						// only the slope term matters there.
						if (visible == true)
						{
							shade = TN_Menu.Calculate_Shadows_Ambient_Offset + shade*TN_Menu.Calculate_Shadows_Light_Factor;
						}
						else
						{
							shade = TN_Menu.Calculate_Shadows_Ambient_Offset + shade*TN_Menu.Calculate_Shadows_Shadow_Factor;
						}
						if (shade < 0) { shade = 0; }
						if (shade > 255) { shade = 255; }
						
						// The computed shade replaces the file and interpolated shadow value for
						// every grid point.
						hmd = i+1025*j;
						terrain_shadow[hmd] = (byte) shade;
					}
				}
			}

			// The tileset map is 128 x 128 bytes from chunk 83, stored transposed: terrain_tree[i
			// + 128*j] takes file byte j + 128*i.
			terrain_tree = new byte[128*128];
			for (i = 0; i < 128; i++)
			{
				for (j = 0; j < 128; j++)
				{
					terrain_tree[i+128*j] = map[terrain_tile_offset + j + 128 * i];
				}
			}

			// Room for 30 tilesets of up to 30 objects each, all cleared first.
			tileset_num       = new byte[30];
			tileset_tex       = new byte[30*30];
			tileset_pos       = new Vector2[30*30];
			
			for (i = 0; i < 30; i++)
				tileset_num[i] = 0;
			
			for (i = 0; i < 30*30; i++)
				tileset_tex[i] = 0;

			for (i = 0; i < 30; i++)
			{
				for (j = 0; j < idx_max; j++)
				{
					// Chunks 120 to 149 describe tilesets 0 to 29. The first byte of the
					// whole-chunk entry is the object count; sub-entry n is object n-1, with its
					// texture number at +1 and its x and y offsets as 16.16 values at +8 and +12.
					if (idx_cid[j] == 120 + i)
					{
						// chunk 120..149
						if (idx_num[j] == 0)
						{
							// identify how many textures in this tileset
							tileset_num[i] = map[idx_adr[j]];
						}
						else
						{
							// get values of the single tile in this tileset
							v = idx_adr[j];
							k = i*30 + idx_num[j]-1;
							
							tileset_tex[k] = map[v+1];
							if (tileset_tex[k] == 52) tileset_tex[k] = 12; // error in MAD anims
							tileset_pos[k].x = read_fixed(v+8, ref map);
							tileset_pos[k].y = read_fixed(v+12, ref map);
						}
					}
				}
			}
			
			// 512 * 512 = 262144 object slots; 255 in tile_map_tex marks an empty slot.
			tile_map_tex       = new byte[262144];
			tile_map_pos       = new Vector3[262144];
			tile_map_size      = new Vector2[262144];
			tile_map_index     = new int[262144];

			for (i = 0; i < 262144; i++)
				tile_map_tex[i] = 255;
			
			// whew, this is a bad thing, calculating the tileset object positions on CPU each run
			// can't be helped, the original renderer does not use VBOs and offtile makes only
			// sense for a large number of objects
			for (j = 0; j < 128; j++)
			{
				for (i = 0; i < 128; i++)
				{
					// A tile value k > 0 puts every object of tileset k-1 at slot (4i + x offset,
					// 4j + y offset), with the offsets truncated to whole numbers; a later object
					// in the same slot overwrites an earlier one.
					k = terrain_tree[i + 128 * j];
					if (k > 0)
					{
						k -= 1; // tileset id begins with 0 in our program
						for (l = 0; l < tileset_num[k]; l++)
						{
							q = l + k * 30;
							m = (int) tileset_pos[q].x;
							o = (int) tileset_pos[q].y;
							p = 4 * i + m + (4 * j + o)*512;
							tile_map_tex[p] = tileset_tex[q];
							// The world position swaps axes: the tileset x offset plus 4i + 256
							// goes into z and the y offset plus 4j + 256 into x, each times 6, in
							// the same 6 * (value + 256) form as the drop point.
							tile_map_pos[p].z = 6.0f * (tileset_pos[q].x + (i*4+256)) ;
							tile_map_pos[p].x = 6.0f * (tileset_pos[q].y + (j*4+256)) ;
						}
					}
				}
			}
		}
		
				
		// Object textures are decoded into obj_tex in a fixed order: chunks 1160 to 1163, then
		// every chunk from 1164 up, then directory chunks 800 to 879. Positions in obj_tex
		// therefore depend on the file's contents.
		using (BinaryReader binReader = new BinaryReader(File.Open(TN_Menu.OBJ_RES, FileMode.Open, FileAccess.Read)))
		{
			//**************************** PARSER
			
			resobj = new byte[binReader.BaseStream.Length];
			binReader.Read(resobj, 0, (int)binReader.BaseStream.Length);
			
			// und parsen
			parse_res(ref resobj);
			
			// Texturen auslesen: 
			// - einzelne Texturen 1160..1163
			// - Texturenarreys 1164+
			
			obj_tex      = new Color32[MAX_OBJ_TEX][];
			obj_tex_sx      = new int[MAX_OBJ_TEX];
			obj_tex_sy      = new int[MAX_OBJ_TEX];
			obj_tex_chunkid = new int[MAX_OBJ_TEX];
			obj_tex_chunkentry = new int[MAX_OBJ_TEX];
			obj_tex_num = 0;
			
			// 4 Texturen 1160..1163
			for (k = 0; k < 4; k++)
			{
				// Each of chunks 1160 to 1163 adds all of its sub-entries, in index order.
				for (i = 0; i < idx_max; i++)
				{
					if (idx_cid[i] == 1160+k && idx_num[i] > 0)
					{
						j = idx_adr[i];
						obj_tex[obj_tex_num] = extract_bitmap(j, ref resobj);
						obj_tex_sx[obj_tex_num] = extract_bitmap_sizex;
						obj_tex_sy[obj_tex_num] = extract_bitmap_sizey;
						obj_tex_chunkid[obj_tex_num] = idx_cid[i];
						obj_tex_chunkentry[obj_tex_num] = idx_num[i];
						obj_tex_num++;
					}
				}
			}

			#region ab_hier_nehmen_wir_sie
			
			// Compact texture numbering for tilesets: obj_tex_index starts at 0 everywhere and
			// obj_tex_reindex at 255.
			obj_tex_index        = new byte[MAX_OBJ_PER_TILESET];
			obj_tex_reindex      = new byte[MAX_OBJ_TEX_USED];
			
			for (i = 0; i < MAX_OBJ_PER_TILESET; i++)
				obj_tex_index[i] = 0;
			
			for (i = 0; i < MAX_OBJ_TEX_USED; i++)
				obj_tex_reindex[i] = 255;

			k = 0;
			for (j = 0; j < 30; j++)
			{
				for (i = 0; i < tileset_num[j]; i++)
				{
					m = -1;
					// Linear search of the k numbers found so far; setting l = k ends the search
					// on a match.
					for (l = 0; l < k; l++)
					{
						if (obj_tex_index[l] == tileset_tex[j*30+i] )
						{
							m = l;
							l = k;
						}
					}
					if (m == -1)
					{
						obj_tex_index[k] = tileset_tex[j*30+i];
						obj_tex_reindex[ tileset_tex[j*30+i] ] = (byte) (k);
						k++;
						// After 16 distinct textures, k is held at 15, so each further new texture
						// takes slot 15, and the texture that was there keeps only its reindex
						// entry.
						if (k == MAX_OBJ_PER_TILESET)
						{
							print ("***ERROR*** zuviele unterschiedliche texturen in den tilesets gefunden!!");
							k = 15;
						}
					}
				}
			}

			Debug.Log("OBJ_TEX_NUM nach Tile-Sets = " + obj_tex_num);

			// Every sub-entry of chunks 1164 and above is decoded, in index order.
			for (i = 0; i < idx_max; i++)
			{
				if (idx_cid[i] >= 1164 && idx_num[i] > 0)
				{
					j = idx_adr[i];
					obj_tex[obj_tex_num] = extract_bitmap(j, ref resobj);
					obj_tex_sx[obj_tex_num] = extract_bitmap_sizex;
					obj_tex_sy[obj_tex_num] = extract_bitmap_sizey;
					obj_tex_chunkid[obj_tex_num] = idx_cid[i];
					obj_tex_chunkentry[obj_tex_num] = idx_num[i];
					obj_tex_num++;
				}
			}

			Debug.Log("OBJ_TEX_NUM nach Objekt+Effekt-Texturen = " + obj_tex_num);

			for (i = 0; i < idx_max; i++)
			{
				// ab hier sind's nur noch Direktlumpens !
				if (idx_cid[i] >= 800 && idx_cid[i] < 880 && idx_num[i] == 1)
				{
					// k counts bitmaps within the directory. l starts at 16 and is lowered to the
					// chunk's own count after the first bitmap. Example: a count of 3 decodes
					// bitmaps 0, 1 and 2.
					k = 0;
					l = MAX_OBJ_PER_TILESET;
					while (k < l)
					{
						// Each directory chunk is read at the address of its first sub-entry,
						// where the bitmap count and offset table sit.
						obj_tex[obj_tex_num] = extract_dirbitmap(idx_adr[i], ref resobj, k);
						
						// null means the count was outside 1 to 16. k = 99 ends the loop, and
						// obj_tex_num is not raised, so the slot is reused.
						if(obj_tex[obj_tex_num] == null)
						{
							k = 99;
						}
						else
						{
							obj_tex_sx[obj_tex_num] = extract_bitmap_sizex;
							obj_tex_sy[obj_tex_num] = extract_bitmap_sizey;
							obj_tex_chunkid[obj_tex_num] = idx_cid[i];
							obj_tex_chunkentry[obj_tex_num] = k;
							obj_tex_num++;
							
							// the first bitmap tells how many bitmaps the chunk holds
							if (k == 0) 
							{
								l = extract_bitmap_anz;
							}
							k++;
						}
					}
				}
			}
			
			// Total number of decoded textures; obj_tex entries at and beyond this index stay
			// null.
			MAX_OBJ_TEX_TOTAL_MAX_USED = obj_tex_num;

			Debug.Log("Anzahl aus RESDMOBJ/RESTNOBJ gelesener Texturen: " + MAX_OBJ_TEX_TOTAL_MAX_USED);
			
			#endregion
		}
		
		using (BinaryReader binReader = new BinaryReader(File.Open(TN_Menu.HELM_RES, FileMode.Open, FileAccess.Read)))
		{
			reshelm = new byte[binReader.BaseStream.Length];
			binReader.Read(reshelm, 0, (int)binReader.BaseStream.Length);
			
			// und parsen
			parse_res(ref reshelm);
			
			// For each wanted chunk id, every matching sub-entry is decoded and the last one is
			// kept; if none matches, the entry stays null with size 0.
			helm_tex = new Color32[helm_tex_anzahl][];
			helm_tex_sx = new int[helm_tex_anzahl];
			helm_tex_sy = new int[helm_tex_anzahl];
			for (j = 0; j < helm_tex_anzahl; j++)
			{
				for (i = 0; i < idx_max; i++)
				{
					if (idx_cid[i] == helm_tex_gesucht[j] && idx_num[i] > 0)
					{
						k = idx_adr[i];
						helm_tex[j] = extract_bitmap(k, ref reshelm);
						helm_tex_sx[j] = extract_bitmap_sizex;
						helm_tex_sy[j] = extract_bitmap_sizey;
					}
				}
			}

			for (j = 0; j < helm_tex_anzahl; j++)
			{
				for (i = 0; i < helm_tex_sy[j]; i++)
				{
					for (l = 0; l < helm_tex_sx[j]; l++)
					{
						k = i*helm_tex_sx[j]+l;
						// Colour (2, 2, 39) is the transparency key. The loops run over each
						// bitmap's own size, so a missing bitmap is skipped.
						if (helm_tex[j][k].r == 2 && helm_tex[j][k].g == 2 && helm_tex[j][k].b == 39)
						{
							helm_tex[j][k].a = 0;
						}
					}
				}
			}
		}

		using (BinaryReader binReader = new BinaryReader(File.Open(TN_Menu.HLMTX_RES, FileMode.Open, FileAccess.Read)))
		{
			reshlmtx = new byte[binReader.BaseStream.Length];
			binReader.Read(reshlmtx, 0, (int)binReader.BaseStream.Length);
			
			// und parsen
			parse_res(ref reshlmtx);
			
			// Overlay bitmap for chunk 750; the last matching sub-entry is kept.
			hlmtx_tex = new Color32[hlmtx_tex_anzahl][];
			hlmtx_tex_sx = new int[hlmtx_tex_anzahl];
			hlmtx_tex_sy = new int[hlmtx_tex_anzahl];
			for (j = 0; j < hlmtx_tex_anzahl; j++)
			{
				for (i = 0; i < idx_max; i++)
				{
					if (idx_cid[i] == hlmtx_tex_gesucht[j] && idx_num[i] > 0)
					{
						k = idx_adr[i];
						hlmtx_tex[j] = extract_bitmap(k, ref reshlmtx);
						hlmtx_tex_sx[j] = extract_bitmap_sizex;
						hlmtx_tex_sy[j] = extract_bitmap_sizey;
					}
				}
			}
			// Starts all opaque black; rows 400 to 511 keep this.
			hlmtx_orig = new Color[512*512];
			
			for (j = 0; j < 512; j++)
			{
				for (i = 0; i < 512; i++)
				{
					hlmtx_orig[j*512+i] = Color.black;
				}
			}
			
			for (j = 0; j < 400; j++)
			{
				for (i = 0; i < 512; i++)
				{
					// Stretches 320 source columns to 512 by a factor of 1.6 with linear blending,
					// clamping the right sample at column 319; the source is read as 320 wide by
					// 400 rows. Example: i = 100 gives posx 62.5, so columns 62 and 63 are mixed
					// half and half.
					float posx = (float)i/1.6f;
					int pos0 = (int) posx;
					int pos1 = pos0+1;
					if (pos1 > 319) pos1 = 319;
					float dif = posx - pos0;
					Color from = hlmtx_tex[0][pos0+j*320];
					Color to = hlmtx_tex[0][pos1+j*320];
					hlmtx_orig[j*512+i] = to*dif+from*(1.0f-dif);
					// The mask lookup uses twice the source column and a flipped row (399 - j).
					if (hlmtx_mask.GetPixel(pos0*2, 399-j).r < 0.5f)
					{
						hlmtx_orig[j*512+i].r = 0.0f;
						hlmtx_orig[j*512+i].g = 0.0f;
						hlmtx_orig[j*512+i].b = 0.0f;
						hlmtx_orig[j*512+i].a = 0.0f;
					}
				}
			}
			// Swaps rows j and 511 - j for the top half, flipping the whole 512-row image, so the
			// black filler rows end up at the top.
			for (j = 0; j < 256; j++)
			{
				for (i = 0; i < 512; i++)
				{
					Color buff1 = hlmtx_orig[(511-j)*512+i];
					Color buff2 = hlmtx_orig[j*512+i];
					hlmtx_orig[(511-j)*512+i] = buff2;
					hlmtx_orig[j*512+i] = buff1;
				}
			}
		}
		using (BinaryReader binReader = new BinaryReader(File.Open(TN_Menu.GAME_RES, FileMode.Open, FileAccess.Read)))
		{
			resfont = new byte[binReader.BaseStream.Length];
			binReader.Read(resfont, 0, (int)binReader.BaseStream.Length);

			// und parsen
			parse_res(ref resfont);

			// fonts einlesen
			tncharxoff = new int[9, 97];

			// Room for 9 fonts, each up to 40 rows of 1986 pixels.
			tnfonts    = new Color32[9,  1986*40];
			tnbitmapwidth = new int[9];
			tnbitmapheight = new int[9];
			for (k = 0; k < 9; k++)
			{
				for (i = 0; i < idx_max; i++)
				{
					// Font k is the whole chunk 353 + k. In its header, a at +0 selects 1-bit (0)
					// or 8-bit pixels; b is at +36; e at +72 is the offset of the x-offset table;
					// g at +76 is the offset of the pixel data; h at +80 is the bytes per row; and
					// y at +82 is the row count. e and g are relative to the chunk start.
					if (idx_cid[i] == 353+k && idx_num[i] == 0)
					{
						int a;
						a = read_short(idx_adr[i], ref resfont);
						int b = read_short(idx_adr[i]+36, ref resfont);
						int c = read_short(idx_adr[i]+38, ref resfont);
						int e = read_int(idx_adr[i]+72, ref resfont);
						int g = read_int(idx_adr[i]+76, ref resfont);
						int h = read_short(idx_adr[i]+80, ref resfont);
						int y = read_short(idx_adr[i]+82, ref resfont);
						int xoff_skip = 0;
						// When b is 0, the x-offset table starts 64 bytes later.
						if (b == 0)
						{
							xoff_skip = 64;
						}

						for (j = 0; j < 97; j++)
						{
							tncharxoff[k, j] = read_short(idx_adr[i]+e+xoff_skip+j*2, ref resfont);
						}

						if (a == 0)
						{
							f.r = 0;
							f.g = 0;
							f.b = 0;
							f.a = 0;
							// Clears the rows in use to transparent before pixels are set.
							for (j = 0; j < y*1986; j++)
							{
								tnfonts[k,j] = f;
							}

							tnbitmapwidth[k] = 1986;
							tnbitmapheight[k] = y;

							f.r = 255;
							f.g = 255;
							f.b = 255;
							f.a = 255;
	
							// 1-bit font: each byte gives eight pixels, highest bit leftmost, and
							// set pixels become opaque white. Example: byte 0xA0 at column m sets
							// pixels 8m and 8m + 2. h*8 must not exceed 1986.
							for (j = 0; j < y; j++)
							{
								for (m = 0; m < h; m++)
								{
									l = resfont[idx_adr[i]+g+j*h+m];
									if ((l & 128) >0)
									{
										tnfonts[k,j*1986+m*8] =f;
									}
									if ((l & 64) >0)
									{
										tnfonts[k,j*1986+m*8+1] =f;
									}
									if ((l & 32) >0)
									{
										tnfonts[k,j*1986+m*8+2] =f;
									}
									if ((l & 16) >0)
									{
										tnfonts[k,j*1986+m*8+3] =f;
									}
									if ((l & 8) >0)
									{
										tnfonts[k,j*1986+m*8+4] =f;
									}
									if ((l & 4) >0)
									{
										tnfonts[k,j*1986+m*8+5] =f;
									}
									if ((l & 2) >0)
									{
										tnfonts[k,j*1986+m*8+6] =f;
									}
									if ((l & 1) >0)
									{
										tnfonts[k,j*1986+m*8+7] =f;
									}
								}
							}
						}
						else
						{
							// 8-bit font: each byte is one pixel. Values 244 to 249, 251 and 255
							// map to fixed grey levels and every other value to black; all pixels
							// are opaque.
							tnbitmapwidth[k] = 1986;
							tnbitmapheight[k] = y;
							Color32 GreyColor = new Color32(0, 0, 0, 255);
							for (j = 0; j < y; j++)
							{
								for (m = 0; m < h; m++)
								{
									l = resfont[idx_adr[i]+g+j*h+m];
									GreyColor.r = 0;
									if(l == 244)
									{
										GreyColor.r = 172;
									}
									if(l == 245)
									{
										GreyColor.r = 142;
									}
									if(l == 246)
									{
										GreyColor.r = 122;
									}
									if(l == 247)
									{
										GreyColor.r = 88;
									}
									if(l == 248)
									{
										GreyColor.r = 48;
									}
									if(l == 249)
									{
										GreyColor.r = 32;
									}
									if(l == 251)
									{
										GreyColor.r = 96;
									}
									if(l == 255)
									{
										GreyColor.r = 255;
									}
									GreyColor.g = GreyColor.r;
									GreyColor.b = GreyColor.r;
									tnfonts[k, j*1986+m] = GreyColor;
								}
							}
						}
					}
				}
			}
		}
		
		using (BinaryReader binReader = new BinaryReader(File.Open(TN_Menu.SOUND_RES, FileMode.Open, FileAccess.Read)))
		{
			ressnd    = new byte[binReader.BaseStream.Length];
			binReader.Read(ressnd, 0, (int)binReader.BaseStream.Length);

			// und parsen
			parse_res(ref ressnd);

			// sounds einlesen
			tn_sounds = new float[MAX_SOUNDS][];
			tn_sounds_length = new int[MAX_SOUNDS];
			tn_sounds_samplerate = new int[MAX_SOUNDS];

			// Loads one sound per slot until the first 0 in the demo list; when
			// MENURES.RES_AVAIL[4] is 1, the full list supplies the id for the same slot.
			for (int soundnummer = 0; tn_sound_idx_demo[soundnummer] > 0; soundnummer++)
			{
				if(MENURES.RES_AVAIL[4] == 1)
				{
					l = find_chunkid(tn_sound_idx_full[soundnummer]);
				}
				else
				{
					l = find_chunkid(tn_sound_idx_demo[soundnummer]);
				}
				o = idx_adr[l];

				// The sample count is big-endian at +28 and +29, unlike the rest of the file;
				// bytes 01 F4 give 500 samples.
				tn_sounds_length[soundnummer] = ressnd[o+28]*256+ressnd[o+29];
				tn_sounds[soundnummer] = new float[tn_sounds_length[soundnummer]];
				// The rate comes from a one-byte time constant as 1000000 / (256 - value), so 156
				// gives 10000 Hz.
				tn_sounds_samplerate[soundnummer] = 1000000 / (256 - ressnd[o+30]);
				// Samples start at +32 as unsigned 8-bit values centred on 128 and become (value -
				// 128) / 128: 0 gives -1, 128 gives 0 and 255 gives 0.992.
				for (i = 0; i < tn_sounds_length[soundnummer]; i++)
					tn_sounds[soundnummer][i] = (ressnd[o+32+i]-128)/128.0f;
			}
		}
		// Looks up the VR controller objects by name. For each one found, it keeps its
		// SteamVR_TrackedController and hides its child named Model; a controller not found leaves
		// its reference null.
		PlayerMovement.controller_left = GameObject.Find("Controller left");
		PlayerMovement.contr_left = false;
		if (PlayerMovement.controller_left != null) {
			PlayerMovement.VR_contr_left = PlayerMovement.controller_left.GetComponent<SteamVR_TrackedController>();
			PlayerMovement.controller_left.transform.Find("Model").gameObject.SetActive(false);
		}
		PlayerMovement.controller_right = GameObject.Find("Controller right");
		PlayerMovement.contr_right = false;
		if (PlayerMovement.controller_right != null) {
			PlayerMovement.VR_contr_right = PlayerMovement.controller_right.GetComponent<SteamVR_TrackedController>();
			PlayerMovement.controller_right.transform.Find("Model").gameObject.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// Each frame, VR_Mode is set from whether an XR device is present.
		if (UnityEngine.XR.XRDevice.isPresent) {
			TN_Menu.VR_Mode = true;
		} else {
			TN_Menu.VR_Mode = false;
		}

		// contr_left and contr_right follow whether each controller object is active; a controller
		// that was never found keeps its flag false.
		if (PlayerMovement.controller_left) {
			if(PlayerMovement.controller_left.activeSelf)
				PlayerMovement.contr_left = true;
			else
				PlayerMovement.contr_left = false;
		}
		if (PlayerMovement.controller_right) {
			if(PlayerMovement.controller_right.activeSelf)
				PlayerMovement.contr_right = true;
			else
				PlayerMovement.contr_right = false;
		}
		// xbox_contr is true exactly when neither VR controller is active.
		if (PlayerMovement.contr_left == false && PlayerMovement.contr_right == false) {
			PlayerMovement.xbox_contr = true;
		} else {
			PlayerMovement.xbox_contr = false;
		}
	}
}
