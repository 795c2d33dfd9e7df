// Stand-in for NGUI's NGUITools helpers.
using UnityEngine;

public static class NGUITools
{
	public static void Destroy(Object obj)
	{
		Object.Destroy(obj);
	}
}
