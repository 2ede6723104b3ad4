using System;
using System.Collections.Generic;

/// <summary>
/// Named timers that run down to their end.
/// </summary>
public class TimerService
{
	readonly Dictionary<string, DateTime> m_ends = new Dictionary<string, DateTime>();

	public void StartTimer(string name, int seconds)
	{
		m_ends[name] = DateTime.UtcNow.AddSeconds(seconds);
	}

	public void StopTimer(string name)
	{
		m_ends.Remove(name);
	}

	// A timer that isn't running has no time left.
	public TimerData GetTimer(string name)
	{
		DateTime end;
		return new TimerData(m_ends.TryGetValue(name, out end) ? Math.Max(0, (end - DateTime.UtcNow).TotalSeconds) : 0);
	}
}
