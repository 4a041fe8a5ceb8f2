/*
 * An internal event declared outside any namespace that carries a ServerConfig under the
 * GAME_CONFIG_UPDATE tag.
 */
using com.pellano.slingo;
using com.pellano.slingo.events;

internal class GameConfigUpdateEvent : BaseEvent
{
	public ServerConfig Config;

	public GameConfigUpdateEvent(ServerConfig config)
	{
		Config = config;
		type = SlingoEventType.GAME_CONFIG_UPDATE;
	}

}
