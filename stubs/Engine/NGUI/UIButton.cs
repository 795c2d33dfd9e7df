// Stand-in for NGUI's UIButton: a disabled button takes no clicks; normalSprite sets the sprite it shows.
public class UIButton : UIButtonColor
{
	string _normalSprite;

	public bool isEnabled { get; set; } = true;

	public string normalSprite
	{
		get { return _normalSprite; }
		set
		{
			_normalSprite = value;
			UISprite sprite = GetComponent<UISprite>();
			if (sprite != null)
			{
				sprite.spriteName = value;
			}
		}
	}
}
