// Stand-in for UnityEngine.Application: the language, data folder and network state come from the
// player's settings; OpenURL and Quit are written to the log, as there is no browser or phone here.
namespace UnityEngine {
    public enum SystemLanguage {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application {
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
        public static string persistentDataPath { get; set; } = ".";
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.NotReachable;
        public static int targetFrameRate { get; set; } = -1;
        public static bool quitRequested { get; internal set; }

        public static void OpenURL(string url) { Debug.Log("Application.OpenURL " + url); }

        public static void Quit() {
            Debug.Log("Application.Quit");
            quitRequested = true;
        }
    }
}
