// Replacement for the match-3 framework's SessionInfo: one play of a level. It holds the design, the
// rule that runs it, the level's goals and the field reactions, the score, the moves left and the
// colour mask (the level's colours mapped to the ones in play this time, drawn from Project.randomSeed).
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public class SessionInfo {
        public static SessionInfo current { get; set; }

        static SessionInfo() {
            EngineLoop.onReset += () => current = null;
        }

        public const string SavedSessionKey = "SavedSession";

        public class ActiveArea {
            public int up;
            public int down;
        }

        public LevelDesign design;
        public LevelRule rule;
        public int level;
        public bool isPlaying { get; set; }
        public Dictionary<ItemColor, ItemColor> colorMask = new Dictionary<ItemColor, ItemColor>();
        public System.Random random;

        public ActiveArea activeArea = new ActiveArea();
        public int deepIndex;
        public bool isAntigravitationMode;
        public bool boosterSelected { get; set; }
        // The booster armed for the player's next tap; a booster that the level offers costs no item.
        public IBooster mBooster { get; set; }
        public bool freeBooster;
        public int matchCount;
        public List<Reaction> reactions = new List<Reaction>();
        List<ILevelGoal> goals = new List<ILevelGoal>();

        int score;
        int movesCount;
        int movesMade;
        StarType lastStar = StarType.None;

        public SessionInfo(LevelDesign design) {
            this.design = design;
            if (!design.IsLoaded()) design.Load();
            level = design.number;
            movesCount = design.movesCount;
            random = new System.Random(Project.randomSeed);

            List<ItemColor> colors = ItemColorUtils.physicalColors.OrderBy(c => random.Next()).ToList();
            for (int i = 0; i < design.colorCount && i < colors.Count; i++)
                colorMask[ItemColorUtils.physicalColors[i]] = colors[i];

            activeArea.down = 0;
            activeArea.up = Mathf.Max(0, design.height - 1);
            // A deep level shows DHeight rows at a time, from its top down.
            if (design.deep) {
                deepIndex = Mathf.Max(0, design.height - ILevelGoal.DHeight);
                activeArea.down = deepIndex;
                activeArea.up = Mathf.Min(design.height, deepIndex + ILevelGoal.DHeight) - 1;
            }
            isAntigravitationMode = design.extensions.Any(x => x.name == "AntiGravitation");

            if (!string.IsNullOrEmpty(design.booster)) {
                IBooster booster = Content.GetPrefab<IBooster>(design.booster);
                if (booster) {
                    mBooster = booster;
                    boosterSelected = true;
                    freeBooster = true;
                } else
                    Debug.LogError("SessionInfo: no booster '" + design.booster + "' for level " + design.number);
            }

            LevelRule prefab = design.type;
            if (prefab) {
                rule = Object.Instantiate(prefab);
                rule.name = prefab.name;
                rule.Initialize(this);
            } else
                Debug.LogError("SessionInfo: no rule prefab '" + design.levelRulType + "' for level " + design.number);
        }

        // The colour in play for a colour of the level; any other value passes unchanged.
        public ItemColor MaskColor(ItemColor color) {
            return colorMask.TryGetValue(color, out ItemColor c) ? c : color;
        }

        public ItemColor GetRandomColor() {
            List<ItemColor> colors = colorMask.Values.ToList();
            return colors.Count > 0 ? colors[random.Next(colors.Count)] : ItemColor.Red;
        }

        public int GetScore() { return score; }

        public void AddScorePoint(int points) {
            if (points == 0) return;
            score += points;
            Project.onScoreChanged.Invoke();
        }

        // A daily mission's stars count its goal's pieces, not the points.
        public int GetStarCount() {
            if (design == null) return 0;
            int score = LevelAssistant.curMode == LevelAssistant.MyLevelMode.DailyMission ? DailyMissionGoal.count : this.score;
            if (score >= design.thirdStarScore && design.thirdStarScore > 0) return 3;
            if (score >= design.secondStarScore && design.secondStarScore > 0) return 2;
            if (score >= design.firstStarScore && design.firstStarScore > 0) return 1;
            return 0;
        }

        public StarType GetStar() {
            lastStar = (StarType) GetStarCount();
            return lastStar;
        }

        // Sets the score to the third star's, when below it.
        public void ReachTheThiedStar() {
            if (score < design.thirdStarScore) AddScorePoint(design.thirdStarScore - score);
        }

        public int GetMovesCount() { return movesCount; }

        public void AddMove() { AddMove(1); }

        public void AddMove(int count) {
            movesCount += count;
            Project.onMoveCountChange.Invoke();
        }

        // The player used a move.
        public void SpendMove() {
            movesCount = Mathf.Max(0, movesCount - 1);
            movesMade++;
            Project.onMoveCountChange.Invoke();
        }

        // A move of the player that also tells the combo meter of the swap mode how it went.
        public void BurnMove(MyComboPower.Combo combo) {
            SpendMove();
            MyComboPower.SetComboCount(combo);
        }

        // Takes the given moves away without playing them (a burning fuse, a penalty).
        public void BurnMoves(int count) {
            movesCount = Mathf.Max(0, movesCount - count);
            Project.onMoveCountChange.Invoke();
        }

        // The goals of the level: one live goal (a Content prefab named by the level) for each.
        public void CreateGoals() {
            goals.Clear();
            foreach (LevelGoalInfo info in design.goals) {
                ILevelGoal prefab = Content.GetPrefab<ILevelGoal>(info.name);
                if (!prefab) {
                    Debug.LogError("SessionInfo: no level goal '" + info.name + "' for level " + design.number);
                    continue;
                }
                ILevelGoal goal = Content.Emit(prefab);
                if (FieldAssistant.main && FieldAssistant.main.sceneFolder) goal.transform.SetParent(FieldAssistant.main.sceneFolder, false);
                goal.Setup(this, info);
                goals.Add(goal);
            }
        }

        public IEnumerable<ILevelGoal> GetGoals() {
            goals.RemoveAll(g => !g);
            return goals;
        }

        public bool IsLevelGoal<T>() {
            return GetGoals().Any(g => g is T);
        }

        public string[] SessionEventKeys() {
            return new[] {
                "Level:" + level,
                "Rule:" + design.levelRulType,
                "Score:" + score,
                "Stars:" + GetStarCount(),
                "MovesLeft:" + movesCount,
                "MovesMade:" + movesMade
            };
        }

        public static void RemoveSavedSession() {
            PlayerPrefs.DeleteKey(SavedSessionKey);
        }
    }
}
