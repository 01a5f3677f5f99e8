/*
 * Checks the path editor scene by starting Play on it directly, with no Intro boot, then clicking
 * its buttons, pressing arrow keys and typing into its fields. Results are read from the printed
 * screen, from the point array that the PathEditor on the SceneManager object returns through
 * CPToArray, and from the LineRenderer on that object. Script looks the editor up again on every
 * call, so each read sees the current scene. One test writes a real file under the data path and
 * deletes it in a finally block.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PathEditorTests
{
    /// <summary>
    /// The boot command runs only for the Intro scene, so the editor opens at once.
    /// </summary>
    private static Play Editor() { return new Play(scene: "PathEditor"); }
    private static PathEditor Script() { return Play.Find<PathEditor>("SceneManager"); }

    [Fact]
    public void APickedPointMovesOnTheGridAndTheLineIsRedrawn()
    {
        using (Play play = Editor())
        {
            // Point2 starts at x -1.25. Each arrow key moves the picked point by 0.05, so Up then
            // Right gives y 1.05 and x -1.20.
            play.Do("click Point2", "wait 0.1");
            Assert.Equal("Point2", play.Text("PointName"));
            Assert.Equal("X Value: -1.25", play.Text("XValue"));
            play.Do("key UpArrow", "key RightArrow");
            Assert.Equal("Y Value: 1.05", play.Text("YValue"));
            Assert.Equal("X Value: -1.20", play.Text("XValue"));
            LineRenderer line = Play.Find<LineRenderer>("SceneManager");
            // The line is redrawn with 22 positions for the default points, and its first position
            // follows the moved point with z held at -1.
            Assert.Equal(22, line.positionCount);
            Assert.Equal(new Vector3(-1.2f, 1.05f, -1f), line.GetPosition(0));
        }
    }

    [Fact]
    public void PointsSnapToTheNearestTwentiethAfterAStep()
    {
        using (Play play = Editor())
        {
            play.Do("click Point3");
            // The point is put off the grid on purpose. One step up and one step left, rounded to
            // the nearest 0.05, give x 0.123-0.05=0.073→0.05 and y 0.123+0.05=0.173→0.15.
            Play.Find<Transform>("Point3").position = new Vector3(0.123f, 0.123f, -1f);
            play.Do("key UpArrow", "key LeftArrow");
            Assert.Equal("X Value: 0.05", play.Text("XValue"));
            Assert.Equal("Y Value: 0.15", play.Text("YValue"));
        }
    }

    [Fact]
    public void NewPathLaysOutItsPointsAndLoopingAndMirrorChangeThePath()
    {
        using (Play play = Editor())
        {
            // Seven points are spread from 2.5 to -2.5 in steps of 1.25, with each end point
            // doubled.
            play.Do("click NewPath7");
            float[] xs = Script().CPToArray().Select(p => p.x).ToArray();
            Assert.Equal(new[] { 2.5f, 2.5f, 1.25f, 0f, -1.25f, -2.5f, -2.5f }, xs);
            LineRenderer line = Play.Find<LineRenderer>("SceneManager");
            // The open path draws 44 positions; with looping on it draws 77.
            Assert.Equal(44, line.positionCount);
            play.Do("click Looping");
            Assert.Equal(77, line.positionCount);
            // Mirror flips the x values, so the first point moves from 2.5 to -2.5.
            play.Do("click Mirror");
            Assert.Equal(-2.5f, Script().CPToArray()[0].x);
            // Asking for 3 points gives 5 and asking for 20 gives 13, and a new path turns looping
            // off again.
            Script().NewPath(3);
            Assert.Equal(5, Script().CPToArray().Length);
            Script().NewPath(20);
            Assert.Equal(13, Script().CPToArray().Length);
            Assert.False(Play.Find<UnityEngine.UI.Toggle>("Looping").isOn);
        }
    }

    [Fact]
    public void FileNamesLoseTheirSpacesAndGetOneExtension()
    {
        using (Play play = Editor())
        {
            // Spaces are dropped and ".prefab" is added. A name that already ends in ".prefab"
            // keeps a single extension.
            play.Do("click Save", "type FileNameInput my path");
            Assert.Equal("mypath.prefab", Script().fileNameInputField.text);
            play.Do("type FileNameInput mypath.prefab");
            Assert.Equal("mypath.prefab", Script().fileNameInputField.text);
        }
    }

    [Fact]
    public void ASavedPathIsListedAndLoadsBack()
    {
        // The file goes into the Paths folder under the data path; the finally block deletes it
        // even if an assert fails, so later runs start without it.
        string file = Path.Combine(Application.dataPath, "Paths", "mytestpath.prefab");
        try
        {
            using (Play play = Editor())
            {
                // Moving Point1 and turning looping on make the saved file differ from a fresh
                // default path.
                play.Do("click Point1", "key DownArrow", "click Looping", "click Save", "type FileNameInput my test path", "click SaveConfirm");
                Assert.Equal("mytestpath.prefab", play.Text("FileName"));
                // A count, three floats a point and the looping flag.
                Assert.Equal(4 + 5 * 12 + 1, new FileInfo(file).Length);
                // The points are copied before NewPath9 replaces them, so the loaded file can be
                // compared with them.
                Vector3[] saved = Script().CPToArray();

                play.Do("click NewPath9", "click Load");
                Assert.Contains("FileButtonText: mytestpath.prefab", play.Screen());
                // The file list shows path files but not ".meta" files.
                Assert.DoesNotContain("folder.meta", play.Screen());
                play.Do("click mytestpath.prefab", "click LoadConfirm");
                Assert.Equal(saved, Script().CPToArray());
                Assert.True(Play.Find<UnityEngine.UI.Toggle>("Looping").isOn);
                Assert.False(Script().loadPanel.activeSelf);
            }
        }
        finally
        {
            File.Delete(file);
        }
    }

    [Fact]
    public void AMissingFileLeavesTheLoadPanelOpen()
    {
        using (Play play = Editor())
        {
            // Loading a file that does not exist keeps the load panel open, and Save stays
            // disabled while the panel is open; Cancel enables it again.
            play.Do("click Load", "type FileToLoadInput nothere.prefab", "click LoadConfirm");
            Assert.True(Script().loadPanel.activeSelf);
            Assert.False(Script().saveButton.interactable);
            play.Do("click LoadCancel");
            Assert.True(Script().saveButton.interactable);
        }
    }

    [Fact]
    public void TooManyPointsAreRefusedAndTheOldOnesKept()
    {
        using (Play play = Editor())
        {
            Vector3[] before = Script().CPToArray();
            // Fourteen points is one more than the 13 that NewPath(20) produced; the call prints a
            // refusal and keeps the earlier points.
            Script().CPFromArray(new Vector3[14]);
            Assert.Contains("CPFromArray: Array too large", play.output.ToString());
            Assert.Equal(before, Script().CPToArray());
        }
    }
}
