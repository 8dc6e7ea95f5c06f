// Stand-in for the Unity engine (not the engine itself): web requests, textures, sound, cameras and
// meshes. Nothing is drawn or heard; the state that the scripts read is kept.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>A real HTTP request (GET, or POST when there is a body) or a file read.</summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        readonly Task task;
        byte[] body = new byte[0];
        string failure;

        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            task = Task.Run(() => Fetch(url, postData, headers));
        }

        async Task Fetch(string address, byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (!address.Contains("://") || address.StartsWith("file:"))
                {
                    string path = address.StartsWith("file:") ? address.Substring(7) : address;
                    if (File.Exists(path)) body = File.ReadAllBytes(path);
                    else failure = "Couldn't open file " + path;
                    return;
                }
                HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, address);
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (KeyValuePair<string, string> h in headers)
                        if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                        {
                            request.Content.Headers.Remove(h.Key);
                            request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                HttpResponseMessage response = await client.SendAsync(request);
                body = await response.Content.ReadAsByteArrayAsync();
                if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone ? body : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        public Texture2D texture { get { return Texture2D.FromBytes(bytes); } }
        public void Dispose() { }
    }

    public class Texture2D : Object
    {
        byte[] png;
        public int width { get; private set; }
        public int height { get; private set; }

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        /// <summary>Size from a PNG header; other data gives the engine's 8x8 placeholder.</summary>
        internal static Texture2D FromBytes(byte[] data)
        {
            bool isPng = data.Length >= 24 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G';
            if (!isPng) return new Texture2D(8, 8);
            Texture2D t = new Texture2D(BigEndian(data, 16), BigEndian(data, 20));
            t.png = data;
            return t;
        }

        static int BigEndian(byte[] b, int at) { return b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]; }

        /// <summary>The loaded PNG as it was, or a blank one of this size.</summary>
        public byte[] EncodeToPNG()
        {
            if (png != null) return png;
            // Unity encodes the texture's real pixels; this stub has none, so a new texture
            // encodes as transparent black, each row a zero filter byte plus four zero bytes per
            // pixel in 8-bit RGBA (colour type 6).
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Fastest))
                z.Write(new byte[(width * 4 + 1) * height], 0, (width * 4 + 1) * height);
            MemoryStream file = new MemoryStream();
            file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
            byte[] header = new byte[13];
            Put(header, 0, width); Put(header, 4, height); header[8] = 8; header[9] = 6;
            Chunk(file, "IHDR", header); Chunk(file, "IDAT", pixels.ToArray()); Chunk(file, "IEND", new byte[0]);
            return file.ToArray();
        }

        static void Put(byte[] b, int at, int v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] b = new byte[data.Length + 12];
            Put(b, 0, data.Length);
            Encoding.ASCII.GetBytes(type).CopyTo(b, 4);
            data.CopyTo(b, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= b[i];
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            Put(b, data.Length + 8, (int)~crc);
            s.Write(b, 0, b.Length);
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // rect and pivot are ignored in this stub; Unity keeps both on the sprite.
            return new Sprite { texture = texture };
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = lengthSamples / (float)frequency };
        }
    }

    /// <summary>No sound device: a source plays for its clip's length, or until stopped when looping.</summary>
    public class AudioSource : Behaviour
    {
        float startedAt;
        bool playing;
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;

        public bool isPlaying { get { return playing && clip != null && (loop || Time.time - startedAt < clip.length); } }
        public void Play() { playing = true; startedAt = Time.time; }
        public void Stop() { playing = false; }
    }

    public class Camera : Behaviour
    {
        Matrix4x4? custom;
        public float fieldOfView = 60f;
        /// <summary>
        /// Fixed at 16:9 in this stub; in Unity the aspect follows the screen or render target
        /// unless a script sets it.
        /// </summary>
        public float aspect = 16f / 9f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;

        public Matrix4x4 projectionMatrix
        {
            get { return custom ?? Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
            set { custom = value; }
        }

        public void ResetProjectionMatrix() { custom = null; }
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material() { }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Mesh : Object { }

    public class Renderer : Component
    {
        Material instance;
        public Material sharedMaterial;

        /// <summary>Like the engine, the first read makes this renderer's own copy.</summary>
        public Material material
        {
            get { return instance ?? (sharedMaterial = instance = new Material(sharedMaterial ?? new Material())); }
        }
    }

    public class MeshRenderer : Renderer { }
    public class MeshFilter : Component { public Mesh sharedMesh; }
    public class Collider : Component { }
    public class MeshCollider : Collider { public Mesh sharedMesh; }
}
