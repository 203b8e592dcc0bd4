/*
 * Runs the in-game HUD as a single component. Create builds the host object, keeps it in a static
 * field for GetHudLayer and calls Init, which creates one font, five text strings with matching
 * icons from a shared texture, and four button sprites that start hidden, then fills the texts
 * through UpdateHUD. The Update* methods pull values from Game each time they are called, Update
 * makes the time text blink when little time is left, the Set*ButtonVisible methods show or hide
 * the buttons, and OnGUI draws a fullscreen toggle on the OSX player.
 */
using UnityEngine;

public class HudLayer : MonoBehaviour
{
	/// <summary>
	/// Each value indexes both m_strings and m_icons, and MAX_ELEMENTS is the count of five that
	/// sizes both arrays.
	/// </summary>
	private enum HudStringIndex
	{
		TIME_STRING = 0,
		BLUE_DIAMONDS_STRING,
		RED_DIAMONDS_STRING,
		LIVES_STRING,
		SCORE_STRING,
		MAX_ELEMENTS
	}
	private GlFontString[] m_strings = new GlFontString[(int)HudStringIndex.MAX_ELEMENTS];
	private UIDisplayObject[] m_icons = new UIDisplayObject[(int)HudStringIndex.MAX_ELEMENTS];
	private GlFont m_font;
	private int m_timer;
	private UIDisplayObject m_oFireSprite;
	private UIDisplayObject m_oSodaSprite;
	private UIDisplayObject m_oGumSprite;
	private UIDisplayObject m_oPauseSprite;
	/// <summary>
	/// Holds the most recently created HUD; a second Create replaces it.
	/// </summary>
	private static HudLayer s_oHudLayer = null;

	public static	HudLayer	Create()
	{
		GameObject pObj = new GameObject("HudLayer");
		s_oHudLayer = (HudLayer)pObj.AddComponent(typeof(HudLayer));
		// Init runs before the HUD is returned, so callers get it with every string and sprite
		// already created.
		s_oHudLayer.Init();
		return s_oHudLayer;
	}
	
	public static	HudLayer	GetHudLayer()
	{
		return s_oHudLayer;
	}

