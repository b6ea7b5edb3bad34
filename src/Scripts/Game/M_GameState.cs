//States of the board's game loop in M_GamePlay.
public enum M_GameState
{
	start = 0,
	waitToPlay,
	playing,
	checkAndChange,
	waitToCheck,
	waitToCreateNew,
	waitToReset,
	waitToFiveMarchExplosion,
	waitToColorBomb,
	useTools,
	waitToolLaunch,
	justWait,
	harvest,
	levelComplete,
	gameOver
}
