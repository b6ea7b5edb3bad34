//What a flying bat does on arrival, as MoveEffectManager.squareMarchEffect's n: 0 plain, 1 cross, 2 column, 3 row.
public enum SquareEffectStyle
{
	Change = 1,
	Combo = 2
}
