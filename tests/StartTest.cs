// The start: title -> map -> level 1, and a second start keeping what the first saved.
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Both starts here use the same prefs file, so the second Start reads what the first wrote.
	/// </summary>
	public class StartTest : GameTest
	{
		[Fact]
		public void TitleMapAndLevelOne()
		{
			Start();
			// The 200 gold is saved as soon as the game starts, before the title's Play button
			// appears about two seconds later.
			Assert.Equal("200", Prefs("March3_PlayerGold"));
			Assert.Null(Session.Find("TitleCanvas/Scaler/PlayButton"));
			Session.Wait(2);
			Session.Click("TitleCanvas/Scaler/PlayButton");
			Session.Wait(8);

			Assert.Equal("MapSence", Application.loadedLevelName);
			Assert.Equal("200", Session.Text("UIHead/Scaler/Head/Golds/Gold_Text"));
			Assert.Equal("5", Session.Text("UIHead/Scaler/Head/Heart/Heart_Image/Heart_Text"));
			Assert.Equal("1", Session.Text(LevelButton(1) + "/MapId"));
			Assert.NotNull(Session.Find(LevelButton(2) + "/Lock"));
			Assert.Null(Session.Find(LevelButton(1) + "/Lock"));

			Session.Click(LevelButton(1));
			Session.Wait(1);
			Assert.Equal("Level 1", Session.Text(Popup + "/LevelInfo/Text_Level"));
			Session.Click(Popup + "/Play");
			Session.Wait(9);

			Assert.Equal("LevelSence", Application.loadedLevelName);
			M_GamePlay game = M_GamePlay.Instance;
			// Cell k is column k % 9 and row k / 9, so this counts every cell of the 9x9 board
			// holding an item.
			Assert.Equal(81, Enumerable.Range(0, 81).Count(k => game.ItemPool[k % 9, k / 9] != null));
			Assert.Equal("20", Session.Text("UIHeadCanvas/Scaler/Head/Step_Text"));
			Assert.Equal("0/15", Session.Text("UIHeadCanvas/Scaler/Head/ConditionFrame/Condition1/NeedCount"));
			Assert.Equal(9, Board.Print().Split('\n').Count(l => l.Length == 35));
			Assert.Empty(Engine.Errors);

			// a second start goes on from the saved file: no second first-play gift
			PlayerPrefs.SetInt("March3_PlayerGold", 150);
			// Save writes the changed gold to the file before the restart reads it.
			PlayerPrefs.Save();
			Start();
			Assert.Equal("150", Prefs("March3_PlayerGold"));
			Assert.Equal("1", Prefs("MapLevel"));
		}
	}
}
