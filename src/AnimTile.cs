using UnityEngine;

/// <summary>
/// One animated tile of a layer group. Frame k shows tile + k * offset for duration ms each, and
/// the frames loop (every mode loops). Time comes from the engine clock.
/// </summary>
public class AnimTile
{
	public int m_vertexIdx;
	public Mesh m_Mesh;

	int m_tile;
	int m_frames = 1;
	int m_offset = 1;
	int m_duration = 100;

	int m_frame;
	long m_timer;
	long m_lastTime = -1;

	public AnimTile(int x, int y, int groupX, int groupY, int vertexIdx)
	{
		m_vertexIdx = vertexIdx;
	}

	public void SetupFrames(int tile, int frames, int offset, int duration, int mode)
	{
		m_tile = tile;
		m_frames = frames;
		m_offset = offset;
		m_duration = duration;
	}

	/// <summary>
	/// Advances the timer; true when the tile to show changed.
	/// </summary>
	public bool Update()
	{
		long now = Util.GetSystemTime();
		if (m_lastTime < 0)
		{
			m_lastTime = now;
		}
		m_timer += now - m_lastTime;
		m_lastTime = now;
		if (m_frames <= 1 || m_duration <= 0 || m_timer < m_duration)
		{
			return false;
		}
		int last = m_frame;
		m_frame = (int)((m_frame + m_timer / m_duration) % m_frames);
		m_timer %= m_duration;
		return m_frame != last;
	}

	public int GetTile()
	{
		return m_tile + m_frame * m_offset;
	}

	public void Reset()
	{
		m_frame = 0;
		m_timer = 0;
		m_lastTime = -1;
	}
}
