// Replacement for the match-3 framework's Question: asks the player a question in a new window made
// from the scene's QuestionWindow prefab, and keeps the answer until the next question.
using UnityEngine;

namespace Yurowm.GameCore {
    public class Question : MonoBehaviour {
        public static Question main;

        public QuestionWindow windowPrefab;

        QuestionWindow window;
        int result = -1;

        void Awake() {
            main = this;
        }

        public void Ask(string title, string text, params string[] answers) {
            result = -1;
            window = Instantiate(windowPrefab, transform);
            window.Initalize(title, text, answers);
        }

        // True while the question waits for an answer.
        public bool Wait() { return result < 0; }

        public int GetResult() { return result; }

        public void SetResult(int answer) {
            result = answer;
            if (window) window.gameObject.SetActive(false);
        }
    }
}
