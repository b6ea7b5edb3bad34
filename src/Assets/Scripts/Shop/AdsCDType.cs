//Rewarded videos with their own cool-down.
public enum AdsCDType
{
	Ads_AddGold = 0,
	Ads_AddHeart = 1
}
