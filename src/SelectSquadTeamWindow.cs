/*
 * A team-picking window. Each toggle entry is bound to the window in Awake and reports itself as
 * the selected team when switched on. The submit button sends that team's color name to
 * SquadManager. Each time the window is enabled the entries are shuffled and their toggles
 * reordered in the hierarchy to match.
 */
using System.Collections.Generic;
using Yurowm.GameCore;
using UnityEngine;
using UnityEngine.UI;
using MyUtils;

public class SelectSquadTeamWindow : MonoBehaviour {

	[SerializeField] List<ToggleInfo> ltoogleInfo = new List<ToggleInfo>();

	[SerializeField] private Button submitBtn;

	GridLayout gl;
	ToggleInfo selectedToggle;
	void Awake()
	{	
		submitBtn.onClick.AddListener(OnSubmitCliced);
		for (int i = 0; i < ltoogleInfo.Count; i++) {
			ltoogleInfo [i].Inital (this);
		}

		// The first entry is marked selected directly, so submit has a team even if the player
		// never taps a toggle; this needs at least one entry in ltoogleInfo.
		ltoogleInfo [0].OnToggle (true);
	}

	void OnEnable() {
		ltoogleInfo .Shuffle ();
		for (int i = 0; i < ltoogleInfo.Count; i++) {
			ltoogleInfo [i].SetSiblingIndex (i);
		}
	}

	public void OnToggle(ToggleInfo ti)
	{
		this.selectedToggle = ti;
	}
	
	void OnSubmitCliced()
	{		
		// The previous page is shown after both success and failure, because the callback ignores
		// its flag.
		SquadManager.main.SetTeam(selectedToggle.teamColor , (bool b) =>{ 

				MonoBehaviourAssistant<UIAssistant>.main.ShowPreviousPage();
			

		});
	}
}

[System.Serializable]
public class ToggleInfo 
{
	public Toggle toggle;

	public string teamColor;

	SelectSquadTeamWindow window;

	Transform mTrans;

	/// <summary>
	/// Must run before SetSiblingIndex, which uses the transform cached here.
	/// </summary>
	public void Inital(SelectSquadTeamWindow window)
	{
		mTrans = toggle.transform;
		this.window = window; 
		toggle.onValueChanged.AddListener(OnToggle);
	}

	public void OnToggle(bool b)
	{
		if (b)
			window.OnToggle (this);
	}


	public void SetSiblingIndex(int n)
	{
		mTrans.SetSiblingIndex(n);
	}
	
}
