//In-level tools, in the order of the tool buttons and of the gift indices.
public enum M_Tool_Type
{
	Hammer = 0,
	ExchangeItems = 1,
	FlyBroom = 2,
	ResetAllItems = 3,
	MagicCap = 4
}
