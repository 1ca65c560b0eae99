// Replacement for the match-3 framework's User: a player's profile as others see it (name, Facebook
// id, the statistics of each level in each level mode). CurrentUser and the game's FriendUser build on it.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Yurowm.GameCore {
    [JsonObject(MemberSerialization.OptIn)]
    public class User {
        public string facebookID { get; set; }
        public string name { get; set; }

        [JsonProperty] Dictionary<LevelAssistant.MyLevelMode, Session> sessions = new Dictionary<LevelAssistant.MyLevelMode, Session>();

        // The levels of one level mode.
        [JsonObject(MemberSerialization.OptIn)]
        public class Session {
            [JsonProperty] Dictionary<int, LevelStatistic> levels = new Dictionary<int, LevelStatistic>();

            public void Set(int level, LevelStatistic statistic) { levels[level] = statistic; }

            public LevelStatistic Get(int level) {
                if (!levels.TryGetValue(level, out LevelStatistic s)) {
                    s = new LevelStatistic();
                    levels[level] = s;
                }
                return s;
            }

            public int GetScore(int level) { return levels.TryGetValue(level, out LevelStatistic s) ? s.bestScore : 0; }

            // The first level not passed yet: levels are passed in order, each with a score.
            public int level {
                get {
                    var passed = levels.Where(l => l.Value.bestScore > 0).Select(l => l.Key);
                    return passed.Any() ? passed.Max() + 1 : 1;
                }
            }
        }

        public Session GetSession(LevelAssistant.MyLevelMode mode) {
            if (!sessions.TryGetValue(mode, out Session s)) {
                s = new Session();
                sessions[mode] = s;
            }
            return s;
        }

        // The level that the player has reached on the map of the episode mode shown.
        public int level { get { return GetSession(LevelAssistant.curEpisodeMode).level; } }

        // The best score on a level of the mode being played.
        public int GetScore(int level) { return GetSession(LevelAssistant.curMode).GetScore(level); }
    }
}
