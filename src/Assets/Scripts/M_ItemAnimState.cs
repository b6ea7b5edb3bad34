//Animation state of an item on the board, ordered: the states before isMatched can still be clicked.
public enum M_ItemAnimState
{
	stay = 0,
	click,
	exchange,
	wave,
	isMatched,
	dead
}
