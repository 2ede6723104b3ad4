namespace BrataRen.MergeDragons
{
    public static class LevelUtils
    {
        /// <summary> How many times each currency was earned. </summary>
        public static class Stats
        {
            public static int coinsEarned;
            public static int gemsEarned;
            public static int stonesEarned;
            public static int lifeEarned;
        }
    }
}
