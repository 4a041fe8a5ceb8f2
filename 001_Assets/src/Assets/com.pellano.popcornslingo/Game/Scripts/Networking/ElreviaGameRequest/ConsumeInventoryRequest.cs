/*
 * Deducts used power-ups from inventory. Each entry of ConsumedPowerups becomes an item of
 * category POWER_UP with the power-up's name and quantity.
 */
using System;
using System.Collections.Generic;

public class ConsumeInventoryRequest : AbstractElreviaGameRequest
{	
	public Dictionary<PowerupType, int> ConsumedPowerups { get; private set; }

	const string ITEMS = "items";
	const string CATEGORY = "category";
	const string ITEM = "item";
	const string QUANTITY = "quantity";

	public ConsumeInventoryRequest(Dictionary<PowerupType, int> consumedPowerups, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback ) :
		base(successCallback, failCallback)
    {
        path = "elrevia/game/service/inventory/deduct.json" ;
		ConsumedPowerups = consumedPowerups;
	}

	public override ElreviaRequestType GetRequestType()
	{
		return ElreviaRequestType.DEDUCT_INVENTORY;
	}

	protected override Dictionary<string, object> GetFormData( Dictionary<string, object> formData )
	{
		// A null or empty dictionary still sends an empty items list. Example: two entries with
		// quantities 1 and 2 give two items, in the dictionary's enumeration order.
		List<Dictionary<string, object>> items = new List<Dictionary<string, object>>() ;

		if( ConsumedPowerups != null )
		{
			foreach( KeyValuePair<PowerupType, int> pair in ConsumedPowerups )
			{
				Dictionary<string, object> item = new Dictionary<string, object>() ;
				item.Add( CATEGORY, "POWER_UP" );
				item.Add( ITEM, pair.Key.ToString() );
				item.Add( QUANTITY, pair.Value );
				items.Add( item );
			}
		}

		formData.Add( ITEMS, items ) ;
		return formData ;
	}
}
