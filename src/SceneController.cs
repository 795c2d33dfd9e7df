/*
 * Base MonoBehaviour with placement helpers the UI controllers share: creating or instantiating
 * children reset to unit scale at the parent's origin, and setting or shifting one axis of a local
 * position.
 */
using UnityEngine;

public class SceneController : MonoBehaviour
{
	protected const string _rootTransformObjectName = "Camera";
	protected Transform _rootTransform = null;

	protected void Init ()
	{
		// Finds a direct child named "Camera"; _rootTransform stays null if there is none.
		_rootTransform = transform.FindChild(_rootTransformObjectName);
	}

    protected GameObject InitGameObject (GameObject go, Transform parent, string name = null)
    {
        go.transform.parent = parent;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
        
        // A null or empty name keeps the object's existing name.
        if (!string.IsNullOrEmpty(name))
        {
            go.name = name;
        }
        return go;
    }

    protected GameObject AddChild (Transform parent, string name = null)
    {
        GameObject go = new GameObject();

        return InitGameObject(go, parent, name);
    }

    protected GameObject AddChild (string path, Transform parent, string name = null)
    {
        GameObject go = Instantiate(Resources.Load(path)) as GameObject;
        
        return InitGameObject(go, parent, name);
    }

	/// <summary>
	/// MoveTo replaces one coordinate and MoveBy adds to it: MoveByX with 5 turns (10, 2, 0) into
	/// (15, 2, 0).
	/// </summary>
	protected void MoveToX (Transform t, float x)
	{
		t.localPosition = new Vector3(x, t.localPosition.y, t.localPosition.z);
	}

	protected void MoveByX (Transform t, float x)
	{
		t.localPosition = new Vector3(t.localPosition.x + x, t.localPosition.y, t.localPosition.z);
	}

	protected void MoveToY (Transform t, float y)
	{
		t.localPosition = new Vector3(t.localPosition.x, y, t.localPosition.z);
	}

	protected void MoveByY (Transform t, float y)
	{
		t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y + y, t.localPosition.z);
	}
}
