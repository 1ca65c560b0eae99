/*
 * Button component that opens the store on the category set in the inspector, by calling the
 * matching opener on MyStoreOpen.main.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Yurowm.GameCore;

/// <summary>
/// Guarantees the GetComponent call in Awake finds a Button to attach the listener to.
/// </summary>
[RequireComponent(typeof(Button))]
public class MyStoreOpenBtn : MonoBehaviour {
    private Button btn;

    [SerializeField]
    private MyStoreOpen.StoreType type;

    private void Awake()
    {
        btn = GetComponent<Button>();
        btn.onClick.AddListener(OnClickedBtn);
    }

    private void OnClickedBtn() {
        // Returns before MyStoreOpen.main is touched, so no store call is made while a page is
        // protected or a UI animation runs.
        if (UIAssistant.ProtectPreviousPage || CPanel.uiAnimation > 0) {
            return;
        }
        
        // Diamond and Currency both open the Currency tab, because MyStoreOpen has no separate
        // Diamond opener.
        switch (type)
        {            
            case MyStoreOpen.StoreType.Diamond:
            case MyStoreOpen.StoreType.Currency:
                {
                    MyStoreOpen.main.OpenCurrency();
                    break;
                }
            case MyStoreOpen.StoreType.Life:
                {
                    MyStoreOpen.main.OpenLife();
                    break;
                }
            case MyStoreOpen.StoreType.SingleUseItem:
                {
                    MyStoreOpen.main.OpenSingleUseItem();
                    break;
                }
            case MyStoreOpen.StoreType.MultiUseItem:
                {
                    MyStoreOpen.main.OpenMultiUseItem();
                    break;
                }
            default:
                {
                    break;
                }
        }
    }
}
