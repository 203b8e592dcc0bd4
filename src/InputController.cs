/*
 * Turns mouse input (on any non-Android platform) or touch input (on Android) into begin, move,
 * release and cancel events for one listener. Each frame it maps screen positions to the UI target
 * resolution with the y axis flipped, so y grows downward. It passes each event with the finger's
 * current and previous positions. Start must run before Update because it allocates the position
 * arrays, and SetListener must be called first too.
 */
using UnityEngine;

public class InputController : MonoBehaviour
{
	/// <summary>
	/// Size of the per-finger position arrays; fingerId indexes them directly, so ids must stay
	/// below this.
	/// </summary>
	private const int c_nMaxFingers = 10;
	protected InputListener m_listener = null;
	private Vector2[] m_currentPosition;
	private Vector2[] m_lastPosition;

	protected virtual void Start ()
	{
		m_currentPosition = new Vector2[c_nMaxFingers];
		m_lastPosition = new Vector2[c_nMaxFingers];
	}
	
	protected virtual void Update ()
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			// Scales by screen fraction and truncates to int; e.g. a cursor at half the screen
			// width maps to half the target width.
			m_currentPosition[0].x = (int)((Input.mousePosition.x / Screen.width)*UserInterface.TARGET_SCREEN_WIDTH);
			m_currentPosition[0].y = UserInterface.TARGET_SCREEN_HEIGHT - (int)((Input.mousePosition.y / Screen.height) * UserInterface.TARGET_SCREEN_HEIGHT);

			if (Input.GetMouseButtonDown(0))
				m_listener.IncomingTouchEvent(TouchEvent.TOUCH_EVENT_BEGIN, m_currentPosition[0], m_lastPosition[0], 0);
			else if (Input.GetMouseButtonUp(0))
				m_listener.IncomingTouchEvent(TouchEvent.TOUCH_EVENT_RELEASE, m_currentPosition[0], m_lastPosition[0], 0);
			else if (Input.GetMouseButton(0))
			{
				// A held button reports a move only when the scaled position actually changed.
				if (m_currentPosition[0] != m_lastPosition[0])
					m_listener.IncomingTouchEvent(TouchEvent.TOUCH_EVENT_MOVE, m_currentPosition[0], m_lastPosition[0], 0);
			}
			// Runs even with no button held, so a begin event's previous position is the prior
			// frame's cursor.
			m_lastPosition[0] = m_currentPosition[0];
		}
		else
		{
			foreach (Touch touch in Input.touches)
			{
				TouchEvent touchEvent = TouchEvent.TOUCH_EVENT_BEGIN;
				switch (touch.phase)
				{
					case TouchPhase.Began:
						touchEvent = TouchEvent.TOUCH_EVENT_BEGIN;
						break;
					case TouchPhase.Ended:
						touchEvent = TouchEvent.TOUCH_EVENT_RELEASE;
						break;
					case TouchPhase.Moved:
						touchEvent = TouchEvent.TOUCH_EVENT_MOVE;
						break;
					case TouchPhase.Canceled:
						touchEvent = TouchEvent.TOUCH_EVENT_CANCEL;
						break;
					// Stationary fingers are sent as moves, so the listener gets an event every
					// frame a finger is down.
					case TouchPhase.Stationary:
						touchEvent = TouchEvent.TOUCH_EVENT_MOVE;
						break;
				}
				Vector2 vTempPos = touch.position;
				int id = touch.fingerId;

				m_currentPosition[id].x = (int)((vTempPos.x / Screen.width) * UserInterface.TARGET_SCREEN_WIDTH);
				m_currentPosition[id].y = UserInterface.TARGET_SCREEN_HEIGHT - (int)((vTempPos.y / Screen.height) * UserInterface.TARGET_SCREEN_HEIGHT);

				m_listener.IncomingTouchEvent(touchEvent, m_currentPosition[id], m_lastPosition[id], id);
				m_lastPosition[id] = m_currentPosition[id];
			}
		}
	}

	public void SetListener(InputListener listener)
	{
		m_listener = listener;
	}
}
