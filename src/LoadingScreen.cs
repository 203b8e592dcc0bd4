using UnityEngine;

/// <summary>
/// Shown while a map or level loads; Game waits for AnimationCompleted before it moves on.
/// </summary>
public class LoadingScreen : UIScreen
{
	const int ANIMATION_TIME = 1000;

	int m_time;

	public static LoadingScreen Create()
	{
		GameObject go = new GameObject("LoadingScreen");
		return (LoadingScreen)go.AddComponent(typeof(LoadingScreen));
	}

	public override void Init()
	{
		base.Init();
		m_time = 0;

		// One image, no button, so a plain dialog.
		m_currentDialog = UIDialog.Create("LoadingDialog");
		m_currentDialog.transform.parent = transform;
		m_currentDialog.Load("interface/loading_screens/loading");
		m_currentDialog.Init(this);
	}

	public override void UpdateTimed(int delta, bool updateTouch)
	{
		base.UpdateTimed(delta, updateTouch);
		m_time += delta;
	}

	public bool AnimationCompleted()
	{
		return m_time >= ANIMATION_TIME;
	}
}
