/*
 * Loads sprite animations described in XML into a shared static cache keyed by the XML asset's
 * name, and builds hidden sprites under this component's object. Start must run before any load,
 * because it records the parent object and the pixel scale that LoadAnimSprite uses. The XML is
 * read in two passes. First, frames are parsed into parts with pixel rectangles and offsets. Then
 * each animation turns its frame references into per-frame UV rectangles on one sprite per part
 * slot. Callers fetch the result with GetLoadedSprite, and Cleanup destroys every cached sprite
 * and empties the cache.
 */
using System.IO;
using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;

public class AnimSpriteManager : MonoBehaviour
{
	/// <summary>
	/// One entry of the XML frame list, matched against animation frame references by m_nFrameId;
	/// only the first m_nParts slots of m_aParts are filled.
	/// </summary>
	private struct AnimFrame
	{
		public int 			m_nFrameId;
		public int			m_nParts;
		public AnimPart[]	m_aParts;
	}

	/// <summary>
	/// One texture rectangle of a frame, in doubled XML pixel units; flip bit 1 mirrors it
	/// horizontally and bit 2 vertically when UVs are built.
	/// </summary>
	private struct AnimPart
	{
		/// <summary>
		/// x and y hold the doubled first two rect numbers, while xMax and yMax hold the doubled
		/// third and fourth numbers and are later read back as the part's size.
		/// </summary>
		public Rect		frameRect;
		public int		flip;
		public int		priority;
		public int		offsetx;
		public int		offsety;
	}
	/// <summary>
	/// Capacity of each frame's part array; a frame must not have more texturePart nodes than this.
	/// </summary>
	private const int m_nMaxParts = 22;

	/// <summary>
	/// Cached result for one XML definition; every per-animation array is indexed in the order the
	/// animations appear in the XML.
	/// </summary>
	public struct LoadedSprite
	{
		/// <summary>
		/// One sprite per part slot; each holds one animation per XML animation, under the same
		/// names.
		/// </summary>
		public Sprite[]		m_oSprite;
		public int			m_nSpriteCount;
		public string[]		m_animList;
		/// <summary>
		/// Number of frame references in each animation, counted before duration-based repetition.
		/// </summary>
		public int[]		m_animMaxFrames;
		/// <summary>
		/// Bounding box of all part offsets and sizes used by each animation, in doubled pixel
		/// units.
		/// </summary>
		public Rect[]		m_animDisplayRects;
		/// <summary>
		/// Number of sprite slots each animation actually draws, which is one more than the highest
		/// part index it uses.
		/// </summary>
		public int[]		m_aSpritesPerAnim;
		public string 		m_textureName;
	}

	/// <summary>
	/// Set in Start from the Global object's GfxManager; multiplies doubled pixel units to give
	/// sprite offsets.
	/// </summary>
	private static float m_fPixelScale;
	private static GameObject			m_oInstance;
	private static Dictionary<string, LoadedSprite> m_oSpriteDictionary = new Dictionary<string, LoadedSprite>();

	public static Material m_Material = null;

	public static Shader m_Shader = null;

	public void Start()
	{
		m_oInstance = gameObject;
		GameObject oGlobal = GameObject.Find ("Global");
		GfxManager oManager = oGlobal.GetComponent<GfxManager>();
		m_fPixelScale = oManager.m_pixelScale;
	}
	
