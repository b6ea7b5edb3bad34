/*
 * Runs one level on a 9×9 board. On Start it reads the level text asset from Resources
 * "Maps/<level>": prefixed lines set mode flags, limits, star thresholds, goals, boss, bomb, guide
 * and skill settings, and unprefixed lines fill the map grid. It then places the pending sun, gold
 * keys and cloud covers, and pushes the goals and counters to UIHeadManager. During play other
 * components call back into it to count moves, add score, revive, reveal pending cells, draw
 * random item colours from the ItemRates weights and launch the active college skill, whose shots
 * land through the public CollegeSkill_* callbacks. It hands control back to M_GamePlay by setting
 * its m_gameState and waitTime, and it writes level results through M_GameData.
 */
using CommonCode;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

#pragma warning disable 0618
/// <summary>
/// Awake stores the newest instance in the static Instance. Most of the public flags and counters
/// below start at their defaults and are filled by InitMap from the level file.
/// </summary>
public class LevelManager : MonoBehaviour
{
    public GameObject m_ScoreShow;
    public GameObject m_GoldKey;
    public GameObject m_PendingItem_Sun;
    public GameObject m_PendingItem_Cloud;
    public GameObject m_Hero_Harvest;
    public GameObject m_LevelTarget;
    public GameObject m_GuideCanvas;
    public GameObject m_Pudding;
    /// <summary>
    /// Assigned in Awake. A second LevelManager in the scene would replace the first one here.
    /// </summary>
    public static LevelManager Instance = null;

    /// <summary>
    /// Added to the harvest hero's local position in waitToHarvest, after the hero is spawned and
    /// scaled to 0.8.
    /// </summary>
    [SerializeField] private Vector3 _heroPosOffset;

    /// <summary>
    /// The sun object that InitMap spawns when a PEND line enables the pending mode.
    /// tryCollectGoldKeys asks it to run its CheckFree.
    /// </summary>
    private GameObject PendingItemInLevel;

    [HideInInspector]
    public HeroManager m_heroManager;

    public GameObject[] m_Items;

    public Sprite[] m_Needs;

    [HideInInspector]
    public bool isRevivedByAds;

    [HideInInspector]
    public bool isBossSkillLaunch;

    [HideInInspector]
    public bool isMod_Collect = false;

    [HideInInspector]
    public bool isCollection1Full = false;

    [HideInInspector]
    public bool isCollection2Full = false;

    [HideInInspector]
    public bool isCollection3Full = false;

    [HideInInspector]
    public bool isModBoss = false;

    [HideInInspector]
    public bool isModKey = false;

    [HideInInspector]
    public bool isMod_SpecailCollect = false;

    [HideInInspector]
    public bool isMod_Scorched = false;

    [HideInInspector]
    public bool isMod_MagicGrass = false;

    [HideInInspector]
    public bool isMod_SantaGift = false;

    [HideInInspector]
    public bool isMod_BombBox = false;

    [HideInInspector]
    public bool isMod_Dragon = false;

    [HideInInspector]
    public bool isMod_CollegeSkill = false;

    [HideInInspector]
    public bool isMod_Hard = false;

    [HideInInspector]
    public bool isMod_Guide = false;

    [HideInInspector]
    public bool isSwapToStopGuide = false;

    [HideInInspector]
    public bool isGuiding = false;

    [HideInInspector]
    public bool isHideCondisions = false;

    [HideInInspector]
    public bool isModPending = false;

    [HideInInspector]
    public bool isPendOver = false;

    [HideInInspector]
    public bool isPendDropOver = false;

    [HideInInspector]
    public bool isModBless = false;

    [HideInInspector]
    public bool isCollegeSkillLaunching = false;

    [HideInInspector]
    public bool isMod_MagicBottle = false;

    [HideInInspector]
    public bool isLevelEnd = false;

    [HideInInspector]
    public bool isGameOver = false;

    /// <summary>
    /// Mode number from the GM line. 1 sets isMod_Collect, 2 sets isMod_SpecailCollect, 3 sets
    /// isModBoss, and 4 sets both isMod_Collect and isModKey. Any other value sets no flag.
    /// </summary>
    [HideInInspector]
    public int GameMod = 0;

    /// <summary>
    /// Read from the first LMT field. 0 stores the second field in LevelStep and StepLeft as a move
    /// limit; any other value stores it in LevelTime.
    /// </summary>
    [HideInInspector]
    public int LimitType = 0;

    /// <summary>
    /// Counts revives made without ads. moveOnce only tries easy mode while this is 0 and
    /// isRevivedByAds is false, so any revive turns easy mode off for the rest of the level.
    /// </summary>
    [HideInInspector]
    public int ReviveTime = 0;

    [HideInInspector]
    public int LevelStep;

    [HideInInspector]
    public int LevelTime;

    /// <summary>
    /// Scratch total that each PhaseCollections call overwrites. After parsing, it holds whatever
    /// the last goal line produced, for example the combined key count when the last goal was a key
    /// goal.
    /// </summary>
    [HideInInspector]
    public int CollectCount;

    /// <summary>
    /// Highest row index that has a filled cell. expandSquare raises it and never lowers it.
    /// </summary>
    [HideInInspector]
    public int TopLine = 0;

    /// <summary>
    /// BossBloods, BossSkillBlood and BossSkillInterval come from fields 1 to 3 of a BOSS line.
    /// BossBloodRest is copied from BossBloods when the grid holds an 11 cell, so the BOSS line has
    /// to come before the grid lines.
    /// </summary>
    [HideInInspector]
    public int BossBloods = 0;

    [HideInInspector]
    public int BossSkillBlood = 0;

    [HideInInspector]
    public int BossSkillInterval = 0;

    [HideInInspector]
    public int BossSkillInterval_Current = 0;

    [HideInInspector]
    public int BossBloodRest = 0;

    [HideInInspector]
    public int MapCount;

    [HideInInspector]
    public int MapIndex = 0;

    /// <summary>
    /// Number of special items queued by PreLoadSpecialItem. That method stops once this reaches 2.
    /// </summary>
    [HideInInspector]
    public int m_specailItemInGame = 0;

    /// <summary>
    /// Remaining special items to preload for goal slots 1 to 3. A slot gets the goal count when
    /// its collection is Specail_P, and PreLoadSpecialItem decrements the slot it assigns.
    /// </summary>
    [HideInInspector]
    public int SpecialNeed1;

    [HideInInspector]
    public int SpecialNeed2;

    [HideInInspector]
    public int SpecialNeed3;

    /// <summary>
    /// Set from field 0 of a PC line when that field is positive.
    /// </summary>
    [HideInInspector]
    public int maxMagicBottles;

    [HideInInspector]
    public int m_MagicBottleInGame = 0;

    [HideInInspector]
    public int m_TotleMagicBottle = 0;

    [HideInInspector]
    public int PCIndex1;

    [HideInInspector]
    public int PCIndex2;

    public bool isNewTurn = false;

    [HideInInspector]
    public bool isFirstLightning = true;

    [HideInInspector]
    public Collections m_Collection1;

    [HideInInspector]
    public Collections m_Collection2;

    [HideInInspector]
    public Collections m_Collection3;

    [HideInInspector]
    public Vector2 m_HeroCollectPos;

    [HideInInspector]
    public Vector2 m_StepPos;

    [HideInInspector]
    public Vector2 m_CollectionPos1;

    [HideInInspector]
    public Vector2 m_CollectionPos2;

    [HideInInspector]
    public Vector2 m_CollectionPos3;

    [HideInInspector]
    public BossManager m_bossManager;

    [HideInInspector]
    public int m_scoreInLevel = 0;

    private int BlessCount = 0;

    [HideInInspector]
    public UIHeadManager m_UIHeadManager;

    private M_GamePlay m_gamePlay;

    [HideInInspector]
    public TextMesh m_bless;

    [HideInInspector]
    public Hero_HarvestManager m_Hero_HarvestManager;

    /// <summary>
    /// Defaults used until an SSC line replaces them. StarScore3 becomes the maximum of the score
    /// bar, and the lower two are placed as fractions of it.
    /// </summary>
    [HideInInspector]
    public int StarScore1 = 2000,
               StarScore2 = 6000,
               StarScore3 = 8000;
    [HideInInspector]
    public int m_ChallengeScore = 0;

    [HideInInspector]
    public int BombsInLevel = 0;

    [HideInInspector]
    public int MaxBombs;

    /// <summary>
    /// Set from field 1 of a PC line.
    /// </summary>
    [HideInInspector]
    public int m_MagicBottleAddSteps = 5;

    [HideInInspector]
    public int PCTimes1 = 1;

    [HideInInspector]
    public int PCTimes2 = 1;

    public GameObject AddStep;

    private M_GuideInfo m_guideInfo = new M_GuideInfo();

    private ArrayList m_GuideInfos = new ArrayList();

    [HideInInspector]
    public GuideCanvasManager m_guideCanvasManager;

    [HideInInspector]
    public Vector2 ActivePosMax_Guide = Vector2.zero;

    [HideInInspector]
    public Vector2 ActivePosMin_Guide = Vector2.zero;

    /// <summary>
    /// 9×9 grid of squares indexed [x, y].
    /// </summary>
    public SquareManager[,] floorPool = new SquareManager[9, 9];

    /// <summary>
    /// Highest row per column. InitMap counts cells coded 1, and expandSquare counts any non-empty
    /// cell. PreLoadSpecialItem spawns into the cell at this row.
    /// </summary>
    public int[] ColumnTopLine = new int[9];

    /// <summary>
    /// Percentage weights for the eight item slots, meant to sum to 100. OrigRates keeps the values
    /// from the ITR line so that ResetRate can undo StartEasyMode and SetHarvestRate.
    /// </summary>
    [HideInInspector]
    public int[] OrigRates = new int[] { 17, 17, 17, 17, 16, 16, 0, 0 };

    /// <summary>
    /// Working weights read by RandomItemIndex. StartEasyMode and SetHarvestRate rewrite them in
    /// place.
    /// </summary>
    [HideInInspector]
    public int[] ItemRates = new int[] { 17, 17, 17, 17, 16, 16, 0, 0 };

    /// <summary>
    /// Built while parsing as noun phrases joined by commas, such as " candies, bears". The end of
    /// InitMap then prefixes it with "Collect".
    /// </summary>
    [HideInInspector]
    public string m_levelGoals = string.Empty;

    private ArrayList m_CloudObjs = new ArrayList();

    private ArrayList m_IcePoses = new ArrayList();

    private List<Vector2> m_ColorBombs = new List<Vector2>();

    private ArrayList m_bossBloods = new ArrayList();

    [HideInInspector]
    public int m_CurrentSkill = 0;

    [HideInInspector]
    public Collections m_CollegeCollection;

    [HideInInspector]
    public Vector2 m_CollegeCollectionPos;

    private int m_skillCount = 0;

    [HideInInspector]
    public bool isBossSheild = false;

    /// <summary>
    /// Moves remaining. It stays 30 unless an LMT line of type 0 sets it.
    /// </summary>
    private int StepLeft = 30;

    private int m_targetScore = 6000;

    [HideInInspector]
    public ArrayList m_PreLoadItems = new ArrayList();

    [HideInInspector]
    public int BombStepInLevel = 5;

    /// <summary>
    /// Two skill slots filled by the groups of a CS line. m_CurrentSkill selects the active slot,
    /// and ExchangeCollegeSkill toggles between them.
    /// </summary>
    private M_CollegeSkill[] m_CollegeSkills = new M_CollegeSkill[2];

    public Sprite[] m_FightMaps;

    public GameObject[] m_Edges;

    /// <summary>
    /// Pixel size of one cell. Start copies M_GamePlay's value only after InitMap, so the cloud and
    /// sun positions computed during InitMap use the starting 160.
    /// </summary>
    private float UnitScale = 160f;

    /// <summary>
    /// Base grid for InitMap. Cells the level's grid lines do not cover keep these values. InitMap
    /// assigns the array by reference, so later writes to map also change this array.
    /// </summary>
    private int[] map0 = new int[]
    {
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 2, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1
    };

    /// <summary>
    /// Flattened 9×9 grid, indexed row * 9 + column, with row 0 at the bottom. Example: row 7,
    /// column 3 is map[66].
    /// </summary>
    [HideInInspector]
    public int[] map = new int[]
    {
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1,
        1, 1, 1, 1, 1, 1, 1, 1, 1
    };

    /// <summary>
    /// Board positions of keys that are still hidden, plus the pending sun's cell.
    /// CollegeSkill_StartFindKey prefers this list over m_KeyVisablePoses.
    /// </summary>
    [HideInInspector]
    public ArrayList m_KeyPoses = new ArrayList();

    [HideInInspector]
    public ArrayList m_KeyVisablePoses = new ArrayList();

    /// <summary>
    /// The Key_B counters feed CreateKeys with isSmall false, and the Key_S counters with isSmall
    /// true. The *1 counts are created by PendingSpace and the *2 counts at the end of InitMap. A
    /// PEND line with a non-positive flag swaps the two.
    /// </summary>
    private int Key_B1 = 0;

    private int Key_B2 = 0;

    private int Key_S1 = 0;

    private int Key_S2 = 0;

    /// <summary>
    /// Set by PhaseCollections for goal types 8 and 9. When both are set, the two key goals share
    /// one UI slot and later goals shift down by one.
    /// </summary>
    private bool hasBigKey;

    private bool hasSmallKey;

    /// <summary>
    /// CreateKeys points both slots at m_IcePoses, so they are one list. CreateAKey picks the slot
    /// through M_Functions.BoolToInt(isSmall).
    /// </summary>
    private ArrayList[] m_possiblePoses = new ArrayList[2];

    /// <summary>
    /// Occupancy grid padded with a zero border. Cell [i, j] mirrors map column i-1, row 9-j, which
    /// lets createEdgeAndShadow read 2×2 windows without bounds checks.
    /// </summary>
    private int[,] m_SquareEx = new int[11, 11];

    [HideInInspector]
    public Vector2 m_bossPos;

    [HideInInspector]
    public bool isBatTryHurtBoss;

    [HideInInspector]
    public bool isHurtBossLastTurn;

    [HideInInspector]
    public bool isHurtBoss;

    /// <summary>
    /// Shots per round for the clean and hatch skills. It is the skill's PrivateParameter, raised
    /// to at least 1.
    /// </summary>
    private int SkillParameter = 1;

    private M_ItemType m_CheckSkillItemType;

    private GameObject m_CheckSkillItem;

    private ArrayList m_CleanIceTargets = new ArrayList();

    private ArrayList m_CleanBlockTargets = new ArrayList();

    private ArrayList m_CleanBookTargets = new ArrayList();

    private ArrayList m_CleanSantaGiftTargets = new ArrayList();

    private ArrayList m_CleanLockTargets = new ArrayList();

    private ArrayList m_CleanScorchedPlaceTargets = new ArrayList();

    private ArrayList m_DragonEggTargets = new ArrayList();

    /// <summary>
    /// Queue of StoneManagers waiting to run the gift creation. Only the head is processed, and
    /// DoPositiveCreate_SantaGift removes it when done.
    /// </summary>
    [HideInInspector]
    public ArrayList m_PCLists = new ArrayList();

    /// <summary>
    /// Makes sure a failed attempt adds at most one to the level's lose count per LevelManager,
    /// however many times EndLevel reports a loss.
    /// </summary>
    private bool hasLose = false;

    [HideInInspector]
    public bool IsBossDead = false;

    [SerializeField]
    private Transform m_SkillBallFollower;

    [HideInInspector]
    public bool NoMoreTarget = false;

    /// <summary>
    /// StartEasyMode multiplies the weights of unfinished goal colours by ModifyRate and caps their
    /// total at maxCollectRate percent.
    /// </summary>
    private float ModifyRate = 1.5f;

    private int maxCollectRate = 75;

    /// <summary>
    /// Cells already promised to preloaded items, including the 2×2 blocks of code-34 cells.
    /// PreLoadSpecialItem skips these cells.
    /// </summary>
    private ArrayList PreLoadUserdPoses = new ArrayList();

    private DateTime LevelStartTime;

    private bool _needCollectBook = false;

    public bool rNeedColletBook { get { return _needCollectBook; } }

    private bool isPCing = false;

    /// <summary>
    /// Moves since the last collection. moveOnce adds one, restoreOnce removes one, and
    /// AddCollection and the tool guide reset it to 0.
    /// </summary>
    private int PassSteps = 0;

    [HideInInspector]
    public MeunManager m_MeunManager;

    /// <summary>
    /// CheckToolUseGuide fires once PassSteps goes above this value.
    /// </summary>
    private int GuideStep = 4;

    [HideInInspector]
    public Vector2 m_toolGuidePos;

