/*
 * Builds the tree billboard atlas and one tree mesh per map block, all inside Awake. Each object
 * texture listed for the tileset is resampled into a 256x128 band of a 2048x2048 atlas. Each band
 * is then copied into seven progressively darker columns. The map is then cut into 8x8 blocks.
 * Each tree cell of tile_map_tex becomes two crossed, double-sided quads standing on the
 * interpolated terrain height, with the atlas column chosen from the ground shadow. Meshes and UV
 * arrays are published in static arrays by block, and each tree's height, size and vertex index
 * are written back into the RES tile-map arrays.
 */
using UnityEngine;
using System;

public class PrepareTrees : MonoBehaviour
{
    private GameObject[] GO_treesD;
    /// <summary>
    /// Per-block tree meshes, indexed e + 8 * u for block column e and block row u; entries stay
    /// null for blocks without trees.
    /// </summary>
    public static Mesh[] ME_treesD;
    /// <summary>
    /// UV arrays of those meshes, with the same indexing; tree j of a block owns entries j * 8 to j
    /// * 8 + 7, where j is the value stored in RES.tile_map_index.
    /// </summary>
    public static Vector2[][] ME_treeD_UV;
    private Texture2D tilesetsD;
    private Texture2D tilesetsA;
    private Material TreeMaterial;               

    private GameObject[] alltreesA;
    private GameObject[] alltreesB;
    private GameObject[] alltreesC;
    private GameObject[] alltreesD;

    Int32 MAX_OBJECTS;

    float boA_addy;
    float boB_addy;
    float boC_addy;
    float boD_addy;


