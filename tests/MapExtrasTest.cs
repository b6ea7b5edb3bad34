// The map's extras: progress after a win (marker, joker gifts, lock cloud), the timed gold pack, the daily bonus, the
// lucky turntable, pre-level items, the rate-us popup and the head's message button; then the rules they rest on.
using System;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MapExtrasTest : GameTest
	{
		/// <summary>
		/// Whole days since the Unix epoch, the unit TurnRewardTime is saved in: a timestamp of
		/// 172800 s gives day 2.
		/// </summary>
		static long Today => M_Functions.GetTimeStampToInt64() / 86400;

		/// <summary>A saved state at the last level reached, the day's bonus already claimed, and the lines given.</summary>
		void Saved(int lastLevel, params string[] lines) => System.IO.File.WriteAllLines(PrefsFile, new[] { "int\tMarch3_LastLevel\t" + lastLevel,
			"int\tMapLevel\t" + lastLevel, "int\tMarch3_PlayerGold\t200", "int\tifIsThePlayerFirstPlay\t0", "int\tTurnRewardTime\t" + Today }.Concat(lines));

		/// <summary>In one of the small levels (G G Y G on the bottom row): the swap that wins, then a button of the victory popup.</summary>
		static void WinHere(string button)
		{
			// The item at column 2, row 0 is the Y of G G Y G. Dragging it to (-160, -640), the
			// centre of cell (3, 0), lines up three greens.
			Session.Press(Session.PathOf(M_GamePlay.Instance.ItemPool[2, 0]) + "/Item");
			Session.Drag(-160, -640);
			Session.Release();
			Session.Wait(13);
			// The victory popup must be up before this click, which is why the wait after the swap
			// is long.
			Session.Click("PopupCanvas_Victory(Clone)/Scaler/Scaler/" + button);
			Session.Wait(8);
			Assert.Equal("MapSence", Application.loadedLevelName);
		}

		const string Bonus = "PopupBonus(Clone)/Scaler/Scaler/", Table = "TurnTable/Scaler/Scaler/", Reward = "PopupReward(Clone)/Scaler/Scaler/";

		[Theory]
		[InlineData(4, 200, false, false)]    // the joker jumps on to the gold level
		[InlineData(5, 300, false, false)]    // _giftGoldLevel: the joker throws 100 gold
		[InlineData(7, 200, true, false)]     // _spOfferLevel: the joker opens the special offer
		[InlineData(30, 200, false, true)]    // a lock cloud lifts: the next 30 levels show
		public void ProgressAfterAWin(int level, int gold, bool offer, bool lift)
		{
			Saved(level);
			ToMap();
			// level 4's popup shows its first gift before its buttons
			Session.Click(LevelButton(level));
			Session.Wait(2);
			Session.Click(Popup + "/Play");
			Session.Wait(9);
			WinHere("Button_Next");
			Session.Wait(5);
			// While the special offer is open, the level popup stays shut. The offer is closed
			// before the map is checked.
			if (offer)
			{
				Assert.NotNull(UnityEngine.Object.FindObjectOfType<SpecialOfferManager>());
				Assert.Null(Session.Find(Popup));
				Session.Click("SpecialOffer(Clone)/Scaler/Scaler/Button_Close");
				Session.Wait(2);
			}

			Assert.Equal((level + 1).ToString(), Prefs("March3_LastLevel"));
			Assert.Equal(gold.ToString(), Prefs("March3_PlayerGold"));
			// The head's gold text must agree with the saved gold, not only the prefs.
			Assert.Equal(gold.ToString(), Session.Text("UIHead/Scaler/Head/Golds/Gold_Text"));
			Assert.NotNull(Session.Find(LevelButton(level + 1) + "/Step"));
			Assert.Null(Session.Find(LevelButton(level + 1) + "/Lock"));
			Assert.Equal((level + 1).ToString(), Session.Text(LevelButton(level + 1) + "/MapId"));
			Assert.Equal("Level " + (level + 1), Session.Text(Popup + "/LevelInfo/Text_Level"));
			// Level 31 lies beyond level 30's cloud, so its button exists only once the cloud has
			// lifted.
			Assert.Equal(lift, UnityEngine.Object.FindObjectsOfType<Map_BtnLevel>().Any(b => b.rwIndex == 31));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void GoldPackOnALevelAhead()
		{
			// saved a quarter of an hour ago, on the first visit at level 27: the pack waits on level 28
			Saved(27, "int\tGoldPackLevel\t28", "string\tGoldPackStartTime\t" + (M_Functions.GetTimeStampToInt64() - 700));
			ToMap();
			// The pack's hour less the 700 s already gone leaves 2900 s, so the timer reads 48:20
			// or a little less.
			Assert.StartsWith("48:", Session.Text(LevelButton(28) + "/m_GoldPack/m_Timer"));

			PlayLevel(27);
			WinHere("Button_Close");
			Session.Wait(3);
			int gold = int.Parse(Prefs("March3_PlayerGold"));
			// The pack adds between 30 and 48 gold to the 200 saved.
			Assert.InRange(gold, 230, 248);
			Assert.Equal(gold.ToString(), Session.Text("UIHead/Scaler/Head/Golds/Gold_Text"));
			// the day's second pack waits on the next level ahead, for an hour
			Assert.Equal("1", Prefs("TodaysGoldPackTimes"));
			Assert.Equal("30", Prefs("GoldPackLevel"));
			// A fresh hour. 59:xx allows for the seconds passed before the read.
			Assert.Matches("^(60:00|59:[0-5][0-9])$", Session.Text(LevelButton(30) + "/m_GoldPack/m_Timer"));
		}

		[Fact]
		public void DailyBonusOnceADay()
		{
			// Claimed yesterday with DailyBonusID 1, so today is day 2 and the bonus opens.
			Saved(4, "int\tTurnRewardTime\t" + (Today - 1), "int\tDailyBonusID\t1");
			ToMap();
			Session.Wait(3);
			Assert.Equal("Day 1", Session.Text("DailyBonus(Clone)/Scaler/Scaler/Day1/Text"));
			Assert.Equal("Today", Session.Text("DailyBonus(Clone)/Scaler/Scaler/Day2/Text"));
			string kind = Session.Find(Bonus + "Bonus1/Icon").GetComponent<UnityEngine.UI.Image>().sprite.name;
			// The count text's first character is dropped before parsing.
			int count = int.Parse(Session.Text(Bonus + "Bonus1/Number").Substring(1));

			Session.Click(Bonus + "Claim");
			// A gold bonus adds its count to the 200 saved. Any other sprite name must be an
			// M_Tool_Type name, or Enum.Parse throws.
			if (kind == "Gold") Assert.Equal((200 + count).ToString(), Prefs("March3_PlayerGold"));
			else Assert.Equal("3", Prefs(M_Functions.Tools_Count + (int)Enum.Parse<M_Tool_Type>(kind)));
			Assert.Equal("2", Prefs("DailyBonusID"));
			Assert.Equal(Today.ToString(), Prefs("TurnRewardTime"));
			Session.Wait(2);
			Assert.Null(Session.Find("DailyBonus(Clone)"));

			// Entering the map again on the same day must not bring the bonus back.
			ToMap();
			Session.Wait(3);
			Assert.Null(Session.Find("DailyBonus(Clone)"));
		}

		[Fact]
		public void LuckyTurntable()
		{
			Saved(4, "int\tTurnRewardTime\t" + (Today - 1));
			ToMap();
			Session.Wait(3);
			// On this new day the daily bonus opens. It is claimed first, and the gold is read
			// after it.
			Session.Click(Bonus + "Claim");
			Session.Wait(2);
			int gold = int.Parse(Prefs("March3_PlayerGold"));
			// The turntable is opened by activating it, not through a map button.
			Session.Call("TurnTable", "SetActive", "true");
			Session.Wait(1);
			Assert.NotNull(Session.Find(Table + "RewardTable/Button/Text_Free"));
			Assert.Equal(8, UnityEngine.Object.FindObjectsOfType<TableManager>().Length);

			Session.Click(Table + "RewardTable/Button");
			Session.Wait(5);
			Assert.Contains(Session.Text(Reward + "Background_Level/Rewards/Text"), new[] { "x1", "x3", "x50", "x150" });
			// No video ad is ready, so the ad button only brings up the not-ready popup.
			Session.Click(Reward + "Background_Level/Open_Ads");
			Assert.NotNull(Session.Find("VideoNotReady(Clone)"));
			// Taken just before Open, so the claim's writes are all that differ.
			var before = PrefsNow();
			Session.Click(Reward + "Background_Level/Open");
			Assert.NotNull(Session.Find(Reward + "Background_Level/Text_Claimed"));
			Assert.Contains(PlayerPrefs.All, RewardSince(before));
			// Read again after the claim, since the reward may itself be gold.
			gold = int.Parse(Prefs("March3_PlayerGold"));
			// After the free spin the next one costs 20, the step after 0 in SpinPriceSteps.
			Assert.Equal("x20", Session.Text(Table + "RewardTable/Button/Image_Gold/Text_Gold"));
			Session.Click(Reward + "Button_Close");
			Session.Wait(2);

			Session.Click(Table + "RewardTable/Button");
			// The 20 is taken at the click, before the spin ends.
			Assert.Equal((gold - 20).ToString(), Prefs("March3_PlayerGold"));
			Session.Wait(5);
			Assert.NotNull(Session.Find(Reward + "Background_Level/Open"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void PreLevelItems()
		{
			Saved(6);
			ToMap();
			Session.Call("GetMorePreItem", "SetActive", "true");
			Session.Wait(1);
			Session.Click("GetMorePreItem/Scaler/Scaler/Background_Level/Buy");
			// Buying costs 190 of the 200 saved gold and gives five of the first pre-level item.
			Assert.Equal("10", Prefs("March3_PlayerGold"));
			Assert.Equal("5", Prefs("March3_PreItem1"));
			Session.Wait(2);

			// the level popup's gift chest: its ad is not ready, the gift opens all the same
			Session.Click(LevelButton(6));
			Session.Wait(2);
			Session.Click(Popup + "/Gift");
			Session.Wait(2);
			// Only PreItem1 and PreItem2 exist. A slot without a gift is null and left out.
			string[] gifts = Enumerable.Range(1, 2).Select(i => Session.Find("PopupCanvas(Clone)/PreItems/PreItem" + i))
				.Where(g => g != null).Select(g => g.GetComponent<UnityEngine.UI.Image>().sprite.name).ToArray();
			Assert.NotEmpty(gifts);
			Session.Click(Popup + "/Play");
			Session.Wait(9);
			Session.Wait(3);
			M_GamePlay game = M_GamePlay.Instance;
			// Each gift puts one special item on the 9×9 board, walked with k % 9 as column and k
			// / 9 as row.
			Assert.Equal(gifts.Length, Enumerable.Range(0, 81).Count(k => game.ItemPool[k % 9, k / 9]?.GetComponent<ItemManager>().ItemType is
				M_ItemType.FourMarch_Column or M_ItemType.CrossMarch or M_ItemType.FiveMarch));
			// The sprite name from its eighth character on is an index, and the pref key is one
			// higher: "0" there reads March3_PreItem1.
			foreach (string g in gifts) Assert.Equal("1", Prefs("March3_PreItem" + (int.Parse(g.Substring(7)) + 1)));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void RateUsAfterFiveWins()
		{
			// the day's gold packs are used up
			Saved(32, "int\tTodaysGoldPackTimes\t0", "string\tGoldPackStartTime\t" + M_Functions.GetTimeStampToInt64());
			ToMap();
			PlayLevel(32);
			WinHere("Button_Next");
			// With the win at 32, these four make five wins and level 37 is reached.
			for (int n = 33; n <= 36; n++)
			{
				Session.Wait(4);
				// Rate-us must not open before the fifth win.
				Assert.Null(Session.Find("Popup_Fabulous(Clone)"));
				Session.Click(Popup + "/Play");
				Session.Wait(9);
				WinHere("Button_Next");
			}
			Session.Wait(2);
			// While rate-us is open, the level popup is held back.
			Assert.Null(Session.Find(Popup));
			Assert.Equal("1", Prefs("LastFabulousShowTimes"));
			Session.Click("Popup_Fabulous(Clone)/Scaler/Scaler/Button_Close");
			Session.Wait(4);
			Assert.Null(Session.Find("Popup_Fabulous(Clone)"));
			Assert.Equal("Level 37", Session.Text(Popup + "/LevelInfo/Text_Level"));
			Assert.NotNull(Session.Find(LevelButton(37) + "/Step"));
		}

		[Fact]
		public void MessageButtonOpensTheMessagePanel()
		{
			Saved(4);
			ToMap();
			// The handler is called straight on UIHead.
			Session.Call("UIHead", "HeadInMap.onBtnMsg");
			Assert.Empty(Engine.Errors);
			Assert.Equal("MESSAGE", Session.Text("UIHead/m_TitleName"));
			Assert.Equal(M_Functions.Text_ConnectFacebook, Session.Text("UIHead/m_Text_Locked"));
		}

		// ---- the rules ----

		[Theory]
		[InlineData(-1, 1, true, 1)]    // a new day: the bonus of the day after the last one claimed
		[InlineData(-3, 6, true, 3)]    // the seventh day gives three
		[InlineData(0, 2, false, 0)]    // claimed today: not again
		public void DailyBonusOnANewDay(int savedDay, int bonusId, bool shown, int bonuses)
		{
			// savedDay is added to today: -1 is yesterday, 0 is today.
			Saved(4, "int\tTurnRewardTime\t" + (Today + savedDay), "int\tDailyBonusID\t" + bonusId);
			ToMap();
			Session.Wait(3);
			Assert.Equal(shown, Session.Find("DailyBonus(Clone)") != null);
			// Only the slots Bonus1 to Bonus3 are counted.
			Assert.Equal(bonuses, Enumerable.Range(1, 3).Count(b => Session.Find(Bonus + "Bonus" + b) != null));
			if (!shown) return;
			Session.Click(Bonus + "Claim");
			// The ID wraps after the seventh day: 6 gives 0, and 1 gives 2.
			Assert.Equal(((bonusId + 1) % 7).ToString(), Prefs("DailyBonusID"));
		}

		[Theory]
		[InlineData(18, 600, 2, false, "2")]      // before level 19 no pack
		[InlineData(19, 600, 2, true, "2")]       // within its hour
		[InlineData(19, 3700, 2, false, "2")]     // its hour is over
		[InlineData(19, 600, 0, false, "0")]      // the day's two are used
		[InlineData(19, 72100, 0, true, null)]    // 20 hours on: a new pack, the count starts again
		public void GoldPackWindow(int lastLevel, int startedAgo, int timesLeft, bool ready, string timesAfter)
		{
			// startedAgo is in seconds: 600 is ten minutes in, 3700 is past the hour, and 72100 is
			// just over 20 hours.
			Saved(lastLevel, "int\tTodaysGoldPackTimes\t" + timesLeft, "string\tGoldPackStartTime\t" + (M_Functions.GetTimeStampToInt64() - startedAgo));
			Start();
			Assert.Equal(ready, M_GameData.GetIsGoldPackReady());
			// A null means the key is gone, as after a new pack.
			Assert.Equal(timesAfter, Prefs("TodaysGoldPackTimes"));
		}

		[Theory]
		[InlineData(2, "1", false)]   // the first of the day: the next pack may start
		[InlineData(1, "0", true)]    // the second: none more today
		public void GoldPackTakenCountsTheDay(int timesLeft, string timesAfter, bool keepsPack)
		{
			Saved(19, "int\tTodaysGoldPackTimes\t" + timesLeft, "int\tGoldPackLevel\t24", "string\tGoldPackStartTime\t" + M_Functions.GetTimeStampToInt64());
			Start();
			M_GameData.GoldPackOut(false);
			Assert.Equal(timesAfter, Prefs("TodaysGoldPackTimes"));
			// Taking the first pack of the day removes GoldPackLevel so the next may start. The
			// second leaves it.
			Assert.Equal(keepsPack, Prefs("GoldPackLevel") != null);
		}

		[Theory]
		[InlineData(0, 0, 20)]
		[InlineData(0, 20, 50)]
		[InlineData(0, 50, 100)]
		[InlineData(0, 100, 200)]
		[InlineData(0, 300, 400)]
		[InlineData(0, 400, 400)]
		[InlineData(-1, 100, 20)]   // a new day: free again, the spin after the free one 20
		public void SpinPriceSteps(int savedDay, int cost, int next)
		{
			Saved(4, "int\tTurnRewardTime\t" + (Today + savedDay), "int\tTurnRewardCosts\t" + cost);
			Start();
			M_GameData.AddTurnRewardCosts();
			Assert.Equal(next.ToString(), Prefs("TurnRewardCosts"));
		}

		[Theory]
		[InlineData(29, 5, 0, 0, false)]       // before level 30
		[InlineData(31, 4, 0, 0, false)]       // not enough wins
		[InlineData(31, 5, 0, 0, true)]
		[InlineData(31, 5, 1, 3600, false)]    // shown an hour ago
		[InlineData(31, 5, 1, 90000, true)]    // a day apart
		[InlineData(31, 5, 3, 90000, false)]   // three times at most
		public void RateUsRule(int lastLevel, int wins, int shownTimes, int shownAgo, bool shows)
		{
			Saved(lastLevel, "int\tLastFabulousShowTimes\t" + shownTimes);
			Start();
			// wins count since the start (the title resets them)
			PlayerPrefs.SetInt("WinTime", wins);
			M_GameData.UpdateHeart();   // stamps the clock getTimeStamp reads, as the map does
			// 3600 s is an hour before. 90000 s is 25 hours before, more than a day.
			if (shownTimes > 0) PlayerPrefs.SetFloat("LastFabulousShow", M_GameData.getTimeStamp() - shownAgo);
			Assert.Equal(shows, M_GameData.GetIsReadyToShowFabulous());
		}
	}
}
