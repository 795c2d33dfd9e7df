/// <summary>
/// A board cell as an int pair.
/// </summary>
public class IntDimension2
{
	public int x;
	public int y;
}
