/*
 * Builds a vertically scrolling list of achievement names, with a coin image beside each unlocked
 * one. Init sets the touch rectangle, creates the shared font and maps achievement ids to text
 * keys. Fill must run after Init: it creates one coin and one text string per map entry, stacks
 * the rows downward by coin height and stores the total height in m_height. UpdateTimed places
 * every row each tick from the shared scroll offset m_dy and hides rows outside the visible band.
 * The touch handlers change m_dy from drag movement and keep it inside clamped bounds.
 */
using UnityEngine;
using System.Collections.Generic;

public class AchivementsList : UIObject
{
    /// <summary>
    /// Layout and display objects for one row. It is a struct held by value in the list, so reading
    /// an element yields a copy of the values stored by Fill.
    /// </summary>
    private struct AchivementStatus
    {
        public int nameX;
        public int nameY;

        public int coinX;
        public int coinY;

        public string name;
        public bool enabled;

        public GlFontString m_oText;
        public UIDisplayObject m_oCoin;
    };

    /// <summary>
    /// Event position from the previous touch callback. OnMove takes deltas from it, and it is
    /// reset on touch and enter so a new drag does not jump by the distance since the last one.
    /// </summary>
    private Vector2 m_lastPosition;

	List<AchivementStatus> m_achivements = new List<AchivementStatus>();

    /// <summary>
    /// Fill walks this dictionary, so rows appear in its enumeration order. Each value is a text
    /// key that Fill resolves through Texts.
    /// </summary>
    Dictionary<AchievementsManager.AchievementId, string> m_achivementStrings = new Dictionary<AchievementsManager.AchievementId, string>();

    /// <summary>
    /// Total content height, the sum of all coin heights, set by Fill and used to bound scrolling.
    /// </summary>
    int m_height;
    /// <summary>
    /// Scroll offset added to every row's y. It is 0 at the top and becomes negative as the list
    /// scrolls down.
    /// </summary>
    int m_dy;

    GlFont m_oFont;

    public AchivementsList()
    {
    }

    public static AchivementsList Create(string name)
    {
        GameObject go = new GameObject(name);

        return (AchivementsList)go.AddComponent(typeof(AchivementsList));
    }

