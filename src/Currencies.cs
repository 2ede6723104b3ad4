/*
 * Keeps a static ledger of the game's currencies: per-currency caps, current amounts, new-game
 * amounts and icon prefabs, all keyed by CurrencyID. Init has to run first so that every key
 * exists; after that, SetNewGameData fills the amounts, or saved values are written through
 * SetCurrencyAmount. Relative changes go through UpdateCurrencyAmount, by way of Credit, Charge
 * and Fill. Both paths clamp at zero and at the cap (Premium raises its cap instead), store the
 * result and refresh shop pips and banners. Energy and Life also regain units as TimeStamp
 * appointments pass, and dialogs sell an Energy refill for Premium. CreateCurrencyInCamp turns an
 * amount into coin or stone objects.
 */
using System.Collections.Generic;
using UnityEngine;

// CURRENCY MANAGER NOTES:
// Gems can be over filled. Currently chalices can't be overfilled (adjusting cap above max results in it being set to cap) but we allow Loading
//   that adjusts the chalice cap to a stored new value.
public static class Currencies
{
    /// <summary>
    /// Absolute ceiling on an Energy amount that is already above its cap when more Energy is
    /// credited. Such an amount is kept as it is when it is 15 or less, and reset to 15 otherwise.
    /// </summary>
    public const int k_MAX_OVERFILLED_ENERGY = 15;

    ///================================================
    /// <summary> Cap of how much of each storage type we can currently hold. </summary>
    public static UberDictionary<CurrencyID, int> CurrencyCaps = new UberDictionary<CurrencyID, int>( "CurrencyCaps", "Currencies.cs" );
    ///================================================

    ///================================================
    /// <summary> Keeps track of the amounts of each storage type we have. 
    /// All start at 0, then get filled on New Game. </summary>
    public static UberDictionary<CurrencyID, int> CurrencyAmounts = new UberDictionary<CurrencyID, int>( "CurrencyAmounts", "Currencies.cs" );
    ///================================================

    ///================================================
    /// <summary> What currencies and how much of each do we give to a
    /// new game? </summary>
    public static UberDictionary<CurrencyID, int> CurrencyNewGameAmounts = new UberDictionary<CurrencyID, int>( "CurrencyNewGameAmounts", "Currencies.cs" );
    ///================================================

    /// <summary> What are the prefabs that are used to display the currency types. </summary>
    public static UberDictionary<CurrencyID, GameObject> CurrencyIconPrefabs = new UberDictionary<CurrencyID, GameObject>( "CurrencyIconPrefabs", "Currencies.cs" );

    /// <summary>
    /// Opaque RGBA text color with components in the 0 to 1 range; the unaffordable variant below
    /// is a second opaque color.
    /// </summary>
    public static Color Color_CurrencyText = new Color( 1.0f, 0.929f, 0.353f, 1f );

    public static Color Color_CurrencyTextUnaffordable = new Color( 1f, 0.075f, 0.129f, 1f );

    /// <summary>
    /// Premium price of each missing Energy unit, multiplied by the gap to the cap in
    /// CostToRefillEnergy.
    /// </summary>
    static public int k_energyCostInPremium;
    /// <summary>
    /// Length of one Energy regain cycle, used to restart s_nextEnergyTime and to count elapsed
    /// cycles.
    /// </summary>
    static public int k_energyEveryNSeconds;

    // Tracks the next time the user should accrue free energy. Null until serialized in
    public static TimeStamp s_nextEnergyTime = null;

    /// <summary>
    /// Life counterparts of the Energy pricing and timing fields.
    /// </summary>
    static public int k_lifeCostPerEachInPremium;
    static public int k_lifeCostToRefill;//bullets refill

    /// <summary>
    /// Length of one Life regain cycle, used the same way with s_nextLifeTime.
    /// </summary>
    static public int k_lifeEveryNSeconds;
    // Tracks time of next life
    public static TimeStamp s_nextLifeTime = null;

    /// <summary>
    /// Booster starting counts. Init copies their values into CurrencyNewGameAmounts at the moment
    /// it runs, so they must be set before Init, while SetNewGameData reads these fields directly.
    /// </summary>
    static public int k_Booster_Initial_Value_Shovel;
    static public int k_Booster_Initial_Value_Bomb;
    static public int k_Booster_Initial_Value_Swapper;

    static public int k_PremiumCostShovel;
    static public int k_PremiumCostBomb;
    static public int k_PremiumCostSwapper;

    static public int k_PremiumCostBundleShovel;
    static public int k_PremiumCostBundleBomb;
    static public int k_PremiumCostBundleSwapper;

    static public int k_ShovelBundleSize;
    static public int k_BombBundleSize;
    static public int k_SwapperBundleSize;

    /// <summary>
    /// Each currency property reads through GetCurrencyAmount, which returns 0 for an unknown key.
    /// Each writes through SetCurrencyAmount with allowOverflowOfCap true, so assigning above the
    /// cap stores the value unclamped, and for Premium it also raises the cap.
    /// </summary>
    public static int Emblems
    {
        get { return GetCurrencyAmount( CurrencyID.Emblems ); }
        set { SetCurrencyAmount( CurrencyID.Emblems, value, true ); }
    }

    public static int Stone
    {
        get { return GetCurrencyAmount( CurrencyID.Stone ); }
        set { SetCurrencyAmount( CurrencyID.Stone, value, true ); }
    }

