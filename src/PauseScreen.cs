/*
 * Builds the pause menu as the screen's only dialog: create it, parent it to the screen, load its
 * layout, then Init it with this screen.
 */
using UnityEngine;

/// <summary>
/// The pause menu during a level.
/// </summary>
public class PauseScreen : UIScreen
{
	public static PauseScreen Create()
	{
		GameObject go = new GameObject("PauseScreen");
		return (PauseScreen)go.AddComponent(typeof(PauseScreen));
	}

	public override void Init()
	{
		base.Init();

		m_currentDialog = PauseDialog.Create();
		m_currentDialog.transform.parent = transform;
		m_currentDialog.Load("interface/pause_screens/pause");
		m_currentDialog.Init(this);
	}
}
