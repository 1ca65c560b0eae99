/*
 * When the localization language changes, swaps the font on whichever text components the
 * GameObject has (Text, TextMesh, TextMeshPro or TextMeshProUGUI) to the assets MyGameAssistant
 * returns. OnEnable also applies the current language immediately.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Yurowm.GameCore;

public class MyFontAssetChanger : MonoBehaviour {
	SystemLanguage curLang;

	Text label;
	TextMeshProUGUI tmpLabelUI;
	TextMeshPro tmpLabel;
	TextMesh textMesh;

	void Awake () {
		label = GetComponent<Text>();
		textMesh = GetComponent<TextMesh>();
		tmpLabelUI = GetComponent<TextMeshProUGUI>();
		tmpLabel = GetComponent<TextMeshPro>();
	}

	void OnEnable () {
		// Subscribed on each enable and removed in OnDisable, so language changes reach it while it
		// is active.
		LocalizationAssistant.OnChangeLanaguge += OnChangeLanaguge;
		OnChangeLanaguge(MonoBehaviourAssistant<LocalizationAssistant>.main.current_language);
	}

	void OnDisable () {
		LocalizationAssistant.OnChangeLanaguge -= OnChangeLanaguge;
	}

	void OnChangeLanaguge (SystemLanguage sl) {
		// curLang starts at the enum's default value, so the first call runs unless the current
		// language equals that default; later calls are skipped when the language hasn't changed.
		if (curLang == sl)
			return;

		var tmpFont = MonoBehaviourAssistant<MyGameAssistant>.main.GetTMPFontAsset();
		var font = MonoBehaviourAssistant<MyGameAssistant>.main.GetFontAsset();

		if(label) {
			label.font = font;
		}
		if(textMesh) {
			textMesh.font = font;
		}

		if(tmpLabel) {
			tmpLabel.font = tmpFont;
			// TextMeshPro components also take the font asset's material, and UpdateFontAsset is
			// then called on them.
			tmpLabel.fontSharedMaterial = tmpFont.material;
			tmpLabel.UpdateFontAsset();
		}
		if(tmpLabelUI) {
			tmpLabelUI.font = tmpFont;
			tmpLabelUI.fontSharedMaterial = tmpFont.material;
			tmpLabelUI.UpdateFontAsset();
		}

		// Recorded only after every present component has been updated.
		curLang = sl;
	}
}
