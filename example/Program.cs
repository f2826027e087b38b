using System;
using UnityEngine;

// The start: boots the game to its menu, then runs one action a line from standard input and prints what it did.
public static class Program {
	public static void Main() {
		Host.Start();
		Console.WriteLine("started: scene " + Application.loadedLevel);
		string line;
		while ((line = Console.ReadLine()) != null && !Application.quitRequested) {
			line = line.Trim();
			if (line == string.Empty || line.StartsWith("#")) continue;
			Console.WriteLine("> " + line);
			Console.WriteLine(Host.Do(line));
		}
	}
}
