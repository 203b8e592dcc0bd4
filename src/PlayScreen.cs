using UnityEngine;

/// <summary>
/// Choice of adventure or retro mode, and the retro level list. A dialog request fades the current
/// dialog out; the swap comes once that fade has finished, and the last request wins.
/// </summary>
public class PlayScreen : UIScreen
{
	bool m_changeDialog;
	bool m_retro;

	public static PlayScreen Create()
	{
		GameObject go = new GameObject("PlayScreen");
		return (PlayScreen)go.AddComponent(typeof(PlayScreen));
	}

	public override void Init()
	{
		base.Init();

		GoToPlayScreen();
	}

	public override void UpdateTimed(int delta, bool updateTouch)
	{
		if (m_currentDialog != null)
		{
			m_currentDialog.UpdateTimed(delta);
		}

		if (!m_changeDialog || (m_currentDialog && !m_currentDialog.FadeFinished()))
		{
			return;
		}

		// The first dialog comes without a fade-in, as the screen fades in.
		bool first = m_currentDialog == null;
		ReleaseDialog();

		if (m_retro)
		{
			m_currentDialog = PlayRetroDialog.Create();
			m_currentDialog.transform.parent = transform;
			m_currentDialog.Load("interface/play_screens/play_retro");
		}
		else
		{
			m_currentDialog = PlayDialog.Create();
			m_currentDialog.transform.parent = transform;
			m_currentDialog.Load("interface/play_screens/play");
		}
		m_currentDialog.Init(this);

		if (!first)
		{
			m_currentDialog.FadeIn();
		}
		m_changeDialog = false;
	}

	public void GoToPlayScreen()
	{
		RequestDialog(false);
	}

	public void GoToPlayRetroScreen()
	{
		RequestDialog(true);
	}

	void RequestDialog(bool retro)
	{
		m_changeDialog = true;
		m_retro = retro;

		if (m_currentDialog)
		{
			m_currentDialog.FadeOut();
		}
	}
}
