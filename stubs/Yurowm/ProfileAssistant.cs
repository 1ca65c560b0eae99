// Replacement for the match-3 framework's ProfileAssistant: the scene's profile settings (first-start
// items, lives and their refill time), the grant of unlimited lives, and the profile saved when the
// program quits.
using System.Collections.Generic;

namespace Yurowm.GameCore {
    public class ProfileAssistant : MonoBehaviourAssistant<ProfileAssistant> {
        public List<InitialItem> initialItems = new List<InitialItem>();
        public int lifeCount = 5;
        public float lifeRefillMinutes = 30f;

        public void SetUnlimitedLivesMinute(int minutes) {
            CurrentUser.main.lifeSystem.AddUnlimitedMinutes(minutes);
        }

        void OnApplicationQuit() {
            CurrentUser.main.Save();
        }
    }
}
