/*
 * Stand-in for the Unity engine's built-in components and assets that the game's scripts use:
 * 2D physics bodies and contacts, renderers, text meshes, particles, cameras, audio, sprites and
 * textures. Nothing is drawn or heard; each keeps the state the scripts set and read.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    /// <summary>
    /// A plain 2D body: forces add to velocity, linear drag slows it, velocity moves the position;
    /// a kinematic body stays where it is (it loses its velocity). There is no collision detection:
    /// the host delivers contacts.
    /// </summary>
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float drag;
        public float mass = 1;
        bool m_isKinematic;
        Vector2 m_force;

        public bool isKinematic
        {
            get { return m_isKinematic; }
            set { m_isKinematic = value; if (value) { velocity = Vector2.zero; } }
        }

        public void AddForce(Vector2 force) { m_force += force; }

        internal void Step(float dt)
        {
            if (m_isKinematic) { m_force = Vector2.zero; return; }
            velocity += m_force * (dt / mass);
            m_force = Vector2.zero;
            velocity = velocity * (1f / (1f + drag * dt));
            transform.position += (Vector3)(velocity * dt);
        }
    }

    public class Collider2D : Behaviour { }

    public class Collision2D
    {
        public Collision2D(GameObject other) { gameObject = other; }
        public GameObject gameObject { get; }
    }

    [Serializable]
    public class Material
    {
        public Color color = Color.white;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public int sortingOrder;
        public Material material = new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public float emissionRate = 10;

        public void Clear() { }
    }

    /// <summary>An orthographic camera: viewport (0,0)-(1,1) covers 2 * orthographicSize in height around its position.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        float HalfHeight { get { return orthographicSize; } }
        float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / (2 * HalfWidth) + 0.5f, (p.y - c.y) / (2 * HalfHeight) + 0.5f, p.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (v.x - 0.5f) * 2 * HalfWidth, c.y + (v.y - 0.5f) * 2 * HalfHeight, c.z + v.z);
        }
    }

    public class AudioClip : Object
    {
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name };
        }
    }

    /// <summary>Keeps what would be playing: the clip, its loop, pitch and mute.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool mute;
        public float pitch = 1;
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public class Sprite : Object
    {
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { name = texture.name, texture = texture };
        }

        public Texture2D texture { get; private set; }
    }

    public enum TextureFormat { RGB24 }

    /// <summary>A texture that knows only its size: screen reads are blank, PNGs are blank images of that size.</summary>
    public class Texture2D : Object
    {
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }

        public int width { get; private set; }
        public int height { get; private set; }

        public void ReadPixels(Rect source, int destX, int destY) { }
        public void Apply() { }

        /// <summary>Reads the size from a PNG's header.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') { return false; }
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }

        /// <summary>A valid PNG of the texture's size, every pixel black.</summary>
        public byte[] EncodeToPNG()
        {
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            WriteInt(header, 0, width);
            WriteInt(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            WriteChunk(png, "IHDR", header);
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream z = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                z.Write(new byte[(width * 3 + 1) * height]);
            }
            WriteChunk(png, "IDAT", pixels.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteInt(byte[] b, int at, int value)
        {
            b[at] = (byte)(value >> 24); b[at + 1] = (byte)(value >> 16); b[at + 2] = (byte)(value >> 8); b[at + 3] = (byte)value;
        }

        static void WriteChunk(Stream s, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            WriteInt(chunk, 0, data.Length);
            for (int i = 0; i < 4; i++) { chunk[4 + i] = (byte)type[i]; }
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) { crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            }
            WriteInt(chunk, data.Length + 8, (int)~crc);
            s.Write(chunk);
        }
    }
}
