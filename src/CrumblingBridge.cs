using UnityEngine;

/// <summary>
/// A 3x2 bridge block that falls away once the heroine has stood on it long enough.
/// </summary>
public class CrumblingBridge
{
	private const int COLLAPSE_TIME = 500;

	private Vector2 m_gridPos;
	private int m_standTime;
	private bool m_collapsed;

	public CrumblingBridge(Vector2 gridPos)
	{
		m_gridPos = gridPos;
	}

	/// <summary>
	/// Adds ms of standing time (0 on landing); past COLLAPSE_TIME the block is removed.
	/// </summary>
	public void Collapse(int ms)
	{
		if (m_collapsed)
		{
			return;
		}

		m_standTime += ms;
		if (m_standTime > COLLAPSE_TIME)
		{
			m_collapsed = true;
			Game.GetGame().GetCurrentLevel().RemoveBlock(new Rect(m_gridPos.x, m_gridPos.y, 3, 2), true);
		}
	}
}
