/*
 * Draws one line of text at a fixed position through a GlFontString child, tied to its dialog as a
 * UIObject with id and flags -1.
 */
using System;
using UnityEngine;


public class UILabel : UIObject
{
	Rect m_displayRect;
	int m_maxWidth;
	GlFont m_oFont;
	GlFontString m_oFontString;
	String m_text;
	
	public UILabel()
	{
	}
		
	public static UILabel Create(string name)
	{
        GameObject oObj = new GameObject(name);
        return (UILabel)(oObj.AddComponent(typeof(UILabel)));
	}
	
	public void Init(UIDialog oDialog, GlFont oFont, int nX, int nY, String text, int maxWidth)
	{
		// The position is kept in the touch fields; touch width and height stay 0, so
		// IsInsideRegion is false for every point.
		Init(oDialog, -1, -1);
		
		m_nTouchX = nX;
		m_nTouchY = nY;
		m_oFont = oFont;
		
		// The font string has to exist before SetText below writes to it.
		m_oFontString = GlFontString.Create();
		m_oFontString.transform.parent = this.transform;
		m_oFontString.Init(m_oFont);
		m_oFontString.SetPosition(GetPosition());
		
		
		m_maxWidth = maxWidth;
		SetText(text);
	}
	
	void CalculateDisplayRect()
	{
		m_displayRect.x = 0;
		m_displayRect.y = 0;
		m_displayRect.width = m_oFont.GetStringWidth(m_text);
		m_displayRect.height = m_oFont.GetCharHeight('A');
	}
	
	Rect GetDisplayRect()
	{
		return m_displayRect;
	}
	
	
	Vector2 GetPosition()
	{
		return new Vector2(m_nTouchX, m_nTouchY);
	}
	
	public void SetText(String text)
	{
		m_text = text;
		
		if (m_maxWidth <= 0)
		{
			m_oFontString.SetText(text);
		}	        		
	}
	
	public void SetVisible(bool bVisible)
	{
		m_oFontString.SetVisible(bVisible);
	}
}
