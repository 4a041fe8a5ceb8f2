/*
 * Awards coins, adding each field only when it carries a value: awardType unless it is Unknown,
 * award only when positive, and levelToken when not null.
 */
using System;
using System.Collections.Generic;

public class CoinAwardRequest : AbstractElreviaGameRequest
{
    public int CoinAmount { get; private set; }
    public CoinAwardType AwardType { get; private set; }
    public string LevelToken { get; private set; }

    public CoinAwardRequest ( CoinAwardType awardType, int coinAmount, string levelToken, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback ) :
        base(successCallback, failCallback)
    {
        path = "elrevia/game/service/currency/award/coins.json";
        AwardType = awardType;
        CoinAmount = coinAmount;
        LevelToken = levelToken;
    }

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.COIN_AWARD;
    }

    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
        // The ContainsKey guards keep Add from throwing if a key is already present. levelId and
        // mapId are added even when they are null.
        if( !formData.ContainsKey( "levelId" ) )
        {
            formData.Add("levelId", levelId);
        }
        if ( !formData.ContainsKey( "mapId" ) )
        {            
            formData.Add("mapId", mapId);
        }
		
        if ( AwardType != CoinAwardType.Unknown )
        {          
            string awardType = AwardType.ToString();          
          
            formData.Add("awardType", awardType);
        }
        // Example: an amount of 0 or -5 leaves award out of the payload.
        if ( CoinAmount > 0 )
        {
            formData.Add("award", CoinAmount);
        }
        
        if (LevelToken != null){
          formData.Add("levelToken", LevelToken);
        }

        return formData;
    }
}
