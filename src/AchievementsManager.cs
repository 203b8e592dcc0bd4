/*
 * Tracks which achievements are unlocked and the running counters that unlock some of them, and
 * stores both in PlayerPrefs. Every unlock, direct or from a counter, goes through
 * UnlockAchievement, which ignores Null and repeats. Read replaces the in-memory state with the
 * saved state, and Write saves the current state. SynchronizeWithOpenFeint sends every unlocked id
 * to OpenFeintController.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The unlocked achievements and the counters that unlock some of them, saved in PlayerPrefs.
/// </summary>
public class AchievementsManager
{
	/// <summary>
	/// Ids are saved as their int values, so inserting or reordering members changes what existing
	/// saved profiles mean.
	/// </summary>
	public enum AchievementId
	{
		Null = 0,
		ACHIEVEMENT_FIRST_CLASS,
		ACHIEVEMENT_DIAMOND_FEVER,
		ACHIEVEMENT_OLD_SCHOOL,
		ACHIEVEMENT_MONSTER_HUNTER,
		ACHIEVEMENT_SECRET_AGENT,
		ACHIEVEMENT_CHAMPION,
		ACHIEVEMENT_PERFECT,
		ACHIEVEMENT_ROBINSON_CRUSOE,
		ACHIEVEMENT_BOSS_KILLER,
		ACHIEVEMENT_SUPER_DIAMOND_FEVER,
		ACHIEVEMENT_KANGOO_JUMPER,
		ACHIEVEMENT_PUNKER,
		ACHIEVEMENT_REFRESHED,
		ACHIEVEMENT_SHOOTER,
		ACHIEVEMENT_AIR_JUMP,
		ACHIEVEMENT_DOUBLE_JUMP,
		ACHIEVEMENT_TRIPLE_JUMP,
		ACHIEVEMENT_COMBO_KILLER,
		ACHIEVEMENT_COMBO_SHOOTER,
		ACHIEVEMENT_BUBBLE_HEAD,
		ACHIEVEMENT_ZEPPELIN,
		ACHIEVEMENT_BLOCK_SHAKER,
		ACHIEVEMENT_SPRINTER,
		ACHIEVEMENT_OWL,
		ACHIEVEMENT_KILLER_OWL,
		ACHIEVEMENT_BEE,
		ACHIEVEMENT_KILLER_BEE,
		ACHIEVEMENT_BUG,
		ACHIEVEMENT_JELLYFISH,
		ACHIEVEMENT_EYE,
		ACHIEVEMENT_KILLER_EYE,
		ACHIEVEMENT_DRAGON_BUNNY
	}

	/// <summary>
	/// The counters are compared with &gt;=, so the first call that reaches a threshold unlocks its
	/// achievement. For example, IncreaseTotalDiamondCount(1000) from 0 unlocks both diamond
	/// achievements at once.
	/// </summary>
	private const uint DIAMONDS_FEVER = 100;
	private const uint DIAMONDS_SUPER_FEVER = 1000;
	private const uint KILLS_MONSTER_HUNTER = 50;
	private const uint JUMPS_KANGOO_JUMPER = 500;
	private const uint BLOCKS_BLOCK_SHAKER = 50;

	private List<AchievementId> m_unlocked = new List<AchievementId>();
	private uint m_diamondCount;
	private uint m_killCount;
	private uint m_jumpCount;
	private uint m_destroyedBlocksCount;
	private bool m_hasBeenGameOver;

	public void ResetAchievements()
	{
		m_unlocked.Clear();
		m_diamondCount = 0;
		m_killCount = 0;
		m_jumpCount = 0;
		m_destroyedBlocksCount = 0;
		m_hasBeenGameOver = false;
	}

	public void UnlockAchievement(AchievementId id)
	{
		// Null and ids already in the list are dropped, so the count stays the number of distinct
		// unlocked ids.
		if (id != AchievementId.Null && !m_unlocked.Contains(id))
		{
			m_unlocked.Add(id);
		}
	}

	public bool IsAchievementUnlocked(AchievementId id)
	{
		return m_unlocked.Contains(id);
	}

	public uint GetUnlockedAchievementCount()
	{
		return (uint)m_unlocked.Count;
	}

	public void IncreaseTotalDiamondCount(uint n)
	{
		m_diamondCount += n;
		if (m_diamondCount >= DIAMONDS_FEVER)
		{
			UnlockAchievement(AchievementId.ACHIEVEMENT_DIAMOND_FEVER);
		}
		if (m_diamondCount >= DIAMONDS_SUPER_FEVER)
		{
			UnlockAchievement(AchievementId.ACHIEVEMENT_SUPER_DIAMOND_FEVER);
		}
	}

	public void IncreaseKillCount()
	{
		// The counter is incremented before the compare, so the 50th kill (49 becomes 50) unlocks
		// the achievement.
		if (++m_killCount >= KILLS_MONSTER_HUNTER)
		{
			UnlockAchievement(AchievementId.ACHIEVEMENT_MONSTER_HUNTER);
		}
	}

	public void IncreaseJumpCount()
	{
		if (++m_jumpCount >= JUMPS_KANGOO_JUMPER)
		{
			UnlockAchievement(AchievementId.ACHIEVEMENT_KANGOO_JUMPER);
		}
	}

	public void IncreaseDestroyedBlocksCount()
	{
		if (++m_destroyedBlocksCount >= BLOCKS_BLOCK_SHAKER)
		{
			UnlockAchievement(AchievementId.ACHIEVEMENT_BLOCK_SHAKER);
		}
	}

	// Saved only; no rule reads it.
	public void SetHasBeenGameOver(bool b)
	{
		m_hasBeenGameOver = b;
	}

	// Unlocked ids as ints, comma separated, and the counters.
	public void Write()
	{
		string unlocked = string.Empty;
		for (int i = 0; i < m_unlocked.Count; i++)
		{
			if (i > 0)
			{
				unlocked += ",";
			}
			// The list [1, 2] is saved as "1,2"; an empty list is saved as an empty string.
			unlocked += (int)m_unlocked[i];
		}
		PlayerPrefs.SetString("Achievements", unlocked);
		PlayerPrefs.SetInt("AchDiamonds", (int)m_diamondCount);
		PlayerPrefs.SetInt("AchKills", (int)m_killCount);
		PlayerPrefs.SetInt("AchJumps", (int)m_jumpCount);
		PlayerPrefs.SetInt("AchBlocks", (int)m_destroyedBlocksCount);
		PlayerPrefs.SetInt("AchGameOver", m_hasBeenGameOver ? 1 : 0);
	}

	// A missing key reads 0 or "", so a profile never written has nothing unlocked.
	public void Read()
	{
		m_unlocked.Clear();
		// Empty entries are removed, so an empty or missing string gives no ids instead of a parse
		// of "".
		string[] ids = PlayerPrefs.GetString("Achievements").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
		foreach (string id in ids)
		{
			// Because this goes through UnlockAchievement, a saved Null or a repeated id is
			// dropped here as well.
			UnlockAchievement((AchievementId)int.Parse(id));
		}
		// The counters are restored as stored, and thresholds are not checked again on read.
		m_diamondCount = (uint)PlayerPrefs.GetInt("AchDiamonds");
		m_killCount = (uint)PlayerPrefs.GetInt("AchKills");
		m_jumpCount = (uint)PlayerPrefs.GetInt("AchJumps");
		m_destroyedBlocksCount = (uint)PlayerPrefs.GetInt("AchBlocks");
		m_hasBeenGameOver = PlayerPrefs.GetInt("AchGameOver") == 1;
	}

	public void SynchronizeWithOpenFeint()
	{
		// Every unlocked id is sent as its int value on each call, including ids that were sent
		// before.
		foreach (AchievementId id in m_unlocked)
		{
			OpenFeintController.UnlockAchievement((int)id);
		}
	}
}
