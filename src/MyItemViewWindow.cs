using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Yurowm.GameCore;

/// <summary>
/// Lists reward items; when an accept action is given, its button asks for the items and the
/// window closes once the claim succeeds.
/// </summary>
public class MyItemViewWindow : MonoBehaviourAssistant<MyItemViewWindow> {
    [SerializeField] Text itemsLbl;
    [SerializeField] Button acceptBtn;

    Action<Action<bool>> onAccept;

    void Awake() {
        acceptBtn.onClick.AddListener(AcceptBtn);
    }

    public void ShowPage(List<RewardItem> items, Action<Action<bool>> onAccept) {
        this.onAccept = onAccept;
        itemsLbl.text = string.Join("\n", items.Select(i => i.item + " x" + i.itemCount));
        acceptBtn.gameObject.SetActive(onAccept != null);
        UIAssistant.main.SetPanelVisible(name);
    }

    void AcceptBtn() {
        if (onAccept == null || CPanel.uiAnimation > 0) return;
        onAccept(success => {
            if (success) UIAssistant.main.SetPanelVisible(name, false);
        });
    }
}
