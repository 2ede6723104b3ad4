/*
 * Reads the ObjectDefinitions text resource as JSON and fills the static Definitions map, keyed by
 * prefab name, from which callers get an object's name, strength, categories and prefab.
 * LoadDefinitions must run before any lookup, since an unknown key throws. The prefab is fetched
 * through PrefabDB on each read of Prefab.
 */
using System.Collections.Generic;
using UnityEngine;

public enum CategoryID
{
    Coins,
    StoneBricks,
    StarterBundle_1,
    TreasureChests,
}

//================================================
/// <summary> What an object in camp is, from the object data (Resources/ObjectDefinitions). Its
/// id is its prefab's name. </summary>
public class MatchObjectDefinition
{
    public static UberDictionary<string, MatchObjectDefinition> Definitions = new UberDictionary<string, MatchObjectDefinition>( "Definitions", "MatchObjectDefinition.cs" );

    public string Name;
    public string PrefabName;
    public float Strength;
    public List<string> Categories = new List<string>();

    public GameObject Prefab
    {
        get { return PrefabDB.GetPrefab( PrefabName ); }
    }

    public bool HasCategory( CategoryID category )
    {
        // Categories are matched by the enum member's name as a string, so CategoryID.StoneBricks
        // matches only an entry spelled exactly "StoneBricks".
        return Categories.Contains( category.ToString() );
    }

    public float GetStrength()
    {
        return Strength;
    }

    //================================================
    class DataFile
    {
        public List<MatchObjectDefinition> Objects = new List<MatchObjectDefinition>();
    }

    public static void LoadDefinitions()
    {
        // Clearing first lets a second load replace the map rather than add to it.
        Definitions.Clear();
        foreach( MatchObjectDefinition def in JsonUtility.FromJson<DataFile>( Resources.Load<TextAsset>( "ObjectDefinitions" ).text ).Objects )
        {
            // Dictionary.Add throws on a repeated key, so two definitions with the same prefab
            // name stop the load.
            Definitions.Add( def.PrefabName, def );
        }
    }
}
