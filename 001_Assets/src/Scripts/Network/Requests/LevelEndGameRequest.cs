/*
 * Collects the results of a finished level through its setters and packs them into a nested
 * gameResult map when the form is built. The setters can be called in any order before GetFormData
 * runs; the level token sent beside gameResult comes from sharedLevelToken or the levelToken
 * string, depending on a NetworkWrapper flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Request object used at the end of a level. It will send final level scores, star count, currency, and inventory used.The player is being presented with a score and lose or win screen.
/// </summary>
[Serializable]
public class LevelEndGameRequest : AbstractElreviaGameRequest
{
    public string levelToken;
    public LevelToken sharedLevelToken;
	Dictionary<string, int> currencyEarned;
	Dictionary<string, int> currencyUsed;
	Dictionary<string, object> inventoryUsed;
	Dictionary<string, object> purchaseData;
	int starCount;
	int score;
    DateTime startTime;
    DateTime endTime;

	public LevelEndGameRequest(Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback) : base(successCallback, failCallback)
	{
		path = "slingo/game/service/level-end.json";
	}

	public override ElreviaRequestType GetRequestType()
	{
		return ElreviaRequestType.LEVEL_END;
	}

	public void SetCurrencyEarned(Dictionary<string, int> currency)
	{
		currencyEarned = currency;
	}

	public void SetCurrencyUsed(Dictionary<string, int> currency)
	{
		currencyUsed = currency;
	}

	public void SetInventoryUsed(Dictionary<string, object> inventory)
	{
		inventoryUsed = inventory;
	}

	public void SetScore(int score)
	{
		this.score = score;
	}

	public void SetStarCount(int count)
	{
        starCount = count;
	}

	public void SetStartTime(DateTime time)
	{
        startTime = time;
	}

    public void SetEndTime(DateTime time)
	{
        endTime = time;
	}

	protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
	{
        // Year 1 is what an unset DateTime holds, so a missing start time is filled in as eight
        // minutes before endTime; an end of 10:20 gives a start of 10:12.
        if (startTime.Year == 1)
        {
            startTime = endTime.AddMinutes(-8);
        }
		Dictionary<string, object> gameResult = new Dictionary<string, object>();
		gameResult.Add("levelId", levelId);
		gameResult.Add("mapId", mapId);
        // Both times use the same custom pattern; the letters UTC are written as literal text
        // after the milliseconds.
        string startDateString = startTime.ToString("yyyy MM dd HH:mm:ss fff UTC");
        gameResult.Add("startTime", startDateString);
        string endDateString = endTime.ToString("yyyy MM dd HH:mm:ss fff UTC");
        gameResult.Add("endTime", endDateString);
		gameResult.Add("currencyUsed", currencyUsed);
		gameResult.Add("currencyEarned", currencyEarned);
		gameResult.Add("inventoryUsed", inventoryUsed);
		gameResult.Add ("score", score);
		gameResult.Add("stars", starCount);
        formData.Add("gameResult", gameResult);
        // With the experimental queue on, sharedLevelToken must be non-null because its Token is
        // read directly; otherwise the plain levelToken string is sent.
        if (NetworkWrapper.Instance.EnableExperimentalServerRequestQueue) {
            formData.Add("levelToken", sharedLevelToken.Token);
        } else {
            formData.Add("levelToken", levelToken);
        }
		return formData;
	}
}
