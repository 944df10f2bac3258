// Stand-in for the engine's textures, meshes, materials and shaders. There is no renderer:
// textures keep their pixels (8 bits per channel, per mip level), materials keep their
// properties by name, meshes keep copies of their arrays.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }
    public enum RenderTextureFormat { ARGB32 }

    public class Texture : Object
    {
        public int width, height;
        public TextureWrapMode wrapMode;
        public FilterMode filterMode = FilterMode.Bilinear;
        public int anisoLevel = 1;
    }

    public class Texture2D : Texture
    {
        internal readonly TextureFormat format;
        // Pixels per mip level, rows bottom-up.
        internal readonly Color32[][] mips;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
            int count = 1;
            if (mipChain) while ((Math.Max(width, height) >> count) > 0) count++;
            mips = new Color32[count][];
            for (int l = 0; l < count; l++) mips[l] = new Color32[MipWidth(l) * MipHeight(l)];
        }

        internal int MipWidth(int level) => Math.Max(1, width >> level);
        internal int MipHeight(int level) => Math.Max(1, height >> level);

        Color32 Store(Color32 c)
        {
            if (format == TextureFormat.RGB24) c.a = 255;
            return c;
        }

        int Coord(int v, int size)
        {
            if (wrapMode == TextureWrapMode.Repeat) return ((v % size) + size) % size;
            return v < 0 ? 0 : (v >= size ? size - 1 : v);
        }

        public void SetPixel(int x, int y, Color color)
        {
            mips[0][Coord(y, height) * width + Coord(x, width)] = Store(color);
        }

        public Color GetPixel(int x, int y) => mips[0][Coord(y, height) * width + Coord(x, width)];

        public Color[] GetPixels()
        {
            Color[] result = new Color[width * height];
            for (int i = 0; i < result.Length; i++) result[i] = mips[0][i];
            return result;
        }

        internal Color32[] GetPixels32(int miplevel = 0) => (Color32[])mips[miplevel].Clone();

        public void SetPixels(Color[] colors, int miplevel = 0) =>
            SetPixels(0, 0, MipWidth(miplevel), MipHeight(miplevel), colors, miplevel);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel = 0)
        {
            int w = MipWidth(miplevel);
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    mips[miplevel][(y + j) * w + x + i] = Store(colors[j * blockWidth + i]);
        }

        public void SetPixels32(Color32[] colors, int miplevel = 0)
        {
            Color32[] level = mips[miplevel];
            if (colors.Length < level.Length) throw new ArgumentException("Array size is too small");
            for (int i = 0; i < level.Length; i++) level[i] = Store(colors[i]);
        }

        // Rebuilds the mip levels from level 0 (2x2 mean) only when asked to.
        public void Apply(bool updateMipmaps = true)
        {
            if (!updateMipmaps) return;
            for (int l = 1; l < mips.Length; l++)
            {
                int w = MipWidth(l), h = MipHeight(l), pw = MipWidth(l - 1), ph = MipHeight(l - 1);
                for (int y = 0; y < h; y++)
                    for (int x = 0; x < w; x++)
                    {
                        int r = 0, g = 0, b = 0, a = 0;
                        for (int k = 0; k < 4; k++)
                        {
                            Color32 c = mips[l - 1][Math.Min(2 * y + k / 2, ph - 1) * pw + Math.Min(2 * x + k % 2, pw - 1)];
                            r += c.r; g += c.g; b += c.b; a += c.a;
                        }
                        mips[l][y * w + x] = new Color32((byte)(r / 4), (byte)(g / 4), (byte)(b / 4), (byte)(a / 4));
                    }
            }
        }

        public byte[] EncodeToPNG() => Png.Encode(width, height, mips[0]);
    }

    public class Cubemap : Texture { }

    public class RenderTexture : Texture
    {
        public bool useMipMap;
        public Rendering.TextureDimension dimension;

        /// <summary>
        /// Depth and format are ignored here; Unity uses them to set up the depth buffer and colour
        /// format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }
    }

    // PNG writer (RGBA, 8 bits per channel), rows top-down as the format wants.
    internal static class Png
    {
        static uint[] crcTable;

        static uint Crc(byte[] data, int start, int length)
        {
            if (crcTable == null)
            {
                crcTable = new uint[256];
                for (uint n = 0; n < 256; n++)
                {
                    uint c = n;
                    for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
                    crcTable[n] = c;
                }
            }
            uint crc = 0xFFFFFFFFu;
            for (int i = start; i < start + length; i++) crc = crcTable[(crc ^ data[i]) & 0xFF] ^ (crc >> 8);
            return crc ^ 0xFFFFFFFFu;
        }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] buf = new byte[data.Length + 4];
            for (int i = 0; i < 4; i++) buf[i] = (byte)type[i];
            Array.Copy(data, 0, buf, 4, data.Length);
            BigEndian(s, (uint)data.Length);
            s.Write(buf, 0, buf.Length);
            BigEndian(s, Crc(buf, 0, buf.Length));
        }

        static void BigEndian(Stream s, uint v)
        {
            s.WriteByte((byte)(v >> 24)); s.WriteByte((byte)(v >> 16)); s.WriteByte((byte)(v >> 8)); s.WriteByte((byte)v);
        }

        internal static byte[] Encode(int width, int height, Color32[] pixels)
        {
            MemoryStream raw = new MemoryStream();
            using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true))
            {
                byte[] row = new byte[1 + width * 4];
                for (int y = height - 1; y >= 0; y--)
                {
                    for (int x = 0; x < width; x++)
                    {
                        Color32 c = pixels == null ? new Color32(0, 0, 0, 255) : pixels[y * width + x];
                        row[1 + x * 4] = c.r; row[2 + x * 4] = c.g; row[3 + x * 4] = c.b; row[4 + x * 4] = c.a;
                    }
                    z.Write(row, 0, row.Length);
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            MemoryStream ihdr = new MemoryStream();
            BigEndian(ihdr, (uint)width);
            BigEndian(ihdr, (uint)height);
            ihdr.Write(new byte[] { 8, 6, 0, 0, 0 }, 0, 5);
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", raw.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            // Any name yields a shader, created and cached on first request; Unity returns null
            // for a shader it cannot find.
            if (!shaders.TryGetValue(name, out Shader s)) shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        public Shader shader;
        internal readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            if (shader == null) throw new ArgumentNullException(nameof(shader));
            this.shader = shader;
            name = shader.name;
        }

        internal Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            properties = new Dictionary<string, object>(source.properties);
        }

        public Texture mainTexture
        {
            internal get => properties.TryGetValue("_MainTex", out object t) ? (Texture)t : null;
            set => properties["_MainTex"] = value;
        }

        public Color color
        {
            internal get => properties.TryGetValue("_Color", out object c) ? (Color)c : Color.white;
            set => properties["_Color"] = value;
        }

        public void SetColor(string n, Color value) => properties[n] = value;
        public void SetFloat(string n, float value) => properties[n] = value;
        public void SetVector(string n, Vector4 value) => properties[n] = value;
        public void SetTexture(string n, Texture value) => properties[n] = value;
        public void SetTextureOffset(string n, Vector2 value) => properties[n + "_ST_offset"] = value;
    }

    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        Vector2[] uvArray = new Vector2[0];
        Color32[] colorArray = new Color32[0];
        int[] triangleArray = new int[0];
        Vector3[] normalArray = new Vector3[0];

        public Vector3[] vertices { get => (Vector3[])vertexArray.Clone(); set => vertexArray = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uvArray.Clone(); set => uvArray = (Vector2[])value.Clone(); }
        public Color32[] colors32 { get => (Color32[])colorArray.Clone(); set => colorArray = (Color32[])value.Clone(); }
        public int[] triangles { get => (int[])triangleArray.Clone(); set => triangleArray = (int[])value.Clone(); }
        internal Vector3[] normals => (Vector3[])normalArray.Clone();

        public void RecalculateNormals()
        {
            normalArray = new Vector3[vertexArray.Length];
            for (int t = 0; t + 2 < triangleArray.Length; t += 3)
            {
                Vector3 a = vertexArray[triangleArray[t]], b = vertexArray[triangleArray[t + 1]], c = vertexArray[triangleArray[t + 2]];
                Vector3 n = Vector3.Cross(b - a, c - a);
                for (int k = 0; k < 3; k++) normalArray[triangleArray[t + k]] += n;
            }
            for (int i = 0; i < normalArray.Length; i++) normalArray[i].Normalize();
        }

        /// <summary>
        /// Does nothing here; Unity recomputes the mesh's bounding volume from its vertices.
        /// </summary>
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        Mesh meshInstance;

        public Mesh mesh
        {
            get => meshInstance ?? (meshInstance = new Mesh());
            set => meshInstance = value;
        }
    }

    public class Renderer : Component
    {
        Material materialInstance;
        bool instanced;
        public Rendering.ShadowCastingMode shadowCastingMode;

        // A per-renderer copy, made on the first read and the same on every later read.
        public Material material
        {
            get
            {
                if (!instanced)
                {
                    materialInstance = materialInstance == null ? new Material(Shader.Find("Standard")) : new Material(materialInstance);
                    instanced = true;
                }
                return materialInstance;
            }
            set { materialInstance = value; instanced = false; }
        }
    }

    public class MeshRenderer : Renderer { }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    public static class ScreenCapture
    {
        // No renderer: a blank picture of the screen's size.
        public static void CaptureScreenshot(string filename) =>
            File.WriteAllBytes(filename, Png.Encode(Screen.width, Screen.height, null));
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
    public enum TextureDimension { Tex2D = 2, Cube = 4 }
}
