using UnityEngine;

public static class Utill
{
	/// <summary>
	/// Colour from 0-255 components.
	/// </summary>
	public static Color GetRGBColorUIColor(float r, float g, float b, float a)
	{
		return new Color(r / 255f, g / 255f, b / 255f, a / 255f);
	}
}
