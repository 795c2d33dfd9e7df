/*
 * Helpers that read a Transform's local or world position, change one or more components and write
 * the whole vector back.
 */
using UnityEngine;

/// <summary>
/// Sets or reads single position components. A null component keeps its current value.
/// </summary>
public static class TransformExtension
{
	public static void SetLocalPositionX(this Transform t, float x)
	{
		// localPosition returns a copy of the Vector3, so assigning t.localPosition.x directly
		// would not compile; the copy is changed and assigned back.
		Vector3 pos = t.localPosition;
		pos.x = x;
		t.localPosition = pos;
	}

	public static void SetLocalPositionY(this Transform t, float y)
	{
		Vector3 pos = t.localPosition;
		pos.y = y;
		t.localPosition = pos;
	}

	public static void SetLocalPositionZ(this Transform t, float z)
	{
		Vector3 pos = t.localPosition;
		pos.z = z;
		t.localPosition = pos;
	}

	public static void SetLocalPosition(this Transform t, float? x = null, float? y = null, float? z = null)
	{
		Vector3 pos = t.localPosition;
		// Each null argument falls back to the value read above: SetLocalPosition(y: 2) on (1, 5,
		// 3) gives (1, 2, 3).
		t.localPosition = new Vector3(x ?? pos.x, y ?? pos.y, z ?? pos.z);
	}

	public static void SetLocalPosition(this Transform t, Vector3 position)
	{
		t.localPosition = position;
	}

	public static void SetPosition(this Transform t, float? x = null, float? y = null, float? z = null)
	{
		// World space, so the parents' transforms shape the resulting local position.
		Vector3 pos = t.position;
		t.position = new Vector3(x ?? pos.x, y ?? pos.y, z ?? pos.z);
	}

	public static void SetPositionY(this Transform t, float y)
	{
		Vector3 pos = t.position;
		pos.y = y;
		t.position = pos;
	}

	public static float GetLocalPositionY(this Transform t)
	{
		return t.localPosition.y;
	}
}
