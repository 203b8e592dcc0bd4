using UnityEngine;
using System.Collections.Generic;

public class GameProgress 
{
	public enum LevelStatus
	{
		LEVEL_LOCKED = 0,
		LEVEL_UNLOCKED = 1,
		LEVEL_COMPLETED = 2,
		LEVEL_PERFECT = 3,
	};
	
	public enum Cheat
	{
		CHEAT_ALL_LEVELS_AVAILABLE = 0,
		CHEAT_DONT_LOSE_LIFES = 1,
	};
	
	private int						m_numLives;
	private bool					m_isPunk;
	private uint					m_numDiamonds;
	private uint					m_score;
	private bool					m_profileEmpty;
	private uint					m_timeLeft;
	private AchievementsManager		m_achievementsManager;
	private LevelStatus				m_lastLevelStatus;

	private string					m_currentLevel;
	private string					m_currentLevelId;
	private int						m_respawnEntryId;
	
	private Dictionary<string, LevelStatus>	m_levelProgress = new Dictionary<string, LevelStatus>();
	private Dictionary<Cheat, bool>			m_cheats = new Dictionary<Cheat, bool>();
	private List<int>						m_activatedCheckpoints = new List<int>();
	private List<string>					m_retroLevels = new List<string>();
	private List<Rect>						m_collectedRedDiamonds = new List<Rect>();
	private List<Rect>						m_persistedRedDiamonds = new List<Rect>();
	
	public GameProgress()
	{}
	
	public void Init()
	{
		m_currentLevel = string.Empty;
		
		m_numLives = 5;
		m_isPunk = false;
		m_numDiamonds = 0;
		m_score = 0;
		m_profileEmpty = false;
		m_timeLeft = 0;
		m_lastLevelStatus = LevelStatus.LEVEL_LOCKED;
		
		SetCheat(Cheat.CHEAT_ALL_LEVELS_AVAILABLE, false);
		
		m_levelProgress[ "1-1" ] = LevelStatus.LEVEL_UNLOCKED;
		m_levelProgress[ "1-2" ] = LevelStatus.LEVEL_LOCKED;
		
		m_retroLevels.Clear();
		// Ids 01 to 09 are zero-padded by hand. The loop adds 10 to 32 without padding.
		UnlockRetroLevel("classicmode01");
		UnlockRetroLevel("classicmode02");
		UnlockRetroLevel("classicmode03");
		UnlockRetroLevel("classicmode04");
		UnlockRetroLevel("classicmode05");
		UnlockRetroLevel("classicmode06");
		UnlockRetroLevel("classicmode07");
		UnlockRetroLevel("classicmode08");
		UnlockRetroLevel("classicmode09");
		
		for (int i = 10; i < 33; i++)
		{
			string retroLevelName = "classicmode" + i;
			UnlockRetroLevel(retroLevelName);
		}

		UnlockRetroLevel("classicmode_boss");	
				
		// The achievements manager exists only after Init. ResetProgress, Write and Read use it,
		// so Init must run first.
		m_achievementsManager = new AchievementsManager();
		m_achievementsManager.ResetAchievements();
	}

	public void AddLevel(string levelId)
	{
		// Existing entries are kept, so re-adding a level never resets its progress.
		if( !m_levelProgress.ContainsKey(levelId) )
		{
			if( levelId == "1-1" )
			{
				m_levelProgress[levelId] = LevelStatus.LEVEL_UNLOCKED;
			}
			else
			{
				m_levelProgress[levelId] = LevelStatus.LEVEL_LOCKED;
			}
		}
	}

	public void ResetProgress()
	{
		m_levelProgress.Clear();
		m_levelProgress[ "1-1" ] = LevelStatus.LEVEL_UNLOCKED;
		m_levelProgress[ "1-2" ] = LevelStatus.LEVEL_LOCKED;

		m_activatedCheckpoints.Clear();
		m_collectedRedDiamonds.Clear();
		m_persistedRedDiamonds.Clear();

		m_numLives = 5;
		m_isPunk = false;
		m_numDiamonds = 0;
		m_score = 0;
		
		m_achievementsManager.ResetAchievements();
		
		// The profile is marked empty before saving, so the saved profile reads as empty.
		m_profileEmpty = true;
		
		Game.GetGame().SaveProfileData();
	}
	
	public LevelStatus CheckLevelStatus(string levelId)
	{
		// The cheat reports every level as completed. Ids not in the table count as locked.
		if ( IsCheatEnabled(Cheat.CHEAT_ALL_LEVELS_AVAILABLE) )
		{
			return LevelStatus.LEVEL_COMPLETED;
		}
	
		if( m_levelProgress.ContainsKey(levelId) )
		{
			return (m_levelProgress[levelId]);				
		}
		
		return (LevelStatus.LEVEL_LOCKED);
	}
	
