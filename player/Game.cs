// The start: Unity's part of the program. It registers the scenes, loads the title scene, runs the
// frame loop and carries out typed commands, one a line.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

namespace Player {
    public static class Game {
        // Settings (environment variables): the data folder, the system language, the internet state,
        // the version file's URL and the game server's replies file.
        public static void ApplySettings() {
            Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Environment.CurrentDirectory, "data");
            string language = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
            if (!string.IsNullOrEmpty(language)) Application.systemLanguage = (SystemLanguage) Enum.Parse(typeof(SystemLanguage), language, true);
            Application.internetReachability = Environment.GetEnvironmentVariable("GAME_INTERNET") == "off"
                ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
            GameScene.gameVersionUrl = Environment.GetEnvironmentVariable("GAME_VERSION_URL") ?? "";
            GameSparks.Core.GS.RepliesFile = Environment.GetEnvironmentVariable("GAME_SPARKS_REPLIES");
        }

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
            if (words.Length == 0 || words[0].StartsWith("#")) return true;
            switch (words[0]) {
                case "tap":
                    string target = words.Length > 1 ? words[1] : "";
                    IPointerClickHandler handler = Find<IPointerClickHandler>(target);
                    IMapButton mapButton = Find<IMapButton>(target);
                    if (handler != null) handler.OnPointerClick(new PointerEventData());
                    else if (mapButton != null) mapButton.OnClick();
                    else output.WriteLine("nothing to tap named " + target);
                    EngineLoop.Step();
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
            return !Application.quitRequested;
        }

        // The first active object of that name that takes a click.
        static T Find<T>(string name) where T : class {
            foreach (GameObject root in EngineLoop.SceneRoots())
                foreach (T h in root.GetComponentsInChildren<T>())
                    if (((Component) (object) h).name == name && (!(h is Behaviour b) || b.isActiveAndEnabled)) return h;
            return null;
        }

        public static void Main() {
            ApplySettings();
            Start();
            string line;
            while (!Application.quitRequested && (line = Console.ReadLine()) != null)
                if (!Run(line, Console.Out)) break;
            PlayerPrefs.Save();
        }
    }
}
