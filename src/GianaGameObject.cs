/*
 * On Start, registers its LevelObject or Enemy component with the current level as its flags
 * select (by default only as a level object), and unlocks a configured achievement when the hero
 * kills it.
 */
using UnityEngine;

public class GianaGameObject : MonoBehaviour
{
	void Start()
	{
		if(m_AddAsGameObject)
		{
			Game.GetGame().GetCurrentLevel().AddGameObject(GetComponent<LevelObject>());
		}

		if(m_AddAsEnemy)
		{
			Game.GetGame().GetCurrentLevel().AddEnemy(GetComponent<Enemy>());
		}
	}

	public void OnKilledByHero()
	{
		// Null means no achievement is configured.
		if(m_killedAchievementId != AchievementsManager.AchievementId.Null)
		{
			Game.GetGame().GetGameProgress().GetAchievementsManager().UnlockAchievement(m_killedAchievementId);
		}
	}

	public AchievementsManager.AchievementId m_killedAchievementId;
	public bool m_AddAsEnemy;
	public bool m_AddAsGameObject = true;
}
