/*
 * Keeps saved object states to hand over once the player is back in camp. A prefab name is first
 * turned into save data built from its definition.
 */
using System.Collections.Generic;

public static class SaveLoad
{
    /// <summary> Rewards kept for the player's return to camp. </summary>
    public static List<DrawnObject.SaveData> s_bringHomeRewards = new List<DrawnObject.SaveData>();

    public static void AddItemToSavedBringHomeRewards( string prefabName )
    {
        // A prefab name missing from Definitions throws KeyNotFoundException here.
        AddItemToSavedBringHomeRewards( DrawnObject.Create_SaveData( MatchObjectDefinition.Definitions[prefabName] ) );
    }

    public static void AddItemToSavedBringHomeRewards( DrawnObject.SaveData saveData )
    {
        s_bringHomeRewards.Add( saveData );
    }
}
