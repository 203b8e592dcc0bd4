// Stand-in for the sprite library's SpriteBase: plays UV animations frame by frame on the engine clock.
using System.Collections.Generic;
using UnityEngine;

public class SpriteBase : SpriteRoot
{
	public delegate void AnimCompleteDelegate(SpriteBase sprite);
	public delegate void AnimFrameDelegate(SpriteBase sprite, int frame);

	protected List<UVAnimation_Multi> m_anims = new List<UVAnimation_Multi>();
	protected UVAnimation_Multi m_curAnim;
	private bool m_playing;
	private float m_time;			// engine time not yet used by frames
	private float m_startTime;		// Time.time of the PlayAnim call: that frame gives no tick
	private int m_plays;			// counts PlayAnim calls, so a delegate that starts another anim ends the old loop
	private AnimCompleteDelegate m_onComplete;
	private AnimFrameDelegate m_onFrame;

	public void AddAnimation(UVAnimation_Multi a)
	{
		m_anims.Add(a);
	}

	// Starts the named animation at frame 0; an unknown name does nothing
	public void PlayAnim(string name)
	{
		UVAnimation_Multi anim = m_anims.Find(a => a.name == name);
		if (anim == null)
		{
			return;
		}
		m_curAnim = anim;
		anim.Reset();
		m_playing = true;
		m_time = 0;
		m_startTime = Time.time;
		m_plays++;
		ShowFrame();
	}

	public UVAnimation_Multi GetCurAnim()
	{
		return m_curAnim;
	}

	public void SetAnimCompleteDelegate(AnimCompleteDelegate d)
	{
		m_onComplete = d;
	}

	public void SetAnimFrameDelegate(AnimFrameDelegate d)
	{
		m_onFrame = d;
	}

	// One frame per 1/framerate s; a play-once anim completes after its last frame had its tick
	protected void Update()
	{
		if (!m_playing || Time.time == m_startTime)
		{
			return;
		}
		m_time += Time.deltaTime;
		float step = 1.0f / m_curAnim.framerate;
		int plays = m_plays;
		while (m_time >= step - 0.0001f)
		{
			m_time -= step;
			if (!m_curAnim.Step())
			{
				// Stays on the last frame
				m_playing = false;
				if (m_onComplete != null)
				{
					m_onComplete(this);
				}
				return;
			}
			ShowFrame();
			if (m_onFrame != null)
			{
				m_onFrame(this, m_curAnim.m_index);
			}
			if (plays != m_plays)
			{
				return;
			}
		}
	}

	private void ShowFrame()
	{
		SPRITE_FRAME f = m_curAnim.GetCurrentFrame();
		m_uvs = f.uvs;
		m_frameOffset = f.topLeftOffset;
		if (autoResize)
		{
			m_width = f.bottomRightOffset.x * f.scaleFactor.x;
			m_height = f.bottomRightOffset.y * f.scaleFactor.y;
		}
		UpdateMesh();
	}
}
