// Replacement for the match-3 framework's life system (CurrentUser.lifeSystem): lives are the profile's
// ItemID.life count; below the capacity (ProfileAssistant.lifeCount plus ItemID.lifeslot) one life
// comes back every lifeRefillMinutes of TrueTime; a level lost or left burns one, except while
// unlimited lives last. It runs as a TrueTime task and saves its clock with the profile.
using System;
using System.Xml.Linq;
using UnityEngine;

namespace Yurowm.GameCore {
    public class LifeSystem : ScheduledTask {
        const int defaultLifeCount = 5;
        const float defaultRefillMinutes = 30f;

        readonly CurrentUser user;
        DateTime? refillStart;
        DateTime unlimitedUntil;

        public LifeSystem(CurrentUser user) {
            uniqueID = "LifeSystem";
            this.user = user;
        }

        public static int GetCapacity(CurrentUser user) {
            ProfileAssistant profile = ProfileAssistant.main;
            return (profile ? profile.lifeCount : defaultLifeCount) + user.GetCount(ItemID.lifeslot);
        }

        TimeSpan refillTime {
            get {
                ProfileAssistant profile = ProfileAssistant.main;
                return TimeSpan.FromMinutes(profile ? profile.lifeRefillMinutes : defaultRefillMinutes);
            }
        }

        int lives { get { return user.GetCount(ItemID.life); } }

        bool IsUnlimited() { return TrueTime.Now < unlimitedUntil; }

        public bool HasLife() { return IsUnlimited() || user[ItemID.life] > 0; }

        public bool IsFull() { return IsUnlimited() || user[ItemID.life] >= GetCapacity(user); }

        // How far the next life has come back, from 0 to 1.
        public float GetLifeProgression() {
            Restore();
            if (!refillStart.HasValue) return 1f;
            return Mathf.Clamp01((float) ((TrueTime.Now - refillStart.Value).TotalSeconds / refillTime.TotalSeconds));
        }

        public void BurnLife() {
            if (IsUnlimited()) return;
            if (user[ItemID.life] <= 0) return;
            user[ItemID.life] = lives - 1;
            user.Save();
            ItemCounter.RefreshAll();
        }

        public void AddUnlimitedMinutes(int minutes) {
            DateTime now = TrueTime.Now;
            unlimitedUntil = (unlimitedUntil > now ? unlimitedUntil : now) + TimeSpan.FromMinutes(minutes);
            user.Save();
            ItemCounter.RefreshAll();
        }

        // Gives back the lives that the time passed has refilled.
        public void Restore() {
            int capacity = GetCapacity(user);
            if (lives >= capacity) {
                refillStart = null;
                return;
            }
            DateTime now = TrueTime.Now;
            if (!refillStart.HasValue || refillStart.Value > now) {
                refillStart = now;
                return;
            }
            int count = (int) ((now - refillStart.Value).TotalSeconds / refillTime.TotalSeconds);
            if (count <= 0) return;
            int restored = Mathf.Min(capacity, lives + count);
            refillStart = restored >= capacity ? (DateTime?) null : refillStart.Value + TimeSpan.FromTicks(refillTime.Ticks * count);
            user.SetCount(ItemID.life, restored);
            ItemCounter.RefreshAll();
        }

        internal void OnLifeCountChanged(int old, int count) {
            if (count >= GetCapacity(user)) refillStart = null;
            else if (!refillStart.HasValue) refillStart = TrueTime.Now;
        }

        public override NextCall OnStart(DateTime time) { return new NextCall(Tick, time); }

        void Tick() {
            Restore();
            SetNextCall(Tick, 1f);
        }

        public override void Serialize(XElement xml) {
            if (refillStart.HasValue) xml.Add(new XAttribute("refill", refillStart.Value.Ticks));
            xml.Add(new XAttribute("unlimited", unlimitedUntil.Ticks));
        }

        public override void Deserialize(XElement xml) {
            XAttribute attr = xml.Attribute("refill");
            refillStart = attr != null ? new DateTime(long.Parse(attr.Value)) : (DateTime?) null;
            attr = xml.Attribute("unlimited");
            unlimitedUntil = attr != null ? new DateTime(long.Parse(attr.Value)) : new DateTime();
        }
    }
}
