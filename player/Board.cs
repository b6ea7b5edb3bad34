// The player's view of the level's 9x9 board: a line a row, top row first.
using System.Linq;
using System.Text;
using UnityEngine;

namespace Player
{
	public static class Board
	{
		const string Colours = ".GYBRVOWS";   // M_ItemColor 0..8: none, green, yellow, blue, red, violet, orange, bless, snowman

		/// <summary>Board items are printed in the grid, not in the object tree; nor are the board's edges.</summary>
		public static bool IsBoardObject(GameObject g)
		{
			M_GamePlay p = M_GamePlay.Instance;
			if (p == null || g.GetComponents<ItemManager>().Length == 0 && g.GetComponents<SquareManager>().Length == 0 && !g.CompareTag("Edges")) return false;
			return true;
		}

		/// <summary>Each cell as item colour, item kind and cell state, e.g. "R- " a red row-clearer, "B ~" a blue item in ice, "G22" a green item of power 2 in two layers of ice; null outside a level.</summary>
		public static string Print()
		{
			M_GamePlay p = M_GamePlay.Instance;
			if (p == null || p.ItemPool == null || Application.loadedLevelName != "LevelSence") return null;
			StringBuilder b = new StringBuilder("board\n");
			for (int j = 8; j >= 0; j--)
			{
				for (int i = 0; i < 9; i++) b.Append(Cell(p, i, j)).Append(i < 8 ? " " : "\n");
			}
			return b.ToString();
		}

		public static string Cell(M_GamePlay p, int i, int j)
		{
			GameObject item = p.ItemPool[i, j];
			SquareManager floor = p.FloorPool[i, j];
			char c = ' ', k = ' ', f = ' ';
			if (item != null)
			{
				ItemManager m = item.GetComponents<ItemManager>().Length > 0 ? item.GetComponent<ItemManager>() : null;
				if (m != null)
				{
					int colour = (int)m.m_Color;
					c = colour > 100 ? char.ToLower(Colours[colour - 100]) : colour < Colours.Length ? Colours[colour] : '?';
					k = Kind(m.ItemType);
					if (k == ' ' && m.m_Power > 1) k = (char)('0' + Mathf.Min(m.m_Power, 9));   // a powered item (blessing, magic grass)
					if (m.ItemType >= M_ItemType.Stone && Strength(m, floor) > 0) c = (char)('0' + Mathf.Min(Strength(m, floor), 9));
					if (m.ItemType == M_ItemType.Dragon) c = (char)('1' + (m.m_Color - M_ItemColor.Color_Dragon1));   // egg, cracked egg, dragon
					if (m.m_Color == M_ItemColor.Color_specail_Scoreched) c = '^';
				}
				else c = '?';
			}
			if (floor != null) f = State(floor);
			// the hint: the items of a possible swap play HintStart, then HintLoop
			if (item != null && f == ' ' && item.GetComponentsInChildren<Animation>().Any(a => a.IsPlaying("HintStart") || a.IsPlaying("HintLoop"))) f = '*';
			return new string(new[] { c, k, f });
		}

		// A stone's or a book's strength is its cell's state (Block1..3, Book1..3); other obstacles count in m_Power.
		static int Strength(ItemManager m, SquareManager floor)
		{
			if (floor != null && (m.ItemType == M_ItemType.Stone || m.ItemType == M_ItemType.Book))
			{
				M_SquareState s = floor.SquareState;
				if (s >= M_SquareState.Block1 && s <= M_SquareState.Block3) return s - M_SquareState.Block1 + 1;
				if (s >= M_SquareState.Book1 && s <= M_SquareState.Book3) return s - M_SquareState.Book1 + 1;
			}
			return m.m_Power;
		}

		static char Kind(M_ItemType t)
		{
			switch (t)
			{
				case M_ItemType.FourMarch_Row: return '-';
				case M_ItemType.FourMarch_Column: return '|';
				case M_ItemType.CrossMarch: return '+';
				case M_ItemType.SquareMarch: return 'x';
				case M_ItemType.FiveMarch: return '5';
				case M_ItemType.Specail: return '@';
				case M_ItemType.Dragon: return 'D';
				case M_ItemType.Stone: return '#';
				case M_ItemType.Book: return 'K';
				case M_ItemType.SantaGift: return 'g';
				case M_ItemType.BombBox: return 'b';
				case M_ItemType.Boss: return 'M';
				default: return ' ';
			}
		}

		static char State(SquareManager s)
		{
			if ((int)s.SquareState >= (int)M_SquareState.PassObj_Bossin) return LevelManager.Instance.isModBoss ? 'M' : '?';   // under the boss, under a cloud
			if (s.isEmpty || s.SquareState == M_SquareState.Empty) return '_';
			if (s.isLock) return 'L';
			if (s.SquareState == M_SquareState.ScorchedPlace) return '^';
			if (s.SquareState == M_SquareState.Cookie1) return 'c';
			if (s.SquareState == M_SquareState.Cookie2) return 'C';
			if (s.SquareState >= M_SquareState.Frozen2 && s.SquareState <= M_SquareState.Frozen3) return (char)('2' + (s.SquareState - M_SquareState.Frozen2));
			if (s.SquareState == M_SquareState.Frozen4) return '4';
			if (s.isFrozen) return '~';
			if (s.SquareState == M_SquareState.MagicGrass) return '"';
			return ' ';
		}
	}
}
