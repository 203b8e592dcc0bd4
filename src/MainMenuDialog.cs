/*
 * Creates one button per entry in s_buttons, using the enum value as the button id, and maps each
 * release back to a screen change through the UI or, for options, through Game.
 */
using UnityEngine;

/// <summary>
/// Main menu buttons: play, profile, options, help and credits.
/// </summary>
public class MainMenuDialog : UIDialog
{
	enum eButtons
	{
		BUTTON_PLAY,
		BUTTON_PROFILE,
		BUTTON_OPTIONS,
		BUTTON_HELP,
		BUTTON_CREDITS,
	};

	// Image names, in eButtons order.
	static readonly string[] s_buttons = { "play", "profile", "options", "help", "credits" };

	public static MainMenuDialog Create()
	{
		GameObject go = new GameObject("MainMenuDialog");
		return (MainMenuDialog)go.AddComponent(typeof(MainMenuDialog));
	}

	public override void Init(UIScreen oScreen)
	{
		base.Init(oScreen);

		// Button id i is the eButtons value at index i, so the array and the enum must keep the
		// same order and length.
		for (int i = 0; i < s_buttons.Length; i++)
		{
			CreateButton(i, s_buttons[i], s_buttons[i] + "_active").SetSound("bubble_burst_soft");
		}
	}

	public override void OnTouchRelease(int sender)
	{
		UserInterface gui = UserInterface.GetGui();

		switch ((eButtons)sender)
		{
			case eButtons.BUTTON_PLAY:
				gui.SetScreen(UserInterface.eScreens.SCREEN_PLAY);
				break;
			case eButtons.BUTTON_PROFILE:
				gui.SetScreen(UserInterface.eScreens.SCREEN_PROFILE);
				break;
			case eButtons.BUTTON_OPTIONS:
				// Options is the one entry routed through Game instead of the UI.
				Game.GetGame().GoToOptions();
				break;
			case eButtons.BUTTON_HELP:
				gui.SetScreen(UserInterface.eScreens.SCREEN_HELP);
				break;
			case eButtons.BUTTON_CREDITS:
				gui.SetScreen(UserInterface.eScreens.SCREEN_CREDITS);
				break;
		}
	}
}
