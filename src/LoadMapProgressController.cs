/*
 * Shows a spinning loading indicator instantiated from a prefab under a given parent; the first
 * Instance call creates it, and later calls return the same object whatever parent they pass. It
 * starts hidden, StartProgress and StopProgress toggle it, and Update turns its sprite by
 * _progressAnimaionVelocity degrees per second about Z.
 */
using UnityEngine;

public class LoadMapProgressController : SceneBehaviour {
	private static LoadMapProgressController _instance = null;

	public static LoadMapProgressController Instance(Transform t) {
		if (t == null)
		{
			return null;
		}

		if (_instance == null)
		{
			_instance = AddStaticChild(t, _rootPrefabPath).AddComponent<LoadMapProgressController>();
		}
		
		return _instance;
	}

	public static LoadMapProgressController GetInstance() 
	{
		return _instance;
	}

	private const string _rootPrefabPath = "Prefabs/Map/LoadMapProgress";

	private UISprite _progressSprite;

	public float _progressAnimaionVelocity = -360f;

	void Awake()
	{
		_progressSprite = transform.FindChild("Sprite").GetComponent<UISprite>();
		gameObject.SetActive(false);
	}

	public void StartProgress()
	{
		gameObject.SetActive(true);
	}

	public void StopProgress()
	{
		gameObject.SetActive(false);
	}
	
	void Update()
	{
		_progressSprite.transform.localRotation *= Quaternion.AngleAxis(Time.deltaTime * _progressAnimaionVelocity, Vector3.forward);
	}
}
