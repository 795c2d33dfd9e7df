/*
 * Prepares a loading indicator. Awake finds the child sprite, makes it opaque white and registers
 * it for fading. Begin lifts any fully transparent registered widget to alpha 0.01.
 */
using UnityEngine;

public class LoadingCircleController : MonoBehaviour
{
	private UISprite		_progressSprite;
	private UILabel			_loadingLabel;
	private UIWidget[] 		_fadeWidgets = new UIWidget[2];
	
	public float 		_progressAnimaionVelocity = -360;
	public float		_fadeVelocity = 0.8f;
	
	void Awake()
	{		
		// Find progress sprite
		_progressSprite = GetComponentInChildren<UISprite>();
		_progressSprite.color = new Color(1, 1, 1, 1);
		_fadeWidgets[0] =_progressSprite;
	}
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
	}
	
	public void SetText(string text)
	{
	}
	
	/// <summary>
	/// Null slots are skipped, and only widgets whose alpha is exactly 0 are changed.
	/// </summary>
	public void Begin()
	{
		for(int i = 0; i< _fadeWidgets.Length; i++)
			if(_fadeWidgets[i] != null && _fadeWidgets[i].color.a == 0)
			{
				Color c = _fadeWidgets[i].color;
				_fadeWidgets[i].color = new Color(c.r, c.g, c.b, 0.01f);
			}
	}
}
