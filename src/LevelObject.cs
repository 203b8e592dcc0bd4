/*
 * Base MonoBehaviour for level entities: it holds a level-space position with y growing downward,
 * collision boxes, flags and animation playback. Update checks the game state and the pause flag,
 * converts smoothed frame time to milliseconds and calls the virtual UpdateTimed. The default
 * UpdateTimed only writes the position to the transform through _UpdatePosition. Animations play
 * on the AnimSprite components of the same object, one visible at a time, with this object
 * registered as listener so frame and end callbacks come back here. The empty virtual collision,
 * soda and message hooks are for subclasses to fill.
 */
using System;
using UnityEngine;
	
public class LevelObject : MonoBehaviour, AnimationListener
{
	/// <summary>
	/// A non-empty name is played on the first Update in play state, not in Start.
	/// </summary>
	public string m_defaultAnim = string.Empty;
	public float m_ZOrder = -0.15f;
	
	public const int GAMEOBJ_FLAG_NONE = 0;
	public const int GAMEOBJ_FLAG_ENEMY = 1;
	public const int GAMEOBJ_FLAG_COLLECTABLE = 2;
	/// <summary>
	/// Aliases share values: FLAG_FIREBALL is the collectable flag (2) and FLAG_KILL is the enemy
	/// flag (1).
	/// </summary>
	public const int FLAG_FIREBALL = GAMEOBJ_FLAG_COLLECTABLE;
	public const int FLAG_KILL = GAMEOBJ_FLAG_ENEMY;
	public const int MESSAGE_DEADLY_COLLISION = 1;
	public const int LETHAL_PARAM_FIRE = 2;
	public const int LETHAL_PARAM_NORMAL = 3;
	public const int LETHAL_PARAM_FORCE = 4;		// falling below the level; only this restarts the hero
	public const float SODA_JET_PUSH_FORCE = 400.0f;
	
	/// <summary>
	/// Set in Start and cleared once the default animation has been started.
	/// </summary>
	private bool m_playDefaultAnim;
	
	public Vector2 m_position;

	protected bool m_collide = true;
	public Rect m_collisionBox;
	protected Rect m_orgCollisionBox;
	protected Rect m_heroCollisionBox;
	protected bool m_collidesWithSoda;

	protected int m_flags;

	protected float m_rotate;
	
	protected Vector2 m_offset = new Vector2();

	protected float m_pixelScale;
	
	GfxManager m_gfxManager;
	
	bool m_autoDestroyAfterAnim;
	
	int m_animSpriteIndex;
	
	private string m_currentAnimName;

	private Transform m_levelObjectTransform;
	private Vector3 m_oLocalPosition = new Vector3(0.0f, 0.0f, 0.0f);

	protected virtual void Awake()
	{
		// Caches the transform for _UpdatePosition, which must therefore not run before Awake.
		m_levelObjectTransform = transform;
	}

	protected virtual void Start ()
	{
		// Needs a GameObject named "Global" carrying a GfxManager; the pixel scale is read once
		// here.
		GameObject global = GameObject.Find("Global");
		m_gfxManager = global.GetComponent<GfxManager>();

		m_pixelScale = m_gfxManager.m_pixelScale;
		
		if (m_defaultAnim != string.Empty)
		{
			m_playDefaultAnim = true;
		}
		
		// Passes the Inspector box through the setters so m_offset is added and m_orgCollisionBox
		// is captured; the hero box starts as a copy of the collision box.
		SetCollisionBox(m_collisionBox);
		SetHeroCollisionBox(m_collisionBox);
		
		m_animSpriteIndex = 0;
	}
	
	protected virtual void Update()
	{
		// Outside play state nothing runs, not even the default animation.
		if (Game.GetGame().GetState () != Game.GameState.GAME_STATE_PLAY)
		{
			return;
		}
		
		if (m_playDefaultAnim)
		{
			StartAnimation(m_defaultAnim);
			m_playDefaultAnim = false;
		}

		// Example: smoothDeltaTime 0.0167 s becomes 16 ms after truncation.
		int timeDelta = (int) (Time.smoothDeltaTime * 1000.0f);
		
		if (Game.GetGame().IsPaused() == false)
		{
			// While paused the default animation still starts, but UpdateTimed is skipped.
			UpdateTimed (timeDelta);
		}
	}
	
