// Stand-in for the Unity engine: camera, audio, sprites, animator, textures, canvas and the
// Android bridge. No device: components hold their state and nothing is drawn or played.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
    /// <summary>An orthographic camera; the screen is Screen.width by Screen.height pixels.</summary>
    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public Color backgroundColor = Color.black;

        /// <summary>The enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Runtime.SceneObjects())
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled && go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        float UnitsPerPixel => 2 * orthographicSize / Screen.height;

        /// <summary>
        /// Only the camera position is used, so rotation and the viewport rect are ignored, unlike
        /// Unity, where an orthographic camera maps screen points along its own rotated axes.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3(eye.x + (position.x - Screen.width / 2f) * UnitsPerPixel,
                               eye.y + (position.y - Screen.height / 2f) * UnitsPerPixel, eye.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            return new Vector3((position.x - eye.x) / UnitsPerPixel + Screen.width / 2f,
                               (position.y - eye.y) / UnitsPerPixel + Screen.height / 2f, position.z - eye.z);
        }
    }

    public sealed class AudioClip : Object { }

    public static class AudioListener
    {
        public static float volume { get; set; } = 1;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool mute;
        public bool ignoreListenerVolume;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void PlayOneShot(AudioClip oneShot) { }
        public void Pause() => isPlaying = false;
        public void UnPause() => isPlaying = true;
    }

    public sealed class Sprite : Object
    {
        /// <summary>
        /// The texture, rect and pivot are ignored and an empty sprite is returned, unlike Unity,
        /// which cuts the sprite from that region of the texture.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite();
    }

    public sealed class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        public Color color = Color.white;
        public int sortingOrder;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public bool IsName(string name) => state == name;
    }

    /// <summary>
    /// Holds the current state; the scene gives which state each trigger leads to. A trigger with
    /// no entry leaves the state as it is. Nothing is animated.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        public Dictionary<string, string> triggerStates = new Dictionary<string, string>();
        public string state = "";
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// The state changes within the call; in Unity the trigger stays set until a transition
        /// takes it on a later update, so the old state is read until then.
        /// </summary>
        public void SetTrigger(string name)
        {
            if (triggerStates.TryGetValue(name, out string next))
            {
                state = next;
            }
        }

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo { state = state };
    }

    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public enum TextureFormat { RGB24 = 3 }

    /// <summary>Nothing is drawn, so the screen reads as the main camera's background colour.</summary>
    public sealed class Texture2D : Object
    {
        readonly int width, height;
        readonly byte[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            pixels = new byte[width * height * 3];
        }

        public void ReadPixels(Rect source, int destX, int destY)
        {
            Color c = Camera.main != null ? Camera.main.backgroundColor : Color.black;
            byte[] rgb = { ToByte(c.r), ToByte(c.g), ToByte(c.b) };
            for (int y = 0; y < (int)source.height && destY + y < height; y++)
            {
                for (int x = 0; x < (int)source.width && destX + x < width; x++)
                {
                    Array.Copy(rgb, 0, pixels, ((destY + y) * width + destX + x) * 3, 3);
                }
            }
        }

        static byte ToByte(float f) => (byte)Mathf.RoundToInt(Mathf.Clamp01(f) * 255);

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new MemoryStream();
            WriteBigEndian(header, width);
            WriteBigEndian(header, height);
            header.Write(new byte[] { 8, 2, 0, 0, 0 });
            WriteChunk(png, "IHDR", header.ToArray());

            var data = new MemoryStream();
            using (var zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
            {
                // Rows top first with filter 0; the texture's row 0 is the bottom of the screen.
                for (int y = height - 1; y >= 0; y--)
                {
                    zlib.WriteByte(0);
                    zlib.Write(pixels, y * width * 3, width * 3);
                }
            }
            WriteChunk(png, "IDAT", data.ToArray());
            WriteChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static void WriteBigEndian(Stream s, int value)
        {
            s.Write(new[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value });
        }

        static void WriteChunk(Stream s, string type, byte[] body)
        {
            byte[] typeAndBody = type.Select(c => (byte)c).Concat(body).ToArray();
            WriteBigEndian(s, body.Length);
            s.Write(typeAndBody);
            WriteBigEndian(s, (int)Crc32(typeAndBody));
        }

        static uint Crc32(byte[] bytes)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in bytes)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
                }
            }
            return ~crc;
        }
    }

    public delegate void AndroidJavaRunnable();

    /// <summary>No Android device here: each call is printed and a given runnable is run.</summary>
    public class AndroidJavaObject
    {
        readonly string label;

        public AndroidJavaObject(string className, params object[] args)
        {
            label = className;
            Print("new " + className, args);
        }

        private protected AndroidJavaObject(string label, bool quiet)
        {
            this.label = label;
        }

        private protected void Print(string call, object[] args)
        {
            Console.WriteLine("[android] " + call + "(" + string.Join(", ", args.Select(Describe)) + ")");
            // Each runnable argument is run at once on the calling thread, before the call
            // returns; on Android it runs only when the Java side invokes it.
            foreach (AndroidJavaRunnable runnable in args.OfType<AndroidJavaRunnable>())
            {
                runnable();
            }
        }

        static string Describe(object arg) => arg switch
        {
            null => "null",
            string s => "\"" + s + "\"",
            AndroidJavaObject o => o.label,
            AndroidJavaRunnable _ => "runnable",
            _ => arg.ToString(),
        };

        public void Call(string methodName, params object[] args) => Print(label + "." + methodName, args);

        /// <summary>Returns the receiver, as the builder and intent setters do.</summary>
        public T Call<T>(string methodName, params object[] args)
        {
            Print(label + "." + methodName, args);
            return this is T self ? self : Result<T>(label + "." + methodName + "()");
        }

        /// <summary>
        /// The field is not read: a string result is the dotted name itself and any other type gets
        /// a new object labelled with it, unlike Unity, which reads the Java field.
        /// </summary>
        public T GetStatic<T>(string fieldName) => Result<T>(label + "." + fieldName);

        public T CallStatic<T>(string methodName, params object[] args)
        {
            Print(label + "." + methodName, args);
            return Result<T>(label + "." + methodName + "()");
        }

        static T Result<T>(string name) =>
            typeof(T) == typeof(string) ? (T)(object)name : (T)(object)new AndroidJavaObject(name, true);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
