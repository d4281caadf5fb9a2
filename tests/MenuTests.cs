/*
 * Drives the scene that Program.Build sets up through Program.Frame, one head pose per frame, and
 * checks the cursor stage, lock, menu, selection, colours, music, view turn and screenshot that
 * the scripts produce. xUnit makes a new MenuTests for each test, so the constructor rebuilds the
 * scene and the clock starts again from 0. The clock only grows: 0.1 s per frame, plus jumps that
 * let the gesture timer run out. OpenMenu opens the menu while gazing at Cube, and Aim turns a
 * button's position back into the pose that gazes at it.
 */
using System;
using System.IO;
using System.Linq;
using StbImageSharp;
using UnityEngine;
using Xunit;
using N = System.Numerics;

// The scene is the stand-in engine's one static world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MenuTests
{
    /// <summary>
    /// Game time of the last frame; Look adds 0.1 before each frame, so no two frames share a time.
    /// </summary>
    float Now;

    public MenuTests() { Program.Build(false); }

    /// <summary>
    /// The cursor's texture name is the gesture stage: Default, Down, Right or Left.
    /// </summary>
    static string Stage { get { return Program.Cursor.material.mainTexture.name; } }

    // Plays one frame for each pitch and yaw pair, 0.1 s apart.
    void Look(params float[] poses)
    {
        for (int i = 0; i < poses.Length; i += 2)
            Program.Frame(Now += 0.1f, poses[i], poses[i + 1], false);
    }

    // Gazes at Cube, lets the last gesture time out, then nods down, right, left.
    void OpenMenu()
    {
        Look(0, 8);
        // Three seconds with no frame pass the two-second stage limit, so the gesture starts again
        // from Default.
        Now += 3;
        Look(0, 8, 6, 8, 2, 14, 2, 2);
    }

    // The head pose that centres a button of the open menu.
    static float[] Aim(int button)
    {
        // Find sees only active objects, so this works only while the menu is open. Pitch is the
        // negated elevation because a positive pitch looks down; a button 0.3 above a menu one
        // unit straight ahead gives about -16.7 degrees.
        N.Vector3 d = GameObject.Find("Button" + button).transform.position - Program.Head.transform.position;
        return new[] { -MathF.Asin(d.Y / d.Length()) * 180 / MathF.PI, MathF.Atan2(d.X, d.Z) * 180 / MathF.PI };
    }

    static void AssertNear(N.Vector3 expected, N.Vector3 actual) { Assert.True(N.Vector3.Distance(expected, actual) < 1e-4f, actual.ToString()); }

    [Fact]
    public void DownRightLeftOpensMenuOneUnitInFront()
    {
        // Pitch 0 to 6 is a downward nod of 6 degrees, past the 5-degree threshold, and it locks
        // the gaze.
        Look(0, 8, 6, 8);
        Assert.Equal("Down", Stage);
        Assert.True(Program.Pattern.IsLocked);
        Look(2, 14);
        Assert.Equal("Right", Stage);
        Assert.False(Program.Menu.activeSelf);
        Look(2, 2);
        Assert.Equal("Left", Stage);
        Assert.True(Program.Menu.activeSelf);
        var head = Program.Head.transform;
        var forward = head.rotation * Vector3.forward;
        // The menu is expected one unit along the head's forward, facing the same way.
        AssertNear(head.position + forward, Program.Menu.transform.position);
        AssertNear(forward, Program.Menu.transform.rotation * Vector3.forward);
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void GazeNamesSelectableObjectsAndHighlightsThem(bool highlight)
    {
        Program.Build(highlight);
        // Yaw 45 points at Cube1 at (2, 0, 2); yaw -45 meets the untagged Pillar, which clears the
        // name and the highlight.
        Look(0, 45);
        Assert.Equal("Cube1", Program.Name.text);
        Assert.Equal(highlight ? "Red" : "Normal", Program.Cube1.material.name);
        Look(0, -45);
        Assert.Equal("", Program.Name.text);
        Assert.Equal("Normal", Program.Cube1.material.name);
    }

    [Theory]
    [InlineData(1, "Green", "Clip1")]
    [InlineData(3, "Yellow", "Clip2")]
    [InlineData(5, "Blue", "Clip3")]
    [InlineData(7, "Purple", "Clip4")]
    public void ColourButtonsRecolourTheGazedCubeAndPlay(int button, string colour, string clip)
    {
        // Buttons 1, 3, 5 and 7 are the diagonals; each recolours the cube gazed at when the menu
        // opened, plays its clip, closes the menu and unlocks.
        OpenMenu();
        Look(Aim(button));
        Assert.Equal(colour, Program.Cube.material.name);
        Assert.Equal("Normal", Program.Cube1.material.name);
        Assert.Equal(clip, Program.Music.clip.name);
        Assert.True(Program.Music.isPlaying);
        Assert.False(Program.Menu.activeSelf);
        Assert.False(Program.Pattern.IsLocked);
        OpenMenu();
        // Button0, on top, is expected to restore the default material and close the menu.
        Look(Aim(0));
        Assert.Equal("Normal", Program.Cube.material.name);
        Assert.False(Program.Menu.activeSelf);
    }

    [Theory]
    [InlineData(6, 270)]
    [InlineData(2, 90)]
    public void TurnButtonsTurnTheView(int button, float yaw)
    {
        OpenMenu();
        Look(Aim(button));
        // Button6 on the left turns the display to 270 and Button2 on the right to 90, compared to
        // two decimal places.
        Assert.Equal(yaw, Program.Display.transform.rotation.eulerAngles.y, 2);
        Assert.False(Program.Menu.activeSelf);
    }

    // A closed menu is not hit, so where a button was runs no action.
    [Fact]
    public void CloseButtonOnlyClosesTheMenu()
    {
        OpenMenu();
        // Aimed before the menu closes, since Find no longer sees the buttons afterwards.
        var green = Aim(1);
        Look(Aim(4));
        Assert.False(Program.Menu.activeSelf);
        Assert.False(Program.Pattern.IsLocked);
        Look(green);
        Assert.Equal("Normal", Program.Cube.material.name);
        Assert.False(Program.Music.isPlaying);
        Assert.Equal(0, Program.Display.transform.rotation.eulerAngles.y, 2);
    }

    [Fact]
    public void ClickSavesTheFramedScreen()
    {
        string file = Application.dataPath + "/SavedScreen.png";
        File.Delete(file);
        Program.Frame(Now += 0.1f, 0, 0, true);
        var image = ImageResult.FromMemory(File.ReadAllBytes(file), ColorComponents.RedGreenBlue);
        Assert.Equal((300, 200), (image.Width, image.Height));
        foreach (var (x, y) in new[] { (0, 0), (297, 197), (100, 150) })
        {
            // The 300 by 200 image is expected to hold screen columns 198 to 497 and rows 178 to
            // 377, counted from the bottom; the PNG lists rows top first, so image row 199 - y
            // holds screen row 178 + y.
            int screen = ((Screen.height - 302 + y) * Screen.width + 198 + x) * 3, png = ((199 - y) * 300 + x) * 3;
            Assert.Equal(Screen.Pixels.Skip(screen).Take(3), image.Data.Skip(png).Take(3));
        }
        Look(0, 0);
        // A frame after the click is expected to draw a Texture2D 60 wide.
        Assert.Contains(GUI.Draws, d => d.Item2 is Texture2D && d.Item1.width == 60);
    }

    // A nod must pass 5 degrees, also from a pose looking down; drifting over 10 degrees
    // sideways starts over from there.
    [Theory]
    [InlineData("Default", new float[] { 0, 8, 5, 8 })]
    [InlineData("Down", new float[] { 0, 8, 5.5f, 8 })]
    [InlineData("Down", new float[] { 10, 8, 16, 8 })]
    [InlineData("Default", new float[] { 0, 20, 4, 31, 7, 25 })]
    public void NodRules(string stage, float[] poses)
    {
        // Case by case: 0 to 5 is not past 5, but 5.5 is; 10 to 16 nods from a lowered pose; yaw
        // 20 to 31 drifts 11 degrees, so pitch 4 becomes the new start and 7 is only 3 past it.
        Look(poses);
        Assert.Equal(stage, Stage);
    }

    [Fact]
    public void StageNotFinishedInTwoSecondsResetsUnlessMenuIsOpen()
    {
        // After Down, 2.1 s with no stage finished resets the stage to Default and unlocks on the
        // next frame.
        Look(0, 8, 6, 8);
        Now += 2.1f;
        Look(6, 8);
        Assert.Equal("Default", Stage);
        Assert.False(Program.Pattern.IsLocked);
        OpenMenu();
        // With the menu open, the same kind of wait leaves the stage at Left and the lock on.
        Now += 3;
        Look(2, 2);
        Assert.Equal("Left", Stage);
        Assert.True(Program.Pattern.IsLocked);
    }

    [Theory]
    [InlineData(356, 2, 350)]
    [InlineData(4, 10, 358)]
    public void TurnsAcrossZeroAreRecognised(float start, float right, float left)
    {
        // 356 to 2 is a 6-degree right turn across zero and 2 to 350 a 12-degree left one; the
        // second case crosses zero only on the way left.
        Look(0, start, 6, start, 2, right, 2, left);
        Assert.True(Program.Menu.activeSelf);
    }

    [Fact]
    public void WhileLockedGazeKeepsTheCubeAndName()
    {
        OpenMenu();
        // While the menu is open, gazing at Cube1 keeps Cube as the named object, so Button1
        // recolours Cube.
        Look(0, 45);
        Assert.Equal("Cube", Program.Name.text);
        Look(Aim(1));
        Assert.Equal("Green", Program.Cube.material.name);
        Assert.Equal("Normal", Program.Cube1.material.name);
    }
}
