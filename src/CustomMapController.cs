using UnityEngine;

/// <summary>
/// Map piece: the tk2d collection and sprite named by the map data.
/// </summary>
public class CustomMapController : MonoBehaviour
{
	public string _collectionName;
	public string _spriteName;
}
