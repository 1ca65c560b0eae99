// The start: Unity's part of the program. It registers the scenes, loads the title scene, runs the
// frame loop and carries out typed commands, one a line.
using System;
using System.Collections.Generic;
using TMPro;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player {
    /// <summary>
    /// Main drives the class: ApplySettings first, then Start, then Run for each input line. Tap,
    /// drag and key each end with EngineLoop.Step, so every command that acts also moves the game
    /// on by at least one frame before the next line is read.
    /// </summary>
    public static class Game {
        // Settings (environment variables): the data folder, the system language, the internet state,
        // the version file's URL, the game server's and Facebook's replies files, the test level, the random
        // seed, the clock's shift and the Facebook and Google Play sign-ins.
        public static void ApplySettings() {
            // With no GAME_DATA, the data folder is "data" under the working directory.
            Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Environment.CurrentDirectory, "data");
            string language = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
            // Enum.Parse ignores case here; a name that is not a SystemLanguage throws before any
            // scene is built.
            if (!string.IsNullOrEmpty(language)) Application.systemLanguage = (SystemLanguage) Enum.Parse(typeof(SystemLanguage), language, true);
            // Any value other than exactly "off", unset included, counts as reachable over a local
            // network.
            Application.internetReachability = Environment.GetEnvironmentVariable("GAME_INTERNET") == "off"
                ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            GameScene.gameVersionUrl = Environment.GetEnvironmentVariable("GAME_VERSION_URL") ?? "";
            GameSparks.Core.GS.RepliesFile = Environment.GetEnvironmentVariable("GAME_SPARKS_REPLIES");
            Facebook.Unity.FB.RepliesFile = Environment.GetEnvironmentVariable("GAME_FACEBOOK_REPLIES");
            // "SwapMode 1 ai": start that level of that folder at once, and let the bot play it.
            string test = Environment.GetEnvironmentVariable("GAME_TEST_LEVEL");
            // The level must be the second word and a whole number, or Split and int.Parse fail.
            // For example, "SwapMode 1 ai" stores folder "SwapMode", level 1 and AI 1; only a
            // third word of exactly "ai" turns the bot on.
            if (!string.IsNullOrEmpty(test)) {
                string[] parts = test.Split(' ');
                PlayerPrefs.SetString("TestFolder", parts[0]);
                PlayerPrefs.SetInt("TestLevel", int.Parse(parts[1]));
                PlayerPrefs.SetInt("TestLevelAI", parts.Length > 2 && parts[2] == "ai" ? 1 : 0);
            }
            string seed = Environment.GetEnvironmentVariable("GAME_SEED");
            // The random seed is fixed only when given, so seeded runs repeat their random
            // choices.
            if (!string.IsNullOrEmpty(seed)) UnityEngine.Random.InitState(int.Parse(seed));
            string shift = Environment.GetEnvironmentVariable("GAME_TIME_SHIFT");
            // The shift is in hours and parsed with the invariant culture: "1.5" means ninety
            // minutes in any locale. Unset means no shift.
            Yurowm.GameCore.TrueTime.shift = TimeSpan.FromHours(string.IsNullOrEmpty(shift) ? 0 : double.Parse(shift, CultureInfo.InvariantCulture));
            // Only the exact value "signed-in" signs in; anything else leaves the account signed
            // out.
            Facebook.Unity.FB.signedIn = Environment.GetEnvironmentVariable("GAME_FACEBOOK") == "signed-in";
            SA.Android.GMS.Games.AN_Games.signedIn = Environment.GetEnvironmentVariable("GAME_GOOGLE_PLAY") == "signed-in";
        }

        /// <summary>
        /// The scene builders are registered before the title scene loads. The single Step lets the
        /// title scene's objects start before the first command arrives.
        /// </summary>
        public static void Start() {
            EngineLoop.Reset();
            SceneManager.Register(TitleScene.name, TitleScene.Build);
            SceneManager.Register(GameScene.name, GameScene.Build);
            SceneManager.LoadScene(TitleScene.name);
            EngineLoop.Step();
        }

        // Carries out one command; returns false when the program ends.
        public static bool Run(string line, TextWriter output) {
            string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines and lines starting with "#" do nothing, and the program keeps running.
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            switch (words[0]) {
                case "tap":
                    // Rejoining the words lets a tap target contain spaces, though runs of spaces
                    // become one.
                    string target = string.Join(" ", words, 1, words.Length - 1);
                    IPointerClickHandler handler = Find<IPointerClickHandler>(target);
                    IMapButton mapButton = Find<IMapButton>(target);
                    // A click handler wins over a map button. Failing both, any object found by
                    // name gets a drag from itself to itself, which is a press and release in
                    // place.
                    if (handler != null) handler.OnPointerClick(new PointerEventData());
                    else if (mapButton != null) mapButton.OnClick();
                    else if (GameObject.Find(target)) Drag(output, target, target);
                    else output.WriteLine("nothing to tap named " + target);
                    // The frame advances even when nothing was tapped.
                    EngineLoop.Step();
                    break;
                case "drag":
                    Drag(output, words[1..]);
                    break;
                case "key":
                    Input.PressKey((KeyCode) Enum.Parse(typeof(KeyCode), words[1], true));
                    EngineLoop.Step();
                    break;
                case "wait":
                    EngineLoop.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "screen":
                    output.Write(Screen.Describe());
                    break;
                case "quit":
                    return false;
                default:
                    output.WriteLine("unknown command " + words[0]);
                    break;
            }
            // A command can end the program without "quit", by asking the application to quit.
            return !Application.quitRequested;
        }

        // Presses the pointer on the first object, moves it over the others and releases it on the
        // last, a frame each; the pressed object's pointer handlers hear of it.
        static void Drag(TextWriter output, params string[] names) {
            List<Vector3> points = new List<Vector3>();
            GameObject pressed = null;
            foreach (string name in names) {
                GameObject go = GameObject.Find(name);
                // A missing name stops the drag before any pointer is pressed.
                if (!go) {
                    output.WriteLine("nothing to drag over named " + name);
                    return;
                }
                pressed = pressed ?? go;
                // UI objects, or any object when there is no main camera, use their position as it
                // is. World objects are projected into screen points by the main camera.
                points.Add(go.transform is RectTransform || !Camera.main ? go.transform.position : Camera.main.WorldToScreenPoint(go.transform.position));
            }
            for (int i = 0; i < points.Count; i++) {
                PointerEventData data = new PointerEventData { position = points[i] };
                if (i == 0) Input.PointerDown(points[i]);
                else Input.PointerMove(points[i]);
                // Only the first-named object's components hear the events, even while the pointer
                // is over the others.
                foreach (Component c in pressed.GetComponents<Component>()) {
                    if (i == 0 && c is IPointerDownHandler down) down.OnPointerDown(data);
                    if (i > 0 && c is IDragHandler drag) drag.OnDrag(data);
                }
                EngineLoop.Step();
            }
            // The release happens at the last point, with its own frame.
            Input.PointerUp(points[points.Count - 1]);
            foreach (Component c in pressed.GetComponents<Component>())
                if (c is IPointerUpHandler up) up.OnPointerUp(new PointerEventData { position = points[points.Count - 1] });
            EngineLoop.Step();
        }

        // The first active object of that name that takes a click, else the first whose label reads so.
        static T Find<T>(string name) where T : class {
            // Every scene root is searched, inactive children included. Disabled behaviours and
            // selectables that cannot be interacted with are dropped.
            List<T> all = new List<T>();
            foreach (GameObject root in EngineLoop.SceneRoots())
                foreach (T h in root.GetComponentsInChildren<T>())
                    if ((!(h is Behaviour b) || b.isActiveAndEnabled) && !(h is Selectable s && !s.IsInteractable())) all.Add(h);
            // A name match over all candidates beats a label match. A label must equal the whole
            // text, so "tap Play" finds an object named "Play" first, and otherwise one whose Text
            // reads exactly "Play".
            return all.Find(h => ((Component) (object) h).name == name) ?? all.Find(h => Labels((Component) (object) h).Contains(name));
        }

        static List<string> Labels(Component c) {
            List<string> labels = new List<string>();
            // Both legacy UI Text and TextMeshPro labels count, on the object itself and on its
            // children.
            foreach (Text t in c.GetComponentsInChildren<Text>()) labels.Add(t.text);
            foreach (TMP_Text t in c.GetComponentsInChildren<TMP_Text>()) labels.Add(t.text);
            return labels;
        }

        public static void Main() {
            ApplySettings();
            Start();
            string line;
            // The loop ends at the end of input, on "quit", or when the game asks to quit.
            // PlayerPrefs are then saved, including the test settings written by ApplySettings.
            while (!Application.quitRequested && (line = Console.ReadLine()) != null)
                if (!Run(line, Console.Out)) break;
            EngineLoop.Quit();
            PlayerPrefs.Save();
        }
    }
}
