using UnityEngine;
using System;
using System.Globalization;
using System.Collections.Generic;

public class GianaLevel : TiledLevel, DPadListener
{
    private const float    ATMOSOUND_VOLUME		    = 0.6f;
    public const int	   TILE_SIZE			    = 32;
    private const float    SOUND_DISTANCE		    = 275.0f;
    public const int 	   GIANA_TWO_BLOCK_HIT_RANGE 	= 10;				// satifies jump height + neighbor hit
    private const int      TARGET_SCREEN_WIDTH       = 1024;
    private const int      TARGET_SCREEN_HEIGHT      = 768;
    private const int      LEVEL_PIXELOFFSET_Y		= 384;
    private const float    ASPECT_RATIO				= 1024.0f / 768.0f;
    public int             m_pixelScreenWidth        = TARGET_SCREEN_WIDTH;
    public int             m_pixelScreenHeight        = TARGET_SCREEN_HEIGHT;

    // change if the defines in level_behaviour.lua change
    private const int      TILEINDEX_ORIGINAL_DIAMOND_BLUE = 3;
    private const int      FIXED_TILEINDEX_DIAMOND_RED	   = 5;

    public Giana				m_giana;
    private DPadController		m_dPad;
    private CameraHook			m_cameraHook;
    private HorizonManager		m_Horizon;

    private float				m_pixelScale;
    private float				m_levelOffsetY;
    private float				m_aspectRatioOffset;
    private int					m_screenWidth;
    private int					m_screenHeight;

    private Vector2				m_levelPos = new Vector2( 0.0f, 0.0f );

    private Dictionary<uint, DiamondWallBlock>	m_diamondWallBlocks = new Dictionary<uint, DiamondWallBlock>();
    private Dictionary<uint, InvisibleWarpBlock>	m_invisibleWarpBlocks = new Dictionary<uint, InvisibleWarpBlock>();
    private Dictionary<uint, CrumblingBridge>   m_crumblingBridges = new Dictionary<uint, CrumblingBridge>();

    private List<LevelObject>		m_gameObjects = new List<LevelObject>();
    private List<Enemy>			m_enemies = new List<Enemy>();
    private List<Bullet>			m_bullets = new List<Bullet>();
    private List<TutorialSignBalloon>	m_balloons = new List<TutorialSignBalloon>();

    private bool					m_isWalkingLeft = false;
    private bool					m_isWalkingRight = false;

    private string					m_levelName;
    private string					m_levelId;
    public int						m_time = 0;
    public uint						m_redDiamondCount = 0;
	public uint						m_redDiamonds = 0;

    private int						m_entryId;
    private uint					m_timelimit = 0;
    private long					m_levelTimer;
    private bool					m_worldFrozen = false;
    private bool					m_diamondSoundCounter = false;
	
    private string					m_musicName;
    private string					m_atmoSound;

    private int						m_timeoutAlertTick = 15;
    private bool					m_timeoutSoundPlayed = false;

    private string					m_startedFrom;

    private bool					m_isSubLevel = false;

    private long					m_transferToSecretLevel;

    string							m_secretLevelId;
    string							m_secretLevelName;

    private bool					m_classicModeLevel = false;

    private bool					m_startLevel = false;

    private Game					m_game;
    LevelObject						m_exitFlag;

    private Dictionary<int,int>		m_brickDestroyTimer = new Dictionary<int,int>();

    private AARect					m_screenRect = new AARect();

    private string					m_levelSpecifier;

    private HudLayer				m_hudLayer;

    private ForegroundLayerSprite	m_fgLayerSprite;

	private bool					m_levelStarted = false;


    // debug only
#if UNITY_IPHONE
    private int						m_nLevelDebugOffsetX = 0;
    private int						m_nLevelDebugOffsetY = 0;
#else
    private int						m_nLevelDebugOffsetX = 0;
    private int						m_nLevelDebugOffsetY = 0;
#endif

    public static bool s_active =  false;
    // Use this for initialization
    public void Init( string levelName, string levelId, int entryId)
    {

        m_levelName = levelName;
        m_levelId = levelId;
        m_entryId = entryId;
    }

    public void Start() 
    {
         
        m_nLevelDebugOffsetX = 0;
        m_nLevelDebugOffsetY = 0;
 
      
        
        AnimSpriteManager.PreLoadAnimSprite("gameobjects/items");
        AnimSpriteManager.PreLoadAnimSprite("gameobjects/gianashot");
        AnimSpriteManager.PreLoadAnimSprite("levels/sprites/diamondanimations", "levels/sprites/diamondanimations");
        AnimSpriteManager.PreLoadAnimSprite("levels/sprites/blockanimations", "levels/sprites/blockanimations_nat_gras_gp");
        Resources.Load("levels/sprites/particle", typeof(Texture));

        s_active = true;

        GameObject go = GameObject.Find("Global");
        GfxManager gm = go.GetComponent<GfxManager>();

        m_pixelScale = gm.m_pixelScale;
        m_levelOffsetY = m_pixelScale * LEVEL_PIXELOFFSET_Y;

		m_screenWidth  = Screen.width;
		m_screenHeight = Screen.height;
			
        // ios - macx viewport fix
        // adjust vertical stretching on android devices
        float fAspectRatio = m_screenHeight * ASPECT_RATIO; // affects the width here
		fAspectRatio = m_screenWidth / fAspectRatio;
		m_aspectRatioOffset = fAspectRatio;

        m_pixelScreenWidth = (int)(m_aspectRatioOffset * TARGET_SCREEN_WIDTH);
        m_pixelScreenHeight = (int)(m_aspectRatioOffset * TARGET_SCREEN_HEIGHT);


        GameObject gianaObject = CreateNewGameObject("giana", "giana", null);
        Giana giana = gianaObject.GetComponent<Giana>();
        giana.Respawn(GetEntry(m_entryId));
        gianaObject.transform.parent = this.transform;
        m_giana = giana;

        m_game = Game.GetGame();

        m_cameraHook.SetFocus( giana );        
        giana.SetGameObjects(m_gameObjects);

        
        // create hud layer and cam
        m_hudLayer = HudLayer.Create();       

        GameObject lvlExitFlag = GameObject.FindGameObjectWithTag("ExitFlag");
		Debug.Log("Level start diamonds: " + m_redDiamondCount);
		if(lvlExitFlag != null)
        {
            m_exitFlag = lvlExitFlag.GetComponent<LevelObject>();
        	if(m_exitFlag != null && m_redDiamondCount == 0 && !m_levelName.Contains("classicmode")) {
        		m_exitFlag.m_defaultAnim = "perfect";
			}
        }
        
        if(IsClassicRespawnPoint(m_entryId))
        {
            List<Rect> levelDiamonds = Game.GetGame().GetGameProgress().GetCollectedRedDiamonds();
            for(int i=0; i<levelDiamonds.Count; i++)
			{
				m_redDiamonds++;
			    RemoveBlock(levelDiamonds[i], true);
			}
            Debug.Log("red " + m_redDiamondCount + "collected " + levelDiamonds.Count);
            if(m_exitFlag != null && levelDiamonds.Count == m_redDiamondCount && !m_levelName.Contains("classicmode"))
            {
                m_exitFlag.m_defaultAnim = "perfect";
            }
	       m_hudLayer.UpdateRedDiamonds();
        }
        else
        {
            Game.GetGame().GetGameProgress().ResetRedDiamondsState();
        }
    }

