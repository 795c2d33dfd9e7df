// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: a sprite collection; with no art, ids are given to names as they are asked for.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : Object
{
	readonly List<string> _names = new List<string>();

	public int GetSpriteIdByName(string name)
	{
		int id = _names.IndexOf(name);
		if (id < 0)
		{
			_names.Add(name);
			id = _names.Count - 1;
		}
		return id;
	}

	internal string GetSpriteName(int id)
	{
		return id >= 0 && id < _names.Count ? _names[id] : null;
	}
}
