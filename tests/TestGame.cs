using System.Collections.Generic;
using System.Reflection;
using BrataRen.Framework.Context;
using UnityEngine;
using Xunit;

// The game keeps its state in statics, as a Unity game does: tests run one at a time.
[assembly: CollectionBehavior( DisableTestParallelization = true )]

/// <summary> Starts the game as Unity does, each time from a clean slate. </summary>
public static class TestGame
{
    public static readonly List<string> Errors = new List<string>();

    static TestGame()
    {
        Application.logMessageReceived += ( text, stackTrace, type ) =>
        {
            if( type == LogType.Error ) { Errors.Add( text ); }
        };
    }

    public static Game Start( int? initialGems = null )
    {
        Currencies.CurrencyCaps.Clear();
        Currencies.CurrencyAmounts.Clear();
        Currencies.CurrencyNewGameAmounts.Clear();
        Currencies.CurrencyIconPrefabs.Clear();
        typeof( Context ).GetField( "s_instance", BindingFlags.NonPublic | BindingFlags.Static ).SetValue( null, null );
        if( initialGems != null )
        {
            SetSetting( "initialgemamount", initialGems.Value );
        }
        DrawnObject.CategoryObjects.Clear();
        DrawnObject.s_objectsInCells.Clear();
        LootOrb.s_orbsInCamp.Clear();
        SaveLoad.s_bringHomeRewards.Clear();
        GuiManager.s_openModals.Clear();
        Game.NoPurchaseModeOn = false;
        Application.platform = RuntimePlatform.LinuxPlayer;
        ReceiptVerificationServer.AcceptsReceipts = false;
        Errors.Clear();
        return new GameObject( "Game" ).AddComponent<Game>();
    }

    public static void SetSetting( string name, int value )
    {
        Context.GetInstance().SetData( "mdsettingsctx", "sttg/" + name, value );
    }

    /// <summary> The modal in front, which must be the only one open. </summary>
    public static GuiManager.Modal OnlyModal()
    {
        return Assert.Single( GuiManager.s_openModals );
    }
}
