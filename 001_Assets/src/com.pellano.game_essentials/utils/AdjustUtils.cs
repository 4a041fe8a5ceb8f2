/*
 * Sends Adjust tracking events by looking up each event id's token string in a fixed table.
 */
using com.adjust.sdk;
using System.Collections.Generic;

public class AdjustUtils
{
	private static Dictionary<AdjustEventId, string> EventTokens = new Dictionary<AdjustEventId, string>()
	{
		{ AdjustEventId.REWARD_VIDEO_IN_GAME, "ADJUST_EVENT_TOKEN_REWARD_VIDEO_IN_GAME" },
		{ AdjustEventId.REWARD_VIDEO_IN_MAP, "ADJUST_EVENT_TOKEN_REWARD_VIDEO_IN_MAP" }
	};
	public static void TrackEvent( AdjustEventId adjustEventId )
	{
		// Ids that have no token are ignored silently instead of throwing.
		if ( EventTokens.ContainsKey( adjustEventId ) == false )
		{
			return;
		}
		Adjust.trackEvent( new AdjustEvent( EventTokens[adjustEventId] ) );
	}
}
