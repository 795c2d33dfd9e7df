// Stand-in for 2D Toolkit's tk2dSystem: loads sprite collections by name (one blank collection a name).
using System.Collections.Generic;
using UnityEngine;

public class tk2dSystem
{
	static readonly Dictionary<string, tk2dSpriteCollectionData> _collections = new Dictionary<string, tk2dSpriteCollectionData>();

	public static T LoadResourceByName<T>(string name) where T : Object
	{
		tk2dSpriteCollectionData data;
		if (!_collections.TryGetValue(name, out data))
		{
			data = new tk2dSpriteCollectionData();
			data.name = name;
			_collections[name] = data;
		}
		return data as T;
	}
}
