// Scene builder for the PathEditor tool scene: thirteen control points (five in use), the spline's
// line, save and load panels, the looping and mirror toggles, new-path buttons and test enemies
// that fly the path.
using UnityEngine;
using UnityEngine.UI;
using static Example.Build;

namespace Example
{
    public static class EditorScene
    {
        public static void PathEditor()
        {
            // The camera sits ten units back at z = -10 so it looks at objects placed near z = 0.
            Obj("Main Camera", null, new Vector3(0f, 0f, -10f)).AddComponent<Camera>().tag = "MainCamera";
            Transform canvas = Obj("Canvas").transform;
            Events();

            // One object holds the LineRenderer and the PathEditor. Every reference the editor
            // reads is assigned below, so each UI element it uses must be created in this method.
            GameObject manager = Obj("SceneManager");
            manager.tag = "Scene Manager";
            manager.AddComponent<LineRenderer>();
            PathEditor editor = manager.AddComponent<PathEditor>();

            // Point i sits at x = -2.5 + 1.25 * i. Point1 is at -2.5, Point5 at 2.5 and Point13 at
            // 12.5. A z of -1 brings the points nearer the camera than objects at z = 0.
            editor.controlPoints = new Transform[13];
            for (int i = 0; i < 13; i++)
            {
                GameObject point = Obj("Point" + (i + 1), null, new Vector3(-2.5f + 1.25f * i, 1f, -1f));
                point.AddComponent<MeshRenderer>();
                point.AddComponent<MouseControl>();
                // Only the first five points start active, which matches the shortest path the
                // NewPath buttons offer.
                if (i >= 5) point.SetActive(false);
                editor.controlPoints[i] = point.transform;
            }

            editor.fileName = UiText("FileName", canvas);
            editor.pointName = UiText("PointName", canvas);
            editor.xValue = UiText("XValue", canvas);
            editor.yValue = UiText("YValue", canvas);

            editor.saveButton = Btn("Save", canvas, "Save", editor.SaveButtonPressed).GetComponent<Button>();
            editor.loadButton = Btn("Load", canvas, "Load", editor.LoadButtonPressed).GetComponent<Button>();
            // This loop adds one button for each path length from 5 to 13, named NewPath5 to
            // NewPath13.
            for (int n = 5; n <= 13; n++)
            {
                // n is copied into length first. A C# for loop shares one variable across passes,
                // so lambdas that captured n directly would all read its final value of 14.
                int length = n;
                Btn("NewPath" + n, canvas, "New " + n, () => editor.NewPath(length));
            }
            editor.loopingToggle = Obj("Looping", canvas).AddComponent<Toggle>();
            editor.loopingToggle.onValueChanged.AddListener(editor.ToggleLooping);
            // The mirror toggle is only wired to its listener; the editor keeps no field for it.
            Obj("Mirror", canvas).AddComponent<Toggle>().onValueChanged.AddListener(editor.ToggleMirrored);

            // Both panels start hidden, and their children are created inside them.
            editor.savePanel = Obj("SavePanel", canvas, false);
            editor.fileNameInputField = Obj("FileNameInput", editor.savePanel.transform).AddComponent<InputField>();
            editor.fileNameInputField.onEndEdit.AddListener(editor.FileNameChanged);
            Btn("SaveConfirm", editor.savePanel.transform, "Save", editor.SavePath);
            Btn("SaveCancel", editor.savePanel.transform, "Cancel", editor.CloseSavePath);

            editor.loadPanel = Obj("LoadPanel", canvas, false);
            editor.folderContent = Obj("FileList", editor.loadPanel.transform).transform;
            editor.fileToLoadInputField = Obj("FileToLoadInput", editor.loadPanel.transform).AddComponent<InputField>();
            Btn("LoadConfirm", editor.loadPanel.transform, "Load", editor.LoadPath);
            Btn("LoadCancel", editor.loadPanel.transform, "Cancel", editor.CloseLoadPath);
            // The file button is built as a prefab with an image, a button, a FileButtonControl
            // and a text child, rather than as a scene object.
            editor.fileButton = Prefab("FileButton");
            editor.fileButton.AddComponent<Image>();
            editor.fileButton.AddComponent<Button>();
            editor.fileButton.AddComponent<FileButtonControl>();
            UiText("FileButtonText", editor.fileButton.transform);

            // The colour list holds two entries, white and red.
            EnemyManager colours = Obj("EnemyManager").AddComponent<EnemyManager>();
            colours.enemyColors = new[] { Color.white, Color.red };
            editor.enemies = new Enemy[3];
            for (int i = 0; i < 3; i++)
            {
                // Each test enemy starts on Point1's x and y, at z = 0.
                GameObject enemy = Obj("TestEnemy" + (i + 1), null, new Vector3(-2.5f, 1f));
                Sprite(enemy, "Enemy0");
                editor.enemies[i] = enemy.AddComponent<Enemy>();
                // An empty gun array rather than none gives each test enemy zero guns.
                editor.enemies[i].guns = new Gun[0];
            }
        }
    }
}