	public void Init()
	{
		// Textures for the fullscreen button that OnGUI draws.
		btnTexture_on  = (Texture) Resources.Load("dpad/full_screen_down",typeof(Texture));
		btnTexture_off = (Texture) Resources.Load("dpad/full_screen_up",typeof(Texture));

		// One font is shared by all five strings.
		m_font = GlFont.Create("medium");
		m_font.Init("medium");
		m_font.transform.parent = gameObject.transform;
		
		// All strings share one row; each has its own x, and both coordinates are multiplied by
		// the GfxManager scale modifiers.
		int yPos = 2;
		m_strings[(int)HudStringIndex.TIME_STRING] = GlFontString.Create();
		m_strings[(int)HudStringIndex.TIME_STRING].Init(m_font);
		m_strings[(int)HudStringIndex.TIME_STRING].transform.parent = gameObject.transform;
		m_strings[(int)HudStringIndex.TIME_STRING].SetPosition(new Vector2(60.0f*GfxManager.VISUAL_SCALE_MODIFIER_X,(yPos)*GfxManager.VISUAL_SCALE_MODIFIER_Y),GfxManager.ZPOS_HUD);

		m_strings[(int)HudStringIndex.BLUE_DIAMONDS_STRING] = GlFontString.Create();
		m_strings[(int)HudStringIndex.BLUE_DIAMONDS_STRING].Init(m_font);
		m_strings[(int)HudStringIndex.BLUE_DIAMONDS_STRING].transform.parent = gameObject.transform;
		m_strings[(int)HudStringIndex.BLUE_DIAMONDS_STRING].SetPosition(new Vector2(125.0f*GfxManager.VISUAL_SCALE_MODIFIER_X,(yPos)*GfxManager.VISUAL_SCALE_MODIFIER_Y),GfxManager.ZPOS_HUD);

		m_strings[(int)HudStringIndex.RED_DIAMONDS_STRING] = GlFontString.Create();
		m_strings[(int)HudStringIndex.RED_DIAMONDS_STRING].Init(m_font);
		m_strings[(int)HudStringIndex.RED_DIAMONDS_STRING].transform.parent = gameObject.transform;
		m_strings[(int)HudStringIndex.RED_DIAMONDS_STRING].SetPosition(new Vector2(210.0f*GfxManager.VISUAL_SCALE_MODIFIER_X,(yPos)*GfxManager.VISUAL_SCALE_MODIFIER_Y),GfxManager.ZPOS_HUD);

		m_strings[(int)HudStringIndex.LIVES_STRING] = GlFontString.Create();
		m_strings[(int)HudStringIndex.LIVES_STRING].Init(m_font);
		// The lives text starts empty until UpdateHUD fills it at the end of Init.
		m_strings[(int)HudStringIndex.LIVES_STRING].SetText("");
		m_strings[(int)HudStringIndex.LIVES_STRING].transform.parent = gameObject.transform;
		m_strings[(int)HudStringIndex.LIVES_STRING].SetPosition(new Vector2(320.0f*GfxManager.VISUAL_SCALE_MODIFIER_X,(yPos)*GfxManager.VISUAL_SCALE_MODIFIER_Y),GfxManager.ZPOS_HUD);

		m_strings[(int)HudStringIndex.SCORE_STRING] = GlFontString.Create();
		m_strings[(int)HudStringIndex.SCORE_STRING].Init(m_font);
		m_strings[(int)HudStringIndex.SCORE_STRING].transform.parent = gameObject.transform;
		m_strings[(int)HudStringIndex.SCORE_STRING].SetPosition(new Vector2(400.0f*GfxManager.VISUAL_SCALE_MODIFIER_X,(yPos)*GfxManager.VISUAL_SCALE_MODIFIER_Y),GfxManager.ZPOS_HUD);

		m_icons[(int)HudStringIndex.TIME_STRING] = UIDisplayObject.Create("hud_time_icon",0,0,GfxManager.ZPOS_HUD,"hud/hud",""); 
		// Every icon uses a different Rect region of the same "hud/hud" texture.
		m_icons[(int)HudStringIndex.TIME_STRING].SetUVCoords(new Rect(0,30,30,30));
		// Icons are given a negated y, unlike the positive y passed to the strings' SetPosition.
		m_icons[(int)HudStringIndex.TIME_STRING].SetPosition((int)(40 * GfxManager.VISUAL_SCALE_MODIFIER_X), -(int)(5*GfxManager.VISUAL_SCALE_MODIFIER_Y));
		m_icons[(int)HudStringIndex.TIME_STRING].transform.parent = gameObject.transform;

		m_icons[(int)HudStringIndex.BLUE_DIAMONDS_STRING] = UIDisplayObject.Create("hud_diamonds_icon",0,0,GfxManager.ZPOS_HUD,"hud/hud",""); 
		m_icons[(int)HudStringIndex.BLUE_DIAMONDS_STRING].SetUVCoords(new Rect(30,28,28,28));
		m_icons[(int)HudStringIndex.BLUE_DIAMONDS_STRING].SetPosition((int)(106 * GfxManager.VISUAL_SCALE_MODIFIER_X), -(int)(6*GfxManager.VISUAL_SCALE_MODIFIER_Y));
		m_icons[(int)HudStringIndex.BLUE_DIAMONDS_STRING].transform.parent = gameObject.transform;

		m_icons[(int)HudStringIndex.RED_DIAMONDS_STRING] = UIDisplayObject.Create("hud_red_diamonds_icon",0,0,GfxManager.ZPOS_HUD,"hud/hud",""); 
		m_icons[(int)HudStringIndex.RED_DIAMONDS_STRING].SetUVCoords(new Rect(58,28,28,28));
		m_icons[(int)HudStringIndex.RED_DIAMONDS_STRING].SetPosition((int)(191 * GfxManager.VISUAL_SCALE_MODIFIER_X), -(int)(6*GfxManager.VISUAL_SCALE_MODIFIER_Y));
		m_icons[(int)HudStringIndex.RED_DIAMONDS_STRING].transform.parent = gameObject.transform;

		m_icons[(int)HudStringIndex.LIVES_STRING] = UIDisplayObject.Create("hud_lives_icon",0,0,GfxManager.ZPOS_HUD,"hud/hud",""); 
		m_icons[(int)HudStringIndex.LIVES_STRING].SetUVCoords(new Rect(86,48,40,48));
		m_icons[(int)HudStringIndex.LIVES_STRING].SetPosition((int)(294 * GfxManager.VISUAL_SCALE_MODIFIER_X), -(int)(0*GfxManager.VISUAL_SCALE_MODIFIER_Y));
		m_icons[(int)HudStringIndex.LIVES_STRING].transform.parent = gameObject.transform;

		m_icons[(int)HudStringIndex.SCORE_STRING] = UIDisplayObject.Create("hud_score_icon",0,0,GfxManager.ZPOS_HUD,"hud/hud",""); 
		m_icons[(int)HudStringIndex.SCORE_STRING].SetUVCoords(new Rect(126,24,44,24));
		m_icons[(int)HudStringIndex.SCORE_STRING].SetPosition((int)(376 * GfxManager.VISUAL_SCALE_MODIFIER_X),-(int)(7*GfxManager.VISUAL_SCALE_MODIFIER_Y));
		m_icons[(int)HudStringIndex.SCORE_STRING].transform.parent = gameObject.transform;
	
		// The four button sprites start hidden and only become visible through the
		// Set*ButtonVisible methods.
		m_oFireSprite = UIDisplayObject.Create("DPadFire",0,0,GfxManager.ZPOS_HUD,"dpad/button_b",""); 
		m_oFireSprite.SetUIVisible(false);
		m_oFireSprite.transform.parent = gameObject.transform;
		int fireSodaXPos = 768;
		int fireYPos = 576;
		// The fire and soda buttons share one x from GetScaledXPos; y values are negated and not
		// scaled.
		int fireSodaX = UserInterface.GetScaledXPos(fireSodaXPos);
		m_oFireSprite.SetPosition(fireSodaX, -fireYPos);
		
		int gumXPos = 896;
		int gumX = UserInterface.GetScaledXPos(gumXPos);

		m_oGumSprite = UIDisplayObject.Create("DPadGum",0,0,GfxManager.ZPOS_HUD,"dpad/button_gum",""); 
		m_oGumSprite.SetUIVisible(false);
		m_oGumSprite.transform.parent = gameObject.transform;
		m_oGumSprite.SetPosition(gumX, -48);  

		m_oSodaSprite = UIDisplayObject.Create("DPadSoda",0,0,GfxManager.ZPOS_HUD,"dpad/button_soda",""); 
		m_oSodaSprite.SetUIVisible(false);
		m_oSodaSprite.transform.parent = gameObject.transform;
		m_oSodaSprite.SetPosition(fireSodaX, -48);

		m_oPauseSprite = UIDisplayObject.Create("DPadPause",0,0,GfxManager.ZPOS_HUD,"dpad/button_pause",""); 
		m_oPauseSprite.SetUIVisible(false);
		m_oPauseSprite.transform.parent = gameObject.transform;
		m_oPauseSprite.SetPosition(UserInterface.GetScaledXPos(8), -8);

		UpdateHUD();
	}
	
