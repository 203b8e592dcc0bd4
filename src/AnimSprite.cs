using System;
using UnityEngine;

/// <summary>
/// Plays a multi-part sprite from an XML definition. Each part becomes a child Sprite, part 0
/// drives the listener callbacks, and colour changes are batched into Update.
/// </summary>
public class AnimSprite : MonoBehaviour
{
	// Max parts in a multi-part sprite (hard limit of 24 in XNA) 
	private const int m_nMaxParts = 22;

	// Sprite definition
	public TextAsset m_xmlDefinition;				// This is an XML doc that defines the various animations

	// Material
	public Material m_Material;						// Material that holds the texture for this sprite
	private Material m_newMaterial;					// We can destroy a material we create in case we make this into a prefab
	public Shader m_Shader;							// A shader. Select a specific shader or just go with 2D

	// Animation info
	[HideInInspector]
	public String[] m_animList;
	[HideInInspector]
	public int m_animIndex = 0;
	private int[] m_animMaxFrames;					// Maximum frame count of each animation
	private Rect[] m_animDisplayRects;				// Each animation can have its own associated display rect
	private int m_lastAnim;

	// An animation consists of 1 or more sprites at various offsets
	private Sprite[] m_oSprite = null;
	private int m_nSpriteCount = 0;					// How many sprites in the array
	private int[] m_aSpritesPerAnim;				// Array holds how many sprites are part of each anim.

	// Misc
	private float m_fPixelScale = 1.0f;
	public AnimationListener m_animListener;		// Used to track when the animation completes
	private Vector3 m_oPixelPos = new Vector3(0,0,0);
	[HideInInspector]
	public string m_oInitAnim = String.Empty;		// Anim to play initially when started

	// Transitions
	private bool m_bStarted = false;				// SPEED HACK: Check off Start() calls

	// Dealing with display rects
	private Rect m_displayRect;
	private bool m_displayRectSet = false;

	// Remove the sprite after the first animation
	private bool m_removeAtEnd = false;

	// Remember the alpha value that is requested so we can update it in the Update() method, rather than directly in the function call
	private bool m_dirtyAlpha = false;
	private bool m_dirtyColor = false;
	private float m_alpha = 1.0f;
	private Color m_Color = Color.grey;

	void OnDestroy()
	{
		// If we have a material we created, destroy it now
		if( m_newMaterial != null )
		{
			Destroy( m_newMaterial );
		}
	}

	// Called when the object is created
	public void Start()
	{
		// Grab the pixel information from the global object
		GameObject pixelObject = GameObject.Find("Global");
		// Requires a GameObject named "Global" with a GfxManager, or Start throws.
		GfxManager gfxMan = pixelObject.GetComponent<GfxManager>();
		m_fPixelScale = gfxMan.m_pixelScale;
		
		// Setup the last anim defaults
		m_lastAnim = m_animIndex;
		
		// Parse the exported XML definition file
		Parse();
		
		// Update our position
		transform.localPosition = new Vector3( m_oPixelPos.x * m_fPixelScale, m_oPixelPos.y * m_fPixelScale, m_oPixelPos.z );

		// Flag that we're set up
		m_bStarted = true;

		// If there's an initial anim to play, play it now.
		if( m_oInitAnim != String.Empty ) 	PlayAnim( m_oInitAnim );
	}

	// Called when the object is updated
	public void Update()
	{
		// Picks up changes to m_animIndex made from outside, such as the inspector. m_lastAnim is
		// updated afterwards so the same change is not replayed.
		if( m_lastAnim != m_animIndex )
		{
			PlayAnim( m_animIndex );
			m_lastAnim = m_animIndex;
		}

		// See if the alpha value changed
		if( m_dirtyAlpha || m_dirtyColor )
		{
			// Alpha is folded into m_Color before the push. If SetColor and SetAlpha both run in
			// one frame, the colour's alpha is replaced by m_alpha.
			if( m_dirtyAlpha )
			{
				m_Color.a = m_alpha;
			}

			_UpdateColorValue( m_Color );
			m_dirtyAlpha = false;
			m_dirtyColor = false;
		}
	}

