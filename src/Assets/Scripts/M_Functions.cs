/*
 * Gathers shared helpers and constants as static members of one MonoBehaviour class, reached by
 * type name rather than through an instance. The helper methods keep no state; only getDClevelID
 * reads outside state, the level and mode from M_GameData. They draw bounded random ints, format
 * numbers and second counts as text, compute Unix-time stamps and the seconds to the next local
 * noon, map a level number to a map index, turn strings into dash-separated code points and back,
 * and measure grid distance. The remaining fields hold settings, key and event names, product IDs,
 * animation and sound names and UI positions. Small holder classes for friend, winner, movement,
 * map, target, skill, helper and guide data sit beside them.
 */
using UnityEngine;
using DG.Tweening;
using System;

/// <summary>
/// Every member shown is static or a nested type, so callers reach them by type name, e.g.
/// M_Functions.RandomInt(6) or M_Functions.M_AudioName.Combo, with no instance on any GameObject.
/// </summary>
public class M_Functions : MonoBehaviour {

	/// <summary>
	/// 随机整数，范围0到n-1
	/// </summary>
	public static int RandomInt(int n){
		// Random.Range with int arguments excludes its upper bound, so for n above 100 the result
		// is directly 0..n-1.
		if(n > 100){
			return UnityEngine.Random.Range(0, n);
		}
		// Up to 100, a draw in 0..9999 is reduced modulo n into 0..n-1: n = 6 with a draw of 4321
		// gives 1. An n of 0 reaches the modulo and throws DivideByZeroException.
		return UnityEngine.Random.Range(0, 10000) % n;
	}
	/// <summary>
	/// 数字加千位分隔符
	/// </summary>
	public static string commafy(int num){
		// Builds the text from the lowest three digits upward: result starts as the last group,
		// and each pass divides num by 1000 and puts the next group and a comma in front. 1234567
		// starts as "567", then becomes "234,567" and "1,234,567"; the loop stops once fewer than
		// 1000 remain, so values below 1000 come back without a comma.
		string result = (num % 1000).ToString();
		while(num / 1000 > 0){
			num /= 1000;
			if(num > 0){
				// Only the part before the first comma can be short, because it is the group added
				// last without padding, so it is left-padded to three digits before a new group
				// goes in front. For 1005 the result "5" becomes "005", then "1,005"; for 1000005
				// the middle group "0" becomes "000", giving "1,000,005".
				switch(result.Split(',')[0].Length % 3){
				case 1:
					result = "00" + result;
					break;
				case 2:
					result = "0" + result;
					break;
				}
			}
			// The group added here stays unpadded until the next pass, so the leftmost group of
			// the final text never gets leading zeros.
			result = (num % 1000).ToString() + "," + result;
		}
		if(result == string.Empty){
			result = "0";
		}
		return result;
	}
	/// <summary>
	/// Dc 关卡ID
	/// </summary>
	public static string getDClevelID(){
		// Reads the current map level from M_GameData and returns e.g. "LV12", or "LV12_Challenge"
		// while M_GameData.isChallengeMod is true.
		int level = M_GameData.getMapLevel();
		if(M_GameData.isChallengeMod){
			return "LV" + level + "_Challenge";
		}
		return "LV" + level;
	}
	public static string GetTimeStamp(){
		// Seconds since the Unix epoch, measured from UtcNow so the stamp does not depend on the
		// device's time zone; Convert.ToInt64 rounds the fractional seconds to a whole number
		// instead of truncating, so half a second or more past a second may count as the next one.
		TimeSpan span = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
		return Convert.ToInt64(span.TotalSeconds).ToString();
	}
	public static long GetTimeStampToInt64(){
		// Same value as GetTimeStamp, returned as a long instead of text.
		TimeSpan span = DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0);
		return Convert.ToInt64(span.TotalSeconds);
	}
	/// <summary>
	/// 距离下一个中午的秒数
	/// </summary>
	public static int GetNextNoonTime(){
		// Measures from local DateTime.Now, so days here are local calendar days. Rounding
		// TotalDays to the nearest whole day picks today's noon in the morning and tomorrow's in
		// the afternoon: at 10:00 on day d, days = d and the result is 7200 seconds; at 14:00
		// TotalDays passes d + 0.5, days = d + 1 and the result is 22 hours, 79200 seconds.
		TimeSpan span = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
		long days = Convert.ToInt64(span.TotalDays);
		// The L suffixes keep the arithmetic in long; in int, days * 86400 would overflow once
		// days passed 24855. The difference itself lies between 0 and 86400, which fits the int
		// cast below.
		long seconds = ((days * 24L + 12L) * 60L * 60L - Convert.ToInt64(span.TotalSeconds)) % 129601L;
		return (int)seconds;
	}
	public static int GetMapIndexFromLevel(int level){
		int mapIndex = 1;
		// From level 111 on, each map holds 25 levels, starting at index 7: 111 and 135 give 7,
		// 136 gives 8.
		if(level > 110){
			mapIndex = (level - 111) / 25 + 7;
		}else{
			// Up to 110, the first map holds levels 1-10 and each later one 20 levels: 10 gives
			// 19/20 + 1 = 1, 11 gives 20/20 + 1 = 2, 31 gives 3, 110 gives 119/20 + 1 = 6.
			mapIndex = (level + 9) / 20 + 1;
		}
		return mapIndex;
	}
	/// <summary>
	/// Returns 1 for true and 0 for false; IntToBool reverses it.
	/// </summary>
	public static int BoolToInt(bool TorF){
		if(TorF){
			return 1;
		}
		return 0;
	}
	/// <summary>
	/// Any nonzero value, negative ones included, reads as true and only 0 is false, so
	/// IntToBool(BoolToInt(b)) always gives back b.
	/// </summary>
	public static bool IntToBool(int n){
		if(n == 0){
			return false;
		}
		return true;
	}
	/// <summary>
	/// 秒数转成 时:分:秒
	/// </summary>
	public static string IntToTimeType_Hour(int time){
		// Zero or negative input keeps this "00:00:00". Otherwise each field is padded to two
		// digits: 3725 gives 3725 / 3600 = 1 hour, 3725 % 3600 / 60 = 2 minutes and 3725 % 60 = 5
		// seconds, i.e. "01:02:05".
		string result = "00:00:00";
		if(time > 0){
			result = string.Empty;
			int hours = time / 3600;
			// Three-digit hours would not fit the two-digit layout, so from 360000 seconds (100
			// hours) on the fixed text "99:99:99" is returned instead.
			if(hours > 99){
				return "99:99:99";
			}
			result += (hours < 10 ? "0" : string.Empty) + hours + ":";
			int minutes = time % 3600 / 60;
			result += (minutes < 10 ? "0" : string.Empty) + minutes + ":";
			int seconds = time % 60;
			result += (seconds < 10 ? "0" : string.Empty) + seconds;
		}
		return result;
	}
	public static void SetItemLayer(GameObject m_item, int y){
		// Only the local z changes, as z = -9 + y: y = 0 gives -9 and y = 3 gives -6, while local
		// x and y stay as they were. A null item is skipped without error.
		if(m_item != null){
			Vector3 pos = m_item.transform.localPosition;
			pos.z = -9 + y;
			m_item.transform.localPosition = pos;
		}
	}
	public static string Chinese2Number(string text){
		string result = string.Empty;
		// Writes each character's code point in decimal, separated by '-': "AB" gives "65-66", and
		// an empty string stays empty, while null text throws at text.Length. Number2Chinese turns
		// such text back into characters.
		for(int i = 0, count = text.Length; i < count; i++){
			int code = char.ConvertToUtf32(text, i);
			// The separator goes before every code except the first, so the text never starts or
			// ends with '-'.
			result = new System.Text.StringBuilder().Append(result).Append(result == string.Empty ? string.Empty : "-").Append(code).ToString();
		}
		return result;
	}
	public static string Number2Chinese(string number){
		string result = string.Empty;
		// Each dash-separated part must be a decimal code point: "65-66" gives "AB". An empty
		// string splits into one empty part, on which int.Parse throws FormatException, as it does
		// on any non-numeric part; ConvertFromUtf32 throws on values that are not valid code
		// points.
		string[] codes = number.Split(new char[]{ '-' });
		foreach(string code in codes){
			int value = int.Parse(code);
			result += char.ConvertFromUtf32(value);
		}
		return result;
	}
	public static int CheckDistanceByIndex(Vector2 centerPos, Vector2 checkPos){
		// Counts a diagonal step as one: the result is the larger of the absolute x and y
		// differences, each cut to an int. From (2,3) to (5,4), dx = 3 and dy = 1, so 3; a
		// difference of 2.7 becomes 2.
		int distance = 0;
		int dx = (int)Mathf.Abs(checkPos.x - centerPos.x);
		int dy = (int)Mathf.Abs(checkPos.y - centerPos.y);
		distance = dx > dy ? dx : dy;
		return distance;
	}

	/// <summary>
	/// From here on the class holds data. These are static fields, not constants, so any code can
	/// reassign them at runtime and every reader sees the change; within M_Functions and its nested
	/// classes only M_AudioName.CleanCookie is readonly, and only gameGoldCostSource, declared
	/// outside the class, uses const.
	/// </summary>
	public static bool IsTestMod = false;
	/// <summary>
	/// 应用post的url
	/// </summary>
	public static string APPURL = "https://play.google.com/store/apps/details?id=YOUR_APP_ID";
	/// <summary>
	/// 屏幕刷新，30最省电，40省电，60最耗电
	/// </summary>
	public static int targetFrameRate = 40;
	/// <summary>
	/// 第一个钱包送钱的关卡
	/// </summary>
	public static int SpecialOfferLevel = 5;
	/// <summary>
	/// 疯狂通关中，爆炸使劲减少的时间
	/// </summary>
	public static int CreazyCrashLoseTime = 2;
	/// <summary>
	///不可见位置，放置ObjecyPool里的
	/// </summary>
	public static Vector2 Pos_Unavailable = new Vector2 (0, 1000);
	/// <summary>
	/// 奖励箱子的个数
	/// </summary>
	public static int BonusBoxCount = 9;
	/// <summary>
	/// 地图中，打开商店状态下，就么点击按钮。
	/// </summary>
	public static bool isShopOpen = false;
	/// <summary>
	/// 界面cd，如果当前时间达到
	/// </summary>
	public static int AdsCDTimeInSeconds = 60 * 60 * 4;
	/// <summary>
	/// 背景音乐当前的轮数，暂时每6轮切换一下音乐
	/// </summary>
	public static int MusicLoopTime = 0;
	/// <summary>
	/// 截屏状态中
	/// </summary>
	public static bool IsScreenshotMod = false;
	// 缓存的游戏存储
	// ====================================================
	/// <summary>
	/// 记录玩家退出时的关卡ID
	/// </summary>
	public static string LastLevel = "March3_LastLevel";
	/// <summary>
	/// 记录玩家退出时的时间
	/// </summary>
	public static string TimeStamp = "March3_TimeStamp";
	/// <summary>
	///记录玩家体力信息
	/// </summary>
	public static string HeartLeft = "March3_HeartLeft";
	public static string HeartUse = "March3_HeartUse";
	/// <summary>
	///记录玩家关卡信息
	/// </summary>
	public static string Level = "March3_Level";
	public static string LevelScore = "March3_Score_Level";
	public static string Timer = "March3_Timer";
	/// <summary>
	/// MapLevel here, and PreLevelInMap and FirstUnlockCollege further down, lack the "March3_"
	/// prefix that the other key strings carry. The field name and the key text are separate, so
	/// renaming a field leaves the key unchanged while editing the text gives a different key.
	/// </summary>
	public static string MapLevel = "MapLevel";

	/// <summary>
	/// 是否开启背景音乐，未用
	/// </summary>
	public static string IsMusicOpen = "March3_IsMusicOpen";
	/// <summary>
	/// 是否开启音效,未用
	/// </summary>
	public static string IsAudioOpen = "March3_IsAudioOpen";
	/// <summary>
	///记录玩家是否进入继续游戏
	/// </summary>
	public static string IsTrunNextLevel = "March3_IsTrunNextLevel";
	/// <summary>
	/// 是否打开新的卡片包
	/// </summary>
	public static string IsOpenNewLevel = "March3_IsOpenNewLevel";
	/// <summary>
	/// 图集Index
	/// </summary>
	public static string MapIndex = "March3_MapIndex";
	/// <summary>
	/// 关卡数，跳过的关卡数用这个设置
	/// </summary>
	public static string PreLevelInMap = "PreLevelInMap";
	/// <summary>
	/// 关卡上锁状态
	/// </summary>
	public static string LevelState = "March3_LevelState";
	/// <summary>
	///玩家金币
	/// </summary>
	public static string PlayerGold = "March3_PlayerGold";
	/// <summary>
	/// 学校是否解锁，未加功能
	/// </summary>
	public static string IsCollegeUnlock = "March3_IsCollegeUnlcok";
	public static string FirstUnlockCollege = "FirstUnlockCollege";
	/// <summary>
	/// 学校窗口是否打开，未用，如果强保存，将来需要修改
	/// </summary>
	public static string IsCollegeOpen = "March3_IsCollegeOpen";
	/// <summary>
	/// 要添加社区解锁的小动画，这个值表示只播放一次。
	/// </summary>
	public static string IsCollegeActive = "March3_IsCollegeActive";
	/// <summary>
	/// 挑战的轮数,转了10次换挑战对象
	/// </summary>
	public static string ChallengeRound = "March3_ChallengeRound";
	/// <summary>
	/// 玩家FacebookID
	/// </summary>
	public static string FBID = "March3_FBID";
	/// <summary>
	/// 玩家姓名
	/// </summary>
	public static string UserName = "March3_UserName";
	/// <summary>
	/// 玩家邮箱，dc没用了
	/// </summary>
	public static string UserMail = "March3_UserMail";
	/// <summary>
	/// 玩家学校
	/// </summary>
	public static string UserCollege = "March3_UserCollege";
	/// <summary>
	/// Holds a name value itself, not a "March3_" key.
	/// </summary>
	public static string DefaultUserName = "Name?";
	/// <summary>
	/// 学校信息，玩家各自的学校信息
	/// </summary>
	public static string WinnerName = "March3_WinnerName";
	/// <summary>
	/// The Winner* keys match WinnerInfo's Name, score, Time, WinnerFBID and College fields;
	/// WinnerImg has no field there.
	/// </summary>
	public static string WinnerScore = "March3_WinnerScore";
	public static string WinnerTime = "March3_WinnerTime";
	public static string WinnerFBID = "March3_WinnerFBID";
	public static string WinnerCollege = "March3_WinnerCollege";
	public static string WinnerImg = "March3_WinnerImg";

	/// <summary>
	/// 道具购物store,0表示还没解锁，1表示已解锁。
	/// </summary>
	public static string Tools_UnclockNum = "March3_Tools_UnclockNum";
	/// <summary>
	/// 玩家拥有的道具信息
	/// </summary>
	public static string Tools_Count = "March3_Tools_Count";

	/// <summary>
	/// 地图共有7块,这是地图块个数。
	/// </summary>
	public static int MaxMapIndex = 7;
	/// <summary>
	/// 玩家最多观看5次广告，再次复活不给奖励，未用
	/// </summary>
	public static int MaxReviveTime = 5;
	/// <summary>
	/// 学校解锁等级，通关此关后，学校解锁
	/// </summary>
	public static int CollegeUnlockLevel = 11;
	/// <summary>
	/// 学校名，数字表示，未用。
	/// </summary>
	public static string[] CollegeName = { "Hepathet", "Duggly", "Kilysicy" };

	/// <summary>
	/// Dc 记录预开始关卡次数
	/// </summary>
	public static string Event_Count_PreStartLevel = "PreStartLevel";
	/// <summary>
	/// Dc 记录开始关卡次数
	/// </summary>
	public static string Event_Count_StartALevel = "StartALevel";
	/// <summary>
	/// Dc 记录加载器开始次数
	/// </summary>
	public static string Event_Count_ClickLevelPack = "ClickLevelPack";
	/// <summary>
	/// Dc 记录交换道具触发次数
	/// </summary>
	public static string Event_Count_Tool_ExchangeItems = "Tool_ExchangeItems";
	/// <summary>
	/// Dc 记录使用飞行工具次数
	/// </summary>
	public static string Event_Count_Tool_FlyBroom = "Tool_FlyBroom";
	/// <summary>
	/// Dc 记录铁锤次数
	/// </summary>
	public static string Event_Count_Tool_Hammer = "Tool_Hammer";
	/// <summary>
	/// Dc 记录插帽次数
	/// </summary>
	public static string Event_Count_Tool_MagicCap = "Tool_MagicCap";
	/// <summary>
	/// Dc 记录重置道具次数
	/// </summary>
	public static string Event_Count_Tool_ResetAllItems = "Tool_ResetAllItems";
	/// <summary>
	///  Dc 记录关卡内触发激励视频次数
	/// </summary>
	public static string Event_Count_Ads_Inlevel = "Ads_Inlevel";
	/// <summary>
	///  Dc 记录关卡内成功播放激励视频次数
	/// </summary>
	public static string Event_Count_Ads_InLevel_Show = "Ads_InLevel_Show";
	/// <summary>
	/// Dc 记录触发七日登陆礼包界面次数
	/// </summary>
	public static string Event_Count_Fabulous_Click = "Fabulous_Click";
	/// <summary>
	/// Dc 记录成功播放七日登陆礼包界面次数
	/// </summary>
	public static string Event_Count_Fabulous_Show = "Fabulous_Show";
	/// <summary>
	/// Dc 记录 Revive界面触发次数
	/// </summary>
	public static string Event_Count_OutOfHeart = "OutOfHeart";
	/// <summary>
	/// Dc 記錄成功开启Revive界面次数
	/// </summary>
	public static string Event_Count_PageRevive_Show = "RevivePage_Show";
	/// <summary>
	/// Dc 記錄使用道具复活次数
	/// </summary>
	public static string Event_Count_Revive_Gold = "Revive_Gold";
	/// <summary>
	/// Dc 記錄播放激励视频复活次数
	/// </summary>
	public static string Event_Count_Revive_Ads = "Revive_Ads";

	/// <summary>
	/// 地图块名字,BOSS关
	/// </summary>
	public static string DragonEggs = "Dragon Eggs";
	/// <summary>
	/// 地图块名字,BOSS关
	/// </summary>
	public static string PosionMixingLesson = "Posion Mixing Lesson";
	public static string LuxMagicSchool = "Lux Magic School";

	/// <summary>
	/// 地图块名字,小关
	/// </summary>
	public static string SchoolCeremony = "School Ceremony";
	public static string ChristmasParty = "Christmas Party";
	public static string ForbiddenForest = "Forbidden Forest";
	public static string PrankToyShop = "Prank Toy Shop";
	/// <summary>
	/// 地图块名字,最后一块
	/// </summary>
	public static string FinalMagicQuiz = "Final Magic Quiz";
	/// <summary>
	/// 锁住已解锁图集对应的序号
	/// </summary>
	public static string LockMap = "March3_LockMap";
	//最后一关，让某人解锁
	public static string HelperInLevel = "March3_HelperInLevel";

	//IAP ID
	//==============================================
	//充值购买金币
	public static string Gold_100 = "c100";
	/// <summary>
	/// Each coin product ID carries the amount in its field name, and the
	/// DCEventID_PushButton_Gold* and DCEventID_Purchase_Gold* strings further down use the same
	/// amounts.
	/// </summary>
	public static string Gold_550 = "c550";
	public static string Gold_1200 = "c1200";
	public static string Gold_2650 = "c2650";
	public static string Gold_6800 = "c6800";

	//特殊大礼包ID
	public static string Pack_SpecialOffer = "pack001";
	/// <summary>
	/// Pack_5 through Pack_50 map in order to the letters a to e, and the pack PushButton and
	/// Purchase event strings end in the same letters.
	/// </summary>
	public static string Pack_5 = "packa";
	public static string Pack_10 = "packb";
	public static string Pack_15 = "packc";
	public static string Pack_25 = "packd";
	public static string Pack_50 = "packe";
	public static string NoAds = "noads";

	/// <summary>
	/// 体力以5分钟为单位恢复
	/// </summary>
	public static string IAB_HeartSpeed = "heartspeed";
	/// <summary>
	/// 免两小时体力扣减
	/// </summary>
	public static string IAB_HeartFree2Hour = "heart2hour";
	/// <summary>
	/// 免1星期体力扣减。
	/// </summary>
	public static string IAB_HeartFree1Week = "heart1week";
	/// <summary>
	/// 开放更换挑战对象
	/// </summary>
	public static string IAB_ChangeCamp = "changecamp";


	//音效audio
	//==============================================
	public static string Star_Shining_in = "shengli_tanchuang_ruchang";
	public static string Star_Shining_loop = "shengli_tanchuang_xunhuan";
	public static string Star_Shining_in_map = "XX_RC";
	public static string Star_Shining_loop_map = "XX_XH";

	/// <summary>
	/// The N and P boss sets hold the same names except for the "_W" part in each N name; a single
	/// Level_BOSS_unlock serves both.
	/// </summary>
	public static string Level_BOSS_N_in = "bossGQ_W_ruchang";
	public static string Level_BOSS_N_loop = "bossGQ_W_xunhuan";
	public static string Level_BOSS_N_out = "bossGQ_W_tuichang";
	
	public static string Level_BOSS_P_in = "bossGQ_ruchang";
	public static string Level_BOSS_P_loop = "bossGQ_xunhuan";
	public static string Level_BOSS_P_out = "bossGQ_tuichang";

	public static string Level_BOSS_unlock = "bossGQ_jiesuo";
	
	/// <summary>
	/// Normal-level N and P names are identical for loop and out, so those fields name the same
	/// asset; there is no Level_Normal_N_in.
	/// </summary>
	public static string Level_Normal_N_loop = "putongGQ_xunhuan";
	public static string Level_Normal_N_out = "putongGQ_tuichang";
	
	public static string Level_Normal_P_in = "putongGQ_ruchang";
	public static string Level_Normal_P_loop = "putongGQ_xunhuan";
	public static string Level_Normal_P_out = "putongGQ_tuichang";


	public static string Level_Normal_unlock = "putongGQ_jiesuo";

	public static string Level_Player_loop = "kapian_xunhuan";
	public static string Level_Player_move = "kapian_yidong";

	/// <summary>
	/// The three mirror launch names differ only in their trailing digit, 1 to 3 for top, middle
	/// and bottom.
	/// </summary>
	public static string Tool_Mirror_Launch_Top = "jingzi_shifa1";
	public static string Tool_Mirror_Launch_Middle = "jingzi_shifa2";
	public static string Tool_Mirror_Launch_Bottom = "jingzi_shifa3";
	/// <summary>
	/// Every tool set follows one suffix scheme on its own prefix: Supply ends in "_lan_JS",
	/// Loop_Active in "_huang_XZ_XH", Loop_Normal in "_huang_XH" and Loop_Empty in "_lan_XH"; the
	/// launch and hand move names have their own forms.
	/// </summary>
	public static string Tool_Mirror_Supply = "jingzi_lan_JS";
	public static string Tool_Mirror_Loop_Active = "jingzi_huang_XZ_XH";
	public static string Tool_Mirror_Loop_Normal = "jingzi_huang_XH";
	public static string Tool_Mirror_Loop_Empty = "jingzi_lan_XH";
	/// <summary>
	/// Each tool's guide name is the shared prefix "huang_XZ_XH2_" followed by that tool's own
	/// prefix, here and in the Hand, FlyBroom, MagicCap and Hammer sets below.
	/// </summary>
	public static string Tool_Mirror_Loop_Guide = "huang_XZ_XH2_jingzi";

	public static string Tool_Hand_Launch_In = "shou_RC";
	public static string Tool_Hand_Launch_Loop = "shou_XH";
	public static string Tool_Hand_Move_In = "shou_Z_RC";
	public static string Tool_Hand_Move_Loop = "shou_Z_XH";
	public static string Tool_Hand_Move_Out = "shou_Z_TC";
	public static string Tool_Hand_Supply = "shou_lan_JS";
	public static string Tool_Hand_Loop_Active = "shou_huang_XZ_XH";
	public static string Tool_Hand_Loop_Normal = "shou_huang_XH";
	public static string Tool_Hand_Loop_Empty = "shou_lan_XH";
	public static string Tool_Hand_Loop_Guide = "huang_XZ_XH2_shou";

	public static	string Tool_FlyBroom_Launch = "shaoba_shifa";
	public static	string Tool_FlyBroom_Supply = "shaoba_lan_JS";
	public static	string Tool_FlyBroom_Loop_Active = "shaoba_huang_XZ_XH";
	public static	string Tool_FlyBroom_Loop_Normal = "shaoba_huang_XH";
	public static	string Tool_FlyBroom_Loop_Empty = "shaoba_lan_XH";
	public static	string Tool_FlyBroom_Loop_Guide = "huang_XZ_XH2_shaoba";

	public static	string Tool_MagicCap_Launch_In = "maozi_shifa_RC";
	public static	string Tool_MagicCap_Launch_Out = "maozi_shifa_TC";
	public static	string Tool_MagicCap_Launch_Loop = "maozi_shifa_XH";
	public static	string Tool_MagicCap_Supply = "maozi_lan_JS";
	public static	string Tool_MagicCap_Loop_Active = "maozi_huang_XZ_XH";
	public static	string Tool_MagicCap_Loop_Normal = "maozi_huang_XH";
	public static	string Tool_MagicCap_Loop_Empty = "maozi_lan_XH";
	public static	string Tool_MagicCap_Loop_Guide = "huang_XZ_XH2_maozi";

	public static	string Tool_Hammer_Launch = "chuizi_shifa";
	public static	string Tool_Hammer_Supply = "chuizi_lan_JS";
	public static	string Tool_Hammer_Loop_Active = "chuizi_huang_XZ_XH";
	public static	string Tool_Hammer_Loop_Normal = "chuizi_huang_XH";
	public static	string Tool_Hammer_Loop_Guide = "huang_XZ_XH2_chuizi";
	public static	string Tool_Hammer_Loop_Empty = "chuizi_lan_XH";

	public static string AskForLive = "AskForLive";
	public static string ReciveLive = "ReciveLive";
	public static string AskForLevel = "AskForLevel";
	public static string ReciveLevel = "ReciveLevel";

	/// <summary>
	/// 信息推送
	/// </summary>
	public static string MessageCount = "March3_MessageCount";

	//Facebook
	/// <summary>
	/// 与FB交互成功关键词
	/// </summary>
	public static string Success = "SUCCESS";

	/// <summary>
	/// 提示连接Facebook
	/// </summary>
	public static string Text_ConnectFacebook = "Connect to Facebook to play with friends";
	/// <summary>
	/// 提示通关第10关解锁学校
	/// </summary>
	public static string Text_UnlockCollege = "Pass Level 10 to Unlock College";
	/// <summary>
	/// 提示连接Facebook加入学校
	/// </summary>
	public static string Text_ConnectFacebookToJoinCollege = "Connect to Facebook to join college";
	/// <summary>
	/// 提示加入学校，将来要加进来选择学校的提示。。。
	/// </summary>
	public static string Text_JoinCollege = string.Empty;
	/// <summary>
	/// 提示去挑战成员
	/// </summary>
	public static string Text_Challenge = "Challenge him/her by a higher score";
	/// <summary>
	/// 第二版添加的新提示
	/// </summary>
	public static string Text_Guide_CollegeSkill1 = "Challenge him/her by a higher score";
	/// <summary>
	/// Both guide texts repeat Text_Challenge word for word.
	/// </summary>
	public static string Text_Guide_CollegeSkill2 = "Challenge him/her by a higher score";

	public static string GuideType_Level = "Guide_Level";

	/// <summary>
	/// 记录广告视频ID
	/// </summary>
	public static string Ads_LevelFailed = "YOUR_AD_UNIT_ID_LEVEL_FAILED";
	public static string Ads_LevelSuccess = "YOUR_AD_UNIT_ID_LEVEL_SUCCESS";
	public static string Ads_ToolsReward = "YOUR_AD_UNIT_ID_TOOLS_REWARD";
	public static string Ads_PlayGame = "YOUR_AD_UNIT_ID_PLAY_GAME";
	public static string Ads_Challenge = "YOUR_AD_UNIT_ID_CHALLENGE";
	public static string Ads_QuitGame = "YOUR_AD_UNIT_ID_QUIT_GAME";

	//玩法提示
	public static string Loading_GuideText_0 = "Bless 5 target runes more quantities randomly";
	/// <summary>
	/// The guide texts here and the Loading_Skin names below are both numbered 0 to 11, plus a
	/// default entry.
	/// </summary>
	public static string Loading_GuideText_1 = "Change 3 other runes to target runes";
	public static string Loading_GuideText_2 = "Change a normal rune to a bat";
	public static string Loading_GuideText_3 = "Change a normal rune to a beam rune";
	public static string Loading_GuideText_4 = "Hint the hidden sun location";
	public static string Loading_GuideText_5 = "Break 3 ices";
	public static string Loading_GuideText_6 = "Break 2 rocks";
	public static string Loading_GuideText_7 = "Hit 2 books";
	public static string Loading_GuideText_8 = "Hit 2 Chrismas Gifts";
	public static string Loading_GuideText_9 = "Untie two runes";
	public static string Loading_GuideText_10 = "Clear 3 scorched earth";
	public static string Loading_GuideText_11 = "Crack 2 eggs randomly";
	public static string Loading_GuideText_default = "Bats Aim at the Target Directly";

	//加载器
	public static string Loading_Skin_0 = "jia";
	public static string Loading_Skin_1 = "yuanjian";
	public static string Loading_Skin_2 = "bianfu";
	public static string Loading_Skin_3 = "shu";
	public static string Loading_Skin_4 = "bing";
	/// <summary>
	/// Loading_Skin_4, _5 and _10 hold the same string.
	/// </summary>
	public static string Loading_Skin_5 = "bing";
	public static string Loading_Skin_6 = "shitou";
	public static string Loading_Skin_7 = "gunzi";
	public static string Loading_Skin_8 = "hezi";
	public static string Loading_Skin_9 = "shengzi";
	public static string Loading_Skin_10 = "bing";
	public static string Loading_Skin_11 = "dan";
	public static string Loading_Skin_default = "bianfu2";

	public static int RandomLoading = 100;

	/// <summary>
	/// 记录原因。
	/// </summary>
	public static string DCCoin_Add_Purchase = "Purchase";
	/// <summary>
	/// 用户点击金币购买按钮
	/// </summary>
	public static string DCEventID_PushButton_Gold100 = "PushButton_Gold_100";
	/// <summary>
	/// These event names use the same amounts as the Gold_* product IDs, with a "PushButton_Gold_"
	/// prefix; the Purchase_Gold_ set below mirrors them.
	/// </summary>
	public static string DCEventID_PushButton_Gold550 = "PushButton_Gold_550";
	public static string DCEventID_PushButton_Gold1200 = "PushButton_Gold_1200";
	public static string DCEventID_PushButton_Gold2650 = "PushButton_Gold_2650";
	public static string DCEventID_PushButton_Gold6800 = "PushButton_Gold_6800";
	/// <summary>
	/// 用户購買大禮包時候誘發
	/// </summary>
	public static string DCEventID_PushButton_SpecialOffer = "PushButton_Pack001";
	/// <summary>
	/// Pack event suffixes repeat the pack product IDs with a capital P: Pack001, then Packa to
	/// Packe.
	/// </summary>
	public static string DCEventID_PushButton_Pack_5 = "PushButton_Packa";
	public static string DCEventID_PushButton_Pack_10 = "PushButton_Packb";
	public static string DCEventID_PushButton_Pack_15 = "PushButton_Packc";
	public static string DCEventID_PushButton_Pack_25 = "PushButton_Packd";
	public static string DCEventID_PushButton_Pack_50 = "PushButton_Packe";
	public static string DCEventID_PushButton_NoAds = "PushButton_NoAds";
	
	/// <summary>
	///  用户购买金币成功
	/// </summary>
	public static string DCEventID_Purchase_Gold100 = "Purchase_Gold_100";
	public static string DCEventID_Purchase_Gold550 = "Purchase_Gold_550";
	public static string DCEventID_Purchase_Gold1200 = "Purchase_Gold_1200";
	public static string DCEventID_Purchase_Gold2650 = "Purchase_Gold_2650";
	public static string DCEventID_Purchase_Gold6800 = "Purchase_Gold_6800";
	/// <summary>
	///  用户购买大礼包成功
	/// </summary>
	public static string DCEventID_Purchase_SpecialOffer = "Purchase_Pack001";
	/// <summary>
	/// Purchase pack events use the same suffixes as the PushButton pack events above.
	/// </summary>
	public static string DCEventID_Purchase_Pack_5 = "Purchase_Packa";
	public static string DCEventID_Purchase_Pack_10 = "Purchase_Packb";
	public static string DCEventID_Purchase_Pack_15 = "Purchase_Packc";
	public static string DCEventID_Purchase_Pack_25 = "Purchase_Packd";
	public static string DCEventID_Purchase_Pack_50 = "Purchase_Packe";
	public static string DCEventID_Purchase_NoAds = "Purchase_NoAds";
	/// <summary>
	/// 体力已满点击观写广告获取
	/// </summary>
	public static string DCEventID_PushButton_Shop_GoldAds = "PushButton_Shop_GoldAds";
	public static string DCEventID_PushButton_AddHeartAds = "PushButton_AddHeartAds";
	public static string DCEventID_PushButton_AddHeartFriends = "PushButton_AddHeartFriends";
	public static string DCEventID_PushButton_AdsInLevel = "PushButton_AdsInLevel";
	public static string DCEventID_PushButton_PackInMap = "PushButton_PackInMap";
	public static string DCEventID_PushButton_PreItem = "PushButton_PreItem";
	public static string DCEventID_PushButton_ToolUse = "PushButton_ToolUse";
	public static string DCEventID_GoldUse = "GoldUse";
	//用户通过关卡
	public static string DCEventID_LevelPass = "LevelPass";
	/// <summary>
	///  老虎机启动
	/// </summary>
	public static string DCEventID_OpenTurnTable = "Open Spin Table";
	/// <summary>
	/// 老虎机奖励
	/// </summary>
	public static string DCEventID_SpinReward = "Spin Reward";
	//打开商店金币界面事件
	public static string DCEventID_OpenShop_Gold = "Shop_Gold";
	//打开商店大礼包界面事件
	public static string DCEventID_OpenShop_Pack = "Shop_Pack";
	//弹出更新app提示窗口提示用户更新
	public static string DCEventID_PushButton_Update = "PushButton_Update";

	//满级礼包弹出坐标
	//=======================================================

	public static Vector2 Pack_Level_6 = new Vector2 (370f, -605f);
	public static Vector2 Pack_Level_13 = new Vector2 (-185f, -678f);
	public static Vector2 Pack_Level_21 = new Vector2 (-17f, 109f);
	public static Vector2 Pack_Level_29 = new Vector2 (1264f, -675f);
	public static Vector2 Pack_Level_35 = new Vector2 (-574f, -296f);
	public static Vector2 Pack_Level_49 = new Vector2 (1434f, -310f);
	public static Vector2 Pack_Level_69 = new Vector2 (1099f, -683f);
	public static Vector2 Pack_Level_89 = new Vector2 (-871f, -49f);
	public static Vector2 Pack_Level_109 = new Vector2 (1410f, -177f);
	//抛射物名字
	//======================================
	public static class  AniamtionAction{
		public static string baozha_5 = "5_baozha";
		public static string xunhuan_5 = "5_xunhuan";
		public static string baozha_xunhuan_5 = "5_baozha_xunhuan";
		public static string putong_xunhuan_5 = "5_putong_xunhuan";
		/// <summary>
		/// lighting_5 and harvestLightning hold the same string, so both fields name one animation.
		/// </summary>
		public static string lighting_5 = "jiesuan_shandian";
		
		public static string baozha_L = "L_baozha";
		public static string xunhuan_L = "L_xunhuan";
		
		public static string baozha_lie = "lie_baozha";
		public static string xunhuan_lie = "lie_xunhuan";
		
		public static string bless = "zhufu_ruchang";
		public static string harvestLightning = "jiesuan_shandian";
		
		public static string Boss_AddBlood = "BOSS_JX";
		public static string Boss_LossBlood = "BOSS_KX";

		public static string CollegeSkill_ButtonClick = "JN_DJ";

		public static string CollegeSkill_Launch = "JN_JC";
		public static string CollegeSkill_ShootItem = "JN_TH";
		public static string CollegeSkill_FindKey = "JN_YS";

		public static string progressBarBubble = "JDT_PP";




	}
	//============================
	/// <summary>
	/// 好友数据
	/// </summary>
	public class FriendLevelScore{
		/// <summary>
		/// A new instance starts with empty FBID and Name rather than null, Level and rank at 1,
		/// Score at 0 and no head image until one is assigned.
		/// </summary>
		public System.String FBID = string.Empty;
		public UnityEngine.Sprite m_HeadImg;
		public System.String Name = string.Empty;
		public System.Int32 Level =1;
		public System.Int32 Score;
		public System.Int32 rank = 1;
	}



	/// <summary>
	/// Nested and static, so sounds are reached as M_Functions.M_AudioName.Combo and so on.
	/// </summary>
	public static class M_AudioName{		
		public static string Hint5 = "Hint_5";
		public static string LevelFail = "Fail";//关卡失败音效
		
		public static string BearAppear = "BearAppear";
		public static string VoiceBearFind = "Voice_Bear_Find";
		public static string Voice_Skill_Launch = "Voice_Skill_Launch";
		public static string Voice_Skill_Show = "Voice_Skill_Show";
		public static string Voice_Skill_Collect = "Voice_Skill_Collect";
		public static string Voice_Lose = "Voice_Lose";
		
		public static string Voice_Egg1 = "Voice_Egg1";
		public static string Voice_Egg2 = "Voice_Egg2";
		
		public static string Voice_Bird_Fly = "Voice_Bird_Fly";
		
		//EventButton
		//=========================================
		//炸弹图标变换
		public static string BombPowerChange= "Bomb_Change";
		//炸弹强度图标切换
		public static string Big_Bomb = "big_bomb";//大爆炸
		
		//UI通用音效
		//=========================================
		/// <summary>
		/// 按钮点击音效
		/// </summary>
		public static string UI_PushButton = "UI_PushButton";	

		public static readonly string CleanCookie =  "CleanCookie";
		public static string CleanIce = "CleanIce";
		public static string CleanStone = "CleanStone";
		public static string CleanRope= "CleanRope";
		
		public static string LightStar= "LightStar";
		public static string ExchangeFail = "ExchangeFail";
		public static string HarvestLightning = "HarvestLightning";
		
		public static string BatFly = "BatFly";
		public static string CollectItem = "CollectItem";
		public static string CollectBlessItem = "CollectBlessItem";
		public static string CollectPCItem = "CollectPCItem";

		public static string Boss_In = "BOSS_In";
		public static string Boss_Hurt = "BOSS_Hurt";
		public static string Boss_Skill = "BOSS_Skill";
		public static string Boss_Die = "BOSS_Die";



		public static string MultyItemCreate = "MultyItemCreate";
		public static string Combo = "combo";
		
		/// <summary>
		/// All four level voice fields hold "Voice_LevelNormal", so boss, normal, special and key
		/// levels all name the same sound.
		/// </summary>
		public static string Voice_LevelBoss = "Voice_LevelNormal";
		public static string Voice_LevelNormal = "Voice_LevelNormal";
		public static string Voice_LevelSpecial = "Voice_LevelNormal";
		public static string Voice_LevelKey = "Voice_LevelNormal";

		public static string Voice_VictoryTag = "Voice_VictoryTag";
		public static string Voice_Judge = "Voice_Judge";
		
		public static string ItemDrop = "ItemDrop";
		public static string ResetMap = "ResetMap";
		
		public static string Explosion_Five = "Explosion_Five";
		public static string Explosion_Five_ER = "Explosion_Five_ER";
		public static string Explosion_Four = "Explosion_Four";
		public static string Explosion_Cross = "Explosion_Cross";
		
		public static string MultyItemCreate_Five = "MultyItemCreate_Five";
		public static string MultyItemCreate_Four = "MultyItemCreate_Four";
		public static string MultyItemCreate_Cross = "MultyItemCreate_Cross";
		public static string MultyItemCreate_Square = "MultyItemCreate_Square";

		public static string FoundSun = "FoundSun";
		public static string HarvestBoom = "HarvestBoom";

		public static string SpecialItemDrop_Start = "SpecialItemDrop_Start";	
		public static string SpecialItemDrop_End = "SpecialItemDrop_End";	

	}


	/// <summary>
	/// Unlike FriendLevelScore, nothing here has an initializer, so Name, WinnerFBID and Time start
	/// null and score at 0; Time is kept as text.
	/// </summary>
	public class WinnerInfo{
		public string Name;
		public int score;
		public string WinnerFBID;
		public string Time;
		public M_CollegeName College;
	}
	/// <summary>
	/// A new instance is usable without setup: centered at the origin, Power and time 1, range 2
	/// and no scaling.
	/// </summary>
	public class MoveTerm{
		public Vector2 CenterPos = Vector2.zero;
		public float Power = 1;
		public float time = 1;
		public int range = 2;
		public bool isScale =false;
	}
	public class MapLevelData{
		public string MapName;
		public M_FightMaps MapIndex;
		public int LevelIndex;
		public Vector2 LevelPos;
	}
	
	/// <summary>
	/// NeedCount and OwnCount both start at 0, and ImageRotation starts as Quaternion.identity,
	/// meaning no rotation until it is set.
	/// </summary>
	public class LevelTarget{
		public int NeedCount;
		public int OwnCount;
		public Sprite m_TargetSprite;
		public Quaternion ImageRotation = Quaternion.identity;
	}

}
/// <summary>
/// Declared outside M_Functions, so it is used by its own name. The Collections field shares its
/// name with its type, which C# allows; defaults are Collections.Item_Bless, NeedCount 10 and
/// PrivateParameter 1, while Index has no initializer.
/// </summary>
public class M_CollegeSkill{
	public Collections Collections = Collections.Item_Bless;
	public M_CollegeSkillIndex Index;
	public int NeedCount = 10;
	public int PrivateParameter = 1;//给巨蛇用
}
/// <summary>
/// No initializers: both flags start false and both strings null.
/// </summary>
public class M_MapUnlockHelperInfo{
	public bool isGetHelp;
	public bool isBought;
	public string HelperFBID;
	public string HelperName;
}
public class M_GuideInfo{
	public Vector2 WindowPos=new Vector2(7.5f,11.5f);
	public Vector2 WindowScale=new Vector2(3f,3.6f);
	public string GuideText=string.Empty;
	
	public int HeroPos;
	public int FingerMod;//放第0格？
	/// <summary>
	/// FingerStartPos and FingerStopPos share the default (7.5, 11), so the finger path has zero
	/// length unless one of them is set.
	/// </summary>
	public Vector2 FingerStartPos=new Vector2(7.5f,11f);
	public Vector2 FingerStopPos=new Vector2(7.5f,11f);
	
	public int EndMod;//0无，1退出
}

/// <summary>
/// 游戏中钱的来源和用途专用
/// </summary>
public class gameGoldCostSource{
	/// <summary>
	/// Members are const, so their strings are compiled into each caller. The five Tool_* values
	/// equal the Event_Count_Tool_* strings in M_Functions character for character.
	/// </summary>
	public const string Heart = "Heart";
	public const string Revive = "Revive";
	public const string Tool_ExchangeItems = "Tool_ExchangeItems";
	public const string Tool_FlyBroom = "Tool_FlyBroom";
	public const string Tool_Hammer = "Tool_Hammer";
	public const string Tool_MagicCap = "Tool_MagicCap";
	public const string Tool_ResetAllItems = "Tool_ResetAllItems";
}
