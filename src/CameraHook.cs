using UnityEngine;

/// <summary>
/// The point the level camera centres on: the focus plus a look shift that follows the heroine looking
/// up or down smoothly.
/// </summary>
public class CameraHook : MonoBehaviour
{
	// Look offset (+-20) times LOOK_SCALE gives the shift in pixels; it moves LOOK_SPEED px per second.
	private const float LOOK_SCALE = 6.0f;
	private const float LOOK_SPEED = 480.0f;

	private Giana m_focus;
	private float m_lookShift;

	public void SetFocus(Giana focus)
	{
		m_focus = focus;
		CenterFocus();
	}

	public void CenterFocus()
	{
		m_lookShift = m_focus.GetLookOffset() * LOOK_SCALE;
	}

	public Vector2 GetPosition()
	{
		Vector2 pos = m_focus.GetPosition();
		pos.y += m_lookShift;
		return pos;
	}

	void Update()
	{
		if (m_focus == null || Game.GetGame().GetState() != Game.GameState.GAME_STATE_PLAY || Game.GetGame().IsPaused())
		{
			return;
		}

		float target = m_focus.GetLookOffset() * LOOK_SCALE;
		float step = LOOK_SPEED * Time.deltaTime;
		if (Mathf.Abs(target - m_lookShift) <= step)
		{
			m_lookShift = target;
		}
		else
		{
			m_lookShift += (target > m_lookShift) ? step : -step;
		}
	}
}
