/// <summary> The timed shop button: its count and pips show the gems held. </summary>
public static class Component_NGUI_TimedShopMenu
{
    public static int s_shownGems;

    public static void RefreshCountButtonAndPips()
    {
        s_shownGems = Currencies.Premium;
    }
}
