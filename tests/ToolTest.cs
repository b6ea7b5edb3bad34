// In-level tools (hammer, broom, magic cap, exchange hands, shuffle), the tool popup's gold and shop, and the college skills of a CS line.
using System.Collections.Generic;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class ToolTest : GameTest
	{
		const string Tools = "MeunCanvas/Tools/";
		const string Buy = "GetMoreTool(Clone)/Scaler/Scaler/Background_Level/Buy";
		static M_GamePlay Game => M_GamePlay.Instance;

		/// <summary>Level n as the last level reached, with all five tools (the title unlocks them past level 32).</summary>
		void ToLevel(int n, params (string, string, object)[] prefs)
		{
			// The last level reached is written first, ahead of the test's own prefs.
			Saved(prefs.Prepend(("int", "March3_LastLevel", n)).ToArray());
			ToMap();
			PlayLevel(n);
			Settle();
		}

		/// <summary>Waits until the board takes input again.</summary>
		static void Settle()
		{
			// Up to 200 waits of 0.1 s, about 20 s, before the assert fails.
			for (int t = 0; t < 200 && Game.m_gameState != M_GameState.playing; t++) Session.Wait(0.1f);
			Assert.Equal(M_GameState.playing, Game.m_gameState);
		}

		/// <summary>A tap on a board cell: an item's child "Item" takes the mouse, a stone itself.</summary>
		static void Tap(int i, int j)
		{
			GameObject g = Game.ItemPool[i, j];
			// Item paths get the child "/Item" appended; a stone's path is used as it is.
			Session.Press(Session.PathOf(g) + (Kind(g) == M_ItemType.Stone ? "" : "/Item"));
			Session.Release();
		}
		static M_ItemType Kind(GameObject g) => g.GetComponent<ItemManager>().ItemType;
		static M_ItemColor Colour(GameObject g) => g.GetComponent<ItemManager>().m_Color;
		static IEnumerable<(int i, int j)> Cells() => Enumerable.Range(0, 81).Select(k => (k % 9, k / 9));

		/// <summary>Tool button t (1..5), then the cells; waits for the board.</summary>
		static void UseTool(int t, params (int i, int j)[] cells)
		{
			Session.Click(Tools + "Tool" + t + "/Button");
			foreach ((int i, int j) in cells) Tap(i, j);
			Session.Wait(2);
			Settle();
		}

		// three of a colour in a row or column through (i, j) once the colours are as given
		static bool InRun(M_ItemColor[,] c, int i, int j)
		{
			int Run(int di, int dj)
			{
				int n = 1;
				// Counts matching colours on both sides; the cell itself is counted once. For
				// example, two of the same colour beyond it and none before it gives 3.
				for (int s = 1; i + s * di < 9 && j + s * dj < 9 && c[i + s * di, j + s * dj] == c[i, j]; s++) n++;
				for (int s = 1; i - s * di >= 0 && j - s * dj >= 0 && c[i - s * di, j - s * dj] == c[i, j]; s++) n++;
				return n;
			}
			// Run(1, 0) walks along i, Run(0, 1) along j.
			return Run(1, 0) >= 3 || Run(0, 1) >= 3;
		}
		static M_ItemColor[,] Colours()
		{
			M_ItemColor[,] c = new M_ItemColor[9, 9];
			foreach ((int i, int j) in Cells()) c[i, j] = Colour(Game.ItemPool[i, j]);
			return c;
		}
		/// <summary>Two cells whose colours swapped make a run of three of the colour (neighbours; Color_Null any colour) or none (any two normal items).</summary>
		static ((int, int) a, (int, int) b) Swap(bool neighbours, M_ItemColor colour)
		{
			M_ItemColor[,] c = Colours();
			foreach ((int i, int j) a in Cells())
				foreach ((int i, int j) b in Cells())
				{
					bool near = System.Math.Abs(a.i - b.i) + System.Math.Abs(a.j - b.j) == 1;
					// Equal colours are skipped because swapping them changes nothing. Only normal
					// items take part.
					if (near != neighbours || c[a.i, a.j] == c[b.i, b.j] || Kind(Game.ItemPool[a.i, a.j]) != M_ItemType.Normal || Kind(Game.ItemPool[b.i, b.j]) != M_ItemType.Normal) continue;
					if (neighbours && colour != M_ItemColor.Color_Null && c[a.i, a.j] != colour) continue;
					(c[a.i, a.j], c[b.i, b.j]) = (c[b.i, b.j], c[a.i, a.j]);
					// For neighbours only b's new colour needs a run. For far pairs both cells are
					// checked, because neither may make a run.
					bool run = InRun(c, b.i, b.j) || !neighbours && InRun(c, a.i, a.j);
					(c[a.i, a.j], c[b.i, b.j]) = (c[b.i, b.j], c[a.i, a.j]);
					// Neighbours must make a run, far pairs must make none.
					if (run == neighbours) return (a, b);
				}
			// Thrown when the board holds no such pair.
			throw new Xunit.Sdk.XunitException("no such swap");
		}

		/// <summary>A swap on the board that makes a run of the colour (Color_Null any).</summary>
		static void SwapColour(M_ItemColor colour)
		{
			((int i, int j) a, (int i, int j) b) = Swap(true, colour);
			Session.Press(Session.PathOf(Game.ItemPool[a.i, a.j]) + "/Item");
			Session.Drag((b.i - 4) * 160, (b.j - 4) * 160);
			Session.Release();
		}

		[Fact]
		public void EachToolWorksOnItsTargetAndSpendsOneToolNoMove()
		{
			ToLevel(51);
			// hammer (Tool1): the item
			GameObject hit = Game.ItemPool[4, 4];
			UseTool(1, (4, 4));
			// Unity's == reports a destroyed object as null, so this holds where Assert.Null would
			// not.
			Assert.True(hit == null);
			// broom (Tool3): the column
			List<GameObject> column = Enumerable.Range(0, 9).Select(j => Game.ItemPool[2, j]).ToList();
			UseTool(3, (2, 4));
			Assert.All(column, g => Assert.True(g == null));
			// magic cap (Tool5): the colour
			M_ItemColor picked = Colour(Game.ItemPool[6, 6]);
			// Collected before the tool is used, since afterwards these items are gone.
			List<GameObject> same = Cells().Select(c => Game.ItemPool[c.i, c.j]).Where(g => Colour(g) == picked).ToList();
			UseTool(5, (6, 6));
			Assert.All(same, g => Assert.True(g == null));
			// exchange hands (Tool2): two items trade places
			((int i, int j) a, (int i, int j) b) = Swap(false, M_ItemColor.Color_Null);
			GameObject first = Game.ItemPool[a.i, a.j], second = Game.ItemPool[b.i, b.j];
			UseTool(2, a, b);
			Assert.Same(first, Game.ItemPool[b.i, b.j]);
			Assert.Same(second, Game.ItemPool[a.i, a.j]);
			// shuffle (Tool4): items move
			Dictionary<GameObject, (int, int)> before = Cells().ToDictionary(c => Game.ItemPool[c.i, c.j], c => c);
			UseTool(4, (0, 0));
			// At least one item seen before now sits at a different cell. Items made since the
			// shuffle are not in before, so they don't count.
			Assert.Contains(Cells(), c => before.TryGetValue(Game.ItemPool[c.i, c.j], out (int, int) was) && was != c);

			Assert.Equal("6", Session.Text("UIHeadCanvas/Scaler/Head/Step_Text"));
			// Each of the five tools is used once. The keys run from Count0 to Count4, and each
			// now holds 1.
			for (int t = 0; t < 5; t++) Assert.Equal("1", Prefs("March3_Tools_Count" + t));
			Assert.Equal("1", Session.Text(Tools + "Tool1/suiliang_diban/Text_Count"));
			Assert.Empty(Engine.Errors);
		}

		// CS skill/_/need/param: skill 0 blesses goal-coloured items (green fills it), 3 makes a row or column clearer (yellow), 12 a cross (red)
		[Theory]
		[InlineData(53, M_ItemColor.Color_G, M_ItemType.Normal)]
		[InlineData(54, M_ItemColor.Color_Y, M_ItemType.FourMarch_Column)]
		[InlineData(55, M_ItemColor.Color_R, M_ItemType.CrossMarch)]
		public void RemovingTheSkillColourLaunchesTheCollegeSkill(int level, M_ItemColor colour, M_ItemType made)
		{
			ToLevel(level);
			// blessed items carry power, the row or column clearer is either
			int Made() => Cells().Select(c => Game.ItemPool[c.i, c.j]).Count(g => g != null && (made == M_ItemType.Normal ? g.GetComponent<ItemManager>().m_Power > 1
				: Kind(g) == made || made == M_ItemType.FourMarch_Column && Kind(g) == M_ItemType.FourMarch_Row));
			SwapColour(colour);
			// while the skill man casts the board waits: what it makes is the board's only change
			int before = -1;
			// before is taken the first time the skill is seen launching. The loop then waits, up
			// to 10 s in all, for Made to grow past it.
			for (int t = 0; t < 100 && (before < 0 || Made() <= before); t++)
			{
				Session.Wait(0.1f);
				if (before < 0 && LevelManager.Instance.isCollegeSkillLaunching) before = Made();
			}
			// A value of -1 here means the launch was never seen.
			Assert.InRange(before, 0, 80);
			Assert.True(Made() > before);
			Settle();
			Assert.Equal("19", Session.Text("UIHeadCanvas/Scaler/Head/Step_Text"));
			// After the skill fires, the collection reads below its full 3.
			Assert.Matches("^[0-2]/3$", Session.Text("UIHeadCanvas/Scaler/Head/CollegeSkill/Collections"));
			Assert.Empty(Engine.Errors);
		}

		// ClickUp lets a tool take: the broom alone a special, the magic cap no obstacle, the hands only normal items (they then wait for a second)
		[Theory]
		[InlineData(1, 4, 4, false)]
		[InlineData(1, 2, 4, true)]
		[InlineData(3, 4, 4, true)]
		[InlineData(5, 6, 4, true)]
		[InlineData(5, 2, 4, false)]
		[InlineData(2, 6, 4, false)]
		[InlineData(4, 4, 4, false)]
		public void WhatEachToolTakes(int tool, int i, int j, bool taken)
		{
			ToLevel(52);
			// Row 4 holds a stone at 2, a special at 4 and a row clearer at 6; these are the cells
			// the cases tap.
			Assert.Equal(new[] { M_ItemType.Stone, M_ItemType.Specail, M_ItemType.FourMarch_Row }, new[] { 2, 4, 6 }.Select(x => Kind(Game.ItemPool[x, 4])));
			Session.Click(Tools + "Tool" + tool + "/Button");
			Tap(i, j);
			// The hands take a second item before they act.
			if (tool == 2) Tap(0, 0);
			Session.Wait(3);
			// 2 means the tool was not spent; 1 means it took the cell.
			Assert.Equal(taken ? "1" : "2", Session.Text(Tools + "Tool" + tool + "/suiliang_diban/Text_Count"));
		}

		// five moves left and no goal collected since (level 51 spawns no blue): 2.7 s later a tool shows its guide for ten seconds
		[Fact]
		public void StuckWithFiveMovesLeftAToolIsShownForTenSeconds()
		{
			ToLevel(51);
			SwapColour(M_ItemColor.Color_Null);
			string[] Guides() => Enumerable.Range(1, 5).Select(t => Session.Find(Tools + "Tool" + t).GetComponent<SkeletonAnimation>().AnimationName).Where(a => a != null && a.StartsWith("huang_XZ_XH2_")).ToArray();
			// 3.5 s is past the 2.7 s delay. At 12.5 s the guide is still inside its 2.7 + 10 s
			// window, and by 14 s it is gone.
			Session.Wait(3.5f);
			Assert.Single(Guides());
			Session.Wait(9);
			Assert.Single(Guides());
			Session.Wait(1.5f);
			Assert.Empty(Guides());
		}

		// with none left the popup sells three for 190/290/390/490/690 gold (Tool1..5: hammer, hands, broom, shuffle, magic cap); short of gold it opens the shop
		[Theory]
		[InlineData(1, 0, 190, 190)]
		[InlineData(2, 1, 290, 289)]
		[InlineData(3, 2, 390, 1000)]
		[InlineData(4, 3, 490, 0)]
		[InlineData(5, 4, 690, 690)]
		public void ToolPopupSellsThreeForGoldOrOpensTheShop(int tool, int type, int price, int gold)
		{
			ToLevel(51, ("int", "March3_Tools_Count" + type, 0), ("int", "March3_PlayerGold", gold), ("int", "ifIsThePlayerFirstPlay", 0));
			Session.Click(Tools + "Tool" + tool + "/Button");
			Session.Wait(1);
			Assert.Equal(price.ToString(), Session.Text(Buy + "/GoldBar/Text_Count"));
			Session.Click(Buy);
			Session.Wait(2);
			// Gold equal to the price is enough: 190 gold buys at 190 and leaves 0. 289 is short
			// of 290, so the shop opens.
			bool bought = gold >= price;
			Assert.Equal(bought ? "3" : "0", Prefs("March3_Tools_Count" + type));
			Assert.Equal((bought ? gold - price : gold).ToString(), Prefs("March3_PlayerGold"));
			// The count label shows only once the tool has some left.
			Assert.Equal(bought, Session.Find(Tools + "Tool" + tool + "/suiliang_diban/Text_Count") != null);
			Assert.Equal(!bought, Session.Find("Shop(Clone)") != null);
		}

		// the title unlocks tools by the last level reached: one past 9, two past 18, three past 21, four past 25, five past 32
		[Theory]
		[InlineData(9, null)]
		[InlineData(10, "1")]
		[InlineData(22, "3")]
		[InlineData(33, "5")]
		public void TitleUnlocksToolsByLastLevel(int last, string unlocked)
		{
			Saved(("int", "March3_LastLevel", last));
			ToMap();
			// The limits are strict: a last level of 9 leaves the key unsaved, so it reads as
			// null.
			Assert.Equal(unlocked, Prefs("March3_Tools_UnclockNum"));
		}
	}
}
