/*
 * Each time it is enabled, sets every configured Image to the sprite that matches the selected
 * level's rule type.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyLevelSelectedPopupBG : MonoBehaviour {
    [SerializeField] BGInfo[] bgInfo;

    void OnEnable() {
        for (int i = 0; i < bgInfo.Length; ++i)
        {
            bgInfo[i].SetImage(LevelDesign.selected);
        }
    }

    /// <summary>
    /// Serializable, so each image and its four sprites can be set in the Inspector.
    /// </summary>
    [System.Serializable]
    public class BGInfo {
        public Image targetImage;
        public Sprite swap;
        public Sprite click;
        public Sprite chain;
        public Sprite swapfire;

        public void SetImage(LevelDesign ldesign) {
            // Types are tested in the order swap, chain, click, swap-fire and the first match
            // wins; a level that matches none gets a null sprite.
            Sprite targetSprite = null;

            if (MyLevelTypeMask.CheckLevelType(ldesign, MyLevelType.MatchThreeSwap)) {
                targetSprite = swap;
            }else if (MyLevelTypeMask.CheckLevelType(ldesign, MyLevelType.MatchChain)) {
                targetSprite = chain;
            }else if (MyLevelTypeMask.CheckLevelType(ldesign, MyLevelType.MatchClick)) {
                targetSprite = click;
            }
            else if (MyLevelTypeMask.CheckLevelType(ldesign, MyLevelType.MatchThreeSwapFire)) {
                targetSprite = swapfire;
            }
            
            targetImage.sprite = targetSprite;
        }
    }
}
