/*
 * Holds at most one current dialog and passes updates and touch events to it. It releases the
 * dialog through ReleaseDialog or when the screen itself is released.
 */
using UnityEngine;

public class UIScreen : MonoBehaviour
{
	protected UIDialog m_currentDialog;
	
	public UIScreen()
	{
	}
	
	public static UIScreen Create(string name)
	{
		
		GameObject oObj = new GameObject(name);
		
		
        return (UIScreen)(oObj.AddComponent(typeof(UIScreen)));
	}
	
	public virtual void Release()
	{
		// The dialog is released before the screen's own GameObject is destroyed.
		ReleaseDialog();
		Destroy(gameObject);
	}
	
	
	public virtual void Init()
	{
		m_currentDialog = null;
	}
	
	
	
	public virtual void UpdateTimed(
		int delta,
		bool updateTouch)
	{		
		if (m_currentDialog != null)
		{
			updateTouch = true;
			
			if (updateTouch)
			{
				m_currentDialog.UpdateTimed(delta);
			}
		}
	}

	
	public virtual void IncomingTouchEvent(
		TouchEvent touchEvent,
		Vector2 position,
		Vector2 lastPosition)
	{
		if (m_currentDialog != null)
		{
			m_currentDialog.IncomingTouchEvent(touchEvent,position, lastPosition);
		}
	}
	
	public void ReleaseDialog()
	{
		if (m_currentDialog != null)
		{
			m_currentDialog.Release();
			// Cleared so that a second call does nothing.
			m_currentDialog = null;
		}
	}
}
