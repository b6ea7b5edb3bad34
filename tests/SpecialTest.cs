// Special items: a match of four in a line, an L or five in a line makes one; a match sets one off; two swapped specials set off
// their combo; the five-march swapped with an item. The boards are placed (PREL); the random cells and refills take other colours.
// Level 41: G G B G on the bottom row with a G over the B (four), an L of blues a swap short, R R G R R up column 4 with an R beside
// the G (five), G G R G up column 8 with a G beside the R (four); G- G| in the top left corner, R| B+ B+ on row 6; yellows,
// violets and oranges around.
// Level 42: G- G R on the bottom row with a G over the R, G R R+ up column 3 with an R beside the G, R G G| on row 4 with a G over
// the R, G R Rx on row 7 with an R over the G; the only violet, the goal, at (8, 6).
// Level 43: a five-march over a five-march in the middle of 15 cells (four blues, a red line item and three reds), no other move.
using System;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class SpecialTest : GameTest
	{
		GameObject[,] before;

		/// <summary>Saved: level n reached, the day's bonus taken; from the title into level n; the board as it starts.</summary>
		void Play(int level)
		{
			Saved(("int", "March3_LastLevel", level), ("int", "ifIsThePlayerFirstPlay", 0), ("int", "TurnRewardTime", M_Functions.GetTimeStampToInt64() / 86400));
			ToMap();
			PlayLevel(level);
			// Array.Clone copies only the references, so each item can later be found wherever it
			// has dropped to.
			before = (GameObject[,])M_GamePlay.Instance.ItemPool.Clone();
		}

		static ItemManager At(int i, int j) => M_GamePlay.Instance.ItemPool[i, j]?.GetComponent<ItemManager>();
		/// <summary>Cells written as columns and rows, "x0-x1 y0-y1, x y, ...".</summary>
		static (int x, int y)[] Cells(string area) => area.Split(',', StringSplitOptions.RemoveEmptyEntries)
			.Select(part => part.Trim().Split(' ').Select(r => r.Split('-').Select(int.Parse).ToArray()).ToArray())
			.SelectMany(r => Enumerable.Range(r[0][0], r[0][^1] - r[0][0] + 1).SelectMany(x => Enumerable.Range(r[1][0], r[1][^1] - r[1][0] + 1).Select(y => (x, y))))
			.ToArray();
		/// <summary>Whether the item that stood at a cell when the level started is still on the board (anywhere: items drop).</summary>
		bool Kept((int x, int y) c) => M_GamePlay.Instance.ItemPool.Cast<GameObject>().Contains(before[c.x, c.y]);
		static bool Until(Func<bool> done, float seconds)
		{
			// Polls every 1/30 s, about a frame, so short-lived states are seen.
			for (float t = 0; t < seconds && !done(); t += 1 / 30f) Session.Wait(1 / 30f);
			return done();
		}

		/// <summary>Level 41: the swap lines up four in a row, four in a column, an L, five; the special stands where the swap put
		/// the item (or drops to the bottom when the cells under it went).</summary>
		[Theory]
		[InlineData(2, 1, 2, 0, M_ItemType.FourMarch_Column, M_ItemColor.Color_G, 0)]
		[InlineData(7, 2, 8, 2, M_ItemType.FourMarch_Row, M_ItemColor.Color_G, 0)]
		[InlineData(5, 0, 5, 1, M_ItemType.CrossMarch, M_ItemColor.Color_B, 1)]
		[InlineData(3, 2, 4, 2, M_ItemType.FiveMarch, M_ItemColor.Color_Null, 0)]
		public void MatchMakesASpecial(int i, int j, int x, int y, M_ItemType kind, M_ItemColor colour, int at)
		{
			Play(41);
			Swap(i, j, x, y);
			// The special is looked for in column x at row at. Row at can lie below y when the
			// cells under it went.
			Assert.True(Until(() => At(x, at)?.ItemType == kind && At(x, at).m_Color == colour, 2));
			// Level 41 starts with 10 moves, and the one swap spends one.
			Assert.Equal("9", Session.Text("UIHeadCanvas/Scaler/Head/Step_Text"));
			Assert.Empty(Engine.Errors);
		}

		/// <summary>Level 42: a match of three takes in a row item (its row goes), a column item (its column), a cross (the 3x3
		/// around it). Level 41: two specials swapped: a row and a column item clear the row and the column of the cell swapped to,
		/// a column item and a cross three rows and three columns, two crosses the 5x5 (each also sets off the specials it reaches).
		/// The items beside stay.</summary>
		[Theory]
		[InlineData(42, 2, 1, 2, 0, "0-1 0, 3-4 0, 8 0, 2 1", "2 0, 0 1, 8 1, 3 4")]
		[InlineData(42, 6, 5, 6, 4, "8 0-6, 7 4, 6 5", "6 4, 7 5, 3 4")]
		[InlineData(42, 2, 2, 3, 2, "2-4 3-5, 2 2", "3 2, 1 4, 3 1, 0 0")]
		[InlineData(41, 0, 8, 1, 8, "0-8 8, 1 0-8", "0 7, 2 7")]
		[InlineData(41, 3, 6, 4, 6, "0-8 5-7, 3-5 0-8", "2 4, 6 4, 0 8")]
		[InlineData(41, 4, 6, 5, 6, "3-7 4-8, 3 0-8", "2 6, 8 6, 5 3")]
		public void SpecialsGoOff(int level, int i, int j, int x, int y, string gone, string kept)
		{
			Play(level);
			Swap(i, j, x, y);
			// E.g. "0-8 8, 1 0-8" is row 8 and column 1: 17 cells.
			Assert.True(Until(() => Cells(gone).All(c => !Kept(c)), 2));
			Assert.All(Cells(kept), c => Assert.True(Kept(c)));
			Assert.Empty(Engine.Errors);
		}

		/// <summary>Level 42: a match takes in the bat; it flies to the goal's violet and takes it.</summary>
		[Fact]
		public void BatFliesToTheGoal()
		{
			Play(42);
			// The bat, as it stood at the start.
			GameObject bat = before[7, 7];
			Vector3 last = bat.transform.localPosition;
			Swap(5, 8, 5, 7);
			// The bat leaves the board when it is taken in, while the goal's violet is still
			// there.
			Assert.True(Until(() => !Kept((7, 7)), 1));
			Assert.True(Kept((8, 6)));
			// The last position seen before the bat is destroyed.
			Assert.True(Until(() => { if (bat != null) last = bat.transform.localPosition; return bat == null; }, 4));
			Assert.False(Kept((8, 6)));
			// Positions step by 160 a cell: (4, 2) gives (640, 320).
			Assert.Equal(new Vector3(4 * 160, 2 * 160), new Vector3(last.x, last.y));
			Assert.True(Kept((8, 5)));
			Assert.Empty(Engine.Errors);
		}

		/// <summary>Level 43: the five-march swapped with a blue takes every blue (lightnings strike at "launch"); with the red
		/// line item it turns every red into a line item, then sets them off; with the other five-march every item
		/// (one five-march stays).</summary>
		[Theory]
		[InlineData(3, 1, "4 1, 2 2, 3 1, 4 0, 6 0", "", "2-3 0, 5 0, 2 1, 5-6 1, 3 2, 5-6 2, 4 2")]
		[InlineData(5, 1, "4 1, 3 2, 2 1, 5-6 1", "3 2, 2 1, 6 1", "")]
		[InlineData(4, 2, "2-6 0, 2-3 1, 5-6 1, 2-3 2, 5-6 2", "", "")]
		public void FiveMarchSwap(int x, int y, string gone, string lines, string kept)
		{
			Play(43);
			Swap(4, 1, x, y);
			// Line items are made before anything goes. With no cells listed this holds at once.
			Assert.True(Until(() => Cells(lines).All(c => before[c.x, c.y].GetComponent<ItemManager>().ItemType is M_ItemType.FourMarch_Row or M_ItemType.FourMarch_Column), 3));
			Assert.True(Until(() => Cells(gone).All(c => !Kept(c)), 5));
			Assert.All(Cells(kept), c => Assert.True(Kept(c)));
			Assert.Empty(Engine.Errors);
		}

		/// <summary>Level 41: an item on the board's edge dragged outward past the slide but inside the edge margin swaps with
		/// nothing: the board and the moves stay.</summary>
		[Theory]
		[InlineData(8, 4, 730, 0)]
		[InlineData(4, 0, 0, -730)]
		public void EdgeDragOutwardSwapsNothing(int i, int j, float x, float y)
		{
			Play(41);
			Session.Press(i, j);
			Session.Drag(x, y);
			Session.Release();
			Session.Wait(1);
			Assert.Empty(Engine.Errors);
			// Every item is the same object in the same cell as at the start.
			Assert.Equal(before.Cast<GameObject>(), M_GamePlay.Instance.ItemPool.Cast<GameObject>());
			Assert.Equal("10", Session.Text("UIHeadCanvas/Scaler/Head/Step_Text"));
		}

		/// <summary>Level 41 as a special collection with the first and third goals open: a special dropped in for the third goal
		/// counts down the third goal and takes the third place; the second goal stays.</summary>
		[Fact]
		public void SpecialForTheThirdGoal()
		{
			Play(41);
			LevelManager level = LevelManager.Instance;
			level.isMod_SpecailCollect = true;
			level.m_Collection1 = level.m_Collection3 = Collections.Specail_P;
			(level.SpecialNeed1, level.SpecialNeed2, level.SpecialNeed3) = (20, 0, 20);
			UnityEngine.Random.InitState(5);   // the refill drops in a special for the third goal
			Swap(2, 1, 2, 0);
			Session.Wait(3);
			Assert.Equal(0, level.SpecialNeed2);
			Assert.True(level.SpecialNeed3 < 20);
			// Each third-goal special taken in is one fewer needed; e.g. SpecialNeed3 at 19 means
			// one Pos3 item on the board.
			Assert.Equal(20 - level.SpecialNeed3, M_GamePlay.Instance.ItemPool.Cast<GameObject>().Count(o => o?.GetComponent<ItemManager>().m_Color == M_ItemColor.Color_specail_Pos3));
			Assert.Empty(Engine.Errors);
		}
	}
}
