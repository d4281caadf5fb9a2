// A stand-in for the Unity engine: only the members that src/ and example/ call. There is no
// renderer, sound or input device: the host (example/) builds the scene, paints the screen image
// and plays each frame with Host.PlayFrame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using StbImageWriteSharp;
using N = System.Numerics;

namespace UnityEngine
{
    // The stand-in's own player loop, called by the host.
    public static class Host
    {
        internal static List<GameObject> Objects = new List<GameObject>();
        internal static List<MonoBehaviour> Behaviours = new List<MonoBehaviour>();
        static List<IEnumerator> EndOfFrame = new List<IEnumerator>();

        public static void Clear()
        {
            Objects.Clear();
            Behaviours.Clear();
            EndOfFrame.Clear();
        }

        // Start once before the first Update, then Update and OnGUI on each behaviour of an active
        // object in creation order; then the coroutines that wait for the end of the frame.
        public static void PlayFrame(float time, params KeyCode[] released)
        {
            Time.time = time;
            Input.Released = released;
            foreach (var b in Behaviours.ToArray())
            {
                if (!b.Started && b.gameObject.activeInHierarchy)
                {
                    b.Started = true;
                    Call(b, "Start");
                }
            }
            GUI.Draws.Clear();
            foreach (var method in new[] { "Update", "OnGUI" })
            {
                foreach (var b in Behaviours.ToArray())
                {
                    if (b.Started && b.gameObject.activeInHierarchy)
                        Call(b, method);
                }
            }
            var waiting = EndOfFrame.ToArray();
            EndOfFrame.Clear();
            foreach (var routine in waiting)
                Resume(routine);
        }

        static object Call(object target, string method)
        {
            var found = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return found == null ? null : found.Invoke(target, null);
        }

        internal static void StartCoroutine(MonoBehaviour target, string method)
        {
            Resume((IEnumerator)Call(target, method));
        }

        // Runs up to the next yield; every yield waits for the end of the frame.
        static void Resume(IEnumerator routine)
        {
            // Every yield here waits for the end of the frame, whatever the routine yields; Unity
            // treats the yielded value as the wait, so null, for one, resumes after the next
            // frame's Update.
            if (routine.MoveNext())
                EndOfFrame.Add(routine);
        }
    }

    public static class Time
    {
        public static float time;
    }

    public enum KeyCode { Space, Mouse0 }

    public static class Input
    {
        public static KeyCode[] Released = new KeyCode[0];
        public static KeyCode[] Pressed = new KeyCode[0];

        public static bool GetKeyUp(KeyCode key) { return Released.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return Pressed.Contains(key); }
    }

    public static class Application
    {
        /// <summary>
        /// A fixed, settable value here; in Unity dataPath is read-only and points at the project's
        /// data folder.
        /// </summary>
        public static string dataPath = ".";
    }