	public void SetLevelStatus(string levelId, LevelStatus newStatus)
	{
		if(m_levelProgress.ContainsKey(levelId))
		{		
			m_levelProgress[levelId] = newStatus;
          
            int currentWorld = GetLevelGroupFromId(levelId);
			
			if(currentWorld == 8)
			{
				// World 8 unlocks 8-10 by completing or perfecting 8-9. This requires "8-10" to be
				// in the table, because it is read by indexer.
				if(levelId == "8-9")
				{
					 if(m_levelProgress[levelId]== LevelStatus.LEVEL_PERFECT || (m_levelProgress[levelId]== LevelStatus.LEVEL_COMPLETED) )
						 if(m_levelProgress[ "8-10"] == LevelStatus.LEVEL_LOCKED)
							m_levelProgress[ "8-10"] = LevelStatus.LEVEL_UNLOCKED;
				}
			}
			else
			{
	            if (newStatus == LevelStatus.LEVEL_PERFECT)
	            {
	                bool mondoPerfect = true;
	                string subLevelId;
					
	                // In other worlds, X-10 unlocks only when are all perfect. With the
	                // all-levels cheat on, CheckLevelStatus reports COMPLETED, so this never
	                // succeeds.
	                for (int i = 1; i < 10; i++)
	                {
	                    subLevelId = currentWorld + "-" + i;
	                    if (CheckLevelStatus(subLevelId) != GameProgress.LevelStatus.LEVEL_PERFECT)
	                    {
	                        mondoPerfect = false;
	                        break;
	                    }
	                }
				
	                if (mondoPerfect)
	                {
	                    subLevelId = currentWorld + "-10";
	                    if (m_levelProgress.ContainsKey(subLevelId))
	                    {
							// The check on levelId keeps a perfect result for X-10 from being
							// overwritten with UNLOCKED.
							if(m_levelProgress[subLevelId] == LevelStatus.LEVEL_LOCKED && levelId != subLevelId)
							{
	                        	m_levelProgress[subLevelId] = LevelStatus.LEVEL_UNLOCKED;
							}	
	                    }
	                }
	            }
			}
		}
	}
	
	public uint GetScore()
	{
		return m_score;
	}
	
	public void SetScore(uint score)
	{
		m_score = score;
	}
	
	public void UpdateScore(uint points)
	{
		m_score += points;
	}
	
	public uint GetBlueDiamondsCount()
	{
		return m_numDiamonds;
	}
	
	public void SetBlueDiamondsCount(uint diamondsCount)
	{
		m_numDiamonds = diamondsCount;
	}
	
	public void UpdateBlueDiamondCount(uint howMany)
	{
		m_numDiamonds += howMany;
		// Only one 100-gem wrap is handled per call: 95 + 10 gives one extra life and leaves 5.
		// The life is added directly, so CHEAT_DONT_LOSE_LIFES does not block it.
		if (m_numDiamonds >= 100)
		{
			// Un UP!
			Managers.AudioPlayer.PlaySound("1up");
			++m_numLives;
			m_numDiamonds -= 100;
		}
		
		GetAchievementsManager().IncreaseTotalDiamondCount(howMany);
	}
	
	public int GetLives()
	{
		return m_numLives;
	}
	
	public void UpdateLives(int count)
	{
		// The cheat blocks gains as well as losses.
		if (!IsCheatEnabled(Cheat.CHEAT_DONT_LOSE_LIFES))
		{
			m_numLives += count;
		}
	}
	
	public void SetLives(int count)
	{
		m_numLives = count;
	}
	
	public void CollectRedDiamond(Rect pos)
	{
		m_collectedRedDiamonds.Add(pos);
	}
	
	public void PersistCollectedRedDiamonds()
	{
		for (int i = 0; i < m_collectedRedDiamonds.Count; ++i)
		{
			// Only add it if is not already persisted.
			bool persisted = false;
			
			for (int j = 0; j < m_persistedRedDiamonds.Count; ++j)
			{
				// Rect == compares all four values, so a diamond counts as persisted only on an
				// exact match.
				if (m_collectedRedDiamonds[i] == m_persistedRedDiamonds[j])
				{
					persisted = true;
					break;
				}
			}
			
			if (!persisted)
			{
				m_persistedRedDiamonds.Add(m_collectedRedDiamonds[i]);	
			}
		}
		
		m_collectedRedDiamonds.Clear();
	}
	
