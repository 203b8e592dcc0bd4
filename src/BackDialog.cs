using UnityEngine;

/// <summary>
/// A page whose only button, back, returns to the main menu (help and credits).
/// </summary>
public class BackDialog : UIDialog
{
	// The name prefixes the layout's object names.
	public static BackDialog Create(string name)
	{
		GameObject go = new GameObject(name);
		return (BackDialog)go.AddComponent(typeof(BackDialog));
	}

	public override void Init(UIScreen oScreen)
	{
		base.Init(oScreen);

		CreateButton(0, "back", "back_active").SetSound("bubble_burst_soft");
	}

	public override void OnTouchRelease(int sender)
	{
		UserInterface.GetGui().SetScreen(UserInterface.eScreens.SCREEN_MAINMENU);
	}
}
