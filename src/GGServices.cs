/// <summary>
/// The game's services.
/// </summary>
public static class GGServices
{
	/// <summary>
	/// Each service exists once per run, made when the class is first used. The getters return
	/// these same instances, so state such as the offer queue is shared by every caller.
	/// </summary>
	static readonly TimerService s_timerService = new TimerService();
	static readonly BundleService s_bundleService = new BundleService();
	static readonly GGDB s_db = new GGDB();
	static readonly CRMOfferService s_crmOfferService = new CRMOfferService();

	public static TimerService GetTimerService() { return s_timerService; }
	public static BundleService GetBundleService() { return s_bundleService; }
	public static GGDB GetDB() { return s_db; }
	public static CRMOfferService GetCRMOfferService() { return s_crmOfferService; }
}
