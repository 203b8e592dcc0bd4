/*
 * Fills the summary labels once, from the game progress at Init, and its single continue button
 * hands control to the game's go-to-map task.
 */
using UnityEngine;

/// <summary>
/// Status, time left and score of the last level, and a continue button to the map.
/// </summary>
public class LevelSummaryDialog : UIDialog
{
	public static LevelSummaryDialog Create()
	{
		GameObject go = new GameObject("LevelSummaryDialog");
		return (LevelSummaryDialog)go.AddComponent(typeof(LevelSummaryDialog));
	}

	public override void Init(UIScreen oScreen)
	{
		base.Init(oScreen);

		CreateButton(0, "continue", "continue_active").SetSound("bubble_burst_soft");

		GameProgress progress = Game.GetGame().GetGameProgress();
		// Any status other than LEVEL_PERFECT shows as COMPLETED.
		SetLabel("status", progress.GetLastLevelStatus() == GameProgress.LevelStatus.LEVEL_PERFECT ? "PERFECT" : "COMPLETED");
		SetLabel("time", progress.GetTimeLeft().ToString());
		SetLabel("score", progress.GetScore().ToString());
	}

	void SetLabel(string name, string text)
	{
		((UILabel)GetObject(name).GetComponent("UILabel")).SetText(text);
	}

	public override void OnTouchRelease(int sender)
	{
		// The sender is not checked, since button 0 is the only button this dialog creates.
		Game.GetGame().SetGoToMapTask();
	}
}
