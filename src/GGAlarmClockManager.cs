/*
 * Tracks the camp's alarm clocks. A purchase marks only the first clock whose store id matches,
 * and an id with no clock changes nothing.
 */
using System.Collections.Generic;

public static class GGAlarmClockManager
{
	public static List<GGAlarmClock> s_alarmClocks = new List<GGAlarmClock>();

	public static GGAlarmClock GetAlarmClockWithStoreId(string storeId)
	{
		return s_alarmClocks.Find(clock => clock.storeId == storeId);
	}

	public static void OnPurchaseAlarm(string storeId)
	{
		GGAlarmClock alarmClock = GetAlarmClockWithStoreId(storeId);
		if (alarmClock != null)
			alarmClock.bonusPurchased = true;
	}
}
