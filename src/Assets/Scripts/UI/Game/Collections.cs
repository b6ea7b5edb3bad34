//Goal types of a level file (CIN lines), also the index base of LevelManager.m_Needs.
public enum Collections
{
	Item_G = 1,
	Item_Y = 2,
	Item_B = 3,
	Item_R = 4,
	Item_V = 5,
	Item_O = 6,
	Item_Bless = 7,
	Key_B = 8,
	Key_S = 9,
	Specail_P = 10,
	Specail_B = 11,
	Book = 13,
	Item_Dragon = 14,
	Cookie = 15,
	Donut = 16,
	Total = 17
}
