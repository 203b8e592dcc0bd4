/*
 * Startup question about whether to enable sound. The answer is stored in the profile, applied to
 * the audio player, and the StartupScreen is then told the question is finished.
 */
using UnityEngine;

public class SoundDialog : UIDialog
{
    enum eButtons
    {
        BUTTON_ON,
        BUTTON_OFF,
    };

    StartupScreen m_screen;
    public SoundDialog()
    {
    }

    public static SoundDialog Create()
    {
        GameObject go = new GameObject("SoundDialog");
        return (SoundDialog)go.AddComponent(typeof(SoundDialog));
    }

    public override void Init(UIScreen oScreen)
    {
		
		base.Init(oScreen);

		// The owner must be a StartupScreen, since every release ends by calling its
		// SoundQuestionFinished.
		m_screen = (StartupScreen)oScreen;
        CreateTextView(-1, "Question");


        UIButton oButton = CreateButton((int)(eButtons.BUTTON_OFF), "no", "no_active");
        // The no button gets an empty sound name, while yes keeps the usual click sound.
        oButton.SetSound(string.Empty);

        oButton = CreateButton((int)(eButtons.BUTTON_ON), "yes", "yes_active");
        oButton.SetSound("bubble_burst_soft");
    }	
	
	public override void OnTouchRelease(int sender)
	{
		switch ((eButtons)sender)
		{
			case eButtons.BUTTON_ON:
                Game.GetGame().GetCurrentProfile().SetSoundSettings(true); 
                Managers.AudioPlayer.EnableSounds();
                break;
            case eButtons.BUTTON_OFF:
                Game.GetGame().GetCurrentProfile().SetSoundSettings(false);
                Managers.AudioPlayer.DisableSounds();
				break;
		}
        // Runs after any release, whatever the sender.
        m_screen.SoundQuestionFinished();
	}
}
