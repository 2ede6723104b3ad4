namespace BrataRen.MergeDragons
{
    /// <summary> How currency was earned, for the economy analytics. </summary>
    public enum EnumEconEarnType
    {
        TIME_PASS,
        CRM_CODE_REDEEM,
        BUY_ENERGY,
        IAP,
    }

    /// <summary> How currency was spent, for the economy analytics. </summary>
    public enum EnumEconSpendType
    {
        BUY_ENERGY,
    }
}
