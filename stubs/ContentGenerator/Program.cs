// Stand-in: writes placeholder content in place of AlphaMorph's missing art, fonts, shaders and sound.
// Every asset listed in assets.txt becomes a MonoGame (DesktopGL, XNB version 5, uncompressed) .xnb file:
// blank textures, sprite fonts rasterised from DejaVu Sans, a low sphere model with a BasicEffect or a
// flat-colour effect, hand-written MGFX (OpenGL) effects, silent sound effects and silent songs (.ogg via oggenc).
// Usage: ContentGenerator <output Content folder> [asset list; default: assets.txt beside the program]
using System.Diagnostics;
using System.Globalization;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using static StbTrueTypeSharp.StbTrueType;

static unsafe class Program
{
    const string CONTENT_NAMESPACE = "Microsoft.Xna.Framework.Content.";
    const string XNA_ASSEMBLY = ", Microsoft.Xna.Framework, Version=4.0.0.0, Culture=neutral, PublicKeyToken=842cf8be1de50553";
    const string CORE_LIBRARY_ASSEMBLY = ", mscorlib, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089";
    const string FONT_FILE = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static string root;
    static readonly Dictionary<string, string[]> shaders = new();
    static readonly HashSet<string> written = new();
    static stbtt_fontinfo font;
    static byte[] ogg;

    static int Main(string[] args)
    {
        if (args.Length < 1) { Console.Error.WriteLine("usage: ContentGenerator <Content folder> [assets.txt]"); return 2; }
        try { Generate(args); return 0; }
        catch (Exception e) { Console.Error.WriteLine("ContentGenerator: " + e.Message); return 1; }
    }

    static void Generate(string[] args)
    {
        root = args[0];
        var list = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "assets.txt");
        foreach (var raw in File.ReadAllLines(list))
        {
            // Tokens are separated by spaces; a path with spaces is written in double quotes.
            var t = Regex.Matches(raw.Split('#')[0], "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToArray();
            if (t.Length == 0) continue;
            if (t[0] == "shader") { shaders[t[1]] = t; continue; }
            var opt = t.Skip(2).ToArray();
            var range = Regex.Match(t[1], @"\{(\d+)-(\d+)\}"); // "name{0-6}" stands for name0 .. name6
            int from = range.Success ? int.Parse(range.Groups[1].Value) : 0, to = range.Success ? int.Parse(range.Groups[2].Value) : 0;
            string[] names = range.Success ? [.. Enumerable.Range(from, to - from + 1).Select(i => t[1].Replace(range.Value, i.ToString()))] : [t[1]];
            foreach (var name in names.Where(n => written.Add(Norm(n)))) // one file per distinct path MonoGame resolves
                switch (t[0])
                {
                    case "texture": Texture(name, opt); break;
                    case "font": Font(name, opt); break;
                    case "model": Model(name, opt); break;
                    case "effect": Xnb(name, ["EffectReader"], 0, w => { w.Write7BitEncodedInt(1); var b = Mgfx(shaders[opt[0]]); w.Write(b.Length); w.Write(b); }); break;
                    case "sfx": Sfx(name); break;
                    case "song": Song(name); break;
                    default: throw new InvalidDataException("unknown asset kind: " + raw);
                }
        }
        Console.WriteLine($"ContentGenerator: wrote {written.Count} assets to {root}");
    }

    // MonoGame on Linux opens Path.Combine(RootDirectory, name) + ".xnb" after turning '\' into '/';
    // repeated '/' resolve to one directory level, and letter case is kept.
    static string Norm(string name) => Regex.Replace(name.Replace('\\', '/'), "/+", "/");

