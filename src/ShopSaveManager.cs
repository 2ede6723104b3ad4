using System.Collections.Generic;

/// <summary>
/// What the player has bought in the store.
/// </summary>
public static class ShopSaveManager
{
	public static bool DidPurchasePremiumLand;
	public static bool DidPurchasePremiumLand2;
	public static bool DidPurchasePremiumLand3;
	public static bool DidPurchaseStarterPack;

	public static List<string> s_hardCoinPurchases = new List<string>();		// SaveID of each pack bought
	public static List<string> s_purchasedTimedBundleChests = new List<string>();

	public static void HardCoinPurchaseMade(PremiumCurrencyPackDefinition def)
	{
		s_hardCoinPurchases.Add(def.SaveID);
	}

	public static void PurchasedTimedBundleChest(string saveId)
	{
		s_purchasedTimedBundleChests.Add(saveId);
	}
}
