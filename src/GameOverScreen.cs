using UnityEngine;

/// <summary>
/// Shown when no life is left; continue leads to the map or the retro level list.
/// </summary>
public class GameOverScreen : UIScreen
{
	public static GameOverScreen Create()
	{
		GameObject go = new GameObject("GameOverScreen");
		return (GameOverScreen)go.AddComponent(typeof(GameOverScreen));
	}

	public override void Init()
	{
		base.Init();

		m_currentDialog = GameOverDialog.Create();
		m_currentDialog.transform.parent = transform;
		m_currentDialog.Load("interface/game_over_screens/game_over");
		m_currentDialog.Init(this);
	}
}
