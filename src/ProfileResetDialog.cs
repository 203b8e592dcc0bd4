/*
 * Confirmation dialog for resetting the current profile. Yes resets the profile and goes back to
 * the profile dialog through ProfileScreen, and no goes back with no change.
 */
using UnityEngine;

public class ProfileResetDialog : UIDialog
{
	enum eButtons
	{
		BUTTON_YES,
		BUTTON_NO,
	};
	
	ProfileScreen m_parentScreen;
	public ProfileResetDialog()
	{
	}
	
	public static ProfileResetDialog Create()
	{
		GameObject go = new GameObject("ProfileResetDialog");
        return (ProfileResetDialog)go.AddComponent(typeof(ProfileResetDialog));
	}

    public override void Init(UIScreen oScreen)
    {
		
		base.Init(oScreen);

		// The cast requires a ProfileScreen owner, whose transition methods both buttons call.
		m_parentScreen = (ProfileScreen)oScreen;
        CreateTextView(-1, "info");


        UIButton oButton = CreateButton((int)(eButtons.BUTTON_NO), "reset_no", "reset_no_active");
        oButton.SetSound("bubble_burst_soft");

        oButton = CreateButton((int)(eButtons.BUTTON_YES), "reset_yes", "reset_yes_active");
        oButton.SetSound("bubble_burst_soft");
    }	
	
	public override void OnTouchRelease(int sender)
	{
		switch ((eButtons)sender)
		{
			case eButtons.BUTTON_YES:
				// The reset happens first, so the ProfileDialog created later by the screen's
				// state change reads the reset values.
				Game.GetGame().GetCurrentProfile().Reset();
                m_parentScreen.GoToProfileScreen();
				break;
			case eButtons.BUTTON_NO:
				m_parentScreen.GoToProfileScreen();
				break;
		}		
	}
}
