/*
 * Handles in-app purchases for the game through Unity IAP's IStoreListener callbacks. The store
 * controller and extension provider are held in static fields, and the singleton Instance forwards
 * them to the rest of the game. Initialize loads the pack definitions, OnInitialized merges remote
 * store data into them and raises OnReady, and TryMakePurchase passes a purchase to Adunion4Unity
 * with a server shop index. ProcessPurchase grants or verifies a purchase according to a
 * verification policy read from the settings context. postProcessPurchase then grants the reward
 * for the pack's kind, updates metrics and analytics, and saves, while OnPurchaseFailed shows the
 * matching dialog or restores land purchases on Android.
 */
using System;

using UnityEngine;
using UnityEngine.Purchasing;

using BrataRen.MergeDragons;

/// <summary>
/// Only one instance is used, and Initialize creates it; Unity IAP calls its IStoreListener methods
/// on that instance.
/// </summary>
public class Billing : IStoreListener
{
	/// <summary>
	/// Created lazily by Initialize and reused on later calls, so calling Initialize twice reruns
	/// InitializeInstance on the same object.
	/// </summary>
	public static Billing Instance;
		
	static IStoreController m_StoreController;			// Unity's interface, used to initiate & complete IAP
	static IExtensionProvider m_StoreExtensionProvider;	// Unity's interface, used to support Apple-specific features (restore purchases & check if purchase is sandbox mode)
	/// <summary>
	/// Shared status: InitializeInstance and a successful OnInitialized set it to Ready, and either
	/// initialization failure path sets it to Error.
	/// </summary>
	public static BillingStateID State;
	
	/// <summary>
	/// Stays null until OnInitialized has stored a controller, so callers must handle null before
	/// the store has answered.
	/// </summary>
	public static ProductCollection RemoteStoreProducts
	{
		get { return m_StoreController == null ? null : m_StoreController.products; }
	}
	
	#region Ready Notification
	
	/// <summary>
	/// Always returns true, whatever State or Initialized report.
	/// </summary>
	public static bool Ready { get { return true; } }
	/// <summary>
	/// Raised only from OnInitialized, and only when both store references are non-null.
	/// Subscribers added after that call get no notification.
	/// </summary>
	public static event System.Action OnReady;
	
	#endregion
	
	#region IAP Initialization

	/// <summary>
	/// True only once OnInitialized has received both a controller and an extension provider.
	/// RestorePurchases checks this before it touches the extension provider.
	/// </summary>
	public static bool Initialized { get { return m_StoreController != null && m_StoreExtensionProvider != null; } }
	
	/// <summary>
	/// Entry point for startup: it creates the singleton if needed, then sets State and loads the
	/// local pack definitions. It does not open the store connection itself.
	/// </summary>
	public static void Initialize()
	{
		if(Instance == null) Instance = new Billing();
		Instance.InitializeInstance();
	}
	
	void InitializeInstance()
	{
		// State becomes Ready here before any store callback arrives, so Ready alone does not mean
		// the controller exists.
		State = BillingStateID.Ready;
		// The local definitions must be loaded before OnInitialized calls
		// UpdateWithRemoteStoreData, which works on them.
		PremiumCurrencyPackDefinition.LoadDefinitions();
	}
	
	/// <summary>
	/// Called by Unity IAP once the store is initialized. It stores both references first, so that
	/// Initialized and RemoteStoreProducts become valid before the definitions are refreshed and
	/// OnReady listeners run.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log("Billing OnInitialized: PASS");
		// Purchasing has succeeded initializing. Collect our Purchasing references.
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;
		
