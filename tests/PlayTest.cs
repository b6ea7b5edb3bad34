// Playing a level to its end: a swap and its match (hint, a swap that goes back, score, stars, moves, goals, shuffle),
// the win (harvest, victory popup and its buttons) and the loss (buy moves, shop, video, fail popup); then the rules they rest on.
// Level 2: a 9x9 board of five colours (more reds) with a five-march in the middle, 6 moves, 6 reds to collect, stars at 100/200/400.
// Level 3: seven cells (G G Y G on a row, R O above, V on top) refilled with violets and oranges, one move, 50 greens to collect:
// after its only match no move is left.
using System;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class PlayTest : GameTest
	{
		/// <summary>
		/// Paths under the level's head canvas; Steps shows the moves left and Goal the first
		/// goal's count as "got/needed".
		/// </summary>
		const string Head = "UIHeadCanvas/Scaler/Head/", Steps = Head + "Step_Text", Goal = Head + "ConditionFrame/Condition1/NeedCount";
		/// <summary>
		/// Compared with (int)m_Color as Colour returns it; 0 stands for an empty cell or an item
		/// that is not plain.
		/// </summary>
		const int Y = 2, R = 4, V = 5, O = 6;
		const string BuyMoves = "BuyMoves(Clone)/Scaler/Scaler/", Victory = "PopupCanvas_Victory(Clone)/Scaler/Scaler/", Fail = "PopupCanvas_Fail(Clone)/Scaler/Scaler/";

		/// <summary>Saved: level n reached, the gold given, the day's bonus taken; then from the title into level n.</summary>
		void Play(int level, int gold = 200, int seed = 0)
		{
			// Each line is type, key and value, tab-separated. TurnRewardTime is the stamp divided
			// by 86400, the seconds in a day, so it holds the same number all day.
			File.WriteAllLines(PrefsFile, new[] { "int\tMarch3_LastLevel\t" + level, "int\tMarch3_PlayerGold\t" + gold, "int\tifIsThePlayerFirstPlay\t0",
				"int\tTurnRewardTime\t" + M_Functions.GetTimeStampToInt64() / 86400 });
			ToMap();
			PlayLevel(level, seed);
		}

		/// <summary>The colour of a plain item at (i, j), 0 for anything else.</summary>
		static int Colour(int i, int j)
		{
			ItemManager m = M_GamePlay.Instance.ItemPool[i, j]?.GetComponent<ItemManager>();
			// Specials and empty cells give 0, so FindSwap never lines them up or moves them.
			return m != null && m.ItemType == M_ItemType.Normal ? (int)m.m_Color : 0;
		}
		/// <summary>
		/// One digit per cell, row by row (k / 9 is the row), so two boards compare as two strings.
		/// </summary>
		static string Colours() => string.Concat(Enumerable.Range(0, 81).Select(k => Colour(k % 9, k / 9)));

		/// <summary>A swap of two neighbouring plain items after which one of them lines up with two or more of its colour
		/// (across, down) in the way asked.</summary>
		static int[] FindSwap(Func<int, int, int, bool> lines)
		{
			// A copy of the colours: trial swaps below touch this array, never the board.
			int[,] c = new int[9, 9];
			for (int k = 0; k < 81; k++) c[k % 9, k / 9] = Colour(k % 9, k / 9);
			bool Lined(int i, int j)
			{
				int Run(int di, int dj)
				{
					int n = 0;
					// Counts same-coloured cells in one direction, not the cell itself, stopping
					// at the edge or the first other colour.
					for (int x = i + di, y = j + dj; x >= 0 && x < 9 && y >= 0 && y < 9 && c[x, y] == c[i, j]; x += di, y += dj) n++;
					return n;
				}
				// across 2 means the cell has two like neighbours in its row, so three in a line;
				// e.g. 1 left and 1 right gives 2.
				int across = Run(1, 0) + Run(-1, 0), down = Run(0, 1) + Run(0, -1);
				return (across >= 2 || down >= 2) && lines(c[i, j], across, down);
			}
			// 162 = 81 cells x 2 neighbours: below for even k, to the right for odd k.
			for (int k = 0; k < 162; k++)
			{
				// E.g. k = 19: i = 0, j = 1, x = 1, y = 1, the right neighbour of (0, 1).
				int i = k / 2 % 9, j = k / 18, x = i + k % 2, y = j + 1 - k % 2;
				// Pairs off the board or with a non-plain item are skipped, which also keeps
				// colour 0 from ever being matched.
				if (x > 8 || y > 8 || c[i, j] == 0 || c[x, y] == 0) continue;
				(c[i, j], c[x, y]) = (c[x, y], c[i, j]);
				bool found = Lined(i, j) || Lined(x, y);
				(c[i, j], c[x, y]) = (c[x, y], c[i, j]);
				// The first pair in scan order, as {i, j, x, y}; the copy has been swapped back.
				if (found) return new[] { i, j, x, y };
			}
			return null;
		}

		/// <summary>Lets time pass until the condition holds (at most the seconds given); whether it does.</summary>
		static bool Until(Func<bool> done, float seconds = 60)
		{
			// Polls every 0.1 s. Checking once more afterwards counts a condition met on the last
			// step.
			for (float t = 0; t < seconds && !done(); t += 0.1f) Session.Wait(0.1f);
			return done();
		}
		/// <summary>
		/// Instance is null outside a level, and the state is read as false then.
		/// </summary>
		static bool InState(M_GameState state) => M_GamePlay.Instance != null && M_GamePlay.Instance.m_gameState == state;

		/// <summary>Level 3: the hint, a swap that goes back, then the one that lines up three greens and spends the only move.</summary>
		[Fact]
		public void SwapAndMatch()
		{
			Play(3);
			Session.Wait(4);
			// Four idle seconds are allowed for the hint to appear.
			Assert.Contains('*', Board.Print());   // idle: the hint shows the swap there is

			string board = Colours();
			// This swap is undone: the board, the moves (1) and the heart count are unchanged.
			Swap(4, 4, 5, 4);   // G Y G G: no three in a line
			Session.Wait(1);
			Assert.Equal(board, Colours());
			Assert.Equal("1", Session.Text(Steps));
			Assert.Equal("1", Prefs("March3_HeartUse"));

			Swap(5, 4, 6, 4);   // G G G Y
			Session.Wait(1);
			// the greens go, the red, violet and orange above them drop, new items (violet or orange) fill from the top
			Assert.Equal(new[] { R, V, O, Y }, new[] { Colour(3, 4), Colour(3, 5), Colour(4, 4), Colour(6, 4) });
			Assert.All(new[] { Colour(3, 6), Colour(4, 5), Colour(5, 4) }, c => Assert.Contains(c, new[] { V, O }));
			Assert.Equal("0", Session.Text(Steps));
			// With 0 moves left and no match possible, the game must reach waitToReset within 3 s.
			Assert.True(Until(() => InState(M_GameState.waitToReset), 3));   // no move left: the board is shuffled
			Session.Wait(2);
			// The three greens of the match count toward the 50 needed.
			Assert.Equal("3/50", Session.Text(Goal));
			int score = LevelManager.Instance.m_scoreInLevel;
			Assert.True(score >= 60);
			Assert.True(int.Parse(Session.Text("UIHeadCanvas/m_ScoreText")) >= 60);
			// Level 3's star scores are 50/100/200, so a score of 60 gives "1".
			Assert.Equal(new[] { 50, 100, 200 }.Count(s => score >= s).ToString(), Prefs("March3_Level3"));
			Assert.Empty(Engine.Errors);
		}

		/// <summary>Level 2: the five-march and red lines meet the goal; the moves left are harvested; then a button of the victory popup.</summary>
		[Theory]
		[InlineData("Button_Next", "MapSence", "Level 3")]
		[InlineData("Button_Replay", "LevelSence", null)]
		[InlineData("Button_Close", "MapSence", null)]
		public void WinHarvestsTheMovesLeft(string button, string scene, string popup)
		{
			Play(2, seed: 1);   // a board of its own: 1 run in 100 did not reach the victory popup in time
			// the five-march takes every item of the colour it is swapped with: a red neighbour's if there is one
			(int x, int y) = new[] { (3, 4), (5, 4), (4, 3), (4, 5) }.Where(p => Colour(p.Item1, p.Item2) == R).DefaultIfEmpty((5, 4)).First();
			Swap(4, 4, x, y);
			// Up to 12 rounds of 2 s. LastLevel turns to 3 when the level is won, which ends the
			// loop.
			for (int t = 0; t < 12 && Prefs("March3_LastLevel") == "2"; t++)
			{
				Session.Wait(2);
				// A swap that lines up reds, the goal, is preferred; otherwise any swap that
				// matches.
				int[] s = FindSwap((c, across, down) => c == R) ?? FindSwap((c, across, down) => true);
				// Swaps are made only while playing, never during a cascade or the harvest.
				if (InState(M_GameState.playing) && s != null) Swap(s[0], s[1], s[2], s[3]);
			}
			Assert.True(Until(() => Session.Find(Victory + button) != null));

			Assert.Equal("3", Prefs("March3_LastLevel"));
			// The harvest spends every move left.
			Assert.Equal("0", Session.Text(Steps));
			int score = LevelManager.Instance.m_scoreInLevel;
			Assert.Equal(score.ToString(), Prefs("March3_Score_Level2"));
			// E.g. a score of 250 is at least 100 and 200 but below 400: 2 stars.
			int stars = new[] { 100, 200, 400 }.Count(s => score >= s);
			Assert.Equal(stars.ToString(), Prefs("March3_Level2"));
			// A lit star is one with an Evaluate4(Clone) child.
			Assert.Equal(stars, Enumerable.Range(1, 3).Count(k => Session.Find(Victory + "Background_Level/Stars_lighting/Star" + k + "/Evaluate4(Clone)") != null));

			Session.Click(Victory + button);
			Session.Wait(10);
			Assert.Equal(scene, Application.loadedLevelName);
			// Only Next opens the map with the next level's popup.
			Assert.Equal(popup, Session.Find(Popup) == null ? null : Session.Text(Popup + "/LevelInfo/Text_Level"));
			// Replay starts level 2 again with all 6 moves.
			if (scene == "LevelSence") Assert.Equal("6", Session.Text(Steps));
			Assert.Empty(Engine.Errors);
		}

		/// <summary>Level 3 out of moves: buy moves (the video not ready, the gold short: the shop), then the fail popup and a button of it.</summary>
		[Theory]
		[InlineData("Background_Level/TryAgain", "LevelSence")]
		[InlineData("Button_Close", "MapSence")]
		public void LoseOutOfMoves(string button, string scene)
		{
			// 50 gold is short of the first revive's 80, so PlayOn opens the shop.
			Play(3, 50);
			// The video is ready while the popup opens and not ready at the tap, and the tap is
			// what shows VideoNotReady.
			Device.VideoReady = true;
			// The only move: three greens, 0 moves left, 3 of 50 collected.
			Swap(5, 4, 6, 4);
			Assert.True(Until(() => Session.Find(BuyMoves + "Button_Close") != null));
			Assert.Equal("0", Session.Text(Steps));
			Assert.Equal("3/50", Session.Text(BuyMoves + "Background_Level/Goals/Goal1/Text_Count"));
			Assert.Equal("80", Session.Text(BuyMoves + "Background_Level/PlayOn/GoldBar/Text_Count"));

			Device.VideoReady = false;
			Session.Click(BuyMoves + "Background_Level/Ads");
			Assert.NotNull(Session.Find("VideoNotReady(Clone)"));
			Session.Click(BuyMoves + "Background_Level/PlayOn");
			Assert.NotNull(Session.Find("Shop(Clone)"));
			Session.Click("Shop(Clone)/Scaler/Scaler/Button_Close");
			Session.Wait(2);
			// Closing the shop takes no gold.
			Assert.Equal("50", Prefs("March3_PlayerGold"));

			Session.Click(BuyMoves + "Button_Close");
			Session.Wait(2);
			Assert.Equal("Level 3", Session.Text(Fail + "Background_Level/LevelInfo/Text_Level"));
			// The loss has taken a heart.
			Assert.Equal("4", Prefs("March3_HeartLeft"));
			Session.Click(Fail + button);
			Session.Wait(8);
			Assert.Equal(scene, Application.loadedLevelName);
			if (scene == "LevelSence") Assert.Equal("Level 3", Session.Text(Popup + "/LevelInfo/Text_Level"));
			Assert.Empty(Engine.Errors);
		}

		/// <summary>Level 2: a swap that lines up three down a column, or moves the five-march, is kept and spends a move
		/// (a row of three and a swap that lines up none: SwapAndMatch).</summary>
		[Theory]
		[InlineData("column")]
		[InlineData("five-march")]
		public void WhatCountsAsAMatch(string kind)
		{
			Play(2);
			string board = Colours();
			// The five-march stands at (4, 4); the other branch wants three down a column.
			int[] s = kind == "five-march" ? new[] { 4, 4, 5, 4 }
				: FindSwap((c, across, down) => down >= 2);
			Swap(s[0], s[1], s[2], s[3]);
			Session.Wait(2);
			Assert.Equal("5", Session.Text(Steps));
			Assert.NotEqual(board, Colours());
		}

		/// <summary>The level's star scores (SSC 100/200/400) light the head's stars and save them.</summary>
		[Theory]
		[InlineData(99, 0)]
		[InlineData(100, 1)]
		[InlineData(399, 2)]
		[InlineData(400, 3)]
		public void StarsAtTheLevelsScores(int score, int stars)
		{
			Play(2);
			LevelManager.Instance.addScore(score, Vector2.zero, 0f, Color.white);
			Session.Wait(1);
			// Below 100 no star value is saved, which is read as "0".
			Assert.Equal(stars.ToString(), Prefs("March3_Level2") ?? "0");
			Assert.Equal(stars, Enumerable.Range(1, 3).Count(k => Session.Find(Head + "ProgressBar/Star" + k).GetComponent<UnityEngine.UI.Image>().sprite?.name == "Star1"));
		}

		/// <summary>Out of moves: 5 more for 80 gold, doubling with each revive (short of gold: LoseOutOfMoves); after five revives, no offer.</summary>
		[Theory]
		[InlineData(0, "80", "120")]
		[InlineData(1, "160", "40")]
		[InlineData(5, null, "200")]
		public void RevivePrice(int revives, string price, string gold)
		{
			Play(3);
			// Set before the last move runs out, so the offer uses this count.
			LevelManager.Instance.ReviveTime = revives;
			Swap(5, 4, 6, 4);
			// The result is not asserted; the asserts below tell which popup came.
			Until(() => Session.Find(Fail + "Button_Close") != null || Session.Find(BuyMoves + "Button_Close") != null);
			if (price != null)
			{
				// 80 x 2^revives: 0 gives 80 and 1 gives 160; gold 200 - 80 = 120, 200 - 160 = 40.
				Assert.Equal(price, Session.Text(BuyMoves + "Background_Level/PlayOn/GoldBar/Text_Count"));
				Session.Click(BuyMoves + "Background_Level/PlayOn");
				Session.Wait(2);
				Assert.Equal("5", Session.Text(Steps));
			}
			// The buy popup is gone either way: after buying, or never shown.
			Assert.Null(Session.Find("BuyMoves(Clone)"));
			Assert.Equal(price == null, Session.Find(Fail + "Button_Close") != null);
			Assert.Equal(gold, Prefs("March3_PlayerGold"));
		}

		/// <summary>A square march with every cell but one already some effect's target: after its random picks it looks
		/// the whole board over and takes that one.</summary>
		[Fact]
		public void SquareMarchFindsTheLastTarget()
		{
			Play(2);
			MarchManager m = MarchManager.Instance;
			m.UseredTarget.Clear();
			// k = 1 is column 1, row 0.
			for (int k = 0; k < 81; k++) if (k != 1) m.UseredTarget.Add(new Vector2(k % 9, k / 9));   // all but (1, 0)
			// Fixed seed, so the random picks and where the look-over starts are the same on every
			// run.
			UnityEngine.Random.InitState(1);   // random picks after which the look-over starts where it once passed (1, 0) by
			Assert.Equal(new Vector2(1, 0), m.FindSquareMarchTarget(0));
			// A target was found, so the level is not marked as out of targets.
			Assert.False(LevelManager.Instance.NoMoreTarget);
		}

		/// <summary>The check for a move left: reds beside a yellow on both sides and above it (that one locked) make none,
		/// as either red moved in lines up only two and the locked one stays.</summary>
		[Fact]
		public void NoMoveFromALockedNeighbour()
		{
			Play(2);
			// Zeros are empty cells.
			int[,] items = new int[9, 9];   // no items but these four
			items[0, 1] = items[2, 1] = items[1, 2] = R;
			items[1, 1] = Y;
			// Locks the floor under the red at (1, 2), so that red cannot be swapped in.
			M_GamePlay.Instance.FloorPool[1, 2].setState(M_SquareState.Lock1);
			Assert.False(MarchManager.Instance.IfHasMarch(items, new System.Collections.ArrayList(), new System.Collections.ArrayList()));
		}
	}
}
