/*
 * Builds camp objects from save records, lists each one under every category it has, and, on
 * request, places it on the board's limited list of cells; RemoveFromCamp takes it off both again.
 * LoadFromSave_Entity is the construction path used by CreateInFreeCell and by loot orbs, so each
 * such object gets a fresh GUID and its category entries. The cell count comes from the settings
 * context, which must be loaded before any object takes a cell. Positions keep a root and a drawn
 * copy, and the depth follows the root's height.
 */
using System.Collections.Generic;
using UnityEngine;

//================================================
/// <summary> An object standing in camp. It takes one cell of the camp board once dropped there. </summary>
public class DrawnObject : MonoBehaviour
{
    public class SaveData
    {
        public string m_prefabName;
        public bool m_onTapCostPaid;
        public bool m_isLocked;
    }

    /// <summary>
    /// The next GUID to hand out, starting at 1 and incremented for each loaded object. This class
    /// never resets it, so GUIDs stay distinct for the whole run.
    /// </summary>
    static ulong s_nextGUID = 1;

    /// <summary> The objects in camp, by category. </summary>
    public static Dictionary<CategoryID, List<DrawnObject>> CategoryObjects = new Dictionary<CategoryID, List<DrawnObject>>();

    /// <summary> The objects on the camp board's cells; the settings give the number of cells. </summary>
    public static List<DrawnObject> s_objectsInCells = new List<DrawnObject>();

    public ulong GUID;
    public MatchObjectDefinition Definition;
    public bool m_onTapCostPaid;
    public bool m_isLocked;
    public GameObject m_progressBar;
    public Vector3 m_rootPosition;
    public Vector3 m_drawnPosition;

    //================================================
    public static SaveData Create_SaveData( MatchObjectDefinition def )
    {
        return new SaveData { m_prefabName = def.PrefabName };
    }

    public static DrawnObject LoadFromSave_Entity( SaveData saveData, bool takeFreeCell )
    {
        DrawnObject obj = new GameObject( saveData.m_prefabName ).AddComponent<DrawnObject>();
        obj.GUID = s_nextGUID++;
        // Throws if the prefab name has no definition. By then the GameObject exists, but the
        // object has not yet been listed anywhere.
        obj.Definition = MatchObjectDefinition.Definitions[saveData.m_prefabName];
        obj.m_onTapCostPaid = saveData.m_onTapCostPaid;
        obj.m_isLocked = saveData.m_isLocked;
        if( obj.m_isLocked )
        {
            // A locked object shows its unlock timer.
            obj.m_progressBar = new GameObject( "ProgressBar" );
        }

        // An object with several categories is listed under each of them, and each category's list
        // is created on first use.
        foreach( CategoryID category in System.Enum.GetValues( typeof( CategoryID ) ) )
        {
            if( obj.Definition.HasCategory( category ) )
            {
                if( !CategoryObjects.ContainsKey( category ) )
                {
                    CategoryObjects[category] = new List<DrawnObject>();
                }
                CategoryObjects[category].Add( obj );
            }
        }

        // CreateInFreeCell passes false here and leaves placement to Globals, so a full board can
        // send the object into an orb instead.
        if( takeFreeCell )
        {
            obj.TryTakeFreeCell();
        }
        return obj;
    }

    //================================================
    public static DrawnObject CreateInFreeCell( GameObject prefab, GameObject impactParticlePrefab, bool jump, bool playSound, bool save, Vector3 fromPosition, float jumpTime, bool locked )
    {
        SaveData saveData = Create_SaveData( MatchObjectDefinition.Definitions[prefab.name] );
        saveData.m_isLocked = locked;
        DrawnObject obj = LoadFromSave_Entity( saveData, false );
        obj.SetDrawnPosition( fromPosition );
        Globals.JumpDropToFreeMetaCell_OrShoveIntoOrb( obj, jump, impactParticlePrefab, playSound, save );
        return obj;
    }

    //================================================
    public bool TryTakeFreeCell()
    {
        // The board is full once the count reaches the setting. For example, with campcells set to
        // 20 and 20 objects already placed, the call returns false and leaves the list unchanged.
        if( s_objectsInCells.Count >= (int)BrataRen.Framework.Context.Context.GetInstance().GetData( "mdsettingsctx", "sttg/campcells" ) )
        {
            return false;
        }
        s_objectsInCells.Add( this );
        return true;
    }

    public void RemoveFromCamp()
    {
        // The object is taken out of the cells and every category list before it is destroyed, so
        // the static lists keep no destroyed objects.
        s_objectsInCells.Remove( this );
        foreach( List<DrawnObject> objects in CategoryObjects.Values )
        {
            objects.Remove( this );
        }
        Destroy( gameObject );
    }

    //================================================
    public void SetRootPosition( Vector3 position )
    {
        m_rootPosition = position;
        m_drawnPosition = position;
    }

    public void SetDrawnPosition( Vector3 position )
    {
        m_drawnPosition = position;
    }

    /// <summary> Objects higher up the board are drawn behind the ones below. </summary>
    public void UpdateZ()
    {
        // Copies the root's height into the drawn depth. A root at y 3 gives z 3, and the drawn x
        // and y are left as they are.
        m_drawnPosition.z = m_rootPosition.y;
    }

    //================================================
    public bool TryRemoveLock( bool withEffects )
    {
        if( !m_isLocked )
        {
            return false;
        }
        // Returns true only when a lock was actually removed, so callers can tell an unlock apart
        // from an object that was already open.
        m_isLocked = false;
        return true;
    }

    public void DetachProgressBar()
    {
        if( m_progressBar != null )
        {
            Destroy( m_progressBar );
        }
        m_progressBar = null;
    }
}