	// Parse the XML
	public void Parse()
	{
		// Parse the Definition (if not already loaded)
		AnimSpriteManager.LoadedSprite sprInfo = new AnimSpriteManager.LoadedSprite();
		
		// If already loaded
		bool ret = AnimSpriteManager.GetLoadedSprite( m_xmlDefinition.name, ref sprInfo );
		if( ret )
		{
			
		}
		else
		{
			// Load it and check it was successful
			if( m_Material != null )
			{
				// Load the texture as specified in the XML
				AnimSpriteManager.LoadAnimSprite( m_xmlDefinition, m_Material.mainTexture );
			}
			else
			{
				AnimSpriteManager.LoadAnimSprite( m_xmlDefinition, null );
			}

			// Queried again after loading. If still missing, m_nSpriteCount stays 0, so PlayAnim
			// and Hide return early.
			ret = AnimSpriteManager.GetLoadedSprite( m_xmlDefinition.name, ref sprInfo );
			if( ret == false )
			{
				Debug.Log("Sprite NOT loaded: " + m_xmlDefinition.name );
				return;
			}
		}

		m_nSpriteCount = sprInfo.m_nSpriteCount;
		m_oSprite = new Sprite[m_nSpriteCount];
		
		Shader shad = m_Shader;
		if( shad == null )
			shad = Shader.Find ("2D Art for iPhone");
		
		Material mat;
		if( m_Material != null )
		{
			mat = m_Material;
		}
		else
		{
			// A material is built only when none is assigned. It is kept in m_newMaterial so
			// OnDestroy frees it, and in m_Material so the parts use it.
			mat = new Material( shad );
			String texName = sprInfo.m_textureName; 
			mat.mainTexture = (Texture) Resources.Load( texName, typeof( Texture ) );
			if( mat.mainTexture == null )
			{
				Debug.Log("Could not load Texture:  " + texName );
				m_nSpriteCount = 0;
				return;
			}
			
			// Set this so we can destroy it later
			m_Material = mat;
			m_newMaterial = mat;
		}

		// HACK: Set the base color
		if( mat.HasProperty("_Color") )
		{
			// Seeds m_Color from the material, so a later SetAlpha keeps the material's tint.
			m_Color = mat.GetColor( "_Color" );
		}

		for( int cnt = 0; cnt < m_nSpriteCount; ++cnt )
		{
			m_oSprite[cnt] = Sprite.Create( sprInfo.m_oSprite[cnt].name, new Vector3( 0,0,0 ) );
			m_oSprite[cnt].Copy( sprInfo.m_oSprite[cnt] );
			m_oSprite[cnt].Setup( 0, 0, new Vector2( 0,0 ), new Vector2( 0,0 ), m_Material );
			m_oSprite[cnt].transform.parent = transform;
			m_oSprite[cnt].transform.localPosition = new Vector3( 0, 0, 0 );
		}
		

		int nAnims = sprInfo.m_animList.Length;
		m_animList = new String[nAnims];
		m_animMaxFrames = new int[nAnims];
		m_animDisplayRects = new Rect[nAnims];

		m_aSpritesPerAnim = new int[nAnims];
		
		for( int cnt = 0; cnt < nAnims; ++cnt )
		{
			m_animList[cnt] = sprInfo.m_animList[cnt];
			m_animMaxFrames[cnt] = sprInfo.m_animMaxFrames[cnt];
			m_animDisplayRects[cnt] = sprInfo.m_animDisplayRects[cnt];
			m_aSpritesPerAnim[cnt] = sprInfo.m_aSpritesPerAnim[cnt];
		}
		
		// Now that an animation is set up, add display rect as well
		if( nAnims > 0 )
			m_displayRect = m_animDisplayRects[0];


	}
	
