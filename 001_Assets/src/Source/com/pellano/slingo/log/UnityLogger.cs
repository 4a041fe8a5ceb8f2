/*
 * Sends log messages to the Unity console. Log adds a bold, coloured channel tag in Unity rich
 * text for channels found in the colour map, then picks Debug.Log, LogWarning or LogError by
 * channel. The other methods map straight to the matching Debug call.
 */
using System;
using System.Collections.Generic;

namespace com.pellano.slingo.log
{
    public class UnityLogger : IBWLogger
    {
		private Dictionary<string, string> ChannelColorMap = new Dictionary<string, string>()
		{
			{ BWLogChannels.CHANNEL_AUDIO, "#ffff00" },
			{ BWLogChannels.CHANNEL_AB_TEST, "#00ffaa" },
			{ BWLogChannels.CHANNEL_FTUE, "#00ff00" },
			{ BWLogChannels.CHANNEL_DEV_KNOBS, "#ffaa00" },
			{ BWLogChannels.CHANNEL_GHA_INTERFACE, "#ff00aa" },
			{ BWLogChannels.CHANNEL_ADS, "#00aaff" },
			{ BWLogChannels.CHANNEL_CURRENCY, "#00aa00" },
			{ BWLogChannels.CHANNEL_CONFIG, "#aa00ff" },
		};

        public UnityLogger()
        {}

		public void Log(string channel, string msg)
		{
			if (ChannelColorMap.ContainsKey(channel))
			{
				// For example, a message on the audio channel becomes a bold #ffff00 tag holding
				// the channel name in brackets, followed by a space and the original text.
				msg = string.Format("<b><color={0}>[{1}]</color></b> {2}", ChannelColorMap[channel], channel, msg);
			}
			
			// Any channel other than the warning and error channels logs at info level, including
			// channels that are not in the colour map.
			switch (channel)
			{
				case BWLogChannels.CHANNEL_INFO:
					UnityEngine.Debug.Log(msg);
					break;
					
				case BWLogChannels.CHANNEL_WARNING:
					UnityEngine.Debug.LogWarning(msg);
					break;
					
				case BWLogChannels.CHANNEL_ERROR:
					UnityEngine.Debug.LogError(msg);
					break;
					
				default:
					UnityEngine.Debug.Log(msg);
					break;
			}
		}

		// newLine optional and defaults to true
		public void Info(string msg, bool newLine = true)
		{
            // newLine is ignored here.
            UnityEngine.Debug.Log(msg);
		}
		
		public void Info(string msg)
        {
            UnityEngine.Debug.Log(msg);
        }
        
        public void Warning(string msg)
        {
            UnityEngine.Debug.LogWarning(msg);
        }
        
        public void Error(string msg)
        {
            UnityEngine.Debug.LogError(msg);
        }
        
        public void Exception(Exception e)
        {
            UnityEngine.Debug.LogException(e);
        }
    }
}
