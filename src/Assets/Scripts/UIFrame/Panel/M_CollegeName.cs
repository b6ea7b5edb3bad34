//Colleges the player can join; 0 is none, server ids are 100000 + value.
public enum M_CollegeName
{
	Duggly = 1,
	Kilysicy = 3,
	Hepathet = 5
}
