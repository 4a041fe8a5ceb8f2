// The host's part of the program, shared by example/ and the tests: the game-server stand-in on 127.0.0.1,
// the scenes (per scene name, the root prefabs it holds: engine scenes are not written) and the boot scene.
using System;
using GameServer;
using UnityEngine;

namespace Slingo.Example
{
	public static class SlingoHost
	{
		/// <summary>The scenes of the build and the root prefabs (Resources paths) each holds.</summary>
		public static readonly (string scene, string[] prefabs)[] Scenes =
		{
			("NotSet", new[] { "Scenes/Boot" }),
			("TitleScreenMode", new[] { "Scenes/TitleScreen" }),
			("LoadingMode", new[] { "Scenes/Loading" }),
			("MapMode", new[] { "Scenes/Map" }),
			("MapMode2", new[] { "Scenes/Map" }),
			("MapMode3", new[] { "Scenes/Map" }),
			("MapMode4", new[] { "Scenes/Map" }),
			("MapMode5", new[] { "Scenes/Map" }),
			("MapMode6", new[] { "Scenes/Map" }),
			("MapMode7", new[] { "Scenes/Map" }),
			("ClassicMode", new[] { "Scenes/ClassicMode" }),
		};

		/// <summary>Starts the game server (unless one is given) and the game at its boot scene.</summary>
		public static GameServerHost Start(GameServerHost server = null)
		{
			server = server ?? GameServerHost.Start();
			Environment.SetEnvironmentVariable("SLINGO_SERVER_PORT", server.Port.ToString());
			foreach (var (scene, prefabs) in Scenes)
				EngineHost.RegisterScene(scene, prefabs);
			EngineHost.LoadScene("NotSet");
			return server;
		}
	}
}