    public static int Premium
    {
        get { return GetCurrencyAmount( CurrencyID.Premium ); }
        set { SetCurrencyAmount( CurrencyID.Premium, value, true ); }
    }

    public static int Energy
    {
        get { return GetCurrencyAmount( CurrencyID.Energy ); }
        set { SetCurrencyAmount( CurrencyID.Energy, value, true ); }
    }

    public static int Life
    {
        get { return GetCurrencyAmount( CurrencyID.Life ); }
        set { SetCurrencyAmount( CurrencyID.Life, value, true ); }
    }
    /// <summary>
    /// Cap minus amount. It goes negative when Life was set above its cap, e.g. cap 5 and amount 7
    /// give -2.
    /// </summary>
    public static int LifeDepleted
    {
        get { return CurrencyCaps[CurrencyID.Life] - CurrencyAmounts[CurrencyID.Life]; }
    }

    public static int Booster_Shovel
    {
        get { return GetCurrencyAmount( CurrencyID.Booster_Shovel ); }
        set { SetCurrencyAmount( CurrencyID.Booster_Shovel, value, true ); }
    }

    public static int Booster_Bomb
    {
        get { return GetCurrencyAmount( CurrencyID.Booster_Bomb ); }
        set { SetCurrencyAmount( CurrencyID.Booster_Bomb, value, true ); }
    }

    public static int Booster_Swapper
    {
        get { return GetCurrencyAmount( CurrencyID.Booster_Swapper ); }
        set { SetCurrencyAmount( CurrencyID.Booster_Swapper, value, true ); }
    }

    /// <summary>
    /// Premium price to top Energy up to its cap, e.g. cap 5, Energy 2 and price 3 give (5 - 2) * 3
    /// = 9. The result is negative when Energy is overfilled.
    /// </summary>
    public static int CostToRefillEnergy
    {
        get { return ( ( CurrencyCaps[CurrencyID.Energy] - Energy ) * k_energyCostInPremium ); }
    }