	public List<Rect> GetCollectedRedDiamonds()
	{
		// This returns the live persisted list. Diamonds that are collected but not yet persisted
		// are not included.
		return m_persistedRedDiamonds;	
	}
	
	public void ResetRedDiamondsState()
	{
		m_collectedRedDiamonds.Clear();
		m_persistedRedDiamonds.Clear();
	}
	
	public void SetPunk(bool isPunk)
	{
		m_isPunk = isPunk;
	}
	
	public bool IsPunk()
	{
		return m_isPunk;
	}
	
	public void SetLastLevelStatus(LevelStatus status)
	{
		m_lastLevelStatus = status; 
	}
	
	public LevelStatus GetLastLevelStatus()
	{
		return m_lastLevelStatus;
	}
	
	public void SetCurrentLevel(string levelName, string levelId)
	{
		m_currentLevel = levelName;
		m_currentLevelId = levelId;
	}
	
	public string GetCurrentLevelName()
	{
		return m_currentLevel;
	}
	
	public string GetCurrentLevelId()
	{
		return m_currentLevelId;
	}
	
	public void SetRespawnEntryId(int id)
	{
		m_respawnEntryId = id;
	}
	
	public int GetRespawnEntryId()
	{
		return m_respawnEntryId;
	}
	
	public void SetCheat(Cheat cheat, bool status)
	{
		m_cheats[ cheat ] = status;
	}
	
	public bool IsCheatEnabled(Cheat cheat)
	{
		// A cheat that was never set counts as disabled.
		if( m_cheats.ContainsKey( cheat ) )
		{
			return m_cheats[ cheat ];
		}
		else
		{
			return false;
		}
	}
	
	public void SetProfileEmpty(bool status)
	{
		m_profileEmpty = status;
	}
	
	public bool IsProfileEmpty()
	{
		return m_profileEmpty;
	}
	
	public void SetCheckpointActivated(int id)
	{
		m_activatedCheckpoints.Add(id);
	}
	
	public bool IsCheckpointActivated(int id)
	{
		return m_activatedCheckpoints.Contains(id);
	}
	
	public void ResetForNewLevel()
	{
		m_activatedCheckpoints.Clear();
		m_collectedRedDiamonds.Clear();
		m_persistedRedDiamonds.Clear();
	}
	
	public void OnGameOver()
	{
		SetBlueDiamondsCount(0);
		SetLives(5);
		ResetForNewLevel();
	}
	
	public void ResetCollectedDiamonds()
	{
		// This drops only the diamonds not yet persisted. ResetForNewLevel clears both lists.
		m_collectedRedDiamonds.Clear();
	}
	
	public void SetTimeLeft(uint time)
	{
		m_timeLeft = time;
	}
	
	public uint GetTimeLeft()
	{
		return m_timeLeft;
	}
	
	public void SetLevelFinished(Game.GameTaskParam param, bool unlockSuccessiveLevel)
	{
		Game game = Game.GetGame();
		
		// A finished sub-level credits its parent level, using the status the parent had stored.
		// The parent bookkeeping is cleared whatever the outcome.
		if ( game.GetCurrentLevel().IsSubLevel() )
		{
			if(param == Game.GameTaskParam.LEVEL_FINISHED || param == Game.GameTaskParam.LEVEL_FINISHED_PERFECT)
			{
				m_currentLevelId = game.m_parentLevelId;
				param = game.m_parentLevelStatus;			 			
			}
			
			game.m_lastParentLevelId = game.m_parentLevelId;
			game.m_parentLevelName = string.Empty;
			game.m_parentLevelId = string.Empty;
			game.m_parentLevelRedDiamondsCollected = 0;
			game.m_parentLevelRedDiamondCount = 0;
			game.m_parentLevelStatus = Game.GameTaskParam.LEVEL_NOT_FINISHED;
		}
		
		// With the all-levels cheat on, finishing a level changes no stored progress.
		if ( !IsCheatEnabled(Cheat.CHEAT_ALL_LEVELS_AVAILABLE) )
		{
			switch (param)
			{
				case Game.GameTaskParam.LEVEL_FINISHED:
				{
					// Unlock successive levels.
					if( CheckLevelStatus( m_currentLevelId ) != LevelStatus.LEVEL_PERFECT )
					{
						SetLevelStatus( m_currentLevelId, LevelStatus.LEVEL_COMPLETED );
					}
					if (unlockSuccessiveLevel)
					{
						UnlockSuccessiveLevel(m_currentLevelId);
					}
					break;
				}

				case Game.GameTaskParam.LEVEL_FINISHED_PERFECT:
				{
					SetLevelStatus( m_currentLevelId, LevelStatus.LEVEL_PERFECT );
					if (unlockSuccessiveLevel)
					{
						UnlockSuccessiveLevel(m_currentLevelId);
					}
					break;
				}
			}
		}
		
		// Any result other than perfect, including not finished, is recorded as COMPLETED.
		SetLastLevelStatus(param == Game.GameTaskParam.LEVEL_FINISHED_PERFECT ? LevelStatus.LEVEL_PERFECT : LevelStatus.LEVEL_COMPLETED);
		
		// Clearing the current level makes Write skip the continue-game data.
		SetCurrentLevel(string.Empty, string.Empty);
		SetRespawnEntryId(0);
	}
	
