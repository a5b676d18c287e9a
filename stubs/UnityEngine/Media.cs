// Stands in for the Unity engine (part 7: assets, audio and the renderer). TextAsset, Texture2D and AudioSource keep
// their state; Camera, GL, Graphics, Material and RenderTexture draw nothing.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
        public override string ToString() => text;
    }

    public class Sprite : Object { }

    public enum FilterMode { Trilinear = 2 }
    public enum TextureFormat { RGB24 = 3 }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public FilterMode filterMode { get; set; }
        public int anisoLevel { get; set; }
    }

    public class Texture2D : Texture
    {
        Color32[] pixels;
        public Texture2D(int width, int height)
        {
            this.width = width; this.height = height;
            pixels = new Color32[width * height];
        }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors) => pixels = (Color32[])colors.Clone();
        public void Apply() { }
        /// <summary>
        /// Copies nothing: in Unity this reads the active render target into the texture's pixels,
        /// but here the kept pixels stay as they were, so a later EncodeToPNG shows the old ones.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }

        // A plain RGBA PNG of the kept pixels (rows bottom-up, as Unity stores them).
        public byte[] EncodeToPNG()
        {
            var raw = new MemoryStream();
            for (int y = height - 1; y >= 0; y--)
            {
                raw.WriteByte(0);
                for (int x = 0; x < width; x++) { var p = pixels[y * width + x]; raw.Write(new[] { p.r, p.g, p.b, p.a }); }
            }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            Chunk(png, "IHDR", BE(width).Concat(BE(height)).Concat(new byte[] { 8, 6, 0, 0, 0 }).ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }
        static byte[] BE(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        static void Chunk(Stream s, string type, byte[] data)
        {
            var td = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            uint crc = 0xFFFFFFFF;
            foreach (var b in td) { crc ^= b; for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            s.Write(BE(data.Length)); s.Write(td); s.Write(BE((int)~crc));
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
        public static RenderTexture active { get; set; }
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; }
        public void Release() { }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Material(Shader shader) { }
        public bool SetPass(int pass) => true;
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst)
        {
            // Only Texture2D to Texture2D copies here, and sizes go unchecked; Unity also copies
            // from a render texture on the GPU and reports an error when sizes differ, while here
            // dst takes src's pixel count under its own width and height.
            if (src is Texture2D s && dst is Texture2D d) d.SetPixels32(s.GetPixels32());
        }
    }

    public static class GL
    {
        public const int LINES = 1;
        public static void PushMatrix() { }
        public static void PopMatrix() { }
        public static void LoadPixelMatrix() { }
        public static void Begin(int mode) { }
        public static void End() { }
        public static void Color(Color c) { }
        public static void Vertex(Vector3 v) { }
    }

    public enum CameraClearFlags { SolidColor = 2 }

    public class Camera : Behaviour
    {
        public static Camera main => (Camera)UnityPlayer.AllObjects(typeof(Camera), false).FirstOrDefault(c => ((Camera)c).enabled && ((Camera)c).gameObject.tag == "MainCamera");
        public float fieldOfView { get; set; } = 60f;
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; }
        public Color backgroundColor { get; set; }
        public RenderTexture targetTexture { get; set; }
        public int targetDisplay { get; set; }
        // Renders nothing, but calls OnPostRender on the camera's scripts as a render does.
        public void Render()
        {
            foreach (var c in gameObject.components.ToArray()) if (c is MonoBehaviour m && m.live) UnityPlayer.Call(m, "OnPostRender");
        }
    }

    public class Collider : Behaviour { }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    // Keeps what it was told: a clip counts as playing for its length in unscaled time.
    public class AudioSource : Behaviour
    {
        double playingUntil;
        public float volume { get; set; } = 1f;
        public bool isPlaying => UnityPlayer.unscaledTime < playingUntil;
        public void PlayOneShot(AudioClip c)
        {
            if (!c) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            playingUntil = Math.Max(playingUntil, UnityPlayer.unscaledTime + c.length);
        }
        public void Stop() => playingUntil = 0;
    }
}
