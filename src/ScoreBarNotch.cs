/*
 * Places a star notch on a circle at an angle set by that star's score as a fraction of the
 * third-star score, measured clockwise from the top.
 */
using Solsalor.GameCore;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class ScoreBarNotch : MonoBehaviour {

    RectTransform rect;

    public StarType star;

    void Awake()
    {
        rect = GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        float progress = 0f;
        float scaler = SessionInfo.current.design.thirdStarScore;
        switch (star)
        {
            case StarType.First: progress = SessionInfo.current.design.firstStarScore; break;
            case StarType.Second: progress = SessionInfo.current.design.secondStarScore; break;
            case StarType.Third: progress = SessionInfo.current.design.thirdStarScore; break;
        }
        progress /= scaler;

        // Start at the top at half the parent's width, rotate clockwise by progress times a full
        // turn, then pull in to 95 percent of that radius; for example, progress 0.5 puts the
        // notch at the bottom.
        Vector2 position = Vector2.up * (rect.parent as RectTransform).rect.width * .5f;
        position = Quaternion.Euler(0, 0, -360f * progress) * position;
        position *= .95f;

        rect.anchoredPosition = position;
    }
}
