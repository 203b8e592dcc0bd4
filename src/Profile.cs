/*
 * Holds the player's settings, game progress and saved map position, with defaults set by the
 * constructor and by Reset. Write stores settings and the world map position in PlayerPrefs and
 * Read loads them back, and both pass on to GameProgress for its own data.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class Profile
{
	/// <summary>
	/// A value type held in a field; calling Init on m_settings changes the field itself.
	/// </summary>
	private struct Settings
	{
		public bool soundEnabled;
		public string languageCode;
		public bool openFeintEnabled;

		public void Init()
		{
			soundEnabled = true;
			languageCode = "de";
			openFeintEnabled = false;
		}
	}
	
	private GameProgress m_gameProgress;
	private Settings m_settings;
	private Vector2 m_savedMapPosition;
	
	public Profile()
	{
		m_settings = new Settings();
		m_settings.Init();
		
		m_gameProgress = new GameProgress();
		m_gameProgress.Init();
		
		// Init saved map position
		m_savedMapPosition = new Vector2(1.0f, 3.0f);
	}

	public void Reset()
	{
		m_settings.Init();
		
		// Saved map position defaults to first map
		m_savedMapPosition.x = 1.0f;
		m_savedMapPosition.y = 3.0f;
		
		// Reset Game Progress
		m_gameProgress.ResetProgress();
	}

	public GameProgress GetGameProgress()
	{
		return m_gameProgress;
	}

	public		void		SetGameProgress(GameProgress oProgress)
	{
		m_gameProgress = oProgress;
	}
	
	public void Write()
	{
		// Sets the "Init" key to 1 each time the profile is written.
		PlayerPrefs.SetInt("Init", 1);

		// The position saved is the WorldMap's current one, truncated to int, not
		// m_savedMapPosition.
		PlayerPrefs.SetInt("WorldX", (int) WorldMap.GetCurrentPosition().x);
		PlayerPrefs.SetInt("WorldY", (int) WorldMap.GetCurrentPosition().y);

		// Booleans are stored as 0 or 1 ints.
		int soundEnabled = 0;
		if(m_settings.soundEnabled)
		{
			soundEnabled = 1;
		}
		PlayerPrefs.SetInt("SoundEnabled",soundEnabled);

		PlayerPrefs.SetString("LanguageCode", m_settings.languageCode);

		int openFeintEnabled = 0;
		if (m_settings.openFeintEnabled)
		{
			openFeintEnabled = 1;
		}
		PlayerPrefs.SetInt("OpenFientEnabled",openFeintEnabled);

		m_gameProgress.Write();
	}
	
	public void Read()
	{
		// PlayerPrefs returns 0 or an empty string for keys never written, so before any Write
		// this reads map position (0, 0), sound off and an empty language code.
		Vector2 currentMapPos = new Vector2(PlayerPrefs.GetInt("WorldX"), PlayerPrefs.GetInt("WorldY"));
		WorldMap.SetCurrentPosition(currentMapPos);
		m_savedMapPosition = currentMapPos;

		m_settings.soundEnabled = false;
		if(PlayerPrefs.GetInt("SoundEnabled")==1)
		{
			m_settings.soundEnabled = true;
		}   
		
		m_settings.languageCode = PlayerPrefs.GetString("LanguageCode");
		
		m_settings.openFeintEnabled = false;
		// Reads the same key that Write uses, so the two stay matched.
		if(PlayerPrefs.GetInt("OpenFientEnabled")==1)
		{
			m_settings.openFeintEnabled = true;
		}
	
		m_gameProgress.Read();
	}
	
	public	string	GetName()
	{
		string strName = "";

		if (OpenFeintEnabled())
		{
			strName = "OFGetUserName";	
		}
		return strName;
	}
	
	public void SetSoundSettings(bool soundEnabled)
	{
		m_settings.soundEnabled = soundEnabled;
	}
	
	public bool SoundEnabled()
	{
		return m_settings.soundEnabled;
	}
		
	public void SetLanguage(string language)
	{
		m_settings.languageCode = language;
	}	
	
	public string GetLanguage()
	{
		return m_settings.languageCode;
	}
	
	public bool OpenFeintEnabled()
	{
		return m_settings.openFeintEnabled;
	}
	
	public void SetOpenFeintEnabled(bool status)
	{
		m_settings.openFeintEnabled = status;
	}
	
	public void EnableOpenFeint()
	{
		// The game's synchronize flag is set before the profile flag is turned on.
		Game.GetGame().SetSynchronizeWithOpenFeintFlag(true);
		SetOpenFeintEnabled(true);
	}
	
	public uint GetUnlockedAchievementsNumber()
	{
		return m_gameProgress.GetAchievementsManager().GetUnlockedAchievementCount();
	}

	public	Vector2	GetSavedMapPosition()
	{
		return m_savedMapPosition;
	}

	public	void	SaveMapPosition(int x, int y)
	{
		m_savedMapPosition.x = x;
		m_savedMapPosition.y = y;
	}

	public	bool	GetLevelPackStatus(int packIndex)
	{
		return true;
	}
}
