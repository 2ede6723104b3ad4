/// <summary> The build button: its count and pips show the stone held. </summary>
public static class Component_NGUI_BuildMenu
{
    public static int s_shownStone;

    public static void RefreshBuildCountButtonAndPips()
    {
        s_shownStone = Currencies.Stone;
    }
}
