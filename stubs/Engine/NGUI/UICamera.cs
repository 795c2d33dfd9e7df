// Stand-in for NGUI's UICamera: every scene keeps it on "UI Root/Camera", so mainCamera is the camera there.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public static Camera mainCamera
	{
		get
		{
			GameObject go = GameObject.Find("UI Root/Camera");
			Camera cam = go.GetComponent<Camera>();
			return cam != null ? cam : go.AddComponent<Camera>();
		}
	}
}
