// Stand-in for MetaUnity, the ads and billing SDK bridge the game uses on iOS: it answers as the Android device
// stand-in does: no ad is ready, events are dropped, a purchase answers unpaid unless a test's own call says otherwise.
using System.Linq;
using UnityEngine;

public class MetaUnity
{
	const int AWARD_AD = 2097153, SHOW_AWARD_AD = 2097154, BUY = 13631490;
	static MetaUnity instance;
	public static MetaUnity GetInstance() => instance ?? (instance = new MetaUnity());

	public void invokeMeta(int id) => invokeMeta(id, string.Empty);
	public void invokeMeta(int id, string json)
	{
		if (id == BUY) Device.Answer("iapBuy", new object[] { json });
		else if (id == SHOW_AWARD_AD) Device.Answer("showAdVideo", new object[0]);
		else Device.Answer("meta" + id, new object[] { json });
	}
	public bool IfHasAds(int id) => id == AWARD_AD && Device.VideoReady;

	public static string JsonStr(params object[] keyValues) =>
		"{" + string.Join(",", Enumerable.Range(0, keyValues.Length / 2).Select(i => "\"" + keyValues[2 * i] + "\":\"" + keyValues[2 * i + 1] + "\"")) + "}";
}
