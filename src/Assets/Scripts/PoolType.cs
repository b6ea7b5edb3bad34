//Pooled effects; each name is a prefab under Resources/Effects. Kinds between FlyCookie and NormalItemRemoveMask carry an ItemManager.
public enum PoolType
{
	/// <summary>
	/// Zero is the default of an unset field, so an unset kind reads as None.
	/// </summary>
	None = 0,
	ItemDeadEffect,
	MultyExplosionEffect,
	Score_Show,
	IceBreak,
	CookieBreak,
	SkillBall,
	FlyDonut,
	FlyCookie,
	NormalItemRemoveMask
}
