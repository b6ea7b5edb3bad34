// Hearts and get more lives, the shop, remove ads and the special offer: no purchase without the billing stand-in paying.
using System;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Each test starts from its own prefs file, written beforehand by Saved where hearts, a clock
	/// stamp or a purchase window must be set; Device.VideoReady and Device.PayPurchases decide
	/// whether a video or a purchase goes through.
	/// </summary>
	public class ShopTest : GameTest
	{
		const string Heart = "UIHead/Scaler/Head/Heart";
		const string Gold = "UIHead/Scaler/Head/Golds/Gold_Text";
		const string ShopBg = "Shop(Clone)/Scaler/Scaler/Background_Level";
		const string GetMoreBg = "GetMore(Clone)/Scaler/Scaler/Background_Level";

		/// <summary>
		/// Unix seconds now; the saved stamps of unlimited lives and of the special offer are
		/// written as this minus an age in seconds.
		/// </summary>
		static long Epoch => DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		// the heart clock: seconds of DateTime.Now, as M_GameData.UpdateHeart counts them
		static long HeartClock => DateTime.Now.Ticks / 10000000L % 10000000;

		[Fact]
		public void ALostLevelTakesAHeartAndGetMoreRefillsIt()
		{
			ToMap();
			// Five hearts, the starting count, show as FULL in place of a timer.
			Assert.Equal("FULL", Session.Text(Heart + "/Heart_Text"));
			PlayLevel(1);
			// By Swap's (x - 4) * 160, (y - 4) * 160 the offset (-480, -640) is cell (1, 0), the
			// neighbour of the top-left item pressed here.
			Session.Press(Session.PathOf(M_GamePlay.Instance.ItemPool[0, 0]) + "/Item");
			Session.Drag(-480, -640);
			Session.Release();
			Session.Wait(2);
			Session.Click("MeunCanvas/Buttons/Quit");
			// Leaving through Exit loses the level; the 12-second wait covers the way back to the
			// map.
			Session.Click("ExitLevelCanvas(Clone)/Scaler/Button_Exit");
			Session.Wait(12);

			Assert.Equal("MapSence", Application.loadedLevelName);
			// One heart is gone: four left, and the refill timer runs under half an hour, shown as
			// 29:ss.
			Assert.Equal("4", Session.Text(Heart + "/Heart_Image/Heart_Text"));
			Assert.StartsWith("29:", Session.Text(Heart + "/Heart_Text"));
			Device.VideoReady = true;
			Session.Click(Heart);
			Session.Wait(1);
			// The refill costs 40 gold, one missing heart at 200 - 40 x 4.
			Assert.Equal("40", Session.Text(GetMoreBg + "/RefillLives/GoldBar/Text_Count"));
			Device.VideoReady = false;
			// With no video ready the ads button only shows the not-ready notice and gives no
			// heart.
			Session.Click(GetMoreBg + "/AdsButton");
			Session.Wait(1);
			Assert.NotNull(Session.Find("VideoNotReady(Clone)"));
			Assert.Equal("4", Prefs("March3_HeartLeft"));

			Session.Click(GetMoreBg + "/RefillLives");
			// Refilling restores five hearts and takes the 40 gold: 200 - 40 = 160.
			Assert.Equal("5", Prefs("March3_HeartLeft"));
			Assert.Equal("160", Session.Text(Gold));
			Assert.Equal("FULL", Session.Text(Heart + "/Heart_Text"));
		}

		// a second tap on refill while the screen flies off takes no more gold
		[Fact]
		public void RefillTappedTwiceCostsOnce()
		{
			// Three hearts with a fresh stamp, so none come back on the map and the refill costs
			// 200 - 40 x 3 = 80.
			Saved(("int", "March3_HeartLeft", 3), ("float", "March3_TimeStamp", HeartClock), ("int", "March3_Timer", 1800));
			ToMap();
			Session.Click(Heart);
			Session.Wait(1);
			Session.Click(GetMoreBg + "/RefillLives");
			Session.Click(GetMoreBg + "/RefillLives");
			// Read at once after both taps: five hearts and 200 - 80 = 120 gold, a single charge.
			Assert.Equal("5", Prefs("March3_HeartLeft"));
			Assert.Equal("120", Prefs("March3_PlayerGold"));
			Session.Wait(1);
			Assert.Null(Session.Find("GetMore(Clone)"));
			Assert.Equal("120", Session.Text(Gold));
		}

		[Fact]
		public void ShopGivesNothingUnpaidAndCancelCloses()
		{
			ToMap();
			Device.VideoReady = true;
			Session.Click("UIHead/Scaler/Head/Golds");
			Device.VideoReady = false;
			Assert.Equal("200", Session.Text("Shop(Clone)/Scaler/Scaler/Golds/Gold_Text"));
			// Without PayPurchases the first pack gives no gold and leaves the ads flag unset,
			// even after three seconds.
			Session.Click(ShopBg + "/Buy1");
			Session.Wait(3);
			Assert.Equal("200", Prefs("March3_PlayerGold"));
			Assert.Null(Prefs("March3_IsPlayAds"));
			Session.Click(ShopBg + "/Ads");
			Assert.NotNull(Session.Find("VideoNotReady(Clone)"));

			// Close removes the shop within two seconds; the header's gold is unchanged.
			Session.Click("Shop(Clone)/Scaler/Scaler/Button_Close");
			Session.Wait(2);
			Assert.Null(Session.Find("Shop(Clone)"));
			Assert.Equal("200", Session.Text(Gold));
		}

		[Fact]
		public void RemoveAdsOnlyWhenBillingPays()
		{
			// half an hour of unlimited lives left, which buying no-ads leaves as it is
			Saved(("string", "March3_UnlimitedLivesTimeStamp", Epoch - 1800), ("int", "March3_UnlimitedLivesTimeInSeconds", 3600));
			ToMap();
			Session.Click("UIHead/Scaler/Head/Golds");
			Session.Click(ShopBg + "/NoAds");
			Session.Wait(1);
			Session.Click("RemoveAds(Clone)/Scaler/Scaler/Background_Level/Buy");
			Session.Wait(3);
			// The first buy goes unpaid, so the ads flag stays unset.
			Assert.Null(Prefs("March3_IsPlayAds"));

			Device.PayPurchases = true;
			Session.Click("RemoveAds(Clone)/Scaler/Scaler/Background_Level/Buy");
			Session.Wait(2);
			// A paid buy writes 0 to the ads flag, closes the popup and hides the shop's NoAds
			// image.
			Assert.Equal("0", Prefs("March3_IsPlayAds"));
			Assert.Null(Session.Find("RemoveAds(Clone)"));
			Assert.False(Session.Find(ShopBg + "/NoAds").GetComponent<UnityEngine.UI.Image>().enabled);
			// Of 3600 seconds stamped 1800 seconds before the start about 1800 remain; the lower
			// bound of 1790 allows for the seconds the waits use.
			Assert.InRange(M_GameData.GetLifeUnlimitedTimeLeft(), 1790, 1800);
		}

		[Fact]
		public void SpecialOfferCountsDownAndBuysGoldAndAnHourOfLives()
		{
			// The start stamp is 3610 seconds old, so the button shows 22:59, hours and minutes of
			// 86400 - 3610 = 82790 seconds (22 h 59 min 50 s); the panel adds the seconds.
			Saved(("int", "March3_LastLevel", 8), ("string", "March3_StartTimeStamp", Epoch - 3610));
			ToMap();
			Assert.Equal("22:59", Session.Text("UIHead/Scaler/SpecialOfferButton/TimeLeft"));
			Session.Click("UIHead/Scaler/SpecialOfferButton");
			Session.Wait(1);
			Assert.StartsWith("22:59:", Session.Text("SpecialOffer(Clone)/Scaler/Scaler/Text"));
			Session.Click("SpecialOffer(Clone)/Scaler/Scaler/BUY");
			Session.Wait(2);
			// Unpaid, the buy leaves gold at 200 and the offer button in place.
			Assert.Equal("200", Prefs("March3_PlayerGold"));
			Assert.NotNull(Session.Find("UIHead/Scaler/SpecialOfferButton"));

			Device.PayPurchases = true;
			Session.Click("UIHead/Scaler/SpecialOfferButton");
			Session.Wait(1);
			Session.Click("SpecialOffer(Clone)/Scaler/Scaler/BUY");
			Session.Wait(3);
			// Paid, the offer adds 599 gold (200 + 599 = 799), removes its button and starts an
			// hour of unlimited lives, shown as 1H0M or, seconds later, 59:5x.
			Assert.Equal("799", Session.Text(Gold));
			Assert.Null(Session.Find("UIHead/Scaler/SpecialOfferButton"));
			Assert.Matches("^(1H0M|59:5[0-9])$", Session.Text(Heart + "/Heart_Text"));
			Assert.True(M_GameData.IsLifeUnlimited());
		}

		// a time stamp an hour old gives two hearts, never more than five; less than half an hour gives none
		[Theory]
		[InlineData(2, 60, "4")]
		[InlineData(4, 60, "5")]
		[InlineData(0, 20, "0")]
		[InlineData(1, 600, "5")]
		public void HeartsComeBackEveryHalfHour(int hearts, int minutesAgo, string shown)
		{
			// The stamp is set back minutesAgo minutes on the heart clock, so the hearts due are
			// added before the map shows them.
			Saved(("int", "March3_HeartLeft", hearts), ("float", "March3_TimeStamp", HeartClock - minutesAgo * 60), ("int", "March3_Timer", 1800));
			ToMap();
			Assert.Equal(shown, Session.Text(Heart + "/Heart_Image/Heart_Text"));
			Assert.Equal(shown, Prefs("March3_HeartLeft"));
		}

		// the shop's packs: 100, 550, 1200 gold; the two larger turn ads off
		[Theory]
		[InlineData(0, 300, null)]
		[InlineData(1, 750, "0")]
		[InlineData(2, 1400, "0")]
		public void ShopPacks(int pack, int gold, string playAds)
		{
			ToMap();
			Device.PayPurchases = true;
			Session.Click("UIHead/Scaler/Head/Golds");
			// Buy0, Buy1 and Buy2 add their pack to the starting 200 gold, for example pack 1: 200
			// + 550 = 750; pack 0 leaves the ads flag unset.
			Session.Click(ShopBg + "/Buy" + pack);
			Session.Wait(3);
			Assert.Equal(gold.ToString(), Session.Text(Gold));
			Assert.Equal(playAds, Prefs("March3_IsPlayAds"));
		}

		// refilling to five costs 200 - 40 x hearts; with five the refill is not offered
		[Theory]
		[InlineData(0, "200")]
		[InlineData(3, "80")]
		[InlineData(5, null)]
		public void RefillPrice(int hearts, string price)
		{
			// A fresh stamp so no heart returns before the popup opens; with five hearts there is
			// no price text, Find returns null and so the expected price is null.
			Saved(("int", "March3_HeartLeft", hearts), ("float", "March3_TimeStamp", HeartClock), ("int", "March3_Timer", 1800));
			ToMap();
			Session.Click(Heart);
			Session.Wait(1);
			GameObject refill = Session.Find(GetMoreBg + "/RefillLives/GoldBar/Text_Count");
			Assert.Equal(price, refill == null ? null : Session.TextOf(refill));
		}
	}
}
