/*
 * Tests the static Currencies store: starting amounts and caps, timed energy and life, credits,
 * charges, fills, cap changes and the refill and not-enough dialogs. Each test begins with
 * TestGame.Start, which clears the currency dictionaries, context, orbs, modals and errors. The
 * tests then check both the balances and the side effects, such as stats, gem metrics, shop
 * counters, banners, modals and logged errors.
 */
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;
using Script = I2.Loc.ScriptLocalization.Script;

public class CurrenciesTests
{
    [Fact]
    public void NewGameSetsCapsStartingAmountsAndTimers()
    {
        TestGame.Start();
        // The order is emblems, stone, gems, energy, life, then the three boosters; energy starts
        // at its cap of 10 and emblems start at 95 of 150.
        Assert.Equal( new[] { 95, 30, 200, 10, 5, 3, 3, 3 }, new[] { Currencies.Emblems, Currencies.Stone, Currencies.Premium, Currencies.Energy, Currencies.Life, Currencies.Booster_Shovel, Currencies.Booster_Bomb, Currencies.Booster_Swapper } );
        Assert.Equal( 150, Currencies.CurrencyCaps[CurrencyID.Emblems] );
        Assert.Equal( 10, Currencies.CurrencyCaps[CurrencyID.Energy] );
        // Both timers are fresh, so no cycle has elapsed yet.
        Assert.Equal( 0, Currencies.s_nextEnergyTime.Appointment_GetElapsedCycles( Currencies.k_energyEveryNSeconds, false ) );
        Assert.Equal( 0, Currencies.s_nextLifeTime.Appointment_GetElapsedCycles( Currencies.k_lifeEveryNSeconds, false ) );

        // A second Start with the initial-gem setting gives 500 gems and raises the gem cap to
        // match.
        TestGame.Start( initialGems: 500 );
        Assert.Equal( 500, Currencies.Premium );
        Assert.Equal( 500, Currencies.CurrencyCaps[CurrencyID.Premium] );
    }

    [Fact]
    public void FramesCreditEnergyAndLivesFromTheirAppointments()
    {
        Game game = TestGame.Start();
        Currencies.Energy = 8;
        // The energy timer lies two periods in the past, which lifts energy from 8 to its cap of
        // 10.
        Currencies.s_nextEnergyTime = new TimeStamp( -2 * Currencies.k_energyEveryNSeconds );
        Currencies.Life = 2;
        // The life timer is one second overdue, so exactly one life is granted, from 2 to 3.
        Currencies.s_nextLifeTime = new TimeStamp( -1 );

        game.gameObject.SendMessage( "Update" );
        Assert.Equal( 10, Currencies.Energy );
        Assert.Equal( 3, Currencies.Life );

        // The appointments moved past now: the next frame credits nothing.
        Currencies.Energy = 8;
        game.gameObject.SendMessage( "Update" );
        Assert.Equal( 8, Currencies.Energy );
    }

    [Fact]
    public void MissingTimerRestartsAndGrantsNothing()
    {
        Game game = TestGame.Start();
        Currencies.Energy = 5;
        // A null timer logs one error and is recreated, but pays nothing that frame.
        Currencies.s_nextEnergyTime = null;
        game.gameObject.SendMessage( "Update" );
        Assert.Equal( 5, Currencies.Energy );
        Assert.NotNull( Currencies.s_nextEnergyTime );
        Assert.Single( TestGame.Errors );
    }

    [Fact]
    public void CreditCapsReturnsOverflowAndUpdatesStatsPipsAndBanners()
    {
        TestGame.Start();
        int coinsEarned = LevelUtils.Stats.coinsEarned;
        // 95 plus 70 is 165; with a cap of 150 the overflow of 15 is returned. The stats count one
        // earning, the shop shows the new 150, and only the egg banner appears.
        Assert.Equal( 15, Currencies.Credit( CurrencyID.Emblems, 70, EnumEconEarnType.TIME_PASS, null ) );
        Assert.Equal( 150, Currencies.Emblems );
        Assert.Equal( coinsEarned + 1, LevelUtils.Stats.coinsEarned );
        Assert.Equal( 150, Component_NGUI_ShopMenu.s_shownCoins );
        Assert.True( Singleton<InLevel_UIEventHandler>.Instance.Obj_EggButtonSpendBannerTransitioner.gameObject.activeSelf );
        Assert.False( Singleton<InLevel_UIEventHandler>.Instance.Obj_BuildButtonSpendBannerTransitioner.gameObject.activeSelf );

        // A credit to a full currency is dropped whole.
        Currencies.Emblems = 140;
        Currencies.Emblems = 150;
        Assert.Equal( 5, Currencies.Credit( CurrencyID.Emblems, 5 ) );
        Assert.Equal( 150, Currencies.Emblems );

        // Gems have no ceiling: their cap rises instead.
        Assert.Equal( 0, Currencies.Credit( CurrencyID.Premium, 1000 ) );
        // 200 plus 1000 gems lifts the gem cap to 1200 and returns no overflow.
        Assert.Equal( 1200, Currencies.CurrencyCaps[CurrencyID.Premium] );
    }

