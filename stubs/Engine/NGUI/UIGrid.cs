// Stand-in for NGUI's UIGrid: lays its children out in cells, in the order they are added.
using UnityEngine;

public class UIGrid : UIWidgetContainer
{
	public enum Arrangement
	{
		Horizontal,
		Vertical,
	}

	public Arrangement arrangement = Arrangement.Horizontal;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	public void AddChild(Transform trans)
	{
		if (trans == null)
		{
			return;
		}
		trans.parent = transform;
		int index = transform.childCount - 1;
		if (arrangement == Arrangement.Vertical)
		{
			trans.localPosition = new Vector3(0f, -index * cellHeight, 0f);
		}
		else
		{
			trans.localPosition = new Vector3(index * cellWidth, 0f, 0f);
		}
	}
}
