//Animations of special items, numbered as the Collections they stand for.
public enum M_SpecialAnim
{
	PCItem_G = 1,
	PCItem_Y = 2,
	PCItem_B = 3,
	PCItem_R = 4,
	PCItem_V = 5,
	PCItem_O = 6,
	Pumpking = 10,
	Box = 11
}
