//Maps fought over by the colleges, 0..M_Functions.MaxMapIndex; 5 and 6 are the two boss maps no code names.
public enum M_FightMaps
{
	LuxMagicSchool = 0,
	SchoolCeremony = 1,
	ChristmasParty = 2,
	ForbiddenForest = 3,
	PrankToyShop = 4,
	FinalMagicQuiz = 7
}