	public void UnlockSuccessiveLevel(string finishedLevelId)
	{
		string nextLevelUnlocked = WorldMap.GetLevelUnlockedBy(finishedLevelId);
		// An empty result means no level follows. Only a locked successor is changed, so a
		// completed one is never reset to unlocked.
		if (nextLevelUnlocked != string.Empty)
		{
			if ( CheckLevelStatus( nextLevelUnlocked ) == LevelStatus.LEVEL_LOCKED )
			{
				SetLevelStatus(nextLevelUnlocked, LevelStatus.LEVEL_UNLOCKED);
			}
		}
	}
	
	public bool LevelAvailable(string levelId)
	{
		int worldID = GetLevelGroupFromId(levelId);
		// Availability depends on the profile's level pack for the world, not on this level's own
		// status.
		return Game.GetGame().GetCurrentProfile().GetLevelPackStatus(worldID);
	}
	
	public void ResetRespawnState()
	{
		m_currentLevel = string.Empty;
		m_currentLevelId = string.Empty;	
		m_respawnEntryId =  0;
		ResetForNewLevel();
	}
	
	public void UnlockRetroLevel(string levelName)
	{
		// Check if level is already unlocked.
		for (int i = 0; i < m_retroLevels.Count; ++i)
		{
			if (m_retroLevels[i] == levelName)
			{
				return;
			}
		}
		
		// Unlock level.
		m_retroLevels.Add(levelName);
	}
	
    public List<string> GetUnlockedRetroLevels()
    {
        return m_retroLevels;
    }
	
	public AchievementsManager GetAchievementsManager()
	{
		return m_achievementsManager;
	}
	
	public void Write()
	{
		PlayerPrefs.SetInt("NumLives", m_numLives);
		int savedPunk = 0;
		if (m_isPunk)
			savedPunk = 1;
		PlayerPrefs.SetInt("IsPunk", savedPunk);
		PlayerPrefs.SetInt("NumDiamands", (int)m_numDiamonds);
		PlayerPrefs.SetInt("Score", (int)m_score);
		
		m_achievementsManager.Write();
		
		//Convertimos a string los valores del diccionario
		string progressSerialized = string.Empty;
		foreach (KeyValuePair<string, LevelStatus> kvp in m_levelProgress)
		{
			// Pairs are written with a trailing comma, e.g. "1-1,1,1-2,0,". Read splits this into
			// 5 parts and uses 5/2 = 2 pairs, so the empty tail is dropped.
			progressSerialized += kvp.Key + "," + (int)kvp.Value + ",";	 
		}

		PlayerPrefs.SetString("LevelProgress", progressSerialized);
		
		
		// Unlocked retro levels.
		string unlockedRetroLevelsSerialized = string.Empty;
		for (int i = 0; i < m_retroLevels.Count; ++i)
		{
			unlockedRetroLevelsSerialized += m_retroLevels[i];
			if (i < m_retroLevels.Count - 1)
			{
				unlockedRetroLevelsSerialized += ",";
			}
		}
		PlayerPrefs.SetString("RetroLevels", unlockedRetroLevelsSerialized);
	
		PlayerPrefs.SetString("CurrentLevel", m_currentLevel);
		// Read checks the same condition, so the continue data is only meaningful while
		// CurrentLevel is non-empty.
		if (m_currentLevel != string.Empty)
		{
			//
			// Only save the additional level information if we are in level. In other case,
			// leave it as it is so we continue in the same state as when we left the game.
			//
			
			PlayerPrefs.SetString("CurrentLevelId", m_currentLevelId);
			PlayerPrefs.SetInt("RespawnEntryId", m_respawnEntryId);
			
			string activatedCheckpointsSerialized = string.Empty;
			for (int i = 0; i < m_activatedCheckpoints.Count; ++i)
			{
				activatedCheckpointsSerialized += m_activatedCheckpoints[i] +",";
				if (i < m_activatedCheckpoints.Count - 1)
				{
					activatedCheckpointsSerialized += ",";
				}
			}
			
			PlayerPrefs.SetString("ActivatedCheckpoints", activatedCheckpointsSerialized);

			// Red diamonds.
			string persistedRedDiamondsSerialized = string.Empty;			
			for (int i = 0; i < m_persistedRedDiamonds.Count; ++i)
			{
				// Four integers are written per rect, so fractional positions are truncated. Read
				// rebuilds rects from groups of four and ignores a partial group.
				persistedRedDiamondsSerialized +=	(int)m_persistedRedDiamonds[i].x + "," + 
													(int)m_persistedRedDiamonds[i].y + "," + 
													(int)m_persistedRedDiamonds[i].width + "," +
													(int)m_persistedRedDiamonds[i].height;

				if (i < m_persistedRedDiamonds.Count - 1)
				{
					persistedRedDiamondsSerialized += ",";
				}
			}
			
			PlayerPrefs.SetString("PersistedRedDiamonds", persistedRedDiamondsSerialized);
		}		
	}
	
