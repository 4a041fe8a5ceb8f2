/*
 * Builds the SlingoConfig once, through a lazily created singleton. Initialize loads it unless
 * Config is already set, then marks the manager initialized for WaitInitialized callers.
 * LoadMobileConfig parses the game config text first, then merges the mobile config into that same
 * object.
 */
using System;
using System.Collections;
using UnityEngine;
using com.pellano.slingo.data;

/// <summary>
/// Loads the game's config shipped in Resources/Config: the game config (levels, maps, powerups...) and the mobile
/// config (game server, ids, urls). The setting SLINGO_SERVER_PORT moves the game server (and its heartbeat) to that port.
/// </summary>
public class ConfigManager
{
    private const string gameConfigPath = "Config/SlingoConfig";
    private const string mobileConfigPath = "Config/MobileConfig";
    private const string serverPortSetting = "SLINGO_SERVER_PORT";

    private static ConfigManager instance;

    public static ConfigManager Instance {
        get {
            if (instance == null) {
                instance = new ConfigManager();
            }
            return instance;
        }
    }

    public SlingoConfig Config { get; private set; }

    private bool isInitialized;

    public IEnumerator Initialize() {
        if (Config == null) {
            yield return LoadMobileConfig();
        }
        isInitialized = true;
    }

    public IEnumerator WaitInitialized() {
        while (!isInitialized) {
            yield return null;
        }
    }

    public bool IsInitialized() {
        return isInitialized;
    }

    public IEnumerator LoadMobileConfig() {
        ConfigParser parser = new ConfigParser();
        SlingoConfig config = parser.ParseConfig(Resources.Load<TextAsset>(gameConfigPath).text);
        parser.ParseMobileConfig(Resources.Load<TextAsset>(mobileConfigPath).text, config);

        // When the setting holds a port, both the game server and the heartbeat URL take it; a
        // value that is not a whole number makes int.Parse throw.
        string port = Environment.GetEnvironmentVariable(serverPortSetting);
        if (!string.IsNullOrEmpty(port)) {
            config.GameServer = WithPort(config.GameServer, int.Parse(port));
            config.HeartbeatUrl = WithPort(config.HeartbeatUrl, int.Parse(port));
        }
        Config = config;
        yield break;
    }

    /// <summary>
    /// UriBuilder keeps the scheme, host and path and swaps only the port: with port 9000, a URL on
    /// port 8080 becomes the same address on 9000.
    /// </summary>
    private static string WithPort(string url, int port) {
        UriBuilder builder = new UriBuilder(url);
        builder.Port = port;
        return builder.Uri.ToString();
    }
}