    //================================================
    public static void Init()
    {
        //================
        // Add Caps!
        CurrencyCaps.Add( CurrencyID.Emblems, Globals.CurrencyBaseStorageAmounts[CurrencyID.Emblems] );
        CurrencyCaps.Add( CurrencyID.Stone, Globals.CurrencyBaseStorageAmounts[CurrencyID.Stone] );
        CurrencyCaps.Add( CurrencyID.Premium, Globals.CurrencyBaseStorageAmounts[CurrencyID.Premium] );
        // Energy's cap comes from ChaliceTestManager rather than from the base storage table used
        // by the other currencies.
        CurrencyCaps.Add( CurrencyID.Energy, BrataRen.MergeDragons.ChaliceTestManager.GetChaliceCap() );
        CurrencyCaps.Add( CurrencyID.Life, Globals.CurrencyBaseStorageAmounts[CurrencyID.Life] );
        CurrencyCaps.Add( CurrencyID.Booster_Shovel, Globals.CurrencyBaseStorageAmounts[CurrencyID.Booster_Shovel] );
        CurrencyCaps.Add( CurrencyID.Booster_Bomb, Globals.CurrencyBaseStorageAmounts[CurrencyID.Booster_Bomb] );
        CurrencyCaps.Add( CurrencyID.Booster_Swapper, Globals.CurrencyBaseStorageAmounts[CurrencyID.Booster_Swapper] );

        //================
        // Add New Game amounts!
        // Coins 
        CurrencyNewGameAmounts.Add( CurrencyID.Emblems, 95 );
        // Stone 
        CurrencyNewGameAmounts.Add( CurrencyID.Stone, 30 );
        // Gems 
        if( BrataRen.Framework.Context.Context.GetInstance().ContainsData( "mdsettingsctx", "sttg/initialgemamount" ) == true )
        {
            // Starting Premium comes from the settings context when that key exists; the stored
            // object is cast to int.
            int startingGemsFromCRM = (int)BrataRen.Framework.Context.Context.GetInstance().GetData( "mdsettingsctx", "sttg/initialgemamount" );
            CurrencyNewGameAmounts.Add( CurrencyID.Premium, startingGemsFromCRM );
        }
        else
        {
            // Fallback starting Premium when the context has no value.
            CurrencyNewGameAmounts.Add( CurrencyID.Premium, 200 );
        }
        // Chalices
        CurrencyNewGameAmounts.Add( CurrencyID.Energy, BrataRen.MergeDragons.ChaliceTestManager.GetChaliceStartingCount() );
        // Bullets
        CurrencyNewGameAmounts.Add( CurrencyID.Life, Globals.CurrencyBaseStorageAmounts[CurrencyID.Life] );
        // Boosters
        CurrencyNewGameAmounts.Add( CurrencyID.Booster_Shovel, k_Booster_Initial_Value_Shovel );
        // These are copies of the booster fields taken now; later changes to those fields do not
        // reach this dictionary.
        CurrencyNewGameAmounts.Add( CurrencyID.Booster_Bomb, k_Booster_Initial_Value_Bomb );
        CurrencyNewGameAmounts.Add( CurrencyID.Booster_Swapper, k_Booster_Initial_Value_Swapper );

        //================
        // Set Amounts to nothing. We will update them with New Game amounts or load amounts.
        CurrencyAmounts.Add( CurrencyID.Emblems, 0 );
        // Every currency gets a key here, and this is what lets GetCurrencyAmount and
        // SetCurrencyAmount accept it. The zeros matter because SetNewGameData adds its amounts as
        // deltas.
        CurrencyAmounts.Add( CurrencyID.Stone, 0 );
        CurrencyAmounts.Add( CurrencyID.Premium, 0 );
        CurrencyAmounts.Add( CurrencyID.Energy, 0 );
        CurrencyAmounts.Add( CurrencyID.Life, 0 );
        CurrencyAmounts.Add( CurrencyID.Booster_Shovel, 0 );
        CurrencyAmounts.Add( CurrencyID.Booster_Bomb, 0 );
        CurrencyAmounts.Add( CurrencyID.Booster_Swapper, 0 );

        //================
        // Icon Prefab Dictionaries
        CurrencyIconPrefabs.Add( CurrencyID.Emblems, PrefabDB.GetPrefab( "Magic_Coin_1_Root" ) );
        // Only five currencies get icon prefabs; the booster IDs have no entry in this dictionary.
        CurrencyIconPrefabs.Add( CurrencyID.Stone, PrefabDB.GetPrefab( "Stone_1_Root" ) );
        CurrencyIconPrefabs.Add( CurrencyID.Premium, PrefabDB.GetPrefab( "Premium_1_Root" ) );
        CurrencyIconPrefabs.Add( CurrencyID.Energy, PrefabDB.GetPrefab( "Energy_1" ) );
        CurrencyIconPrefabs.Add( CurrencyID.Life, PrefabDB.GetPrefab( "Icon_Currency_Life" ) );
    }
    //================================================
    public static void SetNewGameData()
    {
        // Optional save/load trace.
        if( DEBUG.PrintSaveLoadMessages )
        {
            Globals.LogUnityMessage( "Setting New Game Data for all currencies." );
        }

        // Amounts are applied as deltas, so they equal the new-game values only if the current
        // amounts are still zero. isNewGame true lets Energy skip both the already-full check and
        // the cap clamp, so a starting count of 8 with a cap of 5 is stored as 8.
        UpdateCurrencyAmount( CurrencyID.Emblems, CurrencyNewGameAmounts[CurrencyID.Emblems], isNewGame: true );
        UpdateCurrencyAmount( CurrencyID.Stone, CurrencyNewGameAmounts[CurrencyID.Stone], isNewGame: true );
        UpdateCurrencyAmount( CurrencyID.Premium, CurrencyNewGameAmounts[CurrencyID.Premium], isNewGame: true );
        UpdateCurrencyAmount( CurrencyID.Energy, CurrencyNewGameAmounts[CurrencyID.Energy], isNewGame: true );
        UpdateCurrencyAmount( CurrencyID.Life, CurrencyNewGameAmounts[CurrencyID.Life], isNewGame: true );
        // Boosters read the k_ fields directly instead of CurrencyNewGameAmounts.
        UpdateCurrencyAmount( CurrencyID.Booster_Shovel, k_Booster_Initial_Value_Shovel, isNewGame: true );
        UpdateCurrencyAmount( CurrencyID.Booster_Bomb, k_Booster_Initial_Value_Bomb, isNewGame: true );
        UpdateCurrencyAmount( CurrencyID.Booster_Swapper, k_Booster_Initial_Value_Swapper, isNewGame: true );
        // Restarts both regain timers with their cycle lengths, so a new game begins with fresh
        // appointments.
        s_nextEnergyTime = new TimeStamp( k_energyEveryNSeconds );
        s_nextLifeTime = new TimeStamp( k_lifeEveryNSeconds );
    }
    //================================================
    public static void SetNewGameData_IndividualCurrency( CurrencyID currencyType )
    {
        if( DEBUG.PrintSaveLoadMessages )
        {
            Globals.LogUnityMessage( "Setting New Game Data for: " + currencyType + " --> " + CurrencyNewGameAmounts[currencyType] );
        }

        // Unlike SetNewGameData, this passes isNewGame false. The new-game amount is added on top
        // of the current amount and capped, nothing is added when the currency is already full,
        // and Energy is capped like the others.
        UpdateCurrencyAmount( currencyType, CurrencyNewGameAmounts[currencyType], isNewGame: false );
    }
    //================================================
    static public void UpdateEnergyFromAppointment()
    {
        // A null timer means no saved appointment was restored. An error is shown, a fresh timer
        // is started, and this call credits nothing.
        if( s_nextEnergyTime == null )
        {
            GuiManager.ErrorMessage( "Trying to update energy based on time since last login, but s_nextEnergyTime is null. It should have been loaded." );
            s_nextEnergyTime = new TimeStamp( k_energyEveryNSeconds );
            return;
        }

        // Number of whole cycles that have passed since the appointment; each cycle is worth one
        // Energy.
        int cyclesElapsed = s_nextEnergyTime.Appointment_GetElapsedCycles( k_energyEveryNSeconds, true );
        // Zero means nothing is due; a negative count is reported as an error and also credits
        // nothing.
        if( cyclesElapsed <= 0 )
        {
            if( cyclesElapsed < 0 )
            {
                GuiManager.ErrorMessage( "Energy Appointment wants to credit the player with negative energy. Something is wrong!" );
            }

            //No updating required
            return;
        }

        // Credit for energy, also mark the credit as a time pass event.
        Credit( CurrencyID.Energy, cyclesElapsed, BrataRen.MergeDragons.EnumEconEarnType.TIME_PASS, null, null, null );
    }