    public void Init(UIDialog oDialog)
    {
        Init(oDialog, -1, 0);

        m_dy = 0;


        m_oFont = GlFont.Create("musictrack_font");
        m_oFont.Init("musictrack_font");
        m_oFont.transform.parent = transform;



        // Touch rectangle. UpdateTimed also uses m_nTouchY to offset rows, and OnMove uses
        // m_nTouchHeight to bound scrolling.
        m_nTouchX = 10;
        m_nTouchY = -264;
        m_nTouchWidth = 602;
        m_nTouchHeight = 630;

        // Entries are set through the indexer, so assigning an id twice replaces its key instead
        // of adding a second row.
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_FIRST_CLASS] = "GS_74";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_DIAMOND_FEVER] = "GS_75";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_OLD_SCHOOL] = "GS_76";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_MONSTER_HUNTER] = "GS_77";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_SECRET_AGENT] = "GS_78";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_CHAMPION] = "GS_79";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_PERFECT] = "GS_80";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_ROBINSON_CRUSOE] = "GS_81";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_BOSS_KILLER] = "GS_82";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_SUPER_DIAMOND_FEVER] = "GS_83";

        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_KANGOO_JUMPER] = "GS_84";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_PUNKER] = "GS_85";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_REFRESHED] = "GS_86";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_SHOOTER] = "GS_88";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_AIR_JUMP] = "GS_89";

        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_DOUBLE_JUMP] = "GS_90";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_TRIPLE_JUMP] = "GS_91";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_COMBO_KILLER] = "GS_92";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_COMBO_SHOOTER] = "GS_93";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_BUBBLE_HEAD] = "GS_94";

        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_ZEPPELIN] = "GS_95";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_BLOCK_SHAKER] = "GS_96";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_SPRINTER] = "GS_97";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_OWL] = "GS_98";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_KILLER_OWL] = "GS_99";

        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_BEE] = "GS_100";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_KILLER_BEE] = "GS_101";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_BUG] = "GS_102";

        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_JELLYFISH] = "GS_105";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_EYE] = "GS_106";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_KILLER_EYE] = "GS_107";
        m_achivementStrings[AchievementsManager.AchievementId.ACHIEVEMENT_DRAGON_BUNNY] = "GS_108";

    }

    public void Fill()
    {
        AchievementsManager achievementsManager = Game.GetGame().GetCurrentProfile().GetGameProgress().GetAchievementsManager();



        // Top of the current row, advanced by each coin's height.
        int y = 0;
        foreach (KeyValuePair<AchievementsManager.AchievementId, string> status in m_achivementStrings)
        {
            AchivementStatus oStatus = new AchivementStatus();

            oStatus.name = Texts.GetTexts().Get(status.Value);
            oStatus.enabled = achievementsManager.IsAchievementUnlocked(status.Key);


            oStatus.coinX = 0;
            oStatus.coinY = y;


            // A coin is created for every row, locked or not. UpdateTimed decides whether it is
            // shown.
            oStatus.m_oCoin = UIDisplayObject.Create("coin", oStatus.coinX, oStatus.coinY, -1.8f, "common_interface/profile_screens/coin", string.Empty);
            oStatus.m_oCoin.transform.parent = transform;


            oStatus.nameX = 144;
            // Centres the text on the coin using integer division. For example, a coin 60 high and
            // a font 20 high give nameY = y + 20.
            oStatus.nameY = y + (oStatus.m_oCoin.m_nHeight - m_oFont.GetHeight()) / 2;

        

            GlFontString oText = GlFontString.Create();
            oText.Init(m_oFont);
            oText.SetText(oStatus.name);
            oText.transform.parent = transform;
            oStatus.m_oText = oText;
            
            m_achivements.Add(oStatus);

            y += oStatus.m_oCoin.m_nHeight;
        }

        // Rows are stacked with no gaps, so the final y is the full list height.
        m_height = y;
  
    }

    protected override void UpdateTimed(int nDelta)
    {
        for (int i = 0; i < m_achivements.Count; ++i)
        {
            AchivementStatus oStatus = m_achivements[i];

            // Rows are shifted down by -m_nTouchY and by the scroll. For example, m_nTouchY -264,
            // coinY 120 and m_dy -50 give y = 264 + 120 - 50 = 334.
            Vector2 coinPos = new Vector2(oStatus.coinX, -m_nTouchY + oStatus.coinY + m_dy);
            Vector2 namePos = new Vector2(oStatus.nameX, -m_nTouchY + oStatus.nameY + m_dy);


            // Only the name's y decides visibility. A row shows only when that y lies between
            // -m_nTouchY and the target screen height.
            if (namePos.y >= -m_nTouchY &&
                namePos.y <= UserInterface.TARGET_SCREEN_HEIGHT)
            {

                // Locked achievements show only their name. The coin is moved and shown only when
                // the achievement is unlocked.
                if (oStatus.enabled)
                {
                    oStatus.m_oCoin.SetPosition((int)coinPos.x, -(int)coinPos.y);
                    oStatus.m_oCoin.SetUIVisible(true);
                }
                else
                {
                    oStatus.m_oCoin.SetUIVisible(false);
                }


                // The text takes the positive y as is, while the coin gets y negated in its
                // SetPosition call.
                oStatus.m_oText.SetPosition(namePos);
                oStatus.m_oText.SetVisible(true);


             
            }
            else
            {
                oStatus.m_oText.SetVisible(false);
                oStatus.m_oCoin.SetUIVisible(false);
            }
        }
    }

    public override void OnTouch() { m_lastPosition = m_eventPosition; }
    public override void OnRelease() { }
    public override void OnExit() { }
    public override void OnEnter() { m_lastPosition = m_eventPosition; }
    public override void OnMove()
    {
        // Only the vertical part of the drag is used.
        Vector2 delta = m_eventPosition - m_lastPosition;
        m_lastPosition = m_eventPosition;

        m_dy += (int)delta.y;

        // Clamps the scroll so the list cannot move past its top, and past its end by no more than
        // half the touch height. For example, m_height 1200 and m_nTouchHeight 630 give a lowest
        // offset of -1200 + 315 = -885.
        if (m_dy > 0)
        {
            m_dy = 0;
        }
        else if (m_dy < -m_height + m_nTouchHeight/2)
        {
            m_dy = -m_height + m_nTouchHeight/2;
        }
    }
}