	public void Update()
	{
		if(Game.GetGame().GetState() != Game.GameState.GAME_STATE_PLAY)
		{
			return;
		}
		
		// get duration since last frame
		int delta = (int)(Time.smoothDeltaTime * 1000.0f);
		if(!Game.GetGame().IsPaused() && m_levelStarted)
		{
	        UpdateTimed(delta);
		}	
	}
	
	public void UpdateTimed(int delta)
    {
        // level stretches on android devices
        if(m_screenWidth != Screen.width || m_screenHeight != Screen.height)
        {    
            m_screenWidth  = Screen.width;
            m_screenHeight = Screen.height;
            // ios - macx viewport fix
            // adjust vertical stretching on android devices
            float fAspectRatio = m_screenHeight * ASPECT_RATIO; // affects the width here
            fAspectRatio = m_screenWidth / fAspectRatio;
            m_aspectRatioOffset = fAspectRatio;
            

            m_pixelScreenWidth = (int)(m_aspectRatioOffset * TARGET_SCREEN_WIDTH);
            m_pixelScreenHeight = (int)(m_aspectRatioOffset * TARGET_SCREEN_HEIGHT);
            Debug.Log("new size: " + m_screenWidth + "/" + m_screenHeight);
        }

		// handle timed level
        m_levelTimer += delta;

        int iTimeBefore = m_time;
        m_time = System.Math.Max(0, (int)m_timelimit - (int)( m_levelTimer / 1000 ) );

        if(m_time != iTimeBefore)
        {
            m_hudLayer.UpdateTime();
        }


        if( m_levelTimer >= (long)(m_timelimit + 1) * 1000)
        {
            if(!m_timeoutSoundPlayed)
            {
                m_timeoutSoundPlayed = true;
                Managers.AudioPlayer.PlaySound("timeout");
            }
            if(m_levelTimer >= (long)(m_timelimit + 2) * 1000) {
                Game.GetGame().RestartCurrentLevel();
            }
        }
		else if(m_levelTimer >= (long)(m_timelimit - 19) * 1000) {
	        if(m_timeoutAlertTick != m_levelTimer / 1000) {
		        m_timeoutAlertTick = (int)(m_levelTimer / 1000);
		        string timeOutAlertSound = "timeout_alert";
		        if(m_timelimit - m_timeoutAlertTick <= 10)
			        timeOutAlertSound += Convert.ToString((int)m_timelimit - m_timeoutAlertTick);

		        Managers.AudioPlayer.PlaySound(timeOutAlertSound);
	        }
        }
        if	(m_transferToSecretLevel != 0 &&
             m_secretLevelName != string.Empty &&
             m_secretLevelId   != string.Empty &&
             Util.GetSystemTime() - m_transferToSecretLevel > 1500 )
		{

			m_transferToSecretLevel = 0;			

			if (m_secretLevelName.Contains("classicmode"))
			{

				Game.GetGame().GetGameProgress().UnlockRetroLevel("classicmode26");
				Game.GetGame().GetGameProgress().UnlockRetroLevel("classicmode27");
				Game.GetGame().GetGameProgress().UnlockRetroLevel("classicmode28");
				Game.GetGame().StartLevel(m_secretLevelName, m_secretLevelId, 0, false);
			}
			else
			{
				if(Game.GetGame().GetGameProgress().CheckLevelStatus(m_secretLevelId) == GameProgress.LevelStatus.LEVEL_LOCKED)
                {
                    Game.GetGame().GetGameProgress().SetLevelStatus(m_secretLevelId, GameProgress.LevelStatus.LEVEL_UNLOCKED);
                }
                    
				Game.GetGame().GetGameProgress().SetLevelFinished(Game.GameTaskParam.LEVEL_FINISHED, false);
                Game.GetGame().GoToMap();
			}

		}

		// update brick destroy timer
        List<int> keysRemove = new List<int>();
        Dictionary<int, int> dictionaryReplace = new Dictionary<int, int>();
        foreach (KeyValuePair<int,int> pair in m_brickDestroyTimer)
        {
            int value = pair.Value - delta;
            dictionaryReplace[pair.Key] = value;
            if (value < 0)
            {
                RemoveBlock(new Rect(pair.Key % m_gridWidth, pair.Key / m_gridWidth, 3, 2), true);
                keysRemove.Add(pair.Key);
            }
        }
        m_brickDestroyTimer = dictionaryReplace;
        for (int i = 0; i < keysRemove.Count; ++i)
        {
            m_brickDestroyTimer.Remove(keysRemove[i]);
        }

        // update bullets
        UpdateBullets(delta);


        // update camera
        UpdateCamera(delta);
    }

	public void StartLevel()
	{
		if( !m_levelStarted )
		{
			for (int i=0; i<m_gameObjects.Count; i++)
	        {
	            m_gameObjects[i].CorrectPosition(0);
	        }
		}
		
        Managers.AudioPlayer.PlayTrack(m_musicName);

        if(m_atmoSound != null)
        {
            AudioSource atmoTrack = Managers.AudioPlayer.PlayMultiSound(m_atmoSound, true);
            if(atmoTrack != null)
            {
                atmoTrack.volume = ATMOSOUND_VOLUME;
            }
        }
		
		m_levelStarted = true;
	}
	
    public void Release() 
    {
        m_Horizon.Release();
        Destroy(m_hudLayer.gameObject);
        Debug.Log("GianaLevel destroying HUD");
        if(m_fgLayerSprite != null)
        {
            Destroy(m_fgLayerSprite.gameObject);
        }
        m_levelStarted = false;
    }

    public override void Parse(XMLNode node)
    {
        Debug.Log("Parse Start: " + Time.realtimeSinceStartup);
        
        string sClassicMode = TiledManager.Instance.ParseXmlProperty(node, "classicmode");
   		m_classicModeLevel = Convert.ToBoolean(sClassicMode);


        base.Parse(node);
        Debug.Log("After Parse(node): " + Time.realtimeSinceStartup);

        m_levelSpecifier = TiledManager.Instance.ParseXmlProperty(node, "levelspecifier");

        string sHorizon = TiledManager.Instance.ParseXmlProperty(node, "horizon");
        string sMusic = TiledManager.Instance.ParseXmlProperty(node, "music");
        string sTimelimit = TiledManager.Instance.ParseXmlProperty(node, "timelimit");

        ParseForegroundLayerSprite(node);
        Debug.Log("After ParseForegroundLayerSprite: " + Time.realtimeSinceStartup);

        int iTimelimit = Convert.ToInt32(sTimelimit);
        Debug.Log("Classicmodelevel = " + m_classicModeLevel);
        m_timelimit = (uint)iTimelimit;
        m_time = (int)m_timelimit;
        if(m_classicModeLevel)
        {
            m_timelimit = 100;
            m_time = (int)m_timelimit;
        }
        m_musicName = "music_" + sMusic;
        
        GameObject dPadControllerObj = new GameObject("DPadController");
        DPadController dPadController;
        if(Application.platform != RuntimePlatform.Android)
        {
            dPadController = (DPadController)dPadControllerObj.AddComponent("KeyboardController");
        }
        else
        {
            dPadController = (DPadController)dPadControllerObj.AddComponent("VirtualDpadController");
        }
        dPadController.SetListener(this);
        dPadControllerObj.transform.parent = this.transform;
        m_dPad = dPadController;

        m_Horizon = HorizonManager.Create();
        string horizonFile = "levels/shared/horizon/";
        horizonFile += sHorizon;
        if(sHorizon!="black_background") {
        	m_Horizon.Load(horizonFile);
        }
        Debug.Log("After m_Horizon.Load: " + Time.realtimeSinceStartup);

        m_cameraHook = (CameraHook)dPadControllerObj.AddComponent("CameraHook");

        Material rockMat = (Material)Resources.Load("Material_Rock");
        string texturePath = "levels/shared/" + m_levelSpecifier;
        rockMat.mainTexture = (Texture)Resources.Load(texturePath);
        Debug.Log("Parse End: " + Time.realtimeSinceStartup);
    }

