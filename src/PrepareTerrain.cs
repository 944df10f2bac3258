/*
 * Builds a planet's terrain once at startup, then animates its water every frame. Awake packs 64
 * terrain tiles from RES.texplanetA into a padded 8x8 atlas. It copies that atlas into the four
 * quadrants of a 2048x2048 texture, stamps crossing overlays onto three of the quadrants, and
 * fills the mip chain by hand. It then cuts the 1025x1025 height grid in RES.terrain_high into
 * 16x16 chunk meshes of 64x64 cells, and gives a water shader to every chunk that contains a water
 * cell. Awake also unpacks a water atlas into 64 frames; LateUpdate relies on those arrays to
 * cycle the frames and to push PrepareSky's offset into water materials. READ_HIGH samples the
 * same height grid bilinearly.
 */
using UnityEngine;

public class PrepareTerrain : MonoBehaviour
{
    /// <summary>
    /// Inspector-assigned texture, bound as _SkyOff on water materials when TN_Menu.WasserModus is
    /// 1.
    /// </summary>
    public Texture2D rauschen_tex;
    /// <summary>
    /// Inspector-assigned texture, bound as _SkyTex on water materials when RES.Planet is 4.
    /// </summary>
    public Texture2D nightsky_tex;
    
    /// <summary>
    /// Frame counter for the water animation. Awake resets it to 0 at its end, and LateUpdate
    /// advances it only in water modes 2 and 3.
    /// </summary>
    private int wasseranimstate;

	/// <summary>
	/// Bilinearly interpolates the terrain height at world position (x, z) from RES.terrain_high.
	/// Grid points lie 6 units apart; x picks the row (stride 1025) and z picks the column, the
	/// same layout Awake uses for vertices. Example: x = 9, z = 3 gives row 1, column 0 and both
	/// fractions 0.5, so the result is the mean of the four surrounding heights. x/6 and z/6 must
	/// lie in 0 up to below 1024 so that the +1 neighbours stay inside the grid Awake reads.
	/// </summary>
	public static float READ_HIGH(float x, float z)
	{
		// The cell index is the integer part of coordinate / 6, since cells are 6 world units
		// wide.
		float zfs = (z / 6.0f);
		float xfs = (x / 6.0f);
		// The int cast truncates, which equals floor for the non-negative inputs the grid allows.
		int zis = (int)zfs;
		int xis = (int)xfs;
		
		// Keeps only the position inside the cell, 0 up to below 1, as the blend weight.
		zfs = zfs - zis;
		xfs = xfs - xis;
		

        // The four corners of the cell: y1 is the next row, y2 the next column, y3 both.
        float y0 = RES.terrain_high[zis + xis * 1025];
        float y1 = RES.terrain_high[zis + (xis + 1) * 1025];
        float y2 = RES.terrain_high[(zis + 1) + xis * 1025];
        float y3 = RES.terrain_high[(zis + 1) + (xis + 1) * 1025];

        // Blends along z first (y0 with y2, y1 with y3), then blends those two results along x.
        return (1.0f - xfs) * ((1.0f - zfs) * y0 + zfs * y2) + xfs * ((1.0f - zfs) * y1 + zfs * y3);

	}
	
	// ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** //
	//
	// Wird nur 1 mal aufgerufen:
	// - Setup Terrain
	
	private GameObject[] GO_terrainA;

    /// <summary>
    /// Chunk meshes in 256 = 16x16 slots indexed ci + CHUNKSTEP * cn. ci steps along the grid
    /// column (world z) and cn along the row (world x).
    /// </summary>
    public static Mesh[] ME_terrainA;
    /// <summary>
    /// Each chunk's UV array, kept next to its mesh. Unity's Mesh.uv setter copies the data, so
    /// edits here reach a mesh only when assigned back to it.
    /// </summary>
    public static Vector2[][] ME_terrainA_UV;

	/// <summary>
	/// 1 if the chunk in that slot contains at least one water cell, else 0. LateUpdate touches
	/// only chunks with a positive flag.
	/// </summary>
	private int[] SH_terrainA;
	
	
	/// <summary>
	/// Cells per chunk side and also the texel width of one atlas tile; each cell maps one whole
	/// tile.
	/// </summary>
	public const int CHUNKSIZE = 64;
	/// <summary>
	/// Chunks per side of the terrain: 16 x 64 = 1024 cells, so each grid row holds 1025 height
	/// samples.
	/// </summary>
	public const int CHUNKSTEP = 16;
	/// <summary>
	/// Width of the padding band around each tile in the atlas: 32 texels on each side of a
	/// 64-texel core, giving 128-texel slots.
	/// </summary>
	public const int HALFCHUNKSIZE = CHUNKSIZE/2;
	public const int HALFCHUNKSTEP = CHUNKSTEP/2;
	
	/// <summary>
	/// Shared land material; only simple-triangulation chunks are assigned it.
	/// </summary>
	private Material TerrainMaterial;
    /// <summary>
    /// Shared water material; only simple-triangulation water chunks are assigned it.
    /// </summary>
    private Material TerrainWasserMaterial;
	
	/// <summary>
	/// 2048x2048 mipmapped atlas that every terrain material samples.
	/// </summary>
	private Texture2D map_tex;
	/// <summary>
	/// Level-0 pixels of map_tex: the padded atlas repeated in four quadrants, three of them with
	/// overlays.
	/// </summary>
	private Color32[] map_tex_orig_full;
	/// <summary>
	/// 1024x1024 padded atlas of the 64 base tiles, before it is copied into the quadrants.
	/// </summary>
	private Color32[] map_tex_orig;
	private Texture2D map_tex1;
	/// <summary>
	/// Mip levels 1 to 7. Each is built by 2x2 box filtering of the previous level and is half its
	/// size.
	/// </summary>
	private Color32[] map_tex1_orig;
	private Texture2D map_tex2;
	private Color32[] map_tex2_orig;
	private Texture2D map_tex3;
	private Color32[] map_tex3_orig;
	private Texture2D map_tex4;
	private Color32[] map_tex4_orig;
	private Texture2D map_tex5;
	private Color32[] map_tex5_orig;
	private Texture2D map_tex6;
	private Color32[] map_tex6_orig;
	private Texture2D map_tex7;
	private Color32[] map_tex7_orig;
	
	private Texture2D map_tex8;
	/// <summary>
	/// Mip levels 8 to 10 (8x8, 4x4 and 2x2), filled with a flat grey instead of filtered texels.
	/// </summary>
	private Color32[] map_tex8_orig;
	private Texture2D map_tex9;
	private Color32[] map_tex9_orig;
	private Texture2D map_tex10;
	private Color32[] map_tex10_orig;

	private int LOD_A_LAST_A;
	private int LOD_A_LAST_B;
	private int LOD_A_LAST_C;
	private int LOD_A_LAST_D;

