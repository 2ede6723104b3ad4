/// <summary> The gem menu, where gem packs are bought. </summary>
public static class Component_NGUI_PremiumCurrencyMenu
{
    public static bool s_isOpen;
    public static bool s_openUberShopOnClose;

    public static void TriggerMenu( bool openUberShopOnClose )
    {
        s_isOpen = true;
        s_openUberShopOnClose = openUberShopOnClose;
    }
}
