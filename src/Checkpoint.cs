using System;
using UnityEngine;

/// <summary>
/// Entry point of a level (tag "Respawn"). Entries are found by id; a classic checkpoint becomes the
/// respawn point when the heroine first touches it.
/// </summary>
public class Checkpoint : LevelObject
{
	public string m_gianaDirection;

	private int m_id;
	private bool m_classic;

	public override void Parse(XMLNode node)
	{
		base.Parse(node);
		// Missing properties give id 0, facing right, not classic.
		m_id = Convert.ToInt32(ParseXmlProperty(node, "id"));
		m_gianaDirection = (ParseXmlProperty(node, "direction") == "left") ? "left" : "right";
		m_classic = (ParseXmlProperty(node, "classic") == "true");
	}

	public override void CollisionWithHero()
	{
		if (m_classic && !Game.GetGame().GetGameProgress().IsCheckpointActivated(m_id))
		{
			// Marks it activated and makes it the respawn point, then keeps the red diamonds so far.
			Game.GetGame().SetLevelEntryId(m_id);
			Game.GetGame().GetGameProgress().PersistCollectedRedDiamonds();
		}
	}

	public int GetId()
	{
		return m_id;
	}

	public bool IsClassicRespawnPoint()
	{
		return m_classic;
	}
}
