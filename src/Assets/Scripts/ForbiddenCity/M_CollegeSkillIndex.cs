//College skills as numbered in a level file's CS line.
public enum M_CollegeSkillIndex
{
	Skill_0_BlessItem = 0,
	Skill_1_PositiveCreate = 1,
	Skill_2_CreateSquareMarch = 2,
	Skill_3_CreateFourMarch_C = 3,
	Skill_4_FindKey = 4,
	Skill_5_CleanIce = 5,
	Skill_6_CleanBlock = 6,
	Skill_7_CleanBook = 7,
	Skill_8_CleanSantaGift = 8,
	Skill_9_CleanLock = 9,
	Skill_10_CleanScorchedPlace = 10,
	Skill_11_BreakDragonEgg = 11,
	Skill_12_CreateCrossMarch = 12,
	Ness = 13
}