    //================================================
    static public void UpdateLifeFromAppointment()
    {
        // Same null handling as for Energy: report, start a fresh Life timer and credit nothing.
        if( s_nextLifeTime == null )
        {
            GuiManager.ErrorMessage( "Trying to update number of lives based on time since last login, but s_nextLifeTime is null. It should have been loaded." );
            s_nextLifeTime = new TimeStamp( k_lifeEveryNSeconds );
            return;
        }

        // Each elapsed Life cycle is credited as one Life, tagged as time passing.
        int cyclesElapsed = s_nextLifeTime.Appointment_GetElapsedCycles( k_lifeEveryNSeconds, true );
        // Zero or negative counts credit nothing; a negative count is also reported.
        if( cyclesElapsed <= 0 ) //NO updating
        {
            if( cyclesElapsed < 0 )
            {
                GuiManager.ErrorMessage( "Life Appointment wants to credit the player with negative energy. Something is wrong!" );
            }
            return;
        }

        // Credit for lives, also mark the credit as a time pass event.
        Credit( CurrencyID.Life, cyclesElapsed, BrataRen.MergeDragons.EnumEconEarnType.TIME_PASS, null, null, null );
    }

    public static bool IsFull( CurrencyID currencyType )
    {
        // Uses >=, so an overfilled amount also counts as full.
        return CurrencyAmounts[currencyType] >= CurrencyCaps[currencyType];
    }

    //================================================
    static public bool CanAfford( CurrencyID currencyType, int cost )
    {
        // Premium is never affordable in no-purchase mode, whatever the balance.
        if( currencyType == CurrencyID.Premium && Game.NoPurchaseModeOn )
        {
            return false;
        }

        // An exact balance is enough, e.g. 10 against a cost of 10 returns true.
        if( CurrencyAmounts[currencyType] < cost )
        {
            return false;
        }
        return true;
    }

    //================================================
    static public int UpdateCurrencyAmount( CurrencyID currency, int delta, bool isNewGame = false )
    {
        // Applies a signed delta and returns the part of a credit that did not fit under the cap.
        int originalValue = CurrencyAmounts[currency];
        int newValue = originalValue;

        // Don't bother crediting if the life bar is already full, we fill during new game setup
        if( !isNewGame || currency != CurrencyID.Energy )
        {
            // A positive credit to a full non-Premium currency changes nothing and returns the
            // whole delta as overflow. For example, Stone at 100/100 credited 20 stays at 100 and
            // returns 20. New-game Energy skips this check.
            if( currency != CurrencyID.Premium && delta > 0 && IsFull( currency ) )
            {
                return delta;
            }
        }

        // Charges and credits share this path, and Charge passes a negative delta.
        newValue += delta;

        //NEGATIVE CHECK
        if( newValue < 0 )
        {
            // A charge larger than the balance empties it without reporting an error, e.g. 5
            // charged 8 becomes 0.
            newValue = 0;
        }

        //--THE CAP CHECKS--
        int overflow = 0;
        // Caps apply only to credits, so a charge never touches the cap logic.
        if( delta > 0 && newValue > CurrencyCaps[currency] )
        {
            if( currency == CurrencyID.Premium ) //IS PREMIUM? Increase cap
            {
                // Premium has no fixed ceiling: its cap is raised to the new amount.
                CurrencyCaps[currency] = newValue;
            }
            else if( currency != CurrencyID.Energy || !isNewGame )//Can't give more than the max BUT don't cap new game energy
            {
                // Energy that was already above its cap before this credit keeps its original
                // amount, so the credit is dropped and overflow stays 0. For example, cap 5 with 8
                // stored and a credit of 2 stays at 8.
                if( currency == CurrencyID.Energy && originalValue > CurrencyCaps[currency] )
                {
                    // If we load with previously overfilled chalice amounts we set the energy cap to it, but make sure it isn't over an absolute amount
                    if( originalValue > k_MAX_OVERFILLED_ENERGY )
                    {
                        // An original amount above the ceiling is pulled down to it.
                        GuiManager.ErrorMessage( "Loaded Chalices are greater than the allowed amount: " + k_MAX_OVERFILLED_ENERGY + ". Resetting to " + k_MAX_OVERFILLED_ENERGY );
                        newValue = k_MAX_OVERFILLED_ENERGY;
                        overflow = 0;
                    }
                    else
                    {
                        // The original overfilled amount is kept unchanged.
                        newValue = originalValue;
                        overflow = 0;
                    }
                }
                else
                {
                    // For example, cap 100, amount 90 and delta 25 give 115, so overflow is 15 and
                    // 100 is stored.
                    overflow = newValue - CurrencyCaps[currency];
                    newValue = CurrencyCaps[currency];
                }
            }
        }

        //--SET COUNT--
        CurrencyAmounts[currency] = newValue;

        //--Update PIPS--
        try
        {
            // The amount is already stored, so a UI refresh failure is only logged and the change
            // still stands.
            UpdateShopPips();
            UpdateShopBanners();
        }
        catch( System.Exception ex ) { UnityEngine.Debug.LogException( ex ); }

        // Zero for charges, for Premium, and for credits that fit under the cap.
        return overflow;
    }