	// Play an animation by animation name
	public bool PlayAnim( String animName )
	{
		// If not started, remember the anim and show it when started
		if( m_bStarted == false )
		{
			// Before Start the name is stored and played from Start, so false here does not mean
			// the name is unknown.
			m_oInitAnim = animName;
			return false;
		}
			
		
		bool bFound = false;
		int index = 0;
		
		// Find the animation
		if( m_nSpriteCount > 0 )
		{
			// Linear search; with duplicate names the first match wins. If nothing was parsed,
			// bFound stays false.
			foreach( String nextName in m_animList )
			{
				if( nextName == animName )
				{
					bFound = true;
					break;
				}
			
				++index;
			}
		}
		
		// If we didn't find it, exit out
		if( bFound == false )
			return false;
	
		// Play anims
		for( int cnt = 0; cnt < m_nSpriteCount; ++cnt )
		{
			// Parts from m_aSpritesPerAnim[index] upward are hidden. With 5 parts and an anim
			// using 3, parts 3 and 4 are hidden.
			if( cnt >= m_aSpritesPerAnim[index] )
			{
				// Hide this piece since it's not needed
				m_oSprite[cnt].Hide( true );
			}
			else
			{
				// Make sure it's visible
				m_oSprite[cnt].Hide( false );
				m_oSprite[cnt].PlayAnim( animName );
			}
		}
		
		// Set animation delegate if necessary
		if( m_nSpriteCount > 0 )
		{
			if( m_animListener != null )
				m_animListener.AnimationStartFrame( new Vector2(0,0), new Vector2( 0,0 ), 0.0f );

			// Set display rect if not already set
			if( m_displayRectSet == false )
			{
				// The display rect is taken from the first anim played only. Parse sets anim 0's
				// rect but leaves the flag false so this can overwrite it.
				m_displayRect = m_animDisplayRects[index];
				m_displayRectSet = true;
			}
			
			// Only part 0 reports completion and frames, so the listener gets one event per cycle
			// rather than one per part.
			m_oSprite[0].SetAnimCompleteDelegate( AnimCompleteDelegate );
			m_oSprite[0].SetAnimFrameDelegate( AnimFrameDelegate );
		}

		m_animIndex = index;
		m_lastAnim = index;
		
		return true;
	}

	// Hide the AnimSprite
	public void Hide( bool hide )
	{
		// If this is a null AnimSprite, exit out (some levels don't have bonus anims for example
		if( m_nSpriteCount == 0 ) return;
		
		// Only the parts used by the current anim are toggled.
		for( int cnt = 0; cnt < m_aSpritesPerAnim[m_animIndex]; ++cnt )
		{
			m_oSprite[cnt].Hide( hide );
		}
	}

	// Animaion callback
	void AnimCompleteDelegate( SpriteBase sprite )
	{
		if( m_animListener != null )
			m_animListener.AnimationEnd();

		if( m_removeAtEnd )
		{
			// Runs after the listener is told of the end. OnDestroy then frees any created
			// material.
			Destroy( gameObject );
		}
	}

	// Animation frame updated
	void AnimFrameDelegate( SpriteBase sprite, int frame )
	{
		if( m_animListener != null )
			m_animListener.AnimationNextFrame( 0 );
	}

	// Play an animation by index
	public bool PlayAnim( int animIndex )
	{
		// No bounds check; an index outside m_animList throws.
		return PlayAnim( m_animList[animIndex] );
	}

	// Get current state information about the AnimSprite
	public String GetCurrentAnimationName()
	{
		// Unlike GetCurrentFrameNumber, this reads part 0 without checking m_nSpriteCount.
		return m_oSprite[0].GetCurAnim().name;
	}

	// What frame is the animation on?
	public int GetCurrentFrameNumber()
	{
		if( m_nSpriteCount > 0 )
		{
			return m_oSprite[0].GetCurAnim().GetCurrentFrame().nUserData1;
		}
		
		// If no frames, return 0
		return 0;
	}

	// How many frames does the current animation have?
	public int GetMaxFrameNumber()
	{
		return m_animMaxFrames[m_animIndex];
	}

	// Get the current display rect
	public Rect GetDisplayRect()
	{
		return m_displayRect;
	}

	// Get the display rect with both the position of the gameObject and the defined display rect added together
	public AARect GetAbsoluteDisplayRect()
	{
		// Needs a LevelObject on this GameObject. With rect (10,20,30,40) and position (100,50)
		// the result is (110,70,140,110); the casts truncate toward zero.
		// Get the level object position
		LevelObject oLevObj = GetComponent<LevelObject>();
		Vector2 pos = oLevObj.GetPosition();
		
		// Return the absolute display rect
		return new AARect( (int)( m_displayRect.x + pos.x ), (int)( m_displayRect.y + pos.y),
		                  (int)( m_displayRect.x + m_displayRect.width + pos.x ), (int)( m_displayRect.y + m_displayRect.height + pos.y));
	}