    [Fact]
    public void BannersShowOnlyAtHome()
    {
        Game game = TestGame.Start();
        Singleton<InLevel_UIEventHandler>.Instance.Obj_EggButtonSpendBannerTransitioner.gameObject.SetActive( false );
        // A named level is not home, so the banner stays off, though the shop counter still
        // updates.
        game.CurrentLevel = new Level( "level_1" );
        Currencies.Fill( CurrencyID.Emblems );
        Assert.False( Singleton<InLevel_UIEventHandler>.Instance.Obj_EggButtonSpendBannerTransitioner.gameObject.activeSelf );
        Assert.Equal( 150, Component_NGUI_ShopMenu.s_shownCoins );
    }

    [Fact]
    public void ChargeClampsAtZeroAndCountsGemsSpent()
    {
        TestGame.Start();
        int gemsSpent = InnerMetrics.GemsSpent;
        // 200 minus 50 leaves 150, and GemsSpent grows by the same 50.
        Currencies.Charge( CurrencyID.Premium, 50, EnumEconSpendType.BUY_ENERGY, null );
        Assert.Equal( 150, Currencies.Premium );
        Assert.Equal( gemsSpent + 50, InnerMetrics.GemsSpent );

        // Stone at 30 charged 100 is clamped to 0, and GemsSpent does not change because stone is
        // not gems.
        Currencies.Charge( CurrencyID.Stone, 100 );
        Assert.Equal( 0, Currencies.Stone );
        Assert.Equal( gemsSpent + 50, InnerMetrics.GemsSpent );
    }

    [Fact]
    public void ReadsAmountsFullnessAffordabilityAndRefillCost()
    {
        TestGame.Start();
        // Energy starts at its cap, so it is full; emblems at 95 of 150 are not.
        Assert.True( Currencies.IsFull( CurrencyID.Energy ) );
        Assert.False( Currencies.IsFull( CurrencyID.Emblems ) );
        // Exactly the held amount of 200 is affordable, and one more is not.
        Assert.True( Currencies.CanAfford( CurrencyID.Premium, 200 ) );
        Assert.False( Currencies.CanAfford( CurrencyID.Premium, 201 ) );

        Currencies.Life = 2;
        // Two lives held leaves 3 missing from the starting 5.
        Assert.Equal( 3, Currencies.LifeDepleted );
        Currencies.Energy = 4;
        // Six missing chalices cost 30 gems.
        Assert.Equal( 30, Currencies.CostToRefillEnergy );

        Game.NoPurchaseModeOn = true;
        // No-purchase mode blocks every gem spend, even a zero one, but not other currencies.
        Assert.False( Currencies.CanAfford( CurrencyID.Premium, 0 ) );
        Assert.True( Currencies.CanAfford( CurrencyID.Emblems, 95 ) );
    }

    [Fact]
    public void SettingAnAmountOverflowsOnlyWhenAllowed()
    {
        TestGame.Start();
        // The property setter lets stone pass its cap of 100.
        Currencies.Stone = 500;
        Assert.Equal( 500, Currencies.Stone );

        // With overflow refused, 500 emblems clamp to the cap of 150 and log one error.
        Currencies.SetCurrencyAmount( CurrencyID.Emblems, 500, false );
        Assert.Equal( 150, Currencies.Emblems );
        Assert.Single( TestGame.Errors );

        Currencies.SetCurrencyAmount( CurrencyID.Premium, 900, false );
        // Gems above their cap raise the cap instead of being clamped.
        Assert.Equal( 900, Currencies.CurrencyCaps[CurrencyID.Premium] );

        // A negative amount clamps to zero.
        Currencies.SetCurrencyAmount( CurrencyID.Life, -5, false );
        Assert.Equal( 0, Currencies.Life );
    }

    [Fact]
    public void FillTopsUpToTheCapButLeavesOverfilledAlone()
    {
        TestGame.Start();
        Currencies.Energy = 3;
        Currencies.Fill( CurrencyID.Energy );
        Assert.Equal( 10, Currencies.Energy );

        // Filling stone reveals its cap of 100.
        Currencies.Fill( CurrencyID.Stone, EnumEconEarnType.TIME_PASS, null );
        Assert.Equal( 100, Currencies.Stone );

        Currencies.Emblems = 200;
        // 200 is already above the cap of 150, so Fill leaves it alone.
        Currencies.Fill( CurrencyID.Emblems );
        Assert.Equal( 200, Currencies.Emblems );
    }

