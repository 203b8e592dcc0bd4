using UnityEngine;

/// <summary>
/// The achievements list of the profile screen, scrolled by dragging, and back to the profile page.
/// </summary>
public class AchivementsDialog : UIDialog
{
	ProfileScreen m_parentScreen;

	public static AchivementsDialog Create()
	{
		GameObject go = new GameObject("AchivementsDialog");
		return (AchivementsDialog)go.AddComponent(typeof(AchivementsDialog));
	}

	public override void Init(UIScreen oScreen)
	{
		base.Init(oScreen);
		m_parentScreen = (ProfileScreen)oScreen;

		// The button lies outside the list's touch area (x 10..611, y 264..893).
		CreateButton(0, "back", "back_active").SetSound("bubble_burst_soft");

		AchivementsList oList = AchivementsList.Create("AchivementsList");
		oList.transform.parent = transform;
		oList.Init(this);
		oList.Fill();
		m_touchContainer.Add(oList);
	}

	// The list reports no releases, so this is the back button.
	public override void OnTouchRelease(int sender)
	{
		m_parentScreen.GoToProfileScreen();
	}
}