	// Create a new sprite
	public static AnimSprite Create( String name )
	{
		GameObject spriteObject = new GameObject( name );
		return (AnimSprite) spriteObject.AddComponent( typeof( AnimSprite ) );
	}

	// Create a new sprite and XML parsing info
	public static AnimSprite CreateFromXML( GameObject parent, String name, String xmlFile )
	{
		GameObject spriteObject = new GameObject( name );
		AnimSprite sprite = (AnimSprite) spriteObject.AddComponent( typeof( AnimSprite ) );
		sprite.m_xmlDefinition = Resources.Load(xmlFile, typeof(TextAsset)) as TextAsset;
		sprite.transform.parent = parent.transform;
		return sprite;
	}

	// Create new sprite but remove from data bank when animationcomplete is called
	public static AnimSprite CreateFromXML( GameObject parent, String name, String xmlFile, bool removeAtEnd )
	{
		GameObject spriteObject = new GameObject( name );
		AnimSprite sprite = (AnimSprite) spriteObject.AddComponent( typeof( AnimSprite ) );
		// Set before Start, so removal applies from the first animation that completes.
		sprite.SetRemoveAtEnd( removeAtEnd );
		sprite.m_xmlDefinition = Resources.Load(xmlFile, typeof(TextAsset)) as TextAsset;
		sprite.transform.parent = parent.transform;
		return sprite;
	}

	public void SetPos( int nX, int nY, int nZ )
	{	
		m_oPixelPos.x = nX;
		m_oPixelPos.y = nY;
		m_oPixelPos.z = nZ;
		
		if( m_bStarted )
		{
			// x and y are scaled, z is not. With pixel scale 2, SetPos(10,5,3) gives (20,10,3).
			transform.localPosition = new Vector3( nX * m_fPixelScale, nY * m_fPixelScale, nZ );
		}
		else
		{
			// Start hasn't been called yet, defer until then
		}
	}

	public void SetPos( Vector3 oPos )
	{
		// Fractions are truncated by the int casts.
		SetPos( (int)oPos.x, (int)oPos.y, (int)oPos.z );
	}

	public Vector3 GetPos()
	{
		return m_oPixelPos;
	}

	public void SetOffset( Vector3 offset )
	{
		for( int cnt = 0; cnt < m_nSpriteCount; ++cnt )
		{
			m_oSprite[cnt].SetOffset( offset );
		}
	}
	public void SetRemoveAtEnd( bool removeAtEnd )
	{
		m_removeAtEnd = removeAtEnd;
	}

	// Controls the alpha of the sprite's material
	public void SetAlpha( float alpha )
	{
		// Only do this if the alpha has changed
		if( m_alpha != alpha )
		{
			// Applied in the next Update, not here.
			m_alpha = alpha;
			m_dirtyAlpha = true;
		}
	}

	// Controls the color of the sprite's material, e.g. for flashing effects
	public void SetColor( Color color )
	{
		// Only do this if the color has changed
		if( m_Color != color )
		{
			m_Color = color;
			m_dirtyColor = true;
		}
	}

	// Handle Scaling
	public void SetScale( float fScale )
	{
		transform.localScale = new Vector3(fScale, fScale, fScale );
	}

	// Handle resetting the color of the sprite
	public void ResetColor()
	{
		SetColor( Color.grey );
	}

	// Update the color on the anim sprite
	private void _UpdateColorValue( Color newColor )
	{
		for( int cnt = 0; cnt < m_nSpriteCount; ++cnt )
		{
			// Renderer.material creates a new material instance, so it is only touched when a value actually changed
			if( m_oSprite[cnt].gameObject.renderer.material.HasProperty("_Color") )
			{
				m_oSprite[cnt].gameObject.renderer.material.SetColor("_Color", newColor);
			}
		}
	}
}