    [Fact]
    public void CapChangesKeepTheBaseFloorAndShrinkTheAmount()
    {
        TestGame.Start();
        // The cap goes from 100 to 150 and then down by 100; the base of 100 is the floor, and
        // stone at 140 shrinks to the new cap.
        Currencies.UpdateCurrencyCap( CurrencyID.Stone, 50, true );
        Currencies.Stone = 140;
        Currencies.UpdateCurrencyCap( CurrencyID.Stone, -100, true );
        Assert.Equal( 100, Currencies.CurrencyCaps[CurrencyID.Stone] );
        Assert.Equal( 100, Currencies.Stone );

        // The cap only rises: 100 leaves it at 150, and 300 lifts it.
        Currencies.MakeSureCapIsAtLeast( CurrencyID.Emblems, 100 );
        Assert.Equal( 150, Currencies.CurrencyCaps[CurrencyID.Emblems] );
        Currencies.MakeSureCapIsAtLeast( CurrencyID.Emblems, 300 );
        Assert.Equal( 300, Currencies.CurrencyCaps[CurrencyID.Emblems] );

        Currencies.DEBUG_CheatCapTo( CurrencyID.Stone, 20 );
        Assert.Equal( 20, Currencies.Stone );
        // The cheat caps stone at 20 but leaves gems at 200.
        Currencies.DEBUG_CheatCapTo( CurrencyID.Premium, 20 );
        Assert.Equal( 200, Currencies.Premium );
    }

    [Fact]
    public void RefillDialogFillsChalicesForGems()
    {
        TestGame.Start();
        // With energy full, no dialog opens.
        Currencies.ShowRefillEnergyDialog();
        Assert.Empty( GuiManager.s_openModals );

        Currencies.Energy = 4;
        Currencies.ShowRefillEnergyDialog();
        // Confirming buys the 6 missing chalices for 30 gems, leaving 200 minus 30, which is 170.
        TestGame.OnlyModal().Press();
        Assert.Equal( 10, Currencies.Energy );
        Assert.Equal( 170, Currencies.Premium );
    }

    [Fact]
    public void UnaffordableRefillChangesNothing()
    {
        TestGame.Start();
        Currencies.Energy = 0;
        // 10 gems cannot pay for 10 chalices, so pressing logs one error and changes nothing.
        Currencies.Premium = 10;
        Currencies.ShowRefillEnergyDialog();
        TestGame.OnlyModal().Press();
        Assert.Equal( 0, Currencies.Energy );
        Assert.Equal( 10, Currencies.Premium );
        Assert.Single( TestGame.Errors );
    }

    [Fact]
    public void CancellingNotEnoughChalicesInTheWorldOffersCamp()
    {
        Game game = TestGame.Start();
        Currencies.Energy = 0;
        Currencies.ShowNotEnoughEnergyDialog( 1 );
        // At home the cancel just closes the dialog.
        TestGame.OnlyModal().Cancel();
        Assert.Empty( GuiManager.s_openModals );

        game.LoadScene( SceneID.Scene_WorldMap );
        Currencies.ShowNotEnoughEnergyDialog( 1 );
        // On the world map the cancel opens a second modal that offers camp; pressing it loads a
        // home area and drops the world map UI.
        TestGame.OnlyModal().Cancel();
        GuiManager.Modal goToCamp = TestGame.OnlyModal();
        Assert.Equal( Script.Button_PlayCamp, goToCamp.Button );
        goToCamp.Press();
        Assert.True( Game.InAHomeArea );
        Assert.False( Singleton<WorldMap_UIEventHandler>.Exists );
    }

    [Fact]
    public void NotEnoughGemsOpensTheGemMenu()
    {
        TestGame.Start();
        Component_NGUI_PremiumCurrencyMenu.s_isOpen = false;
        Currencies.ShowNotEnoughPremiumCurrency();
        // Pressing opens the gem menu and shows the uber shop.
        TestGame.OnlyModal().Press();
        Assert.True( Component_NGUI_PremiumCurrencyMenu.s_isOpen );
        Assert.True( Singleton<InLevel_UIEventHandler>.Instance.UberShop.gameObject.activeSelf );

        // With true, pressing still ends with the uber shop inactive.
        Currencies.ShowNotEnoughPremiumCurrency( true );
        TestGame.OnlyModal().Press();
        Assert.False( Singleton<InLevel_UIEventHandler>.Instance.UberShop.gameObject.activeSelf );
    }

    [Fact]
    public void NotEnoughGemsInNoPurchaseModeShowsTheChildDialog()
    {
        TestGame.Start();
        Game.NoPurchaseModeOn = true;
        Component_NGUI_PremiumCurrencyMenu.s_isOpen = false;
        // In no-purchase mode the child dialog shows instead, and pressing it leaves the gem menu
        // closed.
        Currencies.ShowNotEnoughPremiumCurrency( true );
        GuiManager.Modal modal = TestGame.OnlyModal();
        Assert.Equal( Script.Dialog_CannotSpendGemsChild_Title, modal.Title );
        modal.Press();
        Assert.False( Component_NGUI_PremiumCurrencyMenu.s_isOpen );
    }

    [Fact]
    public void NewGameAmountOfOneCurrencyIsAddedUpToTheCap()
    {
        TestGame.Start();
        // The new-game amount of stone is added to the current 30, giving 60.
        Currencies.SetNewGameData_IndividualCurrency( CurrencyID.Stone );
        Assert.Equal( 60, Currencies.Stone );
        Currencies.Emblems = 100;
        // 100 plus 95 emblems is capped at 150.
        Currencies.SetNewGameData_IndividualCurrency( CurrencyID.Emblems );
        Assert.Equal( 150, Currencies.Emblems );
    }
}
