using UnityEngine;

/// <summary>
/// Info about the online service at startup (no state leads to it); close tells the listener.
/// </summary>
public class OpenFeintInfoDialog : UIDialog
{
	OpenFeintInfoDialogListener m_listener;

	public static OpenFeintInfoDialog Create()
	{
		GameObject go = new GameObject("OpenFeintInfoDialog");
		return (OpenFeintInfoDialog)go.AddComponent(typeof(OpenFeintInfoDialog));
	}

	// The flag is not used.
	public void Init(UIScreen oScreen, bool b, OpenFeintInfoDialogListener listener)
	{
		base.Init(oScreen);
		m_listener = listener;

		CreateButton(0, "close", "close_active").SetSound("bubble_burst_soft");
	}

	public override void OnTouchRelease(int sender)
	{
		m_listener.OpenFeintInfoDialogClosed(true);
	}
}
