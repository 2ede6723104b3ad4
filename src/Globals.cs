using UnityEngine;

public static class Globals
{
    ///================================================
    /// <summary> The base cap of each currency. Caps never sink below these. </summary>
    public static UberDictionary<CurrencyID, int> CurrencyBaseStorageAmounts = new UberDictionary<CurrencyID, int>( "CurrencyBaseStorageAmounts", "Globals.cs" )
    {
        { CurrencyID.Emblems, 150 },
        { CurrencyID.Stone, 100 },
        { CurrencyID.Premium, 100 },
        { CurrencyID.Energy, 10 },
        { CurrencyID.Life, 5 },
        { CurrencyID.Booster_Shovel, 10 },
        { CurrencyID.Booster_Bomb, 10 },
        { CurrencyID.Booster_Swapper, 10 },
    };

    //================================================
    public static void LogUnityMessage( string message )
    {
        Debug.Log( message );
    }

    //================================================
    public static void CreateParticlesOverUI( string prefabName, UIWidget widget, GameObject parent )
    {
        GameObject particles = new GameObject( PrefabDB.GetPrefab( prefabName ).name );
        LogUnityMessage( "Particles " + particles.name + " over " + widget.name + " of " + parent.name );
    }

    //================================================
    /// <summary> Puts the object on a free cell of the camp board. With none free, the object goes
    /// into a loot orb instead. </summary>
    public static void JumpDropToFreeMetaCell_OrShoveIntoOrb( DrawnObject obj, bool jump, GameObject impactParticlePrefab, bool playSound, bool save )
    {
        if( obj.TryTakeFreeCell() )
        {
            return;
        }

        DrawnObject orb = LootOrb.Create( obj.Definition.Prefab );
        orb.SetRootPosition( obj.m_drawnPosition );
        orb.UpdateZ();
        obj.RemoveFromCamp();
    }
}
