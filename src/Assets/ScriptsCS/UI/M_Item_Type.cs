//Pre-level items, as the indices 1..4 M_GameData.AddPreItem takes.
public static class M_Item_Type
{
	public const int Hint = 1;
	public const int Foward = 2;
	public const int Back = 3;
	public const int PlusDown = 4;
}
