/// <summary> Debug switches. </summary>
public static class DEBUG
{
    public static bool PrintSaveLoadMessages = false;
    public static bool PrintCurrencyCapUpdates = false;
}
