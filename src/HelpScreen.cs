/*
 * Shows the help page: Init creates a BackDialog under this screen from the help layout, and its
 * back button returns to the main menu.
 */
using UnityEngine;

/// <summary>
/// The help page, from the main menu.
/// </summary>
public class HelpScreen : UIScreen
{
	public static HelpScreen Create()
	{
		GameObject go = new GameObject("HelpScreen");
		return (HelpScreen)go.AddComponent(typeof(HelpScreen));
	}

	public override void Init()
	{
		base.Init();

		m_currentDialog = BackDialog.Create("HelpDialog");
		m_currentDialog.transform.parent = transform;
		m_currentDialog.Load("interface/help_screens/help");
		m_currentDialog.Init(this);
	}
}
