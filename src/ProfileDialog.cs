/*
 * Shows the current profile's name, score and unlocked achievement count, with buttons for back,
 * reset, achievements and the online dashboard. The owning ProfileScreen loads the layout before
 * calling Init, which fills the labels from the profile and chooses which name elements are
 * visible. Button releases are sent to ProfileScreen, which runs the transitions, except the
 * online button, which opens the dashboard directly.
 */
using UnityEngine;

public class ProfileDialog : UIDialog
{
    /// <summary>
    /// Button ids are these values cast to int. OnTouchRelease casts the sender back, so each
    /// button must be created with its matching enum value.
    /// </summary>
    enum eButtons
    {
        BUTTON_BACK,
        BUTTON_RESET,
        BUTTON_OPEN_FEINT,
        BUTTON_ACHIVEMENTS,
    };

    ProfileScreen m_parentScreen;

    public ProfileDialog()
    {
    }

    public static ProfileDialog Create()
    {
        GameObject go = new GameObject("ProfileDialog");
        return (ProfileDialog)go.AddComponent(typeof(ProfileDialog));
    }

    public override void Init(UIScreen oScreen)
    {
        base.Init(oScreen);

        // The cast throws if the dialog is initialised by a screen that is not a ProfileScreen.
        m_parentScreen = (ProfileScreen)oScreen;


        UIButton oButton = CreateButton((int)(eButtons.BUTTON_BACK), "back", "back_active");
        oButton.SetSound("bubble_burst_soft");
        
        oButton = CreateButton((int)(eButtons.BUTTON_RESET), "delete", "delete_active");
        oButton.SetSound("bubble_burst_soft");

        UIButton achievements = CreateButton((int)(eButtons.BUTTON_ACHIVEMENTS), "achievements_off", "achievements_on");
        achievements.SetSound("bubble_burst_soft");

        UIButton oOpenFeintButton = CreateButton((int)(eButtons.BUTTON_OPEN_FEINT), "online", "online_active");
        oOpenFeintButton.SetSound("bubble_burst_soft");

        // These objects are found by name in the loaded layout, so the layout must contain
        // "profile_name", "score" and "achievements" with UILabel components.
        UILabel nameLabel = (UILabel)(GetObject("profile_name").GetComponent("UILabel"));
        UILabel scoreLabel = (UILabel)(GetObject("score").GetComponent("UILabel"));
        UILabel achievementsLabel = (UILabel)(GetObject("achievements").GetComponent("UILabel"));
        
        
        
        string text;
        text = Game.GetGame().GetCurrentProfile().GetName();
        nameLabel.SetText(text);

        text = Game.GetGame().GetCurrentProfile().GetGameProgress().GetScore().ToString();
        scoreLabel.SetText(text);

        text = Game.GetGame().GetCurrentProfile().GetUnlockedAchievementsNumber().ToString();
        achievementsLabel.SetText(text);

        // Both branches hide the name label and the "name" object. Only the "OpenFeit" object's
        // visibility depends on the setting.
        if (Game.GetGame().GetCurrentProfile().OpenFeintEnabled())
        {
            nameLabel.SetVisible(false);
            GetDisplayObject("name").SetUIVisible(false);

            GetDisplayObject("OpenFeit").SetUIVisible(true);
        }
        else
        {
            nameLabel.SetVisible(false);
            GetDisplayObject("name").SetUIVisible(false);

            GetDisplayObject("OpenFeit").SetUIVisible(false);
        }

        // The online button stays only when the profile has OpenFeint enabled.
        if (!Game.GetGame().GetCurrentProfile().OpenFeintEnabled())
        {
            oOpenFeintButton.Hide();
        }

    }
	
	public override void OnTouchRelease(int sender)
	{
		switch ((eButtons)sender)
		{
			case eButtons.BUTTON_BACK:
                m_parentScreen.Back();
				break;
			case eButtons.BUTTON_RESET:
                m_parentScreen.GoToProfileResetScreen();
				break;
            case eButtons.BUTTON_OPEN_FEINT:
                OpenFeintController.ViewDashboard();
                break;
            case eButtons.BUTTON_ACHIVEMENTS:
                m_parentScreen.GoToAchivementsScreen();
                break;
		}		
	}

    public override void UpdateTimed(int deltat)
    {
        base.UpdateTimed(deltat);

        
    }

}
