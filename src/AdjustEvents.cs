/// <summary> Attribution events. The attribution service can't be had here: each event goes to
/// the log where the call to the service would be. </summary>
public static class AdjustEvents
{
    public static void OnPurchase()
    {
        UnityEngine.Debug.Log( "Adjust purchase" );
    }
}
