// Stand-in for the Unity engine: textures, sprites, materials, clips and WWW. Not Unity. Pixels
// are real; PNG and JPEG go through StbImageSharp / StbImageWriteSharp. Missing art loads blank.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum SpriteMeshType { FullRect, Tight }

    public class Texture : Object
    {
        internal int m_width;
        internal int m_height;
        internal Color[] m_pixels;

        public virtual int width { get { return m_width; } }
        public virtual int height { get { return m_height; } }
        public TextureWrapMode wrapMode { get; set; }

        internal void Allocate(int w, int h, Color fill)
        {
            m_width = w;
            m_height = h;
            m_pixels = new Color[w * h];
            for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = fill;
        }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height) { Allocate(width, height, Color.clear); }
        /// <summary>
        /// The format and the mip-chain flag are ignored here, unlike Unity, which honours them:
        /// every texture in this stub holds full RGBA colours.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        /// <summary>Missing art: a small blank texture.</summary>
        internal static Texture2D Blank(string name) { return new Texture2D(2, 2) { name = name }; }

        public Color[] GetPixels() { return (Color[])m_pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != m_pixels.Length) throw new ArgumentException("SetPixels: the array does not fit the texture.");
            Array.Copy(colors, m_pixels, colors.Length);
        }

        /// <summary>
        /// Unity clamps or repeats out-of-range coordinates by the wrap mode. This stub indexes the
        /// flat array directly, so an x past the width reads the next row, and anything beyond the
        /// array throws.
        /// </summary>
        public Color GetPixel(int x, int y) { return m_pixels[y * m_width + x]; }
        public void SetPixel(int x, int y, Color c) { m_pixels[y * m_width + x] = c; }
        public void Apply() { }

        public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }

        /// <summary>Reads from the active render texture, or from the screen, which nothing draws on:
        /// its pixels are black.</summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                {
                    int sx = (int)source.x + x, sy = (int)source.y + y, dx = destX + x, dy = destY + y;
                    if (dx < 0 || dy < 0 || dx >= m_width || dy >= m_height) continue;
                    Color c = Color.black;
                    if (from != null && sx >= 0 && sy >= 0 && sx < from.width && sy < from.height) c = from.m_pixels[sy * from.width + sx];
                    m_pixels[dy * m_width + dx] = c;
                }
        }

        byte[] Rgba(out int w, out int h)
        {
            w = m_width;
            h = m_height;
            var data = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color c = m_pixels[(h - 1 - y) * w + x];
                    int i = (y * w + x) * 4;
                    data[i] = Byte(c.r); data[i + 1] = Byte(c.g); data[i + 2] = Byte(c.b); data[i + 3] = Byte(c.a);
                }
            return data;
        }

        static byte Byte(float f) { return (byte)Math.Round(Mathf.Clamp01(f) * 255); }

        public byte[] EncodeToPNG()
        {
            int w, h;
            byte[] data = Rgba(out w, out h);
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WritePng(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms);
                return ms.ToArray();
            }
        }

        public byte[] EncodeToJPG(int quality)
        {
            int w, h;
            byte[] data = Rgba(out w, out h);
            using (var ms = new MemoryStream())
            {
                new ImageWriter().WriteJpg(data, w, h, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, ms, quality);
                return ms.ToArray();
            }
        }

        public bool LoadImage(byte[] bytes)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(bytes, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            Allocate(img.Width, img.Height, Color.clear);
            for (int y = 0; y < img.Height; y++)
                for (int x = 0; x < img.Width; x++)
                {
                    int i = (y * img.Width + x) * 4;
                    m_pixels[(img.Height - 1 - y) * img.Width + x] = new Color(img.Data[i] / 255f, img.Data[i + 1] / 255f, img.Data[i + 2] / 255f, img.Data[i + 3] / 255f);
                }
            return true;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { Allocate(width, height, Color.clear); }

        public static RenderTexture active { get; set; }

        /// <summary>
        /// Each call makes a new texture, and the release below does nothing, unlike Unity, which
        /// pools temporary render textures.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) { return new RenderTexture(width, height, depthBuffer); }
        public static void ReleaseTemporary(RenderTexture temp) { }
        public void DiscardContents() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        internal static Sprite Blank(string name)
        {
            Texture2D t = Texture2D.Blank(name);
            return new Sprite { name = name, texture = t, rect = new Rect(0, 0, t.width, t.height), pixelsPerUnit = 100 };
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return Create(texture, rect, pivot, 100f); }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            if (texture == null || rect.x < 0 || rect.y < 0 || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
            {
                Debug.LogError("Could not create sprite: the rectangle " + rect + " is outside the texture.");
                return null;
            }
            return new Sprite { name = texture.name, texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// A shader of any name is found in this stub, unlike Unity, which gives null when no
        /// shader has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        internal Material() { }
        public Material(Shader shader) { name = shader.name; }
        readonly System.Collections.Generic.Dictionary<string, float> m_floats = new System.Collections.Generic.Dictionary<string, float>();
        public void SetFloat(string name, float value) { m_floats[name] = value; }
        public Texture mainTexture { get; set; }
    }

    /// <summary>A blank clip: it has a name and no sound, so it lasts no time.</summary>
    public sealed class AudioClip : Object
    {
        public float length { get { return 0f; } }
    }

    /// <summary>Loads a local file (the game's art) synchronously: done as soon as it is made. A
    /// missing image loads as a blank texture without an error, and its path is logged once.</summary>
    public class WWW : CustomYieldInstruction, IDisposable
    {
        readonly string m_path;
        byte[] m_bytes;
        Texture2D m_texture;

        public WWW(string url)
        {
            this.url = url;
            m_path = url.StartsWith("file://") ? url.Substring(7) : url;
            if (File.Exists(m_path)) m_bytes = File.ReadAllBytes(m_path);
            else StandIn.LogOnce("missing art: " + m_path);
        }

        public string url { get; private set; }
        /// <summary>
        /// Always done and never an error, even for a missing file, unlike Unity's WWW, which
        /// reports such a failure in error.
        /// </summary>
        public bool isDone { get { return true; } }
        public string error { get { return null; } }
        public byte[] bytes { get { return m_bytes ?? new byte[0]; } }
        public string text { get { return m_bytes == null ? "" : System.Text.Encoding.UTF8.GetString(m_bytes); } }
        public override bool keepWaiting { get { return false; } }

        public Texture2D texture
        {
            get
            {
                if (m_texture == null)
                {
                    // A file that is not an image leaves the texture blank.
                    m_texture = Texture2D.Blank(Path.GetFileName(m_path));
                    if (m_bytes != null) m_texture.LoadImage(m_bytes);
                }
                return m_texture;
            }
        }

        public Texture2D textureNonReadable { get { return texture; } }

        public void Dispose() { }
    }

    public sealed class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor)
        {
            RenderTexture rt = RenderTexture.active;
            if (clearColor && rt != null) rt.Allocate(rt.width, rt.height, backgroundColor);
        }
    }

    public class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
            // Only textures of equal size are copied, and a size mismatch leaves the target
            // untouched, unlike Unity, which scales the source to fit the target.
            if (source.width == dest.width && source.height == dest.height) Array.Copy(source.m_pixels, dest.m_pixels, dest.m_pixels.Length);
        }
    }
}
