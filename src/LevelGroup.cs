/*
 * Shows one page of a world map as a background sprite cut from a loaded texture, with level
 * markers and exit markers drawn over it. Create runs Init to build the background. AddLevel and
 * AddExit then register markers. SetOffset turns each marker's absolute position into a cached
 * screen position, and Move and Tap work from that cached position. Tap first checks exits,
 * returning a scroll direction, and otherwise starts a level that is not locked when the tap lands
 * near its marker.
 */
using UnityEngine;

using System.Collections.Generic;

public class LevelGroup : MonoBehaviour
{
	/// <summary>
	/// AddExit divides an exit's absolute x and y by these sizes to find which map cell it sits in.
	/// </summary>
	public static int LEVEL_GROUP_TEXTURE_SIZE_X = 1024;
	public static int LEVEL_GROUP_TEXTURE_SIZE_Y = 768;

    public static Vector2 s_pixelOffset = new Vector2(LEVEL_GROUP_TEXTURE_SIZE_X, LEVEL_GROUP_TEXTURE_SIZE_Y);

	private const float TEXTURE_SCALING_RATE_X = 1.0f;
	private const float TEXTURE_SCALING_RATE_Y = 1.0f;	
		
	/// <summary>
	/// Tap compares it squared, so a hit is any squared distance under 1225.
	/// </summary>
	private const int s_tapDistance = 35;
	
	/// <summary>
	/// A class, not a struct, so SetOffset can write m_oMarkerPosition through the dictionary value
	/// and the change persists.
	/// </summary>
	public class MapObjLevel
	{
		public Vector2 position;
		public string id;
		public string name;
		public bool savepoint;
		public string secretInGroup;
		public string entryId;
		
		public Dictionary<int, MapObjPath> paths = new Dictionary<int, MapObjPath>();

		public AnimSprite levelMarker;
		public Vector2 m_oMarkerPosition;

		public AnimSprite savePointMarker;

		public MapObjLevel()
		{
		}
		
		/// <summary>
		/// Gives the destination of the path keyed 1, or an empty string when there is no such
		/// path.
		/// </summary>
		private string GetSecretLevelId()
		{
			if(paths.ContainsKey(1))
			{
				return paths[1].destination;						
			}
			
			return string.Empty;
		}
	};
	
	/// <summary>
	/// A struct, so SetOffset must copy an element out of m_exits, change it and store it back.
	/// </summary>
	public struct MapObjExit
	{
		public Vector2 position;
		public Vector2 target;
		public Vector2 positionChange;

		public AnimSprite exitMarker;
		public Vector2 m_oMarkerPosition;
	}
	
	public struct MapObjPath
	{
		public string destination;
	}
	
	/// <summary>
	/// Init runs before the new object is parented under oParent.
	/// </summary>
	public static LevelGroup Create(GameObject oParent, string textureName, string texturePath)
	{
		GameObject newGameObject = new GameObject("LevelGroup_" + textureName);
		LevelGroup newLevelGroup = (LevelGroup)newGameObject.AddComponent(typeof(LevelGroup));
		newLevelGroup.Init(textureName, texturePath);
		newGameObject.transform.parent = oParent.transform;
	
		return newLevelGroup;
	}
	
	public void Release()
	{
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Needs an object named "Global" carrying a GfxManager for the pixel scale. The sprite width
	/// comes from the screen pixel width, not the texture width, while its height comes from the
	/// texture height.
	/// </summary>
	public void Init(string textureName, string texturePath)
	{
		GameObject globalObject = GameObject.Find("Global");
		GfxManager gfxComponent = globalObject.GetComponent<GfxManager>();
	
		m_fPixelScale = gfxComponent.m_pixelScale;
	
		m_bVisible = true;
		Material material = new Material(Shader.Find("2D Art for iPhone"));
		material.mainTexture = (Texture)Resources.Load(texturePath, typeof(Texture));
	
		int textureWidth		= material.mainTexture.width;
		int textureHeight		= material.mainTexture.height;
		m_oSprite			= Sprite.Create("bg", new Vector3(0, 0, 0));
		m_oSprite.transform.parent	= transform;
		
		float width			= UserInterface.GetPixelScreenWidth() * m_fPixelScale;
		float height		= textureHeight * m_fPixelScale;
		m_oSprite.Setup(width, height, new Vector2(0, textureHeight), new Vector2(textureWidth, textureHeight), material);
	
		m_oSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.MIDDLE_CENTER);
		
		// With nX 0, SetBGPos places the sprite at local x 512 times the pixel scale.
		SetBGPos(0, 0);
		m_oSprite.autoResize = true;
		
		m_textureName = textureName;
	}
	

