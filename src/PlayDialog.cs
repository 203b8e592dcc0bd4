using UnityEngine;

/// <summary>
/// Adventure goes to the map, retro to the retro level list, back to the main menu.
/// </summary>
public class PlayDialog : UIDialog
{
	enum eButtons
	{
		BUTTON_ADVENTURE,
		BUTTON_RETRO,
		BUTTON_BACK,
	};

	// Image names, in eButtons order.
	static readonly string[] s_buttons = { "adventure", "retro", "back" };

	PlayScreen m_screen;

	public static PlayDialog Create()
	{
		GameObject go = new GameObject("PlayDialog");
		return (PlayDialog)go.AddComponent(typeof(PlayDialog));
	}

	public override void Init(UIScreen oScreen)
	{
		base.Init(oScreen);
		m_screen = (PlayScreen)oScreen;

		for (int i = 0; i < s_buttons.Length; i++)
		{
			CreateButton(i, s_buttons[i], s_buttons[i] + "_active").SetSound("bubble_burst_soft");
		}
	}

	public override void OnTouchRelease(int sender)
	{
		switch ((eButtons)sender)
		{
			case eButtons.BUTTON_ADVENTURE:
				Game.GetGame().SetGoToMapTask();
				break;
			case eButtons.BUTTON_RETRO:
				m_screen.GoToPlayRetroScreen();
				break;
			case eButtons.BUTTON_BACK:
				UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_MAINMENU);
				break;
		}
	}
}
