/*
 * Fills a question popup with a title, the question text and one answer per button. It forwards
 * the chosen answer index to Question.main unless the UI is protecting the previous page or a
 * panel is animating, and it destroys itself when disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class QuestionWindow : MonoBehaviour {

	public TextMeshProUGUI descritpion;
	public TextMeshProUGUI title;
	public Button[] answerButtons; 

	public void Initalize(string title, string question, params string[] answers) {
		if (answers.Length == 0) {
			Debug.LogError("Question without answers!");
			return;
		}

		descritpion.text = question;
		this.title.text = title;
		foreach (Button answer in answerButtons)
			answer.gameObject.SetActive(false);
		// All buttons start hidden, so unused ones stay hidden, and answers beyond the button
		// count are dropped.
		for (int i = 0; i < Mathf.Min(answers.Length, answerButtons.Length); i++) {
			answerButtons[i].gameObject.SetActive(true);
			answerButtons[i].transform.GetComponentInChildren<TextMeshProUGUI>(true).text = answers[i];
		}
	}

	public void SetResult (int answer) {
        if (UIAssistant.ProtectPreviousPage || CPanel.uiAnimation > 0)
            return;
		Question.main.SetResult(answer);
	}

    private void OnDisable()
    {
        Destroy(gameObject);
    }
}
