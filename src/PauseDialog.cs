/*
 * Builds one button per name in s_buttons with the enum value as its id, and hands each release to
 * one Game call: resume, options, main menu or a scheduled move to the map.
 */
using UnityEngine;

/// <summary>
/// Pause menu buttons: resume, options, main menu and map.
/// </summary>
public class PauseDialog : UIDialog
{
	enum eButtons
	{
		BUTTON_RESUME,
		BUTTON_OPTIONS,
		BUTTON_MAINMENU,
		BUTTON_MAP,
	};

	// Image names, in eButtons order.
	static readonly string[] s_buttons = { "resume", "options", "mainmenu", "map" };

	public static PauseDialog Create()
	{
		GameObject go = new GameObject("PauseDialog");
		return (PauseDialog)go.AddComponent(typeof(PauseDialog));
	}

	public override void Init(UIScreen oScreen)
	{
		base.Init(oScreen);

		// Index i doubles as the eButtons id, so s_buttons must list its names in enum order.
		for (int i = 0; i < s_buttons.Length; i++)
		{
			CreateButton(i, s_buttons[i], s_buttons[i] + "_active").SetSound("bubble_burst_soft");
		}
	}

	public override void OnTouchRelease(int sender)
	{
		Game game = Game.GetGame();

		switch ((eButtons)sender)
		{
			case eButtons.BUTTON_RESUME:
				game.ContinueGame();
				break;
			case eButtons.BUTTON_OPTIONS:
				game.GoToOptions();
				break;
			case eButtons.BUTTON_MAINMENU:
				game.GoToMainMenu();
				break;
			case eButtons.BUTTON_MAP:
				// The map is set as a task rather than reached by a direct call, as the level
				// summary's continue does too.
				game.SetGoToMapTask();
				break;
		}
	}
}