	public void UpdateTimed(int delta)
	{
	}
	
	public Dictionary<string, MapObjLevel> GetLevels()
	{
		return m_levels;
	}
	
	public MapObjLevel GetLevel(string id)
	{
		MapObjLevel levelObj = null;

		if(m_levels.ContainsKey (id))
		{
			levelObj = m_levels[id];
		}
	
		return levelObj;
	}
	
	string GetTextureName()
	{
		return m_textureName;
	}
	
	/// <summary>
	/// Adds the offset to the screen positions cached by SetOffset, then flips y as 768 minus (y +
	/// 384). For example, a cached y of 100 and an offset y of 20 give 768 - (80 + 384) = 304.
	/// </summary>
	public void Move(Vector2 offset)
	{
		Vector3 v = new Vector3(offset.x, offset.y);
		foreach (KeyValuePair<string, MapObjLevel> entry in m_levels)
		{
			MapObjLevel level = entry.Value;
			level.levelMarker.SetPos(new Vector3(entry.Value.m_oMarkerPosition.x + v.x, 768.0f - (entry.Value.m_oMarkerPosition.y - v.y + 384.0f), 4));
			if (level.savepoint)
				level.savePointMarker.SetPos(new Vector3(entry.Value.m_oMarkerPosition.x + v.x, 768.0f - (entry.Value.m_oMarkerPosition.y - v.y + 384.0f), 4));
		}
		for(int i = 0; i < m_exits.Count; ++i)
		{
			AnimSprite exit = m_exits[i].exitMarker;
			exit.SetPos(new Vector3(m_exits[i].m_oMarkerPosition.x + v.x, 768.0f - (m_exits[i].m_oMarkerPosition.y - v.y + 384.0f), 4));
		}
		
	}
	
	/// <summary>
	/// A non-empty secretInGroup picks the secret marker and the secret animations. An unlocked
	/// level records its id and name for OnGUI; when several are unlocked, the last one added wins.
	/// </summary>
	public void AddLevel(MapObjLevel level)
	{
		if (level.secretInGroup == string.Empty)
		{
			level.levelMarker = AnimSprite.CreateFromXML(gameObject, "levelmarker", "map/levelmarker");			
		}
		else
		{
			level.levelMarker = AnimSprite.CreateFromXML(gameObject, "secretmarker", "map/secretmarker");			
		}
		
		string anim = string.Empty;
		string saveAnim = string.Empty;

		GameProgress.LevelStatus	status = Game.GetGame().GetGameProgress().CheckLevelStatus(level.id);
		switch(status)
		{
		case GameProgress.LevelStatus.LEVEL_LOCKED:
			if(level.secretInGroup != string.Empty)
				anim = "secret_locked";
			else
				anim = "Level_locked";
			break;
		case GameProgress.LevelStatus.LEVEL_UNLOCKED:
			if(level.secretInGroup != string.Empty)
				anim = "secret_unlocked";
			else
				anim = "Level_unlocked";
			saveAnim = "Level_save";
			actualLevelid = level.id;
			actualLevelname = level.name;	
			
			break;
		case GameProgress.LevelStatus.LEVEL_COMPLETED:
			if(level.secretInGroup != string.Empty)
				anim = "secret_played";
			else
				anim = "Level_completed";
			saveAnim = "Level_save";
			break;
		case GameProgress.LevelStatus.LEVEL_PERFECT:
			if(level.secretInGroup != string.Empty)
				anim = "secret_played";
			else
				anim = "Level_perfect";
			saveAnim = "Level_perfect_save";
			break;
		default:
			anim = "Level_locked";
			saveAnim = string.Empty;
			break;
		}

		// The marker starts hidden.
		level.levelMarker.Hide(true);
		level.levelMarker.PlayAnim(anim);

		// The save marker exists only for save points, which is why other methods check savepoint
		// before using it.
		if(level.savepoint)
		{
			level.savePointMarker = AnimSprite.CreateFromXML(gameObject, "savemarker", "map/savemarker");
			if(saveAnim != string.Empty)
				level.savePointMarker.PlayAnim(saveAnim);
		}
		// A level with the same id replaces the earlier entry.
		m_levels[level.id] = level;
	}

