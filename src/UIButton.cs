using UnityEngine;

/// <summary>
/// A touch button over two layout images: the active one shows while pressed, and the dialog hears
/// of the release m_releaseDelay ms after it.
/// </summary>
public class UIButton : UIObject
{
	protected bool m_hidden;
	// Time.time in ms at the release, 0 while none is pending.
	protected int m_releaseTimer;
	protected int m_releaseDelay = 100;

	string m_inactiveName;
	string m_activeName;
	string m_sound;

	public static UIButton Create(string name)
	{
		GameObject oObj = new GameObject(name);
		return (UIButton)(oObj.AddComponent(typeof(UIButton)));
	}

	public void Init(UIDialog oDialog, int id, int flags, string inactiveName, string activeName)
	{
		base.Init(oDialog, id, flags);
		m_inactiveName = inactiveName;
		m_activeName = activeName;

		// The hit rect is the inactive image; its m_nY is already the negated layout y.
		UIDisplayObject oImage = oDialog.GetDisplayObject(inactiveName);
		m_nTouchX = oImage.m_nX;
		m_nTouchY = oImage.m_nY;
		m_nTouchWidth = oImage.m_nWidth;
		m_nTouchHeight = oImage.m_nHeight;
	}

	// "" plays nothing.
	public void SetSound(string name)
	{
		m_sound = name;
	}

	public void Hide()
	{
		m_hidden = true;
		m_oDialog.GetDisplayObject(m_activeName).SetUIVisible(false);
		m_oDialog.GetDisplayObject(m_inactiveName).SetUIVisible(false);
	}

	protected void SetActive(bool bActive)
	{
		m_oDialog.GetDisplayObject(m_activeName).SetUIVisible(bActive);
		m_oDialog.GetDisplayObject(m_inactiveName).SetUIVisible(!bActive);
	}

	public override void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition)
	{
		if (!m_hidden)
		{
			base.IncomingTouchEvent(touchEvent, position, lastPosition);
		}
	}

	public override void OnTouch()
	{
		SetActive(true);
	}

	public override void OnEnter()
	{
		SetActive(true);
	}

	public override void OnExit()
	{
		SetActive(false);
	}

	public override void OnRelease()
	{
		Managers.AudioPlayer.PlaySound(m_sound);
		m_releaseTimer = (int)(Time.time*1000.0f);
	}

	protected override void UpdateTimed(int nDelta)
	{
		if (m_hidden || m_releaseTimer == 0)
		{
			return;
		}

		if ((int)(Time.time*1000.0f) - m_releaseTimer >= m_releaseDelay)
		{
			m_releaseTimer = 0;
			SetActive(false);
			OnBaseRelease();
		}
	}
}