	private void Update()
	{
		int delta = (int)(Time.deltaTime * 1000.0f);
		// m_timer counts milliseconds and is reset only by UpdateTime.
		m_timer += delta;

		// With 20 seconds or less left, the time text is red for the first 500 ms after each reset
		// in UpdateTime and white afterwards: 300 ms after a reset it is red, at 600 ms it is
		// white. Above 20 seconds the colour is left as it is.
		if(Game.GetGame().GetCurrentLevel().m_time <= 20)
		{
			if(m_timer <= 500)
			{
				m_strings[(int)HudStringIndex.TIME_STRING].SetColor(1.0f,0.0f,0.0f,1.0f);
			}
			else
			{
				m_strings[(int)HudStringIndex.TIME_STRING].SetColor(1.0f,1.0f,1.0f,1.0f);
			}
		}
	}
	
	/// <summary>
	/// Refreshes every text from the current game state; Init calls it once, and the methods it
	/// calls can also be called one at a time when a single value changes.
	/// </summary>
	public void UpdateHUD()
	{
		UpdateTime();
		UpdateBlueDiamonds();
		UpdateRedDiamonds();
		UpdateScore();
		UpdateLives();
	}
	
	public void UpdateTime()
	{
		int currentSeconds = Game.GetGame().GetCurrentLevel().m_time;
		m_strings[(int)HudStringIndex.TIME_STRING].SetText(System.Convert.ToString(currentSeconds));
		// Resetting m_timer here starts a new red phase each time the time text is refreshed near
		// the end.
		if(currentSeconds <= 20)
		{
			m_timer = 0;
		}
	}
	
