// Stand-in for the game's web server (http://game.example/service/userOperate?operate=...): answers in-process, keeps its state in memory.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
	public static class Server
	{
		class User
		{
			public string Id;
			public string Name;       // as the game sends it: character codes joined by '-' (M_Functions.Chinese2Number)
			public string HeadImg;
			public string College;    // "100001", "100003", "100005" or empty
			public string Token;
			public List<string> Friends = new List<string>();
			public Dictionary<int, int> LevelScores = new Dictionary<int, int>();
		}

		class Winner
		{
			public string UserId;
			public int Score;
			public string College;
			public string Time;
		}

		static readonly string[] Colleges = { "100001", "100003", "100005" };

		static Dictionary<string, User> users = new Dictionary<string, User>();
		static Dictionary<int, Winner> winners = new Dictionary<int, Winner>();
		static string leakCollege = "100001";
		static Random random = new Random(1);

		// Initial data: three players who are friends of each other, with some level scores and two held levels.
		static Server()
		{
			AddUser("1001", "Anna", "100001", new int[] { 1, 5200, 2, 6100 });
			AddUser("1002", "Ben", "100003", new int[] { 1, 4800, 3, 7000 });
			AddUser("1003", "Chen", "100005", new int[] { 2, 5500 });
			foreach (User a in users.Values)
				foreach (User b in users.Values)
					if (a != b)
						a.Friends.Add(b.Id);
			winners[1] = new Winner { UserId = "1001", Score = 5200, College = "100001", Time = "1500000000" };
			winners[3] = new Winner { UserId = "1002", Score = 7000, College = "100003", Time = "1500000000" };
		}

		static void AddUser(string id, string name, string college, int[] levelScores)
		{
			User user = new User { Id = id, Name = EncodeName(name), HeadImg = string.Empty, College = college };
			for (int i = 0; i < levelScores.Length; i += 2)
				user.LevelScores[levelScores[i]] = levelScores[i + 1];
			users[id] = user;
		}

		static string EncodeName(string name)
		{
			List<string> codes = new List<string>();
			foreach (char c in name)
				codes.Add(((int)c).ToString());
			return string.Join("-", codes);
		}

		public static string Answer(string url)
		{
			Dictionary<string, string> q = new Dictionary<string, string>();
			foreach (string pair in url.Substring(url.IndexOf('?') + 1).Split('&'))
			{
				int eq = pair.IndexOf('=');
				q[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1));
			}

			JsonObject answer;
			switch (q["operate"])
			{
				case "register": answer = Register(q["userId"], q["userName"], q["headImgName"], q["colleage"]); break;
				case "getUserInfo": answer = GetUserInfo(q["userId"]); break;
				case "getSetting": answer = GetSetting(); break;
				case "getColleageInfo": answer = GetCollegeInfo(); break;
				case "joinColleage": answer = JoinCollege(q["userId"], q["colleage"]); break;
				case "getLevInfo": answer = GetLevelInfo(int.Parse(q["levelId"])); break;
				case "setChallengeInfo": answer = SetChallengeInfo(q["userId"], int.Parse(q["levelId"]), int.Parse(q["score"]), q["time"]); break;
				case "getZhangJieLevInfo": answer = GetSectionInfo(int.Parse(q["secId"])); break;
				case "getRandomUser": answer = GetRandomUser(); break;
				case "setToken": answer = SetToken(q["userId"], q["token"]); break;
				case "getFriendScore": answer = GetFriendScore(q["userId"]); break;
				case "setUserLevelScore": answer = SetUserLevelScore(q["userId"], int.Parse(q["levelId"]), int.Parse(q["score"])); break;
				default: answer = Result("FAIL"); break;
			}
			return answer.ToJsonString();
		}

		static JsonObject Result(string res)
		{
			return new JsonObject { ["res"] = res };
		}

		// A new player becomes a friend of the initial players; a known one is updated.
		static JsonObject Register(string userId, string userName, string headImg, string college)
		{
			User user;
			if (!users.TryGetValue(userId, out user))
			{
				user = new User { Id = userId };
				foreach (User other in users.Values)
				{
					other.Friends.Add(userId);
					user.Friends.Add(other.Id);
				}
				users[userId] = user;
			}
			user.Name = userName;
			user.HeadImg = headImg;
			user.College = college;
			return Result("SUCCESS");
		}

		static JsonObject GetUserInfo(string userId)
		{
			User user;
			if (!users.TryGetValue(userId, out user))
				return Result("FAIL");
			JsonObject answer = UserInfo(user);
			answer["colleage"] = user.College;
			return answer;
		}

		static JsonObject UserInfo(User user)
		{
			JsonObject answer = Result("SUCCESS");
			answer["userId"] = user.Id;
			answer["userName"] = user.Name;
			answer["headImgName"] = user.HeadImg;
			return answer;
		}

		static JsonObject GetSetting()
		{
			JsonObject answer = Result("SUCCESS");
			answer["data"] = new JsonArray(
				new JsonObject { ["name"] = "DragonVersionCode", ["value"] = "1.0" },
				new JsonObject { ["name"] = "DragonAdStart", ["value"] = "1" });
			return answer;
		}

		static JsonObject GetCollegeInfo()
		{
			JsonObject answer = Result("SUCCESS");
			answer["leakColleage"] = leakCollege;
			return answer;
		}

		static JsonObject JoinCollege(string userId, string college)
		{
			User user;
			if (!users.TryGetValue(userId, out user) || Array.IndexOf(Colleges, college) < 0)
				return Result("FAIL");
			user.College = college;
			return Result("SUCCESS");
		}

		// The level's challenge winner; a level nobody has won answers with empty fields and winScore "None".
		static JsonObject GetLevelInfo(int levelId)
		{
			JsonObject answer = Result("SUCCESS");
			answer["levId"] = levelId;
			Winner winner;
			if (winners.TryGetValue(levelId, out winner))
			{
				answer["winUserId"] = winner.UserId;
				answer["winUserName"] = users[winner.UserId].Name;
				answer["winScore"] = winner.Score;
				answer["colleage"] = winner.College;
				answer["time"] = winner.Time;
			}
			else
			{
				answer["winUserId"] = string.Empty;
				answer["winUserName"] = string.Empty;
				answer["winScore"] = "None";
				answer["colleage"] = string.Empty;
				answer["time"] = string.Empty;
			}
			return answer;
		}

		// A score above the level's winning score takes the level for the player and the player's college.
		static JsonObject SetChallengeInfo(string userId, int levelId, int score, string time)
		{
			User user;
			if (!users.TryGetValue(userId, out user))
				return Result("FAIL");
			Winner winner;
			if (!winners.TryGetValue(levelId, out winner) || score > winner.Score)
				winners[levelId] = new Winner { UserId = userId, Score = score, College = user.College, Time = time };
			return Result("SUCCESS");
		}

		// Chapters as the game numbers them (M_Functions.GetMapIndexFromLevel): 1 = levels 1-10, then 20 levels each up to 110, then 25 each.
		static int SectionOfLevel(int level)
		{
			if (level > 110)
				return (level - 111) / 25 + 7;
			return (level + 9) / 20 + 1;
		}

		// For each college, how many levels of the chapter its members hold.
		static JsonObject GetSectionInfo(int secId)
		{
			JsonObject held = new JsonObject();
			foreach (string college in Colleges)
			{
				int count = 0;
				foreach (KeyValuePair<int, Winner> w in winners)
					if (SectionOfLevel(w.Key) == secId && w.Value.College == college)
						count++;
				held[college] = count;
			}
			JsonObject answer = Result("SUCCESS");
			answer["colleageInfo"] = held;
			return answer;
		}

		static JsonObject GetRandomUser()
		{
			List<User> all = new List<User>(users.Values);
			return UserInfo(all[random.Next(all.Count)]);
		}

		static JsonObject SetToken(string userId, string token)
		{
			User user;
			if (!users.TryGetValue(userId, out user))
				return Result("FAIL");
			user.Token = token;
			return Result("SUCCESS");
		}

		// One entry for each level each friend has a score on.
		static JsonObject GetFriendScore(string userId)
		{
			User user;
			if (!users.TryGetValue(userId, out user))
				return Result("FAIL");
			JsonArray data = new JsonArray();
			foreach (string friendId in user.Friends)
			{
				User friend = users[friendId];
				foreach (KeyValuePair<int, int> s in friend.LevelScores)
					data.Add(new JsonObject
					{
						["user_id"] = friend.Id,
						["user__userName"] = friend.Name,
						["level_id"] = s.Key,
						["score"] = s.Value
					});
			}
			JsonObject answer = Result("SUCCESS");
			answer["data"] = data;
			return answer;
		}

		// The player's best score on the level.
		static JsonObject SetUserLevelScore(string userId, int levelId, int score)
		{
			User user;
			if (!users.TryGetValue(userId, out user))
				return Result("FAIL");
			int best;
			if (!user.LevelScores.TryGetValue(levelId, out best) || score > best)
				user.LevelScores[levelId] = score;
			return Result("SUCCESS");
		}
	}
}
