using UnityEngine;

/// <summary>
/// A short sparkle where a diamond was taken; it removes itself when the animation ends.
/// </summary>
public class FlareEffect : LevelObject
{
	public void Init(int n)
	{
		StartAnimation("flare", true);
	}
}
