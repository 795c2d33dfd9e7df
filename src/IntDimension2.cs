/// <summary>
/// A board cell as an int pair.
/// </summary>
public class IntDimension2
{
	public int x;
	public int y;

	public IntDimension2() { }

	public IntDimension2(int indexX, int indexY)
	{
		x = indexX;
		y = indexY;
	}
}