    public static class Screen
    {
        /// <summary>
        /// The image is a fixed 640 by 480 here; Unity reports the size of the actual window or
        /// display.
        /// </summary>
        public static int width = 640;
        public static int height = 480;
        // RGB, bottom row first, painted by the host.
        public static byte[] Pixels = new byte[640 * 480 * 3];
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return (N.Vector3)a + (N.Vector3)b; }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return (N.Vector3)a - (N.Vector3)b; }
        public static implicit operator N.Vector3(Vector3 v) { return new N.Vector3(v.x, v.y, v.z); }
        public static implicit operator Vector3(N.Vector3 v) { return new Vector3(v.X, v.Y, v.Z); }
    }

    public struct Quaternion
    {
        N.Quaternion q;

        Quaternion(N.Quaternion q) { this.q = q; }

        public static Quaternion identity { get { return new Quaternion(N.Quaternion.Identity); } }

        // Degrees, applied z, then x, then y.
        public static Quaternion Euler(float x, float y, float z)
        {
            const float r = MathF.PI / 180;
            return new Quaternion(N.Quaternion.CreateFromYawPitchRoll(y * r, x * r, z * r));
        }

        public static Quaternion Inverse(Quaternion a) { return new Quaternion(N.Quaternion.Inverse(a.q)); }
        public static Quaternion operator *(Quaternion a, Quaternion b) { return new Quaternion(a.q * b.q); }
        public static Vector3 operator *(Quaternion a, Vector3 v) { return N.Vector3.Transform(v, a.q); }

        // The three angles of Euler back, read off the forward, right and up axes, each in [0, 360).
        public Vector3 eulerAngles
        {
            get
            {
                var f = N.Vector3.Transform(N.Vector3.UnitZ, q);
                var r = N.Vector3.Transform(N.Vector3.UnitX, q);
                var u = N.Vector3.Transform(N.Vector3.UnitY, q);
                return new Vector3(Degrees(MathF.Asin(Math.Clamp(-f.Y, -1, 1))), Degrees(MathF.Atan2(f.X, f.Z)), Degrees(MathF.Atan2(r.Y, u.Y)));
            }
        }

        static float Degrees(float radians)
        {
            float d = radians * (180 / MathF.PI);
            return d < 0 ? (d + 360) % 360 : d;
        }
    }

    public class GameObject
    {
        public string name;
        public string tag = "Untagged";
        public bool activeSelf = true;
        public readonly Transform transform;
        readonly List<Component> Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Host.Objects.Add(this);
        }

        public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        /// <summary>
        /// Only the flag changes here; Unity also calls OnEnable or OnDisable on the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) { activeSelf = value; }

        public T AddComponent<T>() where T : Component, new()
        {
            // Nothing is called on the new component here; Unity calls Awake on a behaviour added
            // to an active object before AddComponent returns.
            var component = new T { gameObject = this };
            Components.Add(component);
            if (component is MonoBehaviour behaviour)
                Host.Behaviours.Add(behaviour);
            return component;
        }

        public T GetComponent<T>() { return Components.OfType<T>().FirstOrDefault(); }

        // Active objects only.
        public static GameObject Find(string name) { return Host.Objects.Find(o => o.name == name && o.activeInHierarchy); }
    }

    public class Component
    {
        public GameObject gameObject;
        public Transform transform { get { return gameObject.transform; } }
        public string name { get { return gameObject.name; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public bool CompareTag(string tag) { return gameObject.tag == tag; }
    }

    public class MonoBehaviour : Component
    {
        internal bool Started;

        public void StartCoroutine(string methodName) { Host.StartCoroutine(this, methodName); }
    }

    public class WaitForEndOfFrame
    {
    }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Vector3 position
        {
            // There is no scale here, so the world position ignores any parent scale, unlike
            // Unity's.
            get { return parent == null ? localPosition : parent.position + parent.rotation * localPosition; }
            set { localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position); }
        }

        public Quaternion rotation
        {
            get { return parent == null ? localRotation : parent.rotation * localRotation; }
            set { localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value; }
        }

        // In the object's own space.
        public void Rotate(float x, float y, float z) { localRotation = localRotation * Quaternion.Euler(x, y, z); }

        // Forward toward the point with world up, so without roll.
        public void LookAt(Vector3 point)
        {
            Vector3 d = point - position;
            const float r = 180 / MathF.PI;
            rotation = Quaternion.Euler(-MathF.Atan2(d.y, MathF.Sqrt(d.x * d.x + d.z * d.z)) * r, MathF.Atan2(d.x, d.z) * r, 0);
        }
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public class Camera : Component
    {
        // A 60 degree view, as high as the screen.
        public Ray ViewportPointToRay(Vector3 point)
        {
            float t = MathF.Tan(MathF.PI / 6);
            var d = new N.Vector3((2 * point.x - 1) * t * Screen.width / Screen.height, (2 * point.y - 1) * t, 1);
            return new Ray(transform.position, transform.rotation * N.Vector3.Normalize(d));
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
        public Transform transform { get { return collider.transform; } }
    }

    public class Collider : Component
    {
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = new Vector3(1, 1, 1);

        // How far along the ray it meets this box on the transform, or -1 where it misses.
        internal float Distance(Ray ray)
        {
            var inverse = Quaternion.Inverse(transform.rotation);
            N.Vector3 o = inverse * (ray.origin - transform.position), d = inverse * ray.direction, h = (N.Vector3)size / 2;
            // A ray that starts inside a box gets distance 0 and counts as a hit here; Unity's
            // Physics.Raycast does not report colliders the ray starts inside.
            float near = 0, far = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (MathF.Abs(o[i]) > h[i])
                        return -1;
                    continue;
                }
                float a = (-h[i] - o[i]) / d[i], b = (h[i] - o[i]) / d[i];
                near = MathF.Max(near, MathF.Min(a, b));
                far = MathF.Min(far, MathF.Max(a, b));
            }
            return near <= far ? near : -1;
        }
    }

    public static class Physics
    {
        // The nearest box of an active object that the ray meets.
        public static bool Raycast(Ray ray, out RaycastHit hit)
        {
            hit = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (var o in Host.Objects)
            {
                var box = o.GetComponent<BoxCollider>();
                float d = box != null && o.activeInHierarchy ? box.Distance(ray) : -1;
                if (d >= 0 && d < nearest)
                {
                    nearest = d;
                    hit.collider = box;
                    hit.point = (N.Vector3)ray.origin + (N.Vector3)ray.direction * d;
                }
            }
            return hit.collider != null;
        }
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class Material
    {
        public string name;
        public Texture mainTexture;
    }

    public class Texture
    {
        public string name;
    }

    public enum TextureFormat { RGB24, ARGB32 }

    public class Texture2D : Texture
    {
        public readonly int width, height;
        readonly int channels;
        // Bottom row first, as the screen image.
        readonly byte[] pixels;

        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
            channels = format == TextureFormat.RGB24 ? 3 : 4;
            pixels = new byte[width * height * channels];
        }

        // Copies that rect of the screen image, origin bottom left, to (destX, destY).
        public void ReadPixels(Rect source, int destX, int destY)
        {
            // The source is the host's painted byte array rather than the rendered frame that
            // Unity reads from.
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    for (int c = 0; c < channels; c++)
                        pixels[((destY + y) * width + destX + x) * channels + c] = c < 3 ? Screen.Pixels[(((int)source.y + y) * Screen.width + (int)source.x + x) * 3 + c] : (byte)255;
        }

        // Nothing to upload without a renderer.
        public void Apply()
        {
        }

        // Top row first.
        public byte[] EncodeToPNG()
        {
            int stride = width * channels;
            var rows = new byte[pixels.Length];
            for (int y = 0; y < height; y++)
                Array.Copy(pixels, y * stride, rows, (height - 1 - y) * stride, stride);
            var stream = new MemoryStream();
            new ImageWriter().WritePng(rows, width, height, channels == 3 ? ColorComponents.RedGreenBlue : ColorComponents.RedGreenBlueAlpha, stream);
            return stream.ToArray();
        }
    }

    public struct Rect
    {
        public float x, y, width, height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }
    }

    public enum ScaleMode { StretchToFill }

    public static class GUI
    {
        // What this frame's OnGUI drew, for the host to show.
        public static List<(Rect, Texture)> Draws = new List<(Rect, Texture)>();

        /// <summary>
        /// Only records the call for the host; Unity draws the texture on screen.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { Draws.Add((position, image)); }
    }

    public class TextMesh : Component
    {
        public string text;
    }

    public class AudioClip
    {
        public string name;
    }

    // No sound device: Play marks the clip as playing.
    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool isPlaying;

        public void Play() { isPlaying = true; }
    }
}
