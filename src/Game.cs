/*
 * Runs the game's top-level state machine: it owns the current level, the world map, the UI and
 * the single saved profile, and routes touches to whichever of these is active. Most transitions
 * take two steps. A public method records a GameTask and asks the UI for a cross-fade with
 * OnCrossFadeCallback, and at the fade's midpoint OnCrossFade maps the current state and pending
 * task to a new state. SetState only queues m_newState, and UpdateStateChanges tears down the old
 * state and sets up the new one. Loading states do their work in OnCrossFadeEnd, and Update waits
 * for that work and the loading animation before fading on.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Implements InputListener so the InputController built in Start can forward touches to
/// IncomingTouchEvent.
/// </summary>
public class Game : MonoBehaviour, InputListener
{
	/// <summary>
	/// GAME_STATE_NONE also marks "no pending change" in m_newState, so UpdateStateChanges never
	/// applies it as a target.
	/// </summary>
	public enum GameState
	{
		GAME_STATE_LOADING_SEQUENCE = 0,
		GAME_STATE_NONE,
		GAME_STATE_MAINMENU,
		GAME_STATE_MAP,
		GAME_STATE_LEVEL_SUMMARY,
		GAME_STATE_PLAY,
		GAME_STATE_LOADING_LEVEL,
		GAME_STATE_LOADING_CONTINUE_LEVEL,
		GAME_STATE_LOADING_MAP,
		GAME_STATE_GAME_OVER_SCREEN,
		GAME_STATE_LEVEL_START,
		GAME_STATE_PAUSE_MENU,
		GAME_STATE_RESTARTING_LEVEL,
		GAME_STATE_OPTIONS,
		GAME_STATE_UPGRADE,
		GAME_STATE_OPENFEINT_APPROVAL
	};


	/// <summary>
	/// Pending action that OnCrossFade reads once a fade covers the screen. What a task does
	/// depends on the state it is read in. Map, play and game-over reset it to TASK_NONE after
	/// handling, while main menu, level summary, pause menu, options and NONE leave it set.
	/// </summary>
	public enum GameTask
	{
		TASK_NONE,
		TASK_GOTO_MAP,
		TASK_RESTART_LEVEL,
		TASK_GOTO_MAINMENU,
		TASK_START_LEVEL,
		TASK_GOTO_GAME_OVER_SCREEN,
		TASK_GOTO_PAUSE_MENU,
		TASK_GOTO_LEVEL_SUMMARY,
		TASK_GOTO_OPTIONS,
		TASK_GOTO_OUTRO,
		TASK_GOTO_RETRO_LEVEL_SELECTION,
	};


	/// <summary>
	/// Completion status of a parent level, kept while one of its sublevels runs.
	/// </summary>
	public enum GameTaskParam
	{
		LEVEL_NOT_FINISHED = 0,
		LEVEL_FINISHED,
		LEVEL_FINISHED_PERFECT,
	};


	public const string LANGUAGE_EN = "en";
	public const string LANGUAGE_FR = "fr";
	public const string LANGUAGE_IT = "it";
	public const string LANGUAGE_DE = "de";
	public const string LANGUAGE_ES = "es";

	public static int MAJOR_VERSION = 1;
	public static int MINOR_VERSION;
	public static int BUILD_VERSION = 1;
	public static string VERSION_SUFFIX = " ";

	// GAME STATE
	private GameState m_state = GameState.GAME_STATE_NONE;
	/// <summary>
	/// Queued target state, applied by UpdateStateChanges; GAME_STATE_NONE means nothing is
	/// pending.
	/// </summary>
	private GameState m_newState = GameState.GAME_STATE_NONE;

	/// <summary>
	/// Set by LoadLevel. ContinueGame compares it with null to choose between a full load and a
	/// continue.
	/// </summary>
	private GianaLevel					m_level;
	private UserInterface				m_oGui;
	private WorldMap					m_worldMap;
	/// <summary>
	/// Pending action for the next OnCrossFade.
	/// </summary>
	private GameTask					m_task;

	private bool						s_liteVersion;

	private bool						m_paused = false;
	private bool						m_interrupted = false; // if application is paused through telephone call or something else
	/// <summary>
	/// Util.GetSystemTime value of the previous Update, used to compute the frame delta.
	/// </summary>
	private long						m_lastTickTime;

	private string						m_currentLevelName;
	private string						m_currentLevelId;
	/// <summary>
	/// Entry point passed to GianaLevel.Init. StartLevel sets it and SetLevelEntryId moves it to a
	/// checkpoint, so a restart reloads from there.
	/// </summary>
	private int							m_entryId = 0;

	/// <summary>
	/// Only key 0 is ever created, selected, read and written.
	/// </summary>
	private Dictionary<int, Profile>					m_profiles = new Dictionary<int, Profile>();
	private Profile						m_currentProfile;

	// for sublevel
	[HideInInspector]
	public string						m_parentLevelName;
	[HideInInspector]
	public string						m_parentLevelId;
	[HideInInspector]
	public string						m_lastParentLevelId;
	[HideInInspector]
	public GameTaskParam				m_parentLevelStatus = GameTaskParam.LEVEL_NOT_FINISHED;
	[HideInInspector]
	public int							m_parentLevelRedDiamondsCollected = 0;
	/// <summary>
	/// Red diamond totals of the parent level. On entering play, a sublevel's counter takes these
	/// values so the count continues.
	/// </summary>
	[HideInInspector]
	public int							m_parentLevelRedDiamondCount = 0;

	/// <summary>
	/// Whether a level load passes through the level-start screen before play. Each StartLevel call
	/// sets it, and ContinueGame forces it false.
	/// </summary>
	bool								m_showStartScreen = true;
	/// <summary>
	/// True only when no saved profile existed at Start.
	/// </summary>
	private bool						m_firstStart;

	// Loading animation things
	private bool						m_levelLoadingCompleted = false;
	/// <summary>
	/// Each flag is set when the load for its loading state finishes. Update waits for the flag and
	/// the UI loading animation, then clears the flag so the fade out runs once.
	/// </summary>
	private bool						m_mapLoadingCompleted = false;
	private bool						m_reloadingLevelCompleted = false;
	/// <summary>
	/// While true, every fade end resubmits score and achievements.
	/// </summary>
	private bool						m_synchronizeWithOpenFeint = false;
	
	/// <summary>
	/// Visibility of the soda and bubble gadget keys. LoadLevel resets both and SetKeyVisible
	/// changes them.
	/// </summary>
	private bool						m_SodaGadgetKey = false;
	private bool						m_BubbleGadgetKey = false;
	
	/// <summary>
	/// When assigned, Start goes straight into this level.
	/// </summary>
	public TextAsset					m_TestLevel;
	
	// in-app purchase
	public int m_nWorld = 0;
	
	/// <summary>
	/// Searches the scene by name on every call, so it needs an object named Game that carries this
	/// component.
	/// </summary>
	public static Game GetGame()
	{
		return (Game)GameObject.Find("Game").GetComponent("Game");
	}
	
	public static int GetWorld()
	{
		return GetGame().m_nWorld;
	}
	
	// INIT GAME
	private void Start()
	{
		// Start resets per-run state before anything else reads it; Unity calls it once before the
		// first Update.
		m_level = null;
		m_task = GameTask.TASK_NONE;
		m_entryId = 0;
		m_paused = false;
		m_interrupted = false;

		m_parentLevelStatus = GameTaskParam.LEVEL_NOT_FINISHED;
		m_parentLevelRedDiamondCount = 0;
		m_parentLevelRedDiamondsCollected = 0;
		m_showStartScreen = true;
		m_synchronizeWithOpenFeint = false;


		// Seed the tick time so the first frame's delta is small.
		m_lastTickTime = Util.GetSystemTime();

		// Profile 0 must exist before SelectProfile, which keeps the old value when the key is
		// missing.
		m_profiles[0] = new Profile();

		SelectProfile(0);

		m_firstStart = false;
		
		// The PlayerPrefs key Init signals a saved profile. On a first run, the fresh profile is
		// flagged empty, given a language and written at once.
		if(ProfileExists() == false)
		{
			m_firstStart = true;

			m_currentProfile.GetGameProgress().SetProfileEmpty(true);
			m_currentProfile.SetLanguage(GetSystemLanguage());

			SaveProfileData();
		}
		else
		{
			LoadProfile();
		}
		
		// Comes after LoadProfile so the saved OpenFeint setting decides whether the component is
		// added.
		if(GetCurrentProfile().OpenFeintEnabled())
		{
			EnableOpenFeint();
		}
		
		// From here on, touches reach IncomingTouchEvent.
		GameObject inputControllerObject = new GameObject("InputController");
		InputController inputController = (InputController)inputControllerObject.AddComponent("InputController");
		inputController.SetListener(this);

		// The UI must exist before the SetState calls below, because UpdateStateChanges uses
		// m_oGui.
		m_oGui = UserInterface.Create();
		m_oGui.Init();

		// TEXTS
		Texts.Create();
		// Texts.Create must come first, since LoadLanguage fetches the instance through
		// Texts.GetTexts.
		LoadLanguage(m_currentProfile.GetLanguage());


		// if player moved from main menu to game (the application is still running)
		// and tapped back, the application does not know where to go, so play the animations
		if(GetGameProgress().GetCurrentLevelName() == string.Empty)
		{
			// With now true, the startup screen is set here before the main-menu change below
			// replaces m_state.
			SetState(GameState.GAME_STATE_LOADING_SEQUENCE, true);
		}

		// Both branches enter the main menu at once. With a test level, StartLevel then queues
		// TASK_START_LEVEL with entry 0 and no start screen. The fade midpoint in the main menu
		// turns that task into GAME_STATE_LOADING_LEVEL.
		if(m_TestLevel != null)
		{
			SetState(GameState.GAME_STATE_MAINMENU, true);
			StartLevel(m_TestLevel.name, "0-0", 0, false);
		}
		else
		{
			SetState(GameState.GAME_STATE_MAINMENU, true);
			// Shows the startup screen over the main menu state.
			m_oGui.SetScreen(UserInterface.eScreens.SCREEN_STARTUP, null, null, true);
		}
	}
	
	// UPDATE STATE
	private void Update()
	{
		// TIMER
		long currentTime = Util.GetSystemTime();
		// Time since the previous frame in GetSystemTime units, truncated to int; only the world
		// map uses it.
		int dt = (int)(currentTime - m_lastTickTime);
		m_lastTickTime = currentTime;


		// Queued changes are applied first, so the switch below acts on the newest state.
		UpdateStateChanges();
		
		switch(m_state)
		{
			// A saved current level name means a level was in progress. The game then pauses and
			// fades to the pause menu, which OnCrossFade handles in this state. Otherwise it shows
			// the main menu.
			case GameState.GAME_STATE_NONE:
			{
				if(GetGameProgress().GetCurrentLevelName() != string.Empty)
				{
					m_paused = true;
					GoToPauseMenu();
				}
				else
				{
					SetState(GameState.GAME_STATE_MAINMENU, true);
				}
				
				break;
			}
			
			case GameState.GAME_STATE_MAP:
			{
				m_worldMap.UpdateTimed(dt);
				break;
			}

			case GameState.GAME_STATE_PLAY:
			{
				if((m_paused == false) && (m_interrupted == false))
				{
				}
				
				break;
			}
			
			case GameState.GAME_STATE_LOADING_LEVEL:
			{
				// check for level loading completed AND startup animation completed
				if(m_levelLoadingCompleted && m_oGui.LoadingAnimationCompleted())
				{
					// Fade out the loading screen. At the midpoint, OnCrossFade goes on to level
					// start or play. Clearing the flag makes this fire once.
					m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
					m_levelLoadingCompleted = false;
				}

				break;
			}

			case GameState.GAME_STATE_LOADING_MAP:
			{
				// Same hand-off for the map: at the midpoint, OnCrossFade moves on to
				// GAME_STATE_MAP.
				if(m_mapLoadingCompleted && m_oGui.LoadingAnimationCompleted())
				{
					m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
					m_mapLoadingCompleted = false;
				}

				break;
			}

			case GameState.GAME_STATE_LOADING_CONTINUE_LEVEL:
			{
				// Same hand-off for continuing a level already in memory; the midpoint goes to
				// play.
				if(m_reloadingLevelCompleted && m_oGui.LoadingAnimationCompleted())
				{
					m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
					m_reloadingLevelCompleted = false;
				}
				break;
			}
		}
	}


	// INPUT
	public void IncomingTouchEvent(TouchEvent touchEvent, Vector2 position, Vector2 lastPosition, int nTouchIndex)
	{
		// The level receives every touch index. The map receives only the first touch, with
		// coordinates truncated to int. The UI always gets the first touch, whatever the state.
		if(m_state == GameState.GAME_STATE_PLAY)
		{
			m_level.IncomingTouchEvent(touchEvent, position, lastPosition, nTouchIndex);
		}
		else if(m_state == GameState.GAME_STATE_MAP)
		{
			if((nTouchIndex == 0))
			{
				m_worldMap.IncomingTouchEvent(touchEvent, (int)position.x, (int)position.y, (int)lastPosition.x, (int)lastPosition.y);
			}
		}

		if(nTouchIndex == 0)
		{
			m_oGui.IncomingTouchEvent(touchEvent, position, lastPosition);
		}
	}	
	
	/// <summary>
	/// Builds a GianaLevel synchronously from levels/ plus the level name and makes it current. It
	/// does not release an existing m_level; leaving GAME_STATE_PLAY does that.
	/// </summary>
	private void LoadLevel()
	{
		// Gadget keys start hidden in every freshly loaded level.
		m_SodaGadgetKey = false;
		m_BubbleGadgetKey = false;

		GianaLevel level = (GianaLevel)TiledLevel.Create("LevelProject", "GianaLevel");
		level.Init(m_currentLevelName, m_currentLevelId, m_entryId);
		string filename = "levels/";
		filename += m_currentLevelName;
		level.Load(filename);
		level.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
		m_level = level;

		// A non-empty parent name marks the new level as a sublevel. GoToMap and OnGameOver clear
		// the name.
		if(m_parentLevelName != string.Empty)
		{
			m_level.SetSubLevel(true);
		}
		// Three specific levels get a secret-level id and name pair. Every other level is given
		// empty strings.
		if( m_currentLevelId == "4-3" )
		{
			m_level.SetSecretLevel("10-1", "intro_day" );
		}		
		else if( m_currentLevelId == "6-7" )
		{
			m_level.SetSecretLevel("10-2", "snow07" );
		}
		else if( m_currentLevelName == "classicmode25" ) //1-24
		{
			m_level.SetSecretLevel("0-0", "classicmode28" );
		}
		else
		{
			m_level.SetSecretLevel(string.Empty, string.Empty);
		}
	}
	
	/// <summary>
	/// Default release also frees sprite caches and unused assets.
	/// </summary>
	private void ReleaseLevel()
	{
		ReleaseLevel(true);
	}

	/// <summary>
	/// Releases the level and destroys its object at once. With bFreeresources false, as on
	/// restart, AnimSpriteManager and unused assets are kept for the reload that follows right
	/// away.
	/// </summary>
	private void ReleaseLevel(bool bFreeresources)
	{
		m_level.Release();
		DestroyImmediate(m_level.gameObject);
		
		if(bFreeresources == true)
		{
			AnimSpriteManager.Cleanup();
			FreeUnusedResources();
		}
	}

	/// <summary>
	/// Only queues the target. With now false, the change waits for the next Update, and queuing
	/// twice before then keeps only the last target.
	/// </summary>
	public void SetState(GameState state, bool now)
	{
		m_newState = state;
		
		if(now == true)
		{
			UpdateStateChanges();
		}
	}
	
	public void SetState(GameState state)
	{
		SetState(state, false);
	}
	
	/// <summary>
	/// Works in two steps: it tears down what the outgoing m_state owns, then sets up the incoming
	/// state. The new state is recorded only after that, so setup code can still compare against
	/// the old m_state.
	/// </summary>
	private void UpdateStateChanges()
	{
		if(m_newState != GameState.GAME_STATE_NONE)
		{
			switch(m_state)
			{
				// Leaving play always stops audio. The level stays alive for the pause menu, is
				// destroyed but keeps cached resources for a restart, and is fully released
				// otherwise.
				case GameState.GAME_STATE_PLAY:
				{
					Managers.AudioPlayer.StopAllSounds();
					Managers.AudioPlayer.StopTrack();

					switch(m_newState)
					{
						case GameState.GAME_STATE_PAUSE_MENU:
							break;
						
						case GameState.GAME_STATE_RESTARTING_LEVEL:
							ReleaseLevel(false);
						break;
						
						default:
							ReleaseLevel();
						break;
					}
						
					break;
				}
				// Leaving the map releases it, stops audio and frees assets before the next state
				// sets up.
				case GameState.GAME_STATE_MAP:
				{
					m_worldMap.Release();

					Managers.AudioPlayer.StopAllSounds();
					Managers.AudioPlayer.StopTrack();

					FreeUnusedResources();

					break;
				}
			}
			
			switch(m_newState)
			{
				case GameState.GAME_STATE_LOADING_SEQUENCE:
				{
					m_oGui.SetScreen(UserInterface.eScreens.SCREEN_STARTUP);
					break;
				}
				
				case GameState.GAME_STATE_MAINMENU:
				{
					// Going to the main menu straight from play shows the credits screen instead.
					// TASK_GOTO_OUTRO takes this path.
					if((m_state != GameState.GAME_STATE_PLAY))
					{
						m_oGui.SetScreen(UserInterface.eScreens.SCREEN_MAINMENU);
					}
					else
					{
						m_oGui.SetScreen(UserInterface.eScreens.SCREEN_CREDITS);
					}
					
					break;
				}
				
				case GameState.GAME_STATE_LOADING_MAP:
				{
					// All three loading states show the loading screen. The fade-end callback
					// starts the actual load.
					m_oGui.SetScreen(UserInterface.eScreens.SCREEN_LOADING, null, OnCrossFadeEndCallback);
					break;
				}
				
				case GameState.GAME_STATE_LOADING_LEVEL:
				{
					m_oGui.SetScreen(UserInterface.eScreens.SCREEN_LOADING, null, OnCrossFadeEndCallback);
					break;
				}

				case GameState.GAME_STATE_LOADING_CONTINUE_LEVEL:
				{
					m_oGui.SetScreen(UserInterface.eScreens.SCREEN_LOADING, null, OnCrossFadeEndCallback);
					break;
				}

				case GameState.GAME_STATE_RESTARTING_LEVEL:
				{
					// The old level was destroyed above without freeing resources, so it is
					// rebuilt here and the level-start screen is shown. At the next fade midpoint,
					// OnCrossFade moves RESTARTING_LEVEL to PLAY.
					LoadLevel();
					m_oGui.SetScreen(UserInterface.eScreens.SCREEN_LEVEL_START);
					break;
				}
				
				case GameState.GAME_STATE_PLAY:
				{
					// Resuming from pause clears the pause flag, then stops walking and m_giana's
					// movement so motion from before the pause does not carry on.
					if(IsPaused() == true)
					{
						TogglePause();
						GetCurrentLevel().StopWalking();
						GetCurrentLevel().m_giana.MoveStop();
					}
					
					// Runs on every entry into play, continue included.
					m_level.StartLevel();

					// A continue keeps the diamond counts the level already has. Fresh loads and
					// restarts set the sublevel counters below.
					if(m_state == GameState.GAME_STATE_LOADING_CONTINUE_LEVEL)
					{
						// do nothing
					}
					else
					{
						// Any level whose name contains classicmode becomes a sublevel, and its
						// values overwrite the parent totals set by StartSubLevel.
						if( m_currentLevelName.Contains( "classicmode" ) )
						{
							// always 1 diamond for classicmode25
							m_parentLevelRedDiamondsCollected = 0;
							m_parentLevelRedDiamondCount = 1;

							m_level.SetSubLevel( true );
						}
						
						// Sublevels show the parent's red diamond totals. The uint casts expect
						// counts that are not negative.
						if(m_level.IsSubLevel())
						{
							m_level.SetRedDiamondCount((uint)m_parentLevelRedDiamondCount);
							m_level.SetRedDiamondsCollected((uint)m_parentLevelRedDiamondsCollected);

							m_level.RefreshHudLayer();
						}
					}
					
					// Progress is saved on every entry into play.
					SaveProfileData();
					
					break;
				}
				
				case GameState.GAME_STATE_MAP:
				{
					// Entering the map starts its music track and saves progress.
					Managers.AudioPlayer.PlayTrack("music_0");
					
					SaveProfileData();
					break;
				}
				
				case GameState.GAME_STATE_GAME_OVER_SCREEN:
				{
					m_oGui.SetScreen(UserInterface.eScreens.SCREEN_GAME_OVER);
					break;
				}
				
				case GameState.GAME_STATE_LEVEL_START:
				{
					// With no start screen, the level-start exit is done here: TASK_START_LEVEL is
					// queued and a fade starts, so OnCrossFade in LEVEL_START goes to PLAY.
					if(m_showStartScreen == true)
					{
						m_oGui.SetScreen(UserInterface.eScreens.SCREEN_LEVEL_START);
					}
					else
					{
						m_task = GameTask.TASK_START_LEVEL;
						m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
					}
					
					break;
				}
				
				case GameState.GAME_STATE_LEVEL_SUMMARY:
				{
					m_oGui.SetScreen(UserInterface.eScreens.SCREEN_LEVEL_SUMMARY);
					break;
				}

				case GameState.GAME_STATE_PAUSE_MENU:
				{
					m_oGui.SetScreen(UserInterface.eScreens.SCREEN_PAUSE);
					break;
				}
				
				case GameState.GAME_STATE_OPTIONS:
				{
					break;
				}

				case GameState.GAME_STATE_UPGRADE:
				{
					break;
				}

				case GameState.GAME_STATE_OPENFEINT_APPROVAL:
				{
					break;
				}
				
				case GameState.GAME_STATE_NONE:
				{
					return;
				};
			}
			
			m_state = m_newState;
			m_newState = GameState.GAME_STATE_NONE;
		}
	}
	
	// on iPhone: called when incoming call / picture view / when home button is pressed
	public void OnApplicationPause(bool goToPauseMenu)
	{
		if(Application.isEditor)
		{
			return;
		}

		// Progress is saved first. m_interrupted and zero master volume mark the suspension until
		// OnApplicationResume.
		SaveProfileData();
		m_interrupted = true;
		
		Managers.AudioPlayer.SetMasterVolume(0.0f);
		
		// Only a level in play is paused, and the pause menu is applied at once without a fade.
		if(goToPauseMenu == true)
		{
			if(m_state == GameState.GAME_STATE_PLAY)
			{
				TogglePause();
				GoToPauseMenu(true);
			}
		}
	}
	
	// on iPhone: called when HOME button was pressed, the app is still running in background and user pressed it again
	public void OnApplicationResume(bool resetDelta)
	{
		if(Application.isEditor)
		{
			return;
		}

		// Volume comes back from the UI's setting, not a stored copy.
		m_interrupted = false;
		Managers.AudioPlayer.SetMasterVolume(m_oGui.GetMasterVolume());
		
		// Resetting the tick time stops the first Update after resume from counting the whole
		// background period as one frame.
		if(resetDelta == true)
		{
			m_lastTickTime = Util.GetSystemTime();
		}
	}
	
	// on iPhone: called when double pressing the home button and app is closed while it was running in background
	// when app is closed normally, or the app crashes
	public void OnApplicationEnd()
	{
		// Saves progress and marks the game interrupted.
		SaveProfileData();
		m_interrupted = true;
	}
	
	/// <summary>
	/// Fade callbacks handed to the UI; both forward to the instance returned by GetGame.
	/// </summary>
	private void OnCrossFadeEndCallback()
	{
		GetGame().OnCrossFadeEnd();
	}
	
	private void OnCrossFadeCallback()
	{
		GetGame().OnCrossFade();
	}
	
	/// <summary>
	/// Runs at the midpoint of a cross-fade, when the screen is covered. The loading, restart and
	/// level-start states move on by themselves, and the menu-like states read m_task to pick the
	/// next state. A task with no match leaves the state unchanged.
	/// </summary>
	private void OnCrossFade()
	{
		switch(m_state)
		{
			case GameState.GAME_STATE_LOADING_MAP:
			{
				SetState(GameState.GAME_STATE_MAP, true);
				break;
			}
			
			case GameState.GAME_STATE_LOADING_LEVEL:
			{
				if(m_showStartScreen == true)
				{
					SetState(GameState.GAME_STATE_LEVEL_START, true);
				}
				else
				{
					SetState(GameState.GAME_STATE_PLAY, true);
				}
				
				break;
			}

			case GameState.GAME_STATE_LOADING_CONTINUE_LEVEL:
			{
				SetState(GameState.GAME_STATE_PLAY, true);
				break;
			}

			case GameState.GAME_STATE_RESTARTING_LEVEL:
			{
				SetState(GameState.GAME_STATE_PLAY, true);
				break;
			}

			case GameState.GAME_STATE_LEVEL_START:
			{
				SetState(GameState.GAME_STATE_PLAY, true);
				break;
			}
			
			// Main menu and level summary share task handling and leave m_task set afterwards.
			case GameState.GAME_STATE_MAINMENU:
			case GameState.GAME_STATE_LEVEL_SUMMARY:
			{
				switch(m_task)
				{
					case GameTask.TASK_GOTO_MAP:
					{
						SetState(GameState.GAME_STATE_LOADING_MAP, true);
						break;
					}

					case GameTask.TASK_START_LEVEL:
					{
						if( m_currentLevelName == "giana_start" )
						{
							SetState(GameState.GAME_STATE_LOADING_LEVEL, true);
						}
						else
						{
							SetState(GameState.GAME_STATE_LOADING_LEVEL, true);
						}
						break;
					}
				}
					
				break;
			}
			
			case GameState.GAME_STATE_MAP:
			{
				switch(m_task)
				{
					case GameTask.TASK_GOTO_MAINMENU:
					{
						SetState(GameState.GAME_STATE_MAINMENU, true);
						break;
					}
		
					case GameTask.TASK_START_LEVEL:
					{
						SetState(GameState.GAME_STATE_LOADING_LEVEL, true);
						break;
					}
				}
				
				m_task = GameTask.TASK_NONE;
				break;
			}
			
			case GameState.GAME_STATE_PLAY:
			{
				switch(m_task)
				{
					case GameTask.TASK_GOTO_GAME_OVER_SCREEN:
					{
						SetState(GameState.GAME_STATE_GAME_OVER_SCREEN, true);
						break;
					}

					case GameTask.TASK_GOTO_LEVEL_SUMMARY:
					{
						SetState(GameState.GAME_STATE_LEVEL_SUMMARY, true);
						break;
					}
					
					case GameTask.TASK_GOTO_MAP:
					{
						SetState(GameState.GAME_STATE_LOADING_MAP, true);
						break;
					}

					case GameTask.TASK_START_LEVEL:
					{
						SetState(GameState.GAME_STATE_LOADING_LEVEL, true);
						break;
					}

					case GameTask.TASK_RESTART_LEVEL:
					{
						// dont need release level, state machine does this
						SetState(GameState.GAME_STATE_RESTARTING_LEVEL, true);
						break;
					}
					
					case GameTask.TASK_GOTO_PAUSE_MENU:
					{
						SetState(GameState.GAME_STATE_PAUSE_MENU, true);
						break;
					}

					// The outro is queued without now, so the main-menu change, and with it the
					// credits screen, is applied by the next Update.
					case GameTask.TASK_GOTO_OUTRO:
					{
						SetState(GameState.GAME_STATE_MAINMENU);
						break;
					}
				}
				
				m_task = GameTask.TASK_NONE;
				break;
			}
			
			case GameState.GAME_STATE_GAME_OVER_SCREEN:
			{
				switch(m_task)
				{
					case GameTask.TASK_GOTO_MAP:
					{
						SetState(GameState.GAME_STATE_LOADING_MAP, true);
						break;
					}

					// Enters the main menu at once, then replaces its screen with the retro level
					// selection.
					case GameTask.TASK_GOTO_RETRO_LEVEL_SELECTION:
					{
						SetState(GameState.GAME_STATE_MAINMENU, true);
						m_oGui.SetScreen(UserInterface.eScreens.SCREEN_PLAY_RETRO);
						break;
					}
				}

				m_task = GameTask.TASK_NONE;
				break;
			}
			
			case GameState.GAME_STATE_PAUSE_MENU:
			{
				switch(m_task)
				{
					case GameTask.TASK_GOTO_OPTIONS:
					{
						SetState(GameState.GAME_STATE_OPTIONS, true);
						break;
					}

					// The pause menu keeps the level alive, and the state machine only releases
					// levels when leaving PLAY. So leaving for the main menu or the map releases
					// the level here.
					case GameTask.TASK_GOTO_MAINMENU:
					{
						m_paused = false;
						ReleaseLevel();
						SetState(GameState.GAME_STATE_MAINMENU, true);
						break;
					}

					case GameTask.TASK_GOTO_MAP:
					{
						m_paused = false;
						ReleaseLevel();
						SetState(GameState.GAME_STATE_LOADING_MAP, true);
						break;
					}
				}
				
				break;
			}
			
			case GameState.GAME_STATE_OPTIONS:
			{
				switch(m_task)
				{
					case GameTask.TASK_GOTO_MAINMENU:
					{
						SetState(GameState.GAME_STATE_MAINMENU, true);
						break;
					}

					case GameTask.TASK_GOTO_PAUSE_MENU:
					{
						SetState(GameState.GAME_STATE_PAUSE_MENU, true);
						break;
					}
				}
				
				break;
			}

			case GameState.GAME_STATE_NONE:
			{
				switch(m_task)
				{
					case GameTask.TASK_GOTO_PAUSE_MENU:
					{
						SetState(GameState.GAME_STATE_PAUSE_MENU, true);
						break;
					}
				}

				break;
			}

			// Upgrade always returns to the main menu, whatever the task.
			case GameState.GAME_STATE_UPGRADE:
			{
				SetState(GameState.GAME_STATE_MAINMENU, true);
				break;
			}
		}
	}

	
	private void OnCrossFadeEnd()
	{
		// this is inside so that OpenFeint retries synchronization on every fadeend
		if(ShouldSynchronizeWithOpenFeint())
		{
			DoSynchronizeWithOpenFeint();
			SetSynchronizeWithOpenFeintFlag(true);
		}

		switch(m_state)
		{
			// The texture reload is followed at once by the completion flag, so Update can fade
			// into play once the loading animation ends.
			case GameState.GAME_STATE_LOADING_CONTINUE_LEVEL:
			{
				m_reloadingLevelCompleted = false;
				ReloadLevelTextures();
				ReloadingLevelTexturesCompleted();
				break;
			}
			
			case GameState.GAME_STATE_LOADING_LEVEL:
			{
				// Level loading is synchronous: the flag is cleared, LoadLevel runs inside this
				// call, and the flag is set before returning.
				m_levelLoadingCompleted = false;
				LoadLevel();
				m_levelLoadingCompleted = true;
				break;
			}
			
			case GameState.GAME_STATE_LOADING_MAP:
			{
				// The map loads in a coroutine that sets the flag when it finishes.
				m_mapLoadingCompleted = false;
				StartCoroutine(LoadMap());
				break;
			}
		}
	}


	/// <summary>
	/// Frees assets, waits half a second of scaled game time, then builds the map from
	/// map/giana-map. Update only sees m_mapLoadingCompleted after all of this.
	/// </summary>
	IEnumerator LoadMap()
	{
		FreeUnusedResources();

		yield return new WaitForSeconds(0.5f);

		m_worldMap = WorldMap.Create();
		m_worldMap.Init();
		m_worldMap.ReadMapFile("map/giana-map");
		
		m_mapLoadingCompleted = true;
	}
	
	private void ReloadLevelTextures()
	{
	}
	
	/// <summary>
	/// Acts only while GianaLevel.s_active is true and clears it before starting, so a second call
	/// before a level sets it again is ignored. It stores the parent's stats for play entry to copy
	/// into the sublevel. A parent named giana_start forces the id to 1-1.
	/// </summary>
	public void StartSubLevel(string parentLevelName, string parentLevelId, int redDiamondsCollected, int redDiamondCount, GameTaskParam parentLevelStatus, string levelName, string levelId, int entryId, bool showStartScreen)
	{
		if(GianaLevel.s_active == true)
		{
			m_parentLevelName = parentLevelName;
			m_parentLevelId = parentLevelId;
			m_parentLevelStatus = parentLevelStatus;
			m_parentLevelRedDiamondsCollected = redDiamondsCollected;
			m_parentLevelRedDiamondCount = redDiamondCount;

			if(parentLevelName == "giana_start")
			{
				levelId = "1-1";
			}
			
			GianaLevel.s_active = false;
			StartLevel(levelName, levelId, entryId, showStartScreen);
		}
	}

	/// <summary>
	/// Ignored while a fade runs, so repeated taps cannot start two loads. It records the level in
	/// game progress and resets per-level progress, then fades. At the midpoint, OnCrossFade turns
	/// TASK_START_LEVEL into GAME_STATE_LOADING_LEVEL from the main menu, map, summary or play.
	/// </summary>
	public void StartLevel(string levelName, string levelId, int entryId, bool showStartScreen)
	{
		Debug.Log("Game StartLevel: " + levelName + " ID " + levelId);
		
		if(m_oGui.GetFadeState() == UserInterface.eFadeState.FADE_NONE)
		{
			m_showStartScreen = showStartScreen;
			m_entryId = entryId;

			m_currentLevelName = levelName;
			m_currentLevelId = levelId;
			
			GetGameProgress().SetCurrentLevel(levelName, levelId);
			GetGameProgress().SetRespawnEntryId(entryId);
			GetGameProgress().ResetForNewLevel();
			
			m_task = GameTask.TASK_START_LEVEL;
			m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
		}
	}
	
	/// <summary>
	/// Defaults to entry 0 with the start screen shown.
	/// </summary>
	public void StartLevel(string levelName, string levelId)
	{
		StartLevel(levelName, levelId, 0, true);
	}
	
	/// <summary>
	/// OnCrossFade acts on this task from the map, options and pause menu states.
	/// </summary>
	public void GoToMainMenu()
	{
		m_task = GameTask.TASK_GOTO_MAINMENU;
		m_oGui.SetScreen(UserInterface.eScreens.SCREEN_MAINMENU, OnCrossFadeCallback, null);
	}
	
	public void GoToLevelSummary()
	{
		Debug.Log("GoToLevelSummary");

		m_task = GameTask.TASK_GOTO_LEVEL_SUMMARY;
		m_oGui.SetScreen(UserInterface.eScreens.SCREEN_LEVEL_SUMMARY, OnCrossFadeCallback, null);
	}
	
	/// <summary>
	/// OnCrossFade moves LEVEL_START and RESTARTING_LEVEL to PLAY without reading the task.
	/// </summary>
	public void ExitStartScreen()
	{
		m_task = GameTask.TASK_START_LEVEL;
		m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
	}
	
	/// <summary>
	/// Guarded by s_active, which is cleared so only the first call fades to the outro.
	/// </summary>
	public void GoToOutro()
	{
		if(GianaLevel.s_active == true)
		{
			GianaLevel.s_active = false;
			m_task = GameTask.TASK_GOTO_OUTRO;
			m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
		}
	}
	
	/// <summary>
	/// Clears the parent-level data so the next level loaded is not treated as a sublevel.
	/// </summary>
	public void GoToMap()
	{
		m_parentLevelName = string.Empty;
		m_parentLevelId = string.Empty;
		m_parentLevelRedDiamondsCollected = 0;
		m_parentLevelRedDiamondCount = 0;

		GianaLevel.s_active = false;
		m_task = GameTask.TASK_GOTO_MAP;
		m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
	}
	
	/// <summary>
	/// Same fade to the map as GoToMap, but keeps the parent data and s_active.
	/// </summary>
	public void SetGoToMapTask()
	{
		m_task = GameTask.TASK_GOTO_MAP;
		m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
	}

	public void SetGoToRetroLevelSelectionTask()
	{
		m_task = GameTask.TASK_GOTO_RETRO_LEVEL_SELECTION;
		m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
	}
	
	public void GoToPauseMenu()
	{
		GoToPauseMenu(false);
	}
	
	/// <summary>
	/// With now true, the state changes without a fade. Otherwise OnCrossFade moves to the pause
	/// menu from PLAY or NONE.
	/// </summary>
	public void GoToPauseMenu(bool now)
	{
		if(now == false)
		{
			m_task = GameTask.TASK_GOTO_PAUSE_MENU;
			m_oGui.SetScreen(UserInterface.eScreens.SCREEN_PAUSE, OnCrossFadeCallback, null);
		}
		else
		{
			SetState(GameState.GAME_STATE_PAUSE_MENU, true);
		}
	}
	
	public void GoToOptions()
	{
		m_task = GameTask.TASK_GOTO_OPTIONS;
		m_oGui.SetScreen(UserInterface.eScreens.SCREEN_OPTIONS, OnCrossFadeCallback, null);
	}
	
	public void GoToUpgrade()
	{
	}
	
	/// <summary>
	/// With no level in memory, rebuilds it from the saved level, id and respawn entry, skipping
	/// the start screen. Otherwise the existing level is kept and play resumes through the
	/// continue-loading screen.
	/// </summary>
	public void ContinueGame()
	{
		if(m_level == null)
		{
			m_currentLevelName = GetGameProgress().GetCurrentLevelName();
			m_currentLevelId = GetGameProgress().GetCurrentLevelId();
			m_entryId = GetGameProgress().GetRespawnEntryId();
			m_showStartScreen = false;
			SetState(GameState.GAME_STATE_LOADING_LEVEL, true);
		}
		else
		{
			SetState(GameState.GAME_STATE_LOADING_CONTINUE_LEVEL, true);
		}
	}
	
	/// <summary>
	/// Marks a checkpoint. Both the in-memory entry and the saved respawn entry move, so with id 2
	/// a restart or continue loads from entry 2.
	/// </summary>
	public void SetLevelEntryId(int id)
	{
		m_entryId = id;
		GetGameProgress().SetCheckpointActivated(id);
		GetGameProgress().SetRespawnEntryId(id);
	}
	
	/// <summary>
	/// Ignored while fading. With lives left, one is spent (3 becomes 2) and the level restarts
	/// from m_entryId. At 0 lives, the parent data is cleared, game-over handlers run and the fade
	/// leads to the game over screen.
	/// </summary>
	public void RestartCurrentLevel()
	{
		if(m_oGui.GetFadeState() == UserInterface.eFadeState.FADE_NONE)
		{
			if(GetGameProgress().GetLives() > 0)
			{
				GetGameProgress().UpdateLives(-1);
				GetCurrentLevel().StopWalking();
				GetGameProgress().ResetCollectedDiamonds();
				
				m_task = GameTask.TASK_RESTART_LEVEL;
			}
			else
			{
				OnGameOver();
				GetGameProgress().OnGameOver();
				GetCurrentLevel().OnGameOver();
				m_task = GameTask.TASK_GOTO_GAME_OVER_SCREEN;
			}
			
			m_oGui.SetScreen(UserInterface.eScreens.SCREEN_NO_INTERFACE, OnCrossFadeCallback, null);
		}
	}
	
	/// <summary>
	/// Drops sublevel context so the next level is loaded as a normal level.
	/// </summary>
	private void OnGameOver()
	{
		m_parentLevelName = string.Empty;
		m_parentLevelId = string.Empty;
		m_parentLevelRedDiamondsCollected = 0;
		m_parentLevelRedDiamondCount = 0;
	}

	public void TogglePause()
	{
		m_paused = !m_paused;
	}

	public bool IsPaused()
	{
		return m_paused;
	}
	
	public GianaLevel GetCurrentLevel()
	{
		return m_level;
	}
	
	public GameProgress GetGameProgress()
	{
		return GetCurrentProfile().GetGameProgress();
	}
	
	/// <summary>
	/// The PlayerPrefs key Init decides whether a saved profile exists.
	/// </summary>
	private bool ProfileExists()
	{
		if(PlayerPrefs.HasKey("Init") == true)
		{
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Writes profile 0, the only profile that is kept.
	/// </summary>
	public void SaveProfileData()
	{
		m_profiles[0].Write();
	}
	
	private void LoadProfile()
	{
		m_profiles[0].Read();
	}
	
	/// <summary>
	/// An unknown id leaves the current profile unchanged.
	/// </summary>
	private void SelectProfile(int id)
	{
		if(m_profiles.ContainsKey(id))
		{
			m_currentProfile = m_profiles[id];
		}	
	}
	
	/// <summary>
	/// Inside a sublevel it reports the parent's id; otherwise the current level's id.
	/// </summary>
	public string GetCurrentLevelId()
	{
		if(GetCurrentLevel() != null && GetCurrentLevel().IsSubLevel()  )
		{
			return m_parentLevelId;
		}

		return m_currentLevelId;
	}

	private string GetLastParentLevelId()
	{
		return m_lastParentLevelId;
	}

	private void SetLastParentLevelId(string id)
	{
		m_lastParentLevelId = id;
	}
	
	public string GetCurrentLevelName()
	{
		return m_currentLevelName;
	}
	
	public Profile GetCurrentProfile()
	{
		return m_currentProfile;
	}
	
	public WorldMap GetWorldMap()
	{
		return m_worldMap;
	}
	
	public bool IsFirstStart()
	{
		return m_firstStart;
	}
	
	public void OpenBrowserMoreApps()
	{
		Application.OpenURL("http://www.studio.example/moreapps.html");
	}
	
	public void OpenBrowserAppStoreGiana()
	{
	}
	
	public void OpenBrowserShop()
	{
	}

	/// <summary>
	/// Builds texts/ plus a language file name, with an android/ subfolder on Android. An
	/// unrecognised code loads no file but still sets the UI language prefix. A live level reloads
	/// its texts; the check uses Unity's object truth test, which is false for null or destroyed
	/// objects.
	/// </summary>
	public void LoadLanguage(string langCode)
	{
		Texts texts = Texts.GetTexts();
		
		string filename = "texts/";

		if(Application.platform == RuntimePlatform.Android)
		{
			filename += "android/";
		}
		
		if(langCode == LANGUAGE_EN)
		{
			texts.Load(filename + "english");
		}
		else if(langCode == LANGUAGE_FR)
		{
			texts.Load(filename + "french");
		}
		else if(langCode == LANGUAGE_IT)
		{
			texts.Load(filename + "italian");
		}
		else if(langCode == LANGUAGE_DE)
		{
			texts.Load(filename + "german");
		}
		else if(langCode == LANGUAGE_ES)
		{
			texts.Load(filename + "spanish");
		}
		
		UserInterface.SetLanguagePrefix(langCode);
		
		if(m_level)
		{
			m_level.ReloadTexts();
		}
	}
	
	/// <summary>
	/// These setters raise the flags that Update polls in the loading states.
	/// </summary>
	private void LoadingLevelCompleted()
	{
		m_levelLoadingCompleted = true;
	}
	
	private void LoadingMapCompleted()
	{
		m_mapLoadingCompleted = true;
	}
	
	private void ReloadingLevelTexturesCompleted()
	{
		m_reloadingLevelCompleted = true;
	}

	/// <summary>
	/// Submits the score truncated to int, then syncs achievements.
	/// </summary>
	private void DoSynchronizeWithOpenFeint()
	{
		OpenFeintController.SubmitHighscore((int)GetGameProgress().GetScore());

		GetGameProgress().GetAchievementsManager().SynchronizeWithOpenFeint();
	}
	
	public void SetSynchronizeWithOpenFeintFlag(bool status)
	{
		m_synchronizeWithOpenFeint = status;
	}

	private bool ShouldSynchronizeWithOpenFeint()
	{
		return m_synchronizeWithOpenFeint;
	}
	
	private bool IsLite()
	{
		return s_liteVersion;
	}
	
	private void FinishLevel()
	{
	}
	
	/// <summary>
	/// Returns the German code without querying the device; Start uses it only for a first-run
	/// profile.
	/// </summary>
	private string GetSystemLanguage()
	{
		return Game.LANGUAGE_DE;
	}
	
	/// <summary>
	/// Only the soda and bubble keys are tracked; other keys are ignored here and read as false in
	/// IsKeyVisible.
	/// </summary>
	public void SetKeyVisible(int key, bool val)
	{
		if(key == (int)DPadKey.KEY_SODA)
		{
			m_SodaGadgetKey = val;
		}
		else if(key == (int)DPadKey.KEY_BUBBLE)
		{
			m_BubbleGadgetKey = val;
		}
	}
	
	public bool IsKeyVisible(int key)
	{
		if(key == (int)DPadKey.KEY_SODA)
		{
			return m_SodaGadgetKey;
		}
		else if(key == (int)DPadKey.KEY_BUBBLE)
		{
			return m_BubbleGadgetKey;
		}
		
		return false;
	}
	
	/// <summary>
	/// Unloads unreferenced assets, forces a full garbage collection and waits for finalizers. This
	/// blocks, and it is called during releases and map loading.
	/// </summary>
	public static void FreeUnusedResources()
	{
		Resources.UnloadUnusedAssets();
		System.GC.Collect();
		System.GC.WaitForPendingFinalizers();
		Debug.Log("FREE UNUSED RESOURCES");
	}

	public void EnableOpenFeint()
	{
		gameObject.AddComponent("OpenFeintController");
	}
	
	public GameState GetState()
	{
		return m_state;
	}
	
	/// <summary>
	/// True while the UI reports any fade state other than FADE_NONE.
	/// </summary>
	public bool IsFading()
	{
		if(m_oGui.GetFadeState() == UserInterface.eFadeState.FADE_NONE)
		{
			return false;
		}
		else
		{
			return true;
		}
	}
}
