/*
 * Debits currencies by sending the caller's map of currency names to amounts under currencyUsed.
 */
using System;
using System.Collections.Generic;

public class CurrencyDebitRequest : AbstractElreviaGameRequest
{
    public Dictionary<string, int> Currencies { get; private set; }

    public CurrencyDebitRequest ( Dictionary<string, int> currencies, Action<AbstractElreviaGameRequest, Dictionary<string, object>> successCallback, Action<AbstractElreviaGameRequest> failCallback ) :
        base( successCallback, failCallback )
    {
		path = "elrevia/game/service/store/currency-debit.json";
		Currencies = currencies;
	}

    public override ElreviaRequestType GetRequestType()
    {
        return ElreviaRequestType.CURRENCY_DEBIT;
    }

    protected override Dictionary<string, object> GetFormData(Dictionary<string, object> formData)
    {
		// A null map leaves currencyUsed out, unlike ChangeStatsRequest, which adds its key even
		// when its list is null.
		if( Currencies != null )	
		{
			formData.Add("currencyUsed", Currencies);
		}
        return formData;
    }
}
