// Each test starts the game afresh as the player does, with its own PlayerPrefs file, one test at a time.
using System;
using System.IO;
using Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public abstract class GameTest : IDisposable
	{
		protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".txt");

		protected void Start() => Session.Start(PrefsFile);

		public void Dispose() { if (File.Exists(PrefsFile)) File.Delete(PrefsFile); }
	}
}
