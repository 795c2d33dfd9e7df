// Stand-in for 2D Toolkit's tk2dBaseSprite: keeps the name of the sprite last set, its color and scale.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	readonly tk2dSpriteDefinition _current = new tk2dSpriteDefinition();

	public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
	public Vector3 scale { get; set; } = new Vector3(1f, 1f, 1f);

	public static T AddComponent<T>(GameObject go, tk2dSpriteCollectionData spriteCollection, int spriteId) where T : tk2dBaseSprite
	{
		T sprite = go.AddComponent<T>();
		sprite._current.name = spriteCollection != null ? spriteCollection.GetSpriteName(spriteId) : null;
		return sprite;
	}

	public bool SetSprite(string spriteName)
	{
		_current.name = spriteName;
		return true;
	}

	/// <summary>
	/// The collection is ignored in this stub, unlike 2D Toolkit, which switches the sprite to it.
	/// </summary>
	public bool SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		return SetSprite(spriteName);
	}

	public tk2dSpriteDefinition GetCurrentSpriteDef()
	{
		return _current;
	}
}