	/// <summary>
	/// 2048x2048 atlas holding 64 water frames in an 8x8 grid of 256x256 blocks. Awake reads it
	/// with GetPixel, so it must be readable.
	/// </summary>
	public Texture2D WasserTexturAllInOne;
	/// <summary>
	/// The 64 water frames unpacked, each 256x256 in row-major order, ready for SetPixels32.
	/// </summary>
	private static Color32[][] WasserAllConverted;
	/// <summary>
	/// Texture showing the current water frame; water materials bind it as _SkyOff in modes 2 and
	/// 3.
	/// </summary>
	private static Texture2D WasserCurrent;
	
	
    /// <summary>
    /// Runs the setup in order: atlas tiles, quadrant copy with overlays, mip levels, texture
    /// upload, shared materials, chunk meshes, then water frames. Each later step reads fields or
    /// locals filled by an earlier one.
    /// </summary>
    private void Awake()
    {
	    int x0, z1, i, j, jchunk = 0, schunk = 0;
        int xc, zc, k, hs, ci, cn, xs1, xs2, xs3, zs0, zs1, zs2, zs3;
        int wasser;
        
        // One slot per chunk in the 16x16 grid.
        ME_terrainA = new Mesh[256];
        ME_terrainA_UV = new Vector2[256][];
        GO_terrainA = new GameObject[256];
        SH_terrainA = new int[256];
        
		Vector3[] ME_Vertices = null;
		Color32[] ME_Colors = null;
		int[] ME_Triangles = null;
		
		// Vertex, colour and index buffers are shared by all chunks and overwritten for each
		// chunk; this works because the Mesh setters copy them. Simple mode needs 4 vertices and 6
		// indices per cell, fan mode 5 and 12. Even the fan case uses 5 x 4096 = 20480 vertices
		// per chunk, below the 65535 limit of 16-bit indices.
		if (TN_Menu.Terrain_Simple_Triangulation)
        {
            ME_Vertices = new Vector3[4 * CHUNKSIZE * CHUNKSIZE];
            ME_Colors = new Color32[4 * CHUNKSIZE * CHUNKSIZE];
            ME_Triangles = new int[6 * CHUNKSIZE * CHUNKSIZE];
        }
        else
        {
            ME_Vertices = new Vector3[5 * CHUNKSIZE * CHUNKSIZE];
            ME_Colors = new Color32[5 * CHUNKSIZE * CHUNKSIZE];
            ME_Triangles = new int[12 * CHUNKSIZE * CHUNKSIZE];
        }

        // Holds ci and cn as one hex digit each for the chunk names.
        char[] chunk_digits = { (char)0, (char)0 };
        Color32 texel;
        texel.r = 255; texel.g = 128;texel.b = 128; texel.a = 255;

        Vector2 t00, t10, t11, t01, tmid;
        
        // Corner UVs handed to the cell's vertices. They persist from cell to cell, so a rotation
        // value outside 0..3 keeps the previous cell's UVs.
        Vector2 uv_A;
        uv_A.x = 0.0f;
        uv_A.y = 0.0f;
        Vector2 uv_B = uv_A;
        Vector2 uv_C = uv_A;
        Vector2 uv_D = uv_A;
        Vector2 uv_E = uv_A;
        

        // Create map_tex_orig...
		map_tex_orig = new Color32[1024 * 1024];

        // For 64 textures - Create tiles for terrain
        // This tiles are only 64x64 texels - each single mesh can use the same UV's

        for (xc = 0; xc < CHUNKSIZE; xc++)
        {
			// Tile xc goes to column xc & 7 and row xc >> 3 of an 8x8 grid of 128x128 slots; for
			// example, tile 10 lands in slot column 2, row 1.
			zs0 = xc & 7;	// x tile - mod 8
			zs1 = xc >> 3;	// x tile - div 8
    		
			// Each source tile is 64 x 64 = 4096 texels in RES.texplanetA, stored row by row.
			hs = 4096 * xc;
			
			// Centres the tile core in its slot behind a 32-texel band; for tile 10 the core
			// starts at x = 288, y = 160.
			j = zs0 * CHUNKSIZE * 2 + HALFCHUNKSIZE;
			k = zs1 * CHUNKSIZE * 2 + HALFCHUNKSIZE;
			
			// Mitte
			for (zc = 0; zc < CHUNKSIZE; zc++)
			{
				for (i = 0; i < CHUNKSIZE; i++)
				{
					// Copies the 64x64 core texel for texel.
					map_tex_orig[j + i + 1024 * (k + zc)] = RES.texplanetA[hs + zc*CHUNKSIZE + i];
				}
			}

			// Lampengitter oben
			jchunk = 0;
			// The 32 rows above the core repeat the tile's first row. Sampling just outside the
			// core, by bilinear filtering or at lower mip levels, then returns the tile's own edge
			// colour.
			j = zs0 * CHUNKSIZE * 2 + HALFCHUNKSIZE;
			k = zs1 * CHUNKSIZE * 2;
			for (i = 0; i < CHUNKSIZE; i++)
			{
			    texel = RES.texplanetA[hs + jchunk*CHUNKSIZE + i];
				for (zc = 0; zc < HALFCHUNKSIZE; zc++)
				{
					map_tex_orig[j + i + 1024 * (k + zc)] = texel;                    
				}
			}

			// Lampengitter unten
			jchunk = CHUNKSIZE - 1;
			// The 32 rows below the core (slot rows 96 to 127) repeat the tile's last row.
			j = zs0*CHUNKSIZE*2 + HALFCHUNKSIZE;
			k = zs1*CHUNKSIZE*2 + CHUNKSIZE + HALFCHUNKSIZE;
			for (i = 0; i < CHUNKSIZE; i++)
			{
			    texel = RES.texplanetA[hs + jchunk*CHUNKSIZE + i];
				for (zc = 0; zc < HALFCHUNKSIZE; zc++)
				{
					map_tex_orig[j + i + 1024 * (k + zc)] = texel;
				}
			}

			// Lampengitter links
			schunk = 0;
			// The 32 columns left of the core repeat the tile's first column.
			j = zs0*CHUNKSIZE*2;
			k = zs1*CHUNKSIZE*2 + HALFCHUNKSIZE;
			for (zc = 0; zc < CHUNKSIZE; zc++)
			{
			    texel = RES.texplanetA[hs + zc * CHUNKSIZE + schunk];
				for (i = 0; i < HALFCHUNKSIZE; i++)
				{
					map_tex_orig[j + i + 1024 * (k + zc)] = texel;
				}
			}

			// Lampengitter rechts
			schunk = CHUNKSIZE - 1;
			// The 32 columns right of the core (slot columns 96 to 127) repeat the tile's last
			// column.
			j = zs0*CHUNKSIZE*2 + CHUNKSIZE + HALFCHUNKSIZE;
			k = zs1*CHUNKSIZE*2 + HALFCHUNKSIZE;
			for (zc = 0; zc < CHUNKSIZE; zc++)
			{
			    texel = RES.texplanetA[hs + zc * CHUNKSIZE + schunk];
				for (i = 0; i < HALFCHUNKSIZE; i++)
				{
					map_tex_orig[j + i + 1024 * (k + zc)] = texel;
				}
			}

			// Lampengitter oben/links
			schunk = 0; jchunk = 0;
			// Each 32x32 corner block is filled with the matching corner texel of the tile, which
			// closes the padding around the core.
			j = zs0 * CHUNKSIZE * 2;
			k = zs1 * CHUNKSIZE * 2;
		    texel = RES.texplanetA[hs + jchunk*CHUNKSIZE + schunk];
			for (zc = 0; zc < HALFCHUNKSIZE; zc++)
			{
				for (i = 0; i < HALFCHUNKSIZE; i++)
				{
					map_tex_orig[j + i + 1024 * (k + zc)] = texel;
				}
			}

			// Lampengitter oben/rechts
			schunk = CHUNKSIZE - 1; jchunk = 0;
			j = zs0 * CHUNKSIZE * 2 + CHUNKSIZE + HALFCHUNKSIZE;
			k = zs1 * CHUNKSIZE * 2;
		    texel = RES.texplanetA[hs + jchunk*CHUNKSIZE + schunk];
			for (zc = 0; zc < HALFCHUNKSIZE; zc++)
			{
				for (i = 0; i < HALFCHUNKSIZE; i++)
				{
					map_tex_orig[j + i + 1024 * (k + zc)] = texel;
				}
			}

			// Lampengitter unten/links
			schunk = 0; jchunk = CHUNKSIZE - 1;
			j = zs0 * CHUNKSIZE * 2;
			k = zs1 * CHUNKSIZE * 2 + CHUNKSIZE + HALFCHUNKSIZE;
		    texel = RES.texplanetA[hs + jchunk*CHUNKSIZE + schunk];
			for (zc = 0; zc < HALFCHUNKSIZE; zc++)
			{
				for (i = 0; i < HALFCHUNKSIZE; i++)
				{
					map_tex_orig[j + i + 1024 * (k + zc)] = texel;
				}
			}

			// Lampengitter unten/rechts
			schunk = CHUNKSIZE - 1; jchunk = CHUNKSIZE - 1;
			j = zs0 * CHUNKSIZE * 2 + CHUNKSIZE + HALFCHUNKSIZE;
			k = zs1 * CHUNKSIZE * 2 + CHUNKSIZE + HALFCHUNKSIZE;
		    texel = RES.texplanetA[hs + jchunk*CHUNKSIZE + schunk];
			for (zc = 0; zc < HALFCHUNKSIZE; zc++)
			{
				for (i = 0; i < HALFCHUNKSIZE; i++)
				{
					map_tex_orig[j + i + 1024 * (k + zc)] = texel;
				}
			}
        }

		// The atlas at twice the padded size; the true argument allocates the mip chain filled by
		// hand below.
		map_tex = new Texture2D(2048, 2048, TextureFormat.ARGB32, true);
		map_tex_orig_full = new Color32[2048 * 2048];

		// Copies the 1024x1024 atlas into all four 1024x1024 quadrants: unchanged, +1024 columns,
		// +1024 rows and columns, and +1024 rows.
		for (zc = 0; zc < 1024; zc++)
		{
			for (xc = 0; xc < 1024; xc++)
			{
				hs = xc + 1024 * zc;			
				texel = map_tex_orig[hs];
				
				j = xc + 2048 * zc;
                // +1024 moves to the same texel in the quadrant to the right.
                map_tex_orig_full[j].r = texel.r; map_tex_orig_full[j].g = texel.g; map_tex_orig_full[j].b = texel.b; map_tex_orig_full[j].a = texel.a; j+=1024;
                // Adding 2048 * 1024 moves down 1024 full rows, giving the diagonal quadrant.
                map_tex_orig_full[j].r = texel.r; map_tex_orig_full[j].g = texel.g; map_tex_orig_full[j].b = texel.b; map_tex_orig_full[j].a = texel.a; j+=2048*1024;
                // Resets to the original column, 1024 rows further, for the fourth quadrant.
                map_tex_orig_full[j].r = texel.r; map_tex_orig_full[j].g = texel.g; map_tex_orig_full[j].b = texel.b; map_tex_orig_full[j].a = texel.a; j = xc + 2048 * zc + 1024*1024 + 1024*1024;
                map_tex_orig_full[j].r = texel.r; map_tex_orig_full[j].g = texel.g; map_tex_orig_full[j].b = texel.b; map_tex_orig_full[j].a = texel.a;
            }
        }

		
        // Create a crossing/intersection texture
        
        j = 0;          // Only use the first 4 intersection textures
        // Collects up to four object textures whose RES.obj_tex_chunkid is 1164 and that are 64
        // texels wide. j counts the matches; the third one (j == 2) is counted but not drawn, so
        // three overlays land in three quadrants.
        for (k = 0; k < RES.obj_tex_num && j < 4; k++)
		{
			if (RES.obj_tex_chunkid[k] == 1164)
			{
				if (RES.obj_tex_sx[k] == CHUNKSIZE)
				{
					if (j != 2)
					{
	                    for (zc = 0; zc < RES.obj_tex_sy[k]; zc++)
	                    {
							for (xc = 0; xc < RES.obj_tex_sx[k]; xc++)
							{
								hs = xc + RES.obj_tex_sx[k] * zc;
								texel = RES.obj_tex[k][hs];
								// Stamps only texels with alpha above 128; the others leave the
								// base tile visible. The atlas alpha is never changed.
								if (texel.a > 128)
								{
									// Stamps each overlay texel onto all 64 tile cores of its
									// quadrant, at the same spot relative to each core.
									for (zs3 = 0; zs3 < 8; zs3++)
									{
										for (zs2 = 0; zs2 < 8; zs2++)
										{
											switch (j)
											{
												case 0:
												{
													// First overlay: columns +1024, rows unchanged.
													// Example: xc = 5, zc = 7, zs2 = 2, zs3 = 1 gives
													// column 1317, row 167.
													hs = (1024 + HALFCHUNKSIZE + zs2 * 128 + xc) + (HALFCHUNKSIZE + zs3 * 128 + zc) * 2048;
													break;
												}
					
												case 1:
												{
													// Second overlay: columns and rows both +1024.
													hs = (1024 + HALFCHUNKSIZE + zs2 * 128 + xc) + (1024 + HALFCHUNKSIZE + zs3 * 128 + zc) * 2048;
													break;
												}
					
												case 3:
												{
													// Fourth overlay: rows +1024, columns unchanged.
													hs = (HALFCHUNKSIZE + zs2 * 128 + xc) + (1024 + HALFCHUNKSIZE + zs3 * 128 + zc) * 2048;
													break;
												}
											}
		
											map_tex_orig_full[hs].r = texel.r; map_tex_orig_full[hs].g = texel.g;
											map_tex_orig_full[hs].b = texel.b;
										}
									}
								}
							}
						}
					}
					j++;
				}
			}
		}
		

		// 2048 => 1024
		map_tex1_orig = new Color32[1024 * 1024];
		Color32 c00, c01, c10, c11;
		byte c00_r, c00_g, c00_b, c00_a, c01_r, c01_g, c01_b, c01_a, c10_r, c10_g, c10_b, c10_a, c11_r, c11_g, c11_b, c11_a;
		
		byte zsr = 255, zsg = 255, zsb = 255;
		// Grey for the three smallest mip levels; the values used are 100, 100, 100.
		zsr = 100; zsg = 100; zsb = 100;
		
		// Averages each 2x2 block per channel with integer division; for example, red values 10,
		// 20, 30 and 41 sum to 101 and give 25. Slots are 128 texels wide and aligned, so every
		// texel down to level 7 averages texels from a single slot only.
		for (zc = 0; zc < 2048; zc += 2)
		{
			for (xc = 0; xc < 2048; xc += 2)
			{
				hs = xc + 2048 * zc;
				
				c00 = map_tex_orig_full[hs];
				c01 = map_tex_orig_full[hs+1];
				c10 = map_tex_orig_full[hs+2048];
				c11 = map_tex_orig_full[hs+1+2048];
				
				c00_r = c00.r; c01_r = c01.r; c10_r = c10.r; c11_r = c11.r;
				c00_g = c00.g; c01_g = c01.g; c10_g = c10.g; c11_g = c11.g;
				c00_b = c00.b; c01_b = c01.b; c10_b = c10.b; c11_b = c11.b;
				c00_a = c00.a; c01_a = c01.a; c10_a = c10.a; c11_a = c11.a;
				
				map_tex1_orig[(xc / 2) + (1024*(zc / 2))].r = (byte)((c00_r+c01_r+c10_r+c11_r)/4);
				map_tex1_orig[(xc / 2) + (1024*(zc / 2))].g = (byte)((c00_g+c01_g+c10_g+c11_g)/4);
				map_tex1_orig[(xc / 2) + (1024*(zc / 2))].b = (byte)((c00_b+c01_b+c10_b+c11_b)/4);
				map_tex1_orig[(xc / 2) + (1024*(zc / 2))].a = (byte)((c00_a+c01_a+c10_a+c11_a)/4);
			}
		}
		// 1024 => 512
		map_tex2_orig = new Color32[512 * 512];
		// Same 2x2 averaging step, 1024 to 512 texels per side.
		for (zc = 0; zc < 1024; zc += 2)
		{
			for (xc = 0; xc < 1024; xc += 2)
			{
				hs = xc + 1024 * zc;
				
				c00 = map_tex1_orig[hs];
				c01 = map_tex1_orig[hs+1];
				c10 = map_tex1_orig[hs+1024];
				c11 = map_tex1_orig[hs+1+1024];
				
				c00_r = c00.r; c01_r = c01.r; c10_r = c10.r; c11_r = c11.r;
				c00_g = c00.g; c01_g = c01.g; c10_g = c10.g; c11_g = c11.g;
				c00_b = c00.b; c01_b = c01.b; c10_b = c10.b; c11_b = c11.b;
				c00_a = c00.a; c01_a = c01.a; c10_a = c10.a; c11_a = c11.a;

				map_tex2_orig[(xc / 2) + (512*(zc / 2))].r = (byte)((c00_r+c01_r+c10_r+c11_r)/4);
				map_tex2_orig[(xc / 2) + (512*(zc / 2))].g = (byte)((c00_g+c01_g+c10_g+c11_g)/4);
				map_tex2_orig[(xc / 2) + (512*(zc / 2))].b = (byte)((c00_b+c01_b+c10_b+c11_b)/4);
				map_tex2_orig[(xc / 2) + (512*(zc / 2))].a = (byte)((c00_a+c01_a+c10_a+c11_a)/4);
			}
		}
		// 512 => 256
		map_tex3_orig = new Color32[256 * 256];
		for (zc = 0; zc < 512; zc += 2)
		{
			for (xc = 0; xc < 512; xc += 2)
			{
				hs = xc + 512 * zc;
				
				c00 = map_tex2_orig[hs];
				c01 = map_tex2_orig[hs+1];
				c10 = map_tex2_orig[hs+512];
				c11 = map_tex2_orig[hs+1+512];
				
				c00_r = c00.r; c01_r = c01.r; c10_r = c10.r; c11_r = c11.r;
				c00_g = c00.g; c01_g = c01.g; c10_g = c10.g; c11_g = c11.g;
				c00_b = c00.b; c01_b = c01.b; c10_b = c10.b; c11_b = c11.b;
				c00_a = c00.a; c01_a = c01.a; c10_a = c10.a; c11_a = c11.a;

				map_tex3_orig[(xc / 2) + (256*(zc / 2))].r = (byte)((c00_r+c01_r+c10_r+c11_r)/4);
				map_tex3_orig[(xc / 2) + (256*(zc / 2))].g = (byte)((c00_g+c01_g+c10_g+c11_g)/4);
				map_tex3_orig[(xc / 2) + (256*(zc / 2))].b = (byte)((c00_b+c01_b+c10_b+c11_b)/4);
				map_tex3_orig[(xc / 2) + (256*(zc / 2))].a = (byte)((c00_a+c01_a+c10_a+c11_a)/4);
			}
		}

		// 256 => 128
		map_tex4_orig = new Color32[128 * 128];
		
		// Same averaging step, 256 to 128.
		for (zc = 0; zc < 256; zc += 2)
		{
			for (xc = 0; xc < 256; xc += 2)
			{
				hs = xc + 256 * zc;
				
				c00 = map_tex3_orig[hs];
				c01 = map_tex3_orig[hs+1];
				c10 = map_tex3_orig[hs+256];
				c11 = map_tex3_orig[hs+1+256];
				
				c00_r = c00.r; c01_r = c01.r; c10_r = c10.r; c11_r = c11.r;
				c00_g = c00.g; c01_g = c01.g; c10_g = c10.g; c11_g = c11.g;
				c00_b = c00.b; c01_b = c01.b; c10_b = c10.b; c11_b = c11.b;
				c00_a = c00.a; c01_a = c01.a; c10_a = c10.a; c11_a = c11.a;

				map_tex4_orig[(xc / 2) + (128*(zc / 2))].r = (byte)((c00_r+c01_r+c10_r+c11_r)/4);
				map_tex4_orig[(xc / 2) + (128*(zc / 2))].g = (byte)((c00_g+c01_g+c10_g+c11_g)/4);
				map_tex4_orig[(xc / 2) + (128*(zc / 2))].b = (byte)((c00_b+c01_b+c10_b+c11_b)/4);
				map_tex4_orig[(xc / 2) + (128*(zc / 2))].a = (byte)((c00_a+c01_a+c10_a+c11_a)/4);
			}
		}

		// 128 => 64
		map_tex5_orig = new Color32[64 * 64];
		for (zc = 0; zc < 128; zc += 2)
		{
			for (xc = 0; xc < 128; xc += 2)
			{
				hs = xc + 128 * zc;
				
				c00 = map_tex4_orig[hs];
				c01 = map_tex4_orig[hs+1];
				c10 = map_tex4_orig[hs+128];
				c11 = map_tex4_orig[hs+1+128];
				
				c00_r = c00.r; c01_r = c01.r; c10_r = c10.r; c11_r = c11.r;
				c00_g = c00.g; c01_g = c01.g; c10_g = c10.g; c11_g = c11.g;
				c00_b = c00.b; c01_b = c01.b; c10_b = c10.b; c11_b = c11.b;
				c00_a = c00.a; c01_a = c01.a; c10_a = c10.a; c11_a = c11.a;

				map_tex5_orig[(xc / 2) + (64*(zc / 2))].r = (byte)((c00_r+c01_r+c10_r+c11_r)/4);
				map_tex5_orig[(xc / 2) + (64*(zc / 2))].g = (byte)((c00_g+c01_g+c10_g+c11_g)/4);
				map_tex5_orig[(xc / 2) + (64*(zc / 2))].b = (byte)((c00_b+c01_b+c10_b+c11_b)/4);
				map_tex5_orig[(xc / 2) + (64*(zc / 2))].a = (byte)((c00_a+c01_a+c10_a+c11_a)/4);
			}
		}

		// 64 => 32
		map_tex6_orig = new Color32[32 * 32];
		for (zc = 0; zc < 64; zc += 2)
		{
			for (xc = 0; xc < 64; xc += 2)
			{
				hs = xc + 64 * zc;
				
				c00 = map_tex5_orig[hs];
				c01 = map_tex5_orig[hs+1];
				c10 = map_tex5_orig[hs+64];
				c11 = map_tex5_orig[hs+1+64];
				
				c00_r = c00.r; c01_r = c01.r; c10_r = c10.r; c11_r = c11.r;
				c00_g = c00.g; c01_g = c01.g; c10_g = c10.g; c11_g = c11.g;
				c00_b = c00.b; c01_b = c01.b; c10_b = c10.b; c11_b = c11.b;
				c00_a = c00.a; c01_a = c01.a; c10_a = c10.a; c11_a = c11.a;

				map_tex6_orig[(xc / 2) + (32*(zc / 2))].r = (byte)((c00_r+c01_r+c10_r+c11_r)/4);
				map_tex6_orig[(xc / 2) + (32*(zc / 2))].g = (byte)((c00_g+c01_g+c10_g+c11_g)/4);
				map_tex6_orig[(xc / 2) + (32*(zc / 2))].b = (byte)((c00_b+c01_b+c10_b+c11_b)/4);
				map_tex6_orig[(xc / 2) + (32*(zc / 2))].a = (byte)((c00_a+c01_a+c10_a+c11_a)/4);
			}
		}

		// 32 => 16
		map_tex7_orig = new Color32[16 * 16];
		// Last filtered level, 32 to 16. Each of its texels now stands for exactly one 128x128
		// slot.
		for (zc = 0; zc < 32; zc += 2)
		{
			for (xc = 0; xc < 32; xc += 2)
			{
				hs = xc + 32 * zc;
				
				c00 = map_tex6_orig[hs];
				c01 = map_tex6_orig[hs+1];
				c10 = map_tex6_orig[hs+32];
				c11 = map_tex6_orig[hs+1+32];
				
				c00_r = c00.r; c01_r = c01.r; c10_r = c10.r; c11_r = c11.r;
				c00_g = c00.g; c01_g = c01.g; c10_g = c10.g; c11_g = c11.g;
				c00_b = c00.b; c01_b = c01.b; c10_b = c10.b; c11_b = c11.b;
				c00_a = c00.a; c01_a = c01.a; c10_a = c10.a; c11_a = c11.a;

				map_tex7_orig[(xc / 2) + (16*(zc / 2))].r = (byte)((c00_r+c01_r+c10_r+c11_r)/4);
				map_tex7_orig[(xc / 2) + (16*(zc / 2))].g = (byte)((c00_g+c01_g+c10_g+c11_g)/4);
				map_tex7_orig[(xc / 2) + (16*(zc / 2))].b = (byte)((c00_b+c01_b+c10_b+c11_b)/4);
				map_tex7_orig[(xc / 2) + (16*(zc / 2))].a = (byte)((c00_a+c01_a+c10_a+c11_a)/4);
			}
		}

		
		// Level 8 is 8x8 = 64 texels, hence CHUNKSIZE entries. Level 9 is 4x4 = CHUNKSTEP entries
		// and level 10 is 2x2 = 4.
		map_tex8_orig = new Color32[CHUNKSIZE];
		for (i = 0; i < CHUNKSIZE; i++)
		{
			map_tex8_orig[i].r = zsr;
			map_tex8_orig[i].g = zsg;
			map_tex8_orig[i].b = zsb;
			map_tex8_orig[i].a = 255;
		}
		map_tex9_orig = new Color32[CHUNKSTEP];
		for (i = 0; i < CHUNKSTEP; i++)
		{
			map_tex9_orig[i].r = zsr;
			map_tex9_orig[i].g = zsg;
			map_tex9_orig[i].b = zsb;
			map_tex9_orig[i].a = 255;
		}
		map_tex10_orig = new Color32[4];
		for (i = 0; i < 4; i++)
		{
			map_tex10_orig[i].r = zsr;
			map_tex10_orig[i].g = zsg;
			map_tex10_orig[i].b = zsb;
			map_tex10_orig[i].a = 255;
		}

		// The second argument is the mip level; each array's length must equal that level's texel
		// count.
		map_tex.SetPixels32(map_tex_orig_full, 0);
		map_tex.SetPixels32(map_tex1_orig, 1);
		map_tex.SetPixels32(map_tex2_orig, 2);
		map_tex.SetPixels32(map_tex3_orig, 3);
		map_tex.SetPixels32(map_tex4_orig, 4);
		map_tex.SetPixels32(map_tex5_orig, 5);
		map_tex.SetPixels32(map_tex6_orig, 6);
		map_tex.SetPixels32(map_tex7_orig, 7);
		
		map_tex.SetPixels32(map_tex8_orig, 8);
		map_tex.SetPixels32(map_tex9_orig, 9);
		map_tex.SetPixels32(map_tex10_orig, 10);
		
		// Repeat wrapping makes UVs outside 0..1 wrap around the atlas.
		map_tex.wrapMode = TextureWrapMode.Repeat;

        // Mode 2 maps to bilinear here as well, whereas LateUpdate gives the water texture
        // trilinear in that mode.
        if (TN_Menu.TEX_FILTER_MODE == 0) { map_tex.filterMode = FilterMode.Point; }
        if (TN_Menu.TEX_FILTER_MODE == 1) { map_tex.filterMode = FilterMode.Bilinear; }
        if (TN_Menu.TEX_FILTER_MODE == 2) { map_tex.filterMode = FilterMode.Bilinear; }

        // Apply(false) uploads without recalculating mipmaps, so the hand-built levels survive.
        map_tex.Apply(false);
		
		
		// Saves level 0 as a PNG, named after the planet number, relative to the working
		// directory.
		if (TN_Menu.Export_Textures)
		{
			byte[] bytes_PNG = map_tex.EncodeToPNG();
			System.IO.File.WriteAllBytes("export_Terrain_" + RES.Planet.ToString() + ".png", bytes_PNG);
		}


		// Prepare material for terrain
		
        TerrainMaterial = new Material(Shader.Find("Unlit/RMS_UnlitTexVC"));

        // Fog colour, start distance and length come from RES and are shared by land and water.
        TerrainMaterial.SetColor("_MyFogColor", RES.Fog_Color);
        TerrainMaterial.SetFloat("_MyFogStart", RES.Fog_Distance_Start);
        TerrainMaterial.SetFloat("_MyFogLength", RES.Fog_Distance_Length);

        // The atlas is bound both as mainTexture and under _MainTex.
        TerrainMaterial.mainTexture = map_tex;
        TerrainMaterial.SetTexture("_MainTex", map_tex);
		TerrainMaterial.color = Color.black;



        // Prepare material for blue water
        
        TerrainWasserMaterial = new Material(Shader.Find("Unlit/RMS_WaterTexAnim"));

        // Applies the same fog settings to the water material.
        TerrainWasserMaterial.SetColor("_MyFogColor", RES.Fog_Color);
        TerrainWasserMaterial.SetFloat("_MyFogStart", RES.Fog_Distance_Start);
        TerrainWasserMaterial.SetFloat("_MyFogLength", RES.Fog_Distance_Length);

        TerrainWasserMaterial.mainTexture = map_tex;
        TerrainWasserMaterial.SetTexture("_MainTex", map_tex);
        TerrainWasserMaterial.color = Color.black;
		
		
		// Planet 4 gets night variants for modes 0, 3 and 5 and uses the inspector night sky as
		// _SkyTex; other planets use RES.skytex. A WasserModus outside 0..5 keeps the shader the
		// material was created with.
		if (RES.Planet == 4)
		{
	        if (TN_Menu.WasserModus == 0) { TerrainWasserMaterial.shader = Shader.Find("Unlit/RMS_UnlitWaterTexPlainNight"); }
            if (TN_Menu.WasserModus == 1) { TerrainWasserMaterial.shader = Shader.Find("Unlit/RMS_UnlitWaterTexV1"); }
            if (TN_Menu.WasserModus == 2) { TerrainWasserMaterial.shader = Shader.Find("Unlit/RMS_UnlitWaterTex"); }
	        if (TN_Menu.WasserModus == 3) { TerrainWasserMaterial.shader = Shader.Find("Unlit/RMS_WaterTexAnimNight"); }	
	        if (TN_Menu.WasserModus == 4) { TerrainWasserMaterial.shader = Shader.Find("Unlit/RMS_UnlitWaterTexRetro"); }
	        if (TN_Menu.WasserModus == 5) { TerrainWasserMaterial.shader = Shader.Find("Unlit/RMS_UnlitWaterTexRetroV2Night"); }		
			TerrainWasserMaterial.SetTexture("_SkyTex", nightsky_tex);
		}
		else
		{
            if (TN_Menu.WasserModus == 0) { TerrainWasserMaterial.shader = Shader.Find("Unlit/RMS_UnlitTexVC"); }
            if (TN_Menu.WasserModus == 1) { TerrainWasserMaterial.shader = Shader.Find("Unlit/RMS_UnlitWaterTexV1"); }
            if (TN_Menu.WasserModus == 2) { TerrainWasserMaterial.shader = Shader.Find("Unlit/RMS_UnlitWaterTex"); }
	        if (TN_Menu.WasserModus == 3) { TerrainWasserMaterial.shader = Shader.Find("Unlit/RMS_WaterTexAnim"); }
	        if (TN_Menu.WasserModus == 4) { TerrainWasserMaterial.shader = Shader.Find("Unlit/RMS_UnlitWaterTexRetro"); }
	        if (TN_Menu.WasserModus == 5) { TerrainWasserMaterial.shader = Shader.Find("Unlit/RMS_UnlitWaterTexRetroV2"); }		
			TerrainWasserMaterial.SetTexture("_SkyTex", RES.skytex);
		}
		
        // _SkyOff gets the noise texture in mode 1 and the animated water frame in modes 2 and 3;
        // LateUpdate rebinds WasserCurrent on the water chunks each frame in modes 2 and 3.
        if (TN_Menu.WasserModus == 1) { TerrainWasserMaterial.SetTexture("_SkyOff", rauschen_tex); }
        if (TN_Menu.WasserModus == 2) { TerrainWasserMaterial.SetTexture("_SkyOff", WasserCurrent); }
        if (TN_Menu.WasserModus == 3) { TerrainWasserMaterial.SetTexture("_SkyOff", WasserCurrent); }

            // Sky offsets start at zero; LateUpdate overwrites them each frame on the water
            // chunks' materials.
            TerrainWasserMaterial.SetFloat("_MySkyHeight",PrepareSky.sky_heigth);
            TerrainWasserMaterial.SetFloat("_MySkyOFFX", 0.0f);
            TerrainWasserMaterial.SetFloat("_MySkyOFFY", 0.0f);


		// Quad path: 16x16 chunks of 64x64 cells with two triangles each. j restarts at 0 so that
		// the overlay cycle runs over blasted cells across all chunks in build order.
		if (TN_Menu.Terrain_Simple_Triangulation)
		{
		
		j = 0;
		zc = 0;
		for (cn = 0; cn < CHUNKSTEP; cn++)
		{
			for (ci = 0; ci < CHUNKSTEP; ci++)
			{
				// Create Mesh

                Mesh me = new Mesh();
				// Names encode ci then cn as one hex digit each; for example, ci = 11, cn = 2
				// gives ME_chunk_A_B2.
				if (ci < 10) { chunk_digits[0] = (char)('0' + ci); } else { chunk_digits[0] = (char)('A' + ci - 10); }
				if (cn < 10) { chunk_digits[1] = (char)('0' + cn); } else { chunk_digits[1] = (char)('A' + cn - 10); }
                me.name = "ME_chunk_A_" + chunk_digits[0] + chunk_digits[1];

				// A new UV array for each chunk, because it is kept in ME_terrainA_UV; the other
				// buffers are reused.
				Vector2[] ME_Uvs = new Vector2[4 * CHUNKSIZE * CHUNKSIZE];
				
				// The chunk becomes water as soon as one of its cells has a water tile type, and
				// only when RES.Planet_R is 0.
				wasser = 0;
				
				for (zs2 = 0; zs2 < CHUNKSIZE; zs2++)
				{
					for (xs2 = 0; xs2 < CHUNKSIZE; xs2++)
					{
						// Index of the cell's first corner in the 1025-wide height grid; ci and
						// xs2 step along the column, cn and zs2 along the row.
						i = ci * CHUNKSIZE + xs2 + ((cn * CHUNKSIZE + zs2) * 1025);
						
						// World position of that corner at 6 units per cell. xc goes into vertex z
						// and zc into vertex x, matching READ_HIGH.
						xc = (ci * CHUNKSIZE + xs2) * 6;
						zc = (cn * CHUNKSIZE + zs2) * 6;

						// Four vertices per cell, so cell (xs2, zs2) owns vertices 4 * (xs2 + 64 *
						// zs2) to +3.
						x0 = (xs2 + CHUNKSIZE * zs2) * 4;
						
						int typ = RES.terrain_tex[i];
						
						if (RES.Planet_R == 0)
						{
							// Tile types 0 to 3, 20 to 23 and 63 mark the cell, and therefore the
							// whole chunk, as water.
							if (typ == 0 || typ == 1 || typ == 2 || typ == 3 || typ == 20 || typ == 21 || typ == 22 || typ == 23 || typ == 63)
							{
								wasser = 1;
							}
						}
						
                        
                        // The tile type picks its atlas slot the same way the atlas was built:
                        // column typ & 7, row typ >> 3.
                        zs0 = typ & 7;      // x tile - mod 8
			            zs1 = typ >> 3;     // x tile - div 8
    		
			            // The UVs are laid out on a 16-step grid and then halved into the 2048
			            // atlas. t00.x = (2 * zs0 + 0.5) / 32 is texel 128 * zs0 + 32, the first
			            // core texel, and the span of 0.0625 halved covers 64 texels. For typ =
			            // 10, t00 = (0.140625, 0.078125), which is texel (288, 160).
			            t00.x = ((zs0 * 2) + 0.5f) / 16;    t10.x = t00.x + 0.0625f; t11.x = t00.x + 0.0625f; t01.x = t00.x;
			            t00.y = ((zs1 * 2) + 0.5f) / 16;    t10.y = t00.y; t11.y = t00.y + 0.0625f; t01.y = t00.y + 0.0625f;
			            t00.x *= 0.5f;
			            t00.y *= 0.5f;
			            t10.x *= 0.5f;
			            t10.y *= 0.5f;
			            t11.x *= 0.5f;
			            t11.y *= 0.5f;
			            t01.x *= 0.5f;
			            t01.y *= 0.5f;
			            
			            // Intersections
			            typ = RES.terrain_blasted[i];
			            
			            // Blasted cells take the same tile from an overlay quadrant, cycling
			            // through +0.5 in x, +0.5 in y, then both. These are the quadrants stamped
			            // by overlay cases 0, 3 and 1.
			            if (typ != 0)
			            {
			                if (j == 0) { t00.x += 0.5f; t10.x += 0.5f; t11.x += 0.5f; t01.x += 0.5f; }
			                if (j == 1) { t00.y += 0.5f; t10.y += 0.5f; t11.y += 0.5f; t01.y += 0.5f; }
			                if (j == 2) { t00.x += 0.5f; t10.x += 0.5f; t11.x += 0.5f; t01.x += 0.5f;
			                              t00.y += 0.5f; t10.y += 0.5f; t11.y += 0.5f; t01.y += 0.5f; }
			                
			                
			                j++; if (j == 3) { j = 0; }
			            }

		                // Fix Missing Mesh Rotation
                        
						typ = RES.terrain_tex_rot[i];
                        
                        // Each rotation step from 0 to 3 hands the corner UVs on by one vertex,
                        // turning the tile a quarter turn.
                        if (typ == 0)
                        {
                            uv_A = t00; uv_B = t10; uv_C = t11; uv_D = t01;
                        }
                        
                        if (typ == 1)
                        {
                            uv_A = t01; uv_B = t00; uv_C = t10; uv_D = t11;
                        }
                        
                        if (typ == 2)
                        {
                            uv_A = t11; uv_B = t01; uv_C = t00; uv_D = t10;
                        }
                        
                        if (typ == 3)
                        {
                            uv_A = t10; uv_B = t11; uv_C = t01; uv_D = t00;
                        }
                        
                        
                        // ... Fix Missing Mesh Rotation (END)
                        
                        

						typ = 0; k = i;
						// Vertex 0 sits at grid point i. Its height is read directly, with column
						// position in z and row position in x.
						ME_Vertices[x0 + typ].z = xc;
						ME_Vertices[x0 + typ].y = RES.terrain_high[k];
						ME_Vertices[x0 + typ].x = zc;
						ME_Uvs[x0 + typ] = uv_A;
						// Colour is the cell's tile colour from RES.texplanetG raised to the power
						// 2.2, and alpha is the corner's shadow treated the same way. For example,
						// shadow 128 becomes 255 * (128/255)^2.2 ≈ 55.97, stored as 55. All four
						// corners share the cell's colour, but each reads its own shadow.
						ME_Colors[x0 + typ].r = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].r / 255.0f, 2.2f));
						ME_Colors[x0 + typ].g = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].g / 255.0f, 2.2f));
						ME_Colors[x0 + typ].b = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].b / 255.0f, 2.2f));
						ME_Colors[x0 + typ].a = (byte)(255.0f * Mathf.Pow(RES.terrain_shadow[k] / 255.0f, 2.2f));
						
						// Vertex 1 is the next column, grid point i + 1.
						typ = 1; k = i + 1;
						ME_Vertices[x0 + typ].z = xc + 6;
						ME_Vertices[x0 + typ].y = RES.terrain_high[k];
						ME_Vertices[x0 + typ].x = zc;
						ME_Uvs[x0 + typ] = uv_B;
						ME_Colors[x0 + typ].r = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].r / 255.0f, 2.2f));
						ME_Colors[x0 + typ].g = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].g / 255.0f, 2.2f));
						ME_Colors[x0 + typ].b = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].b / 255.0f, 2.2f));
						ME_Colors[x0 + typ].a = (byte)(255.0f * Mathf.Pow(RES.terrain_shadow[k] / 255.0f, 2.2f));
						
						// Vertex 2 is the diagonal corner, next row and next column.
						typ = 2; k = i + 1 + 1025;
						ME_Vertices[x0 + typ].z = xc + 6;
						ME_Vertices[x0 + typ].y = RES.terrain_high[k];
						ME_Vertices[x0 + typ].x = zc + 6;
						ME_Uvs[x0 + typ] = uv_C;
						ME_Colors[x0 + typ].r = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].r / 255.0f, 2.2f));
						ME_Colors[x0 + typ].g = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].g / 255.0f, 2.2f));
						ME_Colors[x0 + typ].b = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].b / 255.0f, 2.2f));
						ME_Colors[x0 + typ].a = (byte)(255.0f * Mathf.Pow(RES.terrain_shadow[k] / 255.0f, 2.2f));
						
						// Vertex 3 is the next row, grid point i + 1025.
						typ = 3; k = i + 1025;
						ME_Vertices[x0 + typ].z = xc;
						ME_Vertices[x0 + typ].y = RES.terrain_high[k];
						ME_Vertices[x0 + typ].x = zc + 6;
						ME_Uvs[x0 + typ] = uv_D;
						ME_Colors[x0 + typ].r = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].r / 255.0f, 2.2f));
						ME_Colors[x0 + typ].g = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].g / 255.0f, 2.2f));
						ME_Colors[x0 + typ].b = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].b / 255.0f, 2.2f));
						ME_Colors[x0 + typ].a = (byte)(255.0f * Mathf.Pow(RES.terrain_shadow[k] / 255.0f, 2.2f));

						// Two triangles (0,1,3) and (1,2,3) split the quad along the diagonal from
						// vertex 1 to vertex 3; each cell has 6 indices.
						typ = 6 * (xs2 + CHUNKSIZE * zs2);
						ME_Triangles[typ] = x0;
						ME_Triangles[typ + 1] = x0 + 1;
						ME_Triangles[typ + 2] = x0 + 3;
						ME_Triangles[typ + 3] = x0 + 1;
						ME_Triangles[typ + 4] = x0 + 2;
						ME_Triangles[typ + 5] = x0 + 3;
					}
				}

                // The setters copy the shared buffers, so the next chunk may overwrite them. Cells
                // share no vertices, so normals come from each cell's own triangles.
                me.vertices = ME_Vertices;
                me.uv = ME_Uvs;
                me.colors32 = ME_Colors;
                me.triangles = ME_Triangles;
                me.RecalculateNormals();

                GameObject Go = new GameObject("GO_chunk_A_" + chunk_digits[0] + chunk_digits[1]);
                (Go.AddComponent(typeof(MeshFilter)) as MeshFilter).mesh = me;
				
				MeshRenderer renderer = Go.AddComponent(typeof(MeshRenderer)) as MeshRenderer;

                // Simple mode assigns the shared materials: one for all land chunks, one for all
                // water chunks.
                if (wasser == 1)
                {
                    renderer.material = TerrainWasserMaterial;
                }
                else
                {
                    renderer.material = TerrainMaterial;
                }

                // Stores the mesh, UVs, object and water flag in the same slot, which LateUpdate
                // and other users index by ci + 16 * cn.
                ME_terrainA_UV[ci + CHUNKSTEP * cn] = ME_Uvs;

                ME_terrainA[ci + CHUNKSTEP * cn] = me;
				GO_terrainA[ci + CHUNKSTEP * cn] = Go;
				SH_terrainA[ci + CHUNKSTEP * cn] = wasser;
			}
		}
		
		}
		else
		{
        // Fan path: the same chunk layout, but each cell has a fifth centre vertex and four
        // triangles. j restarts the overlay cycle as above.
        j = 0;
        zc = 0;
		for (cn = 0; cn < CHUNKSTEP; cn++)
		{
			for (ci = 0; ci < CHUNKSTEP; ci++)
			{
				// Create Mesh

                Mesh me = new Mesh();
				if (ci < 10) { chunk_digits[0] = (char)('0' + ci); } else { chunk_digits[0] = (char)('A' + ci - 10); }
				if (cn < 10) { chunk_digits[1] = (char)('0' + cn); } else { chunk_digits[1] = (char)('A' + cn - 10); }
                me.name = "ME_chunk_A_" + chunk_digits[0] + chunk_digits[1];

				Vector2[] ME_Uvs = new Vector2[5 * CHUNKSIZE * CHUNKSIZE];
				
				wasser = 0;

				for (zs2 = 0; zs2 < CHUNKSIZE; zs2++)
				{
					for (xs2 = 0; xs2 < CHUNKSIZE; xs2++)
					{
						i = ci * CHUNKSIZE + xs2 + (cn * CHUNKSIZE + zs2)*1025;
						
						xc = (ci * CHUNKSIZE + xs2) * 6;
						zc = (cn * CHUNKSIZE + zs2) * 6;
						// Five vertices per cell, so cell (xs2, zs2) owns vertices 5 * (xs2 + 64 *
						// zs2) to +4.
						z1 = (xs2 + CHUNKSIZE*zs2) * 5;
						
						int typ = RES.terrain_tex[i];
						
						if (RES.Planet_R == 0)
						{
							if (typ == 0 || typ == 1 || typ == 2 || typ == 3 || typ == 20 || typ == 21 || typ == 22 || typ == 23 || typ == 63)
							{
								wasser = 1;
							}
						}
						
                        
                        zs0 = typ & 7;      // x tile - mod 8
			            zs1 = typ >> 3;     // x tile - div 8
    		
			            t00.x = ((zs0 * 2) + 0.5f) / 16;    t10.x = t00.x + 0.0625f; t11.x = t00.x + 0.0625f; t01.x = t00.x;
			            t00.y = ((zs1 * 2) + 0.5f) / 16;    t10.y = t00.y; t11.y = t00.y + 0.0625f; t01.y = t00.y + 0.0625f;
			            // tmid is the centre of the tile core, 0.03125 (half a tile before
			            // halving) in from t00. It follows the overlay shift but needs no
			            // rotation, since a rotation leaves the centre in place.
			            tmid.x = t00.x + 0.03125f;
			            tmid.y = t00.y + 0.03125f;
			            t00.x *= 0.5f;
			            t00.y *= 0.5f;
			            t10.x *= 0.5f;
			            t10.y *= 0.5f;
			            t11.x *= 0.5f;
			            t11.y *= 0.5f;
			            t01.x *= 0.5f;
			            t01.y *= 0.5f;
			            tmid.x *= 0.5f;
			            tmid.y *= 0.5f;
			            
			            // Intersections
			            typ = RES.terrain_blasted[i];
			            
			            if (typ != 0)
			            {
			                if (j == 0) { t00.x += 0.5f; t10.x += 0.5f; t11.x += 0.5f; t01.x += 0.5f; tmid.x += 0.5f; }
			                if (j == 1) { t00.y += 0.5f; t10.y += 0.5f; t11.y += 0.5f; t01.y += 0.5f; tmid.y += 0.5f; }
			                if (j == 2) { t00.x += 0.5f; t10.x += 0.5f; t11.x += 0.5f; t01.x += 0.5f;
			                              t00.y += 0.5f; t10.y += 0.5f; t11.y += 0.5f; t01.y += 0.5f; tmid.x += 0.5f; tmid.y += 0.5f; }
			                
			                
			                j++; if (j == 3) { j = 0; }
			            }

		                // Fix Missing Mesh Rotation
                        
						typ = RES.terrain_tex_rot[i];
                        
                        if (typ == 0)
                        {
                            uv_A = t00; uv_B = t10; uv_C = t11; uv_D = t01;
                        }
                        
                        if (typ == 1)
                        {
                            uv_A = t01; uv_B = t00; uv_C = t10; uv_D = t11;
                        }
                        
                        if (typ == 2)
                        {
                            uv_A = t11; uv_B = t01; uv_C = t00; uv_D = t10;
                        }
                        
                        if (typ == 3)
                        {
                            uv_A = t10; uv_B = t11; uv_C = t01; uv_D = t00;
                        }
                        
                        
                        // ... Fix Missing Mesh Rotation (END)
                        
                        uv_E = tmid;
                        
                        // Running sums over the four corners, used for the centre vertex.
                        float sum_height = 0, sum_r = 0, sum_g = 0, sum_b = 0, sum_shadow = 0;
                        

						typ = 0; k = i;
						ME_Vertices[z1 + typ].z = xc;
						ME_Vertices[z1 + typ].y = RES.terrain_high[k];
						ME_Vertices[z1 + typ].x = zc;
						ME_Uvs[z1 + typ] = uv_A;
						ME_Colors[z1 + typ].r = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].r / 255.0f, 2.2f));
						ME_Colors[z1 + typ].g = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].g / 255.0f, 2.2f));
						ME_Colors[z1 + typ].b = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].b / 255.0f, 2.2f));
						ME_Colors[z1 + typ].a = (byte)(255.0f * Mathf.Pow(RES.terrain_shadow[k] / 255.0f, 2.2f));
						// The sums use the stored byte values, so the centre averages the already
						// gamma-raised colours.
						sum_height += ME_Vertices[z1 + typ].y;
						sum_r += ME_Colors[z1 + typ].r;
						sum_g += ME_Colors[z1 + typ].g;
						sum_b += ME_Colors[z1 + typ].b;
						sum_shadow += ME_Colors[z1 + typ].a;
						
						typ = 1; k = i + 1;
						ME_Vertices[z1 + typ].z = xc + 6;
						ME_Vertices[z1 + typ].y = RES.terrain_high[k];
						ME_Vertices[z1 + typ].x = zc;
						ME_Uvs[z1 + typ] = uv_B;
						ME_Colors[z1 + typ].r = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].r / 255.0f, 2.2f));
						ME_Colors[z1 + typ].g = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].g / 255.0f, 2.2f));
						ME_Colors[z1 + typ].b = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].b / 255.0f, 2.2f));
						ME_Colors[z1 + typ].a = (byte)(255.0f * Mathf.Pow(RES.terrain_shadow[k] / 255.0f, 2.2f));
						sum_height += ME_Vertices[z1 + typ].y;
						sum_r += ME_Colors[z1 + typ].r;
						sum_g += ME_Colors[z1 + typ].g;
						sum_b += ME_Colors[z1 + typ].b;
						sum_shadow += ME_Colors[z1 + typ].a;
						
						typ = 2; k = i + 1 + 1025;
						ME_Vertices[z1 + typ].z = xc + 6;
						ME_Vertices[z1 + typ].y = RES.terrain_high[k];
						ME_Vertices[z1 + typ].x = zc + 6;
						ME_Uvs[z1 + typ] = uv_C;
						ME_Colors[z1 + typ].r = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].r / 255.0f, 2.2f));
						ME_Colors[z1 + typ].g = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].g / 255.0f, 2.2f));
						ME_Colors[z1 + typ].b = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].b / 255.0f, 2.2f));
						ME_Colors[z1 + typ].a = (byte)(255.0f * Mathf.Pow(RES.terrain_shadow[k] / 255.0f, 2.2f));
						sum_height += ME_Vertices[z1 + typ].y;
						sum_r += ME_Colors[z1 + typ].r;
						sum_g += ME_Colors[z1 + typ].g;
						sum_b += ME_Colors[z1 + typ].b;
						sum_shadow += ME_Colors[z1 + typ].a;
						
						typ = 3; k = i + 1025;
						ME_Vertices[z1 + typ].z = xc;
						ME_Vertices[z1 + typ].y = RES.terrain_high[k];
						ME_Vertices[z1 + typ].x = zc + 6;
						ME_Uvs[z1 + typ] = uv_D;
						ME_Colors[z1 + typ].r = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].r / 255.0f, 2.2f));
						ME_Colors[z1 + typ].g = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].g / 255.0f, 2.2f));
						ME_Colors[z1 + typ].b = (byte)(255.0f * Mathf.Pow(RES.texplanetG[RES.terrain_tex[i]].b / 255.0f, 2.2f));
						ME_Colors[z1 + typ].a = (byte)(255.0f * Mathf.Pow(RES.terrain_shadow[k] / 255.0f, 2.2f));
						sum_height += ME_Vertices[z1 + typ].y;
						sum_r += ME_Colors[z1 + typ].r;
						sum_g += ME_Colors[z1 + typ].g;
						sum_b += ME_Colors[z1 + typ].b;
						sum_shadow += ME_Colors[z1 + typ].a;

						// The centre vertex sits in the middle of the cell and takes the average
						// height, colour and shadow of the corners; for example, heights 10, 12,
						// 14 and 16 give 13.
						typ = 4;
						ME_Vertices[z1 + typ].z = xc + 3;
						ME_Vertices[z1 + typ].y = sum_height / 4;
						ME_Vertices[z1 + typ].x = zc + 3;
						ME_Uvs[z1 + typ] = uv_E;
						ME_Colors[z1 + typ].r =(byte)( sum_r / 4);
						ME_Colors[z1 + typ].g =(byte)( sum_g / 4);
						ME_Colors[z1 + typ].b =(byte)( sum_b / 4);
						ME_Colors[z1 + typ].a =(byte)( sum_shadow / 4);
						
						// Four triangles fan around centre vertex 4, one per cell edge (0-1, 1-2,
						// 2-3, 3-0), giving 12 indices per cell.
						typ = 12 * (xs2 + CHUNKSIZE * zs2);
						ME_Triangles[typ] = z1;
						ME_Triangles[typ + 1] = z1 + 1;
						ME_Triangles[typ + 2] = z1 + 4;
						
						ME_Triangles[typ + 3] = z1 + 1;
						ME_Triangles[typ + 4] = z1 + 2;
						ME_Triangles[typ + 5] = z1 + 4;
						
						ME_Triangles[typ + 6] = z1 + 2;
						ME_Triangles[typ + 7] = z1 + 3;
						ME_Triangles[typ + 8] = z1 + 4;
						
						ME_Triangles[typ + 9] = z1 + 3;
						ME_Triangles[typ + 10] = z1;
						ME_Triangles[typ + 11] = z1 + 4;
					}
				}

                me.vertices = ME_Vertices;
                me.uv = ME_Uvs;
                me.colors32 = ME_Colors;
                me.triangles = ME_Triangles;
                me.RecalculateNormals();

                GameObject Go = new GameObject("GO_chunk_A_" + chunk_digits[0] + chunk_digits[1]);
                (Go.AddComponent(typeof(MeshFilter)) as MeshFilter).mesh = me;
				
				MeshRenderer renderer = Go.AddComponent(typeof(MeshRenderer)) as MeshRenderer;

				// Fan mode sets up each chunk's own renderer.material here, instead of the shared
				// materials built earlier.
				renderer.material.shader = Shader.Find("Unlit/RMS_UnlitTexVC");

                renderer.material.SetColor("_MyFogColor", RES.Fog_Color);
                renderer.material.SetFloat("_MyFogStart", RES.Fog_Distance_Start);
                renderer.material.SetFloat("_MyFogLength", RES.Fog_Distance_Length);
				
                // Shadow casting is turned off for fan-mode chunks only.
                renderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

                renderer.material.mainTexture = map_tex;
                renderer.material.SetTexture("_MainTex", map_tex);

                // Water chunks get the same shader and sky texture choice as the shared water
                // material, applied to this chunk's material.
                if (wasser == 1)
                {
                    if (RES.Planet == 4 )
                    {
                        if (TN_Menu.WasserModus == 0) { renderer.material.shader = Shader.Find("Unlit/RMS_UnlitWaterTexPlainNight"); }
                        if (TN_Menu.WasserModus == 1) { renderer.material.shader = Shader.Find("Unlit/RMS_UnlitWaterTexV1"); }
                        if (TN_Menu.WasserModus == 2) { renderer.material.shader = Shader.Find("Unlit/RMS_UnlitWaterTex"); }
                        if (TN_Menu.WasserModus == 3) { renderer.material.shader = Shader.Find("Unlit/RMS_WaterTexAnimNight"); }
                        if (TN_Menu.WasserModus == 4) { renderer.material.shader = Shader.Find("Unlit/RMS_UnlitWaterTexRetro"); }
                        if (TN_Menu.WasserModus == 5) { renderer.material.shader = Shader.Find("Unlit/RMS_UnlitWaterTexRetroV2Night"); }
                        renderer.material.SetTexture("_SkyTex", nightsky_tex);
                    }
                    else
                    {
                        if (TN_Menu.WasserModus == 0) { renderer.material.shader = Shader.Find("Unlit/RMS_UnlitTexVC"); }
                        if (TN_Menu.WasserModus == 1) { renderer.material.shader = Shader.Find("Unlit/RMS_UnlitWaterTexV1"); }
                        if (TN_Menu.WasserModus == 2) { renderer.material.shader = Shader.Find("Unlit/RMS_UnlitWaterTex"); }
                        if (TN_Menu.WasserModus == 3) { renderer.material.shader = Shader.Find("Unlit/RMS_WaterTexAnim"); }
                        if (TN_Menu.WasserModus == 4) { renderer.material.shader = Shader.Find("Unlit/RMS_UnlitWaterTexRetro"); }
                        if (TN_Menu.WasserModus == 5) { renderer.material.shader = Shader.Find("Unlit/RMS_UnlitWaterTexRetroV2"); }
                        renderer.material.SetTexture("_SkyTex", RES.skytex);
                    }

                    if (TN_Menu.WasserModus == 1) { renderer.material.SetTexture("_SkyOff", rauschen_tex); }
                    if (TN_Menu.WasserModus == 2) { renderer.material.SetTexture("_SkyOff", WasserCurrent); }
                    if (TN_Menu.WasserModus == 3) { renderer.material.SetTexture("_SkyOff", WasserCurrent); }
    	
	                renderer.material.SetFloat("_MySkyHeight",PrepareSky.sky_heigth);
	                renderer.material.SetFloat("_MySkyOFFX", 0.0f);
	                renderer.material.SetFloat("_MySkyOFFY", 0.0f);
                }

                // Colour is set to black on every chunk material, land or water.
                renderer.material.color = Color.black;

                ME_terrainA_UV[ci + CHUNKSTEP * cn] = ME_Uvs;

                ME_terrainA[ci + CHUNKSTEP * cn] = me;
				GO_terrainA[ci + CHUNKSTEP * cn] = Go;
				SH_terrainA[ci + CHUNKSTEP * cn] = wasser;
			}
		}

		}

        
        // Receives one 256x256 water frame on each LateUpdate in modes 2 and 3.
        WasserCurrent = new Texture2D(256,256);

        // 64 frames; the count equals CHUNKSIZE only in value.
        WasserAllConverted = new Color32[CHUNKSIZE][];
        
        for (k = 0; k < CHUNKSIZE; k++)
        {
            WasserAllConverted[k] = new Color32[256 * 256];
        }
        
        
        byte ya, yb;
        
        // Source pixel (xs2, zs2) lies in block column xs2 / 256 and block row zs2 / 256. Texture
        // rows count from the bottom, so 7 - row makes frame 0 the top-left block, with frames
        // running left to right and then downward. Example: pixel (300, 1800) is in block column
        // 1, block row 7, so frame 1 at offset 8 * 256 + 44.
        for (zs2 = 0; zs2 < 2048; zs2++)
        {
            ya = (byte)((zs2) / 256);
            yb = (byte)((zs2) & 255);
            for (xs2 = 0; xs2 < 2048; xs2++)
            {
                xs1 = (byte)((xs2) / 256);
                xs3 = (byte)((xs2) & 255);
            
                k = (7 - ya) * 8 + xs1;
                
                // GetPixel returns a Color, converted implicitly to Color32; this runs once for
                // each of the 2048 x 2048 pixels.
                WasserAllConverted[k][yb * 256 + xs3] = WasserTexturAllInOne.GetPixel(xs2, zs2);
            }
        }


        // Starts the animation at frame 0.
        wasseranimstate = 0;
    }

    
    // ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** ***** //
    //
    // Each Frame
    //
    // - Update Sky Move
    
	void LateUpdate()
	{
        // Runs after all Update calls each frame. In modes 2 and 3 it uploads the next water
        // frame; in modes 1 to 5 it moves the sky offset on water chunks.
        if (TN_Menu.WasserModus == 2 || TN_Menu.WasserModus == 3)
        {
            // Each frame shows for two updates: k = (state >> 1) & 63, so state 130 gives frame 1
            // and the cycle repeats every 128 updates. The mask keeps k within 0..63 even after
            // the counter overflows to negative.
            wasseranimstate++;
        
            // 0 - 63
            int k = ((wasseranimstate >> 1) & 63);
        
            // Replaces all 256x256 pixels with the chosen frame; wrap and filter are set again on
            // every update.
            WasserCurrent.SetPixels32(WasserAllConverted[k]);
            WasserCurrent.wrapMode = TextureWrapMode.Clamp;

            if (TN_Menu.TEX_FILTER_MODE == 0) { WasserCurrent.filterMode = FilterMode.Point; }
            if (TN_Menu.TEX_FILTER_MODE == 1) { WasserCurrent.filterMode = FilterMode.Bilinear; }
            // Mode 2 gives trilinear here, unlike map_tex, which uses bilinear in that mode.
            if (TN_Menu.TEX_FILTER_MODE == 2) { WasserCurrent.filterMode = FilterMode.Trilinear; }

            // Apply(true) rebuilds the mipmaps for the new frame and uploads it every update.
            WasserCurrent.Apply(true);
        }

        // Every water mode except 0 pushes the sky offset each frame.
        if (TN_Menu.WasserModus == 1 || TN_Menu.WasserModus == 2 || TN_Menu.WasserModus == 3|| TN_Menu.WasserModus == 4|| TN_Menu.WasserModus == 5)
        {

	    // Visits only chunks flagged as water. In simple mode, reading renderer.material gives
	    // each of these renderers its own copy of TerrainWasserMaterial on first access.
	    for (int i=0;i<256;i++){if (SH_terrainA[i] >0){
		

            // Looks up the MeshRenderer added in Awake on the chunk's GameObject.
            MeshRenderer renderer = GO_terrainA[i].GetComponent(typeof(MeshRenderer)) as MeshRenderer;
        
            // Sky changes - and we move everything
            if (TN_Menu.WasserModus == 2 || TN_Menu.WasserModus == 3) { renderer.material.SetTexture("_SkyOff", WasserCurrent); }
        
            // Copies PrepareSky.sky_offset into the material each frame, replacing the zero
            // offsets set in Awake.
            renderer.material.SetFloat("_MySkyOFFX", PrepareSky.sky_offset.x);
            renderer.material.SetFloat("_MySkyOFFY", PrepareSky.sky_offset.y);

	    }}
        }
	}
}
