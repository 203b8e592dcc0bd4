/*
 * A level object that is activated once when hit. Create instantiates it from a prefab and sets
 * its block position, and Hit starts its animation.
 */
using UnityEngine;
using System;

public class InvisibleWarpBlock : LevelObject
{
	public	Vector2	m_blockPosition;
	public	bool	m_activated;

	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
	}

	protected override	void UpdateTimed(int delta)
	{
		base.UpdateTimed(delta);
	}

	/// <summary>
	/// Only the first hit starts the animation; later hits do nothing because m_activated stays
	/// true.
	/// </summary>
	public	void	Hit()
	{
		if(m_activated == false)
		{
			m_activated = true;
			StartAnimation("itemblock_warp");
		}
	}
	
	/// <summary>
	/// Returns null if the prefab cannot be loaded; otherwise the prefab must carry an
	/// InvisibleWarpBlock component for the returned value to be non-null.
	/// </summary>
	public static InvisibleWarpBlock Create(string name, Vector2 pos)
	{
		string warpblockPrefabPath = "prefabs/invisiblewarpblock";
		GameObject warpblockPrefab = (GameObject) Resources.Load(warpblockPrefabPath, typeof(GameObject));
		if (warpblockPrefab == null)
		{
			return null;
		}
		
		GameObject warpBlockObject = (GameObject)UnityEngine.Object.Instantiate(warpblockPrefab);
		warpBlockObject.name = name;
		
		InvisibleWarpBlock warpBlock = warpBlockObject.GetComponent<InvisibleWarpBlock>();
		warpBlock.m_blockPosition = pos;
		warpBlock.m_activated = false;
		
		return warpBlock;
	}
}
