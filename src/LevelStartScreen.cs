using UnityEngine;

/// <summary>
/// Level number and lives before a level; a tap or START_TIME ms start the level.
/// </summary>
public class LevelStartScreen : UIScreen
{
	const int START_TIME = 2000;

	int m_time;
	bool m_exited;

	public static LevelStartScreen Create()
	{
		GameObject go = new GameObject("LevelStartScreen");
		return (LevelStartScreen)go.AddComponent(typeof(LevelStartScreen));
	}

	public override void Init()
	{
		base.Init();
		m_time = 0;
		m_exited = false;

		// Labels only, so a plain dialog.
		m_currentDialog = UIDialog.Create("LevelStartDialog");
		m_currentDialog.transform.parent = transform;
		m_currentDialog.Load("interface/level_start_screens/level_start");
		m_currentDialog.Init(this);

		Game game = Game.GetGame();
		SetLabel("level", game.GetCurrentLevelId());
		SetLabel("lives", game.GetGameProgress().GetLives().ToString());
	}

	void SetLabel(string name, string text)
	{
		((UILabel)m_currentDialog.GetObject(name).GetComponent("UILabel")).SetText(text);
	}

	public override void UpdateTimed(int delta, bool updateTouch)
	{
		base.UpdateTimed(delta, updateTouch);

		m_time += delta;
		if (m_time >= START_TIME)
		{
			ExitScreen();
		}
	}

	public override void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition)
	{
		if (touchEvent == TouchEvent.TOUCH_EVENT_RELEASE)
		{
			ExitScreen();
		}
	}

	// ExitStartScreen has no guard of its own, so it is called once only.
	void ExitScreen()
	{
		if (!m_exited)
		{
			m_exited = true;
			Game.GetGame().ExitStartScreen();
		}
	}
}
