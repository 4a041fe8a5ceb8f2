namespace Assets.Scripts.Enums
{
	/// <summary>
	/// The frenzy meter fill animations; their names go to the meter's sprite loaders through "OnChangeState".
	/// </summary>
	public enum FrenzyMeterFillState
	{
		FRENZY_METER_SURGE,
		FRENZY_METER_SETTLE,
		FRENZY_METER_DROP,
		FRENZY_METER_DROP_SETTLE
	}
}