    /// <summary>
    /// Unity runs every Awake before any Start in the scene, so Instance is set before other
    /// components' Start methods use it.
    /// </summary>
    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// The order matters here. InitMap must run first, because StepLeft, m_skillCount and the skill
    /// slots only get their values from the level file.
    /// </summary>
    private void Start()
    {
        LevelStartTime = DateTime.UtcNow;
        InitMap();
        m_UIHeadManager.changeStep(StepLeft);
        m_UIHeadManager.SetCollegeSkillCount(m_skillCount);
        m_UIHeadManager.initColor();
        // With at least one CS group, slot 0 becomes the active skill, and its goal type becomes
        // m_CollegeCollection.
        if(m_skillCount > 0)
        {
            m_UIHeadManager.SetCollegeSkill(m_CollegeSkills[0], m_CollegeSkills[1]);
            m_CurrentSkill = 0;
            m_CollegeCollection = m_CollegeSkills[0].Collections;
            isMod_CollegeSkill = true;
        }
        m_UIHeadManager.SetCollectionsPos(isMod_CollegeSkill);
        m_gamePlay = M_GamePlay.Instance;
        // This is the only place UnitScale is synced with M_GamePlay before play starts.
        UnitScale = m_gamePlay.UnitScale;
        MapCount = M_GameData.getMapLevel();
        MapIndex = M_Functions.GetMapIndexFromLevel(MapCount);

        // In challenge mode the bar maximum is the rival score divided by 0.55. Example: score
        // 5500 gives a bar of 10000, and all three star marks sit at 0.55, where the rival's score
        // falls.
        if (M_GameData.isChallengeMod) {
            int score = M_GameData.getWinnerInfo(MapCount).score;
            m_ChallengeScore = score;
            m_UIHeadManager.initChallengeMod(score);

            int tScoreNeed = (int)(score / 0.55f);
            m_UIHeadManager.setMaxScore(tScoreNeed);
            float sr = 1.0f * score / tScoreNeed;
            m_UIHeadManager.setStars(new float[] { sr, sr, sr });
        }

        // Screenshot mode captures the board and then advances to the next level without user
        // input.
        if (M_Functions.IsScreenshotMod)
        {
            Debug.Log("截图模式！");
            StartCoroutine(ScreenShot());
        }
    }

