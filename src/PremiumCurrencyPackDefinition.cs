using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// A pack in the gem store, from the pack data (Resources/PremiumCurrencyPacks). UnityID is its store id.
/// </summary>
public class PremiumCurrencyPackDefinition
{
	public static UberDictionary<string, PremiumCurrencyPackDefinition> DefinitionMap = new UberDictionary<string, PremiumCurrencyPackDefinition>("DefinitionMap", "PremiumCurrencyPackDefinition.cs");

	public class BundleItem
	{
		public string BundleItemID;	// prefab name of the object given
		public int Amount;
	}

	public string UnityID;
	public string SaveID;
	public int NumberOfGems;
	public float Cost;
	public string Kind;	// gems, subscription, premium_land(_2, _3), starter_pack, baby_dragon_pack_2, timed_bundle, alarm_bonus, event_offer, crm_offer
	public List<BundleItem> BundleItems = new List<BundleItem>();

	public bool IsSubscription { get { return Kind == "subscription"; } }
	public bool IsPremiumLand { get { return Kind == "premium_land"; } }
	public bool IsPremiumLand2 { get { return Kind == "premium_land_2"; } }
	public bool IsPremiumLand3 { get { return Kind == "premium_land_3"; } }
	public bool IsStarterPack { get { return Kind == "starter_pack"; } }
	public bool IsBabyDragonPack2 { get { return Kind == "baby_dragon_pack_2"; } }
	public bool IsTimedBundle { get { return Kind == "timed_bundle"; } }
	public bool IsAlarmBonus { get { return Kind == "alarm_bonus"; } }
	public bool IsEventOffer { get { return Kind == "event_offer"; } }
	public bool IsCRMOffer { get { return Kind == "crm_offer"; } }

	class DataFile
	{
		public List<PremiumCurrencyPackDefinition> Packs = new List<PremiumCurrencyPackDefinition>();
	}

	public static void LoadDefinitions()
	{
		DefinitionMap.Clear();
		foreach (PremiumCurrencyPackDefinition def in JsonUtility.FromJson<DataFile>(Resources.Load<TextAsset>("PremiumCurrencyPacks").text).Packs)
		{
			DefinitionMap.Add(def.UnityID, def);
		}
	}

	// Each pack takes its price from the store's product of the same id.
	public static void UpdateWithRemoteStoreData()
	{
		foreach (PremiumCurrencyPackDefinition def in DefinitionMap.Values)
		{
			Product product = Billing.RemoteStoreProducts.WithID(def.UnityID);
			if (product != null)
				def.Cost = (float)product.metadata.localizedPrice;
		}
	}
}
