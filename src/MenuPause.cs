/*
 * Opening shows the match statistics and pauses the game; Update redraws them every frame so they
 * stay current. Calling HideResumeButtonAndDontPause after the menu is shown turns it into a
 * post-match screen: it unpauses the game and stops OnHide from touching the pause state.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pause menu: pauses the game while open and shows the match statistics; resume closes it.
/// After the match it is the statistics screen, without resume and without pausing.
/// </summary>
public class MenuPause : Menu
{
	public Game game;
	public Text labelTitle;
	public Text labelStats;
	public GameObject buttonResume;
	
	/// <summary>
	/// Cleared by each OnShow, so HideResumeButtonAndDontPause only has an effect if it is called
	/// after the menu is shown.
	/// </summary>
	private bool dontPause;
	
	public override void OnShow()
	{
		dontPause = false;
		buttonResume.SetActive(true);
		Game.SetPause(true);
		labelTitle.text = location == "MenuStats" ? "STATISTICS" : "PAUSE";
		ShowStats();
	}
	
	public override void OnHide()
	{
		if(!dontPause)
			Game.SetPause(false);
	}
	
	public void HideResumeButtonAndDontPause()
	{
		dontPause = true;
		buttonResume.SetActive(false);
		Game.SetPause(false);
	}
	
	public void OnResumeClicked()
	{
		// While the button is hidden, Submit cannot leave the statistics screen either.
		if(!buttonResume.activeSelf)
			return;
		GameEngineSingleton<GameEngineAudio>.Instance.Click(false);
		menuManager.ShowMenu(null, false, -1f);
		GameEngineSingleton<GameEngine>.Instance.location = "Game";
	}
	
	public override void OnSubmit()
	{
		OnResumeClicked();
	}
	
	void Update()
	{
		ShowStats();
	}
	
	private void ShowStats()
	{
		if(game.stat_score == null)
			return;
		PlayerProfile pp = GameEngineSingleton<PlayerProfile>.Instance;
		// At least 1 to avoid dividing by zero. With 30 and 10 possessions, integer division gives
		// 75% and 25%.
		int ball = Mathf.Max(1, game.stat_ball[1] + game.stat_ball[2]);
		labelStats.text = string.Format("{0,-14}{1,8}{2,8}\n", "", pp.selectedTeam1.nameShort, pp.selectedTeam2.nameShort)
			+ Row("Score", game.stat_score)
			+ Row("Field goals", game.stat_fieldgoals)
			+ Row("3 pointers", game.stat_3points)
			+ Row("Dunks", game.stat_dunk)
			+ Row("Shots", game.stat_shots)
			+ Row("Passes", game.stat_passes)
			+ Row("Passes caught", game.stat_passok)
			+ Row("Steals", game.stat_steal)
			+ Row("Fouls", game.stat_foul)
			+ Row("Rebounds", game.stat_rebound)
			+ Row("Blocks", game.stat_block)
			+ string.Format("{0,-14}{1,7}%{2,7}%", "Possession", game.stat_ball[1] * 100 / ball, game.stat_ball[2] * 100 / ball);
	}
	
	private static string Row(string name, int[] stat)
	{
		// Index 1 is team 1's column and index 2 is team 2's.
		return string.Format("{0,-14}{1,8}{2,8}\n", name, stat[1], stat[2]);
	}
}
