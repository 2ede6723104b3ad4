using System.Collections.Generic;
using UnityEngine;

/// <summary> An orb in camp that holds treasure: objects for which the camp had no room. </summary>
public class LootOrb : MonoBehaviour
{
    public const string k_prefabName = "LootOrb";

    /// <summary> The orbs in camp. </summary>
    public static List<LootOrb> s_orbsInCamp = new List<LootOrb>();

    public List<GameObject> m_treasure = new List<GameObject>();

    public static DrawnObject Create( GameObject treasurePrefab )
    {
        DrawnObject orb = DrawnObject.LoadFromSave_Entity( DrawnObject.Create_SaveData( MatchObjectDefinition.Definitions[k_prefabName] ), false );
        LootOrb lootOrb = orb.gameObject.AddComponent<LootOrb>();
        lootOrb.AddTreasure( treasurePrefab );
        s_orbsInCamp.Add( lootOrb );
        return orb;
    }

    public void AddTreasure( GameObject prefab )
    {
        m_treasure.Add( prefab );
    }
}