	/// <summary>
	/// Compares the exit's cell with its target cell, testing x before y. For example, x 1500 gives
	/// cell 1 (1500/1024 truncated); with target x 2 that means "right" and (1, 0). Equal cells
	/// fall through to "up".
	/// </summary>
	public void AddExit(MapObjExit exit)
	{
		string anim = string.Empty;
		
		if((int)(exit.position.x / LEVEL_GROUP_TEXTURE_SIZE_X) < (int)(exit.target.x))
		{
			anim = "right";
			exit.positionChange = new Vector2(1.0f, 0.0f);
		}
		else if((int)(exit.position.x / LEVEL_GROUP_TEXTURE_SIZE_X) > (int)(exit.target.x))
		{
			anim = "left";
			exit.positionChange = new Vector2(-1.0f, 0.0f);
		}
		else if((int)(exit.position.y / LEVEL_GROUP_TEXTURE_SIZE_Y) < (int)(exit.target.y))
		{
			anim = "down";
			exit.positionChange = new Vector2(0.0f, 1.0f);
		}
		else
		{
			anim = "up";
			exit.positionChange = new Vector2(0.0f, -1.0f);
		}

		// Unavailable exits are never stored, so IsScrollPossible and Tap never see them.
		if(Game.GetGame().GetWorldMap().IsExitAvailable(exit))
		{
			exit.exitMarker = AnimSprite.CreateFromXML(gameObject, "exitmarker", "map/exitmarker");
			exit.exitMarker.Hide(true);
			exit.exitMarker.PlayAnim(anim);
			
			m_exits.Add(exit);
		}
	}
	
	public Vector2 AbsolutePositionToScreenPosition(Vector2 absolutePos)
	{
		// Only x is scaled, after the difference is truncated to int; y is the plain difference.
		return new Vector2(UserInterface.GetScaledXPos((int)(absolutePos.x - m_offset.x)), (1.0f * (absolutePos.y - m_offset.y)));
	}

	/// <summary>
	/// The positions cached here are the ones Move and Tap rely on, so this must run after markers
	/// are added and before taps.
	/// </summary>
	public void SetOffset(Vector2 offset)
	{
		m_offset = offset;
		
		foreach (KeyValuePair<string, MapObjLevel> entry in m_levels)
		{
			Vector2 v = AbsolutePositionToScreenPosition(entry.Value.position);
			entry.Value.levelMarker.SetPos((int)(v.x), 768 - (int)(v.y + 384.0f), 4);
			entry.Value.m_oMarkerPosition = v;
			if (entry.Value.savepoint)
				entry.Value.savePointMarker.SetPos((int)(v.x), 768 - (int)(v.y + 384.0f), 4);
		}
		
		for(int i=0; i<m_exits.Count; i++)
		{
			// Exits use their own y formula, 10 + 0.95 times the difference, unlike levels.
			Vector2 pos = new Vector2(UserInterface.GetScaledXPos((int)(m_exits[i].position.x - m_offset.x)), 10.0f + 0.95f * (m_exits[i].position.y - m_offset.y));
			m_exits[i].exitMarker.SetPos((int)(pos.x), 768 - (int)(pos.y + 384.0f), 4);

			MapObjExit	exit = m_exits[i];
			exit.m_oMarkerPosition = pos;
			// m_exits[i] returns a copy, so without this write-back the cached position would be
			// lost.
			m_exits[i] = exit;
		}
	}
	
