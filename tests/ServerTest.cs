// The game server's data: friends' scores and the player's place among them, the colleges' map ranks, a failed request,
// a profile picture. Nothing in the game creates WebServerHelper or TestFB: a test adds them and calls them as a caller would.
using System.Linq;
using Player;
using UnityEngine;
using WEBSERVER;
using Xunit;

namespace Tests
{
	public class ServerTest : GameTest
	{
		const string Ranks = "ChallengePanel/Scaler/Scaler/Background_Level/Background/Friends/Panel/Rank/Friends";

		[Fact]
		public void FriendScoresFetchedAgainRankThePlayerFirst()
		{
			// the player had been third on level 1 and has since beaten both friends' scores there
			Saved(("string", M_Functions.FBID, "2001"), ("int", "March3_Score_Level1", 6000), ("int", "March3_PlayerRankInLevel1", 2));
			ToMap();
			WebServerHelper server = WebServerHelper.GetInstance();
			server.Login("2001", "Dana", "", "100001");
			// Fetched twice. The ranks below are read after the second fetch.
			server.GetFriendsScores("token");
			Session.Wait(1);
			server.GetFriendsScores("token");
			Session.Wait(1);
			Session.Call("ChallengePanel", "SetActive", "true");
			Session.Call("ChallengePanel", "Level_ChallengeManager.initLevel", "1");
			Session.Wait(1);
			// Scores high to low. The first row has no suffix and the later rows of the same name
			// are #2 and #3.
			Assert.Equal(new[] { "6000", "5200", "4800" }, new[] { "", "#2", "#3" }.Select(n => Session.Text(Ranks + "/FriendInRank(Clone)" + n + "/Scores")));
			// the place the panel centres on, counted from 0
			Assert.Equal("0", Prefs("March3_PlayerRankInLevel1"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void AFailedRequestStillAnswersItsCaller()
		{
			Start();
			Device.Offline = true;
			string joined = null, login = null;
			WebServerHelper.GetInstance().JoinCollege("2001", "100003", a => joined = a);
			WebServerHelper.GetInstance().Login("2001", "Dana", "", "100003", a => login = a);
			Session.Wait(1);
			// A failed request still calls back, with an empty string.
			Assert.Equal("", joined);
			Assert.Equal("", login);
			// A failed join leaves the player's college at 0.
			Assert.Equal(0, (int)M_GameData.GetUserCollege());
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void CollegesRankOnAMapByTheLevelsTheyHold()
		{
			Start();
			WebServerHelper.GetInstance().InitCollegeInfo();
			Session.Wait(1);
			// on the first map Duggly (100001) and Kilysicy (100003) hold a level each, Hepathet (100005) none
			M_CollegeName[] colleges = { M_CollegeName.Duggly, M_CollegeName.Kilysicy, M_CollegeName.Hepathet };
			Assert.Equal(new[] { 1, 1, 0 }, colleges.Select(c => M_GameData.GetScoresInMap(c, M_FightMaps.LuxMagicSchool)));
			// Ties share a rank and the next rank follows on: holding 1, 1, 0 levels gives 1, 1,
			// 2.
			Assert.Equal(new[] { 1, 1, 2 }, colleges.Select(c => M_GameData.GetRankInMap(c, M_FightMaps.LuxMagicSchool)));
			Assert.Equal(new[] { 1, 1, 2 }, colleges.Select(M_GameData.GetRankOfTotalScore));
		}

		[Fact]
		public void AProfilePictureBecomesTheMainTexture()
		{
			Start();
			GameObject picture = new GameObject("Picture");
			MeshRenderer renderer = picture.AddComponent<MeshRenderer>();
			picture.AddComponent<TestFB>();
			// One second is allowed for the picture to arrive.
			Session.Wait(1);
			Assert.NotNull(renderer.material.mainTexture);
		}
	}
}
