/// <summary> The egg shop button: its count and pips show the coins held. </summary>
public static class Component_NGUI_ShopMenu
{
    public static int s_shownCoins;

    public static void RefreshShopCountButtonAndPips()
    {
        s_shownCoins = Currencies.Emblems;
    }
}
