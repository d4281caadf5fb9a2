// The host's part, a stand-in for the engine's scene and the OSVR tracker: builds the scene the
// scripts look up, then plays one frame for each line of standard input, `time pitch yaw [click]`,
// with the head pose as the camera's local rotation.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Holds the scene objects that Frame reports on and the tests inspect; Build must run before
/// Frame, and each Build replaces the whole scene.
/// </summary>
public static class Program
{
    public static GameObject Display, Menu;
    public static Camera Head;
    public static PatternRecognition Pattern;
    public static Renderer Cursor, Cube, Cube1;
    public static TextMesh Name;
    public static AudioSource Music;

    public static void Main(string[] args)
    {
        // The flag may stand anywhere among the arguments; it only decides whether the selection
        // manager highlights gazed objects.
        Build(Array.IndexOf(args, "--highlight") >= 0);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            var f = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Lines with fewer than three fields are skipped, and a fourth field counts as a click
            // only when it is exactly "click". float.Parse with the invariant culture reads "0.5"
            // in any locale and throws FormatException on text that is not a number.
            if (f.Length >= 3)
                Console.WriteLine(Frame(Number(f[0]), Number(f[1]), Number(f[2]), f.Length > 3 && f[3] == "click"));
        }
    }

    static float Number(string text) { return float.Parse(text, CultureInfo.InvariantCulture); }

    public static void Build(bool highlight)
    {
        // Without this a second Build, as each test does, would leave the earlier objects and
        // behaviours running beside the new ones.
        Host.Clear();
        // Frame watches for SavedScreen.png in this folder.
        Application.dataPath = Directory.GetCurrentDirectory();
        // A gradient that tells every pixel apart.
        for (int y = 0; y < Screen.height; y++)
            for (int x = 0; x < Screen.width; x++)
            {
                // Rows run bottom first, three bytes per pixel; the byte casts keep the low eight
                // bits of x and y, and the third byte carries their high bits. For x = 300, y =
                // 200: i = (200 × 640 + 300) × 3 = 384900, and the bytes are 44, 200 and 1.
                int i = (y * Screen.width + x) * 3;
                Screen.Pixels[i] = (byte)x;
                Screen.Pixels[i + 1] = (byte)y;
                Screen.Pixels[i + 2] = (byte)(x >> 8 | y >> 8 << 4);
            }
        var normal = new Material { name = "Normal" };
        // The order follows the indexes ColorChanger uses, so index 4, the default, is the same
        // material the buttons and cubes start with.
        var colours = new[] { new Material { name = "Green" }, new Material { name = "Yellow" }, new Material { name = "Blue" }, new Material { name = "Purple" }, normal };

        Display = new GameObject("VRDisplayTracked");
        Pattern = Display.AddComponent<PatternRecognition>();
        Display.AddComponent<Fast_Movement_Pattern>();
        // The camera is a child of the display, so a turn of the display adds to the head pose
        // that Frame sets as the local rotation.
        Head = Child("Camera", Display, new Vector3(0, 0, 0)).AddComponent<Camera>();
        Head.gameObject.AddComponent<Screenshot>();
        // Half a unit ahead of the camera and parented to it, so it stays in the middle of the
        // view.
        var cursor = Child("Cursor", Head.gameObject, new Vector3(0, 0, 0.5f));
        Cursor = cursor.AddComponent<Renderer>();
        Cursor.material = new Material { name = "Cursor" };

        Menu = new GameObject("Menu");
        for (int i = 0; i < 8; i++)
        {
            // A ring: Button0 on top, Button2 right, Button4 below, Button6 left.
            float a = i * MathF.PI / 4;
            // Radius 0.3 around the menu's origin; Button1, for example, sits at about (0.21,
            // 0.21, 0).
            var button = Child("Button" + i, Menu, new Vector3(0.3f * MathF.Sin(a), 0.3f * MathF.Cos(a), 0));
            button.AddComponent<Renderer>().material = normal;
            // Thin boxes so the gaze ray can hit a button.
            button.AddComponent<BoxCollider>().size = new Vector3(0.2f, 0.2f, 0.02f);
        }
        // Seen from the origin, Cube lies straight ahead and Cube1 at yaw 45; the untagged Pillar
        // at yaw -45 gets no ColorChanger.
        Cube = Solid("Cube", new Vector3(0, 0, 3), "Selectable", normal, colours);
        Cube1 = Solid("Cube1", new Vector3(2, 0, 2), "Selectable", normal, colours);
        Solid("Pillar", new Vector3(-2, 0, 2), "Untagged", normal, null);

        Pattern.VRCamera = Head;
        Pattern.T_Default = new Texture { name = "Default" };
        Pattern.T_Down = new Texture { name = "Down" };
        Pattern.T_Right = new Texture { name = "Right" };
        Pattern.T_Left = new Texture { name = "Left" };
        Pattern.T_Renderer = Cursor;
        Pattern.Menu = Menu;
        Pattern.Cursor = cursor;

        var manager = new GameObject("Selection Manager");
        var selection = manager.AddComponent<SelectionManager>();
        // These fields are private, so they are set by reflection.
        Serialize(selection, "VRCamera", Head);
        Serialize(selection, "SelectedMaterial", new Material { name = "Red" });
        Serialize(selection, "DeselectedMaterial", normal);
        selection.Highlightning = highlight;
        Name = new GameObject("Name").AddComponent<TextMesh>();
        selection.ObjectNameText = Name;
        selection.MusicClip1 = new AudioClip { name = "Clip1" };
        selection.MusicClip2 = new AudioClip { name = "Clip2" };
        selection.MusicClip3 = new AudioClip { name = "Clip3" };
        selection.MusicClip4 = new AudioClip { name = "Clip4" };
        Music = selection.MusicSource = manager.AddComponent<AudioSource>();
    }

    static GameObject Child(string name, GameObject parent, Vector3 position)
    {
        var child = new GameObject(name);
        child.transform.parent = parent.transform;
        child.transform.localPosition = position;
        return child;
    }

    static Renderer Solid(string name, Vector3 position, string tag, Material material, Material[] colours)
    {
        var solid = new GameObject(name) { tag = tag };
        solid.transform.position = position;
        solid.AddComponent<BoxCollider>();
        if (colours != null)
            solid.AddComponent<ColorChanger>().Materials = colours;
        var renderer = solid.AddComponent<Renderer>();
        renderer.material = material;
        return renderer;
    }

    // As the scene loader sets a [SerializeField] private field.
    static void Serialize(object target, string field, object value)
    {
        // A name with no such private instance field makes GetField return null, and this line
        // then throws NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    public static string Frame(float time, float pitch, float yaw, bool click)
    {
        // Pitch and yaw are in degrees, with no roll; a positive pitch turns forward downward.
        Head.transform.localRotation = Quaternion.Euler(pitch, yaw, 0);
        string file = Application.dataPath + "/SavedScreen.png";
        // Compared after the frame: a changed write time means this frame saved the screen, which
        // adds ", wrote" and the path to the line.
        var written = File.GetLastWriteTimeUtc(file);
        // A click is passed as Mouse0 released in this frame.
        Host.PlayFrame(time, click ? new[] { KeyCode.Mouse0 } : new KeyCode[0]);
        // The yaw is the display's world yaw, rounded to whole degrees; the clip is named only
        // while the source is playing.
        return string.Format(CultureInfo.InvariantCulture, "{0}: cursor {1}, menu {2}, locked {3}, name '{4}', Cube {5}, Cube1 {6}, clip {7}, yaw {8:0}{9}",
            time, Cursor.material.mainTexture.name, Menu.activeSelf ? "open" : "closed", Pattern.IsLocked, Name.text,
            Cube.material.name, Cube1.material.name, Music.isPlaying ? Music.clip.name : "none",
            Display.transform.rotation.eulerAngles.y, File.GetLastWriteTimeUtc(file) != written ? ", wrote " + file : "");
    }
}
