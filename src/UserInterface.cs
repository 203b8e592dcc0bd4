/*
 * Runs the screen flow: one UIScreen is alive at a time, and a switch goes through a timed fade
 * drawn by a full-screen fader sprite, with music volume faded alongside for some screens.
 * SetScreen only records the target and starts a fade out. Each frame, UpdateTimed advances the
 * fade; UpdateScreenChanges swaps screens once no fade is running and then starts a fade in.
 * Touches are remapped horizontally into the 1024-wide layout and forwarded only while no fade
 * runs.
 */
using UnityEngine;

public class UserInterface : MonoBehaviour
{
	//Enum with the different screenIds:

	public enum eScreens
	{
		SCREEN_NONE = 0,
		SCREEN_NO_INTERFACE,
		SCREEN_MAINMENU,
		SCREEN_LOADING,
		SCREEN_OPTIONS,
		SCREEN_HELP,
		SCREEN_CREDITS,
		SCREEN_STARTUP,
		SCREEN_GAME_OVER,
		SCREEN_LEVEL_START,
		SCREEN_LEVEL_SUMMARY,
		SCREEN_PAUSE,
		SCREEN_STORE,
		SCREEN_PROFILE,
		SCREEN_PLAY,
		SCREEN_PLAY_RETRO,
		SCREEN_UPGRADE,
		SCREEN_OPENFEINT_APPROVAL,
	}
	
	public enum eFadeState
	{
		FADE_NONE = 0,
		FADE_IN,
		FADE_OUT
	}
	//private variables:

	
	private eScreens	  	m_screenId;	        //The current screen
	private eScreens	 	m_nextScreenId; 	//The screen to go to
	private eScreens	 	m_prevScreenId; 	//Previous screen
	private UIScreen	  	m_screen;	        //Reference to the current screen object

	/// <summary>
	/// Both touch forwarding and screen swaps wait for FADE_NONE.
	/// </summary>
	private eFadeState		m_fadeState;
	private int				m_fadeTimer;
	private uint			m_fadeDuration;
	private float			m_fadeDiff;			// Fade time over 0.0f - 1.0f
	private float			m_fadeAlpha;		// Fade time from 1.0f - 0.0f
	private Sprite 			m_oFadeSprite;

	/// <summary>
	/// m_onCrossFade runs once per swap, after the old screen is released; m_onCrossFadeEnd runs
	/// when the following fade in completes.
	/// </summary>
	private ONCROSSFADE		m_onCrossFade;
	private ONCROSSFADEEND	m_onCrossFadeEnd;

	private float			m_masterVolume;

	private static string	s_languagePrefix;	// e.g. 'de' or 'en'

	// Target width/height:
	public static int TARGET_SCREEN_WIDTH	= 1024;
	public static int TARGET_SCREEN_HEIGHT	= 768;

	// Target aspect ratio (width/height):
	public static float ASPECT_RATIO		= 1024.0f / 768.0f;

	public static UserInterface Create()
	{
		GameObject oUserInterfaceObject = new GameObject("UserInterface");
		
		return (UserInterface)oUserInterfaceObject.AddComponent(typeof(UserInterface));
	}

	public void Init()
	{
		m_screenId 			= eScreens.SCREEN_NONE;
		m_prevScreenId		= eScreens.SCREEN_NONE;
		m_nextScreenId 		= eScreens.SCREEN_NONE;

		m_fadeState			= eFadeState.FADE_NONE;
		m_fadeTimer			= 0;
		m_fadeAlpha			= 0.0f;
		m_fadeDiff			= 0.0f;
		m_fadeDuration		= 0;

		m_onCrossFade		= null;
		m_onCrossFadeEnd	= null;

		m_masterVolume		= 1.0f;

		// Load default language:
		SetLanguagePrefix( "de" );

		//setup fade sprite
		Material material = new Material(Shader.Find("2D Art for iPhone Color"));
		material.mainTexture = Resources.Load("common_interface/fade",typeof(Texture)) as Texture;
		
		int width = material.mainTexture.width;
		int height = material.mainTexture.height;
		
		m_oFadeSprite = Sprite.Create("ScreenFader", new Vector3(-1.0f, 1,-1.9f));
		m_oFadeSprite.Setup(4, 2,  new Vector2(0,height), new Vector2(width, height), material);
		m_oFadeSprite.SetAnchor(SpriteRoot.ANCHOR_METHOD.UPPER_LEFT);

		// Parenting ties the fader's lifetime to this object.
		m_oFadeSprite.transform.parent = transform;
	}

