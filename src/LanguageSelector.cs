/*
 * Steps the active localization language with two buttons, wrapping at both ends of the list, then
 * refreshes all item counters.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class LanguageSelector : MonoBehaviour {

	public Button next;
	public Button previous;

	void Awake () {
		next.onClick.AddListener(() => Select(1));
		previous.onClick.AddListener(() => Select(-1));
	}

	private void Select (int direction) {
		int index = LocalizationAssistant.main.languages.IndexOf(LocalizationAssistant.main.current_language);
		// Example: with 3 languages at index 2, next gives 3, which wraps to 0; previous from 0
		// gives -1, which wraps to 2.
		index += direction > 0? 1 : -1;
		if (index >= LocalizationAssistant.main.languages.Count)
			index = 0;
		if (index < 0)
			index = LocalizationAssistant.main.languages.Count - 1;
		LocalizationAssistant.main.LearnLanguage(LocalizationAssistant.main.languages[index]);
		ItemCounter.RefreshAll();
	}
}
