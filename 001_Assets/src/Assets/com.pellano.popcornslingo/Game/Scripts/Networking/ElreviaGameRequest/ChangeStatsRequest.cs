/*
 * Changes player stats by sending the caller's list, unchanged, under stats with the sequence
 * number.
 */
using System;
using System.Collections.Generic;

public class ChangeStatsRequest : AbstractElreviaGameRequest
{
    private List<object> statArray;

    public ChangeStatsRequest (List<object> statArray, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) :
        base( successCallback, failCallback )
    {
		path = "elrevia/game/service/change-stats.json";
        this.statArray = statArray;
	}

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.CHANGE_STATS;
    }

    /// <summary>
    /// The stats key is added even when the list is null.
    /// </summary>
    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
		formData.Add("stats", statArray);

        return formData;
    }
}