		// The else branch runs only if Unity passes a null controller or extension provider. It
		// sets Error and shows a message, and OnReady does not fire.
		if(m_StoreController != null && m_StoreExtensionProvider != null)
		{
			State = BillingStateID.Ready;
			PremiumCurrencyPackDefinition.UpdateWithRemoteStoreData();
			if(OnReady != null) OnReady();
		} else {
			State = BillingStateID.Error;
			GuiManager.ErrorMessage("Error while initializing Billing.");
		}
	}
	
	/// <summary>
	/// Sets State to Error without an error dialog and without raising OnReady.
	/// </summary>
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("BILLING ERROR - OnInitializeFailed with reason:" + error);
		State = BillingStateID.Error;
	}
	
	#endregion IAP Initialization

	#region Make a Purchase
	
	/// <summary>
	/// Starts a purchase through Adunion4Unity rather than through m_StoreController. The pack's
	/// UnityID is turned into a fixed server shop index, and both the index and the ID are passed
	/// to Pay.
	/// </summary>
	public void TryMakePurchase(PremiumCurrencyPackDefinition premiumPack)
	{	
		Debug.Log("+++ Billing: " + premiumPack.UnityID);
		// Stays -1 when the UnityID matches none of the fifteen known IDs, and -1 is then passed
		// to Pay. For example, "small2x" gives 4 and "starter_pack" gives 14.
		int i_serverShopItemID = -1;
		if (premiumPack.UnityID == "dailypass1")
		{
			i_serverShopItemID = 0;
		}
		else if (premiumPack.UnityID == "tiny")
		{
			i_serverShopItemID = 1;
		}
		else if (premiumPack.UnityID == "tiny2x")
		{
			i_serverShopItemID = 2;
		}
		else if (premiumPack.UnityID == "small")
		{
			i_serverShopItemID = 3;
		}
		else if (premiumPack.UnityID == "small2x")
		{
			i_serverShopItemID = 4;
		}
		else if (premiumPack.UnityID == "medium")
		{
			i_serverShopItemID = 5;
		}
		else if (premiumPack.UnityID == "medium2x")
		{
			i_serverShopItemID = 6;
		}
		else if (premiumPack.UnityID == "large")
		{
			i_serverShopItemID = 7;
		}
		else if (premiumPack.UnityID == "large2x")
		{
			i_serverShopItemID = 8;
		}
		else if (premiumPack.UnityID == "verylarge")
		{
			i_serverShopItemID = 9;
		}
		else if (premiumPack.UnityID == "verylarge2x")
		{
			i_serverShopItemID = 10;
		}
		else if (premiumPack.UnityID == "premium_land_2b")
		{
			i_serverShopItemID = 11;
		}
		else if (premiumPack.UnityID == "premium_land")
		{
			i_serverShopItemID = 12;
		}
		else if (premiumPack.UnityID == "premium_land_3")
		{
			i_serverShopItemID = 13;
		}
		else if (premiumPack.UnityID == "starter_pack")
		{
			i_serverShopItemID = 14;
		}
		// Pay runs before SetCallback registers postProcessPurchase as the completion handler.
		Adunion4Unity.Instance.Pay(i_serverShopItemID, premiumPack.UnityID);
		AdPayCallback.Instance.SetCallback(postProcessPurchase);
	}
	
	/// <summary>
	/// Unity IAP callback for a purchase the store reports. The policy read from the settings
	/// context chooses whether the reward waits for server verification, comes with no
	/// verification, or comes at once while verification runs alongside.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		Debug.Log("+++ ProcessPurchase");
		int i_IAPVPolicy = (int)BrataRen.Framework.Context.Context.GetInstance().GetData("mdsettingsctx", "sttg/iapvpolicy");
		Debug.LogFormat(">>>>>> ProcessPurchase policy:{0}", i_IAPVPolicy);
		// Policy 0 grants at once with no upload. Policy 1 grants only when verifyPurchase calls
		// onVerifyPurchaseSuccessSync, and a failure goes to onVerifyPurchaseFailedSync. Policy 2
		// and any other value use the async handlers for verification and grant at once as well.
		switch (i_IAPVPolicy)
		{
			case 0:
				{
					// 不需要上传
					onVerifyPurchaseSuccessSync(string.Empty, args);
				}
				break;
			case 1:
				{
					// 上传，继续
					verifyPurchase(args, onVerifyPurchaseSuccessSync, onVerifyPurchaseFailedSync);
				}
				break;
			case 2:
				{
					verifyPurchase(args, onVerifyPurchaseSuccessAsync, onVerifyPurchaseFailedAsync);
					// Verification is started first, and the reward is granted right after it
					// without waiting. The async result then only updates metrics and revenue
					// reporting.
					onVerifyPurchaseSuccessSync(string.Empty, args);
				}
				break;
			default:
				{
					verifyPurchase(args, onVerifyPurchaseSuccessAsync, onVerifyPurchaseFailedAsync);
					onVerifyPurchaseSuccessSync(string.Empty, args);
				}
				break;
		}
		// Complete is returned in every branch, so the store treats the transaction as finished
		// whether or not verification has answered yet.
		return PurchaseProcessingResult.Complete;
	}
	/// <summary>
	/// Grants the reward through postProcessPurchase and then reports revenue, but only for
	/// policies 0 and 1. Policy 2 and others report from onVerifyPurchaseSuccessAsync instead, so
	/// each verified path sends the revenue event once.
	/// </summary>
	public void onVerifyPurchaseSuccessSync(string i_reason, PurchaseEventArgs i_args)
	{
		Debug.Log(">>>>>> onVerifyPurchaseSuccessSync");
		postProcessPurchase(i_args);
		string i_purchasableID = i_args.purchasedProduct.definition.id;
		// Unlike postProcessPurchase, this indexer lookup has no ContainsKey guard, so the product
		// ID must be present in DefinitionMap.
		PremiumCurrencyPackDefinition i_premiumPackDef = PremiumCurrencyPackDefinition.DefinitionMap[i_purchasableID];
		int i_IAPVPolicy = (int)BrataRen.Framework.Context.Context.GetInstance().GetData("mdsettingsctx", "sttg/iapvpolicy");
		// The policy is read again rather than passed in. For example, policy 2 gives false here,
		// so this path sends no revenue event.
		bool i_isToReport = (i_IAPVPolicy == 0 || i_IAPVPolicy == 1);
		if (i_isToReport)
		{
			GGAnalyticsHelper.SendRevenueEvent(i_premiumPackDef, i_args.purchasedProduct);
		}
	}
	/// <summary>
	/// Used only for policy 1. It flags the failed verification and routes to OnPurchaseFailed as
	/// ProductUnavailable, so the user sees the unavailable dialog and no reward is granted.
	/// </summary>
	public void onVerifyPurchaseFailedSync(string i_reason, PurchaseEventArgs i_args)
	{
		InnerMetrics.HasEverFailedIapVerification = true;
		OnPurchaseFailed(i_args.purchasedProduct, PurchaseFailureReason.ProductUnavailable);
	}
	/// <summary>
	/// Runs after a background verification for policy 2 or other values; the reward was already
	/// granted in ProcessPurchase. It reports revenue and adds the verified spend in cents.
	/// </summary>
	public void onVerifyPurchaseSuccessAsync(string i_reason, PurchaseEventArgs i_args)
	{
		string i_purchasableID = i_args.purchasedProduct.definition.id;
		PremiumCurrencyPackDefinition i_premiumPackDef = PremiumCurrencyPackDefinition.DefinitionMap[i_purchasableID];
		int i_IAPVPolicy = (int)BrataRen.Framework.Context.Context.GetInstance().GetData("mdsettingsctx", "sttg/iapvpolicy");
		// This is the reverse of the check in onVerifyPurchaseSuccessSync, so a revenue event is
		// sent only for policies other than 0 and 1.
		bool i_isToReport = (i_IAPVPolicy != 0 && i_IAPVPolicy != 1);
		if (i_isToReport)
		{
			GGAnalyticsHelper.SendRevenueEvent(i_premiumPackDef, i_args.purchasedProduct);
		}
		// The cost is stored as whole cents. For example, a Cost of 4.99 becomes 499 after
		// Convert.ToInt32 rounds the product.
		InnerMetrics.DollarsSpentVerified += System.Convert.ToInt32(i_premiumPackDef.Cost * 100);
		GGSaveLoad.SaveMetrics(InnerMetrics.GetSaveDataObject());
	}
	/// <summary>
	/// Only sets the failure flag; the reward already granted for this policy is kept.
	/// </summary>
	public void onVerifyPurchaseFailedAsync(string i_reason, PurchaseEventArgs i_args)
	{
		InnerMetrics.HasEverFailedIapVerification = true;
	}
	/// <summary>
	/// Grants the reward for a store-reported purchase. The pack's flags are checked in a fixed
	/// order, and only the first match is rewarded. Shared tracking, sound and a save of essentials
	/// follow for every known pack.
	/// </summary>
	void postProcessPurchase(PurchaseEventArgs args)
	{
		string purchaseString = args.purchasedProduct.definition.id;
		Debug.LogFormat(">>>>>> postProcessPurchase args: definitionId: {0}", purchaseString);

		// An unknown ID shows an error and returns before any reward or metric changes.
		if (PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey(purchaseString) == false)
		{//ERROR HANDLE
			GuiManager.ErrorMessage("THIS SHOULD NEVER HAPPEN: Could not find purchasable item definition with ID: " + purchaseString);
			return;
		}
		// The first check marks timed bundles as bought. Every pack that is not a land pack or the
		// starter pack counts as a hard-currency purchase, and that includes subscriptions, event
		// offers, CRM offers and plain gem packs.
		PremiumCurrencyPackDefinition premiumPackDef = PremiumCurrencyPackDefinition.DefinitionMap[purchaseString];

		//Grep: TimedBundleOffer
        if (premiumPackDef.IsTimedBundle)
        {
            ShopSaveManager.PurchasedTimedBundleChest(premiumPackDef.SaveID);
        }
		else if(!premiumPackDef.IsPremiumLand && !premiumPackDef.IsPremiumLand2 && !premiumPackDef.IsPremiumLand3 && !premiumPackDef.IsStarterPack)
		{
			// Hard Currency Purchase!
			ShopSaveManager.HardCoinPurchaseMade(premiumPackDef);
		}

		//PURCHASE WAS SUCCESSFUL! DO THE APPROPRIATE ACTIONS...
		
		//REWARD + ANALYTICS
		if(premiumPackDef.IsSubscription)
		{
			// The branches form one else-if chain, so a definition with several flags set gets
			// only the first one. For example, a subscription that is also an event offer runs
			// only this branch.
			DailyPass.NewDailyPassPurchased(premiumPackDef);
			DropBonusItemsFromGemPack(premiumPackDef);
		}
		else if(premiumPackDef.IsPremiumLand)
        {
			ShopSaveManager.DidPurchasePremiumLand = true;

			//Update quest progress
			Goal goal = GoalManager.GetPremiumLandGoal();
			if(goal != null)
				goal.ForceComplete();

			//Update currency roster values
			if(Singleton<InLevel_UIEventHandler>.Exists)
				Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase();

			GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land", "success", premiumPackDef, "camp");
		}
		else if(premiumPackDef.IsPremiumLand2)
        {
			ShopSaveManager.DidPurchasePremiumLand2 = true;

			//Update quest progress
			Goal goal = GoalManager.GetPremiumLandGoal2();
			if(goal != null)
				goal.ForceComplete();
			
			//Update currency roster values
			if(Singleton<InLevel_UIEventHandler>.Exists)
				Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase2();
			
			GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_2", "success", premiumPackDef, "camp");
		}
		else if(premiumPackDef.IsPremiumLand3)
        {
			ShopSaveManager.DidPurchasePremiumLand3 = true;

			//Update quest progress
			Goal goal = GoalManager.GetPremiumLandGoal3();
			if(goal != null)
				goal.ForceComplete();
			
			//Update currency roster values
			if(Singleton<InLevel_UIEventHandler>.Exists)
				Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase3();
			
			GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_3", "success", premiumPackDef, "camp");
        }
		else if(premiumPackDef.IsStarterPack)
        {
			ShopSaveManager.DidPurchaseStarterPack = true;

			GGAnalyticsHelper.SendStoreFunnelIAPEvent("starter_pack", "success", premiumPackDef, "camp");

			double remainingTime = GGServices.GetTimerService().GetTimer("starter_pack_bundle").RemainingTime;
			GGAnalyticsHelper.SendTimedBundleEvent("starter_pack", "purchase_success", "starter_pack", remainingTime);

			GGServices.GetBundleService().StopBundleTimer("starter_pack_bundle");

			//Remove visual bundle piece...
			if(DrawnObject.CategoryObjects.ContainsKey(CategoryID.StarterBundle_1))
			{ 
				foreach (DrawnObject drawnObject in DrawnObject.CategoryObjects[CategoryID.StarterBundle_1])
				{
					drawnObject.TryRemoveLock(true);
					drawnObject.DetachProgressBar();
				}
			}
        }
		else if(premiumPackDef.IsBabyDragonPack2)
        {
			if(Singleton<InLevel_UIEventHandler>.Exists)
			{
				Singleton<InLevel_UIEventHandler>.Instance.ModalTimedBundle.AwardBundleContents();
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", premiumPackDef, "camp");
			}
			
			if(Singleton<WorldMap_UIEventHandler>.Exists)
			{
				Singleton<WorldMap_UIEventHandler>.Instance.ModalTimedBundle.AwardBundleContents();
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", premiumPackDef, "map");
			}
        }
		else if(premiumPackDef.IsTimedBundle)
        {
			//Set Analytic Based IAP Event here
			TimerData data = GGServices.GetTimerService().GetTimer(premiumPackDef.UnityID.ToLower());
			// The DB key and the timer use the lowercased UnityID, but the bundle timer is stopped
			// by SaveID.
			GGServices.GetDB().SetInt(premiumPackDef.UnityID.ToLower(), 2, false);//@Bundle_System_Integration
			GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "purchase_success", premiumPackDef.UnityID, data.RemainingTime);

			GGServices.GetBundleService().StopBundleTimer(premiumPackDef.SaveID);

			//Remove visual bundle piece...
			if(DrawnObject.CategoryObjects.ContainsKey(CategoryID.TreasureChests))
			{ 
				foreach (DrawnObject drawnObject in DrawnObject.CategoryObjects[CategoryID.TreasureChests])
				{
					// The prefab name is lowercased but SaveID is not, so a chest matches only
					// when SaveID is already lowercase.
					if(drawnObject.Definition.PrefabName.ToLower().Equals(premiumPackDef.SaveID))
					{
						drawnObject.TryRemoveLock(true);
						drawnObject.DetachProgressBar();
					}
				}
			}
        }
		else if(premiumPackDef.IsAlarmBonus)
		{
			GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", premiumPackDef, "camp");

			GGAlarmClockManager.OnPurchaseAlarm(premiumPackDef.UnityID);
		}
		else if (premiumPackDef.IsEventOffer)
		{
			GGAnalyticsHelper.SendStoreFunnelIAPEvent("event_offer", "success", premiumPackDef, Game.InAHomeArea ? "camp" : "event");

			Singleton<GGEventManager>.Instance.OnPurchaseEventOffer();
		}
		else if (premiumPackDef.IsCRMOffer) {
			// The offer contents come from the CRM service's pending offer rather than from the
			// pack definition. When it is null nothing is granted, but the pending offer is still
			// cleared and the queue dequeued.
			MDCRMOffer crmOffer = GGServices.GetCRMOfferService().GetPendingPurchaseOffer();
			if (crmOffer != null) {
				foreach (OfferItem item in crmOffer.OfferedItems) {
					switch (item.Type) {
					case OfferItemType.IN_GAME_ITEM:
					case OfferItemType.MONSTER:
						// Each unit gets its own save entry, with the on-tap cost marked as paid.
						// Off the home area it becomes a bring-home reward; at home it spawns at
						// the screen centre and jumps to a free cell or an orb.
						for (int i = 0; i < item.Amount; ++i) {
							var item_save_data = DrawnObject.Create_SaveData(MatchObjectDefinition.Definitions[item.ItemId]);
							item_save_data.m_onTapCostPaid = true;

							if (!Game.InAHomeArea) {
								//We are on the world map...store the reward for later
								SaveLoad.AddItemToSavedBringHomeRewards(item_save_data);
							} else {
								//We are at home, award the item directly
								DrawnObject drawn_object = DrawnObject.LoadFromSave_Entity(item_save_data, false);
								drawn_object.SetDrawnPosition(GuiManager.GetScreenCenterInWorldSpace());
								
								Globals.JumpDropToFreeMetaCell_OrShoveIntoOrb(drawn_object, true, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true, true);
							}
						}
						break;
					case OfferItemType.COIN:
						Currencies.Credit(CurrencyID.Emblems, item.Amount);
						break;
					case OfferItemType.STONE:
						Currencies.Credit(CurrencyID.Stone, item.Amount);
						break;
					case OfferItemType.GEM:
						Currencies.Credit(CurrencyID.Premium, item.Amount);
						break;
					}
				}
				GGAnalyticsHelper.SendCRMOfferEvent("success", crmOffer, args.purchasedProduct != null ? args.purchasedProduct.transactionID : null);
				GGServices.GetCRMOfferService().ExpireOffer(crmOffer.Id);
			}
			// Runs whether or not an offer was found, so a later purchase never picks up a stale
			// pending offer.
			GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
			GGServices.GetCRMOfferService().DequeueOffer();
		}
		else
		{
            // Plain gem packs: the product is passed so that the credit can be tied to this
            // transaction, and player data is saved straight after the credit.
            Currencies.Credit(CurrencyID.Premium, premiumPackDef.NumberOfGems, EnumEconEarnType.IAP, null, premiumPackDef, args.purchasedProduct);
            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", premiumPackDef, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
			
			InnerMetrics.GemsPurchased += premiumPackDef.NumberOfGems;
			// The confirmation goes to the in-level modal, the world-map modal, or a generic
			// one-button dialog when the game is in neither state.
			if(Game.InLevelOrHome)
				Singleton<InLevel_UIEventHandler>.Instance.BoughtGemsModal.ShowFor(premiumPackDef);
			else if(Game.InWorld)
				Singleton<WorldMap_UIEventHandler>.Instance.BoughtGemsModal.ShowFor(premiumPackDef);
			else
			{
				GuiManager.ShowModal_1Button(I2.Loc.ScriptLocalization.Script.Currency_Premium_Plural, string.Format(I2.Loc.ScriptLocalization.Script.Dialog_BoughtGems_Body, premiumPackDef.NumberOfGems), I2.Loc.ScriptLocalization.Script.Button_Okay, true);
			}
			
			DropBonusItemsFromGemPack(premiumPackDef);
		}
		
        //TRACK THIS
        InnerMetrics.NumPurchasesMade++;
		Debug.Log(">>>>>> changing MostRecentSpend");
        InnerMetrics.MostRecentSpend = TimeStamp.Current;
		AdjustEvents.OnPurchase();
		// The counter is incremented before this call, so the count passed includes the current
		// purchase; the first purchase sends 1.
		Track.PurchaseGems(premiumPackDef, InnerMetrics.NumPurchasesMade, premiumPackDef.NumberOfGems);
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_PremiumPurchased, 1f);
		// The save comes last, so it captures the reward and the metric updates above.
		GGSaveLoad.SaveEssentials();
	}

	/// <summary>
	/// Gives a pack's extra bundle items, only when PREMIUM_SHOP_2_STATE is 1 and the pack lists at
	/// least one item. At home each unit is spawned; anywhere else each unit is queued as a
	/// bring-home reward.
	/// </summary>
	private void DropBonusItemsFromGemPack(PremiumCurrencyPackDefinition def)
	{
		if(MergeDragonsAppConfig.PREMIUM_SHOP_2_STATE == 1)
		{
			if(def.BundleItems != null && def.BundleItems.Count > 0)
			{
				if(Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.IsHomeLevel())
				{
					Vector3 screenPos = GuiManager.GetScreenCenterInScreenSpace();
					
					Vector3 worldPos = CameraManager.Camera.ScreenToWorldPoint(screenPos);
					
					// After the loops this holds the last object created, and the camera follows
					// it. For example, items [{A,2},{B,1}] create three objects, and the camera
					// ends on the B.
					DrawnObject drawnObject = null;
					for (int j = 0; j < def.BundleItems.Count; j++)
					{
						for(int k = 0; k < def.BundleItems[j].Amount; k++)
						{
							drawnObject = DrawnObject.CreateInFreeCell(PrefabDB.GetPrefab(def.BundleItems[j].BundleItemID), PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true, true, true, worldPos, 0.5f, false);				
							FloatingText.CreateInfoText("+" + drawnObject.Definition.Name + "!", InfoTextColorID.Green, drawnObject, TextAppearLocationID.Right);
						}
					}
					
					CameraManager.Instance.SetFollowTarget(drawnObject, true);
					CameraManager.Instance.SetCameraCenterOffset(0, 0, 0, 0);
				}
				else
				{//ADD TO SAVED BRING HOME DATA
					// One bring-home entry is added per unit, so an Amount of 3 adds the same item
					// ID three times.
					for (int j = 0; j < def.BundleItems.Count; j ++)
					{
						for (int k = 0; k < def.BundleItems[j].Amount;k++)
						{
							SaveLoad.AddItemToSavedBringHomeRewards(def.BundleItems[j].BundleItemID);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Hands the purchase to GGIAPStoreHelper.VerifyPurchase, which calls back with a reason string
	/// and the same args on success or failure.
	/// </summary>
	private bool verifyPurchase(PurchaseEventArgs i_args, Action<string, PurchaseEventArgs> i_onSuccess, Action<string, PurchaseEventArgs> i_onFail)
	{
		return GGIAPStoreHelper.VerifyPurchase(i_args, i_onSuccess, i_onFail);
	}
	
	/// <summary>
	/// Called by Unity IAP and by onVerifyPurchaseFailedSync. Pack-specific cleanup runs first,
	/// then at most one dialog is chosen by reason. The error log and Track.PurchaseGems_Failed at
	/// the end run for every reason.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		//CHECK FOR SPECIAL CASE PURCHASES TO UPDATE STATUS
		if(PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey(product.definition.id))
		{
			PremiumCurrencyPackDefinition premiumPackDef = PremiumCurrencyPackDefinition.DefinitionMap[product.definition.id];
			
			//SPECIAL CASE: ALARM CLOCK PURCHASE FAILED...
			if(premiumPackDef.IsAlarmBonus)
			{
				GGAlarmClock alarmClock = GGAlarmClockManager.GetAlarmClockWithStoreId(premiumPackDef.UnityID);
				if(alarmClock != null)
				{
					GGAnalyticsHelper.SendAlarmFunnelEvent("fail", alarmClock.id, alarmClock.attachedDrawnObjectGuid);
				}
			}
			else if(premiumPackDef.IsCRMOffer)
			{
				GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
			}
		}
		
		//ALERT USER TO ACTION
		string continueString = I2.Loc.ScriptLocalization.Script.Button_Okay;
		if(failureReason == PurchaseFailureReason.ExistingPurchasePending)
		{
			GuiManager.ShowModal_1Button(I2.Loc.ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title, I2.Loc.ScriptLocalization.Script.Dialog_Purcahse_StillPending_Body, continueString);
		}
		else if (failureReason == PurchaseFailureReason.PaymentDeclined)
		{
			GuiManager.ShowModal_1Button(I2.Loc.ScriptLocalization.Script.Dialog_Purcahase_Declined_Title, I2.Loc.ScriptLocalization.Script.Dialog_Purcahse_Declined_Body, continueString);
		}
		else if(failureReason == PurchaseFailureReason.ProductUnavailable)
		{
			GuiManager.ShowModal_1Button(I2.Loc.ScriptLocalization.Script.Dialog_Purcahase_Unavailable_Title, I2.Loc.ScriptLocalization.Script.Dialog_Purcahse_Unavailable_Body, continueString);
		}
		else if(failureReason == PurchaseFailureReason.PurchasingUnavailable)
		{
			GuiManager.ShowModal_1Button(I2.Loc.ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title, I2.Loc.ScriptLocalization.Script.Dialog_Purcahse_BillingNotReady_Body, continueString);
		}
		else if(failureReason == PurchaseFailureReason.UserCancelled)
		{
			GuiManager.ShowModal_1Button(I2.Loc.ScriptLocalization.Script.Dialog_Purcahase_Cancelled_Title, I2.Loc.ScriptLocalization.Script.Dialog_Purcahse_UserCancelled_Body, continueString);
		}
		else if(failureReason == PurchaseFailureReason.DuplicateTransaction && Application.platform == RuntimePlatform.Android)
		{
			// Only Android duplicates are routed here, with no dialog. A DuplicateTransaction on
			// other platforms falls through to the unknown-error dialog.
			AttemptToRestorePurchase(product);
		}
		else
		{
			GuiManager.ShowModal_1Button(I2.Loc.ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title, I2.Loc.ScriptLocalization.Script.Dialog_Purcahse_ErrorUnknown_Body, continueString);
		}
		
		//ADD EXTRA ERROR LOGGING
		GuiManager.ErrorMessage(string.Format ("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));

		//TRACK THIS, TOO
		Track.PurchaseGems_Failed(failureReason.ToString());
	}
	
	/// <summary>
	/// Grants land packs 1 to 3 again on Android after a duplicate transaction and tags analytics
	/// as "restore". It credits no currency, and any other pack kind gets the unknown-error dialog.
	/// </summary>
	private void AttemptToRestorePurchase(Product product)
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			//GET PURCHASE ID
			string purchaseString = product.definition.id;
			if(PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey(purchaseString) == false)
			{//ERROR HANDLE
				GuiManager.ErrorMessage("THIS SHOULD NEVER HAPPEN: Could not find purchasable item definition with ID: " + purchaseString);
				return;
			}
			PremiumCurrencyPackDefinition premiumPackDef = PremiumCurrencyPackDefinition.DefinitionMap[purchaseString];
			
			//CHECK TO SEE IF WE HAVE A CASE FOR THIS PURCHASE AND GIVE REWARD
			if(premiumPackDef.IsPremiumLand)
			{
				ShopSaveManager.DidPurchasePremiumLand = true;
				Goal goal = GoalManager.GetPremiumLandGoal();
				if(goal != null)
					goal.ForceComplete();
				if(Singleton<InLevel_UIEventHandler>.Exists)
					Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase();
				
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land", "restore", premiumPackDef, "camp");
			}
			else  if(premiumPackDef.IsPremiumLand2)
			{
				ShopSaveManager.DidPurchasePremiumLand2 = true;
				
				//Update quest progress
				Goal goal = GoalManager.GetPremiumLandGoal2();
				if(goal != null)
					goal.ForceComplete();
				
				//Update currency roster values
				if(Singleton<InLevel_UIEventHandler>.Exists)
					Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase2();
				
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_2", "restore", premiumPackDef, "camp");
			}
			else if(premiumPackDef.IsPremiumLand3)
			{
				ShopSaveManager.DidPurchasePremiumLand3 = true;

				//Update quest progress
				Goal goal = GoalManager.GetPremiumLandGoal3();
				if(goal != null)
					goal.ForceComplete();
				
				//Update currency roster values
				if(Singleton<InLevel_UIEventHandler>.Exists)
					Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase3();
				
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_3", "restore", premiumPackDef, "camp");
			}
			else
			{//ALERT USER THAT PURCHASE FAILED
				// Reached for every pack that is not a land pack, including gem packs, so those
				// are never restored on this path.
				GuiManager.ShowModal_1Button(I2.Loc.ScriptLocalization.Script.Dialog_Purchase_Incomplete_Title, I2.Loc.ScriptLocalization.Script.Dialog_Purcahse_ErrorUnknown_Body, I2.Loc.ScriptLocalization.Script.Button_Okay);
			}
		}
	}
	
	#endregion Make a Purchase
	
	#region Restore Purchases
	
	/// <summary>
	/// This should be called when UI component "Restore Purchases" button is pressed, Normally you do not call it. Apple requires restore purchases button implementation.
	/// </summary>
	public void RestorePurchases(Action<bool> completion = null)
	{		
		// If Purchasing has not yet been set up ...
		if (!Initialized) {
			// ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
			GuiManager.ErrorMessage("RestorePurchases FAIL. Not initialized.");
			// Returns without calling completion, so a caller that waits on the callback gets no
			// answer if the store was never initialized.
			return;
		}
		
		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer) {
			// ... begin restoring purchases
			Debug.Log ("RestorePurchases started ...");
			
			// Fetch the Apple store-specific subsystem.
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
			
			// Begin the asynchronous process of restoring purchases.
			apple.RestoreTransactions((bool result) => {
				
				// Return a flag indicating whether this product has completed.
				Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");

				// Runs only on iOS or macOS, inside the Apple callback. On other platforms
				// completion is never invoked.
				if (completion != null)
					completion(result);
			});
		}
		// Otherwise ...
		else {
			// ... we are not running on an Apple device. No work is necessary to restore purchases.
			Debug.Log("RestorePurchases not supported on this platform. Current = " + Application.platform);
		}
	}
	
	#endregion Restore Purchases
	
	private void SendPurchaseInfoToChartboost(PurchaseEventArgs args, PremiumCurrencyPackDefinition def)
	{
		if(args == null || def == null) return;
		if(Track.Disabled) return;
		
		string transactionID = string.Empty;
		if(args.purchasedProduct.transactionID != null)
			transactionID = args.purchasedProduct.transactionID;
	}
	/// <summary>
	/// Same reward flow as the PurchaseEventArgs version, but takes only the pack ID. Gem credits
	/// pass a null product, and the CRM branch sends no CRM analytics event.
	/// </summary>
	void postProcessPurchase(string id)
	{
		Debug.LogFormat(">>>>>> postProcessPurchase args: definitionId: {0}", id);

		if (PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey(id) == false)
		{//ERROR HANDLE
			GuiManager.ErrorMessage("THIS SHOULD NEVER HAPPEN: Could not find purchasable item definition with ID: " + id);
			return;
		}
		PremiumCurrencyPackDefinition premiumPackDef = PremiumCurrencyPackDefinition.DefinitionMap[id];

		//Grep: TimedBundleOffer
        if (premiumPackDef.IsTimedBundle)
        {
            ShopSaveManager.PurchasedTimedBundleChest(premiumPackDef.SaveID);
        }
		else if(!premiumPackDef.IsPremiumLand && !premiumPackDef.IsPremiumLand2 && !premiumPackDef.IsPremiumLand3 && !premiumPackDef.IsStarterPack)
		{
			// Hard Currency Purchase!
			ShopSaveManager.HardCoinPurchaseMade(premiumPackDef);
		}

		//PURCHASE WAS SUCCESSFUL! DO THE APPROPRIATE ACTIONS...
		
		//REWARD + ANALYTICS
		if(premiumPackDef.IsSubscription)
		{
			DailyPass.NewDailyPassPurchased(premiumPackDef);
			DropBonusItemsFromGemPack(premiumPackDef);
		}
		else if(premiumPackDef.IsPremiumLand)
        {
			ShopSaveManager.DidPurchasePremiumLand = true;

			//Update quest progress
			Goal goal = GoalManager.GetPremiumLandGoal();
			if(goal != null)
				goal.ForceComplete();

			//Update currency roster values
			if(Singleton<InLevel_UIEventHandler>.Exists)
				Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase();

			GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land", "success", premiumPackDef, "camp");
		}
		else if(premiumPackDef.IsPremiumLand2)
        {
			ShopSaveManager.DidPurchasePremiumLand2 = true;

			//Update quest progress
			Goal goal = GoalManager.GetPremiumLandGoal2();
			if(goal != null)
				goal.ForceComplete();
			
			//Update currency roster values
			if(Singleton<InLevel_UIEventHandler>.Exists)
				Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase2();
			
			GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_2", "success", premiumPackDef, "camp");
		}
		else if(premiumPackDef.IsPremiumLand3)
        {
			ShopSaveManager.DidPurchasePremiumLand3 = true;

			//Update quest progress
			Goal goal = GoalManager.GetPremiumLandGoal3();
			if(goal != null)
				goal.ForceComplete();
			
			//Update currency roster values
			if(Singleton<InLevel_UIEventHandler>.Exists)
				Singleton<InLevel_UIEventHandler>.Instance.CompletePremiumLandPurchase3();
			
			GGAnalyticsHelper.SendStoreFunnelIAPEvent("premium_land_3", "success", premiumPackDef, "camp");
        }
		else if(premiumPackDef.IsStarterPack)
        {
			ShopSaveManager.DidPurchaseStarterPack = true;

			GGAnalyticsHelper.SendStoreFunnelIAPEvent("starter_pack", "success", premiumPackDef, "camp");

			double remainingTime = GGServices.GetTimerService().GetTimer("starter_pack_bundle").RemainingTime;
			GGAnalyticsHelper.SendTimedBundleEvent("starter_pack", "purchase_success", "starter_pack", remainingTime);

			GGServices.GetBundleService().StopBundleTimer("starter_pack_bundle");

			//Remove visual bundle piece...
			if(DrawnObject.CategoryObjects.ContainsKey(CategoryID.StarterBundle_1))
			{ 
				foreach (DrawnObject drawnObject in DrawnObject.CategoryObjects[CategoryID.StarterBundle_1])
				{
					drawnObject.TryRemoveLock(true);
					drawnObject.DetachProgressBar();
				}
			}
        }
		else if(premiumPackDef.IsBabyDragonPack2)
        {
			if(Singleton<InLevel_UIEventHandler>.Exists)
			{
				Singleton<InLevel_UIEventHandler>.Instance.ModalTimedBundle.AwardBundleContents();
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", premiumPackDef, "camp");
			}
			
			if(Singleton<WorldMap_UIEventHandler>.Exists)
			{
				Singleton<WorldMap_UIEventHandler>.Instance.ModalTimedBundle.AwardBundleContents();
				GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", premiumPackDef, "map");
			}
        }
		else if(premiumPackDef.IsTimedBundle)
        {
			//Set Analytic Based IAP Event here
			TimerData data = GGServices.GetTimerService().GetTimer(premiumPackDef.UnityID.ToLower());
			GGServices.GetDB().SetInt(premiumPackDef.UnityID.ToLower(), 2, false);//@Bundle_System_Integration
			GGAnalyticsHelper.SendTimedBundleEvent("timed_bundle", "purchase_success", premiumPackDef.UnityID, data.RemainingTime);

			GGServices.GetBundleService().StopBundleTimer(premiumPackDef.SaveID);

			//Remove visual bundle piece...
			if(DrawnObject.CategoryObjects.ContainsKey(CategoryID.TreasureChests))
			{ 
				foreach (DrawnObject drawnObject in DrawnObject.CategoryObjects[CategoryID.TreasureChests])
				{
					if(drawnObject.Definition.PrefabName.ToLower().Equals(premiumPackDef.SaveID))
					{
						drawnObject.TryRemoveLock(true);
						drawnObject.DetachProgressBar();
					}
				}
			}
        }
		else if(premiumPackDef.IsAlarmBonus)
		{
			GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", premiumPackDef, "camp");

			GGAlarmClockManager.OnPurchaseAlarm(premiumPackDef.UnityID);
		}
		else if (premiumPackDef.IsEventOffer)
		{
			GGAnalyticsHelper.SendStoreFunnelIAPEvent("event_offer", "success", premiumPackDef, Game.InAHomeArea ? "camp" : "event");

			Singleton<GGEventManager>.Instance.OnPurchaseEventOffer();
		}
		else if (premiumPackDef.IsCRMOffer) {
			MDCRMOffer crmOffer = GGServices.GetCRMOfferService().GetPendingPurchaseOffer();
			if (crmOffer != null) {
				foreach (OfferItem item in crmOffer.OfferedItems) {
					switch (item.Type) {
					case OfferItemType.IN_GAME_ITEM:
					case OfferItemType.MONSTER:
						for (int i = 0; i < item.Amount; ++i) {
							var item_save_data = DrawnObject.Create_SaveData(MatchObjectDefinition.Definitions[item.ItemId]);
							item_save_data.m_onTapCostPaid = true;

							if (!Game.InAHomeArea) {
								//We are on the world map...store the reward for later
								SaveLoad.AddItemToSavedBringHomeRewards(item_save_data);
							} else {
								//We are at home, award the item directly
								DrawnObject drawn_object = DrawnObject.LoadFromSave_Entity(item_save_data, false);
								drawn_object.SetDrawnPosition(GuiManager.GetScreenCenterInWorldSpace());
								
								Globals.JumpDropToFreeMetaCell_OrShoveIntoOrb(drawn_object, true, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true, true);
							}
						}
						break;
					case OfferItemType.COIN:
						Currencies.Credit(CurrencyID.Emblems, item.Amount);
						break;
					case OfferItemType.STONE:
						Currencies.Credit(CurrencyID.Stone, item.Amount);
						break;
					case OfferItemType.GEM:
						Currencies.Credit(CurrencyID.Premium, item.Amount);
						break;
					}
				}
				// No CRM analytics event is sent here before the offer is expired, because this
				// overload has no transaction to report.
				GGServices.GetCRMOfferService().ExpireOffer(crmOffer.Id);
			}
			GGServices.GetCRMOfferService().SetPendingPurchaseOffer(null);
			GGServices.GetCRMOfferService().DequeueOffer();
		}
		else
		{
            // The product argument is null because this overload receives no store product.
            Currencies.Credit(CurrencyID.Premium, premiumPackDef.NumberOfGems, EnumEconEarnType.IAP, null, premiumPackDef, null);
            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
            GGAnalyticsHelper.SendStoreFunnelIAPEvent("iap", "success", premiumPackDef, Game.GameState == GameStateID.WorldMap ? "map" : "in_game");
			
			InnerMetrics.GemsPurchased += premiumPackDef.NumberOfGems;
			if(Game.InLevelOrHome)
				Singleton<InLevel_UIEventHandler>.Instance.BoughtGemsModal.ShowFor(premiumPackDef);
			else if(Game.InWorld)
				Singleton<WorldMap_UIEventHandler>.Instance.BoughtGemsModal.ShowFor(premiumPackDef);
			else
			{
				GuiManager.ShowModal_1Button(I2.Loc.ScriptLocalization.Script.Currency_Premium_Plural, string.Format(I2.Loc.ScriptLocalization.Script.Dialog_BoughtGems_Body, premiumPackDef.NumberOfGems), I2.Loc.ScriptLocalization.Script.Button_Okay, true);
			}
			
			DropBonusItemsFromGemPack(premiumPackDef);
		}
		
        //TRACK THIS
        InnerMetrics.NumPurchasesMade++;
		Debug.Log(">>>>>> changing MostRecentSpend");
        InnerMetrics.MostRecentSpend = TimeStamp.Current;
		AdjustEvents.OnPurchase();
		Track.PurchaseGems(premiumPackDef, InnerMetrics.NumPurchasesMade, premiumPackDef.NumberOfGems);
		Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_PremiumPurchased, 1f);
		GGSaveLoad.SaveEssentials();
	}
}
