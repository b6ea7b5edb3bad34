//Rewarded-video packs on the map.
public enum M_VungleAds
{
	Ads_AdsRevive = 0,
	Ads_Pack_Level_109 = 1
}
