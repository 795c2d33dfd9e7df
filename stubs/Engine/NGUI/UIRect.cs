// Stand-in for NGUI's UIRect: the base of widgets and panels, holding their alpha.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	public abstract float alpha { get; set; }

	// Anchors are not laid out in the stand-in; callers may still ask for an update.
	public void Update()
	{
	}
}
