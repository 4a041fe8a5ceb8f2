/*
 * Claims an ad reward for a placement by sending the placement's name under placement_type.
 * ClaimAdPlacementType works as a closed set of named instances, and its ToString gives that name.
 */
using System;
using System.Collections.Generic;

public class ClaimAdRewardRequest : AbstractElreviaGameRequest
{
    private ClaimAdPlacementType placementType;

    /// <summary>
    /// Stored for the caller to read; it is not put into the payload.
    /// </summary>
    public string BISource { get; private set; }

    public ClaimAdRewardRequest ( ClaimAdPlacementType placementType, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback, string biSource="") :
        base( successCallback, failCallback )
    {
        path = "elrevia/game/service/ads/claim-reward.json";

        this.placementType = placementType;
        BISource = biSource;
    }
	
	public override ElreviaRequestType GetRequestType() {
		return ElreviaRequestType.CLAIM_REWARD;
	}
	
	protected override Dictionary<string, object> GetFormData (Dictionary<string, object> formData)
	{
		// Example: LAST_SPIN is sent as "LAST_SPIN", and the numeric value is not sent. A null
		// placement throws here when the payload is built.
		formData.Add("placement_type", placementType.ToString());
		return formData;
	}
	
	public override Dictionary <string, object> GetRequestOperation()
	{
        return null;
	}
}

/// <summary>
/// The private constructor limits instances to the static fields below, so they can be compared by
/// reference.
/// </summary>
public sealed class ClaimAdPlacementType
{
    private readonly string name;
    private readonly int value;

    private ClaimAdPlacementType(int value, string name)
    {
        this.name = name;
        this.value = value;
    }

    public static readonly ClaimAdPlacementType COIN_STORE = new ClaimAdPlacementType(1, "COIN_STORE");
    public static readonly ClaimAdPlacementType PUP_SWRVE_MSG = new ClaimAdPlacementType(2, "PUP_SWRVE_MSG");
    public static readonly ClaimAdPlacementType LAST_SPIN = new ClaimAdPlacementType(2, "LAST_SPIN");

    public override string ToString()
    {
        return name;
    }
}
