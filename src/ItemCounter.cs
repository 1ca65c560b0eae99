/*
 * Shows one item's amount for the current user in whichever TextMeshPro or legacy Text label sits
 * on the object. Enabled counters subscribe to a shared static action, so RefreshAll updates them
 * all at once.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using MyUtils;

public class ItemCounter : MonoBehaviour {

	public static System.Action refresh = delegate {};

	TextMeshProUGUI label;
	Text lbl;

	public ItemID itemID;

	void Awake () {
		label = GetComponent <TextMeshProUGUI> ();
		lbl = GetComponent <Text> ();
	}

	void OnEnable () {
		refresh += Refresh;
		Refresh ();
	}

	void OnDisable () {
		refresh -= Refresh;
	}

	public void Refresh () {
		if (CurrentUser.main != null) {
			// Life and diamond counts print as plain integers, while every other item goes through
			// FormattedValue.
			if (itemID == ItemID.life || itemID == ItemID.diamond) {
				if (label)
					label.text = CurrentUser.main [itemID].ToString ();
				if (lbl) 
					lbl.text = CurrentUser.main [itemID].ToString ();
			} else {
				if (label)
					label.text = CurrentUser.main [itemID].FormattedValue ();
				if (lbl) 
					lbl.text = CurrentUser.main [itemID].FormattedValue ();
			}
		} else {
			// With no user loaded, the counter shows zero.
			if (label)
				label.text = "0";
			if (lbl) 
				lbl.text = "0";
		}
	}

	public static void RefreshAll () {
		refresh ();
	}
}
