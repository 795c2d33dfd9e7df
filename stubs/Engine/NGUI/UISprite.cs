// Stand-in for NGUI's UISprite: an atlas sprite widget that keeps its sprite name.
public class UISprite : UIBasicSprite
{
	public string spriteName { get; set; }
}
