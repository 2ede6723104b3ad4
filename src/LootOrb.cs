using System.Collections.Generic;
using UnityEngine;

/// <summary> An orb in camp that holds treasure: objects for which the camp had no room. </summary>
public class LootOrb : MonoBehaviour
{
    public const string k_prefabName = "LootOrb";

    public List<GameObject> m_treasure = new List<GameObject>();

    public static DrawnObject Create( GameObject treasurePrefab )
    {
        DrawnObject orb = DrawnObject.LoadFromSave_Entity( DrawnObject.Create_SaveData( MatchObjectDefinition.Definitions[k_prefabName] ), false );
        orb.gameObject.AddComponent<LootOrb>().AddTreasure( treasurePrefab );
        return orb;
    }

    public void AddTreasure( GameObject prefab )
    {
        m_treasure.Add( prefab );
    }
}
