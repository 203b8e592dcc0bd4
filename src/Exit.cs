/*
 * Reads an exit's id, rectangle and target from level XML, widens the rectangle into a collision
 * box, and reacts when the hero touches it. Map and Boss exits act at most once per instance,
 * guarded by m_transferInProgress. They act only while the hero is falling, jumping or not moving.
 * Local exits start a shared two-phase white fade that UpdateTimed advances each tick on the exit
 * held in s_teleporting. The teleport happens when the screen is fully white, and the fade state
 * resets after fading back.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Trigger area that works in one of three ways. Map finishes the level. Local teleports to the
/// entry with the same id. Boss loads another map. Teleport state is static, so only one fade runs
/// at a time across all exits; the exit that started it advances it.
/// </summary>
public class Exit : LevelObject
{
    private enum ExitTarget
    {
        Map,
        Local,
        Boss
    }
    
    /// <summary>
    /// Values for s_state: counting up toward white, then counting back down.
    /// </summary>
    private const int FADE_TO_WHITE = 0;
    private const int FADE_BACK = 1;
    
    /// <summary>
    /// Current fade phase, shared by every exit.
    /// </summary>
    private static int s_state;
    /// <summary>
    /// The exit that started the running fade, or null when none runs; only this exit's UpdateTimed
    /// advances the fade.
    /// </summary>
    private static Exit s_teleporting;
    /// <summary>
    /// Milliseconds counted up past 500 while fading to white, then counted back down to zero.
    /// </summary>
    private static long s_fadeTime;
    /// <summary>
    /// Entry id to teleport to, copied from the touched exit's m_id.
    /// </summary>
    private static int s_teleportId = -1;
    
    private int m_id;
    private ExitTarget m_target;
    private string m_bossMap;
    /// <summary>
    /// Set once a Map or Boss transfer begins and never cleared, so touches in later frames don't
    /// start it again.
    /// </summary>
    private bool m_transferInProgress;
    private Game m_game;
    private GianaLevel m_level;
    private Giana m_giana;

    public override void Parse(XMLNode node)
    {
        base.Parse(node);
        String idStr = ParseXmlProperty(node, "id");
        String rectStr = ParseXmlProperty(node, "rect");
        String targetStr = ParseXmlProperty(node, "target");
        
        // The rect property holds four space-separated numbers (x, y, width, height), parsed with
        // the invariant culture so '.' is always the decimal point.
        String[] rectArr = rectStr.Split(' ');
        Rect r = new Rect(Convert.ToSingle(rectArr[0], CultureInfo.InvariantCulture), Convert.ToSingle(rectArr[1], CultureInfo.InvariantCulture), 
            Convert.ToSingle(rectArr[2], CultureInfo.InvariantCulture), Convert.ToSingle(rectArr[3], CultureInfo.InvariantCulture));
        // Grows the box: x moves left by one width, y moves up by half a height, width becomes
        // four times and height twice. Example: "10 20 8 6" gives x 2, y 17, width 32, height 12.
        r.x -= r.width;
        r.y -= r.height / 2;
        r.width *= 4;
        r.height *= 2;
        // A zero height falls back to 64 so the box is never flat.
        if (r.height == 0) r.height = 64;
        
        // Convert.ToInt16 throws on text that is not an integer or lies outside the short range.
        m_id = Convert.ToInt16(idStr);

        // Any target other than "map" or "local" is taken as the name of a map to load, and the
        // exit becomes a Boss exit.
        if (targetStr == "map")
            m_target = ExitTarget.Map;
        else if (targetStr == "local")
            m_target = ExitTarget.Local;
        else
        {
            m_target = ExitTarget.Boss;
            m_bossMap = targetStr;
        }

        // Doubles x, y and width but not height; continuing the example, the box becomes x 4, y
        // 34, width 64, height 12.
        r.x *= 2;
        r.y *= 2;
        r.width *= 2;
        // The same rectangle serves as both the general collision box and the hero collision box.
        SetCollisionBox(r);
        SetHeroCollisionBox(r);

    }
    
    protected override void Start()
    {
        // Caches game, level and hero; CollisionWithHero reads m_giana and m_game, so it relies on
        // Start having run.
        m_game = Game.GetGame();
        m_level = m_game.GetCurrentLevel();
        m_giana = m_level.m_giana;
        base.Start();
    }

    protected override void UpdateTimed(int delta)
    {
        base.UpdateTimed(delta);

        // Only the exit that began the fade steps it, so the shared static state advances once per
        // tick rather than once per exit.
        if (s_teleporting == this)
        {
            UpdateTeleporting(delta);
        }
    }

    public override void CollisionWithHero()
    {
        // Stops the hero on every touch, whatever the target.
        m_giana.MoveStop();
        switch (m_target)
        {
            case ExitTarget.Map:
            {
                if (!m_transferInProgress)
                {
                    // The level ends only while the hero is falling, jumping or has no move state;
                    // walking or running through the box does nothing yet.
                    if ((m_giana.GetState() & Character.CharacterState.STATE_FALLING) == Character.CharacterState.STATE_FALLING || 
                        (m_giana.GetState() & Character.CharacterState.STATE_JUMPING) == Character.CharacterState.STATE_JUMPING ||
                        m_giana.GetMoveState() == Character.CharacterMoveState.MOVE_NONE)
                    {
                        m_transferInProgress = true;

                        // Levels 1-1 and 1-9 each unlock their own achievement before results are
                        // saved.
                        if (m_game.GetGameProgress().GetCurrentLevelId() == "1-1")
                        {
                            m_game.GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACHIEVEMENT_FIRST_CLASS);
                        }
                        else if (m_game.GetGameProgress().GetCurrentLevelId() == "1-9")
                        {
                            m_game.GetGameProgress().GetAchievementsManager().UnlockAchievement(AchievementsManager.AchievementId.ACHIEVEMENT_ROBINSON_CRUSOE);
                        }
                        
                        // save stats
                        m_game.GetGameProgress().SetTimeLeft((uint)m_game.GetCurrentLevel().GetTime());
                        // The remaining time is stored first, then the finish result (perfect or
                        // plain, from IsPerfect) is stored, and only then does the summary screen
                        // open.
                        m_game.GetGameProgress().SetLevelFinished(m_game.GetCurrentLevel().IsPerfect() ? Game.GameTaskParam.LEVEL_FINISHED_PERFECT : Game.GameTaskParam.LEVEL_FINISHED, true);                            
                        
                        m_game.GoToLevelSummary();
                    }
                }
                break;
            }
            case ExitTarget.Local:
            {
                // Static: while any teleport is fading, touching a Local exit does nothing.
                if (!s_teleporting)
                {
                    // Hero collision is switched off when the fade starts.
                    m_giana.SetColliding(false);
                    Managers.AudioPlayer.PlaySound("teleporter");

                    // begin fade
                    s_teleporting = this;
                    s_teleportId = m_id;
                    s_state = FADE_TO_WHITE;
                    s_fadeTime = 0;
                    
                    Texture2D whiteFade = (Texture2D)Resources.Load("common_interface/fade_white");
                    // Adds a white camera overlay and fades it in over 0.5 seconds, matching the
                    // 500 ms threshold in UpdateTeleporting.
                    iTween.CameraFadeAdd(whiteFade);
                    iTween.CameraFadeTo(1,0.5f);
                    
                }
                break;
            }
            case ExitTarget.Boss:
            {
                if (!m_transferInProgress)
                {
                    if ((m_giana.GetState() & Character.CharacterState.STATE_FALLING) == Character.CharacterState.STATE_FALLING || 
                        (m_giana.GetState() & Character.CharacterState.STATE_JUMPING) == Character.CharacterState.STATE_JUMPING ||
                        m_giana.GetMoveState() == Character.CharacterMoveState.MOVE_NONE)
                    {
                        m_transferInProgress = true;

                        // special case for main menu
                        if (m_game.GetGameProgress().GetCurrentLevelName() == "giana_start")
                        {
                            // Touching a Boss exit in the level named giana_start starts grass01
                            // as level 1-1 instead of loading m_bossMap.
                            m_game.StartLevel("grass01", "1-1", 1, false);
                        }
                        else if (m_bossMap.Contains("classicmode"))
                        {
                            m_game.GetGameProgress().UnlockRetroLevel(m_bossMap);
                            
                            // Drops the first 11 characters, the length of "classicmode". Example:
                            // "classicmode05" leaves "05", which ToInt16 and ToString turn into
                            // "5".
                            String mapId = m_bossMap.Remove(0, 11);
                            int mapIdNum = Convert.ToInt16(mapId);
                            m_game.StartLevel(m_bossMap, mapIdNum.ToString(), 0, true);
                        }
                        else
                        {
                            // Other boss maps start as a sub-level that carries the current
                            // level's name, id, red diamond counts and finish result along with
                            // m_bossMap.
                            m_game.StartSubLevel(m_game.GetGameProgress().GetCurrentLevelName(), 
                                m_game.GetGameProgress().GetCurrentLevelId(),
                                m_game.GetCurrentLevel().GetRedDiamondsCollected(),
                                m_game.GetCurrentLevel().GetRedDiamondCount(),
                                m_game.GetCurrentLevel().IsPerfect() ? Game.GameTaskParam.LEVEL_FINISHED_PERFECT : Game.GameTaskParam.LEVEL_FINISHED,
                                m_bossMap, "0-0", 0, false);
                        }
                    }
                }
                break;
            }
        }
        
        
    }

    /// <summary>
    /// Phase one adds delta to s_fadeTime. Once it passes 500 ms, it starts fading back and
    /// teleports the hero to entry s_teleportId while the screen is white. Phase two subtracts
    /// delta from the same time. At zero or below, it clears s_teleporting, which lets Local exits
    /// fire again, and removes the overlay. With 16 ms ticks, 32 ticks reach 512, and 32 more bring
    /// it back to 0.
    /// </summary>
    private void UpdateTeleporting(int delta)
    {
        if (s_teleporting)
        {
            if (s_state == FADE_TO_WHITE)
            {
                s_fadeTime += delta;
                if (s_fadeTime > 500)
                {
                    s_state = FADE_BACK;
                    iTween.CameraFadeTo(0,0.5f);
                    Game.GetGame().GetCurrentLevel().TeleportToEntry(s_teleportId);
                }
            }
            else if (s_state == FADE_BACK)
            {
                s_fadeTime -= delta;
                if (s_fadeTime <= 0)
                {
                    s_state = FADE_TO_WHITE;
                    s_fadeTime = 0;
                    s_teleporting = null;
                    iTween.CameraFadeDestroy();
                }
            }
            
        }
    }
}
