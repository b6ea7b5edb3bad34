//Daily bonus kinds: Gold, then the tools as M_Tool_Type + 2.
public enum BonusType
{
	Gold = 1
}
