/*
 * A window for choosing between two saved data sets, A and B. SelectBtn marks one side, highlights
 * it and shows the confirm button; ConfirmBtnClicked passes the choice, true for A, to OnSelected,
 * clears that callback so it fires only once, hides the button and returns to the previous page.
 * OpenWindow waits for UI animations to end before showing the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;


public class SelectSavedDataWindow : MonoBehaviour
{
    public static SelectSavedDataWindow main;
    [SerializeField] private GameObject confirmBtn;
    [SerializeField] private GameObject aSelectedImage;
    [SerializeField] private GameObject bSelectedImage;
    
    [SerializeField] private Text coinLbl_A;
    [SerializeField] private Text coinLbl_B;
    [SerializeField] private Text maxLevel_A;
    [SerializeField] private Text maxLevel_B;
    [SerializeField] private Text saveDate_A;
    [SerializeField] private Text saveDate_B;
    [SerializeField] private Text playTime_A;
    [SerializeField] private Text playTime_B;
    
    private Action<bool> OnSelected;
    private bool isASelected = false;

    void Awake()
    {
        main = this;
    }

    IEnumerator OpenWindow()
    {
        while (CPanel.uiAnimation > 0)
        {
            yield return 0;
        }
        MonoBehaviourAssistant<UIAssistant>.main.ShowPage("SelectSavedDataWindow");
    }


    public void SelectBtn(bool isA)
    {
        // Ignored during UI animations, as the confirm press is too.
        if (CPanel.uiAnimation > 0) return;
        isASelected = isA;
        aSelectedImage.SetActive(isA);
        bSelectedImage.SetActive(!isA);
        confirmBtn.SetActive(true);
        Debug.Log("!!  SelectSavedDataWindow  SelectBtn   " + isA);
    }

    public void ConfirmBtnClicked()
    {
        Debug.Log("!!  SelectSavedDataWindow  ConfirmBtnClicked   ");
        if (CPanel.uiAnimation > 0) return;
        Debug.Log("!!  SelectSavedDataWindow  ConfirmBtnClicked  2222  ");
        if (OnSelected != null) OnSelected(isASelected);
        OnSelected = null;
        confirmBtn.SetActive(false);
        MonoBehaviourAssistant<UIAssistant>.main.ShowPreviousPage();
    }
}
