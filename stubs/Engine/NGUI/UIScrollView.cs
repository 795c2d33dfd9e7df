// Stand-in for NGUI's UIScrollView: a scrollable area; its contents are not moved by the stand-in.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
	public void ResetPosition()
	{
	}
}
