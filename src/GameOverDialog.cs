using UnityEngine;

/// <summary>
/// Continue button: a retro level goes back to the retro list, any other to the map.
/// </summary>
public class GameOverDialog : UIDialog
{
	public static GameOverDialog Create()
	{
		GameObject go = new GameObject("GameOverDialog");
		return (GameOverDialog)go.AddComponent(typeof(GameOverDialog));
	}

	public override void Init(UIScreen oScreen)
	{
		base.Init(oScreen);

		CreateButton(0, "continue", "continue_active").SetSound("bubble_burst_soft");
	}

	public override void OnTouchRelease(int sender)
	{
		Game game = Game.GetGame();

		if (game.GetCurrentLevelName().Contains("classicmode"))
		{
			game.SetGoToRetroLevelSelectionTask();
		}
		else
		{
			game.SetGoToMapTask();
		}
	}
}