    //================================================
    static public void UpdateShopPips()
    {
        // Skips the refresh outside a level or home, on a completed level, or on the world map.
        if( !Game.InLevelOrHome || Game.Instance.CurrentLevel.State == LevelStateID.Complete || Game.Instance.m_currentScene == SceneID.Scene_WorldMap )
        {
            return;
        }

        Component_NGUI_ShopMenu.RefreshShopCountButtonAndPips();
        Component_NGUI_BuildMenu.RefreshBuildCountButtonAndPips();
        Component_NGUI_TimedShopMenu.RefreshCountButtonAndPips();
    }

    //================================================
    static public void UpdateShopBanners()
    {
        // Spend banners only matter in an active level or home; a completed level is skipped.
        if( !Game.InLevelOrHome || Game.Instance.CurrentLevel.State == LevelStateID.Complete )
        {
            return;
        }

        // A full coin balance in a home area shows the egg-button spend banner.
        if( IsFull( CurrencyID.Emblems ) && Game.InAHomeArea )
        {
            Singleton<InLevel_UIEventHandler>.Instance.Obj_EggButtonSpendBannerTransitioner.Show();
        }

        // A full stone balance in a home area shows the build-button spend banner.
        if( IsFull( CurrencyID.Stone ) && Game.InAHomeArea )
        {
            Singleton<InLevel_UIEventHandler>.Instance.Obj_BuildButtonSpendBannerTransitioner.Show();
        }
    }

    //================================================
    static public void Charge( CurrencyID currency, int delta )
    {
        // The delta is negated, so a negative argument would credit the currency.
        UpdateCurrencyAmount( currency, -delta );

        // For now we only send info to our metrics for premium currency
        if( currency == CurrencyID.Premium )
        {
            // Counts the requested amount, not the amount actually removed: a balance of 5 charged
            // 8 adds 8 here.
            InnerMetrics.GemsSpent += delta;
        }
    }
    //================================================
    static public void Charge( CurrencyID i_currency, int i_delta, BrataRen.MergeDragons.EnumEconSpendType i_creditType, MatchObjectDefinition i_source, long i_itemIID = -1 )
    {
        // Applies the charge first, then reports the spend.
        Charge( i_currency, i_delta );

        // An empty level ID is sent when no level is loaded.
        string levelID = ( Game.Instance.CurrentLevel == null ) ? string.Empty : Game.Instance.CurrentLevel.ID;
        BrataRen.MergeDragons.GGAnalyticsHelper.SendEconSpendEvent( i_currency, i_creditType, levelID, i_source, i_itemIID, i_delta );
    }

    //================================================
    static public int Credit( CurrencyID currency, int delta )
    {
        // Returns the overflow computed by UpdateCurrencyAmount.
        return UpdateCurrencyAmount( currency, delta );
    }
    static public int Credit( CurrencyID i_currency, int i_delta, BrataRen.MergeDragons.EnumEconEarnType i_creditType, DrawnObject i_source, PremiumCurrencyPackDefinition i_premiumPackDef = null, UnityEngine.Purchasing.Product i_product = null )
    {
        // Credits first, so the overflow is known before analytics reports the granted amount.
        int overflow = Credit( i_currency, i_delta );

        // Figure out the amount of currency given that was higher than currency cap
        string levelID = ( Game.Instance.CurrentLevel == null ) ? string.Empty : Game.Instance.CurrentLevel.ID;
        // With a source, its GUID is cast to long. Without one, ulong.MaxValue is cast, which
        // gives -1 in the default unchecked context.
        long itemIid = (long)( ( i_source != null ) ? i_source.GUID : ulong.MaxValue );
        bool sendAnalytics = false;
        // Do not send analytics events for code redeem crediting
        if( !( i_creditType == BrataRen.MergeDragons.EnumEconEarnType.CRM_CODE_REDEEM ||
            i_creditType == BrataRen.MergeDragons.EnumEconEarnType.CRM_CODE_REDEEM ) )
        {
            // Only the code-redeem earn type is excluded from analytics.
            sendAnalytics = true;
        }

        if( sendAnalytics )
        {
            // Reports i_delta - overflow, the amount actually kept. A credit blocked because the
            // currency was full reports 0 (for example 20 - 20).
            BrataRen.MergeDragons.GGAnalyticsHelper.SendEconEarnEvent( i_currency, i_creditType, levelID, ( i_source != null ) ? i_source.Definition : null, itemIid, i_delta - overflow, i_premiumPackDef, i_product );
        }

        //**************
        if( i_currency == CurrencyID.Emblems )
        {
            // The stat counters rise by one per credit call, not by the amount credited.
            ++BrataRen.MergeDragons.LevelUtils.Stats.coinsEarned;
        }
        else if( i_currency == CurrencyID.Premium )
        {
            ++BrataRen.MergeDragons.LevelUtils.Stats.gemsEarned;
        }
        else if( i_currency == CurrencyID.Stone )
        {
            ++BrataRen.MergeDragons.LevelUtils.Stats.stonesEarned;
        }
        else if( i_currency == CurrencyID.Life )
        {
            ++BrataRen.MergeDragons.LevelUtils.Stats.lifeEarned;
        }
        //**************

        return overflow;
    }

