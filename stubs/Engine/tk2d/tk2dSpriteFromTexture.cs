// Stand-in for 2D Toolkit's tk2dSpriteFromTexture: a sprite made from a texture (nothing is drawn).
using UnityEngine;

public class tk2dSpriteFromTexture : MonoBehaviour
{
	public Texture texture;

	public void ForceBuild()
	{
	}
}
