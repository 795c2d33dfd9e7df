// Stand-in for 2D Toolkit's tk2dSpriteDefinition: the definition of one sprite in a collection.
public class tk2dSpriteDefinition
{
	public string name;
}
