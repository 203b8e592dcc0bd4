// Stand-in for the sprite library's animation data: SPRITE_FRAME, UVAnimation_Auto (a clip) and UVAnimation_Multi (a named animation).
using UnityEngine;

public struct SPRITE_FRAME
{
	public Rect uvs;					// texture area, 0..1, y up; reversed edges flip
	public int nUserData1;				// free for the user
	public Vector2 topLeftOffset;		// top left of the quad for TEXTURE_OFFSET
	public Vector2 bottomRightOffset;	// size of the quad
	public float rotation;
	public Vector2 scaleFactor;

	// The argument is unused
	public SPRITE_FRAME(int unused)
	{
		uvs = new Rect(0, 0, 1, 1);
		nUserData1 = 0;
		topLeftOffset = new Vector2(0, 0);
		bottomRightOffset = new Vector2(0, 0);
		rotation = 0;
		scaleFactor = new Vector2(1, 1);
	}
}

// A run of frames
public class UVAnimation_Auto
{
	internal SPRITE_FRAME[] m_frames = new SPRITE_FRAME[0];

	public void SetAnim(SPRITE_FRAME[] frames)
	{
		m_frames = frames;
	}
}

// A named animation: its clips one after the other, and where it is
public class UVAnimation_Multi
{
	public string name;
	public int loopCycles;				// -1 loops, 0 plays once
	public float framerate = 60;
	public UVAnimation_Auto[] clips = new UVAnimation_Auto[0];

	internal int m_index;				// frame across all clips
	private int m_cycles;

	public SPRITE_FRAME GetCurrentFrame()
	{
		int i = m_index;
		foreach (UVAnimation_Auto c in clips)
		{
			if (i < c.m_frames.Length)
			{
				return c.m_frames[i];
			}
			i -= c.m_frames.Length;
		}
		return new SPRITE_FRAME(0);
	}

	internal void Reset()
	{
		m_index = 0;
		m_cycles = 0;
	}

	// Moves to the next frame; false when the last one is done and no loop is left
	internal bool Step()
	{
		int count = 0;
		foreach (UVAnimation_Auto c in clips)
		{
			count += c.m_frames.Length;
		}
		if (m_index + 1 < count)
		{
			m_index++;
			return true;
		}
		if (loopCycles >= 0 && m_cycles >= loopCycles)
		{
			return false;
		}
		m_cycles++;
		m_index = 0;
		return true;
	}

	// Same data, own play position
	internal UVAnimation_Multi Clone()
	{
		return (UVAnimation_Multi)MemberwiseClone();
	}
}
