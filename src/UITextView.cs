using UnityEngine;

/// <summary>
/// Touch area over one of the dialog's text displays.
/// </summary>
public class UITextView : UIObject
{
	public static UITextView Create(string name)
	{
		GameObject oObj = new GameObject(name);
		return (UITextView)(oObj.AddComponent(typeof(UITextView)));
	}

	public void Init(UIDialog oDialog, int id, string displayName)
	{
		base.Init(oDialog, id, 0);

		// Without the display the rect stays empty and nothing hits it.
		UITextDisplay oText = oDialog.GetTextDisplay(displayName);
		if (oText != null)
		{
			m_nTouchX = oText.m_nX;
			m_nTouchY = oText.m_nY;
			m_nTouchWidth = oText.m_nWidth;
			m_nTouchHeight = oText.m_nHeight;
		}
	}
}
