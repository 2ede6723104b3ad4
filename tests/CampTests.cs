/*
 * Tests how Currencies.CreateCurrencyInCamp pays a currency bonus. At home it drops one loot orb,
 * away from home it queues the bonus for the return, and it rejects a zero amount or gems.
 */
using System.Linq;
using Xunit;

public class CampTests
{
    [Fact]
    public void CurrencyBonusAtHomeIsOneLootOrbWithTheSplit()
    {
        TestGame.Start();
        Currencies.CreateCurrencyInCamp( CurrencyID.Emblems, 27 );
        LootOrb orb = Assert.Single( LootOrb.s_orbsInCamp );
        // The 27 emblems arrive as four coin prefabs in one orb.
        Assert.Equal( new[] { "Magic_Coin_3_Root", "Magic_Coin_2_Root", "Magic_Coin_1_Root", "Magic_Coin_1_Root" }, orb.m_treasure.Select( prefab => prefab.name ) );
        // The orb holds the bonus, so the emblem balance stays at its starting 95.
        Assert.Equal( 95, Currencies.Emblems );
    }

    [Fact]
    public void CurrencyBonusAwayIsKeptForTheReturnHome()
    {
        Game game = TestGame.Start();
        game.LoadScene( SceneID.Scene_WorldMap );
        Currencies.CreateCurrencyInCamp( CurrencyID.Stone, 26 );
        // On the world map the bonus becomes queued prefab names, and no orb is made.
        Assert.Equal( new[] { "Stone_3_Root", "Stone_2_Root", "Stone_1_Root" }, SaveLoad.s_bringHomeRewards.Select( reward => reward.m_prefabName ) );
        Assert.Empty( LootOrb.s_orbsInCamp );
    }

    [Fact]
    public void CurrencyBonusRefusesNothingAndOtherCurrencies()
    {
        TestGame.Start();
        Currencies.CreateCurrencyInCamp( CurrencyID.Emblems, 0 );
        Currencies.CreateCurrencyInCamp( CurrencyID.Premium, 10 );
        // Each refused call logs exactly one error.
        Assert.Equal( 2, TestGame.Errors.Count );
        Assert.Empty( LootOrb.s_orbsInCamp );
    }
}