	/// <summary>
	/// Looks up a cached definition by XML asset name; on a miss, oSprite is left unchanged and
	/// false is returned. The struct is copied, but its arrays are the cached ones.
	/// </summary>
	public static bool GetLoadedSprite ( string name, ref LoadedSprite oSprite )
	{
		if ( m_oSpriteDictionary.ContainsKey ( name ) )
		{
			oSprite = m_oSpriteDictionary [ name ];
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Loads only when the XML asset's name is not yet cached; the texture then comes from the
	/// XML's texture attribute.
	/// </summary>
	public static void PreLoadAnimSprite ( string xmlFile )
	{
		TextAsset textAsset = Resources.Load ( xmlFile, typeof(TextAsset) ) as TextAsset;
		LoadedSprite oLoadedSprite = new LoadedSprite ();
		if ( !GetLoadedSprite ( textAsset.name, ref oLoadedSprite ) )
		{
			LoadAnimSprite ( xmlFile );
		}
	}

	/// <summary>
	/// Works like the single-argument version but takes an explicit texture; if that texture cannot
	/// be loaded, the XML's texture is used instead.
	/// </summary>
	public static void PreLoadAnimSprite ( string xmlFile, string textureName )
	{
		TextAsset textAsset = Resources.Load ( xmlFile, typeof(TextAsset) ) as TextAsset;
		LoadedSprite oLoadedSprite = new LoadedSprite ();
		if ( !GetLoadedSprite ( textAsset.name, ref oLoadedSprite ) )
		{
			Texture oTexture = Resources.Load ( textureName, typeof(Texture) ) as Texture;
			LoadAnimSprite ( textAsset, oTexture );
		}
	}

	public static void LoadAnimSprite ( string xmlFile, string textureName )
	{
		TextAsset textAsset = Resources.Load ( xmlFile, typeof(TextAsset) ) as TextAsset;
		Texture texture = Resources.Load ( textureName, typeof(Texture) ) as Texture;
		LoadAnimSprite ( textAsset, texture );
	}

	public static void LoadAnimSprite ( string xmlFile )
	{
		TextAsset textAsset = Resources.Load ( xmlFile, typeof(TextAsset) ) as TextAsset;
		LoadAnimSprite ( textAsset, null );
	}

	/// <summary>
	/// Parses the XML, builds the sprites and animations, and stores them under the asset's name,
	/// replacing any earlier entry with that name. If no texture can be found, it logs, destroys
	/// the new material and stores nothing.
	/// </summary>
	public static void LoadAnimSprite ( TextAsset xmlDefinition, Texture oTexture )
	{
		XMLNode xmlNode = XMLParser.Parse ( xmlDefinition.text );
		LoadedSprite oLoadedSprite = new LoadedSprite ();
		oLoadedSprite.m_nSpriteCount = 0;
		int nCounter = 0;

		// Built before the texture load, so it serves both as the fallback resource path and as
		// the name Cleanup logs.
		oLoadedSprite.m_textureName = "gameobjects/" + xmlNode.GetValue ( "animationData>0>frames>0>@texture" );

		// m_Shader, when set, overrides the shader looked up by name.
		Shader sh = m_Shader;
		if ( sh == null )
		{
			sh = Shader.Find ( "2D Art for iPhone" );		
		}
		Material mat = new Material ( sh );
		if ( oTexture == null ) {
			oTexture = (Texture)Resources.Load ( oLoadedSprite.m_textureName, typeof(Texture) );		
			if ( oTexture == null )
			{
				Debug.Log ( "Could not load Texture:  " + oLoadedSprite.m_textureName );
				Destroy ( mat );
				return;
			}
		}
		mat.mainTexture = oTexture;
		
		int texWidth = oTexture.width;
		int texHeight = oTexture.height;

		XMLNodeList frames = xmlNode.GetNodeList ( "animationData>0>frames>0>frame" );
		int nFrameCount = frames.Count;
		AnimFrame[] aFrames = new AnimFrame[nFrameCount];
		
		Vector2 vStart;
		Vector2 vSize;
		
		foreach ( XMLNode frame in frames )
		{
			aFrames [ nCounter ].m_nFrameId = Convert.ToInt32 ( frame.GetValue("@id") );
			int nParts = 0;
			string[] szData;
			aFrames [ nCounter ].m_aParts = new AnimPart [ m_nMaxParts ];
			// A frame without texturePart nodes keeps zero parts.
			if ( frame.GetNodeList ("texturePart") != null )
			{
				XMLNodeList parts = frame.GetNodeList ("texturePart");
				foreach ( XMLNode part in parts )
				{
					string szValue = part.GetValue ( "@rect" );
					szData = szValue.Split(' ');
					// Rect "x y w h" and offset "x y" values are doubled as they are read, so
					// every later pixel quantity is in these doubled units.
					aFrames [ nCounter ].m_aParts [ nParts ].frameRect.x = Convert.ToInt32( szData[0] ) * 2;
					aFrames [ nCounter ].m_aParts [ nParts ].frameRect.y = Convert.ToInt32( szData[1] ) * 2;
					aFrames [ nCounter ].m_aParts [ nParts ].frameRect.xMax = Convert.ToInt32( szData[2] ) * 2;
					aFrames [ nCounter ].m_aParts [ nParts ].frameRect.yMax = Convert.ToInt32( szData[3] ) * 2;
					aFrames [ nCounter ].m_aParts [ nParts ].flip = Convert.ToInt32 ( part.GetValue ( "@flip" ) );
					aFrames [ nCounter ].m_aParts [ nParts ].priority = Convert.ToInt32 ( part.GetValue ( "@priority" ) );
					szValue = part.GetValue ( "@offset" );
					szData = szValue.Split(' ');
					aFrames [ nCounter ].m_aParts [ nParts ].offsetx = Convert.ToInt32( szData[0] ) * 2;
					aFrames [ nCounter ].m_aParts [ nParts ].offsety = Convert.ToInt32( szData[1] ) * 2;

					nParts += 1;
				}
			}
			aFrames [ nCounter ].m_nParts = nParts;
			// The sprite count is the largest part count of any frame, so there is a sprite for
			// every part slot that any frame can use.
			if ( nParts > oLoadedSprite.m_nSpriteCount )
			{
				oLoadedSprite.m_nSpriteCount = nParts;
			}

			nCounter += 1;
		}

		// Create sprites
		oLoadedSprite.m_oSprite = new Sprite [ oLoadedSprite.m_nSpriteCount ];
		for ( int nSprite = 0; nSprite < oLoadedSprite.m_nSpriteCount; ++nSprite ){
			// Sprites start hidden and empty; their texture coordinates come only from the
			// animations added below.
			oLoadedSprite.m_oSprite[nSprite] = Sprite.Create(xmlDefinition.name + nSprite.ToString(), new Vector3(0.0f, 0.0f, 0.0f));
			oLoadedSprite.m_oSprite[nSprite].Setup (0,0,new Vector2 (0, 0), new Vector2 (0, 0), mat);
			oLoadedSprite.m_oSprite[nSprite].SetAnchor(SpriteRoot.ANCHOR_METHOD.TEXTURE_OFFSET);
			oLoadedSprite.m_oSprite[nSprite].transform.parent = m_oInstance.transform;
			oLoadedSprite.m_oSprite[nSprite].transform.localPosition = new Vector3(0,0,0);
			oLoadedSprite.m_oSprite[nSprite].autoResize = true;
			oLoadedSprite.m_oSprite[nSprite].Hide(true);
		}

		XMLNodeList animations = xmlNode.GetNodeList( "animationData>0>animation" );
		int nAnimationCount = animations.Count;
		oLoadedSprite.m_animList = new string [ nAnimationCount];
		oLoadedSprite.m_animMaxFrames = new int [ nAnimationCount];
		oLoadedSprite.m_animDisplayRects = new Rect [ nAnimationCount];
		oLoadedSprite.m_aSpritesPerAnim = new int [ nAnimationCount];
		int nAnimCount = 0;
		AnimFrame animFrame = new AnimFrame ();
		foreach (XMLNode animation in animations)
		{
			string szName = animation.GetValue ( "@name" );
			int nMode = Convert.ToInt32 ( animation.GetValue ( "@mode" ) );
			XMLNodeList frameList = animation.GetNodeList ( "frame" );
			int nFrames = frameList.Count;
			
			oLoadedSprite.m_animList [ nAnimCount ] = szName;
			oLoadedSprite.m_animMaxFrames [ nAnimCount ] = nFrames;
			// Starts inverted, with xMin and yMin at 2048 and xMax and yMax at 0, so the first
			// part's extents replace it and later parts can only widen it.
			oLoadedSprite.m_animDisplayRects [ nAnimCount ] = new Rect( 2048, 2048, -2048, -2048 );
			
			int nLargestSprite = 0;
			// Every animation is added to every sprite slot, so all slots can be played together
			// under the same name.
			for ( int nSprite = 0; nSprite < oLoadedSprite.m_nSpriteCount; ++nSprite )
			{
				UVAnimation_Multi anim = new UVAnimation_Multi ();
				UVAnimation_Auto clip = new UVAnimation_Auto ();

				// Mode 1 loops forever; any other mode plays once.
				if ( nMode == 1 )
				{
					anim.loopCycles = -1;
				} else {
					anim.loopCycles = 0;
				}
				anim.framerate = 60;
				List<SPRITE_FRAME> auvCoords = new List<SPRITE_FRAME> ();

				int nFrameCounter = 0;
				foreach (XMLNode frame in frameList)
				{
					int nAnimFrame = Convert.ToInt32 (frame.GetValue("@id"));
					string szValue = frame.GetValue ( "@offset" );
					string[] szData = szValue.Split(' ');
					int nAnimOffsetX = Convert.ToInt32( szData[0] ) * 2;
					int nAnimOffsetY = Convert.ToInt32( szData[1] ) * 2;
					szValue = frame.GetValue ( "@scale" );
					szData = szValue.Split(' ');
					float fAnimScaleX = Convert.ToSingle( szData[0], CultureInfo.InvariantCulture );
					float fAnimScaleY = Convert.ToSingle( szData[1], CultureInfo.InvariantCulture );
					float fRotate = Convert.ToSingle ( frame.GetValue ( "@rotate" ), CultureInfo.InvariantCulture );
					float fDuration = Convert.ToInt32 ( frame.GetValue ( "@duration" ) );
					// Durations are in milliseconds and each tick lasts 1000/60 ms, so a frame is
					// repeated round(duration/16.67) times; 100 ms gives 6, and 5 ms rounds to 0
					// and is raised to 1.
					int nRepeat = (int)( ( fDuration / ( 1000.0f / anim.framerate ) ) + 0.5f );
					if ( nRepeat == 0 ) nRepeat = 1;
					
					int nPart = 0;
					
					animFrame.m_nParts = 0;
					// Linear search for the parsed frame whose id matches this reference.
					for ( int nCount = 0; nCount < aFrames.Length; ++nCount )
					{
						if ( aFrames [ nCount ].m_nFrameId == nAnimFrame )
						{
							animFrame = aFrames [ nCount ];
							break;
						}
					}
					// A slot beyond this frame's part count repeats part 0, so such a sprite draws
					// the first part again instead of nothing.
					if ( nSprite < animFrame.m_nParts )
					{
						nPart = nSprite;
					} else {
						nPart = 0;
					}
					if ( ( nPart + 1 ) > nLargestSprite ) nLargestSprite = nPart + 1;
                    SPRITE_FRAME spriteFrame = new SPRITE_FRAME ( 0 );
                    // Holds the index of the source frame within the animation, shared by all of
                    // its repeated copies.
                    spriteFrame.nUserData1 = nFrameCounter;

					int nStartOffsetX = animFrame.m_aParts [ nPart ].offsetx;
					int nStartOffsetY = animFrame.m_aParts [ nPart ].offsety;
					int nEndOffsetX = nStartOffsetX + (int)animFrame.m_aParts [ nPart ].frameRect.xMax;
					int nEndOffsetY = nStartOffsetY + (int)animFrame.m_aParts [ nPart ].frameRect.yMax;
					// Widens the animation's display rect to cover this part, from its offset to
					// its offset plus its size.
					if ( nStartOffsetX < oLoadedSprite.m_animDisplayRects [ nAnimCount ].x ) oLoadedSprite.m_animDisplayRects [ nAnimCount ].xMin = nStartOffsetX;
					if ( nStartOffsetY < oLoadedSprite.m_animDisplayRects [ nAnimCount ].y ) oLoadedSprite.m_animDisplayRects [ nAnimCount ].yMin = nStartOffsetY;
					if ( nEndOffsetX > oLoadedSprite.m_animDisplayRects [ nAnimCount ].xMax ) oLoadedSprite.m_animDisplayRects [ nAnimCount ].xMax = nEndOffsetX;
					if ( nEndOffsetY > oLoadedSprite.m_animDisplayRects [ nAnimCount ].yMax ) oLoadedSprite.m_animDisplayRects [ nAnimCount ].yMax = nEndOffsetY;

					// Rect fields are floats, so these divisions give fractions of the texture;
					// the size is taken from xMax and yMax.
					vStart.x = animFrame.m_aParts [ nPart ].frameRect.x / texWidth;
					vStart.y = animFrame.m_aParts [ nPart ].frameRect.y / texHeight;
					vSize.x = animFrame.m_aParts [ nPart ].frameRect.xMax / texWidth;
					vSize.y = animFrame.m_aParts [ nPart ].frameRect.yMax / texHeight;

                    spriteFrame.uvs.x = vStart.x;
                    // V is flipped because texture V runs upward: in a texture 512 texels tall, a
                    // part at y 0 with height 64 gets V from 0.875 to 1.
                    spriteFrame.uvs.y = 1.0f - ( vStart.y + vSize.y );
                    spriteFrame.uvs.xMax = vStart.x + vSize.x;
                    spriteFrame.uvs.yMax = 1.0f - vStart.y;

                    // Pulls the UV edges inward by a fraction of a texel, so sampling stays inside
                    // the part's rectangle.
                    float fTexelX = 1.0f / ( texWidth * 2 );
                    float fTexelY = 1.0f / ( texHeight * 2 );
                    spriteFrame.uvs.x += fTexelX;
                    spriteFrame.uvs.y += fTexelY;
                    spriteFrame.uvs.xMax -= fTexelX * 2.0f;
                    spriteFrame.uvs.yMax -= fTexelY * 2.0f;

                    // Bit 1 swaps the U edges to mirror horizontally; bit 2 below swaps the V
                    // edges to mirror vertically.
                    if ( ( animFrame.m_aParts [ nPart ].flip & 1 ) != 0 )
					{
                        float fTemp = spriteFrame.uvs.x;
                        spriteFrame.uvs.x = spriteFrame.uvs.xMax;
                        spriteFrame.uvs.xMax = fTemp;
					}
					if ( ( animFrame.m_aParts [ nPart ].flip & 2 ) != 0 )
					{
                        float fTemp = spriteFrame.uvs.y;
                        spriteFrame.uvs.y = spriteFrame.uvs.yMax;
                        spriteFrame.uvs.yMax = fTemp;
					}

                    // Each offset combines the part's offset with the animation frame's offset and
                    // is scaled by the pixel scale; Y is negated.
                    spriteFrame.topLeftOffset.x = ( animFrame.m_aParts [ nPart ].offsetx + nAnimOffsetX ) * m_fPixelScale;
                    spriteFrame.topLeftOffset.y = -( animFrame.m_aParts [ nPart ].offsety + nAnimOffsetY ) * m_fPixelScale;
                    spriteFrame.bottomRightOffset.x = animFrame.m_aParts [ nPart ].frameRect.xMax * m_fPixelScale;
                    spriteFrame.bottomRightOffset.y = animFrame.m_aParts [ nPart ].frameRect.yMax * m_fPixelScale;

                    spriteFrame.rotation = fRotate;
                    spriteFrame.scaleFactor.x = fAnimScaleX;
                    spriteFrame.scaleFactor.y = fAnimScaleY;

					// Adding the same frame nRepeat times makes it last that many ticks at the
					// fixed framerate.
					for( int nTimeLoop = 0; nTimeLoop < nRepeat; ++nTimeLoop )
					{
                        auvCoords.Add( spriteFrame );
					}
					nFrameCounter += 1;
				}

                SPRITE_FRAME[] aCoords = new SPRITE_FRAME [ auvCoords.Count ];
                for ( int nCount = 0; nCount < auvCoords.Count; ++ nCount )
                {
                    aCoords [ nCount ] = auvCoords [ nCount ];
                }

				clip.SetAnim ( aCoords );

				anim.clips = new UVAnimation_Auto [ 1 ];
				anim.clips [ 0 ] = clip;
				anim.name = szName;
				// Each sprite gets its own animation object for each XML animation, and all of
				// them share that animation's name.
				oLoadedSprite.m_oSprite[nSprite].AddAnimation ( anim );
			}

			oLoadedSprite.m_aSpritesPerAnim [ nAnimCount ] = nLargestSprite;
			nAnimCount += 1;
		}

		// Indexer assignment replaces any earlier entry that has this name.
		m_oSpriteDictionary [ xmlDefinition.name ] = oLoadedSprite;
		Debug.Log ( "ANIMSPRITEMANAGER: Storing " + xmlDefinition.name );

	}

	/// <summary>
	/// Destroys the GameObject of every cached sprite, then empties the cache, so definitions must
	/// be loaded again.
	/// </summary>
	public static void Cleanup()
	{
		Debug.Log ( "ANIMSPRITEMANAGER cleanup" );
		foreach ( KeyValuePair<string, LoadedSprite> oSprite in m_oSpriteDictionary )
		{
			Debug.Log ( "Removing " + oSprite.Value.m_textureName );
			for ( int i = 0; i < oSprite.Value.m_oSprite.Length; ++i )
			{
				Destroy ( oSprite.Value.m_oSprite[i].gameObject );
			}
		}
		m_oSpriteDictionary.Clear();
	}
}
