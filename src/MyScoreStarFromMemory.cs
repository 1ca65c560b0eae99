using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Yurowm.GameCore;

/// <summary>
/// Shows the best star count saved for a level of the current mode as three on/off star images,
/// and can scale the stars in with a stagger.
/// </summary>
public class MyScoreStarFromMemory : MonoBehaviour {
    public GameObject mGo;

    [SerializeField] private Transform[] starTrans = new Transform[0];
    [SerializeField] private Image[] starImages = new Image[0];
    [SerializeField] private Sprite onStarSprite;
    [SerializeField] private Sprite offStarSprite;

    int _level;

    public int level {
        set { _level = value; }
    }

    void Awake() {
        mGo = gameObject;
    }

    void OnEnable() {
        Resresh();
    }

    public void AwakeTween() {
        for (int i = 0; i < starTrans.Length; i++) {
            starTrans[i].localScale = Vector3.zero;
            starTrans[i].DOScale(1f, 0.5f).SetDelay(0.3f * i);
        }
    }

    /// <summary>
    /// Each star threshold of the level's design that the best score meets adds one star.
    /// </summary>
    public static int HowManyStars(int level) {
        // The mode's designs may not be loaded yet, as while the map switches modes.
        var designs = MonoBehaviourAssistant<LevelAssistant>.main.GetDesigns(LevelAssistant.curMode);
        LevelDesign design = designs != null && designs.ContainsKey(level) ? designs[level] : null;
        if (design == null) return 0;
        int score = CurrentUser.main.GetScore(level);
        int stars = 0;
        if (score >= design.firstStarScore) stars++;
        if (score >= design.secondStarScore) stars++;
        if (score >= design.thirdStarScore) stars++;
        return stars;
    }

    public void Resresh() {
        int stars = HowManyStars(_level);
        for (int i = 0; i < starImages.Length; i++)
            starImages[i].sprite = i < stars ? onStarSprite : offStarSprite;
    }
}
