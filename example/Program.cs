// Does Unity's part and no more: creates the scene's Game object, hands Billing a store as Unity
// IAP does, runs one frame, then prints each currency and the store's state.
using System;
using UnityEngine;
using UnityEngine.Purchasing;

GameObject game = new GameObject( "Game" );
game.AddComponent<Game>();

StandInStore store = new StandInStore(
    new Product( new ProductDefinition( "small", "com.game.small" ), new ProductMetadata( 4.99m ) ),
    new Product( new ProductDefinition( "medium", "com.game.medium" ), new ProductMetadata( 9.99m ) ),
    new Product( new ProductDefinition( "starter_pack", "com.game.starter_pack" ), new ProductMetadata( 1.99m ) ) );
Billing.Instance.OnInitialized( store, store );

game.SendMessage( "Update" );

foreach( CurrencyID currency in Enum.GetValues( typeof( CurrencyID ) ) )
{
    Console.WriteLine( currency + ": " + Currencies.GetCurrencyAmount( currency ) + " / " + Currencies.CurrencyCaps[currency] );
}
Console.WriteLine( "Store: " + Billing.State + ", " + PremiumCurrencyPackDefinition.DefinitionMap.Count + " packs, small costs " + PremiumCurrencyPackDefinition.DefinitionMap["small"].Cost );
