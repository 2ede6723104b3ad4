/*
 * Writes save objects as JSON files under the persistent data path, one file per name, creating
 * the folder first. Each write replaces the earlier file of that name. SaveEssentials takes
 * snapshots of player data and metrics at the moment it is called and writes both.
 */
using System.IO;

using UnityEngine;

/// <summary>
/// Saves, written as JSON under Application.persistentDataPath.
/// </summary>
public static class GGSaveLoad
{
	public static void SavePlayerData(SaveData_PlayerData data)
	{
		Write("playerdata", data);
	}

	public static void SaveMetrics(InnerMetrics.SaveData data)
	{
		Write("metrics", data);
	}

	public static void SaveEssentials()
	{
		SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		SaveMetrics(InnerMetrics.GetSaveDataObject());
	}

	public static void Write(string name, object data)
	{
		Directory.CreateDirectory(Application.persistentDataPath);
		// For example, the name "metrics" is written to metrics.json.
		File.WriteAllText(Path.Combine(Application.persistentDataPath, name + ".json"), JsonUtility.ToJson(data));
	}
}
