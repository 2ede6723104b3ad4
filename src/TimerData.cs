/// <summary>
/// A timer's remaining seconds; TimerService never reports a negative value.
/// </summary>
public class TimerData
{
	public double RemainingTime;	// seconds

	public TimerData(double remainingTime)
	{
		RemainingTime = remainingTime;
	}
}
