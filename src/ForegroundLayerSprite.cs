using UnityEngine;

/// <summary>
/// A screen-wide foreground overlay (texture "levels/shared/foreground/" + type) whose picture drifts
/// along a direction in pixels per second, y down. A missing texture shows nothing.
/// </summary>
public class ForegroundLayerSprite : MonoBehaviour
{
	private const float ZPOS = -0.5f;

	private Sprite m_sprite;
	private Vector2 m_direction;
	// Scroll of the picture in texture pixels, kept within one texture size.
	private Vector2 m_scroll;
	private int m_texWidth;
	private int m_texHeight;

	public void Create(string type, Vector2 direction)
	{
		m_direction = direction;

		Texture texture = (Texture)Resources.Load("levels/shared/foreground/" + type, typeof(Texture));
		if (texture == null)
		{
			return;
		}
		m_texWidth = texture.width;
		m_texHeight = texture.height;

		float pixelScale = GameObject.Find("Global").GetComponent<GfxManager>().m_pixelScale;
		Material material = new Material(Shader.Find("2D Art for iPhone"));
		material.mainTexture = texture;

		// Top left of the screen, covering it whole.
		m_sprite = Sprite.Create("foreground_" + type, new Vector3(0.0f, 384 * pixelScale, ZPOS));
		m_sprite.transform.parent = transform;
		m_sprite.Setup(UserInterface.GetPixelScreenWidth() * pixelScale, 768 * pixelScale, new Vector2(0, m_texHeight), new Vector2(m_texWidth, m_texHeight), material);
		m_sprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);
	}

	void Update()
	{
		if (m_sprite == null || Game.GetGame().GetState() != Game.GameState.GAME_STATE_PLAY || Game.GetGame().IsPaused())
		{
			return;
		}

		// The picture moves along the direction, so the texture window moves against it.
		m_scroll.x = (m_scroll.x - m_direction.x * Time.deltaTime) % m_texWidth;
		m_scroll.y = (m_scroll.y - m_direction.y * Time.deltaTime) % m_texHeight;
		m_sprite.SetLowerLeftPixel(new Vector2(m_scroll.x, m_scroll.y + m_texHeight));
	}
}
