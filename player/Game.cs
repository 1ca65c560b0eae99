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
        // Settings (environment variables): the data folder, the system language and the internet state.
        public static void ApplySettings() {
            Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Environment.CurrentDirectory, "data");
            string language = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
            if (!string.IsNullOrEmpty(language)) Application.systemLanguage = (SystemLanguage) Enum.Parse(typeof(SystemLanguage), language, true);
            Application.internetReachability = Environment.GetEnvironmentVariable("GAME_INTERNET") == "off"
                ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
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
                    IPointerClickHandler handler = Find(words.Length > 1 ? words[1] : "");
                    if (handler == null) output.WriteLine("nothing to tap named " + (words.Length > 1 ? words[1] : ""));
                    else handler.OnPointerClick(new PointerEventData());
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
        static IPointerClickHandler Find(string name) {
            foreach (GameObject root in EngineLoop.SceneRoots())
                foreach (IPointerClickHandler h in root.GetComponentsInChildren<IPointerClickHandler>())
                    if (((Component) h).name == name && (!(h is Behaviour b) || b.isActiveAndEnabled)) return h;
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
