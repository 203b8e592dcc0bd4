/*
 * Hosts one dialog at a time and switches between the profile, reset and achievements dialogs. The
 * GoTo methods only record the target state and start the current dialog's fade-out. UpdateTimed
 * updates the current dialog, and then UpdateStateChanges waits for that fade to finish before it
 * releases the old dialog and creates, loads, initialises and fades in the new one. Init requests
 * the profile dialog while no dialog exists, so that first dialog appears without a fade-in.
 */
using UnityEngine;

public class ProfileScreen : UIScreen
{
    enum DialogState
    {
        STATE_PROFILE_DIALOG,
        STATE_PROFILE_RESET_DIALOG,
        STATE_ACHIEVMENTS_DIALOG,
    };
	
	/// <summary>
	/// Set by the GoTo methods and cleared once the new dialog is built. While it is set,
	/// m_newState holds the target.
	/// </summary>
	bool m_changeStates = false;
	DialogState m_newState;
	
	UIDialog m_profileDialog;
	UIDialog m_resetProfileDialog;

    public ProfileScreen()
    {
    }

    public static ProfileScreen Create()
    {
        GameObject go = new GameObject("ProfileScreen");
        return (ProfileScreen)go.AddComponent(typeof(ProfileScreen));
    }

    public override void Init()
    {
		base.Init();

		GoToProfileScreen();
	
	}

    public override void  UpdateTimed(int delta, bool updateTouch)
    {
    	
		// The dialog is updated before the swap check, so a dialog that is fading out still
		// advances toward FadeFinished.
		if (m_currentDialog != null)
		{
			m_currentDialog.UpdateTimed(delta);	
		}
		
		UpdateStateChanges();
	}
	
	
	void UpdateStateChanges()
	{
		if (m_changeStates == false)
		{
			return;
		}
		
		// Waits until the outgoing dialog's fade has finished. Until then the request stays
		// pending, and a later GoTo call only replaces the target.
		if (m_currentDialog && !m_currentDialog.FadeFinished())
		{
			return;
		}

        bool first = false;

		// With no current dialog, this is the first dialog, so there is nothing to release and no
		// fade-in is done for the profile dialog.
		if (m_currentDialog == null)
		{
            first = true;
		}
        else
        {
        	ReleaseDialog();
        }
        
        switch (m_newState)
        {

            case DialogState.STATE_PROFILE_DIALOG:
                m_currentDialog = ProfileDialog.Create();
                m_currentDialog.transform.parent = transform;
                // Each dialog is loaded before Init, because the dialogs' Init methods look up
                // objects in the loaded layout.
                m_currentDialog.Load("interface/profile_screens/profile");
                m_currentDialog.Init(this);
                if (!first)
                {
                    m_currentDialog.FadeIn();
                }
                break;
            case DialogState.STATE_PROFILE_RESET_DIALOG:
                m_currentDialog = ProfileResetDialog.Create();
                m_currentDialog.transform.parent = transform;
                m_currentDialog.Load("interface/profile_screens/profile_reset");
                m_currentDialog.Init(this);
                m_currentDialog.FadeIn();
                break;

            case DialogState.STATE_ACHIEVMENTS_DIALOG:
                m_currentDialog = AchivementsDialog.Create();
                m_currentDialog.transform.parent = transform;
                m_currentDialog.Load("interface/profile_screens/achivements");
                m_currentDialog.Init(this);
            	m_currentDialog.FadeIn();
                break;

        }
		m_changeStates = false;
	}
	

    public void Back()
    {
			UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_MAINMENU);
    }
 
    /// <summary>
    /// Only records the request. The dialog is replaced on a later UpdateTimed, after the fade-out
    /// finishes.
    /// </summary>
    public void GoToProfileScreen()
    {
            m_changeStates = true;
			m_newState = DialogState.STATE_PROFILE_DIALOG;

            if (m_currentDialog)
            {
	            m_currentDialog.FadeOut();
            }

    }

    public void GoToProfileResetScreen()
    {
            m_changeStates = true;
			m_newState = DialogState.STATE_PROFILE_RESET_DIALOG;

			if (m_currentDialog)
            {
            	m_currentDialog.FadeOut();
            }
    }

    public void GoToAchivementsScreen()
    {
        m_changeStates = true;
        m_newState = DialogState.STATE_ACHIEVMENTS_DIALOG;

        if (m_currentDialog)
        {
            m_currentDialog.FadeOut();
        }
    }
}
