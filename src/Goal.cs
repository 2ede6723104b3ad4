/// <summary>
/// A goal's completion flag, which ForceComplete sets regardless of any progress.
/// </summary>
public class Goal
{
	public bool IsComplete;

	public void ForceComplete()
	{
		IsComplete = true;
	}
}
