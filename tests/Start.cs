// Each test starts the game afresh as the player does, with its own PlayerPrefs file, one test at a time,
// and acts through the player's input (Player.Session).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Player;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public abstract class GameTest : IDisposable
	{
		/// <summary>
		/// A fresh file name per test, so no test reads prefs another one saved; Dispose deletes
		/// it.
		/// </summary>
		protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");

		protected void Start() => Session.Start(PrefsFile);

		/// <summary>From the title to the map, as the user does.</summary>
		protected void ToMap()
		{
			Start();
			Session.Wait(2);
			Session.Click("TitleCanvas/Scaler/PlayButton");
			Session.Wait(8);
			Assert.Equal("MapSence", Application.loadedLevelName);
		}

		/// <summary>The path of level n's button on the map.</summary>
		protected static string LevelButton(int n) =>
			Session.PathOf(UnityEngine.Object.FindObjectsOfType<Map_BtnLevel>().Single(b => b.rwIndex == n - 1).gameObject);

		protected const string Popup = "PopupCanvas(Clone)/Scaler/Scaler/Background_Level";

		/// <summary>From the map, level n's popup and its Play, through the loading screen into the level (on the board of a seed, if one is given).</summary>
		protected void PlayLevel(int n, int seed = 0)
		{
			// Zero means "no seed", so the random state is only set when a seed is given, and a
			// seed of 0 cannot be asked for. It is set before the click so the board the level
			// builds uses it.
			if (seed != 0) UnityEngine.Random.InitState(seed);   // the map seeds it from the clock
			Session.Click(LevelButton(n));
			Session.Wait(1);
			Session.Click(Popup + "/Play");
			Session.Wait(9);
			Assert.Equal("LevelSence", Application.loadedLevelName);
		}

		/// <summary>
		/// Gives null when the key is not saved; this is what the tests compare against for "not
		/// unlocked".
		/// </summary>
		protected static string Prefs(string key) => PlayerPrefs.All.Where(kv => kv.Key == key).Select(kv => kv.Value.ToString()).FirstOrDefault();
		/// <summary>
		/// ToDictionary throws if a key appears twice.
		/// </summary>
		protected static Dictionary<string, string> PrefsNow() => PlayerPrefs.All.ToDictionary(kv => kv.Key, kv => kv.Value.ToString());
		/// <summary>A saved value a turntable reward (a tool, a pre-item or gold) changed since the prefs given.</summary>
		protected static Predicate<KeyValuePair<string, object>> RewardSince(Dictionary<string, string> before) =>
			kv => (kv.Key.StartsWith(M_Functions.Tools_Count) || kv.Key.StartsWith("March3_PreItem") || kv.Key == "March3_PlayerGold")
				&& (!before.TryGetValue(kv.Key, out string old) || old != kv.Value.ToString());

		public void Dispose()
		{
			// Cleared here so the next test's Assert.Empty(Engine.Errors) sees only its own
			// errors.
			Engine.Errors.Clear();
			if (File.Exists(PrefsFile)) File.Delete(PrefsFile);
		}

		/// <summary>A saved state written before the start: type, key, value.</summary>
		protected void Saved(params (string type, string key, object value)[] prefs)
		{
			using StreamWriter w = new StreamWriter(PrefsFile);
			// One tab-separated line per pref. A tab or line break inside a value would split that
			// line.
			foreach ((string type, string key, object value) in prefs) w.WriteLine(type + "\t" + key + "\t" + value);
		}

		/// <summary>A swap on the board: press the item at cell (i, j), drag to cell (x, y), release.</summary>
		protected static void Swap(int i, int j, int x, int y)
		{
			Session.Press(i, j);
			// The drag target is cell (x, y) measured from the centre cell (4, 4), at 160 per
			// cell. For example, (6, 3) gives (320, -160).
			Session.Drag((x - 4) * 160, (y - 4) * 160);
			Session.Release();
		}
	}
}