	Vector2 GetOffset()
	{
		return m_offset;	
	}
	
	/// <summary>
	/// True when any stored exit leads in exactly this direction.
	/// </summary>
	public bool IsScrollPossible(Vector2 posChange)
	{
		for(int i=0; i<m_exits.Count; i++)
		{
			if(posChange == m_exits[i].positionChange)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// The first exit within range wins and returns its direction. For example, a marker at (100,
	/// 200) tapped at (120, 210) gives 400 + 100 = 500, which is under 1225. Tap positions are
	/// compared with the cached coordinates before the 768 flip.
	/// </summary>
	public Vector2 Tap(int x, int y)
	{
		int i;
		float distSquare;
		
		for(i=0; i<m_exits.Count; i++)
		{
			distSquare =      (m_exits[i].m_oMarkerPosition.x - x) * (m_exits[i].m_oMarkerPosition.x - x) +
							  (m_exits[i].m_oMarkerPosition.y - y) * (m_exits[i].m_oMarkerPosition.y - y);
			
			if(distSquare < s_tapDistance*s_tapDistance)
			{
				m_exits[i].exitMarker.SetScale(1.0f);
				return m_exits[i].positionChange;
			}
		}
		
		// A level hit stops the search even when the level is locked, and every level path returns
		// a zero vector.
		foreach (KeyValuePair<string, MapObjLevel> entry in m_levels)
		{
			distSquare =      (entry.Value.m_oMarkerPosition.x - x) * (entry.Value.m_oMarkerPosition.x - x) +
							  (entry.Value.m_oMarkerPosition.y - y) * (entry.Value.m_oMarkerPosition.y - y);
			
			if(distSquare < s_tapDistance*s_tapDistance)
			{
				GameProgress.LevelStatus status = Game.GetGame().GetGameProgress().CheckLevelStatus(entry.Value.id);
				if(status != GameProgress.LevelStatus.LEVEL_LOCKED)
				{
					Game.GetGame().StartLevel(entry.Value.name, entry.Value.id);
				}
				
				break;
			}
		}
			
		return new Vector2(0.0f, 0.0f);	
	}
	
	public void Hover(int x, int y)
	{
	}
	
	public void SetVisible(bool bVisible)
	{
		// Skips the work when the visibility is unchanged.
		if(bVisible == m_bVisible)
		{
			return;
		}
		m_bVisible = bVisible;

		bool	bHide = !bVisible;
		m_oSprite.Hide(bHide);

		foreach (KeyValuePair<string, MapObjLevel> entry in m_levels)
		{
			entry.Value.levelMarker.Hide(bHide);
			if(entry.Value.savepoint)
				entry.Value.savePointMarker.Hide(bHide);
		}
		
		for(int i=0; i<m_exits.Count; i++)
		{
			m_exits[i].exitMarker.Hide(bHide);
		}
	}
			
	public void SetBGPos(int nX, int nY)
	{
		nX	+= 512;
								
		m_oSprite.transform.localPosition	= new Vector3(nX * m_fPixelScale, nY * m_fPixelScale, 6.0f);
	}
	
	private void OnGUI()
	{
		// actualLevelid stays null until AddLevel sees an unlocked level.
		if(Input.GetKeyUp("space") && actualLevelid != null)
		{
			Game.GetGame().StartLevel(actualLevelname, actualLevelid);
		}
	}
	

    /// <summary>
    /// Subtracted from absolute positions by AbsolutePositionToScreenPosition.
    /// </summary>
    private Vector2 m_offset;
	
    private string m_textureName;
	private float m_fPixelScale;
	private Sprite m_oSprite;
	private bool m_bVisible;
	
	string actualLevelid;
	string actualLevelname;

    /// <summary>
    /// Keyed by level id.
    /// </summary>
    private Dictionary<string, MapObjLevel> m_levels = new Dictionary<string, MapObjLevel>();
    private List<MapObjExit> m_exits = new List<MapObjExit>();
}
