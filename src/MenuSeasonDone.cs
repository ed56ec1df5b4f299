using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shown after the match that finished a season on a podium rank; closing it goes on to the
/// match statistics.
/// </summary>
public class MenuSeasonDone : Menu
{
	public Hud hud;
	public Text labelTitle;
	public Text labelText;
	
	public override void OnShow()
	{
		PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance;
		int rank = GameEngineSingleton<SeasonManager>.Instance.getSeasonLastFinishingRank(pp.selectedGameModeDefinition.seasonDefinition);
		labelTitle.text = rank == 1 ? "CHAMPION" : "SEASON DONE";
		labelText.text = pp.selectedTeam1.nameShort + " finished the season on rank " + rank + ".";
	}
	
	public void OnCloseClicked()
	{
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		hud.HideSeasonDoneMenu();
	}
	
	public override void OnSubmit()
	{
		OnCloseClicked();
	}
}
