// Replacement for the match-3 framework's CurrentUser: the player's own profile (items, string values,
// saved objects, level statistics, session count, the life system and the other scheduled tasks),
// kept as JSON in PlayerPrefs. Changes stay in memory until Save; the counters show them at
// ItemCounter.RefreshAll.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Yurowm.GameCore {
    [JsonObject(MemberSerialization.OptIn)]
    public class CurrentUser : User {
        const string saveKey = "CurrentUser";

        static CurrentUser instance;

        static CurrentUser() {
            EngineLoop.onReset += () => {
                instance = null;
                ItemCounter.refresh = delegate { };
            };
        }

        // Loaded from PlayerPrefs on first use, or made new with the first-start items.
        public static CurrentUser main {
            get {
                if (instance == null) Load();
                return instance;
            }
        }

        [JsonProperty] public string userID = "";
        [JsonProperty] public int sessionCount { get; set; }
        [JsonProperty] Dictionary<ItemID, int> items = new Dictionary<ItemID, int>();
        [JsonProperty] Dictionary<string, string> values = new Dictionary<string, string>();
        [JsonProperty] Dictionary<string, string> objects = new Dictionary<string, string>();
        [JsonProperty] Dictionary<string, string> taskStates = new Dictionary<string, string>();

        public LifeSystem lifeSystem { get; private set; }
        readonly List<ScheduledTask> tasks = new List<ScheduledTask>();

        public int this[ItemID item] {
            get {
                if (item == ItemID.life && lifeSystem != null) lifeSystem.Restore();
                return GetCount(item);
            }
            set {
                int old = this[item];
                items[item] = value;
                if (item == ItemID.life && lifeSystem != null) lifeSystem.OnLifeCountChanged(old, value);
            }
        }

        internal int GetCount(ItemID item) { return items.TryGetValue(item, out int count) ? count : 0; }

        internal void SetCount(ItemID item, int count) { items[item] = count; }

        // A string value; "" when it was never set.
        public string this[string key] {
            get { return values.TryGetValue(key, out string v) ? v : ""; }
            set { values[key] = value ?? ""; }
        }

        public bool TryGetValue<T>(string key, out T value) {
            value = default(T);
            if (!objects.TryGetValue(key, out string json)) return false;
            try {
                value = JsonConvert.DeserializeObject<T>(json);
                return true;
            } catch (JsonException e) {
                Debug.LogException(e);
                return false;
            }
        }

        public void SaveValue(bool save, string key, object value) {
            objects[key] = JsonConvert.SerializeObject(value);
            if (save) Save();
        }

        public void UpdateLevelStatistic(LevelAssistant.MyLevelMode mode, int level, Action<LevelStatistic> edit) {
            edit(GetSession(mode).Get(level));
        }

        // Objects saved on their own, outside the profile.
        public static T GetDataObject<T>(string key) {
            string json = PlayerPrefs.GetString(key, "");
            if (string.IsNullOrEmpty(json)) return default(T);
            try {
                return JsonConvert.DeserializeObject<T>(json);
            } catch (JsonException e) {
                Debug.LogException(e);
                return default(T);
            }
        }

        public static void SaveDataObject(string key, object value) {
            PlayerPrefs.SetString(key, JsonConvert.SerializeObject(value));
            PlayerPrefs.Save();
        }

        public void Save() {
            foreach (ScheduledTask task in tasks) {
                XElement xml = new XElement("task");
                task.Serialize(xml);
                taskStates[task.uniqueID ?? task.GetType().Name] = xml.ToString(SaveOptions.DisableFormatting);
            }
            PlayerPrefs.SetString(saveKey, JsonConvert.SerializeObject(this));
            PlayerPrefs.Save();
        }

        static void Load() {
            string json = PlayerPrefs.GetString(saveKey, "");
            CurrentUser user = null;
            if (!string.IsNullOrEmpty(json))
                try {
                    user = JsonConvert.DeserializeObject<CurrentUser>(json);
                } catch (JsonException e) {
                    Debug.LogException(e);
                }
            bool first = user == null;
            if (first) user = new CurrentUser();
            instance = user;
            if (first) user.GiveFirstStartItems();
            user.StartTasks();
        }

        void GiveFirstStartItems() {
            ProfileAssistant profile = ProfileAssistant.main;
            if (profile)
                foreach (InitialItem item in profile.initialItems)
                    items[item.type] = item.initialCount;
            if (!items.ContainsKey(ItemID.life)) items[ItemID.life] = LifeSystem.GetCapacity(this);
        }

        // Every scheduled task that works on the profile (a constructor taking a CurrentUser) runs
        // from the saved state it had.
        void StartTasks() {
            foreach (Type type in Utils.FindInheritorTypes<ScheduledTask>()) {
                if (type.IsAbstract) continue;
                ConstructorInfo ctor = type.GetConstructor(new[] { typeof(CurrentUser) });
                if (ctor == null) continue;
                ScheduledTask task = (ScheduledTask) ctor.Invoke(new object[] { this });
                if (taskStates.TryGetValue(task.uniqueID ?? type.Name, out string state))
                    try {
                        task.Deserialize(XElement.Parse(state));
                    } catch (Exception e) {
                        Debug.LogException(e);
                    }
                if (task is LifeSystem life) lifeSystem = life;
                tasks.Add(task);
                TrueTime.Schedule(task);
            }
        }
    }
}
