/*
 * Runs the startup sequence, where each state stands for one dialog. SetState only records a
 * pending state. The next UpdateTimed applies it through ChangeStates, which releases the old
 * dialog, creates and loads the new one, initialises it and then sets m_state. Splash dialogs call
 * SplashFinished to move to the next state, while the sound and OpenFeint dialogs end by switching
 * the game to the main menu.
 */
using UnityEngine;

public class StartupScreen : UIScreen, OpenFeintInfoDialogListener
{
    enum eState
    {
        LORDETRA_LOGO,
        BAD_CYVITOR_LOGO,
        GIANA_LOGO,
        SOUND_QUESTION,
        OPEN_FEINT_INFO,
    };


    /// <summary>
    /// The applied state, which SplashFinished reads. m_newState holds the pending one while
    /// m_changeStates is set.
    /// </summary>
    eState m_state;
    eState m_newState;
    bool m_changeStates = false;

	public StartupScreen()
	{
	}
	
	public static StartupScreen Create()
	{
		GameObject go = new GameObject("StartupScreen");
        return (StartupScreen)go.AddComponent(typeof(StartupScreen));
	}
	
	
	public override void Init()
	{
        // Both branches choose GIANA_LOGO, so the sequence starts at its last logo, which leads
        // straight to the main menu.
        if (Game.GetGame().IsFirstStart())
        {
            SetState(eState.GIANA_LOGO);
        }
        else
        {
            SetState(eState.GIANA_LOGO);
        }
	}
	
	public override void UpdateTimed(int delta, bool updateTouch)
	{
		// Pending changes are applied before the dialog update, so a new dialog gets its first
		// update in the same tick.
		if (m_changeStates)
		{
			ChangeStates();
		}
		
		if (m_currentDialog != null)
		{
			m_currentDialog.UpdateTimed(delta);	
		}
	}
	
	void SetState(eState newState)
	{
		m_changeStates = true;
		m_newState = newState;
	
	}
	
	void ChangeStates()
	{

		switch (m_newState)
		{
			case eState.LORDETRA_LOGO:
				// Only the first logo starts a music track.
				Managers.AudioPlayer.PlayTrack("ralletec", false);
				ReleaseDialog();
				m_currentDialog = SplashScreenDialog.Create(); 
				m_currentDialog.transform.parent = transform;
                m_currentDialog.Load("interface/startup_screens/lordetra_logo");
				break;
			case eState.BAD_CYVITOR_LOGO:
				ReleaseDialog();
				m_currentDialog = SplashScreenDialog.Create(); 
				m_currentDialog.transform.parent = transform;
                m_currentDialog.Load("interface/startup_screens/cyvitor_logo");
				break;
			case eState.GIANA_LOGO:
				ReleaseDialog();
				m_currentDialog = SplashScreenDialog.Create(); 
				m_currentDialog.transform.parent = transform;
                m_currentDialog.Load("interface/startup_screens/giana_logo");
				break;
            case eState.SOUND_QUESTION:
                ReleaseDialog();
                m_currentDialog = SoundDialog.Create();
                m_currentDialog.transform.parent = transform;
                m_currentDialog.Load("interface/startup_screens/sound_question");
                break;
            case eState.OPEN_FEINT_INFO:
                ReleaseDialog();

                // The OpenFeint dialog is initialised with its own three-argument Init, which
                // passes this screen as listener. It returns early so the shared Init(this) below
                // is not called on it as well.
                m_currentDialog = OpenFeintInfoDialog.Create();
                m_currentDialog.transform.parent = transform;
                m_currentDialog.Load("interface/open_fient/info");
                ((OpenFeintInfoDialog)m_currentDialog).Init(this, true, this);
            
                m_state = m_newState;
	            m_changeStates = false;

                return;
            	
		}
		// For splashes this is SplashScreenDialog.Init(oScreen), which starts the fade-in.
		m_currentDialog.Init(this);
		m_state = m_newState;
		m_changeStates = false;
	}

	/// <summary>
	/// Reads m_state, the applied state, not a pending one. Order is LORDETRA, BAD_CYVITOR, GIANA,
	/// then main menu; other states ignore the call.
	/// </summary>
	public void SplashFinished()
	{
        switch (m_state)
		{
			case eState.LORDETRA_LOGO:
				SetState(eState.BAD_CYVITOR_LOGO);
				break;
			case eState.BAD_CYVITOR_LOGO:
                SetState(eState.GIANA_LOGO);
				break;
			case eState.GIANA_LOGO:
				ReleaseDialog();
                Game.GetGame().SetState(Game.GameState.GAME_STATE_MAINMENU);
				break;
		}
	}

    public void SoundQuestionFinished()
    {
        // Ends the startup sequence no matter which answer was given.
        Game.GetGame().SetState(Game.GameState.GAME_STATE_MAINMENU);
    }

    public void OpenFeintInfoDialogClosed(bool status)
    {
        Game.GetGame().SetState(Game.GameState.GAME_STATE_MAINMENU);
    }
}
