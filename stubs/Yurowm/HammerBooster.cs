// Replacement for the match-3 framework's hammer booster (item "glove"): one blow on the tapped slot,
// which hits its block or chip as a booster hit and scores it.
using System.Collections;
using UnityEngine;

namespace Yurowm.GameCore {
    public class HammerBooster : ISingleUseBooster {
        public float blowTime = 0.2f;

        public override IEnumerator Use(Slot target) {
            if (!target) yield break;
            AudioAssistant.Shot("Hammer");
            yield return new WaitForSeconds(blowTime);
            target.HitAndScoreBooster();
        }
    }
}
