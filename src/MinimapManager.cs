/*
 * Lets the player scrub a slider over the level range and jump the map there on release. The
 * slider value, 0 to 1, maps to a level by taking the ceiling of value times maxLevel, with a
 * floor of 1; the floor label uses this mapping while dragging and the jump target uses it on
 * pointer-up. The slider accepts input only after UI animations end: OnEnable waits for
 * CPanel.uiAnimation to reach zero before making it interactable, and OnDisable turns it off
 * again.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
public class MinimapManager : MonoBehaviour, IPointerUpHandler
    {
        public int defaultMaxLevel = 100;
        [SerializeField]
        Slider sbar;

        [SerializeField]
        private Text   forcueseFloor;
        [SerializeField]
        private Text   playerMaxlevel;
        [SerializeField]
        private float   waittime = 0.1f;
        [SerializeField]
        private RectTransform siderTrans;
        [SerializeField]
        private RectTransform avataTrans;
        [SerializeField]
        private RectTransform forcusedLevelTrans;
        public int maxLevel;
        public int forcusedLevel;
        public int targetLevel;
        bool isEnabled;
        [SerializeField]
        MyLevelMapDisplayer mmDisplayer;
        [SerializeField]
        GameObject  avatPrefab;



        [SerializeField]
        RectTransform avataSpawnRoot;
        void OnValueChange(float value)
        {
            if (sbar.interactable == false)
            {
                return;
            }
            // With maxLevel 100, a value of 0.505 shows 51 and a value of 0 shows 1.
            forcueseFloor.text = Math.Max(Mathf.CeilToInt(maxLevel * value), 1).ToString();
        }


        private void Awake()
        {
            sbar.onValueChanged.AddListener(OnValueChange);
        }

        private void OnEnable()
        {
            StartCoroutine(CheckOpenTween());
        }

        private void OnDisable()
        {
            sbar.interactable = false;
        }
        IEnumerator CheckOpenTween( )
        {
            // Yields one frame before the first check, so the animation count is read after the
            // frame in which the object was enabled.
            yield return 0;
            while (CPanel.uiAnimation > 0 )
            {
                yield return 0;
            }
            sbar.interactable = true;
        }



        void IPointerUpHandler.OnPointerUp(PointerEventData eventData)
        {
            AudioAssistant.Shot("UIButton");
            // Checked again here so that a release while an animation is running starts no jump.
            if (CPanel.uiAnimation > 0)
            {
                return;
            }
            if (sbar.interactable == false)
            {
                return;
            }
            // Same mapping as the label: 0.3 on a 100-level bar targets level 30.
            targetLevel = Math.Max(Mathf.CeilToInt(sbar.value * maxLevel), 1);
            mmDisplayer.JumpToLevel(targetLevel);

        }

        private void SetForcusedLevel(int forcusedLevel)
        {
            // The clamp keeps the slider fraction at or below 1; for level 30 of 100 the bar is
            // set to 0.3.
            forcusedLevel = Mathf.Min(forcusedLevel, maxLevel);
            this.forcusedLevel = forcusedLevel;
            if (isEnabled == false )
            {
                return;
            }
            // Setting the value fires OnValueChange, so the next line runs after it and its text
            // is what remains.
            sbar.value = forcusedLevel * 1f / maxLevel;
            forcueseFloor.text = mmDisplayer.GetForcusedFloorLevel().ToString();
        }





    }
