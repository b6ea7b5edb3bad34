/*
 * Most of the game's saved progress sits behind static getters and setters that read and write
 * Unity PlayerPrefs, under keys that are mostly M_Functions constants or literal prefixes plus an
 * index. Those preferences work as one shared save file, so little is kept in fields. A few things
 * live only in static memory and are lost on restart: the level layout list parsed lazily from an
 * XML resource, the message list, per-college map scores with their totals and ranks, and the
 * friend lists. getInstance lazily creates one persistent GameObject that carries this component,
 * and attaches further components to it by type name. Timed features (heart regeneration, special
 * offer, unlimited lives, no-ads, gold pack, ad cooldowns, the daily wheel) compare a stored start
 * stamp with the current one. Several getters also write state or reroll data as a side effect, so
 * the order of calls matters.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

//======================================//
//           数据仓库                   //
//======================================//
public class M_GameData : MonoBehaviour
{
    /// <summary>
    /// The hidden GameObject that hosts this component and every component added by getInstance. It
    /// is null until the first getInstance call and is set back to null in OnApplicationQuit.
    /// </summary>
    private static GameObject m_Container = null;
    private static string m_Name = "GameData";
    /// <summary>
    /// Maps a type name to the component added for it, so repeated getInstance calls with the same
    /// name return the same component while the container lives.
    /// </summary>
    private static Dictionary<string, System.Object> m_SingletonMap = new Dictionary<string, System.Object>();
    /// <summary>
    /// Set only in OnApplicationQuit, so other code can tell that the container is being torn down.
    /// </summary>
    private static bool m_IsDestroying = false;
    /// <summary>
    /// Holds the XML tree from the latest ReadMapLevelInfo parse.
    /// </summary>
    private static XMLNode node;
    /// <summary>
    /// Edge flag for UpdateHeart: the out-of-hearts analytics event is sent only on the change from
    /// having hearts to having none, not on every call while empty. It starts true, so finding zero
    /// hearts on the first update sends nothing.
    /// </summary>
    private static bool IsHeartEmpty = true;
    public  static bool isChallengeMod=false;
    /// <summary>
    /// Filled by ReadMapLevelInfo. ReadLevelInfo and ReadMapLevels reload it only while it is
    /// empty.
    /// </summary>
    private static ArrayList M_MapLevelData = new ArrayList();
    /// <summary>
    /// Pending messages, kept in memory only. AddMessage keeps ReQuestID values unique within this
    /// list.
    /// </summary>
    private static ArrayList M_Messages = new ArrayList();

	// scores
	private static int[] TotalScores = new int[3];
	/// <summary>
	/// Rank 1 to 3 per college slot, derived from TotalScores by ReFreshCollegeScore.
	/// </summary>
	private static int[] Ranks = new int[3];

	/// <summary>
	/// One score per map index from 0 to MaxMapIndex, written by UpdateCollegeScore and summed by
	/// refreshTotalScore.
	/// </summary>
	private static int[] Scores_College1 = new int[M_Functions.MaxMapIndex+1];
	private static int[] Scores_College2 = new int[M_Functions.MaxMapIndex+1];
	private static int[] Scores_College3 = new int[M_Functions.MaxMapIndex+1];

    public static bool isModGrow = false;
    /// <summary>
    /// A jar: URL pointing into the assets folder of the Android package, built from
    /// Application.dataPath when the class is first initialised.
    /// </summary>
    public static readonly string PathURL = "jar:file://" + Application.dataPath + "!/assets/";
    /// <summary>
    /// The default for the stored lock-map value and the threshold at which map unlocking starts to
    /// need helpers; see GetMapUnlockHelperCount and UnlockMap.
    /// </summary>
    public static int StartLockMapIndex = 3;
	public static bool IsfirstSpecialOfferShow=true;
    public static bool[] m_PreItemUse = new bool[4];
    /// <summary>
    /// Length of the no-ads period in seconds: 7*24*60*60 = 604800.
    /// </summary>
    private static long m_NoAdsTime = 7*24*60*60;
    #region 转盘

    /// <summary>
    /// Weights of the ten reward types. RandomReward zeroes an entry once it is drawn, so each
    /// wheel has no repeated types.
    /// </summary>
    private static ArrayList m_RewardRate=new ArrayList();
    /// <summary>
    /// Sum of the weights still left in m_RewardRate. It is reduced by each draw.
    /// </summary>
    private static int wholeRate = 100;
    /// <summary>
    /// Sum of the eight slot powers, used by GetARandomReward. It is recomputed from preferences
    /// when it reads 0, for example after a restart.
    /// </summary>
    private static int m_wholePowerOfReward=0;
    #endregion
    #region 好友系统

    /// <summary>
    /// Friend ids in the order they were added; indexes used by GetFriendID refer to this list.
    /// </summary>
    private static List<string> m_FriendsFBIDList = new List<string>();
    private static Dictionary<string, string> m_FriendsNameList = new Dictionary<string, string>();
    /// <summary>
    /// Friend best scores keyed by "March3_" + id + "Lv" + level, in memory only.
    /// </summary>
    private static Dictionary<string, int> m_FriendsLevelScore = new Dictionary<string, int>();
	#endregion

    //获取是否销毁
    public static bool IsDestroying
    {
        get
        {
            return m_IsDestroying;
        }
    }
	
	//初始化
    public static bool IsCreatedInstance(string Name)
    {
        // Without a container this reports false even if names remain in m_SingletonMap, which
        // OnApplicationQuit does not clear.
        if (m_Container == null)
        {
            return false;
        }
       if (m_SingletonMap != null && m_SingletonMap.ContainsKey(Name))
        {
            return true;
        }
        return false;
    }
	//初始化单例
    public static System.Object getInstance(string Name)
    {
        // The first call creates the container and adds an M_GameData to it. That component's
        // Awake marks the object DontDestroyOnLoad, so it survives scene changes.
        if (m_Container == null)
        {
            Debug.Log("Create GameData.");
            m_Container = new GameObject();
			m_Container.name = m_Name;
            m_Container.AddComponent(typeof(M_GameData));
        }
        if (!m_SingletonMap.ContainsKey(Name))
        {
            // Name must resolve through Type.GetType. If it does not, only a warning is logged and
            // nothing is added, so the lookup on the return line finds no key and throws
            // KeyNotFoundException.
            if (Type.GetType(Name) != null)
            {
                m_SingletonMap.Add(Name, m_Container.AddComponent(Type.GetType(Name)));
            }
            else
            {
                Debug.LogWarning("GameData Type ERROR! (" + Name + ")");
            }
        }
        return m_SingletonMap[Name];
    }
	//删除数据
    public static void RemoveInstance(string Name)
    {
        if (m_Container != null && m_SingletonMap.ContainsKey(Name))
        {
            // Destroys the component and drops its name, so a later getInstance with the same name
            // adds a fresh component.
            Destroy((Component)(m_SingletonMap[Name]));
            m_SingletonMap.Remove(Name);
        }
    }
	
	
	#region 初始化
	private void Awake() 
	{
		// Keeps the container, and every component on it, alive across scene loads.
		DontDestroyOnLoad(gameObject);
	}
    void OnApplicationQuit()
    {
        // Tears down the container and flags the shutdown, so IsCreatedInstance returns false from
        // here on.
        if (m_Container != null)
        {
            Destroy(m_Container);
            m_Container = null;
            m_IsDestroying = true;
        }
    }
	#endregion

    #region 关卡等级及信息

    //设置通过的最高等级
    public static void setLastLevel(int n)
    {
        // Stores the value as is; it does not check that n is higher than before. It also forwards
        // the level through Glb<Aux_UnityAndroid>.Inst.
        PlayerPrefs.SetInt(M_Functions.LastLevel, n);
        Glb<Aux_UnityAndroid>.Inst.umengPlayerLevel(n);
    }

    //获取通过的最高等级
    public static int getLastLevel()
    {
        // Defaults to 1, so a new save counts as being on level 1.
        return PlayerPrefs.GetInt(M_Functions.LastLevel, 1);
    }

    //#记录关卡星级
    public static void setLevelStar(int level, int star)
    {
        // The key is the M_Functions.Level prefix followed by the level number. Levels never
        // stored read back as 0 stars.
        PlayerPrefs.SetInt(M_Functions.Level + level, star);
    }

    //#读取关卡星级
    public static int getLevelStar(int level)
    {
        return PlayerPrefs.GetInt(M_Functions.Level + level, 0);
    }

    //＃获取到指定关卡为止的总星数
    public static int getTotalStar(int endLevel)
    {
        int total=0;
        // Sums stars for levels 1 to endLevel inclusive, so endLevel 0 or less gives 0. Example:
        // stars 3, 2, 0 on levels 1 to 3 give 5 for endLevel 3.
        for(int i=1;i<=endLevel;i++)
        {
            total += getLevelStar(i);
        }

        return total;
    }

    public static int rwOwnStar
    {
        get { return PlayerPrefs.GetInt("rwOwnStar", 0); }
        set { PlayerPrefs.SetInt("rwOwnStar", value); }
    }

    //记录关卡分数
    public static void SetLevelScore(int level, int score)
    {
        // Keeps only the best score: an equal or lower score is ignored. A first score of 0 is not
        // stored, because it is not greater than the default 0.
        if (score > GetLevelScore(level))
        {
            PlayerPrefs.SetInt(M_Functions.LevelScore + level, score);
        }
    }

    //读取关卡分数
    public static int GetLevelScore(int level)
    {
        return PlayerPrefs.GetInt(M_Functions.LevelScore + level, 0);
    }
    //记录本次游戏时间戳
    public static void SetTimeStamp(float timeStamp)
    {
        PlayerPrefs.SetFloat(M_Functions.TimeStamp, timeStamp);
    }
    //获取上次游戏时间戳
    public static float getTimeStamp()
    {
        // When nothing is stored, the default is DateTime.Now.Ticks / 1,000,000, which counts
        // tenths of a second.
        return PlayerPrefs.GetFloat(M_Functions.TimeStamp, DateTime.Now.Ticks / 1000000L);
    }
    //记录本次游戏剩余计时时间（秒）
    public static void setTimer(int time)
    {
        PlayerPrefs.SetInt(M_Functions.Timer, time);
    }
    //获取上次游戏时剩余计时时间（秒）
    public static int getTimer()
    {
        // Remaining seconds until the next heart; 0 when nothing is stored.
        return PlayerPrefs.GetInt(M_Functions.Timer, 0);
    }
    //剩余生命
    public static void setHeart(int heart)
    {
        PlayerPrefs.SetInt(M_Functions.HeartLeft, heart);
    }
	public static void AddHeart()
    {
        UpdateHeart();
        // Runs UpdateHeart first so regenerated hearts are credited before the extra one, then
        // caps the total at 5. Example: 4 becomes 5, and 5 stays 5.
        int heart =(getHeart()+1 > 5) ? 5 : getHeart()+1;
        setHeart(heart);
        
        
        // Refreshes the map header's timer if a UIHead object with HeadInMap exists; any exception
        // from the lookup lands in the empty catch.
        try
        {
            GameObject.Find("UIHead").GetComponent<HeadInMap>().checkTime();
        }
        catch { }
    }

		
    public static int getHeart()
    {
        // A save without this key starts with a full 5 hearts.
        return PlayerPrefs.GetInt(M_Functions.HeartLeft, 5);
    }
    public static void setHeartUse(bool state)
    {
		// Stored as 1 or 0. UpdateHeart reads it, deducts one heart if it is set, and clears it.
		PlayerPrefs.SetInt(M_Functions.HeartUse, state?1:0);
    }
    private static bool getHeartUse()
    {
		return PlayerPrefs.GetInt(M_Functions.HeartUse, 0)!=0;
    }
    public static void UpdateHeart()
    {
        // A heart marked as used by setHeartUse(true) is charged here, once, and the flag is
        // cleared right after. Nothing is deducted when the flag is set.
        int heartLeft = getHeart() - M_Functions.BoolToInt(getHeartUse());
        setHeartUse(false);
        // At 5 or more hearts there is nothing to regenerate, so the timer restarts at a full 1800
        // s (30 minutes) and the stamp is set to now.
        if (heartLeft >= 5)
        {
            heartLeft = 5;
            //＃游戏计时
            SetTimeStamp((DateTime.Now.Ticks / 10000000L % 10000000));
            setTimer(1800);
            return;
        }
        float GameTimeStamp =(DateTime.Now.Ticks / 10000000L % 10000000);
        float localTimeStamp =  getTimeStamp();
        int localTimer =  getTimer();

        // Elapsed seconds since the saved stamp plus the part of the current 1800 s interval
        // already used. Example: stamp 1000, now 4000, 600 s left on the timer gives 3000 + 1200 =
        // 4200.
        float totalTimer = (GameTimeStamp - localTimeStamp + (1800 - localTimer));

        //计算多余的时间可以再恢复多少条血
        float DiffHeart = totalTimer / 1800f;

        // The extra hearts are added only when DiffHeart exceeds 1. Example: 2 hearts + 2.33 =
        // 4.33, which is truncated to 4 below.
        float NewHeartLeft = heartLeft + (DiffHeart > 1f ? DiffHeart : 0);
        // Seconds left until the next heart. The cast applies to the sum, then % 1800, then the
        // result is subtracted from 1800. Example: 1800 - (4200 % 1800) = 1800 - 600 = 1200.
        int NewTimer=(1800 - (int)((GameTimeStamp - localTimeStamp) + (1800 - localTimer)) % 1800);
        
        // More than 5 means the time covers a full refill, so the timer is also reset to a full
        // interval.
        if (NewHeartLeft > 5)
        { //多余时间大于满血所需时间，加满血，并设置
            heartLeft = 5;
            NewTimer = 1800;
        }
        else
        {
            // Truncation drops the fractional heart; that partial progress is carried by NewTimer
            // instead.
            heartLeft = (int)NewHeartLeft;
        }
        setTimer(NewTimer);
        SetTimeStamp(GameTimeStamp);

        // A charged heart can leave -1 here, for example when 0 hearts had a pending use and not
        // enough time had passed.
        if (heartLeft < 0)
        {
            heartLeft = 0;
        }

        // In test mode the player never ends an update with fewer than 1 heart.
        if (M_Functions.IsTestMod && heartLeft < 1) { heartLeft = 1; }

        if (heartLeft > 0)
        {
            IsHeartEmpty = false;
        }
        else if (!IsHeartEmpty)
        {
            IsHeartEmpty = true;
            Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_OutOfHeart);
        }
        // Persisted last, after every clamp has been applied.
        setHeart(heartLeft);
    }
    #endregion

    #region 地图信息
    public static void setMapLevel(int n)
    {
        PlayerPrefs.SetInt(M_Functions.MapLevel, n);
    }
    //获取当前选择的等级
    public static int getMapLevel()
    {
        return PlayerPrefs.GetInt(M_Functions.MapLevel, 1);
    }
    //获取当前选择的等级，并+1
    public static void setMapLevel_Next(int n)
    {
        // Stores the level after n as the selected map level.
        PlayerPrefs.SetInt(M_Functions.MapLevel, n + 1);
    }

    //#是否增加科目是否跳到下个程序是否直接跳转过关卡页面
    public static void setTurnNextLevel(bool TorF)
    {
        // The key name is used as spelled in M_Functions.
        PlayerPrefs.SetInt(M_Functions.IsTrunNextLevel, M_Functions.BoolToInt(TorF));
    }

    //#获取增加科目是否跳到下个程序是否直接跳转过关卡页面
    public static bool getTurnNextLevel()
    {
        // Defaults to false when never set.
        return M_Functions.IntToBool(PlayerPrefs.GetInt(M_Functions.IsTrunNextLevel, M_Functions.BoolToInt(false)));
    }

    //#是否跳转直接跳转大关卡页面
    public static void setIsOpenNewLevel(bool TorF)
    {
        PlayerPrefs.SetInt(M_Functions.IsOpenNewLevel, M_Functions.BoolToInt(TorF));
    }

    //#获取是否跳转直接跳转大关卡页面
    public static bool getIsOpenNewLevel()
    {
        return M_Functions.IntToBool(PlayerPrefs.GetInt(M_Functions.IsOpenNewLevel, M_Functions.BoolToInt(false)));
    }
    
    #endregion

    //背景声音
    public static void setIsMusicOpen(bool Open)
    {
        PlayerPrefs.SetInt(M_Functions.IsMusicOpen, M_Functions.BoolToInt(Open));
    }

    public static bool getIsMusicOpen()
    {
        // Music defaults to on for a new save.
        return M_Functions.IntToBool(PlayerPrefs.GetInt(M_Functions.IsMusicOpen, M_Functions.BoolToInt(true)));
    }

    //#音效声音
    public static void setIsAudioOpen(bool Open)
    {
        PlayerPrefs.SetInt(M_Functions.IsAudioOpen, M_Functions.BoolToInt(Open));
    }

    public static bool getIsAudioOpen()
    {
        // Sound effects default to on for a new save.
        return M_Functions.IntToBool(PlayerPrefs.GetInt(M_Functions.IsAudioOpen, M_Functions.BoolToInt(true)));
    }
	#region 场景信息

    //设置地图前的关卡数
    public static void setMapIndex(int n)
    {
        PlayerPrefs.SetInt(M_Functions.MapIndex, n);
    }

    public static int getMapIndex()
    {
        // Defaults to map index 0.
        return PlayerPrefs.GetInt(M_Functions.MapIndex, 0);
    }
	

    //＃设置从关卡N开始是cache
    public static void setPreLevelInMap(int MapIndex, int levelCount) 
    {
        // Map 0 is always stored as 0, and its levelCount is ignored. Every later map stores its
        // own levelCount plus the value already stored for the map before it, so maps must be set
        // in order. Example: set(0,10) stores 0, set(1,15) stores 15, set(2,12) stores 27.
        if (MapIndex == 0)
        {
            PlayerPrefs.SetInt(M_Functions.PreLevelInMap + MapIndex.ToString(), 0);
        }
        else
        {
            PlayerPrefs.SetInt(M_Functions.PreLevelInMap + MapIndex.ToString(), levelCount + getPreLevelInMap(MapIndex - 1));
        }
    }

    public static int getPreLevelInMap(int MapIndex)
    {
        // Returns 0 for a map that has no stored value.
        return PlayerPrefs.GetInt(M_Functions.PreLevelInMap + MapIndex.ToString(), 0);
    }
    public static void setLevelState(int n, M_LevelState state)
    {
        // Stored as the enum's integer value, under the LevelState prefix plus the level number.
        PlayerPrefs.SetInt(M_Functions.LevelState+n.ToString(),(int)state);
    }
    //＃获取first prefab关卡startlevel
    public static M_LevelState getLevelState(int n)
    {
		// Any non-zero stored value is returned as a cached state. An enum member equal to 0 is
		// never treated as cached, and a cached state is not recomputed when the last level
		// changes; only setLevelState overwrites it.
		if (PlayerPrefs.GetInt(M_Functions.LevelState + n.ToString(), 0) != 0)
		{
            //已经存储过直接获取返回
			return (M_LevelState)PlayerPrefs.GetInt(M_Functions.LevelState + n.ToString(), 0);
		}
        //说明未存储过
        int lastLevel = getLastLevel();
        // Loads the text resource "Maps/" plus the level number; the resource must exist, or
        // reading .text throws.
        TextAsset m_MapInfoFile= Resources.Load("Maps/" + n) as TextAsset;
        string ItemInfo = m_MapInfoFile.text;
        string[] LevelInfo = ItemInfo.Split(new string[]{"\n"},StringSplitOptions.RemoveEmptyEntries);
        foreach (string line in LevelInfo)
        {
            // The first line starting with "GM" decides the result. The text after "GM" is trimmed
            // and parsed as an int, so it must be numeric: 3 gives a boss state, any other number
            // a normal state.
            if (line.StartsWith("GM"))
            {
                string levelType=line.Replace("GM",string.Empty).Trim();
                if (int.Parse(levelType) == 3)
                {
                    // The _N state is chosen for a level past the last passed level, or equal to
                    // it while the open-new-level flag is set; otherwise _P is chosen. Example
                    // with lastLevel 10: level 12 gives _N, level 10 gives _P unless the flag is
                    // set, level 5 gives _P.
                    if (n > lastLevel || (n == lastLevel && getIsOpenNewLevel() == true))
                    {
                        setLevelState(n, M_LevelState.BOSS_N);
                        return M_LevelState.BOSS_N;
                    }
                    else
                    {
                        setLevelState(n, M_LevelState.BOSS_P);
                        return M_LevelState.BOSS_P;
                    }
                }
                else
                {
                    if (n > lastLevel || (n == lastLevel && getIsOpenNewLevel() == true))
                    {
                        setLevelState(n, M_LevelState.NORMAL_N);
                        return M_LevelState.NORMAL_N;
                    }
                    else
                    {
                        setLevelState(n, M_LevelState.NORMAL_P);
                        return M_LevelState.NORMAL_P;
                    }
                    
                }
            }
        }
        // No "GM" line was found, so EMPTY is returned and nothing is cached.
        return M_LevelState.EMPTY;
    }
    #endregion  

    #region 金币信息
    //＃首次玩关，赠送200
	public static void CheckFirstPlay()
	{
		// Grants 200 gold once, only while the first-play flag is still 1 and the balance is 0. A
		// player who already has gold keeps the flag, so a later call at 0 gold can still grant
		// it.
		if (PlayerPrefs.GetInt("ifIsThePlayerFirstPlay", 1) == 1 && GetPlayerGold() == 0)
		{
			PlayerPrefs.SetInt("ifIsThePlayerFirstPlay",0);
			AddPlayerGold(200);
			Glb<Aux_UnityAndroid>.Inst.umengBonus_Gold(Aux_UnityAndroid.BonusID_Gold_System, 200);
		}
	}

    //#估计金币
    public static void SetPlayerGold(int n)
    {
        // Stores the amount as given, then refreshes the header's gold display if UIHead exists.
        PlayerPrefs.SetInt(M_Functions.PlayerGold, n);
        try
        {
            GameObject.Find("UIHead").GetComponent<HeadInMap>().refreshGold();
        }
        catch { }
    }

    public static void AddPlayerGold(int n)
    {
        // Goes through SetPlayerGold, so the header refresh runs there and again below. A negative
        // n spends gold; no lower bound is checked.
        SetPlayerGold(GetPlayerGold() + n);
        try
        {
            GameObject.Find("UIHead").GetComponent<HeadInMap>().refreshGold();
        }
        catch { }
    }

    public static int GetPlayerGold()
    {
        int defaultGold = 0;
        // In test mode a save without stored gold reads as 66666; a stored value is still returned
        // as is.
        if (M_Functions.IsTestMod)
        {
            defaultGold = 66666;
        }
        return PlayerPrefs.GetInt(M_Functions.PlayerGold, defaultGold);
    }
    #endregion

    #region 创建魔法IF
    //#是否已经解锁
    public static void SetIsCollegeUnlock(bool isUnlock)
    {
        PlayerPrefs.SetInt(M_Functions.IsCollegeUnlock, M_Functions.BoolToInt(isUnlock));
    }
    public static bool GetIsCollegeUnlock()
    {
        // Defaults to false, that is locked.
        return M_Functions.IntToBool(PlayerPrefs.GetInt(M_Functions.IsCollegeUnlock, M_Functions.BoolToInt(false)));
    }


    //#科目ifon
    public static void SetIsCollegeOpen(bool isOpen)
    {
        PlayerPrefs.SetInt(M_Functions.IsCollegeOpen, M_Functions.BoolToInt(isOpen));
    }

    public static bool GetIsCollegeOpen()
    {
        return M_Functions.IntToBool(PlayerPrefs.GetInt(M_Functions.IsCollegeOpen, M_Functions.BoolToInt(false)));
    }

    //#科目是否已经被选过
    public static void SetIsCollegeActive(bool isActive)
    {
        PlayerPrefs.SetInt(M_Functions.IsCollegeActive, M_Functions.BoolToInt(isActive));
    }

    public static bool GetIsCollegeActive()
    {
        // Unlike the other college flags, this one defaults to true.
        return M_Functions.IntToBool(PlayerPrefs.GetInt(M_Functions.IsCollegeActive, M_Functions.BoolToInt(true)));
    }

    public static void SetChallengeRound(int Round)
    {
        PlayerPrefs.SetInt(M_Functions.ChallengeRound,Round);
    }
    public static int GetChallengeRound()
    {
        // Defaults to round 0.
        return PlayerPrefs.GetInt(M_Functions.ChallengeRound,0);
    }
    #endregion

    #region 网络数据

    //Facebook玩家ID
    public static void SetFBID(string FBID)
    {
        PlayerPrefs.SetString(M_Functions.FBID, FBID);
    }
    public static string GetFBID()
    {
        // Returns an empty string when no id has been stored.
        return PlayerPrefs.GetString(M_Functions.FBID, string.Empty);
    }
    //用户魔学院
    public static void SetUserCollege(M_CollegeName name)
    {
        PlayerPrefs.SetInt(M_Functions.UserCollege, (int)name);
    }

    public static M_CollegeName GetUserCollege()
    {
        // Defaults to the M_CollegeName member with value 0.
        return (M_CollegeName)PlayerPrefs.GetInt(M_Functions.UserCollege, 0);
    }

    //玩家名字
    public static void SetUserName(string UserName)
    {
        PlayerPrefs.SetString(M_Functions.UserName, UserName);
    }
    public static string GetUserName()
    {
        return PlayerPrefs.GetString(M_Functions.UserName, string.Empty);
    }

    //玩家邮箱
    public static void SetUserMail(string UserMail)
    {
        PlayerPrefs.SetString(M_Functions.UserMail, UserMail);
    }
    public static string GetUserMail()
    {
        return PlayerPrefs.GetString(M_Functions.UserMail, string.Empty);
    }

    //第一次解锁某个学院

    public static bool IsFirsTimeUnlockCollege()
    {
        // Reads true until RecordFirsTimeUnlockCollege stores 0.
        return M_Functions.IntToBool(PlayerPrefs.GetInt(M_Functions.FirstUnlockCollege, 1));
    }

    public static void RecordFirsTimeUnlockCollege()
    {
        PlayerPrefs.SetInt(M_Functions.FirstUnlockCollege, 0);
    }

    #endregion

    #region 获取和上传破关纪录
    public static void setWinnerInfo(int level, M_Functions.WinnerInfo winnerInfo)
    {
        // Each field goes under its own key, suffixed with the level number; getWinnerInfo reads
        // the same five keys.
        PlayerPrefs.SetString(M_Functions.WinnerName + level, winnerInfo.Name);
        PlayerPrefs.SetInt(M_Functions.WinnerScore + level, winnerInfo.score);
        PlayerPrefs.SetString(M_Functions.WinnerTime + level, winnerInfo.Time);
        PlayerPrefs.SetInt(M_Functions.WinnerCollege + level, (int)winnerInfo.College);
        PlayerPrefs.SetString(M_Functions.WinnerFBID + level, winnerInfo.WinnerFBID);
    }

    public static M_Functions.WinnerInfo getWinnerInfo(int level)
    {
        M_Functions.WinnerInfo winnerInfo = new M_Functions.WinnerInfo();
        // Missing string fields come back as null, not as empty strings.
        winnerInfo.Name = PlayerPrefs.GetString(M_Functions.WinnerName + level, null);
        winnerInfo.score = PlayerPrefs.GetInt(M_Functions.WinnerScore + level,0);
        winnerInfo.Time = PlayerPrefs.GetString(M_Functions.WinnerTime + level,null);
        winnerInfo.College = (M_CollegeName)(PlayerPrefs.GetInt(M_Functions.WinnerCollege+level,0));
        winnerInfo.WinnerFBID = PlayerPrefs.GetString(M_Functions.WinnerFBID + level, null);
        return winnerInfo;
    }
    #endregion

    #region 工具
    public static void setToolUnlockNum(int n)
    {
        PlayerPrefs.SetInt(M_Functions.Tools_UnclockNum,n);
    }
    public static int getToolUnlockNum()
    {
        // At least 5 stored, or test mode, returns 5 at once. Otherwise, while the selected map
        // level is exactly 8, 14, 20, 26 or 29, the count is raised to 1, 2, 3, 4 or 5 and never
        // lowered; the value is then read again. Example: stored 1 on map level 20 returns 3.
        int UnlockedNum=PlayerPrefs.GetInt(M_Functions.Tools_UnclockNum, 0);
        if (UnlockedNum>4 || M_Functions.IsTestMod)
        {
            return 5;
        }
        switch (getMapLevel())
        {
            case 8:
                if (UnlockedNum < 1)
                {
                    setToolUnlockNum(1);
                }
                break;
            case 14:
                if (UnlockedNum < 2)
                {
                    setToolUnlockNum(2);
                }
                break;
            case 20:
                if (UnlockedNum < 3)
                {
                    setToolUnlockNum(3);
                }
                break;
            case 26:
                if (UnlockedNum < 4)
                {
                    setToolUnlockNum(4);
                }
                break;
            case 29:
                if (UnlockedNum < 5)
                {
                    setToolUnlockNum(5);
                }
                break;
        }
        return PlayerPrefs.GetInt(M_Functions.Tools_UnclockNum, 0);
    }

    public static void CheckUnlockTools()
    {
        // Checks against the last passed level, not the selected one, and only the first matching
        // branch writes. Example: 0 unlocked and last level 22 skips the >32 and >25 branches and
        // sets 3.
        int unlockedNum = getToolUnlockNum();
        int lastLevel=getLastLevel();
        if (unlockedNum >= 5) { return; }
        if (unlockedNum < 5 && lastLevel > 32) { setToolUnlockNum(5); }
        else if (unlockedNum < 4 && lastLevel > 25) { setToolUnlockNum(4); }
        else if (unlockedNum < 3 && lastLevel > 21) { setToolUnlockNum(3); }
        else if (unlockedNum < 2 && lastLevel > 18) { setToolUnlockNum(2); }
        else if (unlockedNum < 1 && lastLevel > 9) { setToolUnlockNum(1); }
    }

    public static void UseTool(M_Tool_Type m_type)
    {
        // The count never goes below 0, yet the usage event is still counted when no tool was
        // left.
        int toolCount=getToolCount(m_type)-1;
        if (toolCount < 0) { toolCount=0; }
		PlayerPrefs.SetInt(M_Functions.Tools_Count + (int)m_type, toolCount);
        
		//记录使用次数
		switch (m_type) 
		{
		case M_Tool_Type.Hammer:
			Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_Tool_Hammer);
			break;
		case M_Tool_Type.FlyBroom:
			Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_Tool_FlyBroom);
			break;
		case M_Tool_Type.ExchangeItems:
			Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_Tool_ExchangeItems);
			break;
		case M_Tool_Type.MagicCap:
			Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_Tool_MagicCap);
			break;
		case M_Tool_Type.ResetAllItems:
			Glb<Aux_UnityAndroid>.Inst.umengEvent_Count(M_Functions.Event_Count_Tool_ResetAllItems);
			break;
		}
    }

    public static void AddTool(M_Tool_Type m_type, int n)
    {
        // Adds with no cap. A negative n can lower the count, and no floor is applied.
        int toolCount = getToolCount(m_type)+n;
        PlayerPrefs.SetInt(M_Functions.Tools_Count + (int)m_type, toolCount);

        
    }

    public static int getToolCount(M_Tool_Type m_type)
    {
        // A tool type that was never stored starts with 2.
        return PlayerPrefs.GetInt(M_Functions.Tools_Count + (int)m_type, 2);
    }
    #endregion

    #region 关卡信息

    public static void ReadMapLevelInfo()
    {
        // Parses the XML resource Maps/MapLevelInfo/MapLevelInfo, and each "table" node under
        // ROOT>0 becomes one MapLevelData. Missing Index, Level, PosX or PosY attributes become
        // -1. Entries are appended, so the callers run this only while the list is empty.
        TextAsset m_MapInfoFile= Resources.Load("Maps/MapLevelInfo/MapLevelInfo") as TextAsset;
        XMLParser xmlParser = new XMLParser();
        node = xmlParser.Parse(m_MapInfoFile.text);
        XMLNodeList nodeList = node.GetNodeList("ROOT>0>table");
        for (int i = 0; i < nodeList.Count; i++)
        {
            XMLNode node1 = nodeList[i] as XMLNode;
            M_Functions.MapLevelData mapLevelData = new M_Functions.MapLevelData();
            mapLevelData.MapIndex = (M_FightMaps)Common_Expand.getVal(node1, "@Index", -1);
            mapLevelData.MapName = Common_Expand.getVal(node1, "@Map");
            mapLevelData.LevelIndex = Common_Expand.getVal(node1, "@Level", -1);
            float posX = Common_Expand.getVal(node1, "@PosX", -1f);
            float posY = Common_Expand.getVal(node1, "@PosY", -1f);
            mapLevelData.LevelPos = new Vector2(posX, posY);
            M_MapLevelData.Add(mapLevelData);
        }
        
    }
   
    //获取所有关卡信息
    public static M_Functions.MapLevelData ReadLevelInfo(int n)
    {
        // The level number is 1-based: n = 1 returns element 0. An n above the count returns null,
        // and an n of 0 or less throws from the ArrayList indexer.
        if (M_MapLevelData.Count < 1)
        {
           ReadMapLevelInfo();
        }
        if (n <= M_MapLevelData.Count)
        {
            return (M_Functions.MapLevelData)M_MapLevelData[n - 1];
        }
        else
        {
            return null;
        }
    }

    //获取单个地图中所有关卡
    public static ArrayList ReadMapLevels(M_FightMaps MapIndex)
    {
        if (M_MapLevelData.Count < 1)
        {
            ReadMapLevelInfo();
        }

        // Returns a new list in the original order, holding the same MapLevelData objects as the
        // cache.
        ArrayList m_MapLevelData = new ArrayList();
        for (int i = 0; i < M_MapLevelData.Count; i++)
        {
            if (((M_Functions.MapLevelData)M_MapLevelData[i]).MapIndex == MapIndex)
            {
                m_MapLevelData.Add(M_MapLevelData[i]);
            }
        }
        return m_MapLevelData;
    }
    #endregion

    #region 消息系统

    /// <summary>
    /// One pending message; AddMessage treats ReQuestID as its identity.
    /// </summary>
    public class MessageInfo
    {
        public string Type;
        public string Name;
        public string FBID;
        public string ReQuestID;
        public string Message;
    }

    public static void AddMessage(MessageInfo newMessage)
    {
        // A message whose ReQuestID is already listed is dropped without a log. Two null ids also
        // count as a match.
        for (int i = 0; i < M_Messages.Count; i++)
        {
            MessageInfo message = (MessageInfo)M_Messages[i];
            if (message.ReQuestID == newMessage.ReQuestID)
            {
                return;
            }
        }
        Debug.Log("<<<<<<<< 添加一条：  "+newMessage.Type+"  信息" + newMessage.Name+"/"+newMessage.FBID+"/"+newMessage.ReQuestID+"/"+newMessage.Message);
        M_Messages.Add(newMessage);
    }

    public static void DeleteMessage(MessageInfo delMessage)
    {
        // Contains and Remove compare with MessageInfo's Equals; this class does not override it,
        // so only the same object is removed.
        if (M_Messages.Contains(delMessage))
        {
            M_Messages.Remove(delMessage);
        }
    }

    public static ArrayList GetMessages()
    {
        // Returns the live list, so callers' changes alter the stored messages.
        return M_Messages;
    }
    #endregion

	#region Collect Scores

	/// <summary>
	/// The totals are refreshed first. Rank 1 goes to the highest total, 3 to the lowest, and 2 to
	/// a value in between. If no value is in between, because of ties, every 3 becomes 2. Examples:
	/// 10, 20, 30 give 3, 2, 1; 50, 30, 50 give 1, 3, 1, then 1, 2, 1; equal totals all get rank 1.
	/// </summary>
	public static void ReFreshCollegeScore()
	{
		refreshTotalScore(0,Scores_College1);
		refreshTotalScore(1,Scores_College2);
		refreshTotalScore(2,Scores_College3);
		
		bool NotHaveSame = false;
		int HighestScore=TotalScores[0];
		int LowestScore=TotalScores[0];
		if (TotalScores[1] > HighestScore) { HighestScore=TotalScores[1]; } 
		else if (TotalScores[1] < LowestScore) { LowestScore=TotalScores[1];}
		if (TotalScores[2] > HighestScore) { HighestScore=TotalScores[2]; } 
		else if (TotalScores[2] < LowestScore) { LowestScore=TotalScores[2]; }

		for(int i=0;i<3;i++)
		{
			if(TotalScores[i] == HighestScore)
			{
				Ranks[i]=1;
			}
			else if(TotalScores[i] == LowestScore)
			{
				Ranks[i]=3;
			}
			else
			{
				Ranks[i]=2;NotHaveSame=true;
			}
		}

		if(!NotHaveSame)
		{
			for(int i=0;i<3;i++)
			{
				Ranks[i]=Ranks[i]==3?2:Ranks[i];
			}
		}
	}

	static void refreshTotalScore(int index,int[] scores_College)
	{
		// The slot is reset first so repeated refreshes do not accumulate.
		TotalScores[index]=0;
		for(int i=0;i<scores_College.Length;i++)
		{
			TotalScores[index]+=scores_College[i];
		}
	}
	
	//collegeName为"100001",mapIndex从0开始，Score
	public static void UpdateCollegeScore(string index,int mapIndex,int Score)
	{
		// Only the three listed id strings map to colleges; any other id is ignored. mapIndex must
		// lie between 0 and MaxMapIndex.
		switch(index)
		{
		case "100001":Scores_College1[mapIndex]=Score;
			break;
		case "100003":Scores_College2[mapIndex]=Score;
			break;
		case "100005":Scores_College3[mapIndex]=Score;
			break;
		}
	}
	
	//获取某个学院在某个MapIndex的Score
	public static int GetScoresInMap(M_CollegeName collegeName,M_FightMaps mapIndex)
	{
		int TempScore=0;
		switch(collegeName)
		{
		// Any college outside the three cases returns 0.
		case M_CollegeName.Duggly : TempScore=Scores_College1[(int)mapIndex];
			break;
		case M_CollegeName.Kilysicy : TempScore=Scores_College2[(int)mapIndex];
			break;
		case M_CollegeName.Hepathet : TempScore=Scores_College3[(int)mapIndex];
			break;
		}
		return TempScore;
	}

	//获取某个学院在某个MapIndex的名次
	public static int GetRankInMap(M_CollegeName collegeName,M_FightMaps mapIndex)
	{
		int rank=1;
		int ScoreA=Scores_College1[(int)mapIndex];
		int ScoreB=Scores_College2[(int)mapIndex];
		int ScoreC=Scores_College3[(int)mapIndex];
		switch(collegeName)
		{
		// The college asked about is always passed first to CheckRank; the other two follow as
		// rivals.
		case M_CollegeName.Duggly : rank=CheckRank(ScoreA,ScoreB,ScoreC);
			break;
		case M_CollegeName.Kilysicy : rank=CheckRank(ScoreB,ScoreA,ScoreC);
			break;
		case M_CollegeName.Hepathet : rank=CheckRank(ScoreC,ScoreB,ScoreA);
			break;
		}
		return rank;
	}

	/// <summary>
	/// Counts rivals with a strictly higher score, but the second rival counts only when its score
	/// differs from the first rival's. Examples: own 10 against 20 and 15 gives 3, against 20 and
	/// 20 gives 2, against 10 and 5 gives 1.
	/// </summary>
	static int CheckRank(int m_Score,int Score1,int Score2)
	{
		int rank=1;
		if(Score1 > m_Score)
		{
			rank++;
		}
		if(Score2 > m_Score && Score2!=Score1)
		{
			rank++;
		}
		return rank;
	}
	
	//获取某个学院的总分和名次
	public static int GetTotalScore(M_CollegeName collegeName)
	{
		// Integer division pairs enum values: 0 and 1 map to slot 0, 2 and 3 to slot 1, 4 and 5 to
		// slot 2. Values above 5 fall outside the three-slot array.
		return TotalScores[(int)collegeName/2];
	}
	
	public static int GetRankOfTotalScore(M_CollegeName collegeName)
	{
		// Uses the same pairing as GetTotalScore; valid only after ReFreshCollegeScore has run.
		return Ranks[(int)collegeName/2];
	}
	
	#endregion

    #region 集字魔法

    //＃设置解锁地图者的信息
	public static void SetMapUnlockInfo(M_MapUnlockHelperInfo m_info)
	{
		// The current helper count serves as the slot number, and the count is then set to that
		// slot plus one, so successive calls fill slots 0, 1, 2 in turn.
		int index = GetHelper();
		PlayerPrefs.SetInt("MapUnlockInfo_isGetHelp" + index, M_Functions.BoolToInt(m_info.isGetHelp));
		PlayerPrefs.SetInt("MapUnlockInfo_isBought" + index, M_Functions.BoolToInt(m_info.isBought));
		PlayerPrefs.SetString("MapUnlockInfo_HelperFBID" + index, m_info.HelperFBID);
		PlayerPrefs.SetString("MapUnlockInfo_HelperName" + index, m_info.HelperName);
		
		PlayerPrefs.SetInt(M_Functions.HelperInLevel, index + 1);
	}
    //＃获取解锁地图者的信息
	public static M_MapUnlockHelperInfo GetMapUnlockInfo(int index)
	{
		// A slot that was never written reads as false, false, and empty strings.
		M_MapUnlockHelperInfo m_info = new M_MapUnlockHelperInfo();
		m_info.isGetHelp = M_Functions.IntToBool(PlayerPrefs.GetInt("MapUnlockInfo_isGetHelp" + index, 0));
		m_info.isBought = M_Functions.IntToBool(PlayerPrefs.GetInt("MapUnlockInfo_isBought" + index, 0));
		m_info.HelperFBID = PlayerPrefs.GetString("MapUnlockInfo_HelperFBID" + index, string.Empty);
		m_info.HelperName = PlayerPrefs.GetString("MapUnlockInfo_HelperName" + index, string.Empty);
		
		return m_info;
	}

	public static void CleanMapUnlockInfo()
    {
        // Rewrites slots 0 up to the helper count with a fresh M_MapUnlockHelperInfo. The count is
        // 0 or 3, so nothing is cleared while the lock map is below StartLockMapIndex.
        for (int n = 0, nn = GetMapUnlockHelperCount(); n < nn; n++)
        {
			M_MapUnlockHelperInfo n_info = new M_MapUnlockHelperInfo();
			PlayerPrefs.SetInt("MapUnlockInfo_isGetHelp" + n, M_Functions.BoolToInt(n_info.isGetHelp));
			PlayerPrefs.SetInt("MapUnlockInfo_isBought" + n, M_Functions.BoolToInt(n_info.isBought));
			PlayerPrefs.SetString("MapUnlockInfo_HelperFBID" + n, n_info.HelperFBID);
            PlayerPrefs.SetString("MapUnlockInfo_HelperName" + n, n_info.HelperName);
        }
    }
    //获得解锁所需得好友数
    public static int GetMapUnlockHelperCount()
    {
        // Returns 3 helpers from StartLockMapIndex onward, and 0 before it.
        int m_Map = GetLockMap();
        if (m_Map < StartLockMapIndex)
        {
            return 0;
        }
        else
        {
            return 3;
        }
    }
    //＃每次帮好友解锁加1
    private static void AddHelper()
    {
        // Increments the same counter that SetMapUnlockInfo advances.
        PlayerPrefs.SetInt(M_Functions.HelperInLevel, GetHelper() + 1);
    }
    //＃得到帮解锁的好友数
    public static int GetHelper()
    {
        return PlayerPrefs.GetInt(M_Functions.HelperInLevel, 0);
    }
    //＃判断地图是否解锁
    public static bool CheckMapUnlock()
    {
        bool m_isUnlock = false;
        // Returns true while the lock map plus 11 is at least the last passed level. Example: lock
        // map 3 gives true up to last level 14.
        if ((GetLockMap() + 11) >= getLastLevel())
        {
			return true;
        }
        return m_isUnlock;
    }
    //＃解锁下一个地图
    public static void UnlockMap()
    {
        int m_lock = GetLockMap();
        // The lock map advances only from StartLockMapIndex upward. The helper count is reset and
        // the helper slots cleared in every case, after the lock map has moved.
        if (m_lock >= StartLockMapIndex)
        {
            PlayerPrefs.SetInt(M_Functions.LockMap, m_lock + 1);
        }
        PlayerPrefs.SetInt(M_Functions.HelperInLevel, 0);

        CleanMapUnlockInfo();
    }
    //＃获得解锁的地图
    public static int GetLockMap()
    {
        // Defaults to StartLockMapIndex for a new save.
        return PlayerPrefs.GetInt(M_Functions.LockMap, StartLockMapIndex);
    }
    //＃设置解锁的地图
    public static void SetLockMap(int n)
    {
        PlayerPrefs.SetInt(M_Functions.LockMap, n);
    }
    #endregion

    #region 指引
	public static void SetGuide(string m_type, int index)
	{
		// The key is the type string followed by the index; a value of 1 marks the guide as done.
		PlayerPrefs.SetInt(m_type + index, 1);
	}

	public static bool GetIsGuide(string m_type, int index)
	{
        // In test mode every guide reads as not done.
        if (M_Functions.IsTestMod)
        {
            return false;
        }
		return M_Functions.IntToBool(PlayerPrefs.GetInt(m_type + index, 0));
	}
    #endregion

    #region 限时优惠


	public static bool GetSpecialOffer()
	{
		// The offer is off until OpenSpecialOffer runs.
		return M_Functions.IntToBool(PlayerPrefs.GetInt("March3_SpecialOffer", 0));
	}

	public static void CloseSpecialOffer()
	{
		PlayerPrefs.SetInt("March3_SpecialOffer", 0);
	}

    public static void OpenSpecialOffer()
    {
        if (!IsOffered())//首次开启优惠后，无论玩家有没有在24小时内购买，再打开都按非法处理，保证24小时的时效性
        {
            PlayerPrefs.SetInt("March3_SpecialOffer", 1);
            // Marks the offer as handed out, so later calls to OpenSpecialOffer do nothing.
            PlayerPrefs.SetInt("March3_IsOffered", 1);

            SetStartTimeStamp();
        }
    }

    public static bool IsOffered()
    {
        return M_Functions.IntToBool(PlayerPrefs.GetInt("March3_IsOffered", 0));
    }

	//获取优惠倒计时
	public static string GetSpecialOfferTime()
	{
		// Without a start stamp, the countdown starts now and shows the full 23:59:59.
		if(GetStartTimeStamp()==string.Empty)
		{
			SetStartTimeStamp();
			return "23:59:59";
		}
		
		// Both stamps are parsed as long, so M_Functions.GetTimeStamp must return a plain integer
		// string; the formatting below treats the values as seconds.
		long startTime=long.Parse(GetStartTimeStamp());
		long nowTime=long.Parse(M_Functions.GetTimeStamp());
		// Remaining time is start + 86400 - now. Example: 3725 left gives 1 hour, 2 minutes, 5
		// seconds, shown as "01:02:05".
		long timeLeft=startTime+86400L - nowTime;
		
		// Once the time has run out the offer is closed and null is returned, so callers must
		// handle null.
		if(timeLeft<=0)
		{
            CloseSpecialOffer();
			return null;
		}
		
		long second=timeLeft%60;
		long min=timeLeft/60%60;
		long hour=timeLeft/3600;
        
		string showTime=string.Empty;
		
		// The hour exceeds 24 only when the stored start lies more than 3600 ahead of now; the
		// countdown is then restarted.
		if(hour>24)
		{
			SetStartTimeStamp();
			showTime="23:59:59";
		}
		else
		{
			if(hour<10)
			{
				showTime+="0";
			}
			showTime+= hour+":";
			
			if(min<10)
			{
				showTime+="0";
			}
			showTime+= min+":";
			
			if(second<10)
			{
				showTime+="0";
			}
			showTime+=second;
		}
		
		return showTime;
	}
    //记数整个优惠过程
	private static void SetStartTimeStamp()
	{
		PlayerPrefs.SetString("March3_StartTimeStamp", M_Functions.GetTimeStamp());
	}
	private static string GetStartTimeStamp()
	{
		return PlayerPrefs.GetString("March3_StartTimeStamp", string.Empty);
	}

    #endregion

    #region 无限血
    //＃是否无限
    public static bool IsLifeUnlimited()
	{
		// Unlimited lives stay active while start stamp + stored duration - now is positive.
		// Without a stamp they are off.
		string localStartTimeStamp=GetUnlimitedLivesTimeStamp();
		if(localStartTimeStamp==string.Empty)
		{
			return false;
		}
		
		long startTime=long.Parse(localStartTimeStamp);
		long nowTime=long.Parse(M_Functions.GetTimeStamp());
		long timeLeft=startTime+GetUnlimitedLivesTime() - nowTime;

		if(timeLeft<=0)
		{
			// Guarded by a non-zero duration, so the clean-up runs once. It clears both keys,
			// refills 5 hearts, and lets UpdateHeart restart the regeneration timer.
			if(GetUnlimitedLivesTime()!=0)
			{
				ClearUnlimitedLivesTime();
				setHeart(5);
				UpdateHeart();
			}
			return false;
		}

        return true;
    }


    //＃设置无限生命的开始时间
	public static void SetUnlimitedLivesTimeStamp(int AddTimeInSeconds)
	{
		// The order matters: the remaining time is read against the old start before the new stamp
		// is written, so leftover time carries over. Example: 600 s left plus 3600 gives 4200 s
		// from now.
		AddUnlimitedLivesTime(AddTimeInSeconds);
		PlayerPrefs.SetString("March3_UnlimitedLivesTimeStamp", M_Functions.GetTimeStamp());
	}
	//＃获取无限
	private static string GetUnlimitedLivesTimeStamp()
	{
		return PlayerPrefs.GetString("March3_UnlimitedLivesTimeStamp", string.Empty);
	}

    //＃增加无限血限时
	private static void AddUnlimitedLivesTime(int timeInSeconds)
	{
		// GetLifeUnlimitedTimeLeft may itself run the expiry clean-up before the new time is
		// added.
		PlayerPrefs.SetInt("March3_UnlimitedLivesTimeInSeconds", GetLifeUnlimitedTimeLeft() + timeInSeconds);
	}
	private static int GetUnlimitedLivesTime()
	{
		return PlayerPrefs.GetInt("March3_UnlimitedLivesTimeInSeconds", 0);
	}
	private static void ClearUnlimitedLivesTime()
	{
		PlayerPrefs.DeleteKey("March3_UnlimitedLivesTimeInSeconds");
		PlayerPrefs.DeleteKey("March3_UnlimitedLivesTimeStamp");
	}
	//剩余时间
	public static int GetLifeUnlimitedTimeLeft()
	{
		string localStartTimeStamp=GetUnlimitedLivesTimeStamp();
		if(localStartTimeStamp==string.Empty)
		{
			return 0;
		}
		
		long startTime=long.Parse(localStartTimeStamp);
		long nowTime=long.Parse(M_Functions.GetTimeStamp());
		long timeLeft=startTime+GetUnlimitedLivesTime() - nowTime;
		
		if(timeLeft<=0)//刷新突然刷了,不一定会刷,有可能会出问题
		{
			if(GetUnlimitedLivesTime()!=0)
			{
				ClearUnlimitedLivesTime();
				setHeart(5);
				UpdateHeart();
			}
			return 0;
		}
		
		// Capped at 8640000 s (100 days) before narrowing the long to an int.
		if(timeLeft>8640000)
		{
			return 8640000;
		}
		else
		{
			return int.Parse(timeLeft.ToString());
		}
	}
	//＃获取免费
	public static string GetLifeUnlimitedTime()
	{
		// Returns null when no unlimited period is stored or it has expired; the expiry clean-up
		// matches IsLifeUnlimited.
		string localStartTimeStamp=GetUnlimitedLivesTimeStamp();
		
		if(localStartTimeStamp==string.Empty)
		{
			return null;
		}
		
		long startTime=long.Parse(localStartTimeStamp);
		long nowTime=long.Parse(M_Functions.GetTimeStamp());
		long timeLeft=startTime+GetUnlimitedLivesTime() - nowTime;
		
		if(timeLeft<=0)
		{
			if(GetUnlimitedLivesTime()!=0)
			{
				ClearUnlimitedLivesTime();
				setHeart(5);
				UpdateHeart();
			}
			return null;
		}
		
		long second=timeLeft%60;
		long min=timeLeft/60%60 ;
		long hour=timeLeft/3600%24;
		// Example: 90061 s gives day 1, hour 25 % 24 = 1, minute 1, second 1.
		long day=timeLeft/86400;
	
		
		string showTime=string.Empty;
		
        // More than 99 days shows a fixed "99D23H". With days, only days and hours are shown, as
        // "1D1H". Under a day the text is hours and minutes, such as "2H5M", and under an hour it
        // is a zero-padded "mm:ss".
        if (day > 99)
        {
            showTime = "99D23H";
        }
        else if (day > 0)
		{
			showTime= day+"D" + hour + "H";
		}
		else if(hour>0)
		{
			showTime+= hour+"H"+min+"M";
		}
		else
		{
			if(min<10)
			{
				showTime+="0";
			}
			showTime+= min+":";
			
			if(second<10)
			{
				showTime+="0";
			}
			showTime+=second;
		}

		return showTime;
	}
	#endregion
	
	#region 预置道具

	//设置使用道具所需level
	public static void SetPreItemUnlock(int n)
	{
		// Only raises the stored level; a lower n is ignored.
		if(n>GetPreItemUnlock())
		{
			PlayerPrefs.SetInt("PreItemUnlock", n);
		}
	}
	
	public static int GetPreItemUnlock()
	{
		if (M_Functions.IsTestMod)
        {
            // In test mode all 4 pre-game items read as unlocked.
            return 4;
        }
		return PlayerPrefs.GetInt("PreItemUnlock", 0);
	}
	
	//解锁道具
	public static void CheckPreitem()
	{
        // Thresholds on the last passed level: 6 gives 1, 13 gives 2, 20 gives 3, 24 gives 4.
        // Example: last level 15 gives 2. SetPreItemUnlock never lowers the value.
        if (GetPreItemUnlock() == 4) { return; }
		int Level=getLastLevel();
		if(Level>=24)
		{
			SetPreItemUnlock(4);
		}
		else if(Level>=20)
		{
			SetPreItemUnlock(3);
		}
		else if(Level>=13)
		{
			SetPreItemUnlock(2);
		}
		else if(Level>=6)
		{
			SetPreItemUnlock(1);
		}
	}
	
	//增加和获取道具数量
	public static void AddPreItem(int index, int count)
	{
		// Only indexes 1 to 4 are accepted; any other index is ignored.
		if(index<1 || index>4)
		{
			return;
		}
		string preItemKey="March3_PreItem"+index;
		PlayerPrefs.SetInt(preItemKey, GetPreItem(index) + count);
	}
    //使用某种道具
	public static void UsePreItem(int index)
	{
		// Subtracts one with no index check and no lower bound.
		PlayerPrefs.SetInt("March3_PreItem" + index, GetPreItem(index) - 1);
	}
    //获取某道具剩余数量
    public static int GetPreItem(int index)
	{
		// An item that was never stored starts with 2.
		return PlayerPrefs.GetInt("March3_PreItem" + index,2);
	}
	#endregion
	
	#region 广告条
	//#获取是否播放广告条
	public static bool GetIsPlayAds()
    {
        // Ads play by default.
        return M_Functions.IntToBool(PlayerPrefs.GetInt("March3_IsPlayAds", 1));
    }

    //#设置隐藏广告一周
    public static void SetIsPlayAds(bool TorF)
    {
        // Turning ads off stamps the start of the no-ads week and hides the banner; turning them
        // on only stores the flag.
        if (!TorF)
        {
            SetNoAdsTimeStamp();
            Glb<Aux_UnityAndroid>.Inst.showAdBanner(false, true);
        }
        PlayerPrefs.SetInt("March3_IsPlayAds", M_Functions.BoolToInt(TorF));
    }

    private static void SetNoAdsTimeStamp()
    {
        PlayerPrefs.SetString("March3_NoAdsTimeStamp", M_Functions.GetTimeStamp());
    }
    private static string GetNoAdsTimeStamp()
    {
        return PlayerPrefs.GetString("March3_NoAdsTimeStamp", string.Empty);
    }

    /// <summary>
    /// With no stamp, or once m_NoAdsTime has passed since it, ads are turned back on and true is
    /// returned. A stamp ahead of now is reset to now. While the week is running, false is
    /// returned.
    /// </summary>
    private static bool CheckNoAdsTimeLeft()
    {
        string localStartTimeStamp = GetNoAdsTimeStamp();
        if (localStartTimeStamp == string.Empty)
        {
            SetIsPlayAds(true);
            return true;
        }

        long startTime = long.Parse(localStartTimeStamp);
        long nowTime = long.Parse(M_Functions.GetTimeStamp());
        long timeLeft = startTime + m_NoAdsTime - nowTime;

        if (timeLeft <= 0)
        {
            SetIsPlayAds(true);
            return true;
        }

        if (timeLeft > m_NoAdsTime)
        {
            SetNoAdsTimeStamp();
        }
        return false;
    }
    #endregion
	
	#region Vungle广告礼包
	public static bool GetPackInMap(M_VungleAds m_packId)
	{
        if (M_Functions.IsTestMod)
        {
            return true;
        }
		// A pack reads as available (1) until SetPackInMapObtained stores 0 under the same
		// "Macrh3_" key. In test mode it always reads as available.
		return M_Functions.IntToBool(PlayerPrefs.GetInt("Macrh3_PackInMap" + (int)m_packId, 1));
	}

	public static void SetPackInMapObtained(M_VungleAds m_packId)
	{
		PlayerPrefs.SetInt("Macrh3_PackInMap" + (int)m_packId, 0);
	}
    #endregion

	#region 读条
	public static void SetLoadingIndex(int index)
	{
		PlayerPrefs.SetInt("March_3_LoadingIndex", index);
	}

	public static int GetLoadingIndex()
	{
		// Defaults to loading index 0.
		return PlayerPrefs.GetInt("March_3_LoadingIndex",0);
	}
	#endregion

	#region 转盘
	public static int GetTurnReward(int Index)
	{
		// For wheel slot Index, holds the reward type from 0 to 9 chosen by RefreshTurnReward.
		return PlayerPrefs.GetInt("TurnReward_" + Index,0);
	}

	public static void SetTurnReward(int Index, int Type)
	{
		PlayerPrefs.SetInt("TurnReward_" + Index,Type);
	}
	
	public static int GetRareRewardPos()
	{
		return PlayerPrefs.GetInt("TurnRewardPos_Rare",0);
	}
	
	private static void SetRareRewardPos()
	{
		// Swaps the power of slot 0, which got the rare power in RefreshTurnReward, with the
		// randomly picked slot. The reward types stay where they are. A pick of 0 leaves
		// everything unchanged.
		int Pos=M_Functions.RandomInt(8);
		PlayerPrefs.SetInt("TurnRewardPos_Rare",Pos);
		
		int TempPower=GetRewardPower(0);
		SetRewardPower(0,GetRewardPower(Pos));
		SetRewardPower(Pos,TempPower);
	}

	private static void RefreshTurnReward()
	{
		// The ten weights sum to 100: 15+10+10+5+15+10+10+10+5+10.
		m_RewardRate.Clear();
		m_RewardRate.Add(15);
		m_RewardRate.Add(10);
		m_RewardRate.Add(10);
		m_RewardRate.Add(5);
		m_RewardRate.Add(15);
		m_RewardRate.Add(10);
		m_RewardRate.Add(10);
		m_RewardRate.Add(10);
		m_RewardRate.Add(5);
		m_RewardRate.Add(10);
		wholeRate =100;
		m_wholePowerOfReward=0;
		// Eight draws without replacement fill the eight slots with distinct reward types out of
		// the ten.
		for(int i=0;i<8;i++)
		{
			int Reward=RandomReward();
			SetTurnReward(i,Reward);
			// Slot 0 gets the lower rare-slot power; SetRareRewardPos then moves it.
			int power=GetPowerOfReward(Reward,i==0);
			SetRewardPower(i,power);
			m_wholePowerOfReward+=power;
		}
		
		SetRareRewardPos();
	}
	
	private static int RandomReward()
	{
		// Walks the cumulative weights that remain. Zeroed entries add nothing, so they can't be
		// chosen. Example: weights 15, 10 and a draw of 20 pass 15, stop at 25, and return type 1;
		// wholeRate drops by 10 and that weight becomes 0.
		int Random = M_Functions.RandomInt(wholeRate);
		int num=0;
		for(int i=0,ii=m_RewardRate.Count;i<ii;i++)
		{
			num+=(int)m_RewardRate[i];
			if(Random < num)
			{
				wholeRate-=(int)m_RewardRate[i];
				m_RewardRate[i]=0;
				return i;
			}
		}
		return 0;
	}

	//免费领取倒计时
	private static int GetTurnRewardTime()
	{
		// Holds the day number of the last claimed free spin; 0 when never claimed.
		return PlayerPrefs.GetInt("TurnRewardTime",0);
	}
	
	private static void SetTurnRewardTime(int time)
	{
		PlayerPrefs.SetInt("TurnRewardTime",time);
	}
	
	public static bool CheckFreeTurnReward()
	{
		// The day number is the timestamp divided by 86400. A day number above the stored one
		// makes the spin free, so the first check on a new save is free.
		long inDaySeconds = M_Functions.GetTimeStampToInt64();
		string day = ((inDaySeconds / (86400)).ToString());
		int ID = int.Parse(day);
		
		if(ID> GetTurnRewardTime())
		{
			return true;
		}
		return false;
	}

    //＃确定是否可以免费领取
    private static void SetDailyBonusClaimed()
    {
        long inDaySeconds = M_Functions.GetTimeStampToInt64();
        string day =((inDaySeconds/(86400)).ToString());
        int ID = int.Parse(day);

        // Called before the day is stored, so a pending free day still rerolls the wheel and
        // resets the cost to 0 before it is marked claimed.
        GetTurnRewardCosts();
        SetTurnRewardTime(ID);
    }
	
	//得到下一次转转转的花费
	public static int GetTurnRewardCosts()
	{
		// While a free day is pending, every call resets the cost to 0 and rerolls the wheel. The
		// day stays pending until SetDailyBonusClaimed stores it, which SetDailyBonusID does.
		if(CheckFreeTurnReward())
		{
			SetTurnRewardCosts(0);
			RefreshTurnReward();
		}
		return PlayerPrefs.GetInt("TurnRewardCosts",0);
	}
	//存储制定位置的Costs
	public static void SetTurnRewardCosts(int Costs)
	{
		PlayerPrefs.SetInt("TurnRewardCosts",Costs);
	}


    //更新转转转的花费
	public static void AddTurnRewardCosts()
	{
		// Cost ladder: 0, 20, 50, 100, 200, 300, 400, then it stays at 400. A cost off the ladder,
		// such as 30, gains 100.
		int LastCosts = GetTurnRewardCosts();
		switch (LastCosts)
		{
			case 0:
				{
					SetTurnRewardCosts(20);
					break;
				}
			case 20:
				{
					SetTurnRewardCosts(50);
					break;
				}
			case 50:
				{
					SetTurnRewardCosts(100);
					break;
				}
			default:
				{
					SetTurnRewardCosts(LastCosts>=300?400:LastCosts+100);
					break;
				}
		}
	}

	
	//概率-控制思路
	private static int GetPowerOfReward(int index,bool isRare)
	{
		// Each reward type has a normal power and a lower power for the rare slot; an unknown
		// index gets 0.
		int Power=0;
		switch(index)
		{
		case 0:Power=isRare?8:25;break;
		case 1:Power=isRare?7:20;break;
		case 2:Power=isRare?5:15;break;
		case 3:Power=isRare?3:10;break;
		case 4:Power=isRare?8:25;break;
		case 5:Power=isRare?7:20;break;
		case 6:Power=isRare?5:15;break;
		case 7:Power=isRare?3:10;break;
		case 8:Power=isRare?2:5;break;
		case 9:Power=isRare?7:20;break;
		}
		return Power;
	}
	
	public static int GetARandomReward()
	{
		int Reward=0;
		// The total is static and not saved, so after a restart it is rebuilt from the stored
		// powers.
		if(m_wholePowerOfReward==0)
		{
			for(int i=0;i<8;i++)
			{
				m_wholePowerOfReward+=GetRewardPower(i);
			}
		}
		
		// Picks a slot in proportion to its power. Example: powers 25, 20 and a draw of 30 stop at
		// slot 1. The slot index is returned; GetTurnReward(slot) gives its reward type.
		int RandomNum=M_Functions.RandomInt(m_wholePowerOfReward);
		
		int LastNum=0;
		for(int i=0;i<8;i++)
		{
			LastNum+= GetRewardPower(i);
			if(RandomNum<LastNum)
			{
				Reward=i;
				return Reward;
			}
		}
        return Reward;
	}
	
	private static void SetRewardPower(int index,int power)
	{
		PlayerPrefs.SetInt("RewardPower_"+index,power);
	}
	private static int GetRewardPower(int index)
	{
		return PlayerPrefs.GetInt("RewardPower_"+index,0);
	}
	
#endregion
	
	#region 玩家好友

    public static void ClearFriendInfo()
    {
    }

    public static void AddFriend(string FBID, string UserName)
    {
        // Duplicate ids are ignored, which keeps the id list and the name map in step. The name is
        // passed through M_Functions.Number2Chinese before it is stored.
        if (!m_FriendsFBIDList.Contains(FBID))
        {
            m_FriendsFBIDList.Add(FBID);
            m_FriendsNameList.Add(FBID, M_Functions.Number2Chinese(UserName));
            
        }
    }

    public static string GetFriendID(int FriendIndex)
    {
        // An index at or past the count gives an empty string; a negative index throws.
        if (FriendIndex < m_FriendsFBIDList.Count)
        {
            return m_FriendsFBIDList[FriendIndex];
        }
        return string.Empty;
    }

    public static int GetFriendCount()
    {
        return m_FriendsFBIDList.Count;
    }

    public static string GetFriendName(string FBID)
    {
        if (m_FriendsNameList.ContainsKey(FBID))
        {
            return m_FriendsNameList[FBID];
        }
        // An unknown id gets M_Functions.DefaultUserName.
        return M_Functions.DefaultUserName;
    }
    public static List<string> GetFriendIDList()
    {
        
        // Returns the live list, so callers' changes alter the stored friends.
        return m_FriendsFBIDList;
    }

	public static void SetFriendScore(string FBID, int level, int score)
	{
		// Overwrites any earlier score for the same friend and level; in memory only.
		m_FriendsLevelScore["March3_" + FBID + "Lv" + level] = score;
	}
	private static int GetFriendScore(string FBID, int level)
	{
		if (m_FriendsLevelScore.ContainsKey("March3_" + FBID + "Lv" + level))
		{
            return m_FriendsLevelScore["March3_" + FBID + "Lv" + level];
		}
		return 0;
	}
	
	//获取本关好友得分排名
	public static ArrayList GetFriendScoreInOrder(int level)
    {
		// m_FriendList holds the ranked entries, and m_FriendsList only tracks ids already seen.
		// The player's own id and repeated ids are skipped in the loop, and the player is inserted
		// last with their saved best score.
		ArrayList m_FriendList=new ArrayList();
        ArrayList m_FriendsList = new ArrayList();
        for (int i = 0, nn = GetFriendCount(); i < nn; i++)
        {
            string FBID = GetFriendID(i);
            if (FBID == GetFBID() || m_FriendsList.Contains(FBID))
            {
                continue;
            }
            m_FriendsList.Add(FBID);
            int Score = GetFriendScore(FBID, level);
			m_FriendList = AddAFriendScoreInList(m_FriendList,FBID,level,Score);
		}

	    m_FriendList = AddAFriendScoreInList(m_FriendList,GetFBID(),level,GetLevelScore(level));
		return m_FriendList;
	}
	
	private static ArrayList AddAFriendScoreInList(ArrayList m_FriendList,string FBID,int level,int Score)
	{
		// Friends with a score of 0 or less are left out, but the player is always inserted.
		if(Score>0 || FBID==GetFBID())
		{
			int nn = m_FriendList.Count;
			M_Functions.FriendLevelScore m_FriendLevelScore = new M_Functions.FriendLevelScore();
			m_FriendLevelScore.FBID = FBID;
			m_FriendLevelScore.Score = Score;
			// The new entry is appended with rank count + 1 and moved up past each entry with a
			// strictly lower score. Each move adds one to the passed entry's rank and takes one
			// from its own, and ties keep the earlier entry ahead. Example: scores 90 and 50 plus
			// a new 70 give 90, 70, 50 with the new entry at rank 2.
			m_FriendLevelScore.rank = nn + 1;
			m_FriendLevelScore.Name = GetFriendName(FBID);
			
			m_FriendList.Add(m_FriendLevelScore);
			
			M_Functions.FriendLevelScore Friend;
			for (int i = nn - 1; i >= 0; i--)
			{
				Friend = (M_Functions.FriendLevelScore)m_FriendList[i];
				if (Score > Friend.Score)
				{
					Friend.rank++;
					m_FriendLevelScore.rank--;
					m_FriendList[i + 1] = Friend;
                    m_FriendList[i] = m_FriendLevelScore;
				}
				else
				{
					// Stops behind entry i and stores the player's zero-based place, i + 1, which
					// is one less than the rank.
					if (FBID == GetFBID())
					{
						PlayerPrefs.SetInt("March3_PlayerRankInLevel"+level,i+1);
						break;
					}
					break;
				}
			}
			//first, or without friends: the loop stores no place (counted from 0)
			if (FBID == GetFBID() && m_FriendLevelScore.rank == 1)
			{
				PlayerPrefs.SetInt("March3_PlayerRankInLevel"+level,0);
			}
		}
        return m_FriendList;
	}
	
	public static int GetPlayerRankInLevel(int level)
	{
		// Reads the zero-based place stored by AddAFriendScoreInList; 0 when nothing is stored.
		return PlayerPrefs.GetInt("March3_PlayerRankInLevel"+level,0);
	}
	
	#region 是否获取自己的信息

	public static bool GetIsCollectUserFacebookInfo()
	{
		// Defaults to false until SetIsCollectUserFacebookInfoDone stores true.
		return M_Functions.IntToBool(PlayerPrefs.GetInt("IsCollectUserFacebookInfo",0));
	}
	
	public static void SetIsCollectUserFacebookInfoDone(bool TorF)
	{
		PlayerPrefs.SetInt("IsCollectUserFacebookInfo",M_Functions.BoolToInt(TorF));
	}
	
	#endregion
	#region 限时优惠确认
	
	public static bool rwIsFirstGift
	{
		// Reads true until false is stored.
		get { return PlayerPrefs.GetInt("rIsFirstGift",1) == 1; }
		set 
		{
			if(value)
			{ 
				PlayerPrefs.SetInt("rIsFirstGift", 1); 
			}
			else
			{
				PlayerPrefs.SetInt("rIsFirstGift", 0);
			}
		}
	}
	
	#endregion
	/// <summary>
	/// 新手指引
	/// </summary>
	/// <param name="level">Level 1开始</param>
	/// <returns></returns>
	public static bool isGuideOpened(int level)
	{
		// Key is "guide_" followed by the level, counted from 1.
		string key = string.Format("guide_{0}", level);
		return PlayerPrefs.GetInt(key, 0) != 0;
	}
	
	public static void guideEnd(int level)
	{
		string key = string.Format("guide_{0}", level);
		PlayerPrefs.SetInt(key, 1);
	}
	
	#endregion

    #region 失败次数保存

    public static int GetLevelLoseTime()
    {
        // Defaults to 0 losses.
        return PlayerPrefs.GetInt("LevelLoseTime", 0);
    }

    public static void SetLevelLoseTime(int count)
    {
        PlayerPrefs.SetInt("LevelLoseTime", count);
    }

    #endregion

    public static bool rwHasCheapOffer
    {
        get
        {
            // Reads false below Vals.Inst._spOfferLevel whatever is stored. From that level on it
            // defaults to true.
            int lv = getLastLevel();
            if (lv < Vals.Inst._spOfferLevel)
            {
                return false;
            }
            return PlayerPrefs.GetInt("rwHasCheapOffer", 1) == 1; 
        }
        set { PlayerPrefs.SetInt("rwHasCheapOffer", value ? 1 : 0); }
    }

   

	#region Daily Bonus

    public static int GetDailyBonusID()
    {
        return PlayerPrefs.GetInt("DailyBonusID", 0);
    }

    public static void SetDailyBonusID(int ID)
    {
        // Marks today's free spin as claimed first (see SetDailyBonusClaimed), then stores the ID.
        SetDailyBonusClaimed();
        PlayerPrefs.SetInt("DailyBonusID", ID);
    }

    public static int[] GetBonusTypes()
    {
        // Builds a new array with one slot per bonus box; slots never stored read 0.
        int[] m_Types = new int[M_Functions.BonusBoxCount];
        for (int i = 0; i < M_Functions.BonusBoxCount; i++)
        {
            m_Types[i] = PlayerPrefs.GetInt("BonusTypes" + i, 0);
        }
        return m_Types;
    }

	public static void SetBonusTypes(int id,BonusType type)
	{
		PlayerPrefs.SetInt("BonusTypes"+id,(int)type);
	}

	/// <summary>
	/// Writes 0 to every box slot, the same value GetBonusTypes returns for a slot never stored.
	/// </summary>
	public static void ResetBonusTypes()
	{
		for(int i=0;i<M_Functions.BonusBoxCount;i++)
		{
			PlayerPrefs.SetInt("BonusTypes"+i,0);
		}
	}
    #endregion

    #region 魔法红包

	public static void SetWinLevel(int Level)
	{
		// A win on the current last passed level adds one to WinTime; a win on any other level
		// resets it to 0.
		if (Level == getLastLevel())
		{
			PlayerPrefs.SetInt("WinTime", PlayerPrefs.GetInt("WinTime",0)+1);
		}
		else
		{
			PlayerPrefs.SetInt("WinTime", 0);
		}
	}

    public static bool GetIsReadyToShowFabulous()
    {
        // Showing needs last level 30 or higher, fewer than 3 earlier shows (this method doesn't
        // reset that count), and at least 86400 between getTimeStamp and the last show.
        if (getLastLevel() < 30) { return false; }
        if (PlayerPrefs.GetInt("LastFabulousShowTimes", 0) >= 3) { return false; }
        if (getTimeStamp() - PlayerPrefs.GetFloat("LastFabulousShow",0f) < 86400) { return false; }

		// More than 4 wins, so at least five. On success the win count is reset and the show's
		// time and count are recorded.
		if(PlayerPrefs.GetInt("WinTime", 0) > 4)
		{
			PlayerPrefs.SetInt("WinTime", 0);
			PlayerPrefs.SetFloat("LastFabulousShow", getTimeStamp());
			PlayerPrefs.SetInt("LastFabulousShowTimes", PlayerPrefs.GetInt("LastFabulousShowTimes", 0) + 1);
			return true;
		}
        return false;
    }

 
    #endregion

	#region 金币礼包

    private static int GetTodaysGoldPackTimes()
    {
        // Each gold-pack cycle starts with 2 tries.
        return PlayerPrefs.GetInt("TodaysGoldPackTimes", 2);
    }

    private static void SetTodaysGoldPackTime(int timeLeft)
    {
        PlayerPrefs.SetInt("TodaysGoldPackTimes", timeLeft);
    }

    public static int GetGoldPackLevel()
    {
        // The target level is computed once and kept until its key is deleted. If the last level's
        // position within its block of 30 is above 25, it rounds up to the next multiple of 30;
        // otherwise it adds 5. Examples: 47 (position 17) gives 52, 57 (position 27) gives 60.
        int m_Level = PlayerPrefs.GetInt("GoldPackLevel", 0);

		if(m_Level==0)
		{
		    m_Level = getLastLevel();
		    int modLv = (m_Level % 30);
		    if (modLv > 25)
		    {
		        m_Level += (30 - modLv);
		    }
		    else
		    {
		        m_Level += 5;
		    }
		}
        PlayerPrefs.SetInt("GoldPackLevel", m_Level);

        return m_Level;
    }

    public static long GetGoldPackStartTime()
    {
        // A stored "0" means no window yet, so the first query stamps now and starts the one-hour
        // window.
        long m_StartTime = long.Parse(PlayerPrefs.GetString("GoldPackStartTime", "0"));
        if (m_StartTime == 0)
        {
            m_StartTime = M_Functions.GetTimeStampToInt64();
            PlayerPrefs.SetString("GoldPackStartTime",m_StartTime.ToString());
        }
        return m_StartTime;
    }

    public static int GetGoldPackLeftTime()
    {
        // 3600 minus the seconds elapsed in the window, floored at 0.
        int m_LeftTime = 3600 - (int)(M_Functions.GetTimeStampToInt64() - GetGoldPackStartTime());
        if (m_LeftTime < 0) { m_LeftTime = 0; }

        return m_LeftTime;
    }

    public static bool GetIsGoldPackReady()
    {
        bool m_IsReady = false;

        // Needs last level 19 or higher and at least two more levels within
        // Vals.Inst._totalLevelCount.
        if (getLastLevel() < 19 || (getLastLevel() + 2) > Vals.Inst._totalLevelCount)
        {
            return m_IsReady;
        }
        // Ready within the first hour while tries remain. After 72000 s (20 hours) all three keys
        // are deleted, so tries return to 2 and the level and start are recomputed on the next
        // query. In between it is not ready.
        if (M_Functions.GetTimeStampToInt64() - GetGoldPackStartTime() < 3600 && GetTodaysGoldPackTimes() > 0)
        {
            m_IsReady = true;
        }
        else if (M_Functions.GetTimeStampToInt64() - GetGoldPackStartTime() > 72000)
        {
            PlayerPrefs.DeleteKey("TodaysGoldPackTimes");
            PlayerPrefs.DeleteKey("GoldPackLevel");
            PlayerPrefs.DeleteKey("GoldPackStartTime");
            m_IsReady = true;
        }
        return m_IsReady;
    }

    public static void GoldPackOut(bool isTimeOut)
    {
        // A timeout zeroes the tries, so the pack stays hidden until the 20-hour reset. Otherwise
        // one try is used, and if any are left the level and start keys are deleted, so the next
        // query opens a new window with a new target. Example: 2 tries to 1 opens a new window; 1
        // to 0 keeps the keys.
        if (isTimeOut)
        {
            SetTodaysGoldPackTime(0);
        }
        else
        {
            SetTodaysGoldPackTime(GetTodaysGoldPackTimes()-1);
			if (GetTodaysGoldPackTimes() > 0)
            {
				PlayerPrefs.DeleteKey("GoldPackLevel");
				PlayerPrefs.DeleteKey("GoldPackStartTime");
            }
        }
    }
    #endregion
    #region 看广告获得奖励

    public static void resetRewardAdsCDTime(AdsCDType m_type)
    {
        // Stores the start of the cooldown as the current M_Functions.GetTimeStamp string.
        PlayerPrefs.SetString("RewardAdsCDTime" + (int)m_type, M_Functions.GetTimeStamp());
    }

    public static int GetRewardAdsCDTime(AdsCDType m_type)
    {
        int m_Time = 0;
        // Remaining cooldown is AdsCDTimeInSeconds minus the seconds elapsed, while the elapsed
        // time lies between 0 and the cooldown. With no stamp, after expiry, or with a clock
        // behind the stamp, 0 is returned.
        long m_StartTime = long.Parse(PlayerPrefs.GetString("RewardAdsCDTime" + (int)m_type, "0"));
        if (m_StartTime != 0)
        {
            long m_TimeLeft = M_Functions.GetTimeStampToInt64() - m_StartTime;
            if (m_TimeLeft >= 0 && m_TimeLeft <= M_Functions.AdsCDTimeInSeconds)
            {
                m_Time = M_Functions.AdsCDTimeInSeconds - (int)m_TimeLeft;
            }
        }
        return m_Time;
    }
    #endregion
}
