// The start: loads build scene 0 (the title) and reads the user's commands, one a line, from standard input or
// from the file named as the first argument, printing what each changes.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace Player
{
	public static class Program
	{
		public static int Main(string[] args)
		{
			// A file named as the first argument is read instead of standard input; that stream is
			// left open until the process ends.
			TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
			Engine.Log = s => { };
			// The snapshot is taken before Start, so the first diff lists every text and button of
			// the title scene as a "+" line.
			Session.Snapshot before = Session.Take();
			Session.Start();
			Console.WriteLine("started");
			Console.Write(Session.Diff(before, Session.Take()));
			string line;
			while ((line = input.ReadLine()) != null)
			{
				List<string> words = Split(line);
				if (words.Count == 0 || words[0].StartsWith("#")) continue;
				// A command is echoed only when it comes from a file or redirected input, so a
				// transcript shows each command above the changes it caused.
				if (args.Length > 0 || Console.IsInputRedirected) Console.WriteLine("> " + line.Trim());
				before = Session.Take();
				// ArgumentException and FormatException are printed as "! message" and reading
				// goes on; any other exception ends Main before PlayerPrefs.Save.
				try
				{
					if (!Run(words)) break;
				}
				catch (ArgumentException e) { Console.WriteLine("! " + e.Message); }
				catch (FormatException e) { Console.WriteLine("! " + e.Message); }
				// The diff is printed after a failed command too, so changes made before the error
				// still show.
				Console.Write(Session.Diff(before, Session.Take()));
			}
			// Reached after end of input or after quit/exit, which makes Run return false.
			PlayerPrefs.Save();
			return 0;
		}

		static bool Run(List<string> w)
		{
			string arg(int i) => i < w.Count ? w[i] : throw new ArgumentException("'" + w[0] + "' needs more arguments");
			// Invariant culture, so "0.5" parses the same under any locale.
			float num(int i) => float.Parse(arg(i), CultureInfo.InvariantCulture);
			switch (w[0])
			{
				case "wait": Session.Wait(num(1)); break;
				case "click": Session.Click(arg(1)); break;
				case "call":
					object r = Session.Call(arg(1), arg(2), w.Skip(3).ToArray());
					if (r != null) Console.WriteLine("= " + r);
					break;
				case "press":
					// Two arguments are a board cell, e.g. "press 3 4" is column 3, row 4; the
					// cast truncates, so "3.7" becomes 3.
					if (w.Count > 2) Session.Press((int)num(1), (int)num(2));
					else Session.Press(arg(1));
					break;
				case "drag": Session.Drag(num(1), num(2)); break;
				case "release": Session.Release(); break;
				case "key": Session.Key(arg(1)); break;
				case "show": Console.Write(Session.Show(w.Count > 1 ? w[1] : null)); break;
				case "prefs": Console.Write(Session.Prefs()); break;
				case "quit": case "exit": return false;
				default: throw new ArgumentException("unknown command " + w[0] + " (wait, click, call, press, drag, release, key, show, prefs)");
			}
			return true;
		}

		// Words split on spaces; "double quotes" keep a name with spaces whole.
		static List<string> Split(string line)
		{
			List<string> words = new List<string>();
			System.Text.StringBuilder cur = new System.Text.StringBuilder();
			bool quoted = false, any = false;
			foreach (char c in line.Trim())
			{
				// A quote toggles quoted mode and is dropped; setting any makes "" give an empty
				// word.
				if (c == '"') { quoted = !quoted; any = true; continue; }
				// Runs of spaces add no words because any is false after the first; e.g. click
				// "Play Button" gives ["click", "Play Button"].
				if (char.IsWhiteSpace(c) && !quoted) { if (any) words.Add(cur.ToString()); cur.Clear(); any = false; continue; }
				cur.Append(c); any = true;
			}
			if (any) words.Add(cur.ToString());
			return words;
		}
	}
}