	protected virtual void UpdateTimed(int delta)
	{
		_UpdatePosition();
    }

	public virtual void Parse(XMLNode node) 
	{
    	// Convert.ToInt32 throws on attributes that are not integers.
    	int x = System.Convert.ToInt32(node.GetValue("@x"));
        int y = System.Convert.ToInt32(node.GetValue("@y"));
        m_position = new Vector2(x, y);
	}
	
	protected void _UpdatePosition()
	{
		// Example: pixel scale 0.01 and position (200, 50) give a local position of (2, -0.5,
		// m_ZOrder); negating y makes level y grow downward on screen.
		m_oLocalPosition.x = m_position.x * m_pixelScale;
        m_oLocalPosition.y = -m_position.y * m_pixelScale;
        m_oLocalPosition.z = m_ZOrder;
        m_levelObjectTransform.localPosition = m_oLocalPosition;
    }
	
	
    /* ANIMATIONS */
    
    public void StartAnimation(string name)
    {
		// The logical name is recorded before GlobalAnimSet, when present, maps it to the clip
		// name actually played.
		m_currentAnimName = name;
		string finalName = name;
		GlobalAnimSet globalAnimSet = GetComponent<GlobalAnimSet>();
		
		if (globalAnimSet != null)
		{
			finalName = globalAnimSet.GetAnimName(name);
		}
		
		AnimSprite[] sprites = GetComponents<AnimSprite>();
		AnimSprite animSprite = sprites[m_animSpriteIndex];
		
		if (animSprite == null)
		{
			return;
		}
		
		// Hides every sprite, then shows the selected one before playing.
		ShowAnimSprite(m_animSpriteIndex);
			
		// Registering as listener routes AnimationEnd and the frame callbacks of this sprite back
		// to this object.
		animSprite.m_animListener = this;
		animSprite.PlayAnim(finalName);
    }

	public void StartAnimation(string name, bool destroyafteranim)
	{
		StartAnimation(name);
		// The flag is set after playback starts; AnimationEnd then destroys the GameObject.
		m_autoDestroyAfterAnim = destroyafteranim;
	}

	public void StartAnimation(string name, int frameNo)
	{
		StartAnimation(name);
	}

	/// <summary>
	/// Plays on the given sprite index without changing m_animSpriteIndex, so GetCurrentAnimation
	/// keeps returning the old sprite.
	/// </summary>
	public void StartAnimationEx(string name, int animIndex)
	{
		string finalName = name;
		GlobalAnimSet globalAnimSet = GetComponent<GlobalAnimSet>();
		
		if (globalAnimSet != null)
		{
			finalName = globalAnimSet.GetAnimName(name);
		}

		AnimSprite[] sprites = GetComponents<AnimSprite>();
		AnimSprite animSprite = sprites[animIndex];
		
		ShowAnimSprite(animIndex);
		
		if (animSprite == null)
		{
			return;
		}
			
		animSprite.m_animListener = this;
		animSprite.PlayAnim(finalName);
	}
	
	public AnimSprite GetCurrentAnimation()
    {
		AnimSprite[] sprites = GetComponents<AnimSprite>();
		return sprites[m_animSpriteIndex];
    }
	
	protected string GetCurrentAnimationName()
	{
		return m_currentAnimName; 
    }
	
	/* XML PROPERTIES PARSE */
	
	protected string ParseXmlProperty(XMLNode node, string name)
	{
        // Reads property children of the first properties element; the first property whose name
        // matches wins, and null means no list or no match.
        XMLNodeList propertyNodes = node.GetNodeList ("properties>0>property");
		
		if (propertyNodes == null)
		{
			return null;
		}
		
        foreach (XMLNode n in propertyNodes)
		{    
			string pName = n.GetValue("@name");
			
			if (pName == name)
			{
				return n.GetValue("@value");
			}
		}
		
		return null;
	}
	
    public int GetFlags()
    {
        return m_flags;
    }

	public virtual int GetOtherFlags()
	{
		return 0;
	}

	public virtual void CollisionWithHero()
	{
		
	}
	