    /// <summary>
    /// Waits 4 seconds for the board to settle, then to the end of the frame so the rendered image
    /// is ready for ReadPixels. The frame is saved as a PNG named after the level under
    /// persistentDataPath, and after half a second the next level loads.
    /// </summary>
    IEnumerator ScreenShot()
    {
        yield return new WaitForSeconds(4);
        yield return new WaitForEndOfFrame();
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0, true);
        byte[] imagebytes = tex.EncodeToPNG();
        tex.Compress(false);
        System.IO.File.WriteAllBytes(Application.persistentDataPath + "/screencapture_" + M_GameData.getMapLevel() + ".png", imagebytes);
        yield return new WaitForSeconds(0.5f);
        LoadNextLevel();
    }

    /// <summary>
    /// Advances only while the current level is below the total level count. It reloads scene index
    /// 2 with the next level number stored.
    /// </summary>
    private void LoadNextLevel()
    {
        if (MapCount < Vals.Inst._totalLevelCount)
        {
            M_GameData.setMapLevel(MapCount + 1);
            Application.LoadLevel(2);
        }
    }

    /// <summary>
    /// Gives the plural noun used in the goal text. Unlisted types, such as 11, 12 or anything
    /// above 16, give the empty string, which adds nothing to the text.
    /// </summary>
    private string getCollectionTypeStr(int collectType)
    {
        switch (collectType)
        {
            case 1: return " candies";
            case 2: return " candies";
            case 3: return " candies";
            case 4: return " candies";
            case 5: return " candies";
            case 6: return " candies";
            case 7: return " candies";
            case 8: return " bears";
            case 9: return " bears";
            case 10: return " gingerbread men";
            case 13: return " lollies";
            case 14: return " birds";
            case 15: return " cookies";
            case 16: return " chocolates";
            default: return string.Empty;
        }
    }

    /// <summary>
    /// Parses the level file line by line. Prefixed lines set configuration, and every other line
    /// of at least four characters is a grid row, counted from the top. Some lines depend on
    /// earlier ones: GM must come before CIN lines for the book flag and before BOSS and HARD, and
    /// BOSS must come before the grid. After the loop it places the sun and keys from m_IcePoses
    /// and then clears that list.
    /// </summary>
    private void InitMap()
    {
        // Starts from the default grid so that missing grid lines leave full cells.
        map = map0;
        TextAsset mapText = Resources.Load("Maps/" + M_GameData.getMapLevel()) as TextAsset;
        string levelInfoText = mapText.text;
        // Lines are split on "\n" only. Each parsed field is trimmed, so a trailing "\r" does no
        // harm.
        string[] levelInfos = levelInfoText.Split(new string[] { "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
        int lineCount = 0;
        foreach (string info in levelInfos)
        {
            // Anything shorter than four characters is skipped. This includes short grid rows: "1
            // 1" is ignored, while a full nine-cell row is 17 characters.
            if (info.Length < 4)
            {
                continue;
            }
            if (info.StartsWith("GM"))
            {
                //GameMode
                string t_gameMod = info.Replace("GM", string.Empty).Trim();
                // Only GM values 1 to 4 map to mode flags.
                GameMod = int.Parse(t_gameMod);
                switch (GameMod)
                {
                    case 1:
                        isMod_Collect = true;
                        break;
                    case 2:
                        isMod_SpecailCollect = true;
                        break;
                    case 3:
                        isModBoss = true;
                        break;
                    case 4:
                        isMod_Collect = true;
                        isModKey = true;
                        break;
                    default:
                        break;
                }
                // The background track starts 2.25 seconds later and alternates between two tracks
                // on each level by the parity of MusicLoopTime.
                if (M_GameData.getIsMusicOpen())
                {
                    Common_Expand.delayCall(this, () =>
                    {
                        if (M_Functions.MusicLoopTime % 2 == 0)
                        {
                            Glb<SndMgr>.Inst.changeBgm("game", true);
                        }
                        else
                        {
                            Glb<SndMgr>.Inst.changeBgm("bonus", true);
                        }
                        M_Functions.MusicLoopTime++;
                    }, 2.25f);
                }
                continue;
            }
            if (info.StartsWith("LMT"))
            {
                //Limit
                string t_Limit = info.Replace("LMT", string.Empty).Trim();
                string[] t_LimitInfo = t_Limit.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                // Format "LMT type/value". Example: "LMT 0/25" gives a 25-move level.
                LimitType = int.Parse(t_LimitInfo[0].Trim());
                if (LimitType == 0)
                {
                    LevelStep = int.Parse(t_LimitInfo[1].Trim());
                    StepLeft = LevelStep;
                }
                else
                {
                    LevelTime = int.Parse(t_LimitInfo[1].Trim());
                }
                continue;
            }
            if (info.StartsWith("SSC"))
            {
                //StarScorce
                string t_StarScore = info.Replace("SSC", string.Empty).Trim();
                // Format "SSC a/b/c". Example: 2000/6000/8000 gives star marks at 0.25, 0.75 and
                // 1.0 of the bar.
                string[] t_StarScoreInfo = t_StarScore.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                StarScore1 = int.Parse(t_StarScoreInfo[0].Trim());
                StarScore2 = int.Parse(t_StarScoreInfo[1].Trim());
                StarScore3 = int.Parse(t_StarScoreInfo[2].Trim());
                //星级图标进度显示
                m_UIHeadManager.setMaxScore(StarScore3);
                float[] StarScores = new float[] { 1.0f * StarScore1 / StarScore3, 1.0f * StarScore2 / StarScore3, 1.0f };
                m_UIHeadManager.setStars(StarScores);
                continue;
            }
            if (info.StartsWith("CIN1"))
            {
                // Goal format "type/count1/count2". PhaseCollections adds the two counts; for key
                // goals they are the pending and immediate key counts. Example: "CIN1 2/10/5"
                // needs 15.
                string t_Collection1 = info.Replace("CIN1", string.Empty).Trim();
                string[] t_Collection1Info = t_Collection1.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                PhaseCollections(t_Collection1Info, 1);
                // Type 7 is reported as 4 here, matching the remap inside PhaseCollections.
                int e_colType = Common_Expand.getVal<int>(t_Collection1Info, 0, 0);
                if (e_colType == 7)
                    e_colType = 4;
                if (e_colType != 0)
                {
                    // The first goal's noun is appended without a comma.
                    if (getCollectionTypeStr(e_colType) != string.Empty)
                        m_levelGoals += getCollectionTypeStr(e_colType);
                }
                // The book flag needs isMod_Collect, so it only takes effect when the GM line came
                // first.
                if (isMod_Collect && e_colType == (int)Collections.Book)
                {
                    _needCollectBook = true;
                }
                continue;
            }
            if (info.StartsWith("CIN2"))
            {
                // Set when CIN1 has type 0. That hides the first slot, and the parser then skips
                // the second and third goal lines.
                if (isHideCondisions)
                {
                    continue;
                }
                string t_Collection2 = info.Replace("CIN2", string.Empty).Trim();
                string[] t_Collection2Info = t_Collection2.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                PhaseCollections(t_Collection2Info, 2);
                int e_colType = Common_Expand.getVal<int>(t_Collection2Info, 0, 0);
                if (e_colType == 7)
                    e_colType = 4;
                if (e_colType != 0)
                {
                    string str = getCollectionTypeStr(e_colType);
                    // A comma-separated noun is added only if earlier goals produced text and the
                    // noun is not already present. An empty noun always counts as contained, so
                    // unknown types add nothing.
                    if (m_levelGoals.Length > 0 && !m_levelGoals.Contains(str))
                    {
                        m_levelGoals += "," + str;
                    }
                }
                if (isMod_Collect && e_colType == (int)Collections.Book)
                {
                    _needCollectBook = true;
                }
                continue;
            }
            if (info.StartsWith("CIN3"))
            {
                if (isHideCondisions)
                {
                    continue;
                }
                string t_Collection3 = info.Replace("CIN3", string.Empty).Trim();
                string[] t_Collection3Info = t_Collection3.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                PhaseCollections(t_Collection3Info, 3);
                int e_colType = Common_Expand.getVal<int>(t_Collection3Info, 0, 0);
                if (e_colType == 7)
                    e_colType = 4;
                if (e_colType != 0)
                {
                    string str = getCollectionTypeStr(e_colType);
                    if (m_levelGoals.Length > 0 && !m_levelGoals.Contains(str))
                    {
                        m_levelGoals += "," + str;
                    }
                }
                if (isMod_Collect && e_colType == (int)Collections.Book)
                {
                    _needCollectBook = true;
                }
                continue;
            }
            if (info.StartsWith("BOSS"))
            {
                // A BOSS line counts only after a GM 3 line.
                if (!isModBoss)
                {
                    continue;
                }
                string t_BossInfo = info.Replace("BOSS", string.Empty).Trim();
                string[] t_BossInfos = t_BossInfo.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                // Field 0 is skipped. Fields 1 to 3 are boss blood, skill blood and skill
                // interval, and the current interval counter restarts at 0.
                for (int i = 1; i < t_BossInfos.Length; i++)
                {
                    switch (i)
                    {
                        case 1:
                            BossBloods = int.Parse(t_BossInfos[i].Trim());
                            break;
                        case 2:
                            BossSkillBlood = int.Parse(t_BossInfos[i].Trim());
                            break;
                        case 3:
                            BossSkillInterval = int.Parse(t_BossInfos[i].Trim());
                            BossSkillInterval_Current = 0;
                            break;
                        default:
                            break;
                    }
                }
                continue;
            }
            if (info.StartsWith("PC"))
            {
                // Format "max/addSteps/total". Field 0 above zero turns on the bottle mode with
                // that maximum. While field 0 is not positive, the loop stops after its first
                // pass.
                string t_PositiveCreate = info.Replace("PC", string.Empty).Trim();
                string[] t_PositiveCreateInfo = t_PositiveCreate.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < t_PositiveCreateInfo.Length; i++)
                {
                    switch (i)
                    {
                        case 0:
                            if (int.Parse(t_PositiveCreateInfo[0].Trim()) > 0)
                            {
                                isMod_MagicBottle = true;
                                maxMagicBottles = int.Parse(t_PositiveCreateInfo[0].Trim());
                            }
                            break;
                        case 1:
                            m_MagicBottleAddSteps = int.Parse(t_PositiveCreateInfo[1].Trim());
                            break;
                        case 2:
                            m_TotleMagicBottle = int.Parse(t_PositiveCreateInfo[2].Trim());
                            break;
                        default:
                            break;
                    }
                    if (!isMod_MagicBottle)
                    {
                        break;
                    }
                }
                // Fields 0 and 1 are read again outside the loop, so field 1 sets
                // m_MagicBottleAddSteps even when field 0 is 0.
                if (int.Parse(t_PositiveCreateInfo[0].Trim()) > 0)
                {
                    isMod_MagicBottle = true;
                    maxMagicBottles = int.Parse(t_PositiveCreateInfo[0].Trim());
                }
                if (t_PositiveCreateInfo.Length > 1)
                {
                    m_MagicBottleAddSteps = int.Parse(t_PositiveCreateInfo[1].Trim());
                }

                continue;
            }
            if (info.StartsWith("PEND"))
            {
                string t_pending = info.Replace("PEND", string.Empty).Trim();
                string[] t_pendingInfo = t_pending.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                // A positive first field turns on the pending mode. The sun is then placed after
                // parsing, and the *1 key counts wait for PendingSpace.
                if (int.Parse(t_pendingInfo[0].Trim()) > 0)
                {
                    isModPending = true;
                }
                else
                {
                    // With no pending mode, the counts parsed so far for PendingSpace move into
                    // the *2 counters that InitMap creates at once. Key counts from goal lines
                    // after this one are not swapped.
                    int swap = Key_B1;
                    Key_B1 = Key_B2;
                    Key_B2 = swap;
                    swap = Key_S1;
                    Key_S1 = Key_S2;
                    Key_S2 = swap;
                }
                // Only flag 1 places cloud covers. The coordinate pairs start at fields 3 and 4;
                // fields 1 and 2 are not read here.
                if (int.Parse(t_pendingInfo[0].Trim()) == 1)
                {
                    for (int i = 4; i < t_pendingInfo.Length; i += 2)
                    {
                        Quaternion rotation = Quaternion.identity;
                        // Shifts by 3.5 rather than the 4 used for cell centres, so the point lies
                        // on the corner shared by cells (x, y) and (x+1, y+1). Example: cell (0,
                        // 0) gives (-3.5, -3.5). The rotation turns the object's down axis to
                        // point along that vector, away from the board centre.
                        Vector2 pos = new Vector2(int.Parse(t_pendingInfo[i - 1].Trim()) - 3.5f, int.Parse(t_pendingInfo[i].Trim()) - 3.5f);
                        rotation = Quaternion.FromToRotation(new Vector3(0, -1, 0), pos);
                        // Scaled to pixels and raised 20 pixels. Each cloud is kept in m_CloudObjs
                        // so StartPending can end its animation.
                        GameObject t_CloudObj = Instantiate(m_PendingItem_Cloud, pos * UnitScale + new Vector2(0, 20), rotation);
                        t_CloudObj.transform.SetParent(transform);
                        t_CloudObj.transform.localScale = Vector3.one;
                        t_CloudObj.GetComponent<PendItemManager>().setCloud();
                        m_CloudObjs.Add(t_CloudObj);
                    }
                }
                //EndPending
                continue;
            }
            if (info.StartsWith("ITR"))
            {
                string t_ItemRates = info.Replace("ITR", string.Empty).Trim();
                string[] t_ItemRatesInfo = t_ItemRates.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                // At most eight weights are read. A positive weight in slot 6 is folded into slot
                // 3, and a positive slot 7 turns on dragon mode. Example: "20/20/20/10/10/10/10/0"
                // ends with slot 3 at 20 and slot 6 at 0.
                for (int i = 0; i < t_ItemRatesInfo.Length && i < 8; i++)
                {
                    ItemRates[i] = int.Parse(t_ItemRatesInfo[i].Trim());
                    if (i == 6 && ItemRates[i] > 0)
                    {
                        ItemRates[3] += ItemRates[i];
                        ItemRates[i] = 0;
                    }
                    if (i == 7 && ItemRates[i] > 0)
                    {
                        isMod_Dragon = true;
                    }
                }
                // Snapshot taken after folding, so ResetRate restores the folded values.
                OrigRates = (int[])ItemRates.Clone();
                continue;
            }
            if (info.StartsWith("GOAL"))
            {
                continue;
            }
            if (info.StartsWith("PREL"))
            {
                string t_preload = info.Replace("PREL", string.Empty).Trim();
                string[] t_preloadInfo = t_preload.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                // Fields come in groups of four: type, a second value, x and y. An incomplete
                // trailing group is ignored, and each group's cell is reserved in
                // PreLoadUserdPoses.
                for (int i = 0; i + 3 < t_preloadInfo.Length; i += 4)
                {
                    int[] itemInfo = new int[4];
                    for (int j = 0; j < 4; j++)
                    {
                        itemInfo[j] = int.Parse(t_preloadInfo[i + j].Trim());
                    }
                    PreLoadUserdPoses.Add(new Vector2(int.Parse(t_preloadInfo[i + 2].Trim()), int.Parse(t_preloadInfo[i + 3].Trim())));
                    m_PreLoadItems.Add(itemInfo);
                }
                continue;
            }
            if (info.StartsWith("BOMB"))
            {
                string t_BombBox = info.Replace("BOMB", string.Empty).Trim();
                string[] t_BombBoxInfo = t_BombBox.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                // Format "flag/steps/max". Only flag 1 turns on bomb boxes, with BombStepInLevel
                // taken from field 1 and MaxBombs from field 2.
                if (int.Parse(t_BombBoxInfo[0].Trim()) == 1)
                {
                    isMod_BombBox = true;
                    MaxBombs = int.Parse(t_BombBoxInfo[2].Trim());
                    BombStepInLevel = int.Parse(t_BombBoxInfo[1].Trim());
                }
                continue;
            }
            if (info.StartsWith("CS"))
            {
                string t_CollegeSkill = info.Replace("CS", string.Empty).Trim();
                string[] t_CollegeSkillInfo = t_CollegeSkill.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                // Groups of four: skill index, an unread field, the need count and the private
                // parameter. Three indices also get a goal type. m_CollegeSkills has two slots, so
                // a CS line is expected to hold at most two groups.
                for (int i = 0; i * 4 + 3 < t_CollegeSkillInfo.Length; i++)
                {
                    M_CollegeSkill cs = new M_CollegeSkill();
                    cs.Index = (M_CollegeSkillIndex)int.Parse(t_CollegeSkillInfo[i * 4].Trim());
                    switch(cs.Index)
                    {
                        case M_CollegeSkillIndex.Skill_0_BlessItem:
                            cs.Collections = Collections.Item_G;
                            break;
                        case M_CollegeSkillIndex.Skill_3_CreateFourMarch_C:
                            cs.Collections = Collections.Item_Y;
                            break;
                        case M_CollegeSkillIndex.Skill_12_CreateCrossMarch:
                            cs.Collections = Collections.Item_R;
                            break;
                        default:
                            break;
                    }
                    cs.NeedCount = int.Parse(t_CollegeSkillInfo[i * 4 + 2].Trim());
                    cs.PrivateParameter = int.Parse(t_CollegeSkillInfo[i * 4 + 3].Trim());
                    m_CollegeSkills[i] = cs;
                    m_skillCount++;
                }
                continue;
            }
            if (info.StartsWith("HARD"))
            {
                // The hard flag is ignored on boss levels, which needs GM to be parsed before
                // HARD.
                if(!isModBoss)
                {
                    string t_Hard = info.Replace("HARD", string.Empty).Trim();
                    if(int.Parse(t_Hard) == 1)
                    {
                        isMod_Hard = true;
                    }
                }
                continue;
            }
            if (info.StartsWith("GUIDE"))
            {
                string t_Guide = info.Replace("GUIDE", string.Empty).Trim();
                string[] t_GuideInfo = t_Guide.Split(new string[] { "/" }, System.StringSplitOptions.RemoveEmptyEntries);
                // The long form carries 12 fields per step after the flag: hero position, text,
                // window x and y, window scale x and y, finger mode, finger start x and y, finger
                // stop x and y, and end mode. Example: 25 fields give two steps.
                if (int.Parse(t_GuideInfo[0].Trim()) == 1)
                {
                    int t_GuideStepInfoCount = 12;
                    int GuideCount = (t_GuideInfo.Length - 1) / t_GuideStepInfoCount;
                    for (int i = 0; i < GuideCount; i++)
                    {
                        isMod_Guide = true;
                        M_GuideInfo m_guide = new M_GuideInfo();
                        m_guide.HeroPos = int.Parse(t_GuideInfo[1 + i *t_GuideStepInfoCount].Trim());
                        m_guide.GuideText = t_GuideInfo[2 + i * t_GuideStepInfoCount].Trim();
                        m_guide.WindowPos = new Vector2(float.Parse(t_GuideInfo[3 + i * t_GuideStepInfoCount].Trim()), float.Parse(t_GuideInfo[4 + i * t_GuideStepInfoCount].Trim()));
                        // One is added to each window scale, so a file value of 2 means a window
                        // three cells wide.
                        m_guide.WindowScale = new Vector2(float.Parse(t_GuideInfo[5 + i * t_GuideStepInfoCount].Trim()), float.Parse(t_GuideInfo[6 + i * t_GuideStepInfoCount].Trim())) + Vector2.one;
                        m_guide.FingerMod = int.Parse(t_GuideInfo[7 + i *t_GuideStepInfoCount].Trim());
                        m_guide.FingerStartPos = new Vector2(float.Parse(t_GuideInfo[8 + i * t_GuideStepInfoCount].Trim()), float.Parse(t_GuideInfo[9 + i * t_GuideStepInfoCount].Trim()));
                        m_guide.FingerStopPos = new Vector2(float.Parse(t_GuideInfo[10 + i * t_GuideStepInfoCount].Trim()), float.Parse(t_GuideInfo[11 + i * t_GuideStepInfoCount].Trim()));
                        m_guide.EndMod = int.Parse(t_GuideInfo[12 + i * t_GuideStepInfoCount].Trim());
                        m_GuideInfos.Add(m_guide);
                    }
                    // Short form "GUIDE 1/hero/text" with no layout fields.
                    if(GuideCount == 0 && t_GuideInfo.Length == 3)
                    {
                        isMod_Guide = true;
                        M_GuideInfo m_guide = new M_GuideInfo();
                        m_guide.HeroPos = int.Parse(t_GuideInfo[1].Trim());
                        m_guide.GuideText = t_GuideInfo[2].Trim();
                        m_GuideInfos.Add(m_guide);
                    }
                }
                // Screenshot runs never show a guide.
                if (M_Functions.IsScreenshotMod)
                {
                    isMod_Guide = false;
                }
                continue;
            }
            if (info.Length < 3)
            {
                continue;
            }
            // Grid row. lineCount counts only grid rows, so the first grid line is row 8 (the top)
            // and each later one is one row lower.
            string[] mapInfo = info.Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int j = 0; j < mapInfo.Length; j++)
            {
                int n = int.Parse(mapInfo[j].Trim());
                // Example: the second grid line (lineCount 1), column 3, writes map[7 * 9 + 3] =
                // map[66].
                map[(8 - lineCount) * 9 + j] = n;
                if (n == 11)
                {
                    BossBloodRest = BossBloods;
                }
                if (n == 1)
                {
                    // Tracks the highest row per column holding a 1.
                    if (8 - lineCount > ColumnTopLine[j])
                    {
                        ColumnTopLine[j] = 8 - lineCount;
                    }
                }
                // Cells coded 6, 5, 7 or 18 are candidate spots for the sun and keys.
                if (n == 6 || n == 5 || n == 7 || n == 18)
                {
                    m_IcePoses.Add(new Vector2(j, 8 - lineCount));
                }
                // A code-34 cell becomes a preload item of type 34 at that cell. It reserves the
                // 2×2 block that extends right and up from the cell.
                if (n == 34)
                {
                    m_ColorBombs.Add(new Vector2(j, 8 - lineCount));
                    int[] ItemInfo = new int[4];
                    ItemInfo[0] = 34;
                    ItemInfo[2] = j;
                    ItemInfo[3] = 8 - lineCount;
                    PreLoadUserdPoses.Add(new Vector2(j, 8 - lineCount));
                    PreLoadUserdPoses.Add(new Vector2(j + 1, 8 - lineCount));
                    PreLoadUserdPoses.Add(new Vector2(j + 1, 8 - lineCount + 1));
                    PreLoadUserdPoses.Add(new Vector2(j, 8 - lineCount + 1));
                    m_PreLoadItems.Add(ItemInfo);
                }
            }
            lineCount++;
        }
        // The prefix is added after all goal nouns are collected.
        m_levelGoals = "Collect" + m_levelGoals;
        if (!isModBless && isMod_MagicBottle)
        {
        }
        // Example: FindSunPos returns (3, 4). The sun goes at (-0.5, 0.5) × 160, the centre of the
        // block of cells 3 to 4 across and 4 to 5 up, since cell centres sit at (x - 4) ×
        // UnitScale.
        if (isModPending)
        {
            Vector2 pendPos = FindSunPos();
            PendingItemInLevel = Instantiate(m_PendingItem_Sun, new Vector2(pendPos.x - 3.5f, pendPos.y - 3.5f) * UnitScale, Quaternion.identity);
            PendingItemInLevel.transform.SetParent(transform);
            PendingItemInLevel.transform.localScale = Vector3.one;
            PendingItemInLevel.GetComponent<PendItemManager>().setItemPosition(pendPos);
            m_KeyPoses.Add(pendPos);
        }
        // Keys that are not pending are created now, from the cells left in m_IcePoses after the
        // sun took its block. Their counters are then cleared.
        if(Key_B2 > 0)
        {
            CreateKeys(false,false);
            Key_B2 = 0;
        }
        if (Key_S2 > 0)
        {
            CreateKeys(true,false);
            Key_S2 = 0;
        }
        // Emptied after placement. PendingSpace refills it from frozen cells it reveals before it
        // creates the pending keys.
        m_IcePoses.Clear();

        if(m_levelGoals != string.Empty)
        {
            StartCoroutine(ShowLevelTarget());
        }
    }

    /// <summary>
    /// The target panel appears half a second after InitMap, with the hero skin of the active
    /// college skill.
    /// </summary>
    private IEnumerator ShowLevelTarget()
    {
        yield return new WaitForSeconds(0.5f);
        GameObject levelTarget = Instantiate(m_LevelTarget);
        levelTarget.GetComponent<LevelTargetManager>().SetHeroSkin(m_CollegeSkills[m_CurrentSkill].Index);
    }

    #region//GuideMethod
    /// <summary>
    /// Does nothing when the file had no GUIDE steps. Otherwise isGuiding starts limiting input
    /// through CheckGuidePos.
    /// </summary>
    public void StartGuide()
    {
        if(m_GuideInfos.Count > 0)
        {
            //Instantiate guidecanvas
            isGuiding = true;
            StartCoroutine(_StartGuide());
        }
    }

    /// <summary>
    /// Shows the first guide step after 0.6 seconds and converts its window from the file's cell
    /// coordinates into an input rectangle. The step is removed from the queue only after it is set
    /// up.
    /// </summary>
    private IEnumerator _StartGuide()
    {
        yield return new WaitForSeconds(0.6f);
        GameObject m_guide = Instantiate(m_GuideCanvas, Vector2.zero, Quaternion.identity);
        m_guideCanvasManager = m_guide.GetComponent<GuideCanvasManager>();
        m_guideInfo = (M_GuideInfo)m_GuideInfos[0];
        m_guideCanvasManager.InitGuideCanvas(m_guideInfo, m_CollegeSkills[m_CurrentSkill].Index);
        // The width/height ratio is capped at 0.62. For a 1080×1920 screen the ratio is 0.5625, so
        // the y factor below is exactly 1; wider screens shrink y by up to 0.5625 / 0.62.
        float HeightRate = 1.0f * Screen.width / Screen.height;
        if(HeightRate > 0.62f)
        {
            HeightRate = 0.62f;
        }
        float scale = 1.0f;
        // Windows lower than y = -1 are also scaled horizontally by the menu canvas scale.
        if(m_guideInfo.WindowPos.y < -1)
        {
            scale = GameObject.Find("MeunCanvas").transform.localScale.x;
        }
        m_guideInfo.WindowPos -= Vector2.one * 4;
        m_guideInfo.WindowPos.x *= scale;
        m_guideInfo.WindowPos.y *= (1/HeightRate) * (1080.0f / 1920.0f);
        // The rectangle is inset half a cell on each side. Example: window (4, 4) with scale (3,
        // 3) on a 1080×1920 screen becomes centre (0, 0) and spans -160 to 160 on both axes.
        ActivePosMin_Guide = (m_guideInfo.WindowPos - m_guideInfo.WindowScale/2 + Vector2.one*0.5f) * UnitScale;
        ActivePosMax_Guide = (m_guideInfo.WindowPos + m_guideInfo.WindowScale/2 - Vector2.one*0.5f) * UnitScale;
        m_GuideInfos.RemoveAt(0);
    }

    /// <summary>
    /// With no steps left it ends guiding and records the guide as seen for this map. Otherwise it
    /// closes the current canvas and schedules the next step.
    /// </summary>
    public void GuideOver()
    {
        if(m_GuideInfos.Count < 1)
        {
            //Delete guideCanvase  GameStart!
            isGuiding = false;
            M_GameData.SetGuide(M_Functions.GuideType_Level, MapCount);
            m_guideCanvasManager.EndGuide();
        }
        else
        {
            m_guideCanvasManager.EndGuide();
            StartCoroutine(_ExchangeGuide());
        }
    }

    /// <summary>
    /// Opens the next step after 0.8 seconds. On map 18 it waits 3 more seconds before that map's
    /// last step.
    /// </summary>
    private IEnumerator _ExchangeGuide()
    {
         yield return new WaitForSeconds(0.8f);
        if (MapCount == 18 && m_GuideInfos.Count == 1)
        {
            yield return new WaitForSeconds(3);
        }
        GameObject m_guide = Instantiate(m_GuideCanvas, Vector2.zero, Quaternion.identity);
        m_guideCanvasManager = m_guide.GetComponent<GuideCanvasManager>();
        m_guideInfo = (M_GuideInfo)m_GuideInfos[0];
        m_GuideInfos.RemoveAt(0);
        m_guideCanvasManager.InitGuideCanvas(m_guideInfo, m_CollegeSkills[m_CurrentSkill].Index);
        // Unlike _StartGuide, this uses fixed offsets of 3.5 and 4.5 with no screen scaling. The
        // same window (4, 4), scale (3, 3) still gives -160 to 160.
        ActivePosMin_Guide = (m_guideInfo.WindowPos - m_guideInfo.WindowScale/2 - Vector2.one*3.5f) * UnitScale;
        ActivePosMax_Guide = (m_guideInfo.WindowPos + m_guideInfo.WindowScale/2 - Vector2.one*4.5f) * UnitScale;
    }
    #endregion

    /// <summary>
    /// Picks a random candidate and looks for a full 2×2 block of candidates around it, returning
    /// the block's lower-left cell. Example: for (3, 4) with (4, 4), (3, 5) and (4, 5) present it
    /// returns (3, 4). A failed candidate is removed and the search repeats, so an empty list
    /// returns (0, 0).
    /// </summary>
    private Vector2 FindSunPos()
    {
        if (m_IcePoses.Count < 1)
        {
            return Vector2.zero;
        }
        int index = M_Functions.RandomInt(m_IcePoses.Count);
        Vector2 m_pos = (Vector2)m_IcePoses[index];
        if (m_IcePoses.Contains(m_pos + Vector2.right))
        {
            if (m_IcePoses.Contains(m_pos + Vector2.up) && m_IcePoses.Contains(m_pos + Vector2.up + Vector2.right))
            {
                return m_pos;
            }
            if (m_IcePoses.Contains(m_pos + Vector2.down) && m_IcePoses.Contains(m_pos + Vector2.down + Vector2.right))
            {
                return m_pos + Vector2.down;
            }
        }
        if (m_IcePoses.Contains(m_pos + Vector2.left))
        {
            if (m_IcePoses.Contains(m_pos + Vector2.up) && m_IcePoses.Contains(m_pos + Vector2.up + Vector2.left))
            {
                return m_pos + Vector2.left;
            }
            if (m_IcePoses.Contains(m_pos + Vector2.down) && m_IcePoses.Contains(m_pos + Vector2.down + Vector2.left))
            {
                return m_pos + Vector2.down + Vector2.left;
            }
        }
        m_IcePoses.RemoveAt(index);
        return FindSunPos();
    }


    /// <summary>
    /// Chooses the pending (*1) or immediate (*2) count for the key size and places that many keys,
    /// all drawing cells from m_IcePoses.
    /// </summary>
    private void CreateKeys(bool isSmall,bool isPending)
    {
        int count = 0;
        if (isSmall)
        {
            if (isPending)
            {
                count = Key_S1;
            }
            else
            {
                count = Key_S2;
            }
        }
        else
        {
            if (isPending)
            {
                count = Key_B1;
            }
            else
            {
                count = Key_B2;
            }
        }
        m_possiblePoses[0] = m_IcePoses;
        m_possiblePoses[1] = m_IcePoses;
        for (int i = 0; i < count; i++)
        {

            CreateAKey(isSmall);
        }
    }

    /// <summary>
    /// Places one key on a random candidate cell. A small key needs one orthogonal neighbour and a
    /// big key needs a 2×3 block; the cells used are removed from the candidates. A start cell that
    /// fits no direction is dropped and the method retries, so once the candidates run out the key
    /// is simply not placed.
    /// </summary>
    private void CreateAKey(bool isSmall)
    {
        int state = M_Functions.BoolToInt(isSmall);
        if (m_possiblePoses[state].Count < 1)
        {
            return;
        }
        int index = M_Functions.RandomInt(m_possiblePoses[state].Count);
        Vector2 m_startPos = (Vector2)m_possiblePoses[state][index];
        Vector2 m_rotatePos = Vector2.zero;
        // Directions are tried from a random starting point, beginning one step after it. The last
        // direction tried is iniRotate itself, and reaching it again means every direction failed.
        int iniRotate = M_Functions.RandomInt(4);
        int k;
        if (isSmall)
        {
            Vector2 up = Vector2.left;
            k = iniRotate;
            while (true)
            {
                // k = 0, 1, 2 and 3 mean left, up, right and down.
                k = (k + 1) % 4;
                switch (k)
                {
                    case 0:
                        up = Vector2.left;
                        break;
                    case 1:
                        up = Vector2.up;
                        break;
                    case 2:
                        up = Vector2.right;
                        break;
                    case 3:
                        up = Vector2.down;
                        break;
                    default:
                        up = Vector2.left;
                        break;
                }
                if (m_IcePoses.Contains(m_startPos + up))
                {
                    // The key sits between the two cells. Example: start (2, 3) with up (0, 1)
                    // gives (2, 3.5).
                    m_rotatePos = m_startPos + up * 0.5f;
                    iniRotate = k;
                    m_IcePoses.Remove(m_startPos);
                    m_IcePoses.Remove(m_startPos + up);
                    RemoveIfContains(m_possiblePoses[0], m_startPos);
                    RemoveIfContains(m_possiblePoses[0], m_startPos + up);
                    RemoveIfContains(m_possiblePoses[1], m_startPos);
                    RemoveIfContains(m_possiblePoses[1], m_startPos + up);
                    break;
                }
                if (k == iniRotate)
                {
                    RemoveIfContains(m_possiblePoses[0], m_startPos);
                    RemoveIfContains(m_possiblePoses[1], m_startPos);
                    CreateAKey(isSmall);
                    return;
                }
            }
        }
        else
        {
            // A big key covers three cells in a line, side by side with a parallel line of three.
            // Even k looks for vertical lines, and odd k for horizontal ones.
            k = iniRotate;
            while (true)
            {
                k = (k + 1) % 4;
                bool hasBlock = false;
                bool rotateVertical = false;
                if (k % 2 == 0)
                {
                    // i slides the three-cell column through the start cell (offsets -1 to 1). The
                    // second column is tried first on the left, then on the right.
                    for (int i = -1; i < 2; i++)
                    {
                        if (m_IcePoses.Contains(m_startPos + new Vector2(0, i - 1)) && m_IcePoses.Contains(m_startPos + new Vector2(0, i + 1)) && m_IcePoses.Contains(m_startPos + new Vector2(0, i)))
                        {
                            if (m_IcePoses.Contains(m_startPos + new Vector2(-1, i - 1)) && m_IcePoses.Contains(m_startPos + new Vector2(-1, i + 1)) && m_IcePoses.Contains(m_startPos + new Vector2(-1, i)))
                            {
                                // Example: start (4, 4), i = 0, left column present gives centre
                                // (3.5, 4). The block then spans x 3 to 4 and y 3 to 5.
                                m_rotatePos = m_startPos + new Vector2(-0.5f, i);
                                hasBlock = true;
                                break;
                            }
                            if (m_IcePoses.Contains(m_startPos + new Vector2(1, i - 1)) && m_IcePoses.Contains(m_startPos + new Vector2(1, i + 1)) && m_IcePoses.Contains(m_startPos + new Vector2(1, i)))
                            {
                                m_rotatePos = m_startPos + new Vector2(0.5f, i);
                                hasBlock = true;
                                break;
                            }
                        }
                    }
                }
                else
                {
                    for (int i = -1; i < 2; i++)
                    {
                        if (m_IcePoses.Contains(m_startPos + new Vector2(i - 1, 0)) && m_IcePoses.Contains(m_startPos + new Vector2(i + 1, 0)) && m_IcePoses.Contains(m_startPos + new Vector2(i, 0)))
                        {
                            if (m_IcePoses.Contains(m_startPos + new Vector2(i - 1, -1)) && m_IcePoses.Contains(m_startPos + new Vector2(i + 1, -1)) && m_IcePoses.Contains(m_startPos + new Vector2(i, -1)))
                            {
                                // Horizontal blocks set rotateVertical. The centre is half a cell
                                // below or above the row, such as (4, 3.5).
                                m_rotatePos = m_startPos + new Vector2(i, -0.5f);
                                hasBlock = true;
                                rotateVertical = true;
                                break;
                            }
                            if (m_IcePoses.Contains(m_startPos + new Vector2(i - 1, 1)) && m_IcePoses.Contains(m_startPos + new Vector2(i + 1, 1)) && m_IcePoses.Contains(m_startPos + new Vector2(i, 1)))
                            {
                                m_rotatePos = m_startPos + new Vector2(i, 0.5f);
                                hasBlock = true;
                                rotateVertical = true;
                                break;
                            }
                        }
                    }
                }
                if (hasBlock)
                {
                    iniRotate = k;
                    // Removes the six cells around the centre, three on each side of the half-cell
                    // line.
                    if (rotateVertical)
                    {
                        for (int i = -1; i < 2; i++)
                        {
                            m_IcePoses.Remove(m_rotatePos + new Vector2(i, -0.5f));
                            m_IcePoses.Remove(m_rotatePos + new Vector2(i, 0.5f));
                            RemoveIfContains(m_possiblePoses[0], m_rotatePos + new Vector2(i, -0.5f));
                            RemoveIfContains(m_possiblePoses[0], m_rotatePos + new Vector2(i, 0.5f));
                            RemoveIfContains(m_possiblePoses[1], m_rotatePos + new Vector2(i, -0.5f));
                            RemoveIfContains(m_possiblePoses[1], m_rotatePos + new Vector2(i, 0.5f));
                        }
                    }
                    else
                    {
                        for (int i = -1; i < 2; i++)
                        {
                            m_IcePoses.Remove(m_rotatePos + new Vector2(-0.5f, i));
                            m_IcePoses.Remove(m_rotatePos + new Vector2(0.5f, i));
                            RemoveIfContains(m_possiblePoses[0], m_rotatePos + new Vector2(-0.5f, i));
                            RemoveIfContains(m_possiblePoses[0], m_rotatePos + new Vector2(-0.5f, i));
                            RemoveIfContains(m_possiblePoses[1], m_rotatePos + new Vector2(0.5f, i));
                            RemoveIfContains(m_possiblePoses[1], m_rotatePos + new Vector2(0.5f, i));
                        }
                    }
                    break;
                }
                if (k == iniRotate)
                {
                    RemoveIfContains(m_possiblePoses[0], m_startPos);
                    CreateAKey(isSmall);
                    return;
                }
            }
        }
        // Angle 90 × (k - 1), so left, up, right and down give -90, 0, 90 and 180 degrees.
        CreateGoldKeys(isSmall, m_rotatePos, 90 * (iniRotate - 1));
        m_KeyPoses.Add(m_rotatePos);
    }


    /// <summary>
    /// Removes one matching occurrence from the list, if there is one.
    /// </summary>
    private void RemoveIfContains(ArrayList list, Vector2 pos)
    {
        if (list.Contains(pos))
        {
            list.Remove(pos);
        }
    }

    /// <summary>
    /// Writes one goal line into UI slot 1 to 3 and records its type. When both key goals exist
    /// they share a slot. Example: CIN1 type 8 uses slot 1; CIN2 type 9 moves down to slot 1 with
    /// the combined count; CIN3 then moves to slot 2 and slot 3 is hidden.
    /// </summary>
    private void PhaseCollections(string[] CollectNumbers, int index)
    {
        if (hasSmallKey && hasBigKey)
        {
            index--;
            if (index == 2)
            {
                m_UIHeadManager.hideCondition(index + 1);
            }
        }
        int CollectType = int.Parse(CollectNumbers[0].Trim());
        if (CollectType == 7)
        {
            CollectType = 4;
        }
        // The two count fields are added. Example: 10 and 5 need 15.
        CollectCount = int.Parse(CollectNumbers[1].Trim()) + int.Parse(CollectNumbers[2].Trim());
        switch (CollectType)
        {
            // Type 0 hides the slot and stores no goal type. On slot 1 it also makes InitMap skip
            // the other goal lines.
            case 0:
                m_UIHeadManager.hideCondition(index);
                if (index == 1)
                {
                    isHideCondisions = true;
                }
                return;
            case 8:
                Key_B1 += int.Parse(CollectNumbers[1].Trim());
                Key_B2 += int.Parse(CollectNumbers[2].Trim());
                // Key goals show the sum of all four key counters. With 2 keys of one size and 1
                // of the other the slot needs 3, whichever goal line came first.
                CollectCount = Key_B1 + Key_B2 + Key_S1 + Key_S2;
                if (hasSmallKey)
                {
                    index--;
                    if (index == 2)
                    {
                        m_UIHeadManager.hideCondition(index + 1);
                    }
                }
                hasBigKey = true;
                // Both key sizes share the sprite m_Needs[0].
                m_UIHeadManager.ResetCondition(index, m_Needs[0], Vector2.one, Quaternion.identity, CollectCount, 0);
                break;
            case 9:
                Key_S1 += int.Parse(CollectNumbers[1].Trim());
                Key_S2 += int.Parse(CollectNumbers[2].Trim());
                CollectCount = Key_B1 + Key_B2 + Key_S1 + Key_S2;
                if (hasBigKey)
                {
                    index--;
                    if (index == 2)
                    {
                        m_UIHeadManager.hideCondition(index + 1);
                    }
                }
                hasSmallKey = true;
                m_UIHeadManager.ResetCondition(index, m_Needs[0], Vector2.one, Quaternion.identity, CollectCount, 0);
                break;
            case 3:
                m_UIHeadManager.ResetCondition(index, m_Needs[2], Vector2.one, Quaternion.identity, CollectCount, 0);
                break;
            case 1:
                m_UIHeadManager.ResetCondition(index, m_Needs[3], Vector2.one, Quaternion.identity, CollectCount, 0);
                break;
            case 6:
                m_UIHeadManager.ResetCondition(index, m_Needs[4], Vector2.one, Quaternion.identity, CollectCount, 0);
                break;
            case 4:
                m_UIHeadManager.ResetCondition(index, m_Needs[5], Vector2.one, Quaternion.identity, CollectCount, 0);
                break;
            case 5:
                m_UIHeadManager.ResetCondition(index, m_Needs[6], Vector2.one, Quaternion.identity, CollectCount, 0);
                break;
            case 2:
                m_UIHeadManager.ResetCondition(index, m_Needs[7], Vector2.one, Quaternion.identity, CollectCount, 0);
                break;
            case 11:
                // Types 10 and 11 use their sprites at 0.75 size.
                m_UIHeadManager.ResetCondition(index, m_Needs[10], Vector2.one * 0.75f, Quaternion.identity, CollectCount, 0);
                break;
            case 10:
                m_UIHeadManager.ResetCondition(index, m_Needs[9], Vector2.one * 0.75f, Quaternion.identity, CollectCount, 0);
                break;
            case 13:
                m_UIHeadManager.ResetCondition(index, m_Needs[11], Vector2.one, Quaternion.identity, CollectCount, 0);
                break;
            case 7:
                m_UIHeadManager.ResetCondition(index, m_Needs[12], Vector2.one, Quaternion.identity, CollectCount, 0);
                break;
            case 14:
                m_UIHeadManager.ResetCondition(index, m_Needs[13], Vector2.one, Quaternion.identity, CollectCount, 0);
                break;
            case 15:
                m_UIHeadManager.ResetCondition(index, m_Needs[14], Vector2.one, Quaternion.identity, CollectCount, 0);
                break;
            case 16:
                m_UIHeadManager.ResetCondition(index, m_Needs[15], Vector2.one, Quaternion.identity, CollectCount, 0);
                break;
            default:
                break;
        }
        // The slot number after any key shift decides which m_CollectionN field and UI field
        // receive the type.
        if (index == 1)
        {
            m_Collection1 = (Collections)CollectType;
            m_UIHeadManager.m_Collection1 = m_Collection1;
            if (m_Collection1 == Collections.Specail_P)
            {
                SpecialNeed1 = CollectCount;
            }
        }
        else if (index == 2)
        {
            m_Collection2 = (Collections)CollectType;
            m_UIHeadManager.m_Collection2 = m_Collection2;
            if (m_Collection2 == Collections.Specail_P)
            {
                SpecialNeed2 = CollectCount;
            }
        }
        else if (index == 3)
        {
            m_Collection3 = (Collections)CollectType;
            m_UIHeadManager.m_Collection3 = m_Collection3;
            if (m_Collection3 == Collections.Specail_P)
            {
                SpecialNeed3 = CollectCount;
            }
        }
    }

    /// <summary>
    /// Uses two chained DOTween timers of length time. The popup appears after time, and the score
    /// total and UI update after another time. Example: time 0.3 shows the popup at 0.3 s and adds
    /// the score at 0.6 s.
    /// </summary>
    public void addScore(int Count, Vector2 m_pos, float time, Color scoreColor)
    {
        
        float m_Timer = 0;
        DOTween.To(() => m_Timer, x => m_Timer = x, 1, time).OnComplete(
            delegate
            {
                GameObject m_ScoreShowObj = (PoolMaster.GetInstance().SpawnItem(PoolType.Score_Show, m_pos, Quaternion.identity)).gameObject;
                m_ScoreShowObj.GetComponent<ScoreShowManager>().setScore(Count, scoreColor);
                m_Timer = 0;
                DOTween.To(() => m_Timer, x => m_Timer = x, 1, time).OnComplete(
                    delegate ()
                    {
                        m_scoreInLevel += Count;
                        m_UIHeadManager.showScore(m_scoreInLevel);
                    });
            });
    }

    /// <summary>
    /// Called once per move. It updates the step display and the tool-use hint, and may raise the
    /// goal colours' odds.
    /// </summary>
    public void moveOnce()
    {
        StepLeft--;
        PassSteps++;
        CheckToolUseGuide();
        m_UIHeadManager.changeStep(StepLeft);
        // Easy mode is checked only at exactly 5 moves left, only if the player never revived, and
        // only when UIHeadManager reports it ready.
        if (StepLeft == 5 && ReviveTime == 0 && !isRevivedByAds)
        {
            if(m_UIHeadManager.isReadyToEasyMode())
            {
                StartEasyMode();
            }
        }
    }

    /// <summary>
    /// Reverses one moveOnce for the step and PassSteps counts. It does not undo an easy-mode
    /// change.
    /// </summary>
    public void restoreOnce()
    {
        StepLeft++;
        PassSteps--;
        m_UIHeadManager.changeStep(StepLeft);
    }

    public int getSteps()
    {
        return StepLeft;
    }

    /// <summary>
    /// Adds two moves and hides the ads button.
    /// </summary>
    public void AdsAddStep()
    {
        StepLeft += 2;
        m_UIHeadManager.changeStep(StepLeft);
        m_UIHeadManager.CloseAdsButton();
    }

    public void Revive()
    {
        Revive(false);
    }

    public void AdsRevive()
    {
        Revive(true);
    }

    /// <summary>
    /// Restores the original weights, clears game over and grants moves. Example: 0 moves left
    /// becomes 5, and 2 left becomes 7. Ad revives set isRevivedByAds; other revives count in
    /// ReviveTime.
    /// </summary>
    private void Revive(bool isAdsRevive)
    {
        ResetRate();
        isGameOver = false;
        StepLeft = StepLeft < 1 ? 5 : StepLeft + 5;
        if (isAdsRevive)
        {
            isRevivedByAds = true;
        }
        else
        {
            ReviveTime++;
        }
        m_UIHeadManager.changeStep(StepLeft);
        m_gamePlay.m_gameState = M_GameState.playing;
        // In bomb mode, each bomb's frog is cleared and each bomb box's power is reset. The board
        // then waits to create new items instead of going straight to playing.
        if (isMod_BombBox)
        {
            GameObject[] bombObjs = GameObject.FindGameObjectsWithTag("Item_Bomb");
            for (int i = 0; i < bombObjs.Length; i++)
            {
                bombObjs[i].GetComponent<ItemManager>().CleanBombFrog();
            }
            for (int i = 0; i < 9; i++)
            {
                for (int j = 0; j < 9; j++)
                {
                    if (m_gamePlay.ItemPool[i, j] != null)
                    {
                        if (m_gamePlay.ItemPool[i, j].GetComponent<ItemManager>().ItemType == M_ItemType.BombBox)
                        {
                            m_gamePlay.ItemPool[i, j].GetComponent<ItemManager>().resetPower();
                        }
                    }
                }
            }
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
        }
    }

    /// <summary>
    /// Builds the board outline. Each of the 10×10 grid corners reads its four neighbouring cells
    /// as a bit mask: 1 for [i,j], 2 for [i+1,j], 4 for [i,j+1] and 8 for [i+1,j+1]. The mask picks
    /// the prefab m_Edges[mask - 1].
    /// </summary>
    public void createEdgeAndShadow()
    {
        UnitScale = M_GamePlay.Instance.UnitScale;
        expandSquare();
        Transform EdgeCanvas = M_GamePlay.Instance.transform;
        int neighbors = 0;
        for (int i = 0; i < 10; i++)
        {
            for (int j = 0; j < 10; j++)
            {
                neighbors = m_SquareEx[i, j] + m_SquareEx[i + 1, j] * 2 + m_SquareEx[i, j + 1] * 4 + m_SquareEx[i + 1, j + 1] * 8;
                // Corner (i, j) sits at ((i - 4.5), (4.5 - j)) × UnitScale. The grid's j axis runs
                // downward, so j = 0 is the top edge.
                Vector2 pos = new Vector2((i - 4.5f) * UnitScale, (4.5f - j) * UnitScale);
                // Masks 0 (no cells) and 15 (all four cells) need no edge. Example: only [i+1, j]
                // filled gives 2, which uses m_Edges[1].
                if (neighbors > 0 && neighbors < 15)
                {
                    Transform tempTrans = Instantiate(m_Edges[neighbors - 1], pos, Quaternion.identity).transform;
                    tempTrans.parent = EdgeCanvas;
                    tempTrans.localScale = Vector3.one;
                    tempTrans.localPosition = pos;
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds m_SquareEx from map. The outer ring stays 0, and TopLine and ColumnTopLine may be
    /// raised.
    /// </summary>
    private void expandSquare()
    {
        m_SquareEx = new int[11, 11];
        for (int i = 0; i < 11; i++)
        {
            for (int j = 0; j < 11; j++)
            {
                if (i == 0 || j == 0 || i == 10 || j == 10)
                {
                    m_SquareEx[i, j] = 0;
                }
                else
                {
                    // Example: i = 1, j = 1 reads map[0 + 8 × 9] = map[72], column 0 of the top
                    // row.
                    int instanceValue = map[i - 1 + (9 - j) * 9];
                    // Codes of 100 and above count as empty, so those cells get no outline until
                    // PendingSpace lowers them.
                    if(instanceValue >= 100)
                    {
                        instanceValue = 0;
                    }
                    m_SquareEx[i, j] = instanceValue > 0 ? 1 : 0;
                    if (9 - j > TopLine && m_SquareEx[i, j] == 1)
                    {
                        TopLine = 9 - j;
                    }
                    if (i > 0 && i < 10 && 9 - j > ColumnTopLine[i - 1] && m_SquareEx[i, j] == 1)
                    {
                        ColumnTopLine[i - 1] = 9 - j;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Example: key centre (3.5, 4) becomes (-80, 0) with a UnitScale of 160.
    /// </summary>
    private void CreateGoldKeys(bool isSmall, Vector2 m_pos, int rotationZ)
    {
        GameObject Key = Instantiate(m_GoldKey, new Vector2((m_pos.x - 4) * M_GamePlay.Instance.UnitScale, (m_pos.y - 4) * M_GamePlay.Instance.UnitScale), Quaternion.Euler(0, 0, rotationZ));
        Key.GetComponent<GoldKeyManager>().setKeyPosition(isSmall, m_pos);
        Key.transform.SetParent(transform);
    }

    /// <summary>
    /// Runs only on key levels. Every GoldKey-tagged object and the pending sun check whether they
    /// are free.
    /// </summary>
    public void tryCollectGoldKeys()
    {
        if (!isModKey)
        {
            return;
        }
        GameObject[] keyItems = GameObject.FindGameObjectsWithTag("GoldKey");
        for (int i = 0; i < keyItems.Length; i++)
        {
            keyItems[i].gameObject.GetComponent<GoldKeyManager>().CheckFree();
        }
        if (isModPending && PendingItemInLevel != null)
        {
            PendingItemInLevel.gameObject.GetComponent<PendItemManager>().CheckFree();
        }
    }

    /// <summary>
    /// Ends the animation of every cloud created by InitMap.
    /// </summary>
    public void StartPending()
    {
        for (int i = 0; i < m_CloudObjs.Count; i++)
        {
            ((GameObject)m_CloudObjs[i]).GetComponent<PendItemManager>().EndAnimaiton(false);
        }
    }

    /// <summary>
    /// Runs once, guarded by isPendOver. Every square with a state of 100 or more drops 100 and
    /// spawns the object for its new code. If anything changed, the outline is rebuilt, the board
    /// is woken to refill, and the pending keys are placed.
    /// </summary>
    public void PendingSpace()
    {
        if (isPendOver)
        {
            return;
        }
        //播放落地声音效果
         Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._sndThrowGold.loaded);
        SquareManager[,] m_floorPool = M_GamePlay.Instance.FloorPool;
        bool hasCloud = false;
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                if ((int)m_floorPool[i, j].SquareState >= 100)
                {
                    // map is indexed row j, column i here. Example: a stored 105 becomes 5.
                    map[j * 9 + i] -= 100;
                    M_SquareState state = (M_SquareState)map[j * 9 + i];
                    m_floorPool[i, j].setState(state);
                    tryCreatePendingItem(map[j * 9 + i], i, j);
                    // Revealed frozen cells become key candidates for the CreateKeys calls at the
                    // end.
                    if (state == M_SquareState.Frozen2 || state == M_SquareState.Frozen1 ||
                        state == M_SquareState.Frozen3 || state == M_SquareState.Frozen4)
                    {
                        m_IcePoses.Add(new Vector2(i, j));
                    }
                    hasCloud = true;
                }
            }
        }
        // Old edges and clouds are destroyed before createEdgeAndShadow, which would otherwise
        // draw a second outline on top.
        if (hasCloud)
        {
            GameObject[] edges = GameObject.FindGameObjectsWithTag("Edges");
            for (int i = 0; i < edges.Length; i++)
            {
                Destroy(edges[i]);
            }
            GameObject[] clouds = GameObject.FindGameObjectsWithTag("Clouds");
            for (int i = 0; i < clouds.Length; i++)
            {
                Destroy(clouds[i]);
            }
            createEdgeAndShadow();
            isPendOver = true;
            // Refilling is only forced when the board is idle in the playing state.
            if (m_gamePlay.m_gameState == M_GameState.playing)
            {
                m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
                m_gamePlay.waitTime = 0;
            }
        }
        // Key_B1 and Key_S1 are not cleared, so each call to this method would place them again.
        // The isPendOver guard returns early on later calls.
        if(Key_B1 > 0)
        {
            CreateKeys(false, true);
        }
        if (Key_S1 > 0)
        {
            CreateKeys(true, true);
        }
    }

    /// <summary>
    /// Sets isPendDropOver only if the board was in the playing state. A call in any other state
    /// can therefore be repeated later.
    /// </summary>
    public void PendDropItem()
    {
        if (isPendDropOver)
        {
            return;
        }
        if (m_gamePlay.m_gameState == M_GameState.playing)
        {
            //控制等待检查
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            m_gamePlay.waitTime = 0;
            isPendDropOver = true;
        }
    }


    /// <summary>
    /// Turns a revealed map code into its object. Codes 2 to 4 give stone blocks, 8 gives a random
    /// item, 22 to 24 give book blocks, 26 gives a gift stone and 27 gives a bomb box. 29 only sets
    /// the magic-grass flag.
    /// </summary>
    private void tryCreatePendingItem(int mapIndex, int i, int j)
    {
        bool special = false;
        bool wild = false;
        bool cloudBox = false;
        M_SquareState IniState = M_SquareState.Normal;
        switch (mapIndex)
        {
            case 2:
                cloudBox = true;
                IniState = M_SquareState.Block1;
                break;
            case 3:
                cloudBox = true;
                IniState = M_SquareState.Block2;
                break;
            case 4:
                cloudBox = true;
                IniState = M_SquareState.Block3;
                break;
            case 8:
                wild = true;
                break;
            case 22:
                special = true;
                IniState = M_SquareState.Book1;
                break;
            case 23:
                special = true;
                IniState = M_SquareState.Book2;
                break;
            case 24:
                special = true;
                IniState = M_SquareState.Book3;
                break;
            case 26:
                IniState = M_SquareState.SantaGift;
                if (!isMod_SantaGift)
                {
                    isMod_SantaGift = true;
                }
                // The gift stone is placed at the cell centre, parented to this object and stored
                // in ItemPool. Its sorting layer comes from its row.
                GameObject santaGift = Instantiate(M_GamePlay.Instance.m_Blocks[3], new Vector2((i - 4) * UnitScale, (j - 4) * UnitScale), Quaternion.identity);
                santaGift.transform.parent = transform;
                santaGift.GetComponent<StoneManager>().SetStone(IniState, false);
                M_Functions.SetItemLayer(santaGift, j);
                M_GamePlay.Instance.ItemPool[i, j] = santaGift;
                break;
            case 27:
                M_GamePlay.Instance.FloorPool[i, j].setState(M_SquareState.Normal);
                if (!isMod_BombBox)
                {
                    isMod_BombBox = true;
                }
                GameObject bombBox = Instantiate(M_GamePlay.Instance.m_Blocks[4], new Vector2((i - 4) * UnitScale, (j - 4) * UnitScale), Quaternion.identity);
                bombBox.transform.parent = transform;
                bombBox.GetComponent<ItemManager>().SetBombBox(BombStepInLevel, false);
                bombBox.GetComponent<StoneManager>().SetStone(M_SquareState.BombBox, false);
                M_Functions.SetItemLayer(bombBox, j);
                M_GamePlay.Instance.ItemPool[i, j] = bombBox;
                BombsInLevel++;
                break;
            case 29:
                if (!isMod_MagicGrass)
                {
                    isMod_MagicGrass = true;
                }
                break;
            default:
                break;
        }
        if (cloudBox)
        {
            GameObject block = Instantiate(M_GamePlay.Instance.m_Blocks[0], new Vector2((i - 4) * UnitScale, (j - 4) * UnitScale), Quaternion.identity);
            block.GetComponent<StoneManager>().SetStone(IniState, false);
            M_Functions.SetItemLayer(block, j);
            M_GamePlay.Instance.ItemPool[i, j] = block;
        }
        else if (wild)
        {
            // The random item follows the current ItemRates weights.
            M_GamePlay.Instance.CreateANewItemInStart(RandomItem(), i, j, 0);
        }
        else if (special)
        {
            GameObject block = Instantiate(M_GamePlay.Instance.m_Blocks[2], new Vector2((i - 4) * UnitScale, (j - 4) * UnitScale), Quaternion.identity);
            block.transform.parent = transform;
            block.GetComponent<StoneManager>().SetStone(IniState, false);
            M_Functions.SetItemLayer(block, j);
            M_GamePlay.Instance.ItemPool[i, j] = block;
        }
    }

    /// <summary>
    /// Any collection resets PassSteps, which delays the tool-use hint.
    /// </summary>
    public void AddCollection(int index, int n)
    {
        m_UIHeadManager.addOwnCount(index, n);
        PassSteps = 0;
    }

    private void DestroyAMultyItem(Vector2 m_pos, GameObject m_item)
    {
        StartCoroutine(_DestroyAMultyItem(m_pos, m_item));
    }

    /// <summary>
    /// A random delay of up to 0.3 seconds spreads out simultaneous removals. The cell is freed at
    /// once; the item is destroyed after 1 second, and the pudding effect 1.16 seconds after that.
    /// Each step checks that the object still exists.
    /// </summary>
    private IEnumerator _DestroyAMultyItem(Vector2 m_pos, GameObject m_item)
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0.0f, 0.3f));
        if (m_pos != M_Functions.Pos_Unavailable && m_item != null)
        {
            //can be destroy.
            M_GamePlay.Instance.ItemPool[(int)m_pos.x, (int)m_pos.y] = null;
            GameObject m_pudding = Instantiate(m_Pudding, (m_pos - Vector2.one * 4) * UnitScale, Quaternion.identity);
            yield return new WaitForSeconds(1);
            if (m_item != null)
            {
                Destroy(m_item);
            }
            yield return new WaitForSeconds(1.16f);
            if (m_pudding != null)
            {
                Destroy(m_pudding);
            }
        }
    }

    /// <summary>
    /// Clears the boss markers on every square.
    /// </summary>
    private void ResetBossPoses()
    {
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                m_gamePlay.FloorPool[i, j].resetBossPosition();
                m_gamePlay.FloorPool[i, j].resetBossHurtPosition();
            }
        }
    }

    /// <summary>
    /// Scorches only a Normal square with an item on it, and turns on scorched mode the first time.
    /// </summary>
    private void AddScorechedPos(ArrayList poses, int x, int y)
    {
        if (m_gamePlay.ItemPool[x, y] != null && m_gamePlay.FloorPool[x, y].SquareState == M_SquareState.Normal)
        {
            poses.Add(new Vector2(x, y));
            if (!isMod_Scorched)
            {
                isMod_Scorched = true;
            }
            m_gamePlay.FloorPool[x, y].setState(M_SquareState.ScorchedPlace);
        }
    }

    /// <summary>
    /// After 0.5 seconds, the board is sent to refill with no further wait.
    /// </summary>
    private IEnumerator bossPosReset(Vector2 m_pos)
    {
        yield return new WaitForSeconds(0.5f);
        m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
        m_gamePlay.waitTime = 0;
    }

    /// <summary>
    /// Checks the 3×3 block whose lower-left is m_pos. It returns true only if every square exists
    /// and is neither Normal nor BossBlock.
    /// </summary>
    private bool checkPositiveBossPos(Vector2 m_pos)
    {
        for (int j = 0; j < 3; j++)
        {
            for (int k = 0; k < 3; k++)
            {
                SquareManager tempSquare = m_gamePlay.FloorPool[(int)m_pos.x + j, (int)m_pos.y + k];
                if (tempSquare != null && tempSquare.SquareState != M_SquareState.Normal && tempSquare.SquareState != M_SquareState.BossBlock)
                {
                    continue;
                }
                else
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Acts only on a normal item on a square that can move. 1 replaces the item with a stone, 2
    /// adds a lock over it, and 3 swaps it for a bomb box. It returns whether anything was placed.
    /// </summary>
    private bool BossTryCreateBlock(int x, int y, int index)
    {
        if (m_gamePlay.ItemPool[x, y] != null && m_gamePlay.ItemPool[x, y].GetComponent<ItemManager>().ItemType == M_ItemType.normal && m_gamePlay.FloorPool[x, y].CanMove)
        {
            switch (index)
            {
                case 1:
                    MoveEffectManager.Instance.removeItem(m_gamePlay.ItemPool[x, y], new Vector2(x, y));
                    m_gamePlay.FloorPool[x, y].setState(M_SquareState.Block1);
                    createStone(x, y);
                    return true;
                case 2:
                    m_gamePlay.FloorPool[x, y].setState(M_SquareState.Lock1);
                    createLock(x, y);
                    return true;
                case 3:
                    createBombBox(x, y);
                    return true;
                default:
                    break;
            }
        }
        return false;
    }

    public void createStone(int x, int y)
    {
        GameObject block = Instantiate(M_GamePlay.Instance.m_Blocks[0], new Vector2((x - 4) * UnitScale, (y - 4) * UnitScale), Quaternion.identity);
        block.GetComponent<StoneManager>().SetStone(M_SquareState.Block1, false);
        M_GamePlay.Instance.ItemPool[x, y] = block;
        M_Functions.SetItemLayer(block, y);
    }

    /// <summary>
    /// The lock is parented to the floor square and does not replace the item in ItemPool.
    /// </summary>
    public void createLock(int x, int y)
    {
        GameObject block = Instantiate(M_GamePlay.Instance.m_Blocks[1], new Vector2((x - 4) * UnitScale, (y - 4) * UnitScale), Quaternion.identity);
        block.GetComponent<LockManager>().SetLock(M_SquareState.Lock1, true);
        block.transform.parent = M_GamePlay.Instance.FloorPool[x, y].transform;
    }

    /// <summary>
    /// The old item is destroyed and replaced in ItemPool. BombsInLevel grows, and the board state
    /// goes back to waitToPlay.
    /// </summary>
    public void createBombBox(int x, int y)
    {
        GameObject block = Instantiate(M_GamePlay.Instance.m_Blocks[4], new Vector2((x - 4) * UnitScale, (y - 4) * UnitScale), Quaternion.identity);
        block.GetComponent<ItemManager>().SetBombBox(BombStepInLevel, false);
        M_Functions.SetItemLayer(block, y);
        Destroy(M_GamePlay.Instance.ItemPool[x, y]);
        M_GamePlay.Instance.ItemPool[x, y] = block;
        BombsInLevel++;
        m_gamePlay.m_gameState = M_GameState.waitToPlay;
    }

    /// <summary>
    /// On a win it clears the heart use. When this is the furthest level reached (or in test mode)
    /// it unlocks the next one and resets the lose count. The harvest is armed only once. On a loss
    /// it adds to the lose count once, and only on the furthest level.
    /// </summary>
    public void EndLevel(string m_endString, bool isLevelComplete)
    {
        if (isLevelComplete)
        {
            M_GameData.setHeartUse(false);
            if (M_GameData.getMapLevel() >= M_GameData.getLastLevel() || M_Functions.IsTestMod)
            {
                int nextLevel = M_GameData.getMapLevel() + 1;
                M_GameData.setLastLevel(nextLevel);
                if (nextLevel <= Vals.Inst._totalLevelCount)
                {
                    M_GameData.setIsOpenNewLevel(true);
                }
                M_GameData.SetLevelLoseTime(0);
            }

            if (!isLevelEnd)
            {
                m_gamePlay.isPrepareHarvest = true;
                isLevelEnd = true;
            }
        }
        else
        {
            isGameOver = true;
            if (M_GameData.getMapLevel() == M_GameData.getLastLevel() && !hasLose)
            {
                M_GameData.SetLevelLoseTime(M_GameData.GetLevelLoseTime() + 1);
                hasLose = true;
            }
        }
    }

    /// <summary>
    /// Does nothing until EndLevel has armed the harvest. On boss levels where the boss is not yet
    /// dead, it waits 0.6 seconds first.
    /// </summary>
    public void StartPrepareHarvest()
    {
        if (!m_gamePlay.isPrepareHarvest)
        {
            return;
        }
        if (isModBoss && !IsBossDead)
        {
            StartCoroutine(waitToHarvest(0.6f));
        }
        else
        {
            StartCoroutine(waitToHarvest(0f));
        }
    }

    /// <summary>
    /// Plays the end sound and spawns the harvest hero at 0.8 scale, shifted by _heroPosOffset.
    /// HarvestEnd later uses the stored manager.
    /// </summary>
    private IEnumerator waitToHarvest(float time)
    {
        yield return new WaitForSeconds(time);
        //Heros Dance.
        Glb<SndMgr>.Inst.playSnd(Vals.Inst._sndList._levelEnd.loaded, -1.0f, 1.0f);

        GameObject m_hero = Instantiate(m_Hero_Harvest, new Vector2(0, 100), Quaternion.identity);
        m_hero.transform.localScale *= 0.8f;
        m_hero.transform.localPosition += _heroPosOffset;
        m_Hero_HarvestManager = m_hero.GetComponent<Hero_HarvestManager>();
    }

    public void HarvestEnd()
    {
        m_Hero_HarvestManager.HarvestEnd();
    }

    public void restartLevel()
    {
        Application.LoadLevel("LevelSence");
    }

    /// <summary>
    /// Stores the level under the PlayerPrefs key "MapLevel" and reloads the level scene.
    /// </summary>
    public void startLevel(int n)
    {
        MapCount = n;
        PlayerPrefs.SetInt("MapLevel", MapCount);
        Application.LoadLevel("LevelSence");
    }

    public GameObject RandomItem()
    {
        int n = RandomItemIndex();
        return m_Items[n];
    }

    /// <summary>
    /// Draws 0 to 99 and walks the cumulative weights. Example: weights 17, 17, 17, … and a draw of
    /// 40 pass 17 and 34 and stop at 51, giving index 2. A draw at or above the total of all
    /// weights falls back to index 0.
    /// </summary>
    public int RandomItemIndex()
    {
        int rateSum = 0;
        int randomValue = 0;
        int n = M_Functions.RandomInt(100);
        for (int i = 0; i < ItemRates.Length; i++)
        {
            rateSum += ItemRates[i];
            if (n < rateSum)
            {
                randomValue = i;
                break;
            }
        }
        return randomValue;
    }

    /// <summary>
    /// Returns the first 1-based item number with a positive weight that is not among the
    /// dictionary's values. Example: values {1, 2} give 3. It returns 100 when every weighted item
    /// is used.
    /// </summary>
    public int ChangeItemIndex(Dictionary<int, int> usedItems)
    {
        for (int i = 0; i < ItemRates.Length; i++)
        {
            if (!usedItems.ContainsValue(i + 1) && ItemRates[i] > 0)
            {
                return i + 1;
            }
        }
        return 100;
    }

    public GameObject CertainItem(int n)
    {
        return m_Items[n];
    }

    public void CollectBless(int n)
    {
        m_UIHeadManager.AddCollegeCollection(n);
    }

    /// <summary>
    /// Only the bless, four-march and cross-march skills can launch, and only when UIHeadManager
    /// reports the skill ready and none is already running. For any other skill the flag is cleared
    /// again.
    /// </summary>
    public bool TryLaunchCollegeSkill()
    {
        if (!isCollegeSkillLaunching && m_UIHeadManager.isSkillReady())
        {
            isCollegeSkillLaunching = true;
            switch (m_CollegeSkills[m_CurrentSkill].Index)
            {
                case M_CollegeSkillIndex.Skill_0_BlessItem:
                    break;
                case M_CollegeSkillIndex.Skill_3_CreateFourMarch_C:
                    break;
                case M_CollegeSkillIndex.Skill_12_CreateCrossMarch:
                    break;
                default:
                    isCollegeSkillLaunching = false;
                    break;
            }
        }
        if (isCollegeSkillLaunching)
        {
            m_UIHeadManager.StartLaunchSkill();
        }
        return isCollegeSkillLaunching;
    }

    /// <summary>
    /// Spawns the launch effect at the skill icon and sets the shot count. It then starts the
    /// behaviour for the active skill's index; unknown indices just clear the running flag.
    /// </summary>
    public void DoLaunchCollegeSkill()
    {
        // LaunchCollegeSkill
        GameObject _Effect = (PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_CollegeCollectionPos, Quaternion.identity)).gameObject;
        _Effect.GetComponent<MultyExPlosionEffect>().setAnimation("JN_JC");
        _Effect.GetComponent<MeshRenderer>().sortingOrder = 500;
        SkillParameter = m_CollegeSkills[m_CurrentSkill].PrivateParameter > 1 ? m_CollegeSkills[m_CurrentSkill].PrivateParameter : 1;
        switch (m_CollegeSkills[m_CurrentSkill].Index)
        {
            case M_CollegeSkillIndex.Skill_0_BlessItem:
                NewSkillEffect(3);
                break;
            case M_CollegeSkillIndex.Skill_1_PositiveCreate:
                StartCoroutine(DoPositiveCreate_CollegeSkill());
                break;
            case M_CollegeSkillIndex.Skill_2_CreateSquareMarch:
                CollegeSkill_StartCreateSquareMarch();
                break;
            case M_CollegeSkillIndex.Skill_3_CreateFourMarch_C:
                NewSkillEffect(1);
                break;
            case M_CollegeSkillIndex.Skill_4_FindKey:
                StartCoroutine(CollegeSkill_StartFindKey());
                break;
            case M_CollegeSkillIndex.Skill_5_CleanIce:
                getCleanIceTargets();
                CollegeSkill_StartCleanIce();
                break;
            case M_CollegeSkillIndex.Skill_6_CleanBlock:
                getCleanBlockTargets();
                CollegeSkill_StartCleanBlock();
                break;
            case M_CollegeSkillIndex.Skill_7_CleanBook:
                getCleanBookTargets();
                CollegeSkill_StartCleanBook();
                break;
            case M_CollegeSkillIndex.Skill_8_CleanSantaGift:
                getCleanSantaGiftTargets();
                CollegeSkill_StartCleanSantaGift();
                break;
            case M_CollegeSkillIndex.Skill_9_CleanLock:
                getCleanLockTargets();
                CollegeSkill_StartCleanLock();
                break;
            case M_CollegeSkillIndex.Skill_10_CleanScorchedPlace:
                getCleanScorchedPlaceTargets();
                CollegeSkill_StartCleanScorchedPlace();
                break;
            case M_CollegeSkillIndex.Skill_11_BreakDragonEgg:
                Debug.Log("学院技能孵化龙蛋！");
                getDragonEggTargets();
                CollegeSkill_StartHatchDragonEgg();
                break;
            case M_CollegeSkillIndex.Skill_12_CreateCrossMarch:
                NewSkillEffect(1);
                break;
            default:
                isCollegeSkillLaunching = false;
                break;
        }
    }

    /// <summary>
    /// Starts five bless coroutines: one at once, one after 1 second and three after random delays
    /// under 1 second. If the skill is no longer ready, the board refills after 1.3 seconds, or
    /// after 0.1 seconds when NoMoreTarget is set.
    /// </summary>
    private void CollegeSkill_BlessItem()
    {
        int Count = 5;
        if (Count > 0)
        {
            Debug.Log("???");
            StartCoroutine(BlessItem(1, 0));
        }
        if (Count > 1)
        {
            StartCoroutine(BlessItem(1, 1f));
        }
        if (Count > 2)
        {
            for (int i = 0; i < Count - 2; i++)
            {
                StartCoroutine(BlessItem(1, UnityEngine.Random.Range(0.0f, 1.0f)));
            }
        }
        if (!m_UIHeadManager.isSkillReady())
        {
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            if (NoMoreTarget)
            {
                m_gamePlay.waitTime = 0.1f;
            }
            else
            {
                m_gamePlay.waitTime = 1.3f;
            }
        }
    }

    /// <summary>
    /// Finds the colour of an unfinished goal and tries to pick three distinct cells of it. Each
    /// round takes 0.45 seconds and repeats while the skill stays ready. When no goal colour is
    /// found or the skill runs out, the board refills after 0.4 seconds.
    /// </summary>
    private IEnumerator DoPositiveCreate_CollegeSkill()
    {
        M_ItemColor m_color = CheckLeakColor();
        if (m_color != M_ItemColor.Color_Null)
        {
            int PCCount = 3;
            ArrayList m_CreatePoss = new ArrayList();
            for (int i = 0; i < PCCount; i++)
            {
                // Cells already chosen are passed in so they are not picked twice. Unavailable
                // results are skipped, so fewer than three may be created.
                Vector2 m_targetPos = MarchManager.Instance.FindColorTarget(m_color, m_CreatePoss, true);
                if (m_targetPos != M_Functions.Pos_Unavailable)
                {
                    m_CreatePoss.Add(m_targetPos);
                }
            }
            MoveEffectManager.Instance.tryPC(m_CreatePoss, (int)m_color, m_CollegeCollectionPos);
            yield return new WaitForSeconds(0.45f);
            if (m_UIHeadManager.isSkillReady())
            {
                StartCoroutine(DoPositiveCreate_CollegeSkill());
            }
            else
            {
                yield return new WaitForSeconds(0.4f);
                m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
                m_gamePlay.waitTime = 0;
            }
        }
        else
        {
            yield return new WaitForSeconds(0.4f);
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            m_gamePlay.waitTime = 0;
        }
    }

    /// <summary>
    /// Fires one shot at a random normal item. The hit arrives through
    /// CollegeSkill_CreateSquareMarch.
    /// </summary>
    private void CollegeSkill_StartCreateSquareMarch()
    {
        MarchManager.Instance.refreshNormalItemList();
        Vector2 m_TargetPos = MarchManager.Instance.FindANormalItem();
        if (m_TargetPos != M_Functions.Pos_Unavailable)
        {
            // Converts the icon's pixel position to cell units by dividing by UnitScale and adding
            // 4. The effect is stretched by distance / 9, so a target 9 cells away gets scale 1,
            // and rotated to face the target.
            Vector2 _dir = m_TargetPos - (m_CollegeCollectionPos/UnitScale + Vector2.one*4);
            float multyTime = _dir.magnitude / 9.0f;
            GameObject _Effect = (PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_CollegeCollectionPos, Quaternion.Euler(0, 180, -Mathf.Atan2(_dir.y, _dir.x) / Mathf.PI * 180 - 90))).gameObject;
            _Effect.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.CollegeSkill_ShootItem, m_TargetPos, M_CollegeSkillIndex.Skill_2_CreateSquareMarch);
            _Effect.transform.localScale = new Vector2(1, multyTime);
        }
    }

    public void CollegeSkill_CreateSquareMarch(Vector2 m_TargetPos)
    {
        StartCoroutine(_CollegeSkill_CreateSquareMarch(m_TargetPos));
    }

    /// <summary>
    /// Replaces the item with a square-march item of the same colour, then fires again after 0.35
    /// seconds while the skill stays ready.
    /// </summary>
    private IEnumerator _CollegeSkill_CreateSquareMarch(Vector2 m_TargetPos)
    {
        GameObject m_item = M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y];
        M_ItemColor m_color = m_item.GetComponent<ItemManager>().m_Color;
        GameObject m_newItem = M_GamePlay.Instance.CreateSquareItem(m_TargetPos, m_color);
        Destroy(m_item);
        M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y] = m_newItem;
        MoveEffectManager.Instance.entrance(m_newItem, m_TargetPos, 0);
        yield return new WaitForSeconds(0.35f);
        if (m_UIHeadManager.isSkillReady())
        {
            CollegeSkill_StartCreateSquareMarch();
        }
        else
        {
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
        }
    }

    private void CollegeSkill_StartCreate4March_C()
    {
        MarchManager.Instance.refreshNormalItemList();
        Vector2 m_TargetPos = MarchManager.Instance.FindANormalItem();
        if (m_TargetPos != M_Functions.Pos_Unavailable)
        {
            Vector2 _dir = m_TargetPos - (m_CollegeCollectionPos/UnitScale + Vector2.one*4);
            float multyTime = _dir.magnitude / 9.0f;
            GameObject _Effect = (PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_CollegeCollectionPos, Quaternion.Euler(0, 180, -Mathf.Atan2(_dir.y, _dir.x) / Mathf.PI * 180 - 90))).gameObject;
            _Effect.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.CollegeSkill_ShootItem, m_TargetPos, M_CollegeSkillIndex.Skill_3_CreateFourMarch_C);
            _Effect.transform.localScale = new Vector2(1, multyTime);
        }
    }

    /// <summary>
    /// With a 50/50 draw the item becomes a column or a row march, and it swaps to the matching
    /// sprite if one exists. The board refills 0.35 seconds later once the skill is spent.
    /// </summary>
    public void CollegeSkill_Create4March(Vector2 m_TargetPos)
    {
        GameObject m_item = M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y];
        ItemManager m_itemManager = m_item.GetComponent<ItemManager>();
        if (M_Functions.RandomInt(100) < 50)
        {
            m_itemManager.ItemType = M_ItemType.FourMarch_Column;
            if (m_itemManager.m_newSprChange[1] != null)
            {
                m_itemManager.m_spriteRenderer.sprite = m_itemManager.m_newSprChange[1];
            }
        }
        else
        {
            m_itemManager.ItemType = M_ItemType.FourMarch_Row;
            if (m_itemManager.m_newSprChange[0] != null)
            {
                m_itemManager.m_spriteRenderer.sprite = m_itemManager.m_newSprChange[0];
            }
        }
        MoveEffectManager.Instance.entrance(m_item, m_TargetPos, 0);
        if (!m_UIHeadManager.isSkillReady())
        {
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            m_gamePlay.waitTime = 0.35f;
        }
    }

    /// <summary>
    /// With no keys anywhere it only hands back to the board. Otherwise it marks one key every 0.2
    /// seconds while the skill stays ready.
    /// </summary>
    private IEnumerator CollegeSkill_StartFindKey()
    {
        if (m_KeyPoses.Count + m_KeyVisablePoses.Count < 1)
        {
            yield return new WaitForSeconds(0.2f);
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            m_gamePlay.waitTime = 0.1f;
            yield break;
        }
        // Hidden keys are chosen before visible ones. The cell is converted to pixels as (cell -
        // 4) × UnitScale.
        Vector2 m_pos = ((m_KeyPoses.Count > 0 ? (Vector2)m_KeyPoses[M_Functions.RandomInt(m_KeyPoses.Count)] : (Vector2)m_KeyVisablePoses[M_Functions.RandomInt(m_KeyVisablePoses.Count)]) - Vector2.one * 4) * UnitScale;
        GameObject m_Effect = (PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_pos, Quaternion.identity)).gameObject;
        m_Effect.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.CollegeSkill_FindKey);
        yield return new WaitForSeconds(0.2f);
        if (m_UIHeadManager.isSkillReady())
        {
            StartCoroutine(CollegeSkill_StartFindKey());
        }
        else
        {
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            m_gamePlay.waitTime = 0.1f;
        }
    }

    /// <summary>
    /// Targets are frozen squares holding a normal item. The list is rebuilt on every launch.
    /// </summary>
    private void getCleanIceTargets()
    {
        ArrayList m_results = new ArrayList();
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                if (m_gamePlay.FloorPool[i, j].isFrozen && m_gamePlay.ItemPool[i, j] != null && m_gamePlay.ItemPool[i, j].GetComponent<ItemManager>().ItemType == M_ItemType.normal)
                {
                    m_results.Add(new Vector2(i, j));
                }
            }
        }
        m_CleanIceTargets = m_results;
    }

    /// <summary>
    /// Fires up to SkillParameter shots at distinct random targets, removing each target as it is
    /// used. The check coroutine then starts, even if no shot was fired.
    /// </summary>
    private void CollegeSkill_StartCleanIce()
    {
        bool isCleanIceing = false;
        while (SkillParameter > 0 && m_CleanIceTargets.Count > 0)
        {
            isCleanIceing = true;
            Vector2 m_TargetPos = (Vector2)m_CleanIceTargets[M_Functions.RandomInt(m_CleanIceTargets.Count)];
            m_CleanIceTargets.Remove(m_TargetPos);
            GameObject m_item = M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y];

            Vector2 _dir = m_TargetPos - (m_CollegeCollectionPos / UnitScale + Vector2.one * 4);
            float multyTime = _dir.magnitude / 9.0f;
            GameObject _Effect = (PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_CollegeCollectionPos, Quaternion.Euler(0, 180, -Mathf.Atan2(_dir.y, _dir.x) / Mathf.PI * 180 - 90))).gameObject;
            _Effect.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.CollegeSkill_ShootItem, m_TargetPos, M_CollegeSkillIndex.Skill_5_CleanIce);
            _Effect.transform.localScale = new Vector2(1, multyTime);
            SkillParameter--;
        }
        StartCoroutine(_CheckIsCleanIceOver(isCleanIceing));
    }

    /// <summary>
    /// After shots it waits 0.4 seconds; with none it waits one frame. If the skill is spent the
    /// board refills. Otherwise the shot count is restored and another round fires at the targets
    /// left from the same list.
    /// </summary>
    private IEnumerator _CheckIsCleanIceOver(bool isCleanIceing)
    {
        if (isCleanIceing)
        {
            yield return new WaitForSeconds(0.4f);
        }
        else
        {
            yield return 0;
        }
        if (!m_UIHeadManager.isSkillReady())
        {
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            m_gamePlay.waitTime = 0.1f;
        }
        else
        {
            SkillParameter = m_CollegeSkills[m_CurrentSkill].PrivateParameter > 1 ? m_CollegeSkills[m_CurrentSkill].PrivateParameter : 1;
            CollegeSkill_StartCleanIce();
        }
    }

    /// <summary>
    /// The hit removes the frozen cell's item and frees the cell.
    /// </summary>
    public void CollegeSkill_CleanIce(Vector2 m_TargetPos)
    {
        MoveEffectManager.Instance.removeItem(M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y], m_TargetPos);
        M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y] = null;
    }

    private void getCleanBlockTargets()
    {
        ArrayList m_results = new ArrayList();
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                if (m_gamePlay.FloorPool[i, j].SquareState == M_SquareState.Block1 || m_gamePlay.FloorPool[i, j].SquareState == M_SquareState.Block2 || m_gamePlay.FloorPool[i, j].SquareState == M_SquareState.Block3)
                {
                    m_results.Add(new Vector2(i, j));
                }
            }
        }
        m_CleanBlockTargets = m_results;
    }

    private void CollegeSkill_StartCleanBlock()
    {
        bool isCleanBlocking = false;
        while (SkillParameter > 0 && m_CleanBlockTargets.Count > 0)
        {
            isCleanBlocking = true;
            Vector2 m_TargetPos = (Vector2)m_CleanBlockTargets[M_Functions.RandomInt(m_CleanBlockTargets.Count)];
            m_CleanBlockTargets.Remove(m_TargetPos);
            GameObject m_item = M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y];

            Vector2 _dir = m_TargetPos - (m_CollegeCollectionPos / UnitScale + Vector2.one * 4);
            float multyTime = _dir.magnitude / 9.0f;
            GameObject _Effect = (PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_CollegeCollectionPos, Quaternion.Euler(0, 180, -Mathf.Atan2(_dir.y, _dir.x) / Mathf.PI * 180 - 90))).gameObject;
            _Effect.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.CollegeSkill_ShootItem, m_TargetPos, M_CollegeSkillIndex.Skill_6_CleanBlock);
            _Effect.transform.localScale = new Vector2(1, multyTime);
            SkillParameter--;
        }
        StartCoroutine(_CheckIsCleanBlockOver(isCleanBlocking));
    }

    private IEnumerator _CheckIsCleanBlockOver(bool isCleanBlocking)
    {
        if (isCleanBlocking)
        {
            yield return new WaitForSeconds(0.4f);
        }
        else
        {
            yield return 0;
        }
        if (!m_UIHeadManager.isSkillReady())
        {
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            m_gamePlay.waitTime = 0.1f;
        }
        else
        {
            SkillParameter = m_CollegeSkills[m_CurrentSkill].PrivateParameter > 1 ? m_CollegeSkills[m_CurrentSkill].PrivateParameter : 1;
            CollegeSkill_StartCleanBlock();
        }
    }

    /// <summary>
    /// Passes a one-entry list holding the cell and the code 7 to
    /// MoveEffectManager.checkCleanBlock.
    /// </summary>
    public void CollegeSkill_CleanBlock(Vector2 m_TargetPos)
    {
        ArrayList forCheck = new ArrayList();
        ArrayList CheckInfo = new ArrayList();
        CheckInfo.Add(m_TargetPos);
        CheckInfo.Add(7);
        forCheck.Add(CheckInfo);
        MoveEffectManager.Instance.checkCleanBlock(forCheck, false);
    }

    private void getCleanBookTargets()
    {
        ArrayList m_results = new ArrayList();
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                if (m_gamePlay.FloorPool[i, j].SquareState == M_SquareState.Book1 || m_gamePlay.FloorPool[i, j].SquareState == M_SquareState.Book2 || m_gamePlay.FloorPool[i, j].SquareState == M_SquareState.Book3)
                {
                    m_results.Add(new Vector2(i, j));
                }
            }
        }
        m_CleanBookTargets = m_results;
    }

    private void CollegeSkill_StartCleanBook()
    {
        bool isCleanBooking = false;
        while (SkillParameter > 0 && m_CleanBookTargets.Count > 0)
        {
            isCleanBooking = true;
            Vector2 m_TargetPos = (Vector2)m_CleanBookTargets[M_Functions.RandomInt(m_CleanBookTargets.Count)];
            m_CleanBookTargets.Remove(m_TargetPos);
            GameObject m_item = M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y];

            Vector2 _dir = m_TargetPos - (m_CollegeCollectionPos / UnitScale + Vector2.one * 4);
            float multyTime = _dir.magnitude / 9.0f;
            GameObject _Effect = (PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_CollegeCollectionPos, Quaternion.Euler(0, 180, -Mathf.Atan2(_dir.y, _dir.x) / Mathf.PI * 180 - 90))).gameObject;
            _Effect.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.CollegeSkill_ShootItem, m_TargetPos, M_CollegeSkillIndex.Skill_7_CleanBook);
            _Effect.transform.localScale = new Vector2(1, multyTime);
            SkillParameter--;
        }
        StartCoroutine(_CheckIsCleanBookOver(isCleanBooking));
    }

    private IEnumerator _CheckIsCleanBookOver(bool isCleanBooking)
    {
        if (isCleanBooking)
        {
            yield return new WaitForSeconds(0.4f);
        }
        else
        {
            yield return 0;
        }
        if (!m_UIHeadManager.isSkillReady())
        {
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            m_gamePlay.waitTime = 0.1f;
        }
        else
        {
            SkillParameter = m_CollegeSkills[m_CurrentSkill].PrivateParameter > 1 ? m_CollegeSkills[m_CurrentSkill].PrivateParameter : 1;
            CollegeSkill_StartCleanBook();
        }
    }

    /// <summary>
    /// Same as CollegeSkill_CleanBlock, but with the code 9.
    /// </summary>
    public void CollegeSkill_CleanBook(Vector2 m_TargetPos)
    {
        ArrayList forCheck = new ArrayList();
        ArrayList CheckInfo = new ArrayList();
        CheckInfo.Add(m_TargetPos);
        CheckInfo.Add(9);
        forCheck.Add(CheckInfo);
        MoveEffectManager.Instance.checkCleanBlock(forCheck, false);
    }

    private void getCleanSantaGiftTargets()
    {
        ArrayList m_results = new ArrayList();
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                if (m_gamePlay.FloorPool[i, j].SquareState == M_SquareState.SantaGift)
                {
                    m_results.Add(new Vector2(i, j));
                }
            }
        }
        m_CleanSantaGiftTargets = m_results;
    }

    private void CollegeSkill_StartCleanSantaGift()
    {
        bool isCleanSantaGifting = false;
        while (SkillParameter > 0 && m_CleanSantaGiftTargets.Count > 0)
        {
            isCleanSantaGifting = true;
            Vector2 m_TargetPos = (Vector2)m_CleanSantaGiftTargets[M_Functions.RandomInt(m_CleanSantaGiftTargets.Count)];
            m_CleanSantaGiftTargets.Remove(m_TargetPos);
            GameObject m_item = M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y];

            Vector2 _dir = m_TargetPos - (m_CollegeCollectionPos / UnitScale + Vector2.one * 4);
            float multyTime = _dir.magnitude / 9.0f;
            GameObject _Effect = (PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_CollegeCollectionPos, Quaternion.Euler(0, 180, -Mathf.Atan2(_dir.y, _dir.x) / Mathf.PI * 180 - 90))).gameObject;
            _Effect.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.CollegeSkill_ShootItem, m_TargetPos, M_CollegeSkillIndex.Skill_8_CleanSantaGift);
            _Effect.transform.localScale = new Vector2(1, multyTime);
            SkillParameter--;
        }
        StartCoroutine(_CheckIsCleanSantaGiftOver(isCleanSantaGifting));
    }

    private IEnumerator _CheckIsCleanSantaGiftOver(bool isCleanSantaGifting)
    {
        if (isCleanSantaGifting)
        {
            yield return new WaitForSeconds(0.4f);
        }
        else
        {
            yield return 0;
        }
        if (!m_UIHeadManager.isSkillReady())
        {
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            m_gamePlay.waitTime = 0.1f;
        }
        else
        {
            SkillParameter = m_CollegeSkills[m_CurrentSkill].PrivateParameter > 1 ? m_CollegeSkills[m_CurrentSkill].PrivateParameter : 1;
            CollegeSkill_StartCleanSantaGift();
        }
    }

    /// <summary>
    /// Same as CollegeSkill_CleanBlock, but with the code 10.
    /// </summary>
    public void CollegeSkill_CleanSantaGift(Vector2 m_TargetPos)
    {
        ArrayList forCheck = new ArrayList();
        ArrayList CheckInfo = new ArrayList();
        CheckInfo.Add(m_TargetPos);
        CheckInfo.Add(10);
        forCheck.Add(CheckInfo);
        MoveEffectManager.Instance.checkCleanBlock(forCheck, false);
    }

    /// <summary>
    /// Targets are squares in any of the three lock states.
    /// </summary>
    private void getCleanLockTargets()
    {
        ArrayList m_results = new ArrayList();
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                if (m_gamePlay.FloorPool[i, j].SquareState == M_SquareState.Lock1 || m_gamePlay.FloorPool[i, j].SquareState == M_SquareState.Lock2 || m_gamePlay.FloorPool[i, j].SquareState == M_SquareState.Lock3)
                {
                    m_results.Add(new Vector2(i, j));
                }
            }
        }
        m_CleanLockTargets = m_results;
    }

    private void CollegeSkill_StartCleanLock()
    {
        bool isCleanLocking = false;
        while (SkillParameter > 0 && m_CleanLockTargets.Count > 0)
        {
            isCleanLocking = true;
            Vector2 m_TargetPos = (Vector2)m_CleanLockTargets[M_Functions.RandomInt(m_CleanLockTargets.Count)];
            m_CleanLockTargets.Remove(m_TargetPos);
            GameObject m_item = M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y];

            Vector2 _dir = m_TargetPos - (m_CollegeCollectionPos / UnitScale + Vector2.one * 4);
            float multyTime = _dir.magnitude / 9.0f;
            GameObject _Effect = (PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_CollegeCollectionPos, Quaternion.Euler(0, 180, -Mathf.Atan2(_dir.y, _dir.x) / Mathf.PI * 180 - 90))).gameObject;
            _Effect.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.CollegeSkill_ShootItem, m_TargetPos, M_CollegeSkillIndex.Skill_9_CleanLock);
            _Effect.transform.localScale = new Vector2(1, multyTime);
            SkillParameter--;
        }
        StartCoroutine(_CheckIsCleanLockOver(isCleanLocking));
    }

    private IEnumerator _CheckIsCleanLockOver(bool isCleanLocking)
    {
        if (isCleanLocking)
        {
            yield return new WaitForSeconds(0.4f);
        }
        else
        {
            yield return 0;
        }
        if (!m_UIHeadManager.isSkillReady())
        {
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            m_gamePlay.waitTime = 0.1f;
        }
        else
        {
            SkillParameter = m_CollegeSkills[m_CurrentSkill].PrivateParameter > 1 ? m_CollegeSkills[m_CurrentSkill].PrivateParameter : 1;
            CollegeSkill_StartCleanLock();
        }
    }

    public void CollegeSkill_CleanLock(Vector2 m_TargetPos)
    {
        MoveEffectManager.Instance.tryCleanLock(m_TargetPos);
    }

    /// <summary>
    /// Scorched squares count only when they are empty or hold a normal item.
    /// </summary>
    private void getCleanScorchedPlaceTargets()
    {
        ArrayList m_results = new ArrayList();
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                if (m_gamePlay.FloorPool[i, j].SquareState == M_SquareState.ScorchedPlace)
                {
                    if (m_gamePlay.ItemPool[i, j] == null || m_gamePlay.ItemPool[i, j].GetComponent<ItemManager>().ItemType == M_ItemType.normal)
                    {
                        m_results.Add(new Vector2(i, j));
                    }
                }
            }
        }
        m_CleanScorchedPlaceTargets = m_results;
    }

    private void CollegeSkill_StartCleanScorchedPlace()
    {
        bool isCleanScorchedPlaceing = false;
        while (SkillParameter > 0 && m_CleanScorchedPlaceTargets.Count > 0)
        {
            isCleanScorchedPlaceing = true;
            Vector2 m_TargetPos = (Vector2)m_CleanScorchedPlaceTargets[M_Functions.RandomInt(m_CleanScorchedPlaceTargets.Count)];
            m_CleanScorchedPlaceTargets.Remove(m_TargetPos);

            Vector2 _dir = m_TargetPos - (m_CollegeCollectionPos / UnitScale + Vector2.one * 4);
            float multyTime = _dir.magnitude / 9.0f;
            GameObject _Effect = (PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_CollegeCollectionPos, Quaternion.Euler(0, 180, -Mathf.Atan2(_dir.y, _dir.x) / Mathf.PI * 180 - 90))).gameObject;
            _Effect.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.CollegeSkill_ShootItem, m_TargetPos, M_CollegeSkillIndex.Skill_10_CleanScorchedPlace);
            _Effect.transform.localScale = new Vector2(1, multyTime);
            SkillParameter--;
        }
        StartCoroutine(_CheckIsCleanScorchedPlaceOver(isCleanScorchedPlaceing));
    }

    private IEnumerator _CheckIsCleanScorchedPlaceOver(bool isCleanScorchedPlaceing)
    {
        if (isCleanScorchedPlaceing)
        {
            yield return new WaitForSeconds(0.4f);
        }
        else
        {
            yield return 0;
        }
        if (!m_UIHeadManager.isSkillReady())
        {
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            m_gamePlay.waitTime = 0.1f;
        }
        else
        {
            SkillParameter = m_CollegeSkills[m_CurrentSkill].PrivateParameter > 1 ? m_CollegeSkills[m_CurrentSkill].PrivateParameter : 1;
            CollegeSkill_StartCleanScorchedPlace();
        }
    }

    /// <summary>
    /// Writes to this class's floorPool rather than M_GamePlay's FloorPool, then removes any item
    /// on the cell.
    /// </summary>
    public void CollegeSkill_CleanScorchedPlace(Vector2 m_TargetPos)
    {
        floorPool[(int)m_TargetPos.x, (int)m_TargetPos.y].setState(M_SquareState.Normal);
        GameObject m_item = M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y];
        if (m_item != null)
        {
            MoveEffectManager.Instance.removeItem(m_item, m_TargetPos);
            M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y] = null;
        }
    }

    /// <summary>
    /// Targets are items of the three dragon colours. The existing list is cleared and refilled.
    /// </summary>
    private void getDragonEggTargets()
    {
        m_DragonEggTargets.Clear();
        for (int i = 0; i < 9; i++)
        {
            for (int j = 0; j < 9; j++)
            {
                if (M_GamePlay.Instance.ItemPool[i, j] != null)
                {
                    if (M_GamePlay.Instance.ItemPool[i, j].GetComponent<ItemManager>().m_Color == M_ItemColor.Color_Dragon1 ||
                        M_GamePlay.Instance.ItemPool[i, j].GetComponent<ItemManager>().m_Color == M_ItemColor.Color_Dragon2 ||
                        M_GamePlay.Instance.ItemPool[i, j].GetComponent<ItemManager>().m_Color == M_ItemColor.Color_Dragon3)
                    {
                        m_DragonEggTargets.Add(new Vector2(i, j));
                    }
                }
            }
        }
    }

    private void CollegeSkill_StartHatchDragonEgg()
    {
        bool isDragonEggHatching = false;
        while (SkillParameter > 0 && m_DragonEggTargets.Count > 0)
        {
            isDragonEggHatching = true;
            Vector2 m_TargetPos = (Vector2)m_DragonEggTargets[M_Functions.RandomInt(m_DragonEggTargets.Count)];
            m_DragonEggTargets.Remove(m_TargetPos);

            Vector2 _dir = m_TargetPos - (m_CollegeCollectionPos / UnitScale + Vector2.one * 4);
            float multyTime = _dir.magnitude / 9.0f;
            GameObject _Effect = (PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, m_CollegeCollectionPos, Quaternion.Euler(0, 180, -Mathf.Atan2(_dir.y, _dir.x) / Mathf.PI * 180 - 90))).gameObject;
            _Effect.GetComponent<MultyExPlosionEffect>().setAnimation(M_Functions.AniamtionAction.CollegeSkill_ShootItem, m_TargetPos, M_CollegeSkillIndex.Skill_11_BreakDragonEgg);
            _Effect.transform.localScale = new Vector2(1, multyTime);
            SkillParameter--;
        }
        StartCoroutine(_CheckIsHatchDragonEggOver(isDragonEggHatching));
    }

    /// <summary>
    /// Same cycle as the clean skills, but the final refill waits 0.5 seconds instead of 0.1.
    /// </summary>
    private IEnumerator _CheckIsHatchDragonEggOver(bool isDragonEggHatching)
    {
        if (isDragonEggHatching)
        {
            yield return new WaitForSeconds(0.4f);
        }
        else
        {
            yield return 0;
        }
        if (!m_UIHeadManager.isSkillReady())
        {
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            m_gamePlay.waitTime = 0.5f;
        }
        else
        {
            SkillParameter = m_CollegeSkills[m_CurrentSkill].PrivateParameter > 1 ? m_CollegeSkills[m_CurrentSkill].PrivateParameter : 1;
            CollegeSkill_StartHatchDragonEgg();
        }
    }

    /// <summary>
    /// Only dragon-colour items react. Each one drops 8 and levels up. A Color_Dragon3 item is also
    /// collected and taken out of the cell first.
    /// </summary>
    public void CollegeSkill_HatchDragonEgg(Vector2 m_TargetPos)
    {
        Debug.Log("效果打到,孵化龙蛋!");
        GameObject m_item = M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y];
        if (m_item != null)
        {
            if (m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_Dragon1 ||
                m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_Dragon2 ||
                m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_Dragon3)
            {
                m_item.GetComponent<ItemManager>().DropItem(8);
                if (m_item.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_Dragon3)
                {
                    MoveEffectManager.Instance.DragonCollect(m_item, UnityEngine.Random.Range(0.95f, 1.15f));
                    M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y] = null;
                }
                m_item.GetComponent<ItemManager>().DragonLevelUp();
            }
        }
    }

    private void CollegeSkill_StartCreateCrossMarch()
    {
        NewSkillEffect();
    }

    /// <summary>
    /// Replaces the item with a cross-march item of the same colour. The board refills 0.35 seconds
    /// later once the skill is spent.
    /// </summary>
    public void CollegeSkill_CreateCrossMarch(Vector2 m_TargetPos)
    {
        GameObject m_item = M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y];
        M_ItemColor m_color = m_item.GetComponent<ItemManager>().m_Color;
        GameObject m_newItem = M_GamePlay.Instance.CreateCrossItem(m_TargetPos, m_color);
        Destroy(m_item);
        M_GamePlay.Instance.ItemPool[(int)m_TargetPos.x, (int)m_TargetPos.y] = m_newItem;
        MoveEffectManager.Instance.entrance(m_newItem, m_TargetPos, 0);
        if (!m_UIHeadManager.isSkillReady())
        {
            m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
            m_gamePlay.waitTime = 0.35f;
        }
    }

    /// <summary>
    /// Refreshes the target list for the active skill: bless targets for skill 0, normal items
    /// otherwise. It then flies count skill balls from m_SkillBallFollower to distinct targets, and
    /// each ball runs its skill action on arrival.
    /// </summary>
    private void NewSkillEffect(int count = 1)
    {
        bool blessMode = false;
        if (m_CollegeSkills[m_CurrentSkill].Index == M_CollegeSkillIndex.Skill_0_BlessItem)
        {
            blessMode = true;
        }
        if (blessMode)
        {
            MarchManager.Instance.RefreshBlessTargetList();
        }
        else
        {
            MarchManager.Instance.refreshNormalItemList();
        }
        for (int i = 0; i < count; i++)
        {
            Vector2 m_TargetPos = M_Functions.Pos_Unavailable;
            if (blessMode)
            {
                m_TargetPos = MarchManager.Instance.FindABlessTargetPos();
            }
            else
            {
                m_TargetPos = MarchManager.Instance.FindANormalItem();
            }
            if (m_TargetPos != M_Functions.Pos_Unavailable)
            {
                Vector2 _dir = m_TargetPos - (m_CollegeCollectionPos/UnitScale + Vector2.one*4);
                float multyTime = _dir.magnitude / 9.0f;
                GameObject _Effect = (PoolMaster.GetInstance().SpawnItem(PoolType.SkillBall, m_SkillBallFollower.position, Quaternion.identity)).gameObject;
                Action m_Action = null;
                switch (m_CollegeSkills[m_CurrentSkill].Index)
                {
                    case M_CollegeSkillIndex.Skill_0_BlessItem:
                        _Effect.GetComponent<SkeletonAnimation>().initialSkinName = "lv";
                        m_Action = delegate() 
                        {
                            MoveEffectManager.Instance.Bless(m_TargetPos);
                            if (!m_UIHeadManager.isSkillReady())
                            {
                                m_gamePlay.m_gameState = M_GameState.waitToCreateNew;
                                m_gamePlay.waitTime = 0.6f;
                            }
                        };
                        break;
                    case M_CollegeSkillIndex.Skill_3_CreateFourMarch_C:
                        _Effect.GetComponent<SkeletonAnimation>().initialSkinName = "huang";
                        m_Action = delegate()
                        {
                            CollegeSkill_Create4March(m_TargetPos);
                        };
                        break;
                    case M_CollegeSkillIndex.Skill_12_CreateCrossMarch:
                        _Effect.GetComponent<SkeletonAnimation>().initialSkinName = "hong";
                        m_Action = delegate () 
                        {
                            CollegeSkill_CreateCrossMarch(m_TargetPos);
                        };
                        break;
                    default:
                        break;
                }

                _Effect.GetComponent<SkeletonAnimation>().Reset();
                Vector3 endPos = (m_TargetPos - Vector2.one * 4) * UnitScale;
                // Flight time is distance in cells divided by 12. Example: 6 cells take 0.5
                // seconds, with the ball shrinking to 0.65 over the same time.
                float time = (endPos - _Effect.transform.position).magnitude / UnitScale / 12.0f;
                _Effect.transform.DOScale(0.65f, time).SetEase(Ease.OutCubic);
                // On arrival it runs the action, returns the ball to the pool and plays the impact
                // animation where it landed.
                _Effect.transform.DOMove(endPos, time).SetEase(Ease.OutCubic).OnComplete(delegate () {
                    m_Action();
                    PoolMaster.GetInstance().DespawnItem(_Effect.transform);
                    GameObject sp = (PoolMaster.GetInstance().SpawnItem(PoolType.MultyExplosionEffect, _Effect.transform.localPosition, Quaternion.identity)).gameObject;
                    sp.GetComponent<MultyExPlosionEffect>().setAnimation("BG");
                    PoolMaster.GetInstance().DespawnItem(_Effect.transform);
                });
            }
        }
    }

    /// <summary>
    /// Waits, then starts MoveEffectManager.BlessItem with n.
    /// </summary>
    private IEnumerator BlessItem(int n, float waitTime)
    {
        yield return new WaitForSeconds(waitTime);
        StartCoroutine(MoveEffectManager.Instance.BlessItem(n));
    }

    public void UpdateCollectPos()
    {
        if (!isModBless && isMod_MagicBottle)
        {
        }
    }

    /// <summary>
    /// Starts the queue head when the queue is not empty and nothing is running. isPCing stays set
    /// until DoPositiveCreate_SantaGift finishes that entry.
    /// </summary>
    public bool TryDoPC()
    {
        if (m_PCLists.Count > 0 && !isPCing)
        {
            isPCing = true;
            if (isMod_SantaGift)
            {
                ((StoneManager)m_PCLists[0]).SantaGiftPCing();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// If the scene closes while this is still the furthest level, its star count is stored as 0.
    /// </summary>
    private void OnDestroy()
    {
        if (M_GameData.getMapLevel() == M_GameData.getLastLevel())
        {
            M_GameData.setLevelStar(M_GameData.getMapLevel(), 0);
        }
    }

    /// <summary>
    /// Raises the weights of unfinished goal colours (types 1 to 7, stored in rate slot type - 1)
    /// by ModifyRate. The combined weight is capped at 75, and the other colours are scaled to fill
    /// the rest of 100. Example: weights {20,16,16,16,16,16,0,0} with goal slot 0 become 30, then
    /// 14 for each other non-zero slot, a total of 100.
    /// </summary>
    private void StartEasyMode()
    {
        if (!isMod_Collect || isModKey)
            return;
        int myCollectCount = 0;
        int orginalCollectSum = 0;
        float orginalAdd = 1.0f;
        float myAdd = 1.0f;
        float modifyRate = ModifyRate;
        ArrayList collectIndex = new ArrayList();
        if ((int)m_Collection1 != 0 && (int)m_Collection1 < 8 && m_UIHeadManager.CollectRate(1) < 1)
            collectIndex.Add((int)m_Collection1 - 1);
        if ((int)m_Collection2 != 0 && (int)m_Collection2 < 8 && m_UIHeadManager.CollectRate(2) < 1)
            collectIndex.Add((int)m_Collection2 - 1);
        if ((int)m_Collection3 != 0 && (int)m_Collection3 < 8 && m_UIHeadManager.CollectRate(3) < 1)
            collectIndex.Add((int)m_Collection3 - 1);
        int Count = collectIndex.Count;
        if (Count < 1)
            return;
        for (int i = 0; i < Count; i++)
        {
            myCollectCount += (int)(ItemRates[(int)collectIndex[i]] * modifyRate);
            orginalCollectSum += OrigRates[(int)collectIndex[i]];
        }
        // Skips the change when the goal colours already had 75 or more in the file weights.
        if (orginalCollectSum >= maxCollectRate)
            return;
        if (myCollectCount > maxCollectRate)
            myCollectCount = maxCollectRate;

        // Both factors use the file weights as their base. Example: 30/20 = 1.5 for goal slots and
        // 70/80 = 0.875 for the rest.
        myAdd = myCollectCount * 1.0f / orginalCollectSum;
        orginalAdd = (100 - myCollectCount) * 1.0f / (100 - orginalCollectSum);
        int reTurnRate = 0;
        for (int i = 0, j = OrigRates.Length; i < j; i++)
        {
            if (collectIndex.Contains(i))
            {
                ItemRates[i] = (int)(ItemRates[i] * myAdd);
            }
            else
            {
                ItemRates[i] = (int)(ItemRates[i] * orginalAdd);
            }
            reTurnRate += ItemRates[i];
            // Any rounding leftover up to 100 goes to the first goal slot.
            if (i == j - 1)
                ItemRates[(int)collectIndex[0]] += (100 - reTurnRate);
        }
    }

    /// <summary>
    /// Restores the file weights, undoing StartEasyMode or SetHarvestRate.
    /// </summary>
    public void ResetRate()
    {
        ItemRates = (int[])OrigRates.Clone();
    }

    /// <summary>
    /// Sets even weights for the harvest. Slot 3 gets 20 and the other five get 16 if slot 3 was in
    /// use; otherwise the five get 20 each. Either way the total is 100.
    /// </summary>
    public void SetHarvestRate()
    {
        int NormalNum = 20;
        if (ItemRates[3] != 0)
        {
            NormalNum = 16;
            ItemRates[3] = 20;
        }
        for (int i = 0; i < 6; i++)
        {
            if (i != 3)
            {
                ItemRates[i] = NormalNum;
            }
        }
    }

    /// <summary>
    /// Returns six colours. First come the enabled colours (slots 0 to 5 with a file weight, colour
    /// = slot + 1). Empty places are then filled with a random subset of those, without repeats.
    /// Example: four enabled colours plus two random ones from them. With fewer than three enabled,
    /// the last places keep the enum default.
    /// </summary>
    public M_ItemColor[] checkBombColors()
    {
        M_ItemColor[] Color_rate = new M_ItemColor[6];
        int count = 0;
        for (int i = 0, j = OrigRates.Length; i < j && count < 6; i++)
        {
            if (OrigRates[i] > 0 && i < 6)
            {
                Color_rate[count++] = (M_ItemColor)(i + 1);
            }
        }
        int mincount = 6 - count;
        if (mincount > 0)
        {
            List<M_ItemColor> cutColors = new List<M_ItemColor>();
            for (int i = 0; i < count; i++)
            {
                cutColors.Add(Color_rate[i]);
            }
            while (cutColors.Count > mincount)
            {
                cutColors.RemoveAt(M_Functions.RandomInt(cutColors.Count));
            }
            for (int i = 0, j = cutColors.Count; i < j; i++)
            {
                Color_rate[count++] = cutColors[i];
            }
        }
        if (count < 5)
        {
            Debug.Log("配置颜色过少！");
        }
        return Color_rate;
    }

    /// <summary>
    /// Queues special items until two are pending or the needs of slots 1 and 2 are used up. It
    /// recurses after each placement.
    /// </summary>
    public void PreLoadSpecialItem()
    {
        if (m_specailItemInGame >= 2 || (SpecialNeed1 + SpecialNeed2 < 1))
        {
            return;
        }
        int Num = M_Functions.RandomInt(9);
        // Scans columns starting one after a random column and wraps back to it. A column is used
        // when its top cell is a plain 1 and not yet reserved.
        for (int i = 1; ; i++)
        {
            int index = (i + Num) % 9;
            if (map[index + (ColumnTopLine[index] * 9)] == 1 && !PreLoadUserdPoses.Contains(new Vector2(index, ColumnTopLine[index])))
            {
                int[] t_ItemIninfo = new int[4];
                t_ItemIninfo[0] = 6;
                t_ItemIninfo[2] = index;
                t_ItemIninfo[3] = ColumnTopLine[index];
                t_ItemIninfo[1] = (int)m_Collection1;
                int r = M_Functions.RandomInt(3);
                bool isAssigned = false;
                // The draw r is 0 to 2. r = 2, or no need left in slots 1 and 2, tries slot 3
                // first; r ≥ 1, or no need left in slot 1, tries slot 2 next. Anything else falls
                // to slot 1.
                if (r > 1 || (SpecialNeed1 < 1 && SpecialNeed2 < 1))
                {
                    if ((int)m_Collection3 != 0 && SpecialNeed3 > 0)
                    {
                        t_ItemIninfo[1] = (int)m_Collection3;
                        SpecialNeed3--;
                        isAssigned = true;
                    }
                }
                if (!isAssigned && (r > 0 || SpecialNeed1 < 1))
                {
                    if ((int)m_Collection2 != 0 && SpecialNeed2 > 0)
                    {
                        t_ItemIninfo[1] = (int)m_Collection2;
                        SpecialNeed2--;
                        isAssigned = true;
                    }
                }
                if (!isAssigned)
                {
                    SpecialNeed1--;
                }

                m_specailItemInGame++;
                m_PreLoadItems.Add(t_ItemIninfo);
                PreLoadUserdPoses.Add(new Vector2(index, ColumnTopLine[index]));
                // The top cells of the two neighbouring columns are reserved as well.
                if (index < 8)
                    PreLoadUserdPoses.Add(new Vector2(index + 1, ColumnTopLine[index + 1]));
                if (index > 0)
                    PreLoadUserdPoses.Add(new Vector2(index - 1, ColumnTopLine[index - 1]));
                PreLoadSpecialItem();
                break;
            }
            if (index == Num)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Elapsed time since Start, in TimeSpan's default text, with the fraction after the dot cut
    /// off. Example: "00:02:15".
    /// </summary>
    public string getUseTime()
    {
        string tEndStr = (DateTime.UtcNow - LevelStartTime).ToString();
        string[] times = tEndStr.Split(new string[] { "." }, System.StringSplitOptions.RemoveEmptyEntries);
        return times[0];
    }

    /// <summary>
    /// Adds a gift stone to the queue once. It starts the queue at once only while the board is
    /// idle in the playing state.
    /// </summary>
    public void AddPositiveCreate_SantaGift(StoneManager m_stoneManager)
    {
        if (m_PCLists.Contains(m_stoneManager))
        {
            return;
        }
        m_PCLists.Add(m_stoneManager);
        if (m_gamePlay.m_gameState == M_GameState.playing)
        {
            TryDoPC();
        }
    }

    public void PositiveCreate_SantaGift()
    {
        if (m_PCLists.Count > 0)
        {
            StartCoroutine(DoPositiveCreate_SantaGift());
        }
    }

    /// <summary>
    /// For the queue head, converts the box's world position to a cell by dividing by UnitScale,
    /// adding 4 and rounding. Example: (160, -320) gives (5, 2). It then picks up to four red cells
    /// near that cell. After 0.95 seconds the head is removed and the next entry starts; when the
    /// queue is empty the board is sent to checking.
    /// </summary>
    private IEnumerator DoPositiveCreate_SantaGift()
    {
        M_ItemColor m_color = M_ItemColor.Color_R;
        if (m_color != M_ItemColor.Color_Null)
        {
            int PCCount = 4;
            ArrayList m_CreatePoss = new ArrayList();
            StoneManager m_giftBox = (StoneManager)m_PCLists[0];
            Vector2 m_GiftBoxPosition = new Vector2(m_giftBox.transform.position.x / UnitScale, m_giftBox.transform.position.y / UnitScale) + Vector2.one * 4;
            Vector2 m_GiftBoxPos = new Vector2(Mathf.RoundToInt(m_GiftBoxPosition.x), Mathf.RoundToInt(m_GiftBoxPosition.y));
            for (int i = 0; i < PCCount; i++)
            {
                Vector2 m_targetPos = MarchManager.Instance.FindColorTarget(m_color, m_CreatePoss, m_GiftBoxPos, true);
                if (m_targetPos != M_Functions.Pos_Unavailable)
                {
                    m_CreatePoss.Add(m_targetPos);
                }
            }
            MoveEffectManager.Instance.tryPC(m_CreatePoss, (int)m_color, ((StoneManager)m_PCLists[0]).transform.position);
            yield return new WaitForSeconds(0.95f);
            if (m_PCLists.Count > 0)
            {
                m_PCLists.RemoveAt(0);
            }
            isPCing = false;
            if (m_PCLists.Count > 0)
            {
                ((StoneManager)m_PCLists[0]).SantaGiftPCing();
            }
            else
            {
                //控制等待检查
                m_gamePlay.m_gameState = M_GameState.waitToCheck;
                m_gamePlay.waitTime = 0.1f;
            }
        }
        else
        {
            m_gamePlay.m_gameState = M_GameState.waitToCheck;
            m_gamePlay.waitTime = 0.1f;
        }
    }

    /// <summary>
    /// Maps the slot number from FindLeakCollection to that slot's goal type, cast to a colour. Any
    /// other slot gives Color_Null.
    /// </summary>
    private M_ItemColor CheckLeakColor()
    {
        M_ItemColor m_color = M_ItemColor.Color_Null;
        switch (m_UIHeadManager.FindLeakCollection())
        {
            case 1:
                m_color = (M_ItemColor)m_Collection1;
                break;
            case 2:
                m_color = (M_ItemColor)m_Collection2;
                break;
            case 3:
                m_color = (M_ItemColor)m_Collection3;
                break;
            default:
                break;
        }
        return m_color;
    }

    public void magicBottleAddStep(Vector2 m_StartPos)
    {
        m_MagicBottleInGame--;
    }

    /// <summary>
    /// Returns the first goal slot whose type equals the colour, or 0 if none does.
    /// </summary>
    public int checkCollectionColor(M_ItemColor m_color)
    {
        int count = 0;
        if ((int)m_color == (int)m_Collection1)
        {
            count = 1;
        }
        else if ((int)m_color == (int)m_Collection2)
        {
            count = 2;
        }
        else if ((int)m_color == (int)m_Collection3)
        {
            count = 3;
        }
        return count;
    }

    /// <summary>
    /// Activates the first slot that is not current, so with two slots it swaps 0 and 1. The UI is
    /// given the new skill first and the other one second.
    /// </summary>
    public bool ExchangeCollegeSkill()
    {
        for (int i = 0; i < m_CollegeSkills.Length; i++)
        {
            if (i != m_CurrentSkill)
            {
                m_UIHeadManager.SetCollegeSkill(m_CollegeSkills[i], m_CollegeSkills[(i + 1) % 2]);
                m_CurrentSkill = i;
                m_CollegeCollection = m_CollegeSkills[i].Collections;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// While a guide runs, points outside the active rectangle are rejected. Otherwise every point
    /// is allowed.
    /// </summary>
    public bool CheckGuidePos(Vector2 m_pos)
    {
        if (isGuiding)
        {
            if (m_pos.x < ActivePosMin_Guide.x || m_pos.x > ActivePosMax_Guide.x || m_pos.y < ActivePosMin_Guide.y || m_pos.y > ActivePosMax_Guide.y)
            {
                return false;
            }
        }
        return true;
    }

    public void glbScaleAni(float from, float to, float time)
    {
        StartCoroutine(_glbScaleAni(from, to, time));
    }

    /// <summary>
    /// Waits one frame, then snaps the scale to from and tweens it to to, after killing any running
    /// tween.
    /// </summary>
    private IEnumerator _glbScaleAni(float from, float to, float time)
    {
        yield return new WaitForEndOfFrame();

        Transform selfTrans = this.transform;
        selfTrans.localScale = new Vector3(from, from, 1f);
        selfTrans.DOKill();
        selfTrans.DOScale(to, time);
    }

    /// <summary>
    /// Only within the last 10 moves. It fires after more than GuideStep moves without a
    /// collection, or at exactly 5 left. A 10-second time lock limits repeats.
    /// </summary>
    private void CheckToolUseGuide()
    {
        if (m_MeunManager == null)
        {
            return;
        }
        if (StepLeft > 10)
        {
            return;
        }
        if (PassSteps > GuideStep || StepLeft == 5)
        {
            if (Common_Expand.isTimeLock("istoolGuiding", 10f))
            {
                return;
            }
            var tempStep = PassSteps;
            // After 2.7 seconds the hint shows only if the move count has not changed since the
            // check, or fewer than 5 moves remain. The counter is then reset.
            Common_Expand.delayCall(this, () =>
            {
                if (PassSteps == tempStep || StepLeft < 5)
                {
                    PassSteps = 0;
                    m_MeunManager.toolUseGuide();
                }
            }, 2.7f);
        }
    }
}
#pragma warning restore 0618
