using System.Collections.Generic;

/// <summary>
/// Keyed values that the game keeps, saved on request.
/// </summary>
public class GGDB
{
	public Dictionary<string, int> m_ints = new Dictionary<string, int>();

	public void SetInt(string key, int value, bool save)
	{
		m_ints[key] = value;
		if (save)
			GGSaveLoad.Write("db", m_ints);
	}
}
