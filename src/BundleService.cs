/// <summary>
/// Timed bundles in the store; each runs on a timer of the bundle's name.
/// </summary>
public class BundleService
{
	public void StopBundleTimer(string name)
	{
		GGServices.GetTimerService().StopTimer(name);
	}
}
