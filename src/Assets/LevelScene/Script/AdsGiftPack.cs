//A star gift pack: opened after _level more stars, it holds three different gifts (0..4 tools, 5 gold, 6 unlimited lives).
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AdsGiftPack
{
	const int GiftKinds = 7;
	const int GiftCount = 3;

	public int _level;

	public List<int> getGiftList()
	{
		List<int> kinds = new List<int>(GiftKinds);
		for (int i = 0; i < GiftKinds; ++i) kinds.Add(i);
		List<int> gifts = new List<int>(GiftCount);
		for (int i = 0; i < GiftCount; ++i)
		{
			int n = Random.Range(0, kinds.Count);
			gifts.Add(kinds[n]);
			kinds.RemoveAt(n);
		}
		return gifts;
	}
}
