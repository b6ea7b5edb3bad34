// Stand-in for DebugConsole (outside on-screen log console): prints each line to the standard output.
using UnityEngine;

public class DebugConsole
{
	public static void log(object message)
	{
		System.Console.WriteLine(message);
	}

	public static void log(object message, Color color, bool clear)
	{
		System.Console.WriteLine(message);
	}
}
