/// <summary>
/// An alarm clock in camp, attached to an object. Its bonus is sold under its store id.
/// </summary>
public class GGAlarmClock
{
	public string id;
	public string storeId;
	public ulong attachedDrawnObjectGuid;
	public bool bonusPurchased;
}
