namespace BrataRen.MergeDragons
{
    /// <summary> The chalice (energy) cap and starting count, from the settings. </summary>
    public static class ChaliceTestManager
    {
        public static int GetChaliceCap()
        {
            return (int)BrataRen.Framework.Context.Context.GetInstance().GetData( "mdsettingsctx", "sttg/chalicecap" );
        }

        public static int GetChaliceStartingCount()
        {
            return (int)BrataRen.Framework.Context.Context.GetInstance().GetData( "mdsettingsctx", "sttg/chalicestartingcount" );
        }
    }
}
