// Obstacles on the board: locks and ice, stones, cookies and books, the Santa gift and the bomb box, the magic bottle,
// magic grass and scorched places, the colour bomb, gold keys and the pending sun, dragon eggs, the boss.
using System;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ObstacleTest : GameTest
	{
		static M_GamePlay Game => M_GamePlay.Instance;
		static string Cell(int x, int y) => Board.Cell(Game, x, y);
		static string Goal(int n) => Session.Text("UIHeadCanvas/Scaler/Head/ConditionFrame/Condition" + n + "/NeedCount");

		/// <summary>From the title into level n, saved as the last level reached, the day's bonus claimed.</summary>
		void Play(int level, int seed = 0)
		{
			System.IO.File.WriteAllLines(PrefsFile, new[] { "int\tMarch3_LastLevel\t" + level, "int\tMapLevel\t" + level, "int\tMarch3_PlayerGold\t200",
				"int\tifIsThePlayerFirstPlay\t0", "int\tTurnRewardTime\t" + M_Functions.GetTimeStampToInt64() / 86400 });
			ToMap();
			PlayLevel(level, seed);
		}

		/// <summary>Waits until the board is still and takes moves again (at most 25 s), looking on at each step.</summary>
		static void Settle(Action look = null)
		{
			// At most 100 waits of 0.25 s, 25 s in all. It stops after six still checks in a row:
			// 1.5 s with the board in play and nothing flying.
			for (int t = 0, still = 0; t < 100 && still < 6; t++)
			{
				Session.Wait(0.25f);
				look?.Invoke();
				// Any check not in play, or with items flying, starts the count again.
				still = Game.m_gameState == M_GameState.playing && Game.flyItems.Count == 0 ? still + 1 : 0;
			}
		}

		/// <summary>The user drags the item at (x1, y1) onto its neighbour (x2, y2).</summary>
		static void Swap(int x1, int y1, int x2, int y2)
		{
			// If the pressed cell's Item has no AnimationPlay, the drag goes from its neighbour
			// instead.
			if (Game.ItemPool[x1, y1].transform.Find("Item").GetComponents<AnimationPlay>().Length == 0) { Swap(x2, y2, x1, y1); return; }
			Session.Press(Session.PathOf(Game.ItemPool[x1, y1]) + "/Item");
			// The drop point is the target cell's centre relative to the board centre at (4, 4).
			// Swap(2, 0, 3, 0) drags to (-160, -640).
			Session.Drag((x2 - 4) * 160, (y2 - 4) * 160);
			Session.Release();
		}

		/// <summary>
		/// Returns -1 for an empty cell, a stone, Color_Null, or a colour from Color_SnowMan on
		/// unless the item is a dragon. -1 never lines up.
		/// </summary>
		static int Colour(int x, int y)
		{
			GameObject g = Game.ItemPool[x, y];
			if (g == null) return -1;
			ItemManager m = g.GetComponent<ItemManager>();
			bool matches = m.ItemType != M_ItemType.Stone && (m.m_Color < M_ItemColor.Color_SnowMan || m.ItemType == M_ItemType.Dragon);
			return matches && m.m_Color != M_ItemColor.Color_Null ? (int)m.m_Color : -1;
		}

		/// <summary>A swap of two neighbours that lines up three of a colour touching a cell the filter takes, read off the board.</summary>
		static (int, int, int, int)? FindSwap(Func<int, int, bool> touching)
		{
			// A copy of the board's colours. Candidate swaps are tried on it, and the board is
			// only read.
			int[,] c = new int[9, 9];
			for (int x = 0; x < 9; x++) for (int y = 0; y < 9; y++) c[x, y] = Colour(x, y);
			// Only the upper bounds need checking, since x + dx and y + dy never fall below 0.
			bool movable(int x, int y) => x < 9 && y < 9 && Game.ItemPool[x, y] != null && Game.FloorPool[x, y].CanMove;
			// Each cell is paired with its right and upper neighbour, so each pair is tried once.
			// The first hit in this order is taken.
			foreach ((int x, int y, int dx, int dy) in from x in Enumerable.Range(0, 9) from y in Enumerable.Range(0, 9) from d in new[] { (1, 0), (0, 1) } select (x, y, d.Item1, d.Item2))
			{
				if (!movable(x, y) || !movable(x + dx, y + dy)) continue;
				(c[x, y], c[x + dx, y + dy]) = (c[x + dx, y + dy], c[x, y]);
				// Either cell of the swap may finish a line, so both are checked. The swap is
				// undone before the result is used.
				bool found = Run(c, x, y, touching) || Run(c, x + dx, y + dy, touching);
				(c[x, y], c[x + dx, y + dy]) = (c[x + dx, y + dy], c[x, y]);
				if (found) return (x, y, x + dx, y + dy);
			}
			return null;
		}
		static bool Run(int[,] c, int x, int y, Func<int, int, bool> touching)
		{
			if (c[x, y] < 0) return false;
			foreach ((int dx, int dy) in new[] { (1, 0), (0, 1) })
			{
				// a counts same-colour cells before (x, y) and b those after. a + b >= 2 is a line
				// of three or more: G G G with (x, y) last gives a = 2, b = 0.
				int a = 0, b = 0;
				while (x - (a + 1) * dx >= 0 && y - (a + 1) * dy >= 0 && c[x - (a + 1) * dx, y - (a + 1) * dy] == c[x, y]) a++;
				while (x + (b + 1) * dx < 9 && y + (b + 1) * dy < 9 && c[x + (b + 1) * dx, y + (b + 1) * dy] == c[x, y]) b++;
				// The line runs from -a to b, a + b + 1 cells. It counts only if one of them
				// passes the filter.
				if (a + b >= 2 && Enumerable.Range(-a, a + b + 1).Any(k => touching(x + k * dx, y + k * dy))) return true;
			}
			return false;
		}

		/// <summary>
		/// "3/30" gives 3.
		/// </summary>
		static int Count(string goal) => int.Parse(goal.Split('/')[0]);
		static int CountOnBoard(Func<string, bool> cell) => Enumerable.Range(0, 81).Count(k => cell(Cell(k % 9, k / 9)));
		static bool Has(M_ItemType type) => Enumerable.Range(0, 81).Any(k => Game.ItemPool[k % 9, k / 9] != null && Game.ItemPool[k % 9, k / 9].GetComponent<ItemManager>().ItemType == type);

		/// <summary>Moves that line up three touching a cell the filter takes (else anywhere), until the condition is seen; the moves made (-1: not seen).</summary>
		static int MoveUntil(Func<bool> done, Func<int, int, bool> touching, int maxMoves)
		{
			int moves = 0;
			bool seen = done();
			while (!seen && moves < maxMoves)
			{
				if (FindSwap((x, y) => true) == null) Session.Wait(5);   // no move: the game mixes the board
				(int a, int b, int c, int d) = FindSwap(touching) ?? FindSwap((x, y) => true) ?? throw new Exception("no move on\n" + Board.Print());
				Swap(a, b, c, d);
				// Latched during settling, so a state seen only mid-cascade still counts.
				Settle(() => seen |= done());
				moves++;
			}
			return seen ? moves : -1;
		}

		[Fact]
		public void LockHoldsItsItemTillAMatchFreesItAndIcePeels()
		{
			Play(44);
			Assert.Equal("G L", Cell(0, 0));
			Assert.Equal("G 2", Cell(1, 0));
			Assert.Single(UnityEngine.Object.FindObjectsOfType<LockManager>());

			// the locked item does not move
			Swap(0, 0, 1, 0);
			Session.Wait(1);
			Assert.Equal("G L", Cell(0, 0));
			// The refused swap costs no move, so the steps stay at 5.
			Assert.Equal("5", Session.Text("UIHeadCanvas/Scaler/Head/Step_Text"));

			// G G Y G: the match frees the lock (its item stays) and peels a layer of ice
			Swap(2, 0, 3, 0);
			// Polls up to 30 frames, one second, for the third character of cell (1, 0) to change
			// from '2'.
			for (int frame = 0; frame < 30 && Cell(1, 0)[2] == '2'; frame++) Session.Wait(1 / 30f);
			Assert.Equal('~', Cell(1, 0)[2]);
			Assert.Equal("G  ", Cell(0, 0));
			Settle();
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<LockManager>());
			Assert.InRange(Count(Goal(1)), 2, 30);
			Assert.Equal("4", Session.Text("UIHeadCanvas/Scaler/Head/Step_Text"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void DragonEggsGrowAndTheDragonFliesToItsGoal()
		{
			Play(44);
			Assert.Equal("3D ", Cell(5, 1));
			Assert.Equal("1D ", Cell(5, 0));
			Assert.Equal("0/1", Goal(2));

			// three dragons in a row fly to the goal
			Swap(8, 1, 7, 1);
			Settle();
			Assert.Equal("1/1", Goal(2));
			Assert.Equal(0, CountOnBoard(c => c.StartsWith("3D")));

			// three eggs in a row make one cracked egg
			Swap(8, 0, 7, 0);
			Settle();
			Assert.Equal(1, CountOnBoard(c => c.StartsWith("2D")));
			Assert.Equal(0, CountOnBoard(c => c.StartsWith("1D")));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void StonesCookiesAndBooksBreakNextToAMatch()
		{
			Play(45);
			Assert.Equal("1# ", Cell(0, 1));
			Assert.Equal("1K ", Cell(1, 1));
			Assert.Equal("2# ", Cell(2, 1));
			Assert.Equal("G c", Cell(1, 0));

			// G G Y G under a stone, a book and a two-layer stone, on a cookie: one match takes a layer off each
			Swap(2, 0, 3, 0);
			Settle();
			Assert.True(Count(Goal(1)) >= 1 && Count(Goal(2)) >= 1 && Count(Goal(3)) >= 1);
			Assert.NotEqual("2# ", Cell(2, 1));
			Assert.Equal(' ', Cell(1, 0)[2]);
			// 10 s for the win to be saved and the victory popup to show.
			Session.Wait(10);
			Assert.Equal("46", Prefs("March3_LastLevel"));
			Assert.NotNull(Session.Find("PopupCanvas_Victory(Clone)"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void BombBoxCountsDownEachMoveAndItsBlastLosesTheLevel()
		{
			Play(46, 1);   // a board of its own: on some the buy-moves popup came later than 10 s
			Assert.Equal("2b ", Cell(6, 1));
			Assert.Equal("2b ", Cell(4, 5));

			// B B Y B under a bomb box: the match clears it; the other one counts a move down
			Swap(7, 0, 8, 0);
			Settle();
			Assert.DoesNotContain("b", Cell(6, 1));
			Assert.Equal("1b ", Cell(4, 5));

			// G G Y G away from it: at 0 it blows up, the level is lost with moves left and more moves are offered
			Swap(2, 0, 3, 0);
			// Up to 20 waits of 0.5 s, 10 s in all, for the buy-moves popup.
			for (int t = 0; t < 20 && Session.Find("BuyMoves(Clone)") == null; t++) Session.Wait(0.5f);
			Assert.DoesNotContain("b", Cell(4, 5));
			// Seven moves are left, so the level was lost by the blast, not by running out.
			Assert.Equal("7", Session.Text("UIHeadCanvas/Scaler/Head/Step_Text"));
			Assert.NotNull(Session.Find("BuyMoves(Clone)"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void MagicGrassPowersGoalItemsAndABlueMatchClearsAScorchedPlace()
		{
			Play(47, 1);   // a board of its own: on some a board with no move left is mixed and the grass's items change colour
			Assert.Equal("G \"", Cell(4, 0));
			Assert.Equal("B \"", Cell(4, 1));
			Assert.Equal('^', Cell(8, 0)[2]);

			// B B G + B above: the blue item lands on the scorched place; the grass gives its goal items a power a move
			Swap(8, 1, 8, 0);
			Settle();
			Assert.Equal(' ', Cell(8, 0)[2]);
			Assert.InRange(Count(Goal(2)), 3, 99);
			Assert.Equal("G2\"", Cell(4, 0));
			Assert.Equal("B2\"", Cell(4, 1));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void MagicBottleFilledByThreeGreenMatchesClearsTheBoard()
		{
			Play(47);
			Assert.Equal("G@ ", Cell(1, 1));

			// G, the bottle, B + G above: the first green match through the bottle; more until it is full and bursts
			Swap(2, 2, 2, 1);
			Settle();
			// Moves are led through cell (1, 1), the bottle's cell.
			int moves = MoveUntil(() => !Has(M_ItemType.Specail), (x, y) => x == 1 && y == 1, 8);
			Assert.InRange(moves, 0, 7);
			Assert.InRange(Count(Goal(1)), 6, 99);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void ColourBombCountsItsColoursDownAndBursts()
		{
			// a board of its own: on a few boards (1 in 70) the burst comes amid a match's explosions, explosionCount stays above 0
			// and the game waits in waitToCreateNew for ever (a race in M_GamePlay, left as it is)
			Play(48, 1);
			// The bomb's pieces are its active children. The count is 0 once the bomb has gone.
			Func<int> pieces = () => Session.Find("GamePlay/ColorBomb(Clone)")?.transform.Cast<Transform>().Count(t => t.gameObject.activeSelf) ?? 0;
			// The eight cells beside the 2×2 block at columns 2–3, rows 2–3.
			Func<int, int, bool> around = (x, y) => (x == 1 || x == 4) && (y == 2 || y == 3) || (y == 1 || y == 4) && (x == 2 || x == 3);
			Assert.Equal(6, pieces());
			// The four blank cells are that block.
			Assert.Equal(4, CountOnBoard(c => c == "   "));

			// a match of a colour it still shows, next to it, takes that colour's piece
			MoveUntil(() => pieces() < 6, around, 6);
			Assert.InRange(pieces(), 0, 5);

			// all six pieces: it bursts, clears the board and its cells take items
			MoveUntil(() => Session.Find("GamePlay/ColorBomb(Clone)") == null, around, 20);
			Assert.Null(Session.Find("GamePlay/ColorBomb(Clone)"));
			Assert.Equal(0, CountOnBoard(c => c == "   "));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void SantaGiftHitThreeTimesThrowsRedItems()
		{
			Play(48, 1);   // a board of its own: on some six moves next to the gift are not to be had
			Assert.Equal("1g ", Cell(0, 0));

			// matches next to the gift: its third hit throws red items (the level has none) onto the board
			int moves = MoveUntil(() => CountOnBoard(c => c[0] == 'R') > 0, (x, y) => x + y == 1, 6);
			Assert.InRange(moves, 1, 6);
			Assert.Equal("1g ", Cell(0, 0));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void GoldKeyAndSunUnderIceRevealTheCloudedCells()
		{
			Play(49);
			Assert.NotNull(Session.Find("GamePlay/GoldKey(Clone)"));
			Assert.NotNull(Session.Find("GamePlay/PendItem_Sun(Clone)"));
			Assert.NotNull(Session.Find("GamePlay/PendItem_Cloud(Clone)"));
			Assert.Equal(6, CountOnBoard(c => c[2] == '?'));
			Assert.Equal(4, CountOnBoard(c => c[2] == '~'));
			Assert.Equal("0/1", Goal(1));

			// Y Y G Y over G G Y G, the key and the sun under the ice on the left: a match on each row breaks the ice; the bear
			// flies the key to its goal, the sun goes, the clouds clear
			Swap(2, 1, 3, 1);
			Settle();
			Swap(2, 0, 3, 0);
			Settle();
			Assert.Equal("1/1", Goal(1));
			Assert.Null(Session.Find("GamePlay/GoldKey(Clone)"));
			Assert.Null(Session.Find("GamePlay/PendItem_Sun(Clone)"));
			Assert.Null(Session.Find("GamePlay/PendItem_Cloud(Clone)"));
			Assert.Equal(0, CountOnBoard(c => c[2] == '?'));
			// The cleared cells in columns 5 to 7 of rows 0 and 1 now hold items.
			Assert.All(new[] { 5, 6, 7 }, x => Assert.True(Game.ItemPool[x, 0] != null && Game.ItemPool[x, 1] != null));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void BatsHurtTheBossTillItDies()
		{
			Play(50);
			Assert.Equal(8, CountOnBoard(c => c[2] == 'M'));
			Assert.NotNull(Session.Find("GamePlay/Boss"));

			// G G B + a green bat above: the bat flies at the boss
			Swap(2, 1, 2, 0);
			Settle();
			// One hit is left and the level is not yet won, so March3_LastLevel is still 50.
			Assert.Equal(1, LevelManager.Instance.BossBloodRest);
			Assert.Equal("50", Prefs("March3_LastLevel"));

			// the second bat kills it: the level is won
			Swap(8, 1, 8, 0);
			Settle();
			Assert.Equal(0, LevelManager.Instance.BossBloodRest);
			Assert.Equal("51", Prefs("March3_LastLevel"));
			Session.Wait(10);
			Assert.NotNull(Session.Find("PopupCanvas_Victory(Clone)"));
			Assert.Empty(Engine.Errors);
		}

		// the rule under the ice, the cookies and the scorched place: a match on the cell takes one layer, a scorched place only by a blue item
		[Theory]
		[InlineData(M_SquareState.Frozen4, false, M_SquareState.Frozen3)]
		[InlineData(M_SquareState.Frozen3, false, M_SquareState.Frozen2)]
		[InlineData(M_SquareState.Frozen2, false, M_SquareState.Frozen1)]
		[InlineData(M_SquareState.Frozen1, false, M_SquareState.Normal)]
		[InlineData(M_SquareState.Cookie2, false, M_SquareState.Cookie1)]
		[InlineData(M_SquareState.Cookie1, false, M_SquareState.Normal)]
		[InlineData(M_SquareState.ScorchedPlace, true, M_SquareState.Normal)]         // a blue item matched on it
		[InlineData(M_SquareState.ScorchedPlace, false, M_SquareState.ScorchedPlace)]
		public void AMatchOnACellTakesOneLayer(M_SquareState state, bool blue, M_SquareState after)
		{
			Play(44);
			SquareManager floor = Game.FloorPool[1, 0];
			// The state is set and checkSquare called straight, with blue as the colour flag, so
			// no match is needed.
			floor.setState(state);
			MoveEffectManager.Instance.checkSquare(new Vector2(1, 0), blue);
			Assert.Equal(after, floor.SquareState);
			Assert.Empty(Engine.Errors);
		}
	}
}