    void Awake()
    {
        MAX_OBJECTS = 16 * 16;
        Int32 e, f, u, v, w, p, g, h, i, j, k, l, m, x, y;
        Vector3 pos;

        Color32[] atlas_pixels = new Color32[2048 * 2048];

        float sx, sy, wx, wy, wz;
        Int32 o;
        Color32 a, b, c, d;
        Color32 cw = Color.white;

        // Pass one fills the atlas: tileset slot l uses the 128-row band starting at row (15 - l)
        // * 128, and only the first 256 columns are sampled here; slots whose index is 255 leave
        // their band at the array's zero value, fully transparent.
        for (l = 0; l < RES.MAX_OBJ_PER_TILESET; l++)
        {
            u = RES.obj_tex_index[l];

            if (u < 255)
            {
                for (v = 0; v < 128; v++)
                {
                    // Destination rows are mapped onto the source height, and p is clamped to sy -
                    // 2 so the p + 1 row read below stays inside the texture; for a source height
                    // of 64, v = 126 gives p = 63, which is clamped to 62 with weight 0.
                    sy = (v / 128.0f) * RES.obj_tex_sy[u];
                    p = (Int32)sy; if (p + 2 >= RES.obj_tex_sy[u]) { p = RES.obj_tex_sy[u] - 2; sy = p; }
                    wy = sy - p;
                    for (w = 0; w < 256; w++)
                    {
                        sx = (w / 256.0f) * RES.obj_tex_sx[u];
                        o = (Int32)sx; if (o + 2 >= RES.obj_tex_sx[u]) { o = RES.obj_tex_sx[u] - 2; sx = o; }
                        wx = sx - o;
                        a = RES.obj_tex[u][(o + 0) + (p + 0) * RES.obj_tex_sx[u]];
                        b = RES.obj_tex[u][(o + 1) + (p + 0) * RES.obj_tex_sx[u]];
                        c = RES.obj_tex[u][(o + 0) + (p + 1) * RES.obj_tex_sx[u]];
                        d = RES.obj_tex[u][(o + 1) + (p + 1) * RES.obj_tex_sx[u]];
                        // If any corner is fully opaque, every non-opaque corner takes an opaque
                        // corner's colour and alpha, so the blend never mixes in the colour of
                        // transparent texels and the result comes out fully opaque.
                        if (d.a == 255) { if (a.a < 255) { a = d; } if (c.a < 255) { c = d; } if (b.a < 255) { b = d; } }
                        if (a.a == 255) { if (c.a < 255) { c = a; } if (b.a < 255) { b = a; } if (d.a < 255) { d = a; } }
                        if (b.a == 255) { if (a.a < 255) { a = b; } if (c.a < 255) { c = b; } if (d.a < 255) { d = b; } }
                        if (c.a == 255) { if (a.a < 255) { a = c; } if (b.a < 255) { b = c; } if (d.a < 255) { d = c; } }

                        cw.r = (byte)((1 - wy) * ((1 - wx) * a.r + wx * b.r) + wy * ((1 - wx) * c.r + wx * d.r));
                        cw.g = (byte)((1 - wy) * ((1 - wx) * a.g + wx * b.g) + wy * ((1 - wx) * c.g + wx * d.g));
                        cw.b = (byte)((1 - wy) * ((1 - wx) * a.b + wx * b.b) + wy * ((1 - wx) * c.b + wx * d.b));
                        cw.a = (byte)((1 - wy) * ((1 - wx) * a.a + wx * b.a) + wy * ((1 - wx) * c.a + wx * d.a));
                        // Reached only when all four corners started non-opaque, since the fill
                        // above otherwise makes them all 255; such pixels become fully
                        // transparent, so the atlas alpha ends up either 0 or 255.
                        if (a.a < 255 && b.a < 255 && c.a < 255 && d.a < 255) { cw.a = 0; }
                        // Source row v lands on band row 127 - v, reversing the row order inside
                        // the band, since Texture2D pixel rows start at the bottom.
                        atlas_pixels[(15 - l) * 128 * 2048 + (127 - v) * 2048 + w] = cw;
                    }
                }
                // Pass two copies the 256-wide base column into columns m = 1 to 7 at offset m *
                // 256, dimmed by (255 - 31m) / 255. Colours are raised to the power 1.6, scaled,
                // and brought back with the power 0.625 (1 / 1.6). For example, a channel of 255
                // at m = 7 becomes 255 * (38/255)^0.625, about 77. Alpha is copied unchanged.
                for (v = 0; v < 128; v++)
                {
                    for (w = 0; w < 256; w++)
                    {
                        h = (15 - l) * 128 * 2048 + v * 2048 + w;
                        for (m = 1; m < 8; m++)
                        {
                            y = 255 - m * 31;
                            pos.x = Mathf.Pow(atlas_pixels[h].r / 255.0f, 1.6f);
                            pos.y = Mathf.Pow(atlas_pixels[h].g / 255.0f, 1.6f);
                            pos.z = Mathf.Pow(atlas_pixels[h].b / 255.0f, 1.6f);
                            pos = pos * y / 255.0f;
                            pos.x = 255 * Mathf.Pow(pos.x, 0.625f);
                            pos.y = 255 * Mathf.Pow(pos.y, 0.625f);
                            pos.z = 255 * Mathf.Pow(pos.z, 0.625f);
                            atlas_pixels[h + m * 256].r = (byte)pos.x;
                            atlas_pixels[h + m * 256].g = (byte)pos.y;
                            atlas_pixels[h + m * 256].b = (byte)pos.z;
                            atlas_pixels[h + m * 256].a = atlas_pixels[h].a;
                        }
                    }
                }
            }
        }

        // The texture has mipmaps, and Apply(true) rebuilds them from the filled top level.
        tilesetsA = new Texture2D(2048, 2048, TextureFormat.ARGB32, true);
        tilesetsA.SetPixels32(atlas_pixels);
        tilesetsA.wrapMode = TextureWrapMode.Repeat;
        if (TN_Menu.TEX_FILTER_MODE == 0) { tilesetsA.filterMode = FilterMode.Point; }
        if (TN_Menu.TEX_FILTER_MODE == 1) { tilesetsA.filterMode = FilterMode.Bilinear; }
        if (TN_Menu.TEX_FILTER_MODE == 2) { tilesetsA.filterMode = FilterMode.Trilinear; }
        tilesetsA.Apply(true);

        // This optional export is named "export_Trees_" plus the characters of TN_Menu.MISSION
        // from index 5 up to, but not including, the next '.'.
        if (TN_Menu.Export_Textures)
        {
            var bytes = tilesetsA.EncodeToPNG();
            string name = '_'.ToString();
            for (int j2 = 5; TN_Menu.MISSION[j2] != '.'; j2++)
            { name = name + TN_Menu.MISSION[j2].ToString(); }
            System.IO.File.WriteAllBytes("export_Trees" + name + ".png", bytes);
        }
        ME_treesD = new Mesh[8 * 8];
        GO_treesD = new GameObject[8 * 8];
        ME_treeD_UV = new Vector2[8 * 8][];

        Color ct;
        ct = new Color(0.5f, 0.5f, 0.1f);
        char[] block_digits = new char[2];

        // The two quads are turned 45 and 135 degrees about the vertical, so they cross at right
        // angles.
        float angle_a = 45 / 180.0f * Mathf.PI;
        float sin_a = Mathf.Sin(angle_a);
        float cos_a = Mathf.Cos(angle_a);
        float angle_b  = 135 / 180.0f * Mathf.PI;
        float sin_b = Mathf.Sin(angle_b);
        float cos_b = Mathf.Cos(angle_b);

        float dx = 1.0f;
        float dy = 1.0f;
        Int32 tree_count;
        float b6, b7, b8, b9;
        Int32 shade_column;


        for (u = 0; u < 8; u++)
        {
            for (e = 0; e < 8; e++)
            {
                tree_count = 0;
                // Trees in this block are counted first to size the arrays: terrain_tree is 128
                // wide with 16x16 entries per block, and a nonzero entry adds tileset_num[entry -
                // 1] trees.
                for (v = 0; v < 16; v++)
                {
                    for (w = 0; w < 16; w++)
                    {
                        m = w + e * 16 + (v + u * 16) * 128;
                        if (RES.terrain_tree[m] > 0)
                        { tree_count = tree_count + RES.tileset_num[RES.terrain_tree[m] - 1]; }
                    }
                }

                // Each tree needs 8 vertices for two quads, 8 UVs, and 24 indices, because each
                // quad lists its two triangles in both windings.
                Vector3[] tree_verts = new Vector3[8 * tree_count];
                Vector2[] tree_uvs = new Vector2[8 * tree_count];
                Int32[] tree_tris = new Int32[24 * tree_count];
                // A new material is made for each block; all of them share the one atlas and the
                // fog settings from RES.
                TreeMaterial = new Material(Shader.Find("Unlit/RMS_UnlitTexCutOut"));
                TreeMaterial.SetColor("_MyFogColor", RES.Fog_Color);
                TreeMaterial.SetFloat("_MyFogStart", RES.Fog_Distance_Start);
                TreeMaterial.SetFloat("_MyFogLength", RES.Fog_Distance_Length);
                TreeMaterial.mainTexture = tilesetsA;
                TreeMaterial.color = Color.white;
                Mesh msh = new Mesh();

                // One character per block coordinate: a digit for 0 to 9 and a letter from 'A'
                // beyond that; with 8 blocks per axis, only digits occur.
                if (e < 10) { block_digits[0] = (char)(48 + e); } else { block_digits[0] = (char)((65) + (e - 10)); }
                if (u < 10) { block_digits[1] = (char)(48 + u); } else { block_digits[1] = (char)((65) + (u - 10)); }
                msh.name = "ME_treesD_" + (block_digits[0]).ToString() + (block_digits[1]).ToString();

                j = 0;
                for (v = 0; v < 64; v++)
                {
                    for (w = 0; w < 64; w++)
                    {

                        // tile_map is 512 wide; each block covers 64x64 of its cells. The number
                        // of cells found here must match tree_count or the arrays overflow or leave
                        // unset entries.
                        m = w + e * 64 + 512 * (v + u * 64);
                        // A tile_map_tex value of 255 means the cell holds no tree.
                        if (RES.tile_map_tex[m] < 255)
                        {
                            // h is the atlas band of this tree's texture; reindexed slot l sits in
                            // band 15 - l, matching pass one.
                            h = 15 - RES.obj_tex_reindex[RES.tile_map_tex[m]];
                            pos.x = RES.tile_map_pos[m].x;
                            pos.z = RES.tile_map_pos[m].z;

                            // The fractional position inside a 6-unit terrain cell serves as the
                            // weights for the four surrounding heights.
                            wx = (pos.x / 6.0f); wz = (pos.z / 6.0f);
                            wx = wx - (Int32)wx; wz = wz - (Int32)wz;
                            // terrain_high has a row stride of 1025, and this block's corner sits
                            // 4 blocks (256 entries) in from the grid origin on both axes; wx
                            // blends toward the entry one row on (k + 1025) and wz toward the next
                            // entry (k + 1).
                            k = (4 + e) * 64 + w + 1025 * ((4 + u) * 64 + v);
                            b8 = RES.terrain_high[k];
                            b9 = RES.terrain_high[k + 1025];
                            b7 = RES.terrain_high[k + 1];
                            b6 = RES.terrain_high[k + 1026];
                            pos.y = (1.0f - wz) * ((1 - wx) * b8 + wx * b9) + wz * ((1 - wx) * b7 + wx * b6);
                            // The ground height and the tree's ordinal j within this block's mesh
                            // are written back, so other code can find its vertices at j * 8.
                            RES.tile_map_pos[m].y = pos.y;
                            RES.tile_map_index[m] = j;
                            // Darker ground shadow picks a darker atlas column: shadow 255 gives
                            // column 0, and shadow 38 or less the darkest shaded copy, column 7.
                            shade_column = (255 - RES.terrain_shadow[k]) / 31; if (shade_column > 7) { shade_column = 7; }
                            // Billboard size comes from the source texture size: dx is the
                            // half-width and dy the full height. For example, a 160x80 texture
                            // gives dx = 2 and dy = 2, a tree 4 wide and 2 high.
                            float width_div = 80.0f;
                            float height_div = width_div / 2;

                            dx = RES.obj_tex_sx[RES.obj_tex_index[15 - h]] / width_div;
                            dy = RES.obj_tex_sy[RES.obj_tex_index[15 - h]] / height_div;
                            RES.tile_map_size[m].x = dx;
                            RES.tile_map_size[m].y = dy;

                            // Tree j owns vertices g to g + 7: g to g + 3 form the 45-degree quad
                            // and g + 4 to g + 7 the 135-degree quad, each as two base corners
                            // followed by the top corners above them in reverse order.
                            g = j * 4 * 2;
                            float off_ax = cos_a * dx;
                            float off_bx = cos_b * dx;
                            float off_az = sin_a * dx;
                            float off_bz = sin_b * dx;

                            tree_verts[g].x = pos.x + off_ax;
                            tree_verts[g].y = pos.y;
                            tree_verts[g].z = pos.z + off_az;
                            tree_verts[g + 1].x = pos.x - off_ax;
                            tree_verts[g + 1].y = pos.y;
                            tree_verts[g + 1].z = pos.z - off_az;

                            tree_verts[g + 2].x = pos.x - off_ax;
                            tree_verts[g + 2].y = pos.y + dy;
                            tree_verts[g + 2].z = pos.z - off_az;
                            tree_verts[g + 3].x = pos.x + off_ax;
                            tree_verts[g + 3].y = pos.y + dy;
                            tree_verts[g + 3].z = pos.z + off_az;                 
                            
                            // U covers one 0.125-wide shade column, inset by 0.00125 on each side
                            // so filtering does not reach the neighbouring column.
                            tree_uvs[g].x = 0.00125f + shade_column * 0.125f;
                            tree_uvs[g + 1].x = 0.12375f + shade_column * 0.125f;
                            tree_uvs[g + 2].x = 0.12375f + shade_column * 0.125f;
                            tree_uvs[g + 3].x = 0.00125f + shade_column * 0.125f;
                            tree_uvs[g + 4].x = 0.00125f + shade_column * 0.125f;
                            tree_uvs[g + 5].x = 0.12375f + shade_column * 0.125f;
                            tree_uvs[g + 6].x = 0.12375f + shade_column * 0.125f;
                            tree_uvs[g + 7].x = 0.00125f + shade_column * 0.125f;

                            // V covers band h, 0.0625 high (128 of 2048 rows), inset by 0.000625
                            // on each side.
                            tree_uvs[g].y = 0.000625f + h * 0.0625f;
                            tree_uvs[g + 1].y = 0.000625f + h * 0.0625f;
                            tree_uvs[g + 2].y = 0.061875f + h * 0.0625f;
                            tree_uvs[g + 3].y = 0.061875f + h * 0.0625f;
                            tree_uvs[g + 4].y = 0.000625f + h * 0.0625f;
                            tree_uvs[g + 5].y = 0.000625f + h * 0.0625f;
                            tree_uvs[g + 6].y = 0.061875f + h * 0.0625f;
                            tree_uvs[g + 7].y = 0.061875f + h * 0.0625f;

                            tree_verts[g + 4].x = pos.x + off_bx;
                            tree_verts[g + 4].y = pos.y;
                            tree_verts[g + 4].z = pos.z + off_bz;
                            tree_verts[g + 5].x = pos.x - off_bx; 
                            tree_verts[g + 5].y = pos.y;
                            tree_verts[g + 5].z = pos.z - off_bz;

                            tree_verts[g + 6].x = pos.x - off_bx;
                            tree_verts[g + 6].y = pos.y + dy;
                            tree_verts[g + 6].z = pos.z - off_bz;
                            tree_verts[g + 7].x = pos.x + off_bx;
                            tree_verts[g + 7].y = pos.y + dy;
                            tree_verts[g + 7].z = pos.z + off_bz;


                            j++;

                        }
                    }
                }

                // Blocks without trees get no mesh or GameObject, and their array entries stay
                // null.
                if (j > 0)
                {
                    msh.vertices = tree_verts;
                    msh.uv = tree_uvs;
                    // Indices are written for tree_count trees, so this relies on j having reached
                    // tree_count. For each quad, triangles (0,1,2) and (0,2,3) are followed by the
                    // same two in reverse winding, so the quad is drawn from both sides.
                    for (v = 0; v < tree_count; v++)
                    {
                        w = 24 * v;
                        tree_tris[w] = (8 * v);
                        tree_tris[w + 1] = 1 + (8 * v);
                        tree_tris[w + 2] = 2 + (8 * v);
                        tree_tris[w + 3] = (8 * v);
                        tree_tris[w + 3 + 1] = 2 + (8 * v);
                        tree_tris[w + 3 + 2] = 3 + (8 * v);
                        tree_tris[w + 6 + 0] = 2 + (8 * v);
                        tree_tris[w + 6 + 1] = 1 + (8 * v);
                        tree_tris[w + 6 + 2] = (8 * v);
                        tree_tris[w + 9 + 0] = 3 + (8 * v);
                        tree_tris[w + 9 + 1] = 2 + (8 * v);
                        tree_tris[w + 9 + 2] = (8 * v);
                        // 2nd
                        tree_tris[w + 12] = (8 * v) + 4;
                        tree_tris[w + 12 + 1] = 1 + (8 * v) + 4;
                        tree_tris[w + 12 + 2] = 2 + (8 * v) + 4;
                        tree_tris[w + 15] = (8 * v) + 4;
                        tree_tris[w + 15 + 1] = 2 + (8 * v) + 4;
                        tree_tris[w + 15 + 2] = 3 + (8 * v) + 4;
                        tree_tris[w + 18 + 0] = 2 + (8 * v) + 4;
                        tree_tris[w + 18 + 1] = 1 + (8 * v) + 4;
                        tree_tris[w + 18 + 2] = (8 * v) + 4;
                        tree_tris[w + 21 + 0] = 3 + (8 * v) + 4;
                        tree_tris[w + 21 + 1] = 2 + (8 * v) + 4;
                        tree_tris[w + 21 + 2] = (8 * v) + 4;

                    }
                    msh.triangles = tree_tris;
                    GameObject tree = new GameObject("GO_treesD_" + block_digits[0].ToString() + block_digits[1].ToString());
                    tree.AddComponent(typeof(MeshFilter));
                    tree.AddComponent(typeof(MeshRenderer));
                    (tree.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh = msh;
                    (tree.GetComponent(typeof(MeshRenderer)) as MeshRenderer).material = TreeMaterial;

                    ME_treeD_UV[e + 8 * u] = tree_uvs;
                    ME_treesD[e + 8 * u] = msh;
                    GO_treesD[e + 8 * u] = tree;
                }
            }
        }



    }

}
