// Stand-in for NGUI's UITexture: a widget showing a texture (mainTexture, kept by UIWidget).
public class UITexture : UIBasicSprite
{
}
