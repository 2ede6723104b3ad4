/*
 * Caches prefabs from Resources/Prefabs by name, loading each name at most once. A failed load is
 * cached as well, so later calls for that name return the cached null without retrying.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary> The prefabs under Resources/Prefabs, loaded once each. </summary>
public static class PrefabDB
{
    static Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();

    public static GameObject GetPrefab( string name )
    {
        GameObject prefab;
        if( !s_prefabs.TryGetValue( name, out prefab ) )
        {
            prefab = Resources.Load<GameObject>( "Prefabs/" + name );
            s_prefabs[name] = prefab;
        }
        return prefab;
    }
}