	public virtual void CorrectPosition(int margin)
	{
		
	}
	
	public virtual void OnSodaCollision(ref Vector2 pushVector)
	{
		
	}
	
	protected virtual void CollisionOccured(
		CollisionSpecs specs, 
		Vector2 position, 
		int collisionId,
		CollisionBoxType cbox)
	{
		
	}
	
	public virtual void SendMessage(int message, int param)
	{
		
	}
	
	public virtual void AnimationEnd()
	{
		// The flag set by StartAnimation(name, true) makes the end of that animation destroy the
		// object.
		if (m_autoDestroyAfterAnim)
		{
			Destroy(gameObject);
		}
	}
	
	public virtual void AnimationRestart()
	{
		
	}

    public void AnimationStartFrame(Vector2 offset, Vector2 scale, float rotate)
    {
		// Each animation start frame rebuilds the hero box from the unshifted original plus the
		// frame's offset, so offsets never accumulate.
		m_heroCollisionBox = m_orgCollisionBox;
		m_heroCollisionBox.x += offset.x;
		m_heroCollisionBox.y += offset.y;
        // The stored offset shifts boxes given to the setters later; boxes already set keep their
        // place.
        m_offset = offset;
    }

    public void AnimationNextFrame(int delta)
    {
		
	}
	
	public bool IsColliding()
	{
		return m_collide;
	}
	
	public void SetColliding(bool status)
	{
		m_collide = status;
	}
	
	public bool CollidesWithSoda()
	{
		return m_collidesWithSoda;
	}

	public void SetVisible(bool visible)
	{
		AnimSprite anim = GetComponent<AnimSprite>();
		anim.Hide(!visible);
	}
	
	public void SetCollisionBox(Rect collisionBox)
	{
		m_collisionBox = collisionBox;
		// The offset is added once, when the box is set.
		m_collisionBox.x += m_offset.x;
		m_collisionBox.y += m_offset.y;
	}

	public Rect GetCollisionBox()
	{
		return m_collisionBox;
	}
	
	public void SetHeroCollisionBox(Rect heroCollisionBox)
	{
		m_heroCollisionBox = heroCollisionBox;
		m_heroCollisionBox.x += m_offset.x;
		m_heroCollisionBox.y += m_offset.y;
		// The box is kept without the offset for AnimationStartFrame.
		m_orgCollisionBox = heroCollisionBox;
	}
	
	public Rect GetHeroCollisionBox()
	{
		return m_heroCollisionBox;
	}
	
	public Vector2 GetPosition() 
	{ 
		return m_position; 
	}

	public void SetPosition(int x, int y)
	{
		m_position = new Vector2(x, y);
	}

	public void SetPosition(Vector2 pos) 
	{ 
		m_position = pos; 
	}

	protected Rect GetDisplayRect()
	{
		return GetCurrentAnimation().GetDisplayRect();
	}
	
	private void ShowAnimSprite(int animSpriteIndex)
	{
		AnimSprite[] sprites = GetComponents<AnimSprite>();
		
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].Hide(true);
		}
		
		sprites[animSpriteIndex].Hide(false);
	}
	
	/// <summary>
	/// Selects which AnimSprite the next StartAnimation and GetCurrentAnimation use.
	/// </summary>
	protected void SetCurrentAnimSpriteIndex(int index)
	{
		m_animSpriteIndex = index;
	}

	public void SetAlpha(float alpha)
	{
		AnimSprite[] sprites = GetComponents<AnimSprite>();
		
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].SetAlpha(alpha);
		}
	}

	public void SetColor(Color color)
	{
		AnimSprite[] sprites = GetComponents<AnimSprite>();
		for(int i = 0; i < sprites.Length; ++i)
		{
			sprites[i].SetColor(color);
		}
	}

	public void ResetColor()
	{
		AnimSprite[] sprites = GetComponents<AnimSprite>();
		for(int i = 0; i < sprites.Length; ++i)
		{
			sprites[i].ResetColor();
		}
	}

	public void SetUserScale(Vector2 userScale)
	{
		// The z scale stays 1 whatever the input.
		m_levelObjectTransform.localScale = new Vector3(userScale.x, userScale.y, 1.0f);
	}
};
