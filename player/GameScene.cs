// The game scene (MyTitleScene.loadSceneName). Empty for now: the start page, the map and the
// board come with the jobs that use them.
namespace Player {
    public static class GameScene {
        public const string name = "Game";

        public static void Build() { }
    }
}
