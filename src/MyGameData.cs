/*
 * Serializable data holders edited in the inspector and read by MyGameAssistant and
 * LanguageAssetAssistant: a language-to-font pair, a chip's sprite list, a keyed sprite and sets
 * of block sprites.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Yurowm.GameCore;
using UnityEngine.Purchasing;
using Yurowm;
using System;
using Random = UnityEngine.Random;
using static FieldAssistant;
using Sirenix.OdinInspector;
using static LevelAssistant;

[System.Serializable]
public class LangaugAsset
{
    public SystemLanguage lang;
    public TMPro.TMP_FontAsset fontAsset;
    public Font font;
}



[System.Serializable]
public class MyChipIcon
{
    public MonoBehaviour target;
    /// <summary>
    /// SetChipSprite overwrites this with the sprites of the target's SetSpriteColor.
    /// </summary>
    public List<SetSpriteColor.SpriteInfo> lSpriteInfo = new List<SetSpriteColor.SpriteInfo>();

}

[System.Serializable]
public class MySpriteInfo
{
    public string key;
    public Sprite sprite;
}

[System.Serializable]
public class MyBlockImageType
{
    /// <summary>
    /// GetMyBlockSprite indexes this by layer 0 to 3.
    /// </summary>
    public Sprite[] sprites;
}

[System.Serializable]
public class MyBigBlockImage
{
    public Sprite[] bgSprite;
    public Sprite itemSprite;
}
