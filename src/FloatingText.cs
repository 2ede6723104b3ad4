using UnityEngine;

public enum InfoTextColorID
{
	Green,
	Red,
}

public enum TextAppearLocationID
{
	Right,
	Above,
}

/// <summary>
/// Text that floats up beside an object in camp.
/// </summary>
public static class FloatingText
{
	public static void CreateInfoText(string text, InfoTextColorID color, DrawnObject target, TextAppearLocationID location)
	{
		Debug.Log("Floating text '" + text + "' (" + color + ") " + location + " of " + target.name);
	}
}
