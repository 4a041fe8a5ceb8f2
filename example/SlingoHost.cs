// The host's part of the program, shared by example/ and the tests: the game-server stand-in on 127.0.0.1,
// the scenes (per scene name, the root prefabs it holds: engine scenes are not written) and the boot scene.
using System;
using GameServer;
using UnityEngine;

namespace Slingo.Example
{
	public static class SlingoHost
	{
		/// <summary>The scenes of the build (named as the game loads them: SceneMode.X.ToString()) and the root prefabs
		/// (Resources paths) each holds. Every scene holds the SceneManager (Scenes/Boot), the object a device's messages (deep links) go to.</summary>
		public static readonly (string scene, string[] prefabs)[] Scenes =
		{
			(SceneMode.NotSet.ToString(), new[] { "Scenes/Boot", "Prefabs/Managers/NISManager" }),
			(SceneMode.TitleScreenMode.ToString(), new[] { "Scenes/Boot", "Prefabs/Managers/PopupManager", "Scenes/TitleScreen", "Prefabs/Debug/DebugController" }),
			(SceneMode.LoadingMode.ToString(), new[] { "Scenes/Boot", "Prefabs/Managers/PopupManager", "Scenes/Loading" }),
			// The managers start before what uses them (the map's Start asks the PopupManager's Hearts Happy Hour module), and the
			// top bar before the map: its Start hides the reward-video button that the map's Start then shows.
			(SceneMode.MapMode.ToString(), new[] { "Scenes/Boot", "Prefabs/Managers/PopupManager", "Prefabs/UI/TopBar", "Scenes/Map1", "Prefabs/UI/SettingMenu", "Prefabs/Debug/DebugController" }),
			(SceneMode.MapMode2.ToString(), new[] { "Scenes/Boot", "Prefabs/Managers/PopupManager", "Prefabs/UI/TopBar", "Scenes/Map2", "Prefabs/UI/SettingMenu", "Prefabs/Debug/DebugController" }),
			(SceneMode.ClassicMode.ToString(), new[] { "Scenes/Boot", "Prefabs/Managers/PopupManager", "Scenes/ClassicMode", "Prefabs/UI/TopBar", "Prefabs/UI/SettingMenu", "Prefabs/Debug/DebugController" }),
		};

		/// <summary>Starts the game server (unless one already runs at SLINGO_SERVER_PORT) and the game at its boot scene.</summary>
		public static GameServerHost Start(bool startServer = true)
		{
			GameServerHost server = startServer ? GameServerHost.Start() : null;
			if (server != null) Environment.SetEnvironmentVariable("SLINGO_SERVER_PORT", server.Port.ToString());
			foreach (var (scene, prefabs) in Scenes)
				EngineHost.RegisterScene(scene, prefabs);
			EngineHost.LoadScene("NotSet");
			return server;
		}
	}
}
