using UnityEngine;

/// <summary>
/// The result of a finished level; continue goes to the map.
/// </summary>
public class LevelSummaryScreen : UIScreen
{
	public static LevelSummaryScreen Create()
	{
		GameObject go = new GameObject("LevelSummaryScreen");
		return (LevelSummaryScreen)go.AddComponent(typeof(LevelSummaryScreen));
	}

	public override void Init()
	{
		base.Init();

		m_currentDialog = LevelSummaryDialog.Create();
		m_currentDialog.transform.parent = transform;
		m_currentDialog.Load("interface/level_summary_screens/level_summary");
		m_currentDialog.Init(this);
	}
}
