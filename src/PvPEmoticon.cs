/*
 * Shows one emoticon bubble. SetType picks a random phrase for the type, picks a random drift
 * target and mirrors the bubble for the opponent. Update then drifts the bubble, fades it near the
 * end, and after three seconds notifies StageUIManager and destroys it.
 */
using UnityEngine;
using Common;
public class PvPEmoticon : MonoBehaviour {
	
	UILabel textLabel;
	UISprite _emoticonSprite;

	float maxtime = 3.0f;
	float _deltatime;

	bool isalpha;

	Vector3 _moveTarget;

	public Phase turn;
	/// <summary>
	/// Each phrase array holds three entries, matching Random.Range(0,3), which returns 0, 1 or 2.
	/// </summary>
	string[] hi =  {"잘 부탁합니다.","안녕하세요.","반가워요."};
	string[] LIKE =  {"야호!","아싸!","나이스!"} ;
	string[] SAD = {"ㅠㅠ","흑흑","엉엉"};
	string[] ANGLY = {"우씨!!","에잇!!","이런!!"};
	string[] KID = {"ㅎㅎㅎ","감사합니다~","메롱메롱~"};


	void Awake()
	{
		textLabel = transform.FindChild ("Label_Emoticon").GetComponent<UILabel>();
		_emoticonSprite = transform.FindChild ("Emoticon").GetComponent<UISprite>();
	}
	
	public void SetType(Phase phase, PvPEmoticonType type)
	{
		turn = phase;
		switch (type)
		{
		case PvPEmoticonType.HI :
			textLabel.text = hi[Random.Range(0,3)];
			break;
		case PvPEmoticonType.LIKE:
			textLabel.text = LIKE[Random.Range(0,3)];
			break;
		case PvPEmoticonType.SAD:
			textLabel.text = SAD[Random.Range(0,3)];
			break;
		case PvPEmoticonType.ANGLY:
			textLabel.text = ANGLY[Random.Range(0,3)];
			break;
		case PvPEmoticonType.KID:
			textLabel.text = KID[Random.Range(0,3)];
			break;
		}

		// Integer Random.Range excludes the upper bound, so the offset is -80 to 79 horizontally
		// and -50 to 99 vertically; from (0,0), rolls of 40 and 90 target (40,90).
		float x = Random.Range (-80, 80);
		_moveTarget = new Vector3 (transform.localPosition.x + x, transform.localPosition.y + Random.Range (-50, 100));



		if (turn == Phase.OPPONENT) {
			transform.localScale = new Vector3 (-1, 1, 1);
			// Flipping the label again cancels the parent's mirror, so the text still reads
			// normally.
			textLabel.transform.localScale = new Vector3 (-1, 1, 1);
		}

		AudioManager.GetSharedInstance().PlaySimpleSound("Sounds/SE/pvp/Pmg_e_ messagepop",1.0f);

	}
	
	void Update()
	{
		_deltatime += Time.deltaTime;

		transform.localPosition = Vector3.MoveTowards (transform.localPosition, _moveTarget, 30 * Time.deltaTime);
		if (_deltatime > maxtime) {
			StageUIManager.GetSharedInstance().PvPEmoticonEnd(this);
			Destroy(gameObject);
		} else if (_deltatime > 2.7f&&!isalpha) {
			isalpha = true;
			TweenAlpha.Begin(gameObject,0.2f,0);
		}
	}
}
