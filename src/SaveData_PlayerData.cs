using System;
using System.Collections.Generic;

/// <summary>
/// The player's currencies as saved: amount and cap of each CurrencyID, in its order.
/// </summary>
public class SaveData_PlayerData
{
	public List<int> m_currencyAmounts = new List<int>();
	public List<int> m_currencyCaps = new List<int>();

	public static SaveData_PlayerData GetSaveDataObject()
	{
		SaveData_PlayerData data = new SaveData_PlayerData();
		foreach (CurrencyID currency in Enum.GetValues(typeof(CurrencyID)))
		{
			data.m_currencyAmounts.Add(Currencies.CurrencyAmounts[currency]);
			data.m_currencyCaps.Add(Currencies.CurrencyCaps[currency]);
		}
		return data;
	}
}
