// Stand-in for NGUI's UICamera: mainCamera is the camera of a live UICamera, else of "UI Root/Camera".
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static readonly List<UICamera> _list = new List<UICamera>();

	public static Camera mainCamera
	{
		get
		{
			for (int i = 0; i < _list.Count; i++)
			{
				if (_list[i] != null && _list[i].GetComponent<Camera>() != null)
				{
					return _list[i].GetComponent<Camera>();
				}
			}
			GameObject go = GameObject.Find("UI Root/Camera");
			Camera cam = go.GetComponent<Camera>();
			return cam != null ? cam : go.AddComponent<Camera>();
		}
	}

	void Awake()
	{
		_list.Add(this);
	}

	void OnDestroy()
	{
		_list.Remove(this);
	}
}
