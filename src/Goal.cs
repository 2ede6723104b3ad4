public class Goal
{
	public string ID;
	public bool IsComplete;

	public Goal(string id)
	{
		ID = id;
	}

	public void ForceComplete()
	{
		IsComplete = true;
	}
}
