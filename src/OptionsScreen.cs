using UnityEngine;

/// <summary>
/// Options, from the main menu or the pause menu: the sound switch and back.
/// </summary>
public class OptionsScreen : UIScreen
{
	public static OptionsScreen Create()
	{
		GameObject go = new GameObject("OptionsScreen");
		return (OptionsScreen)go.AddComponent(typeof(OptionsScreen));
	}

	public override void Init()
	{
		base.Init();

		m_currentDialog = OptionsDialog.Create();
		m_currentDialog.transform.parent = transform;
		m_currentDialog.Load("interface/options_screens/options");
		m_currentDialog.Init(this);
	}
}
