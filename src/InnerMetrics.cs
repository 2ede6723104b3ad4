/// <summary> The player's spending, kept by the game itself. </summary>
public static class InnerMetrics
{
    public static int GemsSpent;
    public static int GemsPurchased;
    public static int NumPurchasesMade;
    /// <summary>
    /// MostRecentSpend has no field in SaveData, so SaveMetrics does not write it.
    /// </summary>
    public static TimeStamp MostRecentSpend;
    public static bool HasEverFailedIapVerification;
    /// <summary>
    /// Stored as an int, so only whole dollars are counted.
    /// </summary>
    public static int DollarsSpentVerified;

    public class SaveData
    {
        public int m_gemsSpent;
        public int m_gemsPurchased;
        public int m_numPurchasesMade;
        public bool m_hasEverFailedIapVerification;
        public int m_dollarsSpentVerified;
    }

    /// <summary>
    /// Copies the current counters into a new SaveData, so later changes to the counters do not
    /// alter a snapshot that has already been taken.
    /// </summary>
    public static SaveData GetSaveDataObject()
    {
        return new SaveData
        {
            m_gemsSpent = GemsSpent,
            m_gemsPurchased = GemsPurchased,
            m_numPurchasesMade = NumPurchasesMade,
            m_hasEverFailedIapVerification = HasEverFailedIapVerification,
            m_dollarsSpentVerified = DollarsSpentVerified,
        };
    }
}
