/*
 * Looks up the three premium land goals by fixed ids in the table of active goals. Each lookup
 * returns null rather than throwing when that goal is not active.
 */
using System.Collections.Generic;

/// <summary>
/// The player's active goals, by id.
/// </summary>
public static class GoalManager
{
	public static Dictionary<string, Goal> s_activeGoals = new Dictionary<string, Goal>();

	public static Goal GetPremiumLandGoal() { return GetActiveGoal("premium_land"); }
	public static Goal GetPremiumLandGoal2() { return GetActiveGoal("premium_land_2"); }
	public static Goal GetPremiumLandGoal3() { return GetActiveGoal("premium_land_3"); }

	static Goal GetActiveGoal(string id)
	{
		Goal goal;
		return s_activeGoals.TryGetValue(id, out goal) ? goal : null;
	}
}
