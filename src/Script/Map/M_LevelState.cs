//Saved state of a level button on the map: normal or boss level, not yet passed (_N) or passed (_P).
public enum M_LevelState
{
	EMPTY = 0,
	NORMAL_N = 1,
	NORMAL_P = 2,
	BOSS_N = 3,
	BOSS_P = 4
}