    //================================================
    static public void Fill( CurrencyID currency )
    {
        // The gap to the cap. A full or overfilled currency gives 0 or less, and nothing is
        // credited.
        int amount = CurrencyCaps[currency] - CurrencyAmounts[currency];
        if( amount <= 0 )
        {
            return;
        }

        // The credit is exactly the gap, so it fits under the cap and no overflow results.
        Credit( currency, amount );
    }
    /// <summary>
    /// Same fill, routed through the Credit overload that reports analytics.
    /// </summary>
    static public void Fill( CurrencyID currency, BrataRen.MergeDragons.EnumEconEarnType i_creditType, DrawnObject i_source )
    {
        int amount = CurrencyCaps[currency] - CurrencyAmounts[currency];
        if( amount <= 0 )
        {
            return;
        }

        // No pack definition or store product is passed for a fill.
        Credit( currency, amount, i_creditType, i_source, null, null );
    }

    //================================
    static public int GetCurrencyAmount( CurrencyID currencyType )
    {
        // An unknown key logs an error and reads as 0 instead of failing.
        if( CurrencyAmounts.ContainsKey( currencyType ) )
        {
            return CurrencyAmounts[currencyType];
        }

        GuiManager.ErrorMessage( "Unhandled Currency type in Currencies::GetCurrencyAmount() >> " + currencyType );
        return 0;

    }

    //================================
    static bool _openUberShopAfterComplete;
    /// <summary>
    /// The flag is kept in a static field until the modal's close callback reads it, so a later
    /// call overwrites an earlier pending one.
    /// </summary>
    public static void ShowNotEnoughPremiumCurrency( bool openUberShopAfterComplete = false )
    {
        _openUberShopAfterComplete = openUberShopAfterComplete;
        // In no-purchase mode only an informational modal appears, and no close callback opens the
        // premium menu.
        if( Game.NoPurchaseModeOn )
        {
            GuiManager.ShowModal_1Button(
               I2.Loc.ScriptLocalization.Script.Dialog_CannotSpendGemsChild_Title,
               I2.Loc.ScriptLocalization.Script.Dialog_CannotSpendGemsChild_Body
           );
        }
        else
        {
            // Closing this modal runs NotEnoughPremiumCurrency_ModalClosedCallback.
            GuiManager.ShowModal_1Button(
               I2.Loc.ScriptLocalization.Script.Dialog_NotEnoughGems_Title,
               I2.Loc.ScriptLocalization.Script.Dialog_NotEnoughGems_Body,
               I2.Loc.ScriptLocalization.Script.Button_Hail,
               true,
               NotEnoughPremiumCurrency_ModalClosedCallback
           );
        }
    }
    public static void NotEnoughPremiumCurrency_ModalClosedCallback()
    {
        // Opens the premium menu with the stored flag; when the flag is set, the uber shop is also
        // closed.
        Component_NGUI_PremiumCurrencyMenu.TriggerMenu( _openUberShopAfterComplete );
        if( _openUberShopAfterComplete )
            Singleton<InLevel_UIEventHandler>.Instance.UberShop.CloseShopClicked();
    }

    //================================
    static public void SetCurrencyAmount( CurrencyID currencyType, int newAmount, bool allowOverflowOfCap )
    {
        // Absolute write, used for loads and property setters; unknown keys only log an error.
        if( CurrencyAmounts.ContainsKey( currencyType ) )
        {
            // A negative request is reported and stored as 0.
            if( newAmount < 0 )
            {
                GuiManager.ErrorMessage( "Can't have a negative amount of currency: " + currencyType + " value requested: " + newAmount );
                newAmount = 0;
            }
            else if( newAmount > CurrencyCaps[currencyType] )
            {
                // Premium never clamps; its cap rises to match.
                if( currencyType == CurrencyID.Premium )
                {
                    CurrencyCaps[CurrencyID.Premium] = newAmount;//alwayss increased PREMIUM cap!
                }
                else
                {
                    // Other currencies are clamped to the cap, with an error, only when overflow
                    // is disallowed; otherwise the overfilled amount is stored.
                    if( !allowOverflowOfCap )
                    {
                        newAmount = CurrencyCaps[currencyType];
                        GuiManager.ErrorMessage( "Requesting a currency amount of : " + currencyType + " that exceeds the current cap: " + CurrencyCaps[currencyType] );
                    }
                }

            }

            // Stored before the UI refresh so that pips and banners see the new value.
            CurrencyAmounts[currencyType] = newAmount;

            //----------------------------
            UpdateShopPips();
            // Unlike UpdateCurrencyAmount, these refresh calls are not wrapped in a try block.
            UpdateShopBanners();

            return;
        }

        GuiManager.ErrorMessage( "Unhandled Currency type in Currencies::GetCurrencyAmount() >> " + currencyType );

    }


