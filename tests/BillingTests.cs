/*
 * Drives the billing code through its two ways in: store callbacks on Billing.Instance
 * (OnInitialized, OnInitializeFailed, ProcessPurchase, OnPurchaseFailed, RestorePurchases) and
 * payment-SDK orders, which TryMakePurchase places and which credit nothing until a test calls
 * PayOrder. Every test begins with TestGame.Start, after which the player is expected to hold 200
 * gems. Assertions check currencies, purchase records, objects placed in camp cells or kept for
 * the return home, open modals and logged errors. Tests share static state such as
 * Application.platform, ReceiptVerificationServer.AcceptsReceipts and the loaded pack and object
 * data, so a value one test sets can still be in place in the next.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using Script = I2.Loc.ScriptLocalization.Script;

public class BillingTests
{
    /// <summary>
    /// DefinitionMap is an UberDictionary, so a mistyped pack id throws KeyNotFoundException naming
    /// DefinitionMap and its file rather than returning null.
    /// </summary>
    static PremiumCurrencyPackDefinition Pack( string unityId )
    {
        return PremiumCurrencyPackDefinition.DefinitionMap[unityId];
    }

    // Buys through the payment SDK, then pays the order as the SDK's payment screen would.
    static void PayFor( string unityId )
    {
        Billing.Instance.TryMakePurchase( Pack( unityId ) );
        // Pays the newest order in the list. Adunion4Unity never clears Orders, so if
        // TryMakePurchase placed no order, this pays an earlier test's order or throws on an empty
        // list.
        Adunion4Unity.Instance.PayOrder( Adunion4Unity.Instance.Orders.Last() );
    }

    /// <summary>
    /// Every product gets the price 3.49 and the store-specific id "com.game." plus its id. The
    /// receipt defaults to null, which ReceiptVerificationServer.Verify always refuses.
    /// </summary>
    static Product StoreProduct( string id, string receipt = null )
    {
        return new Product( new ProductDefinition( id, "com.game." + id ), new ProductMetadata( 3.49m ) ) { receipt = receipt };
    }

    /// <summary>
    /// Prefab names in list order; the asserts compare whole arrays, so both count and order
    /// matter.
    /// </summary>
    static string[] ObjectsInCells()
    {
        return DrawnObject.s_objectsInCells.Select( obj => obj.Definition.PrefabName ).ToArray();
    }

    //================================================
    [Fact]
    public void StoreStartsReadyAndTakesTheStorePrices()
    {
        TestGame.Start();
        // The pack data is expected to hold exactly 20 packs, so adding or removing one in
        // PremiumCurrencyPacks breaks this count.
        Assert.Equal( BillingStateID.Ready, Billing.State );
        Assert.Equal( 20, PremiumCurrencyPackDefinition.DefinitionMap.Count );

        bool raised = false;
        System.Action onReady = () => raised = true;
        Billing.OnReady += onReady;
        // The store sells only "small", at 3.49. After OnInitialized, small takes that price,
        // while medium keeps the 9.99 from the pack data: UpdateWithRemoteStoreData skips any pack
        // whose id the store lacks.
        StandInStore store = new StandInStore( StoreProduct( "small" ) );
        Billing.Instance.OnInitialized( store, store );
        // OnReady is reached through the type, so the handler is removed before the asserts;
        // otherwise it would stay subscribed for later tests.
        Billing.OnReady -= onReady;
        Assert.True( raised );
        // The decimal 3.49m, cast to float in UpdateWithRemoteStoreData, compares equal to 3.49f.
        Assert.Equal( 3.49f, Pack( "small" ).Cost );
        Assert.Equal( 9.99f, Pack( "medium" ).Cost );
    }

    [Fact]
    public void StoreFailuresSetError()
    {
        TestGame.Start();
        // A null controller counts as a failed start: the state goes to Error and exactly one
        // error is logged.
        Billing.Instance.OnInitialized( null, null );
        Assert.Equal( BillingStateID.Error, Billing.State );
        Assert.Single( TestGame.Errors );

        TestGame.Start();
        Billing.Instance.OnInitializeFailed( InitializationFailureReason.NoProductsAvailable );
        Assert.Equal( BillingStateID.Error, Billing.State );
    }

    [Fact]
    public void PaymentSdkOrderCreditsOnlyOncePaid()
    {
        TestGame.Start();
        Billing.Instance.TryMakePurchase( Pack( "starter_pack" ) );
        // Pins the server shop item id that Billing sends with each pack's order; the pack id goes
        // with it as the order's value.
        Assert.Equal( 14, Adunion4Unity.Instance.Orders.Last().Key );
        Billing.Instance.TryMakePurchase( Pack( "small" ) );
        Assert.Equal( 3, Adunion4Unity.Instance.Orders.Last().Key );
        // Both orders are still unpaid, so nothing has been credited yet.
        Assert.Equal( 200, Currencies.Premium );

        // Only the newer order, for small, is paid: 200 + 110 = 310 gems. The starter pack order
        // is never paid.
        Adunion4Unity.Instance.PayOrder( Adunion4Unity.Instance.Orders.Last() );
        Assert.Equal( 310, Currencies.Premium );
        Assert.Equal( string.Format( Script.Dialog_BoughtGems_Body, 110 ), TestGame.OnlyModal().Body );
    }

    //================================================
    [Fact]
    public void PolicyZeroRewardsAtOnce()
    {
        TestGame.Start();
        // Policy 0 rewards without checking: the product has no receipt, which verification would
        // refuse, yet the gems arrive.
        TestGame.SetSetting( "iapvpolicy", 0 );
        string earnEvent = null;
        // logMessageReceived is static, so the handler is removed right after the purchase; it
        // keeps the text of the last earn line logged.
        Application.LogCallback onLog = ( text, stackTrace, type ) => { if( text.StartsWith( "Analytics econ_earn" ) ) { earnEvent = text; } };
        Application.logMessageReceived += onLog;
        Product product = StoreProduct( "small" );
        product.transactionID = "transaction_1";
        // With policy 0, the purchase is expected to finish at once as Complete rather than
        // Pending.
        Assert.Equal( PurchaseProcessingResult.Complete, Billing.Instance.ProcessPurchase( new PurchaseEventArgs( product ) ) );
        Application.logMessageReceived -= onLog;
        Assert.Equal( 310, Currencies.Premium );
        // The earn event names the pack and the store's transaction.
        Assert.EndsWith( "110, small, transaction_1", earnEvent );
    }

    [Fact]
    public void PolicyOneRewardsOnlyVerifiedReceipts()
    {
        TestGame.Start();
        // Cleared first, so the assert below shows that this purchase set the flag.
        InnerMetrics.HasEverFailedIapVerification = false;
        // No policy is set here, so the settings left by TestGame.Start are expected to verify
        // before rewarding. The receipt is refused and the gems stay at 200.
        Billing.Instance.ProcessPurchase( new PurchaseEventArgs( StoreProduct( "small", "receipt" ) ) );
        Assert.Equal( 200, Currencies.Premium );
        Assert.True( InnerMetrics.HasEverFailedIapVerification );
        // A refused receipt is expected to show the Unavailable dialog as the only open modal.
        Assert.Equal( Script.Dialog_Purcahase_Unavailable_Title, TestGame.OnlyModal().Title );

        TestGame.Start();
        // With receipts accepted and a non-empty receipt, Verify succeeds and 110 gems arrive.
        ReceiptVerificationServer.AcceptsReceipts = true;
        Billing.Instance.ProcessPurchase( new PurchaseEventArgs( StoreProduct( "small", "receipt" ) ) );
        Assert.Equal( 310, Currencies.Premium );
    }

    [Fact]
    public void PolicyTwoRewardsFirstAndVerifiesAfter()
    {
        TestGame.Start();
        TestGame.SetSetting( "iapvpolicy", 2 );
        InnerMetrics.HasEverFailedIapVerification = false;
        // Policy 2 credits before verifying: the gems reach 310 even though the receipt is
        // refused, and the failure is still recorded.
        Billing.Instance.ProcessPurchase( new PurchaseEventArgs( StoreProduct( "small", "receipt" ) ) );
        Assert.Equal( 310, Currencies.Premium );
        Assert.True( InnerMetrics.HasEverFailedIapVerification );

        ReceiptVerificationServer.AcceptsReceipts = true;
        int dollars = InnerMetrics.DollarsSpentVerified;
        // A second verified small purchase: 310 + 110 = 420, and DollarsSpentVerified is expected
        // to rise by 499 for it.
        Billing.Instance.ProcessPurchase( new PurchaseEventArgs( StoreProduct( "small", "receipt" ) ) );
        Assert.Equal( 420, Currencies.Premium );
        Assert.Equal( dollars + 499, InnerMetrics.DollarsSpentVerified );
    }

    //================================================
    [Fact]
    public void GemPackCreditsSavesAndDropsItsBonusItems()
    {
        Game game = TestGame.Start();
        // small2x gives 220 gems: 200 + 220 = 420. Its SaveID "small2x" goes into the purchase
        // list.
        PayFor( "small2x" );
        Assert.Equal( 420, Currencies.Premium );
        Assert.Contains( "small2x", ShopSaveManager.s_hardCoinPurchases );
        // The player data file is expected to be written during the purchase, with the new total
        // of 420 in it.
        Assert.Contains( "420", File.ReadAllText( Path.Combine( Application.persistentDataPath, "playerdata.json" ) ) );
        Assert.Equal( string.Format( Script.Dialog_BoughtGems_Body, 220 ), TestGame.OnlyModal().Body );
        // At home, the pack's two bonus flowers are placed in camp cells.
        Assert.Equal( new[] { "Life_Flower_1", "Life_Flower_1" }, ObjectsInCells() );

        // Away from home, the bonus items are kept as bring-home rewards instead of being placed.
        game.LoadScene( SceneID.Scene_WorldMap );
        PayFor( "small2x" );
        Assert.Equal( 2, SaveLoad.s_bringHomeRewards.Count( reward => reward.m_prefabName == "Life_Flower_1" ) );
        Assert.Equal( 2, GuiManager.s_openModals.Count );
    }

    [Fact]
    public void DailyPassRunsFromNowWithItsBonus()
    {
        TestGame.Start();
        PayFor( "dailypass1" );
        // The pass is the very definition object from DefinitionMap, not a copy.
        Assert.Same( Pack( "dailypass1" ), DailyPass.s_pass );
        Assert.Equal( new[] { "Dragon_Egg_1" }, ObjectsInCells() );
        // The daily pass adds no gems on purchase.
        Assert.Equal( 200, Currencies.Premium );
    }

    [Fact]
    public void PremiumLandsCompleteTheirGoalAndHideTheirOffer()
    {
        TestGame.Start();
        // The flags and goals are reset so that the asserts reflect only these purchases.
        ShopSaveManager.DidPurchasePremiumLand = ShopSaveManager.DidPurchasePremiumLand2 = ShopSaveManager.DidPurchasePremiumLand3 = false;
        GoalManager.s_activeGoals.Clear();
        foreach( string id in new[] { "premium_land", "premium_land_2", "premium_land_3" } )
        {
            GoalManager.s_activeGoals[id] = new Goal();
        }

        PayFor( "premium_land" );
        // The second land is bought by the id premium_land_2b, yet the goal keyed premium_land_2
        // must still complete.
        PayFor( "premium_land_2b" );
        PayFor( "premium_land_3" );
        // Singleton returns the live handler, or makes one on a new object, running its Awake, if
        // none exists.
        InLevel_UIEventHandler ui = Singleton<InLevel_UIEventHandler>.Instance;
        Assert.True( ShopSaveManager.DidPurchasePremiumLand && ShopSaveManager.DidPurchasePremiumLand2 && ShopSaveManager.DidPurchasePremiumLand3 );
        Assert.True( GoalManager.s_activeGoals.Values.All( goal => goal.IsComplete ) );
        // All three land offers are expected to be hidden.
        Assert.False( ui.Obj_PremiumLandOffer.activeSelf || ui.Obj_PremiumLandOffer2.activeSelf || ui.Obj_PremiumLandOffer3.activeSelf );
        // Land packs are expected to be kept out of the gem purchase list.
        Assert.DoesNotContain( ShopSaveManager.s_hardCoinPurchases, id => id.StartsWith( "premium_land" ) );
    }

    /// <summary>
    /// Builds a camp object from its definition's save data, marked locked, so tests can check that
    /// a purchase unlocks it. An unknown prefab name throws from Definitions.
    /// </summary>
    static DrawnObject LockedInCamp( string prefabName )
    {
        DrawnObject.SaveData saveData = DrawnObject.Create_SaveData( MatchObjectDefinition.Definitions[prefabName] );
        saveData.m_isLocked = true;
        return DrawnObject.LoadFromSave_Entity( saveData, true );
    }

    [Fact]
    public void StarterPackStopsItsTimerAndUnlocksTheBundle()
    {
        TestGame.Start();
        ShopSaveManager.DidPurchaseStarterPack = false;
        // Started with an hour left, so a RemainingTime of 0 afterwards can only mean the purchase
        // stopped the timer: TimerService reports 0 for a timer that isn't running.
        GGServices.GetTimerService().StartTimer( "starter_pack_bundle", 3600 );
        DrawnObject bundle = LockedInCamp( "Starter_Bundle_1" );

        PayFor( "starter_pack" );
        Assert.True( ShopSaveManager.DidPurchaseStarterPack );
        Assert.Equal( 0, GGServices.GetTimerService().GetTimer( "starter_pack_bundle" ).RemainingTime );
        Assert.False( bundle.m_isLocked );
        // Unlocking is also expected to remove the bundle's progress bar.
        Assert.Null( bundle.m_progressBar );
    }

    [Fact]
    public void BabyDragonPackAwardsTheBundleShown()
    {
        Game game = TestGame.Start();
        // The two halves of this test match the two branches of
        // Modal_TimedBundle.AwardBundleContents: free cells while in a home area, bring-home
        // rewards otherwise.
        PayFor( "baby_dragon_pack_2" );
        Assert.Equal( new[] { "Dragon_Baby_1", "Dragon_Baby_1" }, ObjectsInCells() );

        game.LoadScene( SceneID.Scene_WorldMap );
        PayFor( "baby_dragon_pack_2" );
        Assert.Equal( 2, SaveLoad.s_bringHomeRewards.Count( reward => reward.m_prefabName == "Dragon_Baby_1" ) );
    }

    [Fact]
    public void TimedBundleStopsItsTimerAndUnlocksItsChest()
    {
        TestGame.Start();
        GGServices.GetTimerService().StartTimer( "chest_bundle_1", 3600 );
        DrawnObject chest = LockedInCamp( "Chest_Bundle_1" );

        PayFor( "chest_bundle_1" );
        // The pack is expected to leave the value 2 under its id in the game's int store.
        Assert.Equal( 2, GGServices.GetDB().m_ints["chest_bundle_1"] );
        Assert.Equal( 0, GGServices.GetTimerService().GetTimer( "chest_bundle_1" ).RemainingTime );
        Assert.Contains( "chest_bundle_1", ShopSaveManager.s_purchasedTimedBundleChests );
        Assert.False( chest.m_isLocked );
    }

    [Fact]
    public void AlarmBonusAndEventOfferReachTheirManagers()
    {
        TestGame.Start();
        // The clock's storeId matches the pack id, which ties the purchase to this clock.
        GGAlarmClock clock = new GGAlarmClock { id = "alarm_1", storeId = "alarm_bonus_1" };
        GGAlarmClockManager.s_alarmClocks.Add( clock );
        PayFor( "alarm_bonus_1" );
        Assert.True( clock.bonusPurchased );

        PayFor( "event_offer_1" );
        // Singleton makes a manager if none exists, so the flag must be set on the same instance
        // that Billing reaches.
        Assert.True( Singleton<GGEventManager>.Instance.m_offerPurchased );
    }

    /// <summary>
    /// Queues an offer worth 10 coins, 5 stone, 7 gems and two Dragon_Egg_1, and marks it as the
    /// pending purchase. Each call adds another offer to the queue.
    /// </summary>
    static MDCRMOffer PendingCRMOffer()
    {
        MDCRMOffer offer = new MDCRMOffer { Id = "offer_1" };
        offer.OfferedItems.Add( new OfferItem { Type = OfferItemType.COIN, Amount = 10 } );
        offer.OfferedItems.Add( new OfferItem { Type = OfferItemType.STONE, Amount = 5 } );
        offer.OfferedItems.Add( new OfferItem { Type = OfferItemType.GEM, Amount = 7 } );
        offer.OfferedItems.Add( new OfferItem { Type = OfferItemType.IN_GAME_ITEM, Amount = 2, ItemId = "Dragon_Egg_1" } );
        GGServices.GetCRMOfferService().m_offerQueue.Add( offer );
        GGServices.GetCRMOfferService().SetPendingPurchaseOffer( offer );
        return offer;
    }

    [Fact]
    public void CRMOfferGivesItsItemsThenExpires()
    {
        TestGame.Start();
        CRMOfferService offers = GGServices.GetCRMOfferService();
        // The queue is emptied first, so Assert.Empty below shows that the bought offer was
        // removed.
        offers.m_offerQueue.Clear();
        PendingCRMOffer();
        PayFor( "crm_offer_1" );
        // Gems go from 200 to 207, the offer's 7 and no more. The coin and stone amounts are
        // expected to land in Emblems and Stone.
        Assert.Equal( new[] { 105, 35, 207 }, new[] { Currencies.Emblems, Currencies.Stone, Currencies.Premium } );
        Assert.Equal( new[] { "Dragon_Egg_1", "Dragon_Egg_1" }, ObjectsInCells() );
        // Items from an offer are expected to come with their tap cost already paid.
        Assert.True( DrawnObject.s_objectsInCells.All( obj => obj.m_onTapCostPaid ) );
        Assert.Contains( "offer_1", offers.m_expiredOfferIds );
        Assert.Null( offers.GetPendingPurchaseOffer() );
        // A bought offer is expected to expire, stop being pending and leave the queue.
        Assert.Empty( offers.m_offerQueue );
    }

    [Fact]
    public void CRMOfferItemsGoIntoAnOrbWhenCampIsFullAndHomeWhenAway()
    {
        Game game = TestGame.Start();
        // With one camp cell, the first egg takes the cell and the second must go elsewhere.
        TestGame.SetSetting( "campcells", 1 );
        PendingCRMOffer();
        PayFor( "crm_offer_1" );
        Assert.Single( DrawnObject.s_objectsInCells );
        // The egg that doesn't fit is expected to go into a single loot orb in camp.
        Assert.Equal( "Dragon_Egg_1", Assert.Single( LootOrb.s_orbsInCamp ).m_treasure[0].name );

        // Away from home, both eggs become bring-home rewards that keep their paid tap cost.
        game.LoadScene( SceneID.Scene_WorldMap );
        PendingCRMOffer();
        PayFor( "crm_offer_1" );
        Assert.Equal( 2, SaveLoad.s_bringHomeRewards.Count( reward => reward.m_prefabName == "Dragon_Egg_1" && reward.m_onTapCostPaid ) );
    }

    [Fact]
    public void UnknownPackIsAnError()
    {
        TestGame.Start();
        Billing.Instance.TryMakePurchase( Pack( "small" ) );
        // The callback names a pack that isn't in DefinitionMap; this is expected to log exactly
        // one error and credit nothing.
        AdPayCallback.Instance.OnPaid( "no_such_pack" );
        Assert.Single( TestGame.Errors );
        Assert.Equal( 200, Currencies.Premium );
    }

    //================================================
    [Fact]
    public void EachFailureReasonShowsItsDialog()
    {
        TestGame.Start();
        // Each reason and the dialog body it should show. DuplicateTransaction for a gem pack
        // falls back to the unknown-error body.
        var expected = new (PurchaseFailureReason, string)[]
        {
            ( PurchaseFailureReason.ExistingPurchasePending, Script.Dialog_Purcahse_StillPending_Body ),
            ( PurchaseFailureReason.PaymentDeclined, Script.Dialog_Purcahse_Declined_Body ),
            ( PurchaseFailureReason.ProductUnavailable, Script.Dialog_Purcahse_Unavailable_Body ),
            ( PurchaseFailureReason.PurchasingUnavailable, Script.Dialog_Purcahse_BillingNotReady_Body ),
            ( PurchaseFailureReason.UserCancelled, Script.Dialog_Purcahse_UserCancelled_Body ),
            ( PurchaseFailureReason.DuplicateTransaction, Script.Dialog_Purcahse_ErrorUnknown_Body ),
        };
        foreach( (PurchaseFailureReason reason, string body) in expected )
        {
            Billing.Instance.OnPurchaseFailed( StoreProduct( "small" ), reason );
            Assert.Equal( body, TestGame.OnlyModal().Body );
            // Cleared after each reason, so OnlyModal sees just that reason's dialog.
            GuiManager.s_openModals.Clear();
        }
        // Each failure is expected to log one error, six in all.
        Assert.Equal( expected.Length, TestGame.Errors.Count );
    }

    [Fact]
    public void FailedCRMOfferIsNoLongerPending()
    {
        TestGame.Start();
        PendingCRMOffer();
        // A failed or cancelled CRM purchase must clear the pending offer so that it can be bought
        // again.
        Billing.Instance.OnPurchaseFailed( StoreProduct( "crm_offer_1" ), PurchaseFailureReason.UserCancelled );
        Assert.Null( GGServices.GetCRMOfferService().GetPendingPurchaseOffer() );
    }

    [Fact]
    public void DuplicatePremiumLandOnAndroidIsRestored()
    {
        TestGame.Start();
        // Application.platform is a static field, so it stays Android after this test.
        Application.platform = RuntimePlatform.Android;
        ShopSaveManager.DidPurchasePremiumLand = false;
        // On Android, a duplicate premium land purchase counts as already owned: the flag is set
        // and no dialog opens.
        Billing.Instance.OnPurchaseFailed( StoreProduct( "premium_land" ), PurchaseFailureReason.DuplicateTransaction );
        Assert.True( ShopSaveManager.DidPurchasePremiumLand );
        Assert.Empty( GuiManager.s_openModals );
    }

    //================================================
    [Fact]
    public void RestoreRunsOnlyOnApplePlatforms()
    {
        TestGame.Start();
        bool? restored = null;
        // A store that failed to start can't restore: the game says so and goes on.
        Application.platform = RuntimePlatform.IPhonePlayer;
        // The failed start logs the first error.
        Billing.Instance.OnInitialized( null, null );
        // With no store, the restore logs the second error and never calls back.
        Billing.Instance.RestorePurchases( result => restored = result );
        Assert.Null( restored );
        Assert.Equal( 2, TestGame.Errors.Count );

        Application.platform = RuntimePlatform.LinuxPlayer;
        StandInStore store = new StandInStore( StoreProduct( "small" ) );
        Billing.Instance.OnInitialized( store, store );
        // On a non-Apple platform, the restore does nothing and the callback is never called.
        Billing.Instance.RestorePurchases( result => restored = result );
        Assert.Null( restored );

        Application.platform = RuntimePlatform.IPhonePlayer;
        Billing.Instance.RestorePurchases( result => restored = result );
        // On iPhone, StandInStore.RestoreTransactions calls back with true at once.
        Assert.True( restored );
        // The restore hands back no purchases, so the gems stay at 200.
        Assert.Equal( 200, Currencies.Premium );
    }
}