	public override void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition, int nTouchIndex)
	{
        m_dPad.IncomingEvent(touchEvent, position, lastPosition, nTouchIndex);
    }
	
    protected override GameObject CreateNewGameObject(string name, string type, XMLNode objNode)
    {
        if(type == "atmosound")
        {
            string atmoSound = "atmosound_";
            atmoSound += GetXmlProperty(objNode, "type");
            m_atmoSound = atmoSound;

            return null;
        }

        string resourceName = "prefabs/" + type;
        GameObject prefabObject = (GameObject)Resources.Load(resourceName, typeof(GameObject));
        if(prefabObject == null)
        {
            Debug.Log("Object Type " + type + " not found!");
            return null;
        }

        GameObject newObject = (GameObject)GameObject.Instantiate(prefabObject);
        newObject.name = name;

        LevelObject levelObj = newObject.GetComponent<LevelObject>();
        if(objNode != null)
        {
            levelObj.Parse(objNode);
        }

        return newObject;
    }

    private  GameObject GetEntry(int nId)
    {
        GameObject []respawnObjs = GameObject.FindGameObjectsWithTag("Respawn");
        foreach(GameObject spawn in respawnObjs)
        {
            Checkpoint chk = spawn.GetComponent<Checkpoint>();
            if(chk != null && chk.GetId() == nId)
            {
                return spawn;
            }
        }
        return null;
    }

    private bool IsClassicRespawnPoint(int nId)
    {
        GameObject[] respawnObjs = GameObject.FindGameObjectsWithTag("Respawn");
        foreach (GameObject spawn in respawnObjs)
        {
            Checkpoint chk = spawn.GetComponent<Checkpoint>();
            if (chk != null && chk.GetId() == nId)
            {
                return chk.IsClassicRespawnPoint();
            }
        }
        return false;
    }

    public void OnPadPress(DPadKey key)
    {
        if(key == DPadKey.KEY_LEFT)
        {
            m_giana.MoveLeft();
            m_isWalkingRight = false;
            m_isWalkingLeft = true;
        }
        else if(key == DPadKey.KEY_RIGHT)
        {
            m_giana.MoveRight();
            m_isWalkingRight = true;
            m_isWalkingLeft = false;
        }
        else if(key == DPadKey.KEY_JUMP)
        {
            m_giana.JumpStart();
        }
        else if(key == DPadKey.KEY_FIRE)
        {
            m_giana.Shoot();
        }
        else if(key == DPadKey.KEY_SODA)
        {
            m_giana.ActivateSoda();
        }
        else if(key == DPadKey.KEY_BUBBLE)
        {
            m_giana.ActivateBubble();
        }
    }

    public void OnPadRelease(DPadKey key)
    {
        if(key == DPadKey.KEY_LEFT)
        {
            m_isWalkingLeft = false;
            if(!m_isWalkingLeft && !m_isWalkingRight)
            {
                m_giana.MoveStop();
            }
        }
        else if(key == DPadKey.KEY_RIGHT)
        {
            m_isWalkingRight = false;
            if(!m_isWalkingLeft && !m_isWalkingRight)
            {
                m_giana.MoveStop();
            }
        }
        else if(key == DPadKey.KEY_JUMP)
        {
            m_giana.JumpStop();
        }
        else if(key == DPadKey.KEY_PAUSE)
        {
            if(Screen.fullScreen) // check for formation PC game demo
            {
                Screen.fullScreen = false;
                return;
            }
            if(!Game.GetGame().IsFading())
            {
                Game.GetGame().TogglePause();

                if(Game.GetGame().IsPaused())
                {
                    Game.GetGame().GoToPauseMenu();
                }
                else
                {
                    Game.GetGame().ContinueGame();
                }
            }
            return;
        }
    }

    public void Swipe(SwipeDirection dir, int move) 
    {
        if(dir == SwipeDirection.SWIPE_VERTICALLY)
        {
            if(move > 0)
            {
                m_giana.LookUp(move * -1);
            } 
            else
            {
                m_giana.LookDown(move * -1);
            }
        }
    }

    public void SwipeEnd(SwipeDirection dir)
    {
        if(dir == SwipeDirection.SWIPE_VERTICALLY)
        {
            m_giana.LookEnd();
        }
    }

    public bool IsWalkingLeft()
    {
        return m_isWalkingLeft;
    }

    public bool IsWalkingRight()
    {
        return m_isWalkingRight;
    }

    public bool IsActionKeyActive()
    {
        return m_dPad.IsKeyActive(DPadKey.KEY_JUMP);
    }

    public bool IsLeftKeyActive()
    {
        return m_dPad.IsKeyActive(DPadKey.KEY_LEFT);
    }

    public bool IsRightKeyActive()
    {
        return m_dPad.IsKeyActive(DPadKey.KEY_RIGHT);
    }

    public void StopWalking()
    {
        m_isWalkingRight = m_isWalkingLeft = false;
    }

    public void SetSecretLevel(string secretLevelId, string secretLevelName)
    {
        m_secretLevelId = secretLevelId;
        m_secretLevelName = secretLevelName;
    }

    public bool IsStartLevel()
    {
        return m_startLevel;
    }

    public bool IsClassicModeLevel()
    {
        return m_classicModeLevel;
    }

    public void OnGameOver()
    {
		m_redDiamonds = 0;
	}

    public bool IsPerfect()
    {
        return m_redDiamonds == m_redDiamondCount;
    }

    public int GetTime()
    {
        return m_time;
    }

    public void UpdateScore(int score)
    {
        m_game.GetGameProgress().UpdateScore((uint)score);
        m_hudLayer.UpdateScore();
    }

    public void SetSubLevel(bool status)
    {
        m_isSubLevel = status;
    }

    public bool IsSubLevel()
    {
        return m_isSubLevel;
    }

    public int GetRedDiamondsCollected()
    {
        return (int)m_redDiamonds;
    }

    public int GetRedDiamondCount()
    {
        return (int)m_redDiamondCount;
    }

    public void SetRedDiamondCount(uint count)
    {
        m_redDiamondCount = count;
    }

    public void SetRedDiamondsCollected(uint count)
    {
		m_redDiamonds = count;
    }

    public void RefreshHudLayer()
    {
        m_hudLayer.UpdateHUD();
    }

    public void SpawnDiamondExit(Vector2 pos)
    {
        GameObject prefabObject = (GameObject)Resources.Load("prefabs/diamondexit", typeof(GameObject));
        if (prefabObject == null)
        {
            return;
        }

        GameObject newObject = (GameObject)GameObject.Instantiate(prefabObject);
        newObject.name = "diamondexit";
        newObject.transform.parent = this.transform;

        LevelObject levelObj = newObject.GetComponent<LevelObject>();
        levelObj.SetPosition(pos);
    }
    
    public void ReloadTexts()
    {
        for(int i=0; i<m_balloons.Count; i++)
        {
            m_balloons[i].ReloadText();
        }
    }

    public override void SetupBlocksData(int width, int height)
    {
        Debug.Log("Setup Blocks Data...");
        for(int y=0; y<height; y++)
        {
            for(int x=0; x<width; x++)
            {
                if(m_blocksMap[x,y] != BLOCK_NONE)
                {
                    int nPixelX = x * TILE_SIZE;
                    int nPixelY = y * TILE_SIZE;

                    m_blocksLibrary[m_blocksMap[x,y]].BlockType = (ushort)(m_blocksLibrary[m_blocksMap[x,y]].BlockType & 0xFF);
                    
                    // set collision on the blocks
                    switch(m_blocksLibrary[m_blocksMap[x,y]].BlockType)
                    {   
                        case (int)BlockType.BLOCKTYPE_WALL:
                        {
                            if(m_blocksLibrary[m_blocksMap[x,y]].BlockParam == (int)WallParam.WALL_DIAMOND_BIG || m_blocksLibrary[m_blocksMap[x,y]].BlockParam == (int)WallParam.WALL_WARP_TO_SECRET)
                            {
                                CollisionHandler.Instance.SetCollisionCollType32(nPixelX, nPixelY, 72);
                                HideBlock(new Rect(m_blocksLibrary[m_blocksMap[x,y]].x, m_blocksLibrary[m_blocksMap[x,y]].y, 3, 2));
                            }
                            else
                            {
                                CollisionHandler.Instance.SetCollisionCollType32(nPixelX, nPixelY, 97);
                            }
                        }
                        break;

                        case (int)BlockType.BLOCKTYPE_ITEM:
                        case (int)BlockType.BLOCKTYPE_CRUMBLING:
                        case (int)BlockType.BLOCKTYPE_CRUMBLING_SNOW:
                        {
                            CollisionHandler.Instance.SetCollisionCollType32(nPixelX, nPixelY, 97);
                        }
                        break;

                        default:
                        {
                            CollisionHandler.Instance.SetCollisionCollType32(nPixelX, nPixelY, CollisionHandler.COLLISION_FLAG_BLOCK);
                        }
                        break;
                    }


                    switch(m_blocksLibrary[m_blocksMap[x,y]].BlockType)
                    {
                        case (int)BlockType.BLOCKTYPE_CRUMBLING:
                        case (int)BlockType.BLOCKTYPE_CRUMBLING_SNOW:
                        {
                            Vector2 pos = new Vector2(m_blocksLibrary[m_blocksMap[x,y]].x, m_blocksLibrary[m_blocksMap[x,y]].y);
                            uint bridgeId = (uint)((ushort)pos.x + (ushort)pos.y * width);
                            
                            if(!m_crumblingBridges.ContainsKey(bridgeId))
                            {
                                var bridge = new CrumblingBridge(pos);
                                m_crumblingBridges[bridgeId] = bridge;
                            }
                        }
                        break;

                        case (int)BlockType.BLOCKTYPE_WALL:
                        {
                            switch(m_blocksLibrary[m_blocksMap[x,y]].BlockParam)
                            {
                                case (int)WallParam.WALL_DIAMOND:
                                case (int)WallParam.WALL_DIAMOND_BIG:
                                {
                                    Vector2 pos = new Vector2(m_blocksLibrary[m_blocksMap[x,y]].x, m_blocksLibrary[m_blocksMap[x,y]].y);
                                    uint wallBlockId = (uint)((ushort)pos.x + (ushort)pos.y * width);

                                    if(!m_diamondWallBlocks.ContainsKey(wallBlockId))
                                    {
                                        DiamondWallBlock diamondWallBlock = DiamondWallBlock.Create("diamondwallblock", pos, m_blocksLibrary[m_blocksMap[x,y]].BlockParam == (int)WallParam.WALL_DIAMOND_BIG);
                                        m_diamondWallBlocks[wallBlockId] = diamondWallBlock;
                                        diamondWallBlock.transform.parent = this.transform;

                                        diamondWallBlock.SetPosition((int)(pos.x * TILE_SIZE), (int)(pos.y * TILE_SIZE));
                                    }
                                }
                                break;


                                case (int)WallParam.WALL_WARP_TO_SECRET:
                                {
                                    Vector2 pos = new Vector2(m_blocksLibrary[m_blocksMap[x,y]].x, m_blocksLibrary[m_blocksMap[x,y]].y);
                                    uint wallBlockId = (uint)((ushort)pos.x + (ushort)pos.y * width);

                                    if(!m_invisibleWarpBlocks.ContainsKey(wallBlockId))
                                    {
                                        InvisibleWarpBlock invisibleWarpBlock = InvisibleWarpBlock.Create("warpblock", pos);
                                        m_invisibleWarpBlocks[wallBlockId] = invisibleWarpBlock;
                                        invisibleWarpBlock.transform.parent = this.transform;

                                        invisibleWarpBlock.SetPosition((int)(pos.x * TILE_SIZE), (int)(pos.y * TILE_SIZE));
                                    }
                                }
                                break;
                            }
                        }
                        break;

                        case (int)BlockType.BLOCKTYPE_DIAMOND:
                        {
                            switch(m_blocksLibrary[m_blocksMap[x,y]].BlockParam)
                            {
                                case (int)DiamondParam.RED_DIAMOND:
                                {
                                    if(m_classicModeLevel)
                                    {
                                        m_blocksLibrary[m_blocksMap[x,y]].BlockParam = (int)DiamondParam.BLUE_DIAMOND;
                                    }
                                    else
                                    {
                                        //convert blue to red diamond graphics
                                        TiledLayer animLayer = GetLayer(LayerType.Layer_Anim);
                                        switch(animLayer.GetTile(x, y))
                                        {
                                            case TILEINDEX_ORIGINAL_DIAMOND_BLUE:
                                            {
                                                animLayer.SetTile(x, y, FIXED_TILEINDEX_DIAMOND_RED);
                                            }
                                            break;

                                            case 4:
                                            {
                                                animLayer.SetTile(x, y, 6);
                                            }
                                            break;

                                            case 35:
                                            {
                                                animLayer.SetTile(x, y, 37);
                                            }
                                            break;

                                            case 36:
                                            {
                                                animLayer.SetTile(x, y, 38);
                                            }
                                            break;
                                        }

                                        m_redDiamondCount++;
                                        Debug.Log("Red diamond count = " + m_redDiamondCount);
                                    }
                                }
                                break;
                            }
                        }
                        break;
                    }
                }
            }
        }
        // !!! each grid contains four tiles
        m_redDiamondCount /= 4;
        Debug.Log("Red diamond count = " + m_redDiamondCount + " after setup blocks");
    }

    public void CollisionBlock(CollisionSpecs specs, Vector2 position, int param, CollisionBoxType cbox = CollisionBoxType.CBOX_CORE)
    {
        List<BlocksLibraryElement> blocks;

        if (specs == CollisionSpecs.COLLISION_TOP_WALL)
        {
            Rect checkNeighborRect = m_giana.GetCollisionBox();
            checkNeighborRect.x += (int)m_giana.GetPosition().x;
            checkNeighborRect.y += (int)m_giana.GetPosition().y;
            blocks = GetBlocksAt(position, true, checkNeighborRect);
        }
        else
        {
            blocks = GetBlocksAt(position, false, new Rect());
        }

        for(int i=0; i<blocks.Count; i++)
        {
            switch(specs)
            {
                case CollisionSpecs.COLLISION_BOTTOM_WALL:
                {   
                    switch(blocks[i].BlockType)
                    {
                        case (int)BlockType.BLOCKTYPE_CRUMBLING:
                        case (int)BlockType.BLOCKTYPE_CRUMBLING_SNOW:
                        {
                            if(!m_worldFrozen)
                            {
                                m_crumblingBridges[(uint)(blocks[i].x + blocks[i].y * m_gridWidth)].Collapse(param);
                            }
                        }
                        break;
                    }
                }
                break;

                case CollisionSpecs.COLLISION_COLLECTABLE:
                {
                    switch(blocks[i].BlockType)
                    {
                        // diamond
                        case (int)BlockType.BLOCKTYPE_DIAMOND:
                        {
                            m_diamondSoundCounter = !m_diamondSoundCounter;

                            RemoveBlock(new Rect(blocks[i].x, blocks[i].y, 2, 2), true);
                      

                            switch(blocks[i].BlockParam)
                            {
                                // standard diamond
                                case (int)DiamondParam.BLUE_DIAMOND:
                                {
				                    Managers.AudioPlayer.PlaySound(m_diamondSoundCounter ? "gem_1" : "gem_2");
                                    StartBlockEffectAnim("diamondeffect", "blue_diamond", new Vector2((blocks[i].x + 1) * TILE_SIZE, (blocks[i].y + 1) * TILE_SIZE));
                                    StartFlareEffect("flare", new Vector2(blocks[i].x * TILE_SIZE - 16, blocks[i].y * TILE_SIZE - 16));

                                    m_game.GetGameProgress().UpdateBlueDiamondCount(1);
                                    m_hudLayer.UpdateBlueDiamonds();
                                    m_hudLayer.UpdateLives();

                                    m_game.GetGameProgress().UpdateScore(50);
                                    m_hudLayer.UpdateScore();
                                }
                                break;

                                // big diamond red
                                case (int)DiamondParam.RED_DIAMOND:
                                {
                                    Managers.AudioPlayer.PlaySound("red_diamond");

                                    m_game.GetGameProgress().CollectRedDiamond(new Rect(blocks[i].x, blocks[i].y, 2, 2));

									m_redDiamonds++;
                                    
                                    if(m_exitFlag != null && m_redDiamonds >= m_redDiamondCount)
                                    {
                                        m_exitFlag.StartAnimation("perfect");
                                    }
                                    
                                    StartBlockEffectAnim("diamondredeffect", "red_diamond", new Vector2((blocks[i].x + 1) * TILE_SIZE, (blocks[i].y + 1) * TILE_SIZE));
                                    StartFlareEffect("flare", new Vector2(blocks[i].x * TILE_SIZE - 16, blocks[i].y * TILE_SIZE - 16));
                                    
                                    m_hudLayer.UpdateRedDiamonds();
                                }
                                break;
                            }
                        }
                        break;

                        // big diamond blue
                        case (int)BlockType.BLOCKTYPE_BIGDIAMOND:
                        {
                            m_diamondSoundCounter = !m_diamondSoundCounter;
                            Managers.AudioPlayer.PlaySound(m_diamondSoundCounter ? "gem_1" : "gem_2");

                            RemoveBlock(new Rect(blocks[i].x, blocks[i].y, 3, 3), true);

                            StartBlockEffectAnim("diamondeffect", "big_diamond", new Vector2((blocks[i].x + 1.5f) * TILE_SIZE, (blocks[i].y + 1.5f) * TILE_SIZE));
                            StartFlareEffect("flare", new Vector2(blocks[i].x * TILE_SIZE - 16 , blocks[i].y * TILE_SIZE - 16));
                            m_game.GetGameProgress().UpdateBlueDiamondCount(10);
                            m_hudLayer.UpdateBlueDiamonds();
                            m_hudLayer.UpdateLives();
                            m_game.GetGameProgress().UpdateScore(500);
                            m_hudLayer.UpdateScore();
						}
                        break;

                        case (int)BlockType.BLOCKTYPE_SPIKE:
                        {
                            if(cbox == CollisionBoxType.CBOX_CORE)
                            {
                                m_giana.DeadlyCollision(LevelObject.LETHAL_PARAM_NORMAL);
                            }
                        }
                        break;
                    }
                }
                break;

                case CollisionSpecs.COLLISION_TOP_WALL:
                {
                    switch(blocks[i].BlockType)
                    {
                        // ITEM block
                        case (int)BlockType.BLOCKTYPE_ITEM:
                        {
                            PopGameObjectAboveBlock(blocks[i], false);

                            switch(blocks[i].BlockParam)
                            {
                                // standard diamond
                                case (int)ItemParam.DIAMOND:
                                {
				                    Managers.AudioPlayer.PlaySound("stone_gem");
                                    RemoveBlock(new Rect(blocks[i].x, blocks[i].y, 3, 2), true);

                                    SetGridTile(new Rect(0, 3, 3, 2), new Vector2(blocks[i].x, blocks[i].y), true);

                                    StartBlockEffectAnim("blockeffect", "itemblock_diamond", new Vector2(blocks[i].x * TILE_SIZE, blocks[i].y * TILE_SIZE));

                                    m_game.GetGameProgress().UpdateBlueDiamondCount(1);
                                    m_hudLayer.UpdateBlueDiamonds();
                                    m_hudLayer.UpdateLives();
                                    m_game.GetGameProgress().UpdateScore(50);
                                    m_game.GetGameProgress().GetAchievementsManager().IncreaseDestroyedBlocksCount();
                                    m_hudLayer.UpdateScore();
						            
						        }
                                break;

                                // spawn ball
                                case (int)ItemParam.ITEM:
                                {
                                    RemoveBlock(new Rect(blocks[i].x, blocks[i].y, 3, 2), true);

                                    SetGridTile(new Rect(0, 3, 3, 2), new Vector2(blocks[i].x, blocks[i].y), true);
                                
                                    if(!m_giana.IsPunk())
                                    {
				                        Managers.AudioPlayer.PlaySound("stone_punk");
                                        StartBlockEffectAnim("blockeffect", "itemblock_item", new Vector2(blocks[i].x * TILE_SIZE, blocks[i].y * TILE_SIZE));
                                        PopBall(new Vector2(blocks[i].x, blocks[i].y));
						            }
                                    else
                                    {
				                        Managers.AudioPlayer.PlaySound("stone_gem");
                                        StartBlockEffectAnim("blockeffect", "itemblock_diamond_big", new Vector2(blocks[i].x * TILE_SIZE, blocks[i].y * TILE_SIZE));
                                        m_game.GetGameProgress().UpdateBlueDiamondCount(10);
                                        m_hudLayer.UpdateBlueDiamonds();
                                        m_hudLayer.UpdateLives();
                                        m_game.GetGameProgress().UpdateScore(500);
                                        m_hudLayer.UpdateScore();
						            }
                                }
                                break;
                            }
                        }
                        break;

                        case (int)BlockType.BLOCKTYPE_WALL:
                        {
                            switch(blocks[i].BlockParam)
                            {
                                // standard brick
                                case (int)WallParam.WALL_SINGLE:
                                {
                                    // punk or big giana?
                                    if(m_giana.IsPunk())
                                    {
                                        PopGameObjectAboveBlock(blocks[i], true);

                                        Managers.AudioPlayer.PlaySound("stone_destroyed");

                                        // destroy block

                                        RemoveBlock(new Rect(blocks[i].x, blocks[i].y, 3, 2), true);

                                        StartBlockEffectAnim("blockeffect", "wallblock_destroy", new Vector2(blocks[i].x * TILE_SIZE, blocks[i].y * TILE_SIZE));

                                        m_game.GetGameProgress().UpdateScore(10);
                                        m_game.GetGameProgress().GetAchievementsManager().IncreaseDestroyedBlocksCount();
                                        m_hudLayer.UpdateScore();
                                    }
                                }
                                break;


                                case (int)WallParam.WALL_ROCK:
                                {
                                    if(m_giana.IsPunk())
                                    {
                                        PopGameObjectAboveBlock(blocks[i], true);

                                        Managers.AudioPlayer.PlaySound("stone_destroyed");

                                        RemoveBlock(new Rect(blocks[i].x, blocks[i].y, 3, 2), true);

                                        StartBlockEffectAnim("blockeffect", "wallblock_destroy", new Vector2(blocks[i].x * TILE_SIZE, blocks[i].y * TILE_SIZE));

                                        // spawn rock
                                        GameObject prefabObject = (GameObject)Resources.Load("prefabs/rock", typeof(GameObject));
                                        if (prefabObject == null)
                                        {
                                            return;
                                        }

                                        GameObject newObject = (GameObject)GameObject.Instantiate(prefabObject);
                                        newObject.name = "RockTest";

                                        LevelObject levelObj = newObject.GetComponent<LevelObject>();
                                        newObject.transform.parent = this.transform;

                                        Vector2 pos = new Vector2(blocks[i].x * TILE_SIZE + 48, (blocks[i].y + 2) * TILE_SIZE);
                                        levelObj.SetPosition((int)pos.x, (int)pos.y);


                                        m_game.GetGameProgress().UpdateScore(10);
                                        m_game.GetGameProgress().GetAchievementsManager().IncreaseDestroyedBlocksCount();
                                        m_hudLayer.UpdateScore();
                                    }
                                }
                                break;
                                case (int)WallParam.WALL_DIAMOND:
                                case (int)WallParam.WALL_DIAMOND_BIG:
                                {
                                    PopGameObjectAboveBlock(blocks[i], false);
                                    Managers.AudioPlayer.PlaySound("stone_gem");
                                    m_diamondWallBlocks[(uint)(blocks[i].x + blocks[i].y * m_gridWidth)].Hit();

                                    m_game.GetGameProgress().UpdateBlueDiamondCount(1);
                                    m_hudLayer.UpdateBlueDiamonds();
                                    m_hudLayer.UpdateLives();
                                    m_game.GetGameProgress().UpdateScore(50);
                                    m_game.GetGameProgress().GetAchievementsManager().IncreaseDestroyedBlocksCount();
                                    m_hudLayer.UpdateScore();
                                }
                                break;

                                case (int)WallParam.WALL_WARP_TO_SECRET:
                                {
                                    Managers.AudioPlayer.PlaySound("stone_gem");
                                    m_invisibleWarpBlocks[(uint)(blocks[i].x + blocks[i].y * m_gridWidth)].Hit();

                                    m_transferToSecretLevel = Util.GetSystemTime();
                                    m_game.GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACHIEVEMENT_SECRET_AGENT);
                                }
                                break;
                            }
                        }
                        break;
                    }
                }
                break;
            }
        }
    }
	
    private List<BlocksLibraryElement> GetBlocksAt(Vector2 position, bool checkNeighborBlocks, Rect collisionBox)
    {
        List<BlocksLibraryElement> blocks = new List<BlocksLibraryElement>();

        int blockId = m_blocksMap[(int)(position.x / TILE_SIZE), (int)(position.y / TILE_SIZE)];
        if(blockId != BLOCK_NONE)
        {
            blocks.Add(m_blocksLibrary[blockId]);
        }

        if(checkNeighborBlocks && blocks.Count > 0)
        {
            if(blocks[0].BlockType == (int)BlockType.BLOCKTYPE_WALL || blocks[0].BlockType == (int)BlockType.BLOCKTYPE_ITEM)
            {
                int rightPos = (int)Mathf.Min(collisionBox.x + collisionBox.width, position.x+GIANA_TWO_BLOCK_HIT_RANGE);
                if(rightPos / TILE_SIZE != position.x / TILE_SIZE)
                {
                    int blockIdRight = m_blocksMap[rightPos / TILE_SIZE, (int)(position.y / TILE_SIZE)];
                    if(blockIdRight != BLOCK_NONE && blockIdRight != 0 && blockIdRight != blockId )
                    {
                        blocks.Add(m_blocksLibrary[blockIdRight]);
                    }
                }

                int leftPos = (int)Mathf.Max(collisionBox.x, position.x-GIANA_TWO_BLOCK_HIT_RANGE);
                if(leftPos / TILE_SIZE != position.x / TILE_SIZE)
                {
                    int blockIdLeft = m_blocksMap[leftPos / TILE_SIZE, (int)(position.y / TILE_SIZE)];
                    if(blockIdLeft != BLOCK_NONE && blockIdLeft != 0 && blockIdLeft != blockId )
                    {
                        blocks.Add(m_blocksLibrary[blockIdLeft]);
                    }
                }
            }
        }

        return blocks;
    }

    public void HideBlock(Rect rect)
    {
        int max_x = (int)Mathf.Min(rect.x + rect.width, m_collisionLayer.GetGridWidth());
        int max_y = (int)Mathf.Min(rect.y + rect.height, m_collisionLayer.GetGridHeight());

        for(int y = (int)rect.y; y < max_y; y++)
        {
            for(int x = (int)rect.x; x < max_x; x++)
            {
                if(m_collisionLayer.GetTile(x, y) != 0 && m_collisionLayer.GetTile(x, y) != 1)
                {
                    m_collisionLayer.SetTile(x, y, 1);
                }

                if(m_tileAnimLayer.GetTile(x,y) != 31)
                {
                    m_tileAnimLayer.SetTile(x,y, 31);
                }
            }
        } 
    }

    public void RemoveBlock(Rect rect, bool collision)
    {
        int max_x = (int)Mathf.Min(rect.x + rect.width, m_collisionLayer.GetGridWidth());
        int max_y = (int)Mathf.Min(rect.y + rect.height, m_collisionLayer.GetGridHeight());

        for(int y = (int)rect.y; y < max_y; y++)
        {
            for(int x = (int)rect.x; x < max_x; x++)
            {
                if(collision && m_collisionLayer.GetTile(x, y) != 1)
                {
                    m_collisionLayer.SetTile(x, y, 1);
                }

                if(m_tileAnimLayer.GetTile(x,y) != 31)
                {
                    m_tileAnimLayer.SetTile(x,y, 31);
                }
				
				m_blocksMap[x,y] = 0;

                if(collision) {
                    CollisionHandler.Instance.ClearCollision(x, y);
                }
            }
        } 
    }

    public bool IsSpriteOnScreen(GameObject spriteObject)
    {
        AnimSprite spr = spriteObject.GetComponent<AnimSprite>();
        if(spr == null)
        {
            return false;
        }
        return GetScreenRect().Overlaps(spr.GetAbsoluteDisplayRect());
    }

    public bool IsSpriteNearScreen(GameObject spriteObject, Vector2 screenExtension)
    {
        AnimSprite spr = spriteObject.GetComponent<AnimSprite>();
        if(spr == null)
        {
            return false;
        }

         AARect screenRect = GetScreenRect();

         screenRect.m_vMin.x -= screenExtension.x;
         screenRect.m_vMax.x += screenExtension.x;

         screenRect.m_vMin.y -= screenExtension.y;
         screenRect.m_vMax.y += screenExtension.y;

         return screenRect.Overlaps(spr.GetAbsoluteDisplayRect());
    }

    public bool IsHeroNear(Vector2 position)
    {
        float fX = position.x - m_giana.GetPosition().x;
        float fY = position.y - m_giana.GetPosition().y;
        float fLength = Mathf.Sqrt(fX*fX + fY*fY);

        return fLength < SOUND_DISTANCE;
    }

    #region Methods

    public void SetGridTileCollision(Rect tileRect, Vector2 gridPos, bool collidable)
    {
        for(int y = 0; y < tileRect.height; y++)
        {
            for(int x = 0; x < tileRect.width; x++)
            {
                int gridTileX = (int)gridPos.x + x;
                int gridTileY = (int)gridPos.y + y;
                
                if(collidable)
                {
                    for(int blockPixels_Y = 0; blockPixels_Y < TILE_SIZE; blockPixels_Y++)
                    {
                        for(int blockPixels_X = 0; blockPixels_X < TILE_SIZE; blockPixels_X++)
                        {
                            CollisionHandler.Instance.SetCollisionCollType32(gridTileX * TILE_SIZE + blockPixels_X, gridTileY * TILE_SIZE + blockPixels_Y, 33);
                        }
                    }
                }
            }
        }
    }

    public void SetGridTile(Rect tileRect, Vector2 gridPos, bool collidable)
    {
        TiledLayer gpLayer = GetLayer(LayerType.Layer_GP);

        int tilesPerRow = gpLayer.GetTextureWidth() / TILE_SIZE;

        for(int y = 0; y < tileRect.height; y++)
        {
            for(int x = 0; x < tileRect.width; x++)
            {
                int tile = (int)(y * tilesPerRow + x + tileRect.x + tileRect.y * tilesPerRow);
                
                int gridTileX = (int)(gridPos.x + x);
                int gridTileY = (int)(gridPos.y + y);
                
                m_collisionLayer.SetTile(gridTileX, gridTileY, tile);

                if(collidable)
                {
                    for(int blockPixels_Y = 0; blockPixels_Y < TILE_SIZE; blockPixels_Y++)
                    {
                        for(int blockPixels_X = 0; blockPixels_X < TILE_SIZE; blockPixels_X++)
                        {
                            CollisionHandler.Instance.SetCollisionCollType32(gridTileX * TILE_SIZE + blockPixels_X, gridTileY * TILE_SIZE + blockPixels_Y, 33);
                        }
                    }
                }
            }
        }
    }

    public void SetCollision(Rect rect, Vector2 pos, int collisionType)
    {
        for(int y=0; y<rect.height; y++)
        {
            for(int x=0; x<rect.width; x++)
            {
                int collX = (int)(pos.x + rect.x + x);
                int collY = (int)(pos.y + rect.y + y);
                CollisionHandler.Instance.SetCollisionCollType32(collX, collY, (byte)collisionType);
            }
        }
    }

    public void UpdateGridTile(Vector2 offset, Vector2 size, Vector2 gridPos)
    {
        for(int y = 0; y < size.y; y++)
        {
            for(int x = 0; x < size.x; x++)
            {
                int gridTileX = (int)(gridPos.x + x);
                int gridTileY = (int)(gridPos.y + y);
                
                int tile = m_collisionLayer.GetTile(gridTileX, gridTileY);
                tile += (int)(offset.x + (offset.y * TILE_SIZE));
                
                m_collisionLayer.SetTile(gridTileX, gridTileY, tile);
            }
        }
    }

    public void DestroyNormalWallBlockAt(Vector2 position)
    {
        List<BlocksLibraryElement> blocks = GetBlocksAt(position, false, new Rect());

        for(int i=0; i<blocks.Count; i++)
        {
            if(blocks[i].BlockType == (int)BlockType.BLOCKTYPE_WALL)
            {
                if(blocks[i].BlockParam == (int)WallParam.WALL_SINGLE)                
                {
                    int brickKey = blocks[i].x + m_gridWidth * blocks[i].y;
                    if(!m_brickDestroyTimer.ContainsKey(brickKey))
                    {
                        m_brickDestroyTimer[brickKey] = 200;
                        StartBlockEffectAnim( "blockanimations", "wallblock_destroy", new Vector2(blocks[i].x * TILE_SIZE, blocks[i].y * TILE_SIZE) );
                    }
                }
            }
        }
    }

    private void StartBlockEffectAnim(string effectName, string animName, Vector2 position)
    {
        if(effectName == "blockeffect")
        {
            effectName = "blockeffect_" + GetBlockEffectTexture();
        }

        string resourceName = "effects/" + effectName;
        GameObject prefabObject = (GameObject)Resources.Load(resourceName, typeof(GameObject));
        if(prefabObject == null)
        {
            return;
        }

        GameObject newObject = (GameObject)GameObject.Instantiate(prefabObject);
        newObject.name = "BlockEffect";

        LevelObject levelObj = newObject.GetComponent<LevelObject>();
        newObject.transform.parent = this.transform;

        levelObj.SetPosition((int)position.x, (int)position.y);
        levelObj.StartAnimation(animName, true);
    }

    public void TeleportToEntry(int entryId)
    {
        GameObject respawnObj = GetEntry(entryId);
        if(respawnObj != null)
        {
            m_giana.Respawn(respawnObj);
            m_cameraHook.CenterFocus();
        }
    }

    private void PopGameObjectAboveBlock(BlocksLibraryElement block, bool killEnemy)
    {
        int yPos = (Mathf.Max(0, block.y - 1)) * TILE_SIZE;
        int xMin = (Mathf.Max(0, block.x )) * TILE_SIZE;
        int xMax = xMin + TILE_SIZE;

        for(int i=0; i<m_enemies.Count; i++)
        {
            Rect enemyCollisionBox = m_enemies[i].GetCollisionBox();
            enemyCollisionBox.x += m_enemies[i].GetPosition().x;
            enemyCollisionBox.y += m_enemies[i].GetPosition().y;

            Rect blockRect = new Rect(xMin, yPos, xMax - xMin, 1);

            if(Util.RectsIntersect(enemyCollisionBox, blockRect))
            {
                m_enemies[i].Pop(killEnemy);
            }
        }
    }

    private void PopBall(Vector2 position)
    {
        GameObject prefabObject = (GameObject)Resources.Load("prefabs/ball", typeof(GameObject));
        if (prefabObject == null)
        {
            return;
        }

        GameObject newObject = (GameObject)GameObject.Instantiate(prefabObject);
        newObject.name = "ball";
        newObject.transform.parent = this.transform;

        LevelObject levelObj = newObject.GetComponent<LevelObject>();
        levelObj.SetPosition((int)(position.x * TILE_SIZE + 48), (int)position.y * TILE_SIZE);
        
        AddGameObject(levelObj);

    }

    private string GetBlockEffectTexture()
    {
        return m_levelSpecifier;
    }

    public Vector2 GetLevelPos()
    {
        return m_levelPos;
    }

    public void PickupBall(LevelObject gameObject)
    {
        RemoveGameObject(gameObject);
        if(!m_giana.IsPunk())
        {
            m_giana.StartTransition();
        }
    }

    public void AddGameObject(LevelObject levelObject)
    {
        m_gameObjects.Add(levelObject);
    }

    public void RemoveGameObject(LevelObject levelObject)
    {
        Destroy(levelObject.gameObject);
    }

    public void AddBalloonSign(TutorialSignBalloon balloon)
    {
        m_balloons.Add(balloon);
    }

    public void UpdateBullets(int delta)
    {
        for(int i = 0; i < m_bullets.Count; i++)
        {
            if(m_bullets[i] == null)
            {
                continue;
            }
            if(m_bullets[i].CheckHeroCollision(m_giana))
            {
                BulletHit(m_bullets[i], Bullet.HitTarget.HERO);
                m_giana.DeadlyCollision(5);
                return;
            }
            // collide with enemies
            for(int j = 0; j < m_enemies.Count; j++)
            {
                if(m_bullets[i].CheckEnemyCollision(m_enemies[j]))
                {
                    BulletHit(m_bullets[i], Bullet.HitTarget.ENEMY);
                    if((m_enemies[j].GetOtherFlags() & Enemy.ENEMY_FLAG_KILLABLE_BY_BULLET) == Enemy.ENEMY_FLAG_KILLABLE_BY_BULLET)
                    {
                        OnLevelEvent(LevelEvent.LEVEL_EVENT_ENEMY_KILLED_BY_BULLET);
                    }
                    m_enemies[j].SendMessage(Character.CHAR_MSG_DEAD, Character.CHAR_MSG_ATTACKED);
                    return;
                }
            }

            // collide with level
            Bullet.EnvironmentCollision envCol = m_bullets[i].CheckEnvironmentCollision();
            if(envCol != Bullet.EnvironmentCollision.NONE)
            {
                BulletHit(m_bullets[i],
                    envCol == Bullet.EnvironmentCollision.WATER_COLLISION ?
                        Bullet.HitTarget.WATER :
                        Bullet.HitTarget.ENVIRONMENT);
                return;
            }
        }
    }

    public override void BulletHit(Bullet bullet, Bullet.HitTarget target)
    {
        bullet.Hit(target);
        RemoveBullet(bullet);
    }

    public void AddBullet(Bullet bullet)
    {
        m_bullets.Add(bullet);
    }

    public void RemoveBullet(Bullet bullet)
    {
        m_bullets.Remove(bullet);
    }

    public void UpdateCamera(int delta)
    {
        if(!m_giana.IsAlive())
        {
            return;
        }

        int targetPosX = (int)m_cameraHook.GetPosition().x - (m_pixelScreenWidth>>1) - 8;
        int targetPosY = (int)m_cameraHook.GetPosition().y - (m_pixelScreenHeight>>1) - 50;

        targetPosX = Mathf.Max(targetPosX, 1);
        targetPosX = Mathf.Min(targetPosX, m_width - m_pixelScreenWidth);
        // clamping only to get correct horizon fading, the horizon is always clamped
        targetPosY = Mathf.Max(targetPosY, 1 );
        targetPosY = Mathf.Min(targetPosY, m_height - m_pixelScreenHeight);

        m_levelPos = new Vector2(targetPosX, targetPosY);

        transform.position = new Vector2(-(targetPosX + m_nLevelDebugOffsetX) * m_pixelScale - (m_aspectRatioOffset - 1), (targetPosY + m_nLevelDebugOffsetY) * m_pixelScale + m_levelOffsetY);

        m_Horizon.SetOffset( new Vector2((targetPosX + m_nLevelDebugOffsetX) * m_pixelScale - (m_aspectRatioOffset - 1), -(targetPosY + m_nLevelDebugOffsetY) * m_pixelScale + m_levelOffsetY + 0.5f) );
    }

    public void AddEnemy(Enemy enemy)
    {
        m_enemies.Add(enemy);
    }

    private void StartFlareEffect(string textureName, Vector2 position)
    {
        GameObject prefabObject = (GameObject)Resources.Load("prefabs/flare", typeof(GameObject));
        if(prefabObject == null)
        {
            return;
        }

        GameObject newObject = (GameObject)GameObject.Instantiate(prefabObject);
        newObject.name = "flare";
        newObject.transform.parent = this.transform;

        FlareEffect flare = newObject.GetComponent<FlareEffect>();
        flare.Init(1);

        position.x += TILE_SIZE * 2;
        position.y += TILE_SIZE * 2;
        flare.SetPosition(position);
    }

    public void FreezeWorld()
    {
        m_worldFrozen = true;
    }

    public void UnfreezeWorld()
    {
        m_worldFrozen = false;
    }

    public AARect GetScreenRect()
    {
        m_screenRect.m_vMin.x = m_levelPos.x;
        m_screenRect.m_vMin.y = m_levelPos.y;
        m_screenRect.m_vMax.x = m_levelPos.x + m_pixelScreenWidth;
        m_screenRect.m_vMax.y = m_levelPos.y + m_pixelScreenHeight;
        return m_screenRect;
    }

    protected virtual void OnLevelEvent(LevelEvent levelEvent)
    {
        switch (levelEvent)
        {
            case LevelEvent.LEVEL_EVENT_ENEMY_KILLED_BY_BULLET:
            {
                Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACHIEVEMENT_SHOOTER);
                m_giana.OnHeroEvent(Hero.HeroEvent.HERO_EVENT_ENEMY_KILLED);
            }
            break;
            default:
            {
                
            }
            break;
        }
    }

    public List<LevelObject> GetGameObjects()
    {
        return m_gameObjects;
    }

    // legacy Parsing functions, for story level
    static private string GetXmlProperty(XMLNode node, string name)
    {
        XMLNodeList properties = node.GetNodeList("properties>0>property");
        if(properties == null)
        {
            return null;
        }

        foreach (XMLNode property in properties)
        {
            string propertyName = property.GetValue("@name");
            if (propertyName == name) {
                return property.GetValue("@value");
            }
        }

        return null;
    }

    private void ParseForegroundLayerSprite(XMLNode node)
    {
        XMLNodeList gianaPropsNodeList = node.GetNodeList("map>0>gianaprops>0>foregroundlayersprite");
        if(gianaPropsNodeList == null)
        {
            return;
        }

        XMLNode foregroundSpriteNode = (XMLNode)gianaPropsNodeList[0];
        string spriteType = foregroundSpriteNode.GetValue("@type");
        string direction = foregroundSpriteNode.GetValue("@direction");
        string[] xyDirs = direction.Split(' ');
        float dirX = Convert.ToSingle(xyDirs[0], CultureInfo.InvariantCulture);
        float dirY = Convert.ToSingle(xyDirs[1], CultureInfo.InvariantCulture);
        Vector2 vDirection = new Vector2();
        vDirection.x = dirX;
        vDirection.y = dirY;


        GameObject fgLayerObj = new GameObject("ForegroundLayer");
        fgLayerObj.transform.parent = this.transform.parent;
        ForegroundLayerSprite fgLayer = fgLayerObj.AddComponent<ForegroundLayerSprite>();
        fgLayer.Create(spriteType, vDirection);
        m_fgLayerSprite = fgLayer;
    }

    private void ParseNoGadgetArea(XMLNode node)
    {
    }

    #endregion

    #region Enums

    protected enum LevelEvent
    {
        LEVEL_EVENT_ENEMY_KILLED_BY_BULLET,
    };

    #endregion

}
