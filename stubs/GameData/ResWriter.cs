// Stand-in data set: the original data files are outside content that can't be had, so this
// writes the container and bitmap formats that the readers in src/ take (RES.cs parse_res at
// 1491-1566, extract_bitmap at 335-512, MENURES.cs extract_bitmap_with_palette).
using System;
using System.Collections.Generic;
using System.IO;

// One resource file: u32 at 124 = directory D; at D u16 count, u32 first chunk; 10-byte entries
// (+0 u16 id, +5 type, +6 u24 length); chunks follow in directory order, each aligned to 4.
internal sealed class ResWriter
{
    readonly List<(int id, int type, byte[] data)> chunks = new List<(int, int, byte[])>();

    // A plain chunk (type 0).
    public void Add(int id, byte[] data) { chunks.Add((id, 0, data)); }

    // A chunk of type 2 holding sub-entries: u16 n, n+1 u32 offsets from the chunk start, data.
    public void AddSubs(int id, params byte[][] subs)
    {
        int n = subs.Length, pos = Align(2 + 4 * (n + 1));
        var offs = new int[n + 1];
        for (int j = 0; j < n; j++) { offs[j] = pos; pos = Align(pos + subs[j].Length); }
        offs[n] = pos;
        var d = new byte[pos];
        U16(d, 0, n);
        for (int j = 0; j <= n; j++) U32(d, 2 + 4 * j, offs[j]);
        for (int j = 0; j < n; j++) Array.Copy(subs[j], 0, d, offs[j], subs[j].Length);
        chunks.Add((id, 2, d));
    }

    public void Save(string path)
    {
        int dir = 128, pos = Align(dir + 6 + 10 * chunks.Count);
        var starts = new int[chunks.Count];
        for (int i = 0; i < chunks.Count; i++) { starts[i] = pos; pos = Align(pos + chunks[i].data.Length); }
        var f = new byte[pos + 8];    // a little slack: the RLE reader looks 2 bytes ahead
        string sig = "STAND-IN DATA";
        for (int i = 0; i < sig.Length; i++) f[i] = (byte)sig[i];
        U32(f, 124, dir);
        U16(f, dir, chunks.Count);
        U32(f, dir + 2, starts.Length > 0 ? starts[0] : pos);
        for (int i = 0; i < chunks.Count; i++)
        {
            int e = dir + 6 + 10 * i;
            U16(f, e, chunks[i].id);
            f[e + 5] = (byte)chunks[i].type;
            U24(f, e + 6, chunks[i].data.Length);
            Array.Copy(chunks[i].data, 0, f, starts[i], chunks[i].data.Length);
        }
        File.WriteAllBytes(path, f);
    }

    public static int Align(int v) { return (v + 3) & ~3; }
    public static void U16(byte[] b, int o, int v) { b[o] = (byte)v; b[o + 1] = (byte)(v >> 8); }
    public static void U24(byte[] b, int o, int v) { U16(b, o, v); b[o + 2] = (byte)(v >> 16); }
    public static void U32(byte[] b, int o, int v) { U24(b, o, v); b[o + 3] = (byte)(v >> 24); }
    public static void U16BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 8); b[o + 1] = (byte)v; }
    // fixed point: u16 fraction, then u16 integer part (never negative)
    public static void Fixed(byte[] b, int o, double v)
    {
        int q = (int)Math.Round(v * 65536);
        U16(b, o, q & 0xFFFF); U16(b, o + 2, q >> 16);
    }

    // Bitmap: +4 u16 format, +8 width, +10 height, pixel data from +28.
    static byte[] Bitmap(int format, int w, int h, List<byte> data)
    {
        var b = new byte[28 + data.Count];
        U16(b, 4, format); U16(b, 8, w); U16(b, 10, h);
        data.CopyTo(b, 28);
        return b;
    }

    // Format 2: w*h palette indices, row 0 first. pix(x, y) gives the index.
    public static byte[] Raw(int w, int h, Func<int, int, int> pix)
    {
        var d = new List<byte>(w * h);
        for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) d.Add((byte)pix(x, y));
        return Bitmap(2, w, h, d);
    }

    // Format 4: run-length. pix(x, y) < 0 is a transparent (skipped) pixel. Codes:
    // 00 n c fill; 1..127 literal; 80 lo hi skip (hi < 80h); 80 lo 80h|hi literal;
    // 80 lo C0h|hi c long fill; 81h..FFh short skip; 80 00 00 end. The codes cover exactly w*h
    // pixels, then come the end code and 4 zero bytes (7 bytes), then the palette if given:
    // MENURES reads the title's 256 RGB palette 7 bytes after the last code.
    public static byte[] Rle(int w, int h, Func<int, int, int> pix, byte[] palette = null)
    {
        int n = w * h;
        var p = new int[n];
        for (int y = 0; y < h; y++) for (int x = 0; x < w; x++) p[x + y * w] = pix(x, y);
        var o = new List<byte>();
        for (int i = 0; i < n;)
        {
            int v = p[i], L = 1;
            if (v < 0)
            {
                while (i + L < n && p[i + L] < 0 && L < 32767) L++;
                if (L < 128) o.Add((byte)(0x80 | L));
                else { o.Add(0x80); o.Add((byte)L); o.Add((byte)(L >> 8)); }
            }
            else
            {
                while (i + L < n && p[i + L] == v && L < 16383) L++;
                if (L >= 3)
                {
                    if (L < 256) { o.Add(0); o.Add((byte)L); o.Add((byte)v); }
                    else { o.Add(0x80); o.Add((byte)L); o.Add((byte)(0xC0 | (L >> 8))); o.Add((byte)v); }
                }
                else
                {
                    // literal up to the next transparent pixel or the next run of three
                    L = 0;
                    while (i + L < n && L < 16383 && p[i + L] >= 0
                           && !(i + L + 2 < n && p[i + L] == p[i + L + 1] && p[i + L] == p[i + L + 2])) L++;
                    if (L < 128) o.Add((byte)L);
                    else { o.Add(0x80); o.Add((byte)L); o.Add((byte)(0x80 | (L >> 8))); }
                    for (int k = 0; k < L; k++) o.Add((byte)p[i + k]);
                }
            }
            i += L;
        }
        o.AddRange(new byte[] { 0x80, 0, 0, 0, 0, 0, 0 });
        if (palette != null) o.AddRange(palette);
        return Bitmap(4, w, h, o);
    }
}
