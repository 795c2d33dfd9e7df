/*
 * Shows a flying copy of a cleared card on the stage UI. Init receives the source card, a goal
 * position and a delay. Start copies the card's sprite and level onto this object, places it over
 * the card and tweens it toward the goal. When the move tween ends, GoalEnd tells the card its
 * matching is over and destroys this object. Init must run before Start, because Start and
 * CardSetting read card, _goal and _delay.
 */
using UnityEngine;

public class GlobalClearCardController : MonoBehaviour
{
    private CardController card;
    private Vector3 _goal;

    private UISprite background;
    private GameObject _levelObject;
    private UILabel cardLevelLabel;

    private float _delay;


    void Awake()
    {
        background = transform.FindChild("Background").GetComponent<UISprite>();
        cardLevelLabel = transform.FindChild("ClearStreak/Label").GetComponent<UILabel>();
        _levelObject = transform.FindChild("ClearStreak").gameObject;
        // Setting the parent keeps the world transform, which can leave a non-unit local scale, so
        // the next line resets it to one before the scale tween starts.
        this.transform.parent = StageUIManager.GetSharedInstance().transform;
        this.transform.localScale = Vector3.one;
    }

    void Start()
    {
        CardSetting();
        Camera caCamera = GameObject.Find("tk2dCamera").GetComponent<Camera>();
        // Converts the card's world position to screen space through the tk2dCamera, then back to
        // world space through the UI camera, so this object appears exactly over the card.
        transform.position = UICamera.mainCamera.ScreenToWorldPoint(caCamera.WorldToScreenPoint(card.transform.position));

        // Both tweens wait _delay seconds. The scale grows to 1.5 over 0.4 s while the move takes
        // 0.5 s, and only the move tween has a completion handler.
        TweenManager.GetSharedInstance().ScaleEaseDelay( this.gameObject, TweenManager.EaseType.Linear , new Vector3(1.5f , 1.5f) , 0.4f ,_delay  ,
                                                     null ,  null );
        TweenManager.GetSharedInstance().PositionEaseDelay( this.gameObject, TweenManager.EaseType.EaseInOutQuad , _goal , 0.5f , _delay ,
                                                     false , new EventHandler(GoalEnd) );
    }

    void StageScaleTweenEnd(object obj)
    {
        TweenManager.GetSharedInstance().ScaleEase( gameObject, TweenManager.EaseType.EaseInOutQuad ,
                                                   new Vector3(0.2f , 0.2f ) , 0.3f , null , null );
    }

    void GoalEnd(object obj)
    {
        // MatchingEnd is called while card is still referenced; Unity carries out Destroy at the
        // end of the frame.
        card.MatchingEnd(null);
        Destroy(this.gameObject);
    }

    public void Init(CardController contt, Vector3 goal , float delay)
    {
        card = contt;
        _goal = goal;
        _delay = delay;
    }

    private void CardSetting()
    {
        string spriteName = GetPuzzleSpriteName(card.GetCardType());
        background.spriteName = spriteName;
        background.MakePixelPerfect();

        // The range check relies on the CardType enum placing the suit types from Spade to Heart
        // in a row; other types have no level. A level of 1 hides the streak badge, while a level
        // of 3 shows the text 3.
        if(card.GetCardType() >= Common.CardType.Spade && card.GetCardType() <= Common.CardType.Heart)
        {
            if (card.GetCardLevel() > 1)
            {
                cardLevelLabel.text = card.GetCardLevel().ToString();
            }
            else
            {
                _levelObject.SetActive(false);
            }
        }
        else // 레벨이 없는 카드들
        {
            _levelObject.SetActive(false);
        }

    }

    /// <summary>
    /// Maps a card type to its sprite name. All five FLower types share one sprite, FLowerAll has
    /// its own, and any other type falls to the default.
    /// </summary>
    public string GetPuzzleSpriteName( Common.CardType type )
    {
        switch (type)
        {
            case Common.CardType.Spade: return "img_puzzle_card_type_0";
            case Common.CardType.Crown: return "img_puzzle_card_type_1";
            case Common.CardType.Clover: return "img_puzzle_card_type_2";
            case Common.CardType.Diamond: return "img_puzzle_card_type_3";
            case Common.CardType.Heart: return "img_puzzle_card_type_4";

            case Common.CardType.Brick: return "Img_ComponentA_01";
            case Common.CardType.BirdEgg: return "Img_ComponentB_03";
            case Common.CardType.FireCup: return "Img_ComponentC_01_Normal";
            case Common.CardType.JangSueng: return "Img_ComponentD_01";
            case Common.CardType.Lamp: return "Img_ComponentE_02";
            case Common.CardType.Bomb: return "Img_ComponentF_01";

            case Common.CardType.FLowerSpade: return "Img_ComponentG";   //경험치돌
            case Common.CardType.FLowerCrown: return "Img_ComponentG";
            case Common.CardType.FLowerDiamond: return "Img_ComponentG";
            case Common.CardType.FLowerClover: return "Img_ComponentG";
            case Common.CardType.FLowerHeart: return "Img_ComponentG";
            case Common.CardType.FLowerAll: return "Img_ComponentH";          //경험치돌
            default : return string.Empty;
        }
    }
}
