/// <summary> Emblems are coins, Premium are gems, Energy are chalices, Life are bullets. </summary>
public enum CurrencyID
{
    Emblems,
    Stone,
    Premium,
    Energy,
    Life,
    Booster_Shovel,
    Booster_Bomb,
    Booster_Swapper,
}