	public void Read()
	{
		// PlayerPrefs returns 0 for missing int keys, so a profile that was never written reads
		// zero lives.
		m_numLives = PlayerPrefs.GetInt("NumLives");
		m_isPunk = false;
		if (PlayerPrefs.GetInt("IsPunk") == 1)
			m_isPunk = true;
		m_numDiamonds = (uint)PlayerPrefs.GetInt("NumDiamands");
		m_score = (uint)PlayerPrefs.GetInt("Score");

		m_achievementsManager.Read();
		
		// Read level progress.
		string[] progress = PlayerPrefs.GetString("LevelProgress").Split(',');

		m_levelProgress.Clear();
		// A non-numeric status makes Convert.ToInt32 throw a FormatException.
		for (int i=0; i<(progress.Length/2); i++)
			m_levelProgress[progress[i*2]] = (LevelStatus)System.Convert.ToInt32(progress[i*2+1]);
		
		// Read retro levels.
		string[] retroLvls = PlayerPrefs.GetString("RetroLevels").Split(',');
		m_retroLevels.Clear();
		for (int i = 0; i < retroLvls.Length; ++i)
		{
			// Empty entries are skipped, so a missing or empty key gives an empty list.
			if (retroLvls[i] != string.Empty)
			{
				m_retroLevels.Add(retroLvls[i]);
			}
		}
		
		// Read continue game information.
		m_currentLevel = PlayerPrefs.GetString("CurrentLevel");
		if (m_currentLevel != string.Empty)
		{
			// Only read values if the user is playing.
			m_currentLevelId = PlayerPrefs.GetString("CurrentLevelId");
			m_respawnEntryId = PlayerPrefs.GetInt("RespawnEntryId");
			
			// Read activated checkpoints.
			string activatedCheckpointsSerialized = PlayerPrefs.GetString("ActivatedCheckpoints");
			m_activatedCheckpoints.Clear();
			if (activatedCheckpointsSerialized != string.Empty)
			{
				Debug.Log("X"+activatedCheckpointsSerialized+"X");
				string[] activatedCheckpoints = activatedCheckpointsSerialized.Split(',');
				for (int i = 0; i < activatedCheckpoints.Length; ++i)
				{
					
					// Empty entries are skipped, so consecutive or trailing commas add no
					// checkpoint.
					if (activatedCheckpoints[i] != string.Empty)
					{
						m_activatedCheckpoints.Add( System.Convert.ToInt32(activatedCheckpoints[i]) );	
					}
				}
			}
			
			// Read red diamonds.
			string persistedRedDiamondsSerialized = PlayerPrefs.GetString("PersistedRedDiamonds");
			m_persistedRedDiamonds.Clear();
			if (persistedRedDiamondsSerialized != string.Empty)
			{
				string[] persistedRedDiamonds = persistedRedDiamondsSerialized.Split(',');
				for (int i = 0; i < persistedRedDiamonds.Length/4; ++i)
				{
					m_persistedRedDiamonds.Add(	new Rect(	System.Convert.ToInt32(persistedRedDiamonds[i*4]),
															System.Convert.ToInt32(persistedRedDiamonds[i*4+1]),
															System.Convert.ToInt32(persistedRedDiamonds[i*4+2]),
															System.Convert.ToInt32(persistedRedDiamonds[i*4+3])   ));	
				}
			}			
		}
	}
	
	public int GetLevelGroupFromId(string levelId)
	{
		string[] parts = levelId.Split('-');
		return System.Convert.ToInt32( parts [ 0 ] );
	}
}
