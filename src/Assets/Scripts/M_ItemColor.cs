//Item colours: 1..6 the base colours (equal to Collections 1..6), values below Color_SnowMan match, magic bottles are 100 + base colour.
public enum M_ItemColor
{
	Color_Null = 0,
	Color_G = 1,
	Color_Y = 2,
	Color_B = 3,
	Color_R = 4,
	Color_V = 5,
	Color_O = 6,
	Color_Bless = 7,
	Color_SnowMan = 8,
	Color_Dragon1 = 9,
	Color_Dragon2 = 10,
	Color_Dragon3 = 11,
	Color_specail = 12,
	Color_specail_Pos1 = 13,
	Color_specail_Pos2 = 14,
	Color_specail_Pos3 = 15,
	Color_specail_Scoreched = 16
}
