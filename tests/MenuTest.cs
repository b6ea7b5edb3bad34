// The menu (music, sounds, quit) on the map and in a level, the exit-level screen, the tutorial guide and the
// level-target banner; then the toggles' rules and the guide's once-only rule.
using System.Linq;
using CommonCode;
using Player;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class MenuTest : GameTest
	{
		const string Menu = "MeunCanvas/", Guide = "GuideCanvas(Clone)/Canvas_Active/Scaler_NO/", Steps = "UIHeadCanvas/Scaler/Head/Step_Text";

		/// <summary>A saved state at the last level reached, the day's bonus already claimed, and the lines given.</summary>
		void Saved(int lastLevel, params string[] lines) => System.IO.File.WriteAllLines(PrefsFile, new[] { "int\tMarch3_LastLevel\t" + lastLevel,
			"int\tMapLevel\t" + lastLevel, "int\tifIsThePlayerFirstPlay\t0", "int\tTurnRewardTime\t" + M_Functions.GetTimeStampToInt64() / 86400 }.Concat(lines));

		/// <summary>The user's swap of the item at column i, row j with its right-hand neighbour.</summary>
		static void SwapRight(int i, int j)
		{
			Session.Press(Session.PathOf(M_GamePlay.Instance.ItemPool[i, j]) + "/Item");
			// The target is the neighbour's centre relative to the board centre at column and row
			// 4, with cells 160 apart. SwapRight(2, 0) drags to (-160, -640), cell (3, 0).
			Session.Drag((i - 3) * 160, (j - 4) * 160);
			Session.Release();
			Session.Wait(3);
		}

		/// <summary>
		/// Relies on the music source being the first AudioSource on the sound manager.
		/// </summary>
		static AudioSource Music => Glb<SndMgr>.Inst.GetComponents<AudioSource>()[0];

		[Fact]
		public void MenuOnTheMapAndExitFromALevel()
		{
			Saved(57);
			ToMap();
			Transform buttons = Session.Find(Menu + "Buttons").transform;
			// The button row is turned 180 degrees while folded and 0 once MainMenu opens it.
			Assert.Equal(180, buttons.localEulerAngles.z, 1);
			Session.Click(Menu + "MainMenu");
			Session.Wait(1);
			Assert.Equal(0, buttons.localEulerAngles.z, 1);

			// a swap puts a heart in use; Quit opens the exit screen, Close goes back to the level
			PlayLevel(57);
			SwapRight(2, 0);
			// The heart is taken at the first swap, before any exit.
			Assert.Equal("1", Prefs("March3_HeartUse"));
			Session.Click(Menu + "MainMenu");
			Session.Click(Menu + "Buttons/Quit");
			Session.Wait(1);
			Session.Click("ExitLevelCanvas(Clone)/Scaler/Button_Close");
			Session.Wait(2);
			Assert.Null(Session.Find("ExitLevelCanvas(Clone)"));
			Assert.Equal("LevelSence", Application.loadedLevelName);

			// Exit goes through the loading screen to the map; the heart in use is lost
			Session.Click(Menu + "Buttons/Quit");
			Session.Wait(1);
			Session.Click("ExitLevelCanvas(Clone)/Scaler/Button_Exit");
			Assert.NotNull(Session.Find("LoadingCanvas(Clone)"));
			Session.Wait(10);
			Assert.Equal("MapSence", Application.loadedLevelName);
			Assert.Equal("4", Prefs("March3_HeartLeft"));
			Assert.Equal("4", Session.Text("UIHead/Scaler/Head/Heart/Heart_Image/Heart_Text"));

			// Quit on the map goes back to the title
			Session.Click(Menu + "MainMenu");
			Session.Click(Menu + "Buttons/Quit");
			// Quit on the map leaves at once, with no exit screen and no wait.
			Assert.Equal("TitleSence", Application.loadedLevelName);
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void GuideLeadsTheFirstSwap()
		{
			Saved(56);
			ToMap();
			PlayLevel(56, 1);   // a board of its own: on some the new items fall into more greens
			Session.Wait(3);
			Assert.Equal("Swap the candies to match three!", Session.Text(Guide + "HeroUI/GuideText/Text"));
			// -240 lies midway between columns 2 and 3 (-320 and -160), with row 0 at -640, so the
			// highlight covers the guided swap.
			Assert.Equal(new Vector3(-240, -640), Session.Find(Guide + "Image_Active").transform.localPosition);

			// only the guided swap goes through: B B Y B on the right stays as it is
			SwapRight(6, 0);
			// The steps stay at 20, so the swap outside the guide was refused.
			Assert.Equal("20", Session.Text(Steps));
			SwapRight(2, 0);
			Assert.Equal("19", Session.Text(Steps));
			// The guided swap's three greens count toward the 30.
			Assert.Equal("3/30", Session.Text("UIHeadCanvas/Scaler/Head/ConditionFrame/Condition1/NeedCount"));

			// its next step ends on a tap on its button, not on the dark part
			Assert.Equal("Collect 30 green candies!", Session.Text(Guide + "HeroUI/GuideText/Text"));
			Session.Click(Guide + "Image_Active");
			Session.Wait(1);
			Assert.NotNull(Session.Find(Guide + "Image_Button"));
			Session.Click(Guide + "Image_Button");
			Session.Wait(1);
			Assert.Null(Session.Find("GuideCanvas(Clone)"));
			// Both keys mark the guide as done.
			Assert.Equal("1", Prefs("guide_56"));
			Assert.Equal("1", Prefs("Guide_Level56"));
			Assert.False(LevelManager.Instance.isGuiding);

			// the tip no code opens comes and goes by itself
			Session.Call("UseGuide", "SetActive", "true");
			Assert.NotNull(Session.Find("UseGuide/Arrow"));
			Session.Wait(3);
			Assert.Null(Session.Find("UseGuide"));
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void LevelTargetBannerComesAndGoes()
		{
			Saved(57);
			ToMap();
			Session.Click(LevelButton(57));
			Session.Wait(1);
			Session.Click(Popup + "/Play");
			// At 6.5 s the banner is up. By 9 s it has gone.
			Session.Wait(6.5f);
			Assert.Equal("LevelSence", Application.loadedLevelName);
			Assert.Equal("Collect candies", Session.Text("LevelTarget(Clone)/m_TextGoals"));
			Session.Wait(2.5f);
			Assert.Null(Session.Find("LevelTarget(Clone)"));
			Assert.Empty(Engine.Errors);
		}

		[Theory]
		[InlineData("Music", false, "map")]
		[InlineData("Audio", false, null)]
		[InlineData("Music", true, "game|bonus")]
		[InlineData("Audio", true, null)]
		public void TogglesTurnOffAndOn(string button, bool inLevel, string music)
		{
			Saved(57);
			ToMap();
			if (inLevel) PlayLevel(57);
			Session.Wait(3);
			string key = button == "Music" ? "March3_IsMusicOpen" : "March3_IsAudioOpen";
			Session.Click(Menu + "MainMenu");
			// Both toggles start on, so the first click turns them off and the second turns them
			// on.
			foreach (bool on in new[] { false, true })
			{
				Session.Click(Menu + "Buttons/" + button);
				Session.Wait(1);
				Assert.Equal(on ? "1" : "0", Prefs(key));
				// the button's picture: its Image child covers it while off
				Assert.Equal(on ? Color.clear : Color.white, Session.Find(Menu + "Buttons/" + button + "/Image").GetComponent<UnityEngine.UI.Image>().color);
				if (music == null) Assert.Equal(on ? 1 : 0, Glb<SndMgr>.Inst.SndVol);
				else
				{
					Assert.Equal(on, Music.isPlaying);
					// Anchored, so the clip name must be exactly one of the names.
					if (on) Assert.Matches("^(" + music + ")$", Music.clip.name);
				}
			}
			Assert.Empty(Engine.Errors);
		}

		[Fact]
		public void SavedTogglesHoldOnTheNextStart()
		{
			Saved(57, "int\tMarch3_IsMusicOpen\t0", "int\tMarch3_IsAudioOpen\t0");
			ToMap();
			Assert.False(Music.isPlaying);
			Assert.Equal(0, Glb<SndMgr>.Inst.SndVol);
			PlayLevel(57);
			Session.Wait(3);
			Assert.False(Music.isPlaying);
			// A white Image covers the button, so music shows as off.
			Assert.Equal(Color.white, Session.Find(Menu + "Buttons/Music/Image").GetComponent<UnityEngine.UI.Image>().color);
			Assert.Empty(Engine.Errors);
		}

		[Theory]
		[InlineData(false)]   // a one-step guide (1/hero/text): the board waits until a tap anywhere ends it
		[InlineData(true)]    // guide_58 saved: it does not open again
		public void GuideOpensOnlyOnce(bool seen)
		{
			Saved(58, seen ? new[] { "int\tguide_58\t1" } : new string[0]);
			ToMap();
			PlayLevel(58);
			Session.Wait(3);
			Assert.Equal(!seen, Session.Find("GuideCanvas(Clone)") != null);
			if (!seen)
			{
				Assert.Equal("Tap anywhere to start!", Session.Text(Guide + "HeroUI/GuideText/Text"));
				// While the one-step guide is open, the swap is refused and the steps stay at 20.
				SwapRight(2, 0);
				Assert.Equal("20", Session.Text(Steps));
				Session.Click(Guide + "Image_Active");
				Session.Wait(1);
				Assert.Equal("1", Prefs("guide_58"));
				Assert.Null(Session.Find("GuideCanvas(Clone)"));
			}
			// Once the guide has gone, the same swap costs a move.
			SwapRight(2, 0);
			Assert.Equal("19", Session.Text(Steps));
			Assert.Empty(Engine.Errors);
		}
	}
}
