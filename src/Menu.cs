using UnityEngine;

/// <summary>
/// A screen that the MenuManager opens over the game: a menu or a pushed dialog. While it is shown
/// its location (if any) is GameEngine.location. Submit and Cancel from the controls reach the
/// topmost one.
/// </summary>
public class Menu : MonoBehaviour
{
	public string location;
	[System.NonSerialized]
	public MenuManager menuManager;
	[System.NonSerialized]
	public string previousLocation;
	
	public virtual void OnShow()
	{
	}
	
	public virtual void OnHide()
	{
	}
	
	public virtual void OnSubmit()
	{
	}
	
	public virtual void OnCancel()
	{
	}
}
