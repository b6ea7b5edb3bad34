// Challenge mode, the college pick and card, unlocking the next map, the update prompt and the video-not-ready notice.
// The level's winner and the player's college come from a saved state: only WebServerHelper's answers write those keys,
// and nothing in the game calls WebServerHelper. A level's challenge panel opens as a scene's button would (ChallengePanel).
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ChallengeTest : GameTest
	{
		const string Panel = "ChallengePanel/Scaler/Scaler/Background_Level", Victory = "PopupCanvas_Victory_Challenge(Clone)/Scaler/Scaler/Background_Level";
		const string Challenge = "PopupCanvas_Challenge(Clone)/Scaler/Background_Level";
		const string Slots = "UnlockMap/Scaler/Scaler/Background_Level/FriendNeeds/Friends_InUnlockMap(Clone)";
		/// <summary>
		/// Each "\n" ends one saved line and Saved turns every space into a tab, so no key or value
		/// here may hold a space.
		/// </summary>
		const string Winner = "int March3_LastLevel 39\nint MapLevel 39\nstring March3_WinnerName39 Ben\nint March3_WinnerScore39 300\n" +
			"int March3_WinnerCollege39 3\nstring March3_WinnerTime39 1500000000\n";

		/// <summary>A saved state, "type key value" a line.</summary>
		void Saved(string prefs) => File.WriteAllText(PrefsFile, prefs.Replace(' ', '\t'));

		[Fact]
		public void ChallengeTheWinnerAfterAThreeStarWin()
		{
			Saved(Winner + "int March3_IsCollegeOpen 1");
			ToMap();
			PlayLevel(39, 1);
			Win();
			// An ordinary win of level 39 is not a challenge: it records three stars and never
			// opens the challenge victory popup.
			Assert.Equal("3", Prefs("March3_Level39"));
			Assert.Null(Session.Find(Victory));
			ToMap();
			OpenPanel();
			Assert.Equal("Ben", Session.Text(Panel + "/WinnerInfo/Winner_Head/Text_Name"));
			Assert.Equal("300", Session.Text(Panel + "/WinnerInfo/Winner_Head/Text_Score"));

			Session.Click(Panel + "/WinnerInfo");
			Session.Wait(1);
			Assert.Equal("Ben", Session.Text(Challenge + "/WinnerInfo/Text_Name"));
			Assert.Equal("Level 39", Session.Text(Challenge + "/Line/Text_Level"));
			UnityEngine.Random.InitState(1);   // the challenge's board too is a seed's, as PlayLevel's (the map seeds it from the clock)
			Session.Click(Challenge + "/Challenge");
			Session.Wait(9);
			Assert.True(M_GameData.isChallengeMod);
			Assert.Equal("300", Session.Text("UIHeadCanvas/Scaler/Head/ProgressBar/Text_Score"));

			// a won challenge ends in the challenge victory popup
			Win();
			// In challenge mode the ordinary victory popup stays shut.
			Assert.Null(Session.Find("PopupCanvas_Victory(Clone)"));
			Session.Wait(5);
			int score = LevelManager.Instance.m_scoreInLevel;
			// The run must beat the winner's saved 300, and the popup's scores below are checked
			// between 301 and this score.
			Assert.True(score > 300);
			// the popup shows the score as it stood when it opened (the last effects may still add to it)
			Assert.InRange(int.Parse(Session.Text(Victory + "/Score/Text_ScoreCount").Replace(",", "")), 301, score);
			Assert.NotNull(Session.Find(Victory + "/Stars_lighting/Star1/Evaluate4(Clone)"));
			Assert.InRange(int.Parse(Session.Text(Victory + "/WinnerInfo/Winner_Head/Text_Score")), 301, score);
			Session.Click(Victory + "/OK");
			Session.Wait(9);
			Assert.Equal("MapSence", Application.loadedLevelName);
			Assert.Empty(Engine.Errors);
		}

		[Theory]
		// not in a college: the winner's place is locked and opens nothing
		[InlineData(0, 3, 1, null, null)]
		// the Challenge button stays grey without three stars, or while the college war is closed
		[InlineData(1, 2, 1, "Ben", "You should get 3 stars in this level first")]
		[InlineData(1, 3, 0, "Ben", "The collegecraft will be reopened on the first day of next month")]
		public void ChallengeNeedsACollegeThreeStarsAndAnOpenWar(int college, int stars, int open, string winner, string says)
		{
			Saved(Winner + "int March3_IsCollegeOpen " + college + "\nint March3_Level39 " + stars + "\nint March3_IsCollegeActive " + open);
			ToMap();
			OpenPanel();
			Assert.Equal(winner, TextAt(Panel + "/WinnerInfo/Winner_Head/Text_Name"));
			Session.Click(Panel + "/WinnerInfo");
			Session.Wait(1);
			Assert.Equal(says, TextAt(Challenge + "/Line/Text_Discribe"));
			// Outside a college the winner's place opens no challenge popup, so there is no button
			// to press.
			if (says == null) return;
			Session.Click(Challenge + "/Challenge");
			Session.Wait(9);
			// A grey Challenge button starts neither challenge mode nor a loading screen.
			Assert.False(M_GameData.isChallengeMod);
			Assert.Null(Session.Find("LoadingCanvas(Clone)"));
		}

		[Fact]
		public void PickACollegeAndSeeAMapCard()
		{
			ToMap();
			Open("CollegePick");
			Session.Wait(1);
			const string Divide = "CollegePick/Scaler/Scaler/CollegeDivide";
			string[] colleges = { "Duggly", "Kilysicy", "Hepathet" };
			// Exactly one college starts active, and the other two start inactive.
			Assert.Single(colleges, c => Session.Find(Divide + "/ActiveCollege/" + c) != null);
			string other = colleges.First(c => Session.Find(Divide + "/NoActiveCollege/" + c) != null);
			Assert.Equal(2, colleges.Count(c => Session.Find(Divide + "/NoActiveCollege/" + c) != null));
			Assert.Equal("JOIN", Session.Text("CollegePick/Scaler/Scaler/ActiveButton/Text"));
			// Picking an inactive card makes it active, yet two stay inactive, so the college
			// active before moves among them.
			Session.Click(Divide + "/NoActiveCollege/" + other + "/Card/BoardButton");
			Assert.NotNull(Session.Find(Divide + "/ActiveCollege/" + other));
			Assert.Equal(2, colleges.Count(c => Session.Find(Divide + "/NoActiveCollege/" + c) != null));
			Session.Click("CollegePick/Scaler/Scaler/CloseButton_Real");
			Session.Wait(1);
			Assert.Null(Session.Find("CollegePick"));

			Open("CollegeItem");
			Session.Call("CollegeItem", "CollegeItemManager.InitCollegeItem", "2", "1", "7");
			Assert.Equal("Christmas Party", Session.Text("CollegeItem/Map_Paper/Text_MapName"));
			Assert.Equal("7/20", Session.Text("CollegeItem/Map_Paper/Text_HoldLevel"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void UnlockTheNextMapWithGold()
		{
			ToMap();
			Open("UnlockMap");
			// The first click on a slot asks for confirmation, and the second click pays.
			foreach (string slot in new[] { Slots, Slots + "#2", Slots + "#3" })
			{
				Assert.Equal("20", Session.Text(slot + "/GoldBar/Text"));
				Session.Click(slot);
				Assert.NotNull(Session.Find(slot + "/Button_Confirm"));
				Session.Click(slot);
			}
			// With 140 left after three slots of 20, the game must start with 200 gold.
			Assert.Equal("140", Session.Text("UIHead/Scaler/Head/Golds/Gold_Text"));
			// the third slot unlocks the next map: the lock moves one on, the slots are emptied
			Assert.Equal("4", Prefs("March3_LockMap"));
			Assert.Equal("0", Prefs("March3_HelperInLevel"));
			Assert.Equal(new[] { "0", "0", "0" }, Enumerable.Range(0, 3).Select(i => Prefs("MapUnlockInfo_isBought" + i)));
			Session.Wait(2);
			Assert.Null(Session.Find("UnlockMap"));

			// the next start shows the three slots to pay again
			ToMap();
			Open("UnlockMap");
			Assert.Equal(3, Enumerable.Range(1, 3).Count(i => Session.Find(Slots + "#" + i + "/GoldBar") != null));
			Assert.Empty(Engine.Errors);
		}

		[Theory]
		// too little gold: the shop opens and nothing is paid
		[InlineData("int March3_PlayerGold 10", "20", true, "10")]
		// the price grows with the locked map, at most 100
		[InlineData("int March3_PlayerGold 500\nint March3_LockMap 13", "100", false, "400")]
		public void AHelperSlotCostsGold(string saved, string price, bool shop, string gold)
		{
			Saved(saved);
			ToMap();
			Open("UnlockMap");
			Assert.Equal(price, Session.Text(Slots + "/GoldBar/Text"));
			// With too little gold the first click opens the shop at once. Otherwise the second
			// click confirms, and in the second row 500 - 100 leaves 400.
			Session.Click(Slots);
			if (!shop) Session.Click(Slots);
			Assert.Equal(shop, Session.Find("Shop(Clone)") != null);
			Assert.Equal(gold, Prefs("March3_PlayerGold"));
			Assert.Equal(shop ? null : "1", Prefs("MapUnlockInfo_isBought0"));
		}

		[Fact]
		public void UpdatePromptAndVideoNotReadyShowAndClose()
		{
			ToMap();
			Open("Update");
			Assert.NotNull(Session.Find("Update/Scaler/Scaler/Background_Level/Update"));
			Session.Click("Update/Scaler/Scaler/Button_Close");
			Session.Wait(1);
			Assert.Null(Session.Find("Update"));

			// a video for a double turntable reward: none is ready
			Open("TurnTable");
			Session.Click("TurnTable/Scaler/Scaler/RewardTable/Button");
			Session.Wait(10);
			Session.Click("PopupReward(Clone)/Scaler/Scaler/Background_Level/Open_Ads");
			Session.Wait(1);
			Session.Click("VideoNotReady(Clone)/Scaler/Scaler/Background_Level/Exit");
			Session.Wait(1);
			Assert.Null(Session.Find("VideoNotReady(Clone)"));
			// closing the reward popup then gives the reward, and the turntable spins again
			var before = PrefsNow();
			Session.Click("PopupReward(Clone)/Scaler/Scaler/Button_Close");
			Session.Wait(2);
			Assert.Contains(PlayerPrefs.All, RewardSince(before));
			Session.Click("TurnTable/Scaler/Scaler/RewardTable/Button");
			Session.Wait(10);
			Assert.NotNull(Session.Find("PopupReward(Clone)/Scaler/Scaler/Background_Level/Open"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void UpdateOpensTheStorePage()
		{
			ToMap();
			Open("Update");
			Session.Click("Update/Scaler/Scaler/Background_Level/Update");
			Session.Wait(1);
			Assert.Equal("https://play.google.com/store/apps/details?id=com.example.puzzlegame", Application.OpenedUrls.Last());
			Assert.Null(Session.Find("Update"));
		}

		/// <summary>A screen no code opens, opened as a scene's button would.</summary>
		static void Open(string screen)
		{
			Session.Call(screen, "SetActive", "true");
			Session.Wait(1);
		}

		/// <summary>Level 39's challenge panel, as a scene's button opens it.</summary>
		static void OpenPanel()
		{
			Session.Call("ChallengePanel", "SetActive", "true");
			Session.Call("ChallengePanel", "Level_ChallengeManager.initLevel", "39");
			Session.Wait(1);
		}

		static string TextAt(string path) => Session.Find(path) == null ? null : Session.Text(path);

		/// <summary>A swap that lines up three greens (level 39's goal), then the level's end: the victory popup.</summary>
		static void Win()
		{
			M_GamePlay g = M_GamePlay.Instance;
			M_ItemColor[,] c = new M_ItemColor[9, 9];
			// c[i, j] is column i, row j, copied from the board's colours. An empty cell is
			// Color_Null, which never counts as green.
			for (int k = 0; k < 81; k++) c[k % 9, k / 9] = g.ItemPool[k % 9, k / 9]?.GetComponent<ItemManager>().m_Color ?? M_ItemColor.Color_Null;
			// A run of three starts at column or row 6 at most, so it stays on the 9 by 9 board.
			bool Line() => Enumerable.Range(0, 81).Any(k => k % 9 < 7 && Enumerable.Range(0, 3).All(m => c[k % 9 + m, k / 9] == M_ItemColor.Color_G)
				|| k / 9 < 7 && Enumerable.Range(0, 3).All(m => c[k % 9, k / 9 + m] == M_ItemColor.Color_G));
			// There are 162 tries, two per cell: an even k swaps cell (i, j) with its right
			// neighbour, and an odd k swaps it with the one below. For example, k = 5 tries (2, 0)
			// with (2, 1), and k = 18 tries (0, 1) with (1, 1).
			for (int k = 0; k < 162; k++)
			{
				int i = k / 2 % 9, j = k / 18, x = i + 1 - k % 2, y = j + k % 2;
				// Neighbours past the right or bottom edge are skipped.
				if (x > 8 || y > 8) continue;
				(c[i, j], c[x, y]) = (c[x, y], c[i, j]);
				// The swap is tried on the copy and undone before the board itself is touched.
				bool found = Line();
				(c[i, j], c[x, y]) = (c[x, y], c[i, j]);
				if (!found) continue;
				Swap(i, j, x, y);
				// This waits at most 40 times for either victory popup, then 3 more.
				for (int t = 0; t < 40 && Session.Find("PopupCanvas_Victory(Clone)") == null && Session.Find("PopupCanvas_Victory_Challenge(Clone)") == null; t++) Session.Wait(1);
				Session.Wait(3);
				return;
			}
			throw new InvalidOperationException("no swap lines up three greens");
		}
	}
}
