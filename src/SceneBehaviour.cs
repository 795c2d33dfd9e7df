/*
 * Base class giving scene components helpers to build and place child objects. New or
 * prefab-instantiated objects are parented, given unit scale and zero local position, and
 * optionally renamed. AwakeBehaviour caches a child named Camera for GetCameraTransform, so
 * subclasses must call it before relying on that transform. The MoveTo and MoveBy helpers change
 * one local axis and keep the other two.
 */
using UnityEngine;

public class SceneBehaviour : MonoBehaviour {
	// object types
	public enum ObjectType
	{
		Button,
		Sprite,
		Label,
	};
	
	// constant
	const string _cameraTransformName = "Camera";
	protected const string _popupTransformName = "Popup";
	
	// variables
	protected Transform _cameraTransform;
	
	// methods
	protected void AwakeBehaviour()
	{
		if (transform.FindChild(_cameraTransformName) != null)
		{
			_cameraTransform = transform.FindChild(_cameraTransformName);
		}
	}
	
	protected Transform GetCameraTransform()
	{
		return _cameraTransform;
	}
	
	protected GameObject InitGameObject(GameObject go, Transform parent, string name = null)
	{
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		
		if (!string.IsNullOrEmpty(name))
		{
			go.name = name;
		}
		
		return go;
	}
	
	protected GameObject AddChild(Transform parent, string name = null)
	{
		GameObject go = new GameObject();
		
		return InitGameObject(go, parent, name);
	}
	
	/// <summary>
	/// path is relative to a Resources folder and given without extension; a path that loads
	/// nothing leaves Instantiate with no object to copy.
	/// </summary>
	protected GameObject AddChild(string path, Transform parent, string name = null)
	{
		GameObject go = Instantiate(Resources.Load(path)) as GameObject;
		
		return InitGameObject(go, parent, name);
	}
	
	/// <summary>
	/// Static so static factories such as an Instance method can use it; it sets the same parent,
	/// scale and position as InitGameObject but never renames.
	/// </summary>
	protected static GameObject AddStaticChild(Transform parent, string path)
	{
		GameObject go = Instantiate(Resources.Load(path)) as GameObject;
		
		go.transform.parent = parent;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = Vector3.zero;
		
		return go;
	}
	
	protected void MoveToX(Transform t, float x)
	{
		t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z);
	}
	
	protected void MoveByX(Transform t, float x)
	{
		t.localPosition = new Vector3(t.localPosition.x + x, t.localPosition.y, t.localPosition.z);
	}
	
	protected void MoveToY(Transform t, float y)
	{
		t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z);
	}
	
	protected void MoveByY(Transform t, float y)
	{
		t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y + y, t.localPosition.z);
	}
	
	/// <summary>
	/// For example Button and Ok give "Button (Ok)".
	/// </summary>
	protected string GenerateTransformName(ObjectType type, string name)
	{
		return string.Format("{0} ({1})", type.ToString(), name);
	}
}
