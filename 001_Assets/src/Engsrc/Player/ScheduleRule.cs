/*
 * Passes a player only while the current UTC time, in milliseconds since 1970, lies strictly
 * between startDate and endDate.
 */
using System;
using System.Collections.Generic;
using com.pellano.slingo.player;
public class ScheduleRule : IRule 
{
	private Dictionary<string, object> rule;
	private long startTime;
	private long endTime;
	
	public ScheduleRule(Dictionary<string, object> rawRuleData)
	{
		rule = rawRuleData;
		// Both keys must be present as boxed longs: a missing key throws here and another numeric
		// type fails the cast.
		startTime = (long)rule["startDate"];
		endTime = (long)rule["endDate"];
	}

	public bool Pass(Player player)
	{
		if (!rule.ContainsKey("startDate"))
		{
			return false;
		}

		if (!rule.ContainsKey("endDate"))
		{
			return false;
		}

		bool result = false;

		long currentTime = (long)(DateTime.Now.ToUniversalTime() - new DateTime(1970, 1, 1)).TotalMilliseconds;

		// Both bounds are excluded, so a time equal to either one fails.
		result = (currentTime > startTime) && (currentTime < endTime);

		return result;
	}

	public long GetStartTime()
	{
		return startTime;
	}
	
	public long GetEndTime()
	{
		return endTime;
	}
}
