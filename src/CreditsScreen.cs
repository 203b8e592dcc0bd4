/*
 * Shows the credits page: Init creates a BackDialog under this screen from the credits layout, and
 * its back button returns to the main menu.
 */
using UnityEngine;

/// <summary>
/// The credits page, from the main menu.
/// </summary>
public class CreditsScreen : UIScreen
{
	public static CreditsScreen Create()
	{
		GameObject go = new GameObject("CreditsScreen");
		return (CreditsScreen)go.AddComponent(typeof(CreditsScreen));
	}

	public override void Init()
	{
		base.Init();

		m_currentDialog = BackDialog.Create("CreditsDialog");
		m_currentDialog.transform.parent = transform;
		m_currentDialog.Load("interface/credits_screens/credits");
		m_currentDialog.Init(this);
	}
}
