using UnityEngine;

/// <summary>
/// A 3x2 wall block that pays a diamond on each hit from below (GianaLevel pays). After MAX_HITS hits it
/// becomes a used block. The hidden kind lets the heroine pass until its first hit shows it and makes it solid.
/// </summary>
public class DiamondWallBlock : LevelObject
{
	private const int MAX_HITS = 10;

	private Vector2 m_gridPos;
	private bool m_hidden;
	private int m_hits;

	protected override void Start()
	{
		base.Start();
		if (m_hidden)
		{
			SetVisible(false);
		}
	}

	public void Hit()
	{
		GianaLevel level = Game.GetGame().GetCurrentLevel();
		if (m_hidden)
		{
			m_hidden = false;
			level.SetCollision(new Rect(0, 0, 3 * GianaLevel.TILE_SIZE, 2 * GianaLevel.TILE_SIZE), m_gridPos * GianaLevel.TILE_SIZE, 97);
		}

		m_hits++;
		if (m_hits < MAX_HITS)
		{
			StartAnimation("hit");
			return;
		}

		// Used up: the used-block tiles take its place, and their collision no longer reports hits.
		level.RemoveBlock(new Rect(m_gridPos.x, m_gridPos.y, 3, 2), true);
		level.SetGridTile(new Rect(0, 3, 3, 2), m_gridPos, true);
		SetVisible(false);
	}

	public static DiamondWallBlock Create(string name, Vector2 gridPos, bool hidden)
	{
		GameObject prefab = (GameObject)Resources.Load("prefabs/diamondwallblock", typeof(GameObject));
		if (prefab == null)
		{
			return null;
		}

		GameObject blockObject = (GameObject)UnityEngine.Object.Instantiate(prefab);
		blockObject.name = name;

		DiamondWallBlock block = blockObject.GetComponent<DiamondWallBlock>();
		block.m_gridPos = gridPos;
		block.m_hidden = hidden;
		return block;
	}
}
