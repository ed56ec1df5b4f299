using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

/// <summary>
/// Keeps the open menu and, over it, the stack of pushed dialogs; the topmost is CurrentMenu and
/// gets the Submit and Cancel buttons (while the event system sends navigation events). A menu is
/// shown by activating its object.
/// </summary>
public class MenuManager : GameEngineMenuManager
{
	private Menu menu;
	private List<Menu> pushed = new List<Menu>();
	
	public Menu CurrentMenu
	{
		get { return pushed.Count > 0 ? pushed[pushed.Count - 1] : menu; }
	}
	
	/// <summary>
	/// Closes the open menu and opens newMenu (null: none). With push it goes over the open menu
	/// like a dialog; a delay above zero opens it that many real seconds later.
	/// </summary>
	public void ShowMenu(Menu newMenu, bool push = false, float delay = -1f)
	{
		if(delay > 0)
		{
			StartCoroutine(ShowMenuDelayed(newMenu, push, delay));
			return;
		}
		if(push)
		{
			PushMenu(newMenu);
			return;
		}
		if(menu != null && menu != newMenu)
			Hide(menu);
		menu = newMenu;
		if(menu != null)
			Show(menu);
	}
	
	private IEnumerator ShowMenuDelayed(Menu newMenu, bool push, float delay)
	{
		float end = Time.realtimeSinceStartup + delay;
		while(Time.realtimeSinceStartup < end)
			yield return null;
		ShowMenu(newMenu, push, -1f);
	}
	
	public void PushMenu(Menu dialog)
	{
		pushed.Add(dialog);
		Show(dialog);
	}
	
	/// <summary>
	/// Takes a pushed dialog (or the open menu) off the screen.
	/// </summary>
	public void CloseMenu(Menu closed)
	{
		if(pushed.Remove(closed) || closed == menu)
		{
			if(closed == menu)
				menu = null;
			Hide(closed);
		}
	}
	
	private void Show(Menu shown)
	{
		bool wasShown = shown.gameObject.activeSelf;
		shown.menuManager = this;
		shown.gameObject.SetActive(true);
		if(shown.location != null)
		{
			if(!wasShown)
				shown.previousLocation = GameEngineSingleton<GameEngine>.Instance.location;
			GameEngineSingleton<GameEngine>.Instance.location = shown.location;
		}
		shown.OnShow();
	}
	
	private void Hide(Menu hidden)
	{
		hidden.OnHide();
		hidden.gameObject.SetActive(false);
		if(hidden.location != null && GameEngineSingleton<GameEngine>.Instance.location == hidden.location)
			GameEngineSingleton<GameEngine>.Instance.location = hidden.previousLocation;
	}
	
	void Update()
	{
		Menu top = CurrentMenu;
		GameEngineInput input = GameEngineSingleton<GameEngineInput>.Instance;
		if(top == null || EventSystem.current != null && !EventSystem.current.sendNavigationEvents)
			return;
		if(input.GetButtonDown("Submit", -1))
			top.OnSubmit();
		else if(input.GetButtonDown("Cancel", -1))
			top.OnCancel();
	}
}
