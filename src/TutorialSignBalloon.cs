using UnityEngine;

/// <summary>
/// A sign whose text (property "text", a text id) shows above it while the heroine is near.
/// </summary>
public class TutorialSignBalloon : LevelObject
{
	// Height of the text above the sign's foot point, in pixels.
	private const int TEXT_HEIGHT = 96;

	private string m_textId;
	private GlFont m_font;
	private GlFontString m_string;

	public override void Parse(XMLNode node)
	{
		base.Parse(node);
		m_textId = ParseXmlProperty(node, "text");
		if (m_textId == null)
		{
			m_textId = string.Empty;
		}
	}

	protected override void Start()
	{
		base.Start();
		m_font = GlFont.Create("medium");
		m_font.Init("medium");
		m_string = GlFontString.Create();
		m_string.Init(m_font);
		m_string.transform.parent = transform;
		ReloadText();
		m_string.SetVisible(false);
		Game.GetGame().GetCurrentLevel().AddBalloonSign(this);
	}

	protected override void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
		GianaLevel level = Game.GetGame().GetCurrentLevel();
		m_string.SetVisible(level.m_giana != null && level.IsHeroNear(m_position));
	}

	/// <summary>
	/// Reads the text again, for a change of language.
	/// </summary>
	public void ReloadText()
	{
		string text = Texts.GetTexts().Get(m_textId);
		m_string.SetText(text);
		// Centred over the sign. The string's y counts down from 384 px above this object's origin.
		m_string.SetPosition(new Vector2(-m_font.GetStringWidth(text) / 2, 384 - TEXT_HEIGHT), -0.1f);
	}
}