	public void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition)
	{
		// Only x is remapped; y passes through unchanged. On a 1136x640 display the layout width
		// is 1363 and the offset 169, so x 512 becomes 512*1.331-169, about 512.
		int nPixelScreenWidth = GetPixelScreenWidth();
		float fScaleFactor = (float)nPixelScreenWidth / TARGET_SCREEN_WIDTH;

		int offset = (nPixelScreenWidth - TARGET_SCREEN_WIDTH) / 2;
		position.x = position.x * fScaleFactor - offset;
		lastPosition.x = lastPosition.x * fScaleFactor - offset;

		if(m_screen != null && m_fadeState == eFadeState.FADE_NONE)
		{
			m_screen.IncomingTouchEvent(touchEvent, position, lastPosition);
		}
	}

	public void SetScreen(eScreens screenId, ONCROSSFADE onCrossFade, ONCROSSFADEEND onCrossFadeEnd, bool skipFadeOut)
	{
		m_nextScreenId = screenId;

		// With skipping, the fade out is marked as already complete (diff and alpha at 1), so the
		// next UpdateFade ends it and the swap follows in the same tick. Without a current screen
		// and without skipping, the fade state is left alone, so from FADE_NONE the swap happens
		// without a fade out.
		if(skipFadeOut)
		{
			SetFadeState(eFadeState.FADE_OUT);
			m_fadeDiff = 1.0f;
			m_fadeAlpha = 1.0f;
		}
		else if(m_screenId != eScreens.SCREEN_NONE)
		{
			SetFadeState(eFadeState.FADE_OUT);
		}

		// Callbacks are replaced on every call, with null from the shorter overloads.
		m_onCrossFade = onCrossFade;
		m_onCrossFadeEnd = onCrossFadeEnd;
	}

	public void SetScreen(eScreens screenId, ONCROSSFADE onCrossFade, ONCROSSFADEEND onCrossFadeEnd)
	{
		SetScreen ( screenId, onCrossFade, onCrossFadeEnd, false );
	}

	public void SetScreen(eScreens screenId)
	{
		SetScreen ( screenId, null, null, false );
	}
	
	private void SetFadeState(eFadeState fadeState)
	{
		m_fadeState = fadeState;

		m_fadeTimer = 0;
		// Every fade runs 500 timer units; FADE_OUT and FADE_NONE start the alpha at 0, and
		// FADE_IN starts it at 1.
		m_fadeDuration = 500;

		m_fadeDiff = 0;

		if(fadeState == eFadeState.FADE_IN)
		{
			m_fadeAlpha = 1;
		}
		else
		{
			m_fadeAlpha = 0;
		}
	}
	
	public void UpdateScreenChanges()
	{
		if(m_nextScreenId != eScreens.SCREEN_NONE && m_fadeState == eFadeState.FADE_NONE)
		{
			ReleaseScreen();

			// Prepare volume for fade:

			if(HasVolumeFadeOut())
			{
				// Music was faded to 0 during the fade out, so the track is stopped and the volume
				// is set back to m_masterVolume for whatever plays next.
				Managers.AudioPlayer.StopTrack();
				Managers.AudioPlayer.SetMasterVolume(m_masterVolume);
			}

			if(m_onCrossFade != null)
				m_onCrossFade();
			
			// Each case releases again before creating, which does nothing after the release
			// above. SCREEN_NO_INTERFACE and SCREEN_STORE create nothing, so m_screen stays null.
			switch(m_nextScreenId)
			{
			  	case eScreens.SCREEN_NO_INTERFACE:
			  	{
					break;
			  	}
			  	case eScreens.SCREEN_MAINMENU:
			  	{
					if(Managers.AudioPlayer.GetStreamedName() != "music_menu")
						Managers.AudioPlayer.PlayTrack("music_menu");
					
					ReleaseScreen();
					m_screen = MainMenuScreen.Create();
					m_screen.transform.parent = transform;
					m_screen.Init();
					break;
			  	}
			  	case eScreens.SCREEN_LOADING:
				{
					Managers.AudioPlayer.StopTrack();
					ReleaseScreen();
					m_screen = LoadingScreen.Create();
					m_screen.transform.parent = transform;
					m_screen.Init();
					break;
				}
				case eScreens.SCREEN_OPTIONS:
				{
					ReleaseScreen();					
					m_screen = OptionsScreen.Create();
					m_screen.transform.parent = transform;
					m_screen.Init();
					break;
				}
				case eScreens.SCREEN_HELP:
				{
					ReleaseScreen();					
					m_screen = HelpScreen.Create();
					m_screen.transform.parent = transform;
					m_screen.Init();
					break;
				}
			  	case eScreens.SCREEN_CREDITS:
			  	{
					ReleaseScreen();					
					m_screen = CreditsScreen.Create();
					m_screen.transform.parent = transform;
					m_screen.Init();
					break;
			  	}
				case eScreens.SCREEN_STARTUP:
				{
					ReleaseScreen();					
					m_screen = StartupScreen.Create();
					m_screen.transform.parent = transform;
					m_screen.Init();
					break;
				}
				
				case eScreens.SCREEN_GAME_OVER:
				{
					Managers.AudioPlayer.PlayTrack("music_22", false);

					Game.GetGame().GetGameProgress().GetAchievementsManager().SetHasBeenGameOver(true);
					
					ReleaseScreen();					
					m_screen = GameOverScreen.Create();
					m_screen.transform.parent = transform;
					m_screen.Init();
					break;
				}
				case eScreens.SCREEN_LEVEL_START:
				{
					Managers.AudioPlayer.PlayTrack("music_21", false);

					ReleaseScreen();					
					m_screen = LevelStartScreen.Create();
					m_screen.transform.parent = transform;
					m_screen.Init();
					break;
				}
				case eScreens.SCREEN_LEVEL_SUMMARY:
				{
					Managers.AudioPlayer.PlayTrack("music_23", false);
					
					ReleaseScreen();					
					m_screen = LevelSummaryScreen.Create();
					m_screen.transform.parent = transform;
					m_screen.Init();
				  	break;
				}
				case eScreens.SCREEN_PAUSE:
				{
				  	ReleaseScreen();					
					m_screen = PauseScreen.Create();
					m_screen.transform.parent = transform;
					m_screen.Init();
					break;
				}
			    case eScreens.SCREEN_STORE:
			    {
					break;
			    }
				case eScreens.SCREEN_PROFILE:
				{
					ReleaseScreen();					
					m_screen = ProfileScreen.Create();					
					m_screen.transform.parent = transform;
					m_screen.Init();
					break;
				}
		      	case eScreens.SCREEN_PLAY:
		      	{
					ReleaseScreen();					
					m_screen = PlayScreen.Create();
					m_screen.transform.parent = transform;
					m_screen.Init();
					break;
		      	}
		      	// Reuses PlayScreen and switches it with GoToPlayRetroScreen after Init; the cast
		      	// matches the object just created.
		      	case eScreens.SCREEN_PLAY_RETRO:
		      	{
					if(Managers.AudioPlayer.GetStreamedName() != "music_menu")
						Managers.AudioPlayer.PlayTrack("music_menu");
					
					ReleaseScreen();					
					m_screen = PlayScreen.Create();
					m_screen.transform.parent = transform;
					m_screen.Init();
					((PlayScreen)m_screen).GoToPlayRetroScreen();
					break;
		      	}
			}
			
			// The ids shift only after the new screen exists; HasVolumeFadeIn reads the new
			// current and previous ids during the fade in.
			m_prevScreenId = m_screenId;
			m_screenId = m_nextScreenId;
			m_nextScreenId = eScreens.SCREEN_NONE;
			
			SetFadeState(eFadeState.FADE_IN);
		}
	}
	
	// Update is called once per frame
	public void Update()
	{
		// Frame time is truncated to whole milliseconds and passed to the screen; UpdateFade steps
		// its own timer by 16 per call.
		int delta = (int)(Time.deltaTime * 1000f);
		UpdateTimed(delta);
	}

	public void UpdateTimed(int delta)
	{
		// The fade advances first, so a fade that completes this tick lets UpdateScreenChanges
		// swap in the same tick; the screen's update is then told whether no fade is running.
		if(m_fadeState != eFadeState.FADE_NONE)
		{
			UpdateFade(delta);
		}

		UpdateScreenChanges();
		
		if(m_screen != null)
		{
			m_screen.UpdateTimed(delta, m_fadeState == eFadeState.FADE_NONE);
		}
		
		// The fader is drawn mid grey at m_fadeAlpha and hidden only at exactly 0.
		if(m_fadeAlpha != 0)
		{
			m_oFadeSprite.gameObject.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, m_fadeAlpha);
			m_oFadeSprite.Hide(false);
		}
		else
		{
			m_oFadeSprite.Hide(true);
		}
	}
	
	public void UpdateFade(int delta)
	{
		// Completion is handled on the call after diff reaches 1. At 16 per call over 500, call 31
		// gives 496/500=0.992, call 32 clamps to 1, and call 33 clears the state.
		if(m_fadeDiff >= 1.0f)
		{
			if(m_fadeState == eFadeState.FADE_IN)
			{
				m_fadeState = eFadeState.FADE_NONE;

				if(HasVolumeFadeIn())
				{
					Managers.AudioPlayer.SetMasterVolume(m_masterVolume);
				}

				if(m_onCrossFadeEnd != null)
					m_onCrossFadeEnd();
			}
			else
			{
				// Returning to FADE_NONE lets UpdateScreenChanges do the pending swap; volume is
				// held at 0 when the target fades music out.
				m_fadeState = eFadeState.FADE_NONE;

				if(HasVolumeFadeOut())
				{
					Managers.AudioPlayer.SetMasterVolume(0.0f);
				}
			}

			return;
		}
		
		m_fadeTimer += 16;
		if((float)m_fadeTimer / m_fadeDuration < 1.0f)
		{
			m_fadeDiff = (float)m_fadeTimer /m_fadeDuration;
		}
		else
		{
			m_fadeDiff = 1.0f;
		}
		
		switch(m_fadeState)
		{
		case eFadeState.FADE_IN:
			m_fadeAlpha = 1 - m_fadeDiff;
			break;
			
		case eFadeState.FADE_OUT:
			m_fadeAlpha = m_fadeDiff;
			break;
		}
		
		// Volume is the inverse of the fader's darkness; with master 1 and alpha 0.25, volume is
		// 0.75.
		float newVolume = (1 - m_fadeAlpha) * m_masterVolume;

		switch(m_fadeState)
		{
		case eFadeState.FADE_IN:
			if(HasVolumeFadeIn())
			{
				// Fading in:
				Managers.AudioPlayer.SetMasterVolume(newVolume);
			}

			break;

		case eFadeState.FADE_OUT:
			if(HasVolumeFadeOut())
			{
				// Fading out:
				Managers.AudioPlayer.SetMasterVolume(newVolume);
			}

			break;
		}
	}
	
	public void ReleaseScreen()
	{
		if(m_screen != null)
		{
			m_screen.Release();
			m_screen = null;
		}
	}

	public static void SetLanguagePrefix(string languagePrefix)
	{
		s_languagePrefix = languagePrefix;
	}

	public static string GetLanguagePrefix()
	{
		return s_languagePrefix;
	}

	public static string ResourcesPathPrefix()
	{
		return (s_languagePrefix + "_");
	}
	
	public static UserInterface GetGui()
	{
		// Relies on the object name that Create assigns.
		return (UserInterface)GameObject.Find("UserInterface").GetComponent("UserInterface");
	}
	
	public eFadeState GetFadeState()
	{
		return m_fadeState;
	}

	public bool LoadingAnimationCompleted()
	{
		// The cast is guarded by the current id; any other screen reports false.
		if(m_screenId == eScreens.SCREEN_LOADING && m_screen != null)
		{
			LoadingScreen screen = (LoadingScreen)m_screen;
			return screen.AnimationCompleted();
		}
		
		return false;
	}
	
	public eScreens GetCurrentScreenId()
	{
		return m_screenId;
	}

	public static int GetScaledXPos(int nX)
	{
		int nPixelScreenWidth = GetPixelScreenWidth();
		float fScaleFactor = (float)nPixelScreenWidth / TARGET_SCREEN_WIDTH;
		int offset = (nPixelScreenWidth - TARGET_SCREEN_WIDTH) / 2;
		return (int)(-offset + nX * fScaleFactor);
	}

	/// <summary>
	/// Width of the 4:3 layout stretched to the display's aspect, in layout units. A 1024x768
	/// display gives 1024. For 1136x640: 640*1.333=853.3, then 1136/853.3=1.331, then 1.331*1024
	/// gives 1363.
	/// </summary>
	public static int GetPixelScreenWidth()
	{
		int pixelWidth = Screen.width;
		int pixelHeight = Screen.height;
		float relativeHeight = pixelHeight * ASPECT_RATIO;
		relativeHeight = pixelWidth / relativeHeight;

		int adjustedWidth = (int)(relativeHeight * TARGET_SCREEN_WIDTH);

		return adjustedWidth;
	}

	/// <summary>
	/// Judged for the screen just swapped in: the main menu only when arriving from loading or
	/// startup, and game over, level start and level summary always.
	/// </summary>
	private bool HasVolumeFadeIn()
	{
		bool result = false;

		switch(m_screenId)
		{
			case eScreens.SCREEN_MAINMENU:
				result = (m_prevScreenId == eScreens.SCREEN_LOADING || m_prevScreenId == eScreens.SCREEN_STARTUP);
				break;

			case eScreens.SCREEN_GAME_OVER:
			case eScreens.SCREEN_LEVEL_START:
			case eScreens.SCREEN_LEVEL_SUMMARY:
				result = true;
				break;
		}

		return result;
	}

	/// <summary>
	/// Judged against the pending screen, so it holds for loading, no interface, and when no next
	/// screen is set.
	/// </summary>
	private bool HasVolumeFadeOut()
	{
		return (m_nextScreenId == eScreens.SCREEN_LOADING || m_nextScreenId == eScreens.SCREEN_NONE || m_nextScreenId == eScreens.SCREEN_NO_INTERFACE);
	}

	public float GetMasterVolume()
	{
		return m_masterVolume;
	}
}
