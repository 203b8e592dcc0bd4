using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The unlocked retro levels in the column "levels": a tap starts one, a drag scrolls the list;
/// back returns to the play dialog.
/// </summary>
public class PlayRetroDialog : UIDialog
{
	// "classicmode_boss" has no number after the prefix, so it gets this id.
	const string BOSS_LEVEL_ID = "boss";

	PlayScreen m_screen;
	UIScrollableColumn m_column;
	List<string> m_levels;
	bool m_dragged;

	public static PlayRetroDialog Create()
	{
		GameObject go = new GameObject("PlayRetroDialog");
		return (PlayRetroDialog)go.AddComponent(typeof(PlayRetroDialog));
	}

	public override void Init(UIScreen oScreen)
	{
		base.Init(oScreen);
		m_screen = (PlayScreen)oScreen;

		CreateButton(0, "back", "back_active").SetSound("bubble_burst_soft");

		m_column = (UIScrollableColumn)GetObject("levels").GetComponent(typeof(UIScrollableColumn));
		m_levels = Game.GetGame().GetGameProgress().GetUnlockedRetroLevels();
		foreach (string level in m_levels)
		{
			m_column.Append(level);
		}
	}

	public override void OnTouchRelease(int sender)
	{
		m_screen.GoToPlayScreen();
	}

	public override void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition)
	{
		base.IncomingTouchEvent(touchEvent, position, lastPosition);

		if (touchEvent == TouchEvent.TOUCH_EVENT_BEGIN)
		{
			m_dragged = false;
		}

		// The column's m_nY is the negated layout y.
		if (position.x < m_column.m_nX || position.x >= m_column.m_nX + m_column.m_nWidth
			|| position.y < -m_column.m_nY || position.y >= -m_column.m_nY + m_column.m_nHeight)
		{
			return;
		}

		if (touchEvent == TouchEvent.TOUCH_EVENT_MOVE && position.y != lastPosition.y)
		{
			m_dragged = true;
			m_column.Scroll((int)(position.y - lastPosition.y));
		}
		else if (touchEvent == TouchEvent.TOUCH_EVENT_RELEASE && !m_dragged)
		{
			int option = m_column.GetOption((int)position.y);
			if (option >= 0 && option < m_levels.Count)
			{
				StartLevel(m_levels[option]);
			}
		}
	}

	// "classicmode07" starts with id "7", as an exit to a retro level does.
	void StartLevel(string name)
	{
		string id = name.Substring("classicmode".Length);
		id = (id == "_boss") ? BOSS_LEVEL_ID : Convert.ToInt32(id).ToString();
		Game.GetGame().StartLevel(name, id, 0, true);
	}
}
