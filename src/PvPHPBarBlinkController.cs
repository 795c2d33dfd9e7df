/*
 * Blinks a sprite by toggling its alpha between 0 and 1 every 0.1 s, then hides its GameObject.
 * BlinkStart restarts the toggle count.
 */
using UnityEngine;

public class PvPHPBarBlinkController : MonoBehaviour
{
	bool _IsStart;
	int _count;
	float _duration;
	
	UISprite _sprite;
	
	float _time = 0.1f;
	
	void Awake()
	{
		_sprite = GetComponent<UISprite>();
	}
	
	public void BlinkStart()
	{
		_IsStart = true;
		_count = 0;
	}

	
	void Update()
	{
		if(_IsStart)
		{
			_duration += Time.deltaTime;
			if(_duration > _time)
			{
				_sprite.alpha = _sprite.alpha == 1f ? 0f : 1f;
				_duration = 0f;
				_count++;
				// Hiding happens on the sixth toggle, roughly 0.6 s after BlinkStart.
				if(_count > 5)
				{
					_IsStart = false;
					this.gameObject.SetActive(false);
				}
			}
		}
	}
}
