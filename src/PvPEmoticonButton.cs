/*
 * Throttles emoticon sending through a game-wide flag. SendEmoticon claims the flag and sends over
 * the network unless ai is true, and this instance's Update releases the flag 0.3 seconds later.
 */
using UnityEngine;
using Common;
public class PvPEmoticonButton : MonoBehaviour {
	
	PvPEmoticonType emoticontype;
	// Use this for initialization
	void Start () {
	
	}

	public void SetEmoticonType(PvPEmoticonType type)
	{
		emoticontype = type;
	}

	public PvPEmoticonType GetEmoticonType()
	{
		return emoticontype;
	}

	bool isEmoticonSend;
	public void SendEmoticon(bool ai = false)
	{
		if (!GamePlayManager.Instance.IsPvPEmoticonSend)
		{
			GamePlayManager.Instance.IsPvPEmoticonSend = true;
			isEmoticonSend = true;
			// AI emoticons still take the lock but are not sent.
			if(!ai)
				PvPPlayManager.Instance.SendPvPEmoticon(emoticontype);
		} else {
			return;
		}

	}

	float _fDelayTimeDuration;
	float _fDelayTime = 0.3f;
	// Update is called once per frame
	void Update () {

		if (isEmoticonSend)
		{
			_fDelayTimeDuration += Time.deltaTime;
			// Only the button whose isEmoticonSend is set clears the shared flag.
			if(_fDelayTimeDuration > _fDelayTime)
			{
				_fDelayTimeDuration = 0.0f;
				isEmoticonSend = false;
				GamePlayManager.Instance.IsPvPEmoticonSend = false;
			}
		}
	}
}