	public void UpdateScore()
	{
		m_strings[(int)HudStringIndex.SCORE_STRING].SetText(System.Convert.ToString(Game.GetGame().GetGameProgress().GetScore()));
	}
	
	public void UpdateRedDiamonds()
	{
		// Shows collected over total, for example "3 / 10".
		m_strings[(int)HudStringIndex.RED_DIAMONDS_STRING].SetText(System.Convert.ToString(Game.GetGame().GetCurrentLevel().m_redDiamonds) + " / " + System.Convert.ToString(Game.GetGame().GetCurrentLevel().m_redDiamondCount));
	}
	
	public void UpdateBlueDiamonds()
	{
		m_strings[(int)HudStringIndex.BLUE_DIAMONDS_STRING].SetText(System.Convert.ToString(Game.GetGame().GetGameProgress().GetBlueDiamondsCount()));
	}
	
	public void UpdateLives()
	{
		// Shows the count after a prefix, for example "x 3".
		m_strings[(int)HudStringIndex.LIVES_STRING].SetText("x " + System.Convert.ToString(Game.GetGame().GetGameProgress().GetLives()));
	}
		
	
	public void SetFireButtonVisible(bool bVisible)
	{
		m_oFireSprite.SetUIVisible(bVisible);
	}
	
	public void SetSodaButtonVisible(bool bVisible)
	{
		m_oSodaSprite.SetUIVisible(bVisible);
	}
	
	public void SetGumButtonVisible(bool bVisible)
	{
		m_oGumSprite.SetUIVisible(bVisible);
	}
	
	public void SetPauseButtonVisible(bool bVisible)
	{
		m_oPauseSprite.SetUIVisible(bVisible);
	}	
	
	public Texture btnTexture_on;
    public Texture btnTexture_off;

	/// <summary>
	/// The button appears only on the OSX player: a 50-by-50 button at (10, 10) whose texture shows
	/// the current mode, and a click switches Screen.fullScreen.
	/// </summary>
	public void OnGUI()
    {
	if (Application.platform == RuntimePlatform.OSXPlayer)
	{
		if (Screen.fullScreen) {
            if (GUI.Button(new Rect(10, 10, 50, 50), btnTexture_on, GUIStyle.none)) 
                Screen.fullScreen = false;
        } else {
            if (GUI.Button(new Rect(10, 10, 50, 50), btnTexture_off, GUIStyle.none)) 
                Screen.fullScreen = true;
        }
	}
    }
}
