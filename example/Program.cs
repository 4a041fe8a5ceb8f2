// The host program: starts the game and reads a person's input from standard input, one command a line.
using System;
using UnityEngine;

namespace Slingo.Example
{
	public static class Program
	{
		const string Help = "commands: tap <object name or path> | key <Escape|Menu|...> | run <frames> | wait <seconds> | screen | quit";

		public static int Main(string[] args)
		{
			using (var server = SlingoHost.Start())
			{
				Console.WriteLine("game server on " + server.Url + "; " + Help);
				EngineHost.RunSeconds(1);
				string line;
				while (!Application.isQuitting && (line = Console.ReadLine()) != null)
				{
					string[] parts = line.Trim().Split(new[] { ' ' }, 2);
					string arg = parts.Length > 1 ? parts[1].Trim() : "";
					switch (parts[0].ToLowerInvariant())
					{
						case "": break;
						case "tap":
							Console.WriteLine(EngineHost.Tap(arg) ? "tapped " + arg : "no active object " + arg);
							EngineHost.RunSeconds(0.5f);
							break;
						case "key":
							KeyCode key;
							if (Enum.TryParse(arg, true, out key)) { EngineHost.PressKey(key); EngineHost.RunSeconds(0.5f); }
							else Console.WriteLine("no key " + arg);
							break;
						case "run": EngineHost.RunFrames(int.Parse(arg)); break;
						case "wait": EngineHost.RunSeconds(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
						case "screen": Console.Write("--- " + Application.loadedLevelName + " ---\n" + EngineHost.ScreenText()); break;
						case "quit": Application.Quit(); break;
						default: Console.WriteLine(Help); break;
					}
				}
				Console.WriteLine("quit");
			}
			return 0;
		}
	}
}