    //================================
    static public void UpdateCurrencyCap( CurrencyID currency, int delta, bool decreaseCurrencyIfCapSinksBelowIt )
    {
        // The delta may be negative to shrink the cap.
        int cap = CurrencyCaps[currency];
        cap += delta;

        // The cap never drops below the base storage amount. For example, base 100, cap 120 and
        // delta -50 give 70, which is reported and reset to 100.
        if( cap < Globals.CurrencyBaseStorageAmounts[currency] )
        {
            GuiManager.ErrorMessage( "Trying to reduce currency cap below the base starting value: " + currency + ". Request cap: " + cap );
            cap = Globals.CurrencyBaseStorageAmounts[currency];
        }

        //If cap decreases >> check if we need to also decrease the currency because currency is greater than new cap
        if( delta < 0 &
            decreaseCurrencyIfCapSinksBelowIt &
            currency != CurrencyID.Premium && //can't exceed on premium
            GetCurrencyAmount( currency ) > cap )
        {
            // This runs while the old, larger cap is still stored, so SetCurrencyAmount sees the
            // new cap as below the limit and stores it without clamping.
            SetCurrencyAmount( currency, cap, false );
        }


        //Update the cap itself..
        if( DEBUG.PrintCurrencyCapUpdates ) { Globals.LogUnityMessage( currency + " >> Old Cap: " + CurrencyCaps[currency] + " New Cap: " + cap ); }
        // The cap is written last, after any reduction of the amount.
        CurrencyCaps[currency] = cap;
    }

    //================================
    static public void MakeSureCapIsAtLeast( CurrencyID currency, int cap )
    {
        // Only raises the cap; a lower or equal value is ignored and the amount is never touched.
        if( cap <= CurrencyCaps[currency] )
        {
            return;
        }
        CurrencyCaps[currency] = cap;
    }
    //================================
    static public void DEBUG_CheatCapTo( CurrencyID currency, int cap )
    {
        // Sets the cap directly with no base-storage floor.
        CurrencyCaps[currency] = cap;
        if( GetCurrencyAmount( currency ) > cap && currency != CurrencyID.Premium )
        {
            // Trims non-Premium amounts to the new cap; the value passed equals the cap, so no
            // clamp error is raised.
            SetCurrencyAmount( currency, cap, allowOverflowOfCap: false );
        }
    }
    //---------------------------

    public static void ShowRefillEnergyDialog()
    {
        // Nothing is offered when Energy is already full.
        if( IsFull( CurrencyID.Energy ) )
        {
            return;
        }

        // The displayed price is CostToRefillEnergy at the moment the modal opens; confirming runs
        // Event_EnergyRefillPurchaseRequested.
        GuiManager.ShowModal_PurchaseConfirmation(
            I2.Loc.ScriptLocalization.Script.Dialog_RefillChalices_Title,
            I2.Loc.ScriptLocalization.Script.Dialog_RefillChalices_Body,
            CurrencyID.Premium,
            CostToRefillEnergy,
            true,
            Event_EnergyRefillPurchaseRequested,
            null
        );
    }

    //---------------------------
    public static void ShowNotEnoughEnergyDialog( int energyNeeded )
    {
        // No prompt when Energy is already full.
        if( IsFull( CurrencyID.Energy ) )
        {
            return;
        }

        // Plays the need-chalices sound before the purchase prompt.
        Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_ShowNeedChalices );

