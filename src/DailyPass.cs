/// <summary>
/// The daily pass, a subscription bought in the store.
/// </summary>
public static class DailyPass
{
	public static PremiumCurrencyPackDefinition s_pass;
	public static TimeStamp s_passStart;

	// The pass runs from now.
	public static void NewDailyPassPurchased(PremiumCurrencyPackDefinition def)
	{
		s_pass = def;
		s_passStart = TimeStamp.Current;
	}
}
