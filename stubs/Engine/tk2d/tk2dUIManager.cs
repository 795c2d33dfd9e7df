// Stand-in for 2D Toolkit's tk2dUIManager: the scene's "tk2dUIManager" object; raises OnInputUpdate every frame while enabled.
using System;
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager _instance;

	public event Action OnInputUpdate;

	public static tk2dUIManager Instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject go = GameObject.Find("tk2dUIManager");
				_instance = go.GetComponent<tk2dUIManager>();
				if (_instance == null)
				{
					_instance = go.AddComponent<tk2dUIManager>();
				}
			}
			return _instance;
		}
	}

	// The scene always holds the manager, so this finds it as Instance does.
	public static tk2dUIManager Instance__NoCreate
	{
		get { return Instance; }
	}

	void Update()
	{
		if (OnInputUpdate != null)
		{
			OnInputUpdate();
		}
	}

	public Camera GetUICameraForControl(GameObject go)
	{
		return go != null ? go.GetComponent<Camera>() : null;
	}
}