        // Cancelling leads to the offer to go to camp.
        GuiManager.ShowModal_PurchaseConfirmation(
            I2.Loc.ScriptLocalization.Script.Dialog_NotEnoughChalices_Title,
            I2.Loc.ScriptLocalization.Script.Dialog_NotEnoughChalices_BodyA + "\n" + I2.Loc.ScriptLocalization.Script.Dialog_NotEnoughChalices_BodyB,
            CurrencyID.Premium,
            CostToRefillEnergy,
            true,
            Event_EnergyRefillPurchaseRequested,
            Event_BuyEnergyCancelledAfterNotEnoughEnergyDialog
        );
    }
    //---------------------------
    static public void Event_BuyEnergyCancelledAfterNotEnoughEnergyDialog()
    {
        // The camp shortcut is only offered while in the world.
        if( !Game.InWorld )
        {
            return;
        }

        // Pressing the button runs the handler that loads home.
        GuiManager.ShowModal_1Button(
            I2.Loc.ScriptLocalization.Script.Dialog_NoEnergy_ShortcutToCamp_Header,
            I2.Loc.ScriptLocalization.Script.Dialog_NoEnergy_ShortcutToCamp_Body,
            I2.Loc.ScriptLocalization.Script.Button_PlayCamp,
            true,
            "Tutorial_GoToCamp",
            false,
            null,
            Event_BuyEnergyCancelledAfterNotEnoughEnergyDialog_PressedPlayCamp
        );
    }
    //---------------------------
    static public void Event_BuyEnergyCancelledAfterNotEnoughEnergyDialog_PressedPlayCamp()
    {
        // Loads the home scene.
        Game.Instance.Request_LoadHome();
    }
    //---------------------------
    static public void Event_EnergyRefillPurchaseRequested()
    {
        // The price must be captured before Fill: afterwards Energy is at its cap and
        // CostToRefillEnergy would be 0.
        int cost = CostToRefillEnergy;


        // Affordability is rechecked at confirm time; failing it shows an error and neither fills
        // nor charges.
        if( !CanAfford( CurrencyID.Premium, cost ) )
        {
            GuiManager.ErrorMessage( "Somehow confirmed a Chalice purchase when the player can't afford it. Cost: " + CostToRefillEnergy + " " + CurrencyID.Premium );
            return;
        }

        // Fills Energy first; the charge below uses the cost captured before the fill.
        Fill( CurrencyID.Energy, BrataRen.MergeDragons.EnumEconEarnType.BUY_ENERGY, null );
        Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_RefillEnergy );


        // Make Particles around Chalices
        // the purchase is guaranteed, so show some fun particle'a'ting AND play the sound  right away
        GameObject chaliceGO = ( !Game.InLevelOrHome ) ? Singleton<WorldMap_UIEventHandler>.Instance.ChaliceObj : Singleton<InLevel_UIEventHandler>.Instance.Obj_ChaliceIcon;
        // Particles need the chalice icon's UIWidget; the world map and level UIs each provide
        // their own chalice object.
        UIWidget chaliceWidget = null;
        // A missing icon object leaves the widget null.
        if( chaliceGO != null )
        {
            chaliceWidget = chaliceGO.GetComponent<UIWidget>();
        }

        // Without a widget the particles are skipped, but the purchase still goes through.
        if( chaliceWidget != null )
        {
            Globals.CreateParticlesOverUI( "ParticleRoot_ChalicePurchase", chaliceWidget, chaliceGO );
        }




        // Give result of the purchase.
        Charge( CurrencyID.Premium, cost, BrataRen.MergeDragons.EnumEconSpendType.BUY_ENERGY, null, -1 );

        //These remain for track to flurry, the charge above sends through gameSparks for aggregate
        Track.SpendGems( Game.Instance.m_currentScene.ToString(), cost, "Refill Chalices" );
        // Records the same cost in a second tracking event.
        Track.SpendGems_RefillChalices( cost );

    }

    //---------------------------
    //Creates a bonus of stones or coins in camp.
    static public void CreateCurrencyInCamp( CurrencyID type, int amount )
    {
        // Only positive amounts of coins or stone are handled; anything else is reported and
        // ignored.
        if( amount <= 0 )
        {
            GuiManager.ErrorMessage( "CreateCurrencyInCamp() has requested value of " + amount );
            return;
        }

        if( type != CurrencyID.Stone && type != CurrencyID.Emblems )
        {
            GuiManager.ErrorMessage( "Only Coins and Stone are supported by CreateCurrencyInCamp()" );
            return;
        }


        //---------------------------
        CategoryID searchForCategory;
        // Maps the currency to the object category searched below.
        if( type == CurrencyID.Emblems )
        {
            searchForCategory = CategoryID.Coins;
        }
        else if( type == CurrencyID.Stone )
        {
            searchForCategory = CategoryID.StoneBricks;
        }
        else
        {
            return;
        }

        //---------------------------

        List<MatchObjectDefinition>
            rawList = new List<MatchObjectDefinition>(),
            finalList;

        //Get all objecst of that type..
        foreach( MatchObjectDefinition def in MatchObjectDefinition.Definitions.Values )
        {
            // Collects every object definition in the chosen category.
            if( def.HasCategory( searchForCategory ) )
            {
                rawList.Add( def );
            }
        }

        //-----------------------------
        //Then find the largest item holder that is less than or equal to the amount
        finalList = new List<MatchObjectDefinition>();
        // Greedy split: take the largest strength that fits the remaining amount and repeat. With
        // strengths 1, 5 and 10, an amount of 17 gives 10, 5, 1, 1. A remainder smaller than every
        // strength is dropped.
        while( amount > 0 )
        {
            MatchObjectDefinition otherFound = GetCurrencyObjectEqualToOrLessThan( rawList, amount );
            if( otherFound == null )
            {
                break; //nothing found..
            }
            else
            {
                finalList.Add( otherFound );
                // Strength is cast to int before subtracting.
                amount -= (int)otherFound.GetStrength();
            }
        }


        //------------------------
        //If something found....
        if( finalList.Count == 0 )
        {
            // Nothing fit the amount, so nothing is created.
            return;
        }

        //If at home, spawn immediately.
        if( Game.InAHomeArea )
        {
            // The first object becomes the loot orb and the rest are added as its treasure.
            MatchObjectDefinition firstFound = finalList[0];
            finalList.RemoveAt( 0 );

            DrawnObject go = LootOrb.Create( firstFound.Prefab );
            LootOrb lootOrb = go.GetComponent<LootOrb>();
            foreach( MatchObjectDefinition otherAddition in finalList )
            {
                lootOrb.AddTreasure( otherAddition.Prefab );
            }

            // The orb is placed at the screen center in world space, then its Z is updated.
            go.SetRootPosition( GuiManager.GetScreenCenterInWorldSpace() );
            go.UpdateZ();
        }
        else
        {
            //Add to bring back home rewards
            foreach( MatchObjectDefinition finalItem in finalList )
            {
                // Away from home, each object is saved by prefab name as a reward to collect on
                // returning home.
                SaveLoad.AddItemToSavedBringHomeRewards( finalItem.PrefabName );
            }
        }


    }

    //---------------------------
    static public MatchObjectDefinition GetCurrencyObjectEqualToOrLessThan( List<MatchObjectDefinition> defs, int amount )
    {

        // Returns the definition with the highest strength not above amount. On ties the first one
        // found is kept, and null is returned when none fits.
        MatchObjectDefinition returnVal = null;
        foreach( MatchObjectDefinition def in defs )
        {
            // The first fitting definition seeds the result; after that only strictly stronger
            // fitting ones replace it.
            if( returnVal == null && def.GetStrength() <= amount )
            {
                returnVal = def;
            }
            else if( def.GetStrength() <= amount && def.GetStrength() > returnVal.GetStrength() )
            {
                returnVal = def;
            }
        }
        return returnVal;
    }

    //---------------------------
}
