/*
 * Shows a vertical list of text lines inside a fixed-height window. Append adds a GlFontString per
 * line and recomputes the total height, and Scroll moves the list by an offset clamped to that
 * height. Update lays out every line each frame, hiding those outside the window and tinting the
 * active one. GetOption maps a tap y back to a line index, using the same row pitch of font height
 * plus spacing.
 */
using System.Collections.Generic;
using UnityEngine;




public class UIScrollableColumn : MonoBehaviour
{
	public int m_nX;
	public int m_nY;
	public int m_nWidth;
	public int m_nHeight;

	public float m_fXPos;
	public float m_fYPos;
	public float m_fZPos;
	public float m_fWidth;
	public float m_fHeight;
	
	
	
	
    /// <summary>
    /// Scroll offset in pixels; 0 puts the first line at the top, and negative values move the list
    /// up.
    /// </summary>
    int m_dy;
	int m_totalHeight;
	int m_spacing;	
	/// <summary>
	/// -1 means no line is highlighted.
	/// </summary>
	int m_activeItemIndex;
	
	float m_activeR;
	float m_activeG;
	float m_activeB;
	float m_activeA;
	
	bool m_scrollEnabled = false;
	GlFont m_font;	
	List<GlFontString> m_items = new List<GlFontString>();
	
	public UIScrollableColumn()
	{
		
	}
	
	public static UIScrollableColumn Create(
		string name, 
		GlFont oFont,
		int nX, int nY, 
		float fZ,
		int nWidth,
		int nHeight)
	{
		
		GameObject oObj = new GameObject(name);
		UIScrollableColumn oScrollableColumn = (UIScrollableColumn)(oObj.AddComponent(typeof(UIScrollableColumn)));
		
		oScrollableColumn.m_nX = nX;
		oScrollableColumn.m_nY = nY;
		
		oScrollableColumn.m_nWidth = nWidth;
		oScrollableColumn.m_nHeight = nHeight;
		
		oScrollableColumn.Init(oFont);
		return oScrollableColumn;
	}
	
	public void Init(GlFont oFont)
	{
		m_dy = 0; 
		m_font = oFont;
		m_spacing = 1;
		m_totalHeight = 0;
		m_scrollEnabled = false;
		m_activeItemIndex = -1;
	}
	
	void Update()
	{
		int regionTop = 0;
		int regionBottom = regionTop + m_nHeight;
			
		int stringHeight = m_font.GetHeight();
		
		int lineY = 0;
		for (int i=0; i<m_items.Count; i++)
		{
			GlFontString s = m_items[i];

			Vector2 pos = new Vector2(m_nX, lineY + m_dy);
			int posY = (int)pos.y;
			
			// Check if the element is inside the display area:		
			if ((posY + stringHeight) > regionTop && posY < regionBottom)
			{
				// Draw the text at a self-adjusting position		
					
				pos.y -= m_nY;
				
				// m_nY arrives negated from the dialog, so subtracting it adds the column's layout
				// y to each line.
				s.SetPosition(pos);
				s.SetVisible(true);
				if (i == m_activeItemIndex)
				{
					m_items[i].SetColor(m_activeR, m_activeG, m_activeB, m_activeA);
				}
				else
				{
					m_items[i].SetColor(1.0f, 1.0f, 1.0f, 1.0f);
				}
			}
			else
			{
				s.SetVisible(false);
			}
			lineY += stringHeight + m_spacing;
		}	
	}
	
	public void SetSpacing(int spacing)
	{
		// m_totalHeight and the scroll limit only pick up the new spacing on the next Append.
		m_spacing = spacing;
	}
		
	public GlFont GetFont()
	{
		return m_font;
	}
	
	public void Append(string item)
	{
		Debug.Log("Collum APPEND: " + item);
		
		GlFontString s = GlFontString.Create();
		s.Init(m_font);
		s.SetText(item);
		s.transform.parent = this.transform;
		
		m_items.Add(s);
		int itemCount = m_items.Count;
		// Total height is n lines plus n-1 gaps: 3 lines of 20 with spacing 1 give 62.
		m_totalHeight = itemCount * m_font.GetHeight();
		if (itemCount > 1)
		{
			m_totalHeight += (itemCount-1) * m_spacing;
		}
		
		// Scrolling is enabled only when the lines do not fit the window.
		m_scrollEnabled = m_totalHeight > m_nHeight;
		
		// Each append jumps back to the top.
		m_dy = 0;
		
		Scroll(0);
	}
	
	
	public void Clear()
	{
		// m_dy and m_totalHeight are left as they are; the next Append resets both.
		foreach (GlFontString s in m_items)
		{
			Destroy(s.gameObject);
		}
		m_items.Clear();
		m_scrollEnabled = false;
	}
	
	public void Scroll(int dy)
	{
		if (!m_scrollEnabled)
		{
			return;
		}
		
		m_dy += dy;
		if (m_dy > 0)
		{
			m_dy = 0;
		}
		else if (m_dy < -(m_totalHeight +m_nHeight/2)) 
		{
			m_dy = -(m_totalHeight +m_nHeight/2);
		}
	}
	
	public int GetOption(
		int tapY)
	{
		// Adds the column's y where Update subtracts it, so tapY is in the same space as lineY.
		tapY += m_nY;
		
		
		Debug.Log("Tapooffset: " + tapY);
		
		int stringHeight = m_font.GetHeight();
		int lineY = m_dy;
		int index = 0;
		for (int i=0; i<m_items.Count; i++)
		{
			// Each row also owns the gap below it, so a tap on that spacing picks the line above.
			if (tapY >= lineY && tapY < (lineY + stringHeight + m_spacing))
			{
				Debug.Log("TAPINDEX: " + index);
				
				return index;
			}
			lineY += stringHeight + m_spacing;
			index++;
		}	
		
		// No option found
		return -1;
	}
	
	public void SetActiveItem(
		int itemIndex,
		float r, 
		float g,
		float b, 
		float a)
	{
		
        // The colour is applied on the next Update.
        m_activeItemIndex = itemIndex;
	
        m_activeR = r;
        m_activeG = g;
        m_activeB = b;
        m_activeA = a;
	}	
	
}
