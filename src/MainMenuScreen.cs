using UnityEngine;

/// <summary>
/// The main menu: one dialog with the menu buttons.
/// </summary>
public class MainMenuScreen : UIScreen
{
	public static MainMenuScreen Create()
	{
		GameObject go = new GameObject("MainMenuScreen");
		return (MainMenuScreen)go.AddComponent(typeof(MainMenuScreen));
	}

	public override void Init()
	{
		base.Init();

		m_currentDialog = MainMenuDialog.Create();
		m_currentDialog.transform.parent = transform;
		m_currentDialog.Load("interface/main_menu/main_menu");
		m_currentDialog.Init(this);
	}
}
