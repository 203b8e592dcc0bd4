using UnityEngine;

/// <summary>
/// Graphics settings on the scene object "Global": the pixel scale and the fixed z positions.
/// </summary>
public class GfxManager : MonoBehaviour
{
	// World units per layout pixel: the 768-pixel screen is 2 units high.
	public float m_pixelScale = 1f / 384f;

	// In front of the level, behind dialogs (-1.5) and faders (-1.9).
	public const float ZPOS_HUD = -1.0f;
	// The dead heroine in front of the foreground layer (-0.3).
	public const float ZPOS_HERO_DEAD = -0.4f;

	public static float VISUAL_SCALE_MODIFIER_X = 1.0f;
	public static float VISUAL_SCALE_MODIFIER_Y = 1.0f;
}