    static void Xnb(string name, string[] readers, int shared, Action<BinaryWriter> body)
    {
        var ms = new MemoryStream();
        var w = new BinaryWriter(ms, Encoding.UTF8);
        w.Write("XNBd"u8); w.Write((byte)5); w.Write((byte)0); w.Write(0); // size patched below
        w.Write7BitEncodedInt(readers.Length);
        foreach (var r in readers) { w.Write(CONTENT_NAMESPACE + r); w.Write(0); }
        w.Write7BitEncodedInt(shared);
        body(w);
        var bytes = ms.ToArray();
        BitConverter.TryWriteBytes(bytes.AsSpan(6), bytes.Length);
        var path = Path.Combine(root, Norm(name) + ".xnb");
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, bytes);
    }

    // ---- Textures: "texture PATH [N | WxH] [clear | white | frame]" (default 16x16 clear)
    static void Texture(string name, string[] opt)
    {
        int wd = 16, ht = 16;
        var size = opt.FirstOrDefault(o => char.IsDigit(o[0]));
        if (size != null) { var p = size.Split('x'); wd = int.Parse(p[0]); ht = int.Parse(p[^1]); }
        var fill = opt.Contains("white") ? 1 : opt.Contains("frame") ? 2 : 0;
        var px = new byte[wd * ht * 4];
        for (int y = 0; y < ht; y++)
            for (int x = 0; x < wd; x++)
                if (fill == 1 || fill == 2 && (x < 2 || y < 2 || x >= wd - 2 || y >= ht - 2))
                    px.AsSpan((y * wd + x) * 4, 4).Fill(255);
        Xnb(name, ["Texture2DReader"], 0, w => { w.Write7BitEncodedInt(1); TextureBody(w, wd, ht, px); });
    }

    static void TextureBody(BinaryWriter w, int wd, int ht, byte[] rgba)
    {
        w.Write(0); w.Write(wd); w.Write(ht); w.Write(1); // SurfaceFormat.Color, one level
        w.Write(rgba.Length); w.Write(rgba);
    }

    // ---- Sprite fonts: "font PATH PIXELSIZE [CODE=LABEL ...]"; a label replaces that character's glyph
    // with the label's letters in a box (the controller-button font draws buttons through '!', '\'' etc.).
    record Glyph(char C, byte[] A, int W, int H, int X, int Y, int Advance);

    static void Font(string name, string[] opt)
    {
        if (font == null)
        {
            if (!File.Exists(FONT_FILE)) throw new FileNotFoundException("DejaVu Sans is missing: apt-get install fonts-dejavu-core", FONT_FILE);
            var data = File.ReadAllBytes(FONT_FILE);
            font = new stbtt_fontinfo();
            stbtt_InitFont(font, (byte*)GCHandle.Alloc(data, GCHandleType.Pinned).AddrOfPinnedObject(), 0);
        }
        float px = float.Parse(opt[0], Inv), s = stbtt_ScaleForPixelHeight(font, px);
        int asc, desc, gap;
        stbtt_GetFontVMetrics(font, &asc, &desc, &gap);
        int ascent = (int)Math.Ceiling(asc * s), lineSpacing = (int)Math.Ceiling((asc - desc + gap) * s);
        var labels = opt.Skip(1).Select(o => o.Split('=', 2)).ToDictionary(p => (char)int.Parse(p[0]), p => p[1]);
        var chars = Enumerable.Range(32, 95).Concat(Enumerable.Range(160, 96)).Select(c => (char)c)
            .Concat("‘’“”…–—•€™").Where(c => labels.ContainsKey(c) || stbtt_FindGlyphIndex(font, c) != 0).Order();
        var glyphs = chars.Select(c => labels.TryGetValue(c, out var l) ? Label(c, l, s * 0.6f, lineSpacing) : Rasterise(c, s, ascent)).ToList();

        // Shelf-pack the glyphs into an atlas 256 pixels wide, one pixel apart.
        int aw = 256, cx = 1, cy = 1, rowH = 0;
        var at = new List<(int X, int Y)>();
        foreach (var g in glyphs)
        {
            if (cx + g.W + 1 > aw) { cx = 1; cy += rowH + 1; rowH = 0; }
            at.Add((cx, cy)); cx += g.W + 1; rowH = Math.Max(rowH, g.H);
        }
        int ah = cy + rowH + 1;
        var atlas = new byte[aw * ah * 4];
        for (int i = 0; i < glyphs.Count; i++)
            for (int y = 0; y < glyphs[i].H; y++)
                for (int x = 0; x < glyphs[i].W; x++)
                    atlas.AsSpan(((at[i].Y + y) * aw + at[i].X + x) * 4, 4).Fill(glyphs[i].A[y * glyphs[i].W + x]); // premultiplied white

        string Rect = "Microsoft.Xna.Framework.Rectangle" + XNA_ASSEMBLY, V3 = "Microsoft.Xna.Framework.Vector3" + XNA_ASSEMBLY;
        Xnb(name, ["SpriteFontReader", "Texture2DReader", $"ListReader`1[[{Rect}]]", "RectangleReader",
                   $"ListReader`1[[System.Char{CORE_LIBRARY_ASSEMBLY}]]", "CharReader", $"ListReader`1[[{V3}]]", "Vector3Reader"], 0, w =>
        {
            w.Write7BitEncodedInt(1);
            w.Write7BitEncodedInt(2); TextureBody(w, aw, ah, atlas);
            w.Write7BitEncodedInt(3); w.Write(glyphs.Count); // bounds in the atlas
            for (int i = 0; i < glyphs.Count; i++) { w.Write(at[i].X); w.Write(at[i].Y); w.Write(glyphs[i].W); w.Write(glyphs[i].H); }
            w.Write7BitEncodedInt(3); w.Write(glyphs.Count); // cropping: offset of the bitmap from the line's top
            foreach (var g in glyphs) { w.Write(0); w.Write(g.Y); w.Write(g.W); w.Write(g.H); }
            w.Write7BitEncodedInt(5); w.Write(glyphs.Count);
            foreach (var g in glyphs) w.Write(g.C);
            w.Write(lineSpacing); w.Write(0f);
            w.Write7BitEncodedInt(7); w.Write(glyphs.Count); // left bearing, width, right bearing
            foreach (var g in glyphs) { w.Write((float)g.X); w.Write((float)g.W); w.Write((float)(g.Advance - g.X - g.W)); }
            w.Write(true); w.Write('?');
        });
    }

    static Glyph Rasterise(char c, float s, int ascent)
    {
        int adv, lsb, x0, y0, x1, y1;
        stbtt_GetCodepointHMetrics(font, c, &adv, &lsb);
        stbtt_GetCodepointBitmapBox(font, c, s, s, &x0, &y0, &x1, &y1);
        int w = Math.Max(x1 - x0, 0), h = Math.Max(y1 - y0, 0);
        var a = new byte[w * h];
        if (w * h > 0) fixed (byte* p = a) stbtt_MakeCodepointBitmap(font, p, w, h, w, s, s, c);
        return new Glyph(c, a, w, h, x0, ascent + y0, (int)Math.Round(adv * s));
    }

    static Glyph Label(char c, string text, float s, int lineSpacing)
    {
        var parts = text.Select(ch => Rasterise(ch, s, 0)).ToList();
        int h = lineSpacing - 4, pad = 4, w = parts.Sum(p => p.Advance) + 2 * pad, baseline = (int)(h * 0.72f);
        var a = new byte[w * h];
        int pen = pad;
        foreach (var p in parts)
        {
            for (int y = 0; y < p.H; y++)
                for (int x = 0; x < p.W; x++)
                {
                    int ty = baseline + p.Y + y, tx = pen + p.X + x;
                    if (ty >= 0 && ty < h && tx >= 0 && tx < w) a[ty * w + tx] = Math.Max(a[ty * w + tx], p.A[y * p.W + x]);
                }
            pen += p.Advance;
        }
        for (int x = 0; x < w; x++) a[x] = a[(h - 1) * w + x] = 255; // box around the label
        for (int y = 0; y < h; y++) a[y * w] = a[y * w + w - 1] = 255;
        return new Glyph(c, a, w, h, 1, 2, w + 2);
    }

    // ---- Models: "model PATH [r=RADIUS] [color=RRGGBB] [inside] [shader=NAME]": one mesh, one part, one
    // bone; a low sphere of that radius (also its bounding sphere) with Position, Normal, TextureCoordinate.
    // "inside" winds it to be seen from within (sky sphere); shader=NAME embeds that effect instead of a BasicEffect.
    static void Model(string name, string[] opt)
    {
        string Opt(string key, string def) => opt.FirstOrDefault(o => o.StartsWith(key + "="))?[(key.Length + 1)..] ?? def;
        float r = float.Parse(Opt("r", "1"), Inv);
        var color = Hex(Opt("color", "b0b0b0"));
        var shader = Opt("shader", null);
        bool inside = opt.Contains("inside");
        const int stacks = 8, slices = 16;
        var verts = new List<float>();
        for (int i = 0; i <= stacks; i++)
            for (int j = 0; j <= slices; j++)
            {
                double th = Math.PI * i / stacks, ph = 2 * Math.PI * j / slices;
                var n = new Vector3((float)(Math.Sin(th) * Math.Cos(ph)), (float)Math.Cos(th), (float)(Math.Sin(th) * Math.Sin(ph)));
                verts.AddRange([n.X * r, n.Y * r, n.Z * r, n.X, n.Y, n.Z, (float)j / slices, (float)i / stacks]);
            }
        Vector3 P(int k) => new(verts[k * 8], verts[k * 8 + 1], verts[k * 8 + 2]);
        var idx = new List<ushort>();
        for (int i = 0; i < stacks; i++)
            for (int j = 0; j < slices; j++)
            {
                int a = i * (slices + 1) + j, b = a + slices + 1;
                foreach (var (p, q, u) in new[] { (a, b, a + 1), (a + 1, b, b + 1) })
                {
                    var cross = Vector3.Cross(P(q) - P(p), P(u) - P(p));
                    if (cross.Length() < 1e-6f * r * r) continue; // degenerate at the poles
                    // XNA culls counter-clockwise faces: outward faces must turn clockwise seen from outside.
                    bool swap = Vector3.Dot(cross, P(p) + P(q) + P(u)) > 0 != inside;
                    idx.AddRange(swap ? [(ushort)p, (ushort)u, (ushort)q] : [(ushort)p, (ushort)q, (ushort)u]);
                }
            }
        int nv = verts.Count / 8;
        Xnb(name, ["ModelReader", "StringReader", "VertexBufferReader", "VertexDeclarationReader", "IndexBufferReader",
                   shader == null ? "BasicEffectReader" : "EffectReader"], 3, w =>
        {
            w.Write7BitEncodedInt(1);
            w.Write(1u); // bones
            w.Write7BitEncodedInt(2); w.Write("Root");
            foreach (var f in new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }) w.Write(f);
            w.Write((byte)0); w.Write(0u); // no parent, no children
            w.Write(1); // meshes
            w.Write7BitEncodedInt(2); w.Write("Mesh");
            w.Write((byte)1); // parent bone 0
            w.Write(0f); w.Write(0f); w.Write(0f); w.Write(r); // bounding sphere
            w.Write7BitEncodedInt(0); // tag
            w.Write(1); // parts
            w.Write(0); w.Write(nv); w.Write(0); w.Write(idx.Count / 3);
            w.Write7BitEncodedInt(0); // tag
            w.Write7BitEncodedInt(1); w.Write7BitEncodedInt(2); w.Write7BitEncodedInt(3); // shared vb, ib, effect
            w.Write((byte)1); // root bone
            w.Write7BitEncodedInt(0); // tag
            // shared resource 1: vertex buffer
            w.Write7BitEncodedInt(3);
            w.Write(32); w.Write(3); // stride, elements: offset, format, usage, usage index
            foreach (var e in new[] { 0, 2, 0, 0, 12, 2, 3, 0, 24, 1, 2, 0 }) w.Write(e);
            w.Write((uint)nv);
            foreach (var f in verts) w.Write(f);
            // shared resource 2: 16-bit index buffer
            w.Write7BitEncodedInt(5); w.Write(true); w.Write(idx.Count * 2);
            foreach (var i in idx) w.Write(i);
            // shared resource 3: the effect
            if (shader == null)
            {
                w.Write7BitEncodedInt(6); w.Write(""); // no texture
                w.Write(color.X); w.Write(color.Y); w.Write(color.Z); // diffuse
                w.Write(0f); w.Write(0f); w.Write(0f); // emissive
                w.Write(0.2f); w.Write(0.2f); w.Write(0.2f); w.Write(16f); // specular, power
                w.Write(1f); w.Write(false); // alpha, vertex colours
            }
            else { w.Write7BitEncodedInt(6); var b = Mgfx(shaders[shader]); w.Write(b.Length); w.Write(b); }
        });
    }

    static Vector4 Hex(string h) => new(Convert.ToInt32(h[..2], 16) / 255f, Convert.ToInt32(h[2..4], 16) / 255f,
        Convert.ToInt32(h[4..6], 16) / 255f, h.Length >= 8 ? Convert.ToInt32(h[6..8], 16) / 255f : 1f);

    // ---- Effects: "shader NAME TECHNIQUE RRGGBB[AA] TRANSFORM PARAM:TYPE ..." defines an MGFX effect (not a file);
    // "effect PATH NAME" writes it. TRANSFORM names the matrix parameters that take a position to clip space, in
    // order (A*B*C); a "sky:" prefix drops the first matrix's translation and puts the geometry at the far plane.
    // TYPE: float bool vec2 vec3 vec4 matrix tex tex2d texcube. One pass draws everything in the flat colour.
    static byte[] Mgfx(string[] d)
    {
        var color = Hex(d[3]);
        bool sky = d[4].StartsWith("sky:");
        var xf = d[4].Replace("sky:", "").Split('*');
        var ps = d.Skip(5).Select(p => p.Split(':')).ToList();
        var body = new MemoryStream();
        var w = new BinaryWriter(body);
        string F(float f) => f.ToString("0.0####", Inv);
        var vs = new StringBuilder($"uniform vec4 vs_uniforms_vec4[{4 * xf.Length}];\nuniform vec4 posFixup;\nattribute vec4 vs_v0;\nvoid main()\n{{\n\tvec4 p = vs_v0;\n");
        for (int m = 0; m < xf.Length; m++)
        {
            string u(int k) => $"vs_uniforms_vec4[{4 * m + k}]";
            var v = sky && m == 0 ? "vec4(p.xyz, 0.0)" : "p";
            vs.Append($"\tp = vec4(dot({v}, {u(0)}), dot({v}, {u(1)}), dot({v}, {u(2)}), dot({v}, {u(3)}));\n");
            if (sky && m == 0) vs.Append("\tp.w = 1.0;\n");
        }
        vs.Append("\tgl_Position = p;\n\tgl_Position.y = gl_Position.y * posFixup.y;\n\tgl_Position.xy += posFixup.zw * gl_Position.ww;\n" +
                  "\tgl_Position.z = gl_Position.z * 2.0 - gl_Position.w;\n" + (sky ? "\tgl_Position.z = gl_Position.w * 0.99999;\n" : "") + "}\n");
        var fs = $"#ifdef GL_ES\nprecision mediump float;\n#endif\nvoid main()\n{{\n\tgl_FragColor = vec4({F(color.X)}, {F(color.Y)}, {F(color.Z)}, {F(color.W)});\n}}\n";

        // Constant buffer: the transform matrices, one after another.
        w.Write(1);
        w.Write("vs_uniforms_vec4"); w.Write((short)(64 * xf.Length)); w.Write(xf.Length);
        for (int m = 0; m < xf.Length; m++)
        {
            int i = ps.FindIndex(p => p[0] == xf[m] && p[1] == "matrix");
            if (i < 0) throw new InvalidDataException($"transform matrix {xf[m]} is not a matrix parameter of {d[1]}");
            w.Write(i); w.Write((ushort)(64 * m));
        }
        w.Write(2); // shaders
        foreach (var (vertex, src) in new[] { (true, vs.ToString()), (false, fs) })
        {
            w.Write(vertex); var b = Encoding.ASCII.GetBytes(src); w.Write(b.Length); w.Write(b);
            w.Write((byte)0); // samplers
            if (vertex) { w.Write((byte)1); w.Write((byte)0); w.Write((byte)1); w.Write("vs_v0"); w.Write((byte)0); w.Write((byte)0); w.Write((short)0); }
            else { w.Write((byte)0); w.Write((byte)0); }
        }
        w.Write(ps.Count);
        foreach (var p in ps)
        {
            // class (Scalar 0, Vector 1, Matrix 2, Object 3), type (Bool 1, Single 3, Texture 5, Texture2D 7, TextureCube 9), rows, columns
            var (cls, type, rows, cols) = p[1] switch
            {
                "float" => (0, 3, 1, 1), "bool" => (0, 1, 1, 1), "vec2" => (1, 3, 1, 2), "vec3" => (1, 3, 1, 3), "vec4" => (1, 3, 1, 4),
                "matrix" => (2, 3, 4, 4), "tex" => (3, 5, 0, 0), "tex2d" => (3, 7, 0, 0), "texcube" => (3, 9, 0, 0),
                _ => throw new InvalidDataException("unknown parameter type " + p[1])
            };
            w.Write((byte)cls); w.Write((byte)type); w.Write(p[0]); w.Write(""); w.Write(0);
            w.Write((byte)rows); w.Write((byte)cols); w.Write(0); w.Write(0);
            for (int k = 0; k < rows * cols; k++) w.Write(cls == 2 && k % 5 == 0 ? 1f : 0f); // matrices start as identity
        }
        w.Write(1); w.Write(d[2]); w.Write(0); // technique, no annotations
        w.Write(1); w.Write("P0"); w.Write(0); w.Write(0); w.Write(1); // pass: vertex shader 0, pixel shader 1
        w.Write(false); w.Write(false); w.Write(false); // keep the device's blend, depth and rasterizer states
        w.Write("MGFX"u8);
        var bytes = body.ToArray();
        var blob = new MemoryStream();
        blob.Write("MGFX"u8); blob.WriteByte(10); blob.WriteByte(0); // version 10, OpenGL profile
        blob.Write(BitConverter.GetBytes(Fnv(bytes))); // effect key: effects with equal keys share one cached copy
        blob.Write(bytes);
        return blob.ToArray();
    }

    static int Fnv(byte[] b) { uint h = 2166136261; foreach (var x in b) h = (h ^ x) * 16777619; return (int)h; }

    // ---- Sound: "sfx PATH" writes 0.1 s of silent 16-bit mono PCM; "song PATH" writes PATH.ogg (one silent
    // second, encoded by oggenc) and a Song .xnb naming it; MonoGame resolves the name beside the .xnb.
    static readonly byte[] WaveFormat = [1, 0, 1, 0, 0x22, 0x56, 0, 0, 0x44, 0xAC, 0, 0, 2, 0, 16, 0, 0, 0]; // PCM, mono, 22050 Hz

    static void Sfx(string name) => Xnb(name, ["SoundEffectReader"], 0, w =>
    {
        w.Write7BitEncodedInt(1);
        w.Write(WaveFormat.Length); w.Write(WaveFormat);
        w.Write(4410); w.Write(new byte[4410]);
        w.Write(0); w.Write(2205); w.Write(100); // loop start, loop length (samples), duration ms
    });

    static void Song(string name)
    {
        ogg ??= EncodeSilence();
        var file = Norm(name);
        Xnb(name, ["SongReader", "Int32Reader"], 0, w =>
        {
            w.Write7BitEncodedInt(1); w.Write(Path.GetFileName(file) + ".ogg");
            w.Write7BitEncodedInt(2); w.Write(1000);
        });
        File.WriteAllBytes(Path.Combine(root, file + ".ogg"), ogg);
    }

    static byte[] EncodeSilence()
    {
        var dir = Directory.CreateTempSubdirectory("contentgen");
        string wav = Path.Combine(dir.FullName, "silence.wav"), oggFile = Path.Combine(dir.FullName, "silence.ogg");
        const int data = 44100; // one second of 22050 Hz 16-bit mono
        using (var w = new BinaryWriter(File.Create(wav)))
        {
            w.Write("RIFF"u8); w.Write(36 + data); w.Write("WAVEfmt "u8); w.Write(16); w.Write(WaveFormat, 0, 16);
            w.Write("data"u8); w.Write(data); w.Write(new byte[data]);
        }
        try
        {
            using var p = Process.Start(new ProcessStartInfo("oggenc", ["-Q", "-s", "1", "-o", oggFile, wav]) { RedirectStandardError = true });
            var err = p.StandardError.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new Exception("oggenc failed: " + err);
        }
        catch (System.ComponentModel.Win32Exception)
        {
            throw new Exception("oggenc was not found; it encodes the silent songs: apt-get install -y vorbis-tools");
        }
        var bytes = File.ReadAllBytes(oggFile);
        dir.Delete(true);
        return bytes;
    }
}
