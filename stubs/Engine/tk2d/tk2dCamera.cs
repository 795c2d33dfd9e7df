// Stand-in for 2D Toolkit's tk2dCamera: its resolutions are the screen's; ScreenCamera is the Camera on its object.
using UnityEngine;

public class tk2dCamera : MonoBehaviour
{
	public int nativeResolutionHeight
	{
		get { return Screen.height; }
	}

	public Vector2 resolution
	{
		get { return new Vector2(Screen.width, Screen.height); }
	}

	public Camera ScreenCamera
	{
		get
		{
			Camera cam = GetComponent<Camera>();
			return cam != null ? cam : gameObject.AddComponent<Camera>();
		}
	}
}
