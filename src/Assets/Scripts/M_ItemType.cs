//Item kinds: Normal, the multi-march items below FiveMarch, and from 6 up the kinds that are not clicked or hinted.
public enum M_ItemType
{
	Normal = 0,
	normal = Normal,
	SquareMarch = 1,
	CrossMarch = 2,
	FourMarch_Row = 3,
	FourMarch_Column = 4,
	FiveMarch = 5,
	Specail = 6,
	Dragon = 7,
	Stone = 8,
	Book = 9,
	SantaGift = 10,
	BombBox = 11,
	Boss = 12
}
