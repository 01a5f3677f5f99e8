// The host: plays the engine's part. It registers the scene builders, loads the first scene and
// runs frames, reading one typed command a line as the controller.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    public static class Host
    {
        /// <summary>
        /// Command words for the controller buttons, mapped to the OUYA button codes that press,
        /// hold and release put into Input's button sets. The words are case-sensitive. A word not
        /// listed throws KeyNotFoundException, which Run reports as a bad command.
        /// </summary>
        private static readonly Dictionary<string, int> buttons = new Dictionary<string, int>
        {
            { "O", OuyaSDK.OuyaController.BUTTON_O }, { "U", OuyaSDK.OuyaController.BUTTON_U },
            { "Y", OuyaSDK.OuyaController.BUTTON_Y }, { "A", OuyaSDK.OuyaController.BUTTON_A },
            { "UP", OuyaSDK.OuyaController.BUTTON_DPAD_UP }, { "DOWN", OuyaSDK.OuyaController.BUTTON_DPAD_DOWN },
            { "LEFT", OuyaSDK.OuyaController.BUTTON_DPAD_LEFT }, { "RIGHT", OuyaSDK.OuyaController.BUTTON_DPAD_RIGHT },
        };

        /// <summary>
        /// Stick and trigger names for the axis command. A value set for a name stays in
        /// Input.controllerAxes until another axis command for the same name replaces it.
        /// </summary>
        private static readonly Dictionary<string, int> axes = new Dictionary<string, int>
        {
            { "LS_X", OuyaSDK.OuyaController.AXIS_LS_X }, { "LS_Y", OuyaSDK.OuyaController.AXIS_LS_Y },
            { "R2", OuyaSDK.OuyaController.AXIS_R2 },
        };

        /// <summary>
        /// Sets the shared output and clears quit first. It then registers each scene builder under
        /// the name that LoadScene and fields such as levelToLoad use, loads the first scene and
        /// runs one frame before any command is read.
        /// </summary>
        public static void Start(string scene, TextWriter output)
        {
            Runtime.output = output;
            Runtime.quit = false;
            Runtime.RegisterScene("Intro", MenuScenes.Intro);
            Runtime.RegisterScene("Title", MenuScenes.Title);
            Runtime.RegisterScene("Easy", GameScenes.Easy);
            Runtime.RegisterScene("Normal", GameScenes.Normal);
            Runtime.RegisterScene("BossRush", GameScenes.BossRush);
            Runtime.RegisterScene("PathEditor", EditorScene.PathEditor);
            Runtime.LoadScene(scene);
            Frames(1);
        }

        public static void Run(string scene, TextReader input, TextWriter output)
        {
            Start(scene, output);
            string line;
            // Quit is tested before each read, so no further line is taken after a quit command or
            // a scene setting quit. The end of input also ends the loop.
            while (!Runtime.quit && (line = input.ReadLine()) != null)
            {
                // As in Unity, an exception in the game's event handlers is logged and play goes on.
                try { Execute(line); }
                catch (Exception e) when (!(e is FormatException || e is KeyNotFoundException || e is ArgumentException)) { Debug.LogError(e); }
                catch (Exception) { output.WriteLine("Bad command: " + line); }
            }
        }

        public static void Frames(int count)
        {
            // Stops early once quit is set during a frame, so the remaining frames of a wait are
            // skipped.
            for (int i = 0; i < count && !Runtime.quit; i++) Runtime.Frame();
        }

        public static void Execute(string line)
        {
            // Splits into at most three words, and the third keeps the rest of the line with its
            // spaces. So type Name hello world sets the text to hello world.
            string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            // A bare command gets an empty argument, which fails the dictionary lookups and so is
            // reported as a bad command.
            string arg = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "wait":
                    // Seconds become whole frames. With a frameTime of 0.02, wait 0.05 gives 2.5,
                    // which Math.Round makes 2 because halves round to even. Text that is not a
                    // number throws FormatException.
                    Frames((int)Math.Round(double.Parse(arg, System.Globalization.CultureInfo.InvariantCulture) / Runtime.frameTime));
                    break;
                case "press":
                    // The button is held and marked down for one frame, then released while one
                    // more frame runs, so scripts see both a press and a release.
                    Input.controllerButtonsHeld.Add(buttons[arg]);
                    Input.controllerButtonsDown.Add(buttons[arg]);
                    Frames(1);
                    Input.controllerButtonsHeld.Remove(buttons[arg]);
                    Frames(1);
                    break;
                case "hold":
                    // Unlike press, no frame runs here, and the button stays held until a release
                    // command.
                    Input.controllerButtonsHeld.Add(buttons[arg]);
                    Input.controllerButtonsDown.Add(buttons[arg]);
                    break;
                case "release":
                    Input.controllerButtonsHeld.Remove(buttons[arg]);
                    break;
                case "axis":
                    Input.controllerAxes[axes[arg]] = float.Parse(words[2], System.Globalization.CultureInfo.InvariantCulture);
                    break;
                case "controller":
                    // Any word other than on, including none at all, marks the controller
                    // disconnected.
                    Input.controllerConnected = arg == "on";
                    break;
                case "key":
                    // Enum.Parse is case-sensitive, and an unknown key name throws
                    // ArgumentException, which is reported as a bad command.
                    Input.keysDown.Add(Enum.Parse<KeyCode>(arg));
                    Frames(1);
                    break;
                case "click":
                    // Takes everything after the word click and its space, so click Start Game
                    // looks for Start Game. A bare click fails in Substring and is reported as a
                    // bad command.
                    Click(line.Trim().Substring(6).Trim());
                    break;
                case "type":
                    InputField field = Find(arg)?.GetComponent<InputField>();
                    if (field == null) break;
                    string text = words.Length > 2 ? words[2] : "";
                    field.text = text;
                    field.onEndEdit.Invoke(text);
                    break;
                case "screen":
                    Screen();
                    break;
                case "quit":
                    Runtime.quit = true;
                    break;
                default:
                    Runtime.output.WriteLine("Unknown command: " + line);
                    break;
            }
        }

        /// <summary>The active object of that name, else the active button labelled so.</summary>
        private static GameObject Find(string name)
        {
            List<GameObject> active = Runtime.SceneObjects().Where(o => o.activeInHierarchy).ToList();
            // An object's name wins over a button's label. A button labelled Play is found by its
            // label only when no active object is named Play.
            GameObject go = active.FirstOrDefault(o => o.name == name)
                ?? active.FirstOrDefault(o => o.GetComponent<Button>() != null && o.GetComponentInChildren<Text>()?.text == name);
            if (go == null) Runtime.output.WriteLine("No active object named " + name);
            return go;
        }

        private static void Click(string name)
        {
            GameObject go = Find(name);
            if (go == null) return;
            // A button that is not interactable is ignored without a message, and a toggle is
            // flipped. Any other object gets OnMouseDown, as a mouse click on it would send.
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            if (button != null) { if (button.interactable) button.onClick.Invoke(); }
            else if (toggle != null) toggle.isOn = !toggle.isOn;
            else Runtime.SendMessage(go, "OnMouseDown");
        }

        private static void Screen()
        {
            TextWriter o = Runtime.output;
            o.WriteLine("scene: " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            GameObject selected = EventSystem.current == null ? null : EventSystem.current.currentSelectedGameObject;
            o.WriteLine("selected: " + (selected == null ? "none" : selected.name));
            foreach (GameObject go in Runtime.SceneObjects().Where(g => g.activeInHierarchy))
            {
                // TMP text is preferred over UI Text. Newlines are written as a backslash and n,
                // so each object stays on one output line.
                string text = go.GetComponent<TMP_Text>()?.text ?? go.GetComponent<Text>()?.text;
                if (text != null) o.WriteLine(go.name + ": " + text.Replace("\n", "\\n"));
            }
        }
    }
}
