using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message with up to two buttons (Button components on the panels), pushed over the open menu;
/// a button whose label is empty is not shown. A button closes the dialog and then calls its
/// delegate. Submit presses the selected button (initialSelectedGameObject, else the left one);
/// Cancel presses the left one where onCloseIsLeft.
/// </summary>
public class Dialog : Menu
{
	public Text labelHeader;
	public Text labelTitle;
	public Text labelText;
	public Text labelButtonLeft;
	public Text labelButtonRight;
	public GameObject panelButtonLeft;
	public GameObject panelButtonRight;
	public GameObject initialSelectedGameObject;
	public bool onCloseIsLeft;
	[System.NonSerialized]
	public System.Action onLeftButton;
	[System.NonSerialized]
	public System.Action onRightButton;
	
	void Awake()
	{
		panelButtonLeft.GetComponent<Button>().onClick.AddListener(OnLeftClicked);
		if(panelButtonRight != null)
			panelButtonRight.GetComponent<Button>().onClick.AddListener(OnRightClicked);
	}
	
	public override void OnShow()
	{
		panelButtonLeft.SetActive(!string.IsNullOrEmpty(labelButtonLeft.text));
		if(panelButtonRight != null)
			panelButtonRight.SetActive(!string.IsNullOrEmpty(labelButtonRight.text));
	}
	
	public void OnLeftClicked()
	{
		Close(onLeftButton);
	}
	
	public void OnRightClicked()
	{
		Close(onRightButton);
	}
	
	private void Close(System.Action onButton)
	{
		menuManager.CloseMenu(this);
		Destroy(gameObject);
		if(onButton != null)
			onButton();
	}
	
	public override void OnSubmit()
	{
		if(initialSelectedGameObject != null && initialSelectedGameObject == panelButtonRight)
			OnRightClicked();
		else
			OnLeftClicked();
	}
	
	public override void OnCancel()
	{
		if(onCloseIsLeft)
			OnLeftClicked();
	}
}
