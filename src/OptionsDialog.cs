using UnityEngine;

/// <summary>
/// Sound on/off switch, stored in the profile, and back to where the options came from.
/// </summary>
public class OptionsDialog : UIDialog
{
	enum eButtons
	{
		BUTTON_SOUND,
		BUTTON_BACK,
	};

	UISwitchButton m_soundButton;

	public static OptionsDialog Create()
	{
		GameObject go = new GameObject("OptionsDialog");
		return (OptionsDialog)go.AddComponent(typeof(OptionsDialog));
	}

	public override void Init(UIScreen oScreen)
	{
		base.Init(oScreen);

		m_soundButton = CreateSwitchButton((int)eButtons.BUTTON_SOUND, "sound", "sound_active", "sound_off");
		m_soundButton.SetSound("bubble_burst_soft");
		m_soundButton.SetButtonState(Game.GetGame().GetCurrentProfile().SoundEnabled()
			? UISwitchButton.UISwitchButtonState.SWITCH_BUTTON_ON
			: UISwitchButton.UISwitchButtonState.SWITCH_BUTTON_OFF);

		CreateButton((int)eButtons.BUTTON_BACK, "back", "back_active").SetSound("bubble_burst_soft");
	}

	public override void OnTouchRelease(int sender)
	{
		switch ((eButtons)sender)
		{
			case eButtons.BUTTON_SOUND:
				// The switch has already toggled.
				bool on = m_soundButton.GetButtonState() == UISwitchButton.UISwitchButtonState.SWITCH_BUTTON_ON;
				Game.GetGame().GetCurrentProfile().SetSoundSettings(on);
				if (on)
				{
					Managers.AudioPlayer.EnableSounds();
				}
				else
				{
					Managers.AudioPlayer.DisableSounds();
				}
				break;
			case eButtons.BUTTON_BACK:
				// The OPTIONS state means we came from the pause menu.
				if (Game.GetGame().GetState() == Game.GameState.GAME_STATE_OPTIONS)
				{
					Game.GetGame().GoToPauseMenu();
				}
				else
				{
					Game.GetGame().GoToMainMenu();
				}
				break;
		}
	}
}
