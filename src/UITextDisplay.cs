using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A text from the texts file, wrapped to w pixels, one font string a line; lines that don't fit in
/// h are hidden.
/// </summary>
public class UITextDisplay : MonoBehaviour
{
	// Layout rect; m_nY is the negated layout y, as for display objects.
	public int m_nX;
	public int m_nY;
	public int m_nWidth;
	public int m_nHeight;

	// z is not used: the lines take the font strings' own depth, in front of the images.
	public static UITextDisplay Create(string name, int x, int y, float z, string tid, int w, int h)
	{
		GameObject oObj = new GameObject(name);
		UITextDisplay oText = (UITextDisplay)(oObj.AddComponent(typeof(UITextDisplay)));
		oText.m_nX = x;
		oText.m_nY = y;
		oText.m_nWidth = w;
		oText.m_nHeight = h;

		// One shared font, kept at the root so it outlives the dialogs.
		GlFont oFont = GlFont.Create("TextDisplayFont");
		oFont.Init("medium");

		List<string> lines = new WrappedText().WrapText(Texts.GetTexts().Get(tid), oFont, w);
		if (lines == null)
		{
			return oText;
		}

		int lineHeight = oFont.GetHeight();
		for (int i = 0; i < lines.Count; i++)
		{
			GlFontString oLine = GlFontString.Create();
			oLine.transform.parent = oObj.transform;
			oLine.Init(oFont);
			oLine.SetText(lines[i]);
			oLine.SetPosition(new Vector2(x, -y + i*lineHeight));
			oLine.SetVisible((i + 1)*lineHeight <= h);
		}

		return oText;
	}
}
