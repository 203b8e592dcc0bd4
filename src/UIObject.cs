/*
 * Base class for touchable dialog controls. It keeps an integer hit rectangle and turns each touch
 * event plus the previous position into a touch, release, enter, move or exit call. Those calls go
 * to the dialog's OnTouch hooks with the control's own id. Unity's per-frame Update hands
 * subclasses the frame time in milliseconds through UpdateTimed.
 */
using UnityEngine;

public class UIObject : MonoBehaviour
{
	// Bounding volume
	public int m_nTouchX;
	public int m_nTouchY;
	
	public int m_nTouchWidth;
	public int m_nTouchHeight;
	
	
	// Parameter
	protected UIDialog m_oDialog;
	public int m_flags;
	
	public int m_id;
	
	public Vector2 m_eventPosition;
	
	
	public UIObject()
	{
	}
	
	protected void Init(
		UIDialog oDialog,
		int id,
		int flags)
	{
		
		m_oDialog = oDialog;
		m_flags = flags;
		m_id = id;
	}
	
	
	
	
	// Util	
	public bool IsInsideRegion(Vector2 position)
	{
		  // Half-open on both axes, with the stored y negated: X 10, Y 20, width 100 and height 40
		  // accept x from 10 to 109 and y from -20 to 19.
		  if (position.x >= m_nTouchX && position.y >= -m_nTouchY && position.x < m_nTouchX+m_nTouchWidth && position.y < -m_nTouchY + m_nTouchHeight)
	        {
	            return true;
	        }
		
		return false;
	}
	
	
	
	public void Update()
	{
		// Truncated to whole milliseconds: a 0.0166 s frame gives 16.
		int timeDelta = (int)(Time.deltaTime*1000.0f);
		UpdateTimed(timeDelta);
	}
	
	protected virtual void UpdateTimed(int nDelta)
	{

	}
	
	public virtual void IncomingTouchEvent(
		TouchEvent touchEvent,
		Vector2 position,  
		Vector2 lastPosition)
	{
		// Hack: we don't get the touch event data atm., so we use the bounding volume.
		m_eventPosition = position;
		
		switch (touchEvent)
		{
		// Cancel counts as an exit whether or not the touch was inside.
		case TouchEvent.TOUCH_EVENT_CANCEL:

			OnExit();
			break;
		case TouchEvent.TOUCH_EVENT_BEGIN:
			
			if (IsInsideRegion(position))
			{
				OnTouch();
			}

			break;
		case TouchEvent.TOUCH_EVENT_RELEASE:

			// A release outside counts as an exit only if the previous position was inside.
			if (IsInsideRegion(position))
			{
				OnRelease();
			}
			else if (IsInsideRegion(lastPosition))
			{
				OnExit();
			}
			break;
		// Inside to inside is a move, outside to inside an enter, inside to outside an exit;
		// outside to outside does nothing.
		case TouchEvent.TOUCH_EVENT_MOVE:

			if (IsInsideRegion(position))
			{
				if (IsInsideRegion(lastPosition))
				{
					OnMove();
				}
				else
				{
					OnEnter();
				}				
			}
			else if (IsInsideRegion(lastPosition))
			{
				OnExit();
			}
			
			break;
		}
		
	}
	
	public virtual void OnTouch()
	{
		// Without a dialog the callbacks do nothing.
		if (m_oDialog != null)
		{
			m_oDialog.OnTouchBegin(m_id);
		}
	}
	
	public virtual void OnRelease()
	{
		if (m_oDialog != null)
		{
			m_oDialog.OnTouchRelease(m_id);
		}
	}
	
	/// <summary>
	/// Not virtual, so it reaches the dialog's release hook even when a subclass overrides
	/// OnRelease; UISwitchButton calls it after its delay.
	/// </summary>
	public void OnBaseRelease()
	{
		if (m_oDialog != null)
		{
			m_oDialog.OnTouchRelease(m_id);
		}
	}
	
	public virtual void OnEnter()
	{
		if (m_oDialog != null)
		{
			m_oDialog.OnTouchEnter(m_id);
		}
	}
	
	public virtual void OnExit()
	{
		if (m_oDialog != null)
		{
			m_oDialog.OnTouchExit(m_id);
		}
		
		
	}
	
	public virtual void OnMove()
	{
		if (m_oDialog != null)
		{
			m_oDialog.OnTouchMove(m_id);
		}
	}
}
