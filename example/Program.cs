// The host program: starts the game and reads a person's input from standard input, one command a line.
using System;
using UnityEngine;

namespace Slingo.Example
{
	public static class Program
	{
		const string Help = "commands: tap <object name or path> | key <Escape|Menu|...> | run <frames> | wait <seconds> | screen | sounds | send <object> <message> [text] | clock <d.hh:mm> | swrve <action> | quit";

		public static int Main(string[] args)
		{
			// --no-server: a game server already runs on 127.0.0.1 at SLINGO_SERVER_PORT (the tests run it in-process).
			using (var server = SlingoHost.Start(Array.IndexOf(args, "--no-server") < 0))
			{
				Console.WriteLine((server != null ? "game server on " + server.Url + "; " : "") + Help);
				// Runs one second of game time before the first command is read.
				EngineHost.RunSeconds(1);
				string line;
				// Ends at end of input (ReadLine gives null) or once the application is quitting.
				while (!Application.isQuitting && (line = Console.ReadLine()) != null)
				{
					// A typed cheat command ("/addcoins 100") goes to the cheats as one typed in the debug panel does.
					if (line.TrimStart().StartsWith("/"))
					{
						try { CheatConsole.Submit(line); } catch (Exception e) { Debug.LogException(e); }   // as the engine does for a tap's handler
						EngineHost.RunSeconds(0.5f);
						continue;
					}
					// Splits at the first space only, so the rest, spaces and all, is one
					// argument: "tap UI/Play Button" gives "UI/Play Button".
					string[] parts = line.Trim().Split(new[] { ' ' }, 2);
					string arg = parts.Length > 1 ? parts[1].Trim() : "";
					switch (parts[0].ToLowerInvariant())
					{
						case "": break;
						case "tap":
							Console.WriteLine(EngineHost.Tap(arg) ? "tapped " + arg : "no active object " + arg);
							// Half a second of game time lets the tap's effects happen before the
							// next line is read.
							EngineHost.RunSeconds(0.5f);
							break;
						case "key":
							KeyCode key;
							// Key names are case-insensitive ("escape" works). Enum.TryParse also
							// accepts a number such as "27".
							if (Enum.TryParse(arg, true, out key)) { EngineHost.PressKey(key); EngineHost.RunSeconds(0.5f); }
							else Console.WriteLine("no key " + arg);
							break;
						case "run":
							int frames;
							if (int.TryParse(arg, out frames)) EngineHost.RunFrames(frames);
							else Console.WriteLine("no number " + arg);
							break;
						case "wait":
							float seconds;
							// Invariant culture, so "1.5" is one and a half seconds whatever the
							// machine's locale.
							if (float.TryParse(arg, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out seconds)) EngineHost.RunSeconds(seconds);
							else Console.WriteLine("no number " + arg);
							break;
						case "screen": Console.Write("--- " + Application.loadedLevelName + " ---\n" + EngineHost.ScreenText()); break;
						case "sounds": Console.Write("--- sounds ---\n" + EngineHost.SoundsText()); break;
						case "send":
							// A message from the device to an object, as a native plugin's UnitySendMessage (e.g. a deep link).
							string[] msg = arg.Split(new[] { ' ' }, 3);
							GameObject target = EngineHost.Find(msg[0]);
							// msg holds at most three parts: object, message name, and the rest as
							// one text argument. DontRequireReceiver means an object with no such
							// method gives no error.
							if (target != null && msg.Length > 1) { target.SendMessage(msg[1], msg.Length > 2 ? msg[2] : null, SendMessageOptions.DontRequireReceiver); EngineHost.RunSeconds(0.5f); }
							else Console.WriteLine("no active object " + msg[0]);
							break;
						case "clock":
							// Moves the game server stand-in's clock forward by a time ("d.hh:mm", e.g. 7.01:00), as the tests do; the game reads it from the server's answers.
							try
							{
								// Offsets add up: "clock 7.01:00" adds 608,400,000 ms, and two
								// "clock 1.00:00" give +2 days. A negative span moves the clock
								// back.
								server.TimeOffsetMs += (long)TimeSpan.Parse(arg, System.Globalization.CultureInfo.InvariantCulture).TotalMilliseconds;
								Console.WriteLine("server clock +" + TimeSpan.FromMilliseconds(server.TimeOffsetMs));
							}
							catch (Exception e) { Debug.LogException(e); }   // printed, and the program goes on, as for a typed cheat
							break;
						case "swrve":
							// A press of a Swrve in-app message's custom button with this action text: the SDK calls the game's listener.
							try { SwrveComponent.Instance.SDK.GlobalCustomButtonListener.OnAction(arg); } catch (Exception e) { Debug.LogException(e); }
							EngineHost.RunSeconds(0.5f);
							break;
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
