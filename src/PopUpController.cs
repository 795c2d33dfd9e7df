/*
 * Builds and runs modal popups from one Resources prefab. Each static factory instantiates the
 * prefab under the given camera transform at local y 1000, adds this component (whose Awake caches
 * the prefab's labels, sprites and buttons), then calls one setup method that fills in text, shows
 * or hides buttons and wires click handlers. Start then slides the panel to the origin, dims the
 * backdrop and registers the Android back button. Every dismissal goes through ProcessCloseButton,
 * which reports true or false to the caller's CallButton delegate once, slides the popup back out
 * and destroys it.
 */
using UnityEngine;

public class PopUpController : SceneController
{
	/// <summary>
	/// Receives true when the popup is closed through ProcessConfirmButton and false on every other
	/// close path.
	/// </summary>
	public delegate void CallButton (bool isDone);

	const string _prefabPath = "Prefabs/00_UI_New/UI_Popup_Default";
    const string _titleLabelName = "Label_Title";
    const string _bodyLabelName = "Label_Txt_01";
    /// <summary>
    /// Also compared against the clicked object's name in OnButton.
    /// </summary>
    const string _confirmButtonName = "Button_Ok";
    const string _cancelButtonName = "Button_Close";

    /// <summary>
    /// Set by each setup method; invoked at most once, from ProcessCloseButton.
    /// </summary>
    CallButton _callback;
	/// <summary>
	/// The popup's own root object, recorded by every setup method except Roulette; OnClosedEnd
	/// destroys it.
	/// </summary>
	GameObject _popUp;
    UILabel _titleLabel;
    UILabel _messageLabel;
    /// <summary>
    /// Labels inside the image panel: the second holds the body text and the third the "x" count
    /// for Notice, Buy and Roulette.
    /// </summary>
    UILabel _messageLabel2;
	UILabel _messageLabel3;

    /// <summary>
    /// Image panel shown by Notice, Buy and Roulette and hidden by Alert, YesOrNo and YesAndYes;
    /// only the centre sprite is used, the left and right ones are hidden.
    /// </summary>
    GameObject _imageSpriteObject;
    UISprite _imageSprite1;
    UISprite _imageSprite2;
	UISprite _imageSprite3;

    UIButton _confirmButton;
    UIButton _closeButton;
    UIButton _yesButton;
    UIButton _yes2Button;
    UIButton _noButton;

    UIButton _buyButton;
    UISprite _backgroundSprite;

    /// <summary>
    /// Child holding the panel and every button; Awake resolves all other references below it.
    /// </summary>
    GameObject _tweenObject;

	/// <summary>
	/// When true the popup appears at the origin and closing destroys it at once without the
	/// slide-out; only the YesOrNo factory sets it.
	/// </summary>
	bool _isNoAnimation;

	/// <summary>
	/// Latches on the first close so a second click or back press during the 0.3 s slide-out cannot
	/// invoke the callback again.
	/// </summary>
	bool _isClosing;

	/// <summary>
	/// Plain text alert. It disables the main menu's TkUIManager while open and ProcessCloseButton
	/// re-enables it; isCancel adds a close button and isEmpty removes both buttons.
	/// </summary>
	public static PopUpController Instance (Transform cameraTransform, string title, string body, bool isCancel = false, CallButton callback = null, bool isEmpty = false)
	{
		if (GlobalMainMenuManager.GetInstance() != null)
		{
			GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);
		}
		
		GameObject go = Instantiate(Resources.Load(_prefabPath)) as GameObject;
        go.transform.parent = cameraTransform;
        go.transform.localScale = Vector3.one;
        // Starts 1000 units above centre; Start slides it from here to the origin.
        go.transform.localPosition = new Vector3(0, 1000, 0);
		// AddComponent runs Awake on the instance, so child references are cached before Alert
		// uses them; Start runs later, after setup is done.
		go.AddComponent<PopUpController>();
		
		PopUpController controller = go.GetComponent<PopUpController>();
        controller.Alert(go, title, body, isCancel, callback, isEmpty);
        Debug.LogWarning("PopUpController " + title + " " + body);
		
		return controller;
	}

    /// <summary>
    /// Alert with a picture chosen by imageType (see Notice); unlike the text alert it does not
    /// disable TkUIManager.
    /// </summary>
    public static PopUpController Instance (Transform cameraTransform, int imageType, string title, string body, bool isCancel = false, CallButton callback = null)
    {
        GameObject go = Instantiate(Resources.Load(_prefabPath)) as GameObject;
        go.transform.parent = cameraTransform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3(0, 1000, 0);
        go.AddComponent<PopUpController>();

        PopUpController controller = go.GetComponent<PopUpController>();
        controller.Notice(go, imageType, title, body, isCancel, callback);
        Debug.LogWarning("PopUpController " + title + " " + body);
        return controller;
    }

    /// <summary>
    /// Yes/no question: yes reports true, no or back reports false. With isNoAnimation the popup
    /// starts at the origin and is destroyed without sliding out.
    /// </summary>
    public static PopUpController Instance (Transform cameraTransform, string title, string body, CallButton callback, bool isNoAnimation = false)
    {
        GameObject go = Instantiate(Resources.Load(_prefabPath)) as GameObject;
        go.transform.parent = cameraTransform;

		go.transform.localScale = Vector3.one;
		if(isNoAnimation == false)
		{
			go.transform.localPosition = new Vector3(0, 1000, 0);
		}
		else
		{
			go.transform.localPosition = new Vector3(0, 0, 0);
		}

        go.AddComponent<PopUpController>();
		
        PopUpController controller = go.GetComponent<PopUpController>();
		// Read when closing to choose between the slide-out and immediate destruction.
		controller._isNoAnimation = isNoAnimation;
        controller.YesOrNo(go, title, body, callback);
        Debug.LogWarning("PopUpController " + title + " " + body);
		
		return controller;
    }

    /// <summary>
    /// Two labelled action buttons plus close; button1 and button2 become the labels of Button_Yes
    /// and Button_Yes2.
    /// </summary>
    public static PopUpController ReviewInstance (Transform cameraTransform, string title, string body, string button1, string button2, CallButton callback)
    {
        GameObject go = Instantiate(Resources.Load(_prefabPath)) as GameObject;
        go.transform.parent = cameraTransform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3(0, 1000, 0);
        go.AddComponent<PopUpController>();

        PopUpController controller = go.GetComponent<PopUpController>();
        controller.YesAndYes(go, title, body, button1, button2, callback);
        Debug.LogWarning("PopUpController " + title + " " + body);

        return controller;
    }
    
	/// <summary>
	/// Purchase confirmation showing an item image, a price and a Gem or Coin icon; the buy button
	/// reports true, close or back reports false.
	/// </summary>
	public static PopUpController BuyInstance (Transform cameraTransform, int imageType, string title, string body, GlobalTopGoodController.GoodsType type, int price, CallButton callback = null)
    {
        GameObject go = Instantiate(Resources.Load(_prefabPath)) as GameObject;
        go.transform.parent = cameraTransform;

        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3(0, 1000, 0);
        go.AddComponent<PopUpController>();
        PopUpController controller = go.GetComponent<PopUpController>();
        controller.Buy(go, imageType, title, body, type, price, callback);
        Debug.LogWarning("PopUpController " + title + " " + body);

        return controller;
    }

    /// <summary>
    /// Reward popup showing spriteName and an "x" count; like the text alert it disables
    /// TkUIManager while open.
    /// </summary>
    public static PopUpController RouletteInstance (Transform cameraTransform, string title, string body, string count, string spriteName, CallButton callback = null)
    {
        if (GlobalMainMenuManager.GetInstance() != null)
        {
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);
        }

        GameObject go = Instantiate(Resources.Load(_prefabPath)) as GameObject;
		go.transform.parent = cameraTransform;
		
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = new Vector3(0, 1000, 0);
		go.AddComponent<PopUpController>();
		PopUpController controller = go.GetComponent<PopUpController>();
		controller.Roulette(go, title, body, count, spriteName, callback);
		
		return controller;
    }

    /// <summary>
    /// Restart alert with localized title and text and only an OK button.
    /// </summary>
    public static PopUpController InstanceUnknownError (Transform cameraTransform)
    {
        return Instance(cameraTransform, TextManager.Instance.GetText("ERR_POP_TITLE_RESTART_GAME"), TextManager.Instance.GetText("ERR_POP_TEXT_RESTART_GAME"), false, GoToMainScene);
    }

    /// <summary>
    /// Ignores the result flag, so confirm and back both return to the title scene.
    /// </summary>
    static void GoToMainScene (bool isBool)
    {
        LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Title, SceneType.Title);
    }

    /// <summary>
    /// Child paths are fixed by the prefab; if FindChild finds no child, dereferencing its null
    /// result throws a NullReferenceException here.
    /// </summary>
    void Awake ()
    {

        _tweenObject = transform.FindChild("TweenObject").gameObject;
        _titleLabel = _tweenObject.transform.FindChild("Popup/Label_Title").GetComponent<UILabel>();
        _messageLabel = _tweenObject.transform.FindChild("Popup/Label_Txt").GetComponent<UILabel>();
        _messageLabel2 = _tweenObject.transform.FindChild("Popup/Sprite_ImgBg/Label_Txt").GetComponent<UILabel>();
		_messageLabel3 = _tweenObject.transform.FindChild("Popup/Sprite_ImgBg/Label_Num").GetComponent<UILabel>();

        _imageSpriteObject = _tweenObject.transform.FindChild("Popup/Sprite_ImgBg").gameObject;
        _imageSprite1 = _tweenObject.transform.FindChild("Popup/Sprite_ImgBg/Sprite_Img_C").GetComponent<UISprite>();
        _imageSprite2 = _tweenObject.transform.FindChild("Popup/Sprite_ImgBg/Sprite_Img_L").GetComponent<UISprite>();
		_imageSprite3 = _tweenObject.transform.FindChild("Popup/Sprite_ImgBg/Sprite_Img_R").GetComponent<UISprite>();

        _confirmButton = _tweenObject.transform.FindChild(_confirmButtonName).GetComponent<UIButton>();
        _closeButton = _tweenObject.transform.FindChild(_cancelButtonName).GetComponent<UIButton>();
		
		_yesButton = _tweenObject.transform.FindChild("Button_Yes").GetComponent<UIButton>();
        _yes2Button = _tweenObject.transform.FindChild("Button_Yes2").GetComponent<UIButton>();
		_noButton = _tweenObject.transform.FindChild("Button_No").GetComponent<UIButton>();
		_buyButton = _tweenObject.transform.FindChild("Button_Buy").GetComponent<UIButton>();

		// The background sits beside TweenObject at the root, so it fades but does not slide with
		// the panel.
		_backgroundSprite = transform.FindChild("Background").GetComponent<UISprite>();
    }

	/// <summary>
	/// Runs after the factory has returned, so the buttons are already configured when the slide-in
	/// starts.
	/// </summary>
	void Start ()
	{
		// Pop
		// Begin pop-up animation
		TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true);
		// Fades the backdrop to 0.8 alpha within 0.1 s.
		TweenAlpha.Begin(_backgroundSprite.gameObject, 0.1f, 0.8f);
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

		// Back presses reach BackButtonEvent until ProcessCloseButton removes the handler.
		AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent (BackButtonEvent);
		Debug.Log ("Add Android BackButton Event");
	}

    void Alert (GameObject go, string title, string body, bool isCancel = false, CallButton callback = null, bool isEmpty = false)
    {
        _callback = callback;
        _popUp = go;
        _titleLabel.text = title;
        _messageLabel.gameObject.SetActive(true);
        _messageLabel.text = body;
        _imageSpriteObject.SetActive(false);

        // Without cancel, the confirm button is moved to x 0 to centre it alone.
        if (!isCancel)
        {
            _closeButton.gameObject.SetActive(false);
            MoveToX(_confirmButton.transform, 0f);
		}
		
		// No click handler is attached here, so only the back button registered in Start can close
		// this popup, and it reports false.
		if(true == isEmpty)
		{
			_confirmButton.gameObject.SetActive(false);
			_closeButton.gameObject.SetActive(false);
        }
        else
        {
        
            // Subscriptions belong to this instance; the popup object is destroyed on close, so
            // handlers do not pile up across popups.
            UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
            UIEventListener.Get(_confirmButton.gameObject).onClick += ProcessConfirmButton;
        }
    }

    /// <summary>
    /// A null sender is how ProcessCloseButton knows to report true.
    /// </summary>
    void ProcessConfirmButton (GameObject sender)
    {
        ProcessCloseButton(null);
    }

    void ProcessCloseButton (GameObject sender)
    {
        if (_isClosing)
        {
            return;
        }
        _isClosing = true;
        // Re-enables TkUIManager whenever the main menu manager exists, including for popups whose
        // factory never disabled it.
        if (GlobalMainMenuManager.GetInstance() != null)
        {
            GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
        }
        Debug.Log(sender);
        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
		
        // Button and back paths pass a non-null sender, giving false; the callback runs before the
        // slide-out, while the popup is still shown.
        if (_callback != null)
        {
            if (sender == null)
            {
                _callback(true);
            }
            else
            {
                _callback(false);
            }
        }
		
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
		// Slides back to y 1000 over 0.3 s with EaseInBack; EndCloseTween destroys the popup when
		// the tween ends.
		if(_isNoAnimation == false)
		{
	        TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseInBack, new Vector3(0f, 1000f, 0f), 0.3f, true, EndCloseTween);
		}
		else
		{
			EndCloseTween(null);
		}
        // The backdrop fade runs alongside the slide.
        TweenAlpha.Begin(_backgroundSprite.gameObject, 0.5f, 0f);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
    }

    /// <summary>
    /// The sender is ignored; the no-animation path calls this directly with null.
    /// </summary>
    void EndCloseTween (object sender)
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Passes the close button object so back always reports false, even when that button is
    /// hidden.
    /// </summary>
    void BackButtonEvent ()
    {
        ProcessCloseButton(_closeButton.gameObject);
    }

    /// <summary>
    /// Reports true only when the clicked object is named Button_Ok, and does not close the popup.
    /// </summary>
    void OnButton (GameObject go)
    {
        if (_callback != null)
        {
            bool confirmed = go.name == _confirmButtonName;
            _callback(confirmed);
        }
    }

    /// <summary>
    /// Destroys the root recorded in _popUp, the same object EndCloseTween destroys.
    /// </summary>
    void OnClosedEnd ()
    {
        Destroy (_popUp);
    }
    
    void Notice (GameObject go, int imageType, string title, string body, bool isCancel = false, CallButton callback = null)
    {
        _callback = callback;
        _popUp = go;
        _titleLabel.text = title;
        _messageLabel2.text = body;
        _imageSpriteObject.SetActive(true);
        _imageSprite2.gameObject.SetActive(false);
        _imageSprite3.gameObject.SetActive(false);
        
        if (!isCancel)
        {
            _closeButton.gameObject.SetActive(false);
            MoveToX(_confirmButton.transform, 0f);
        }
        
        // imageType 1 to 5 picks the centre sprite; any other value keeps the prefab's sprite.
        if (imageType == 1)
        {
            _imageSprite1.spriteName = "img_cs_heart";
        }
        else if (imageType == 2)
        {
            _imageSprite1.spriteName = "img_cs_photo_hand";
        }
        else if (imageType == 3)
        {
            _imageSprite1.spriteName = "img_cs_photo_pig";
        }
        else if (imageType == 4)
        {
            _imageSprite1.spriteName = "img_cs_photo_bat";
        }
        else if (imageType == 5)
        {
            _imageSprite1.spriteName = "img_cs_gem";
        }
        // Resizes the sprite to its new image's native size.
        _imageSprite1.MakePixelPerfect();
        UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
        UIEventListener.Get(_confirmButton.gameObject).onClick += ProcessConfirmButton;
    }

    void Buy (GameObject go, int imageType, string title, string body, GlobalTopGoodController.GoodsType type, int price, CallButton callback = null)
    {
        _callback = callback;
        _popUp = go;
        _titleLabel.text = title;
        _messageLabel2.text = body;

        // The buy button takes the confirm button's place and is wired to ProcessConfirmButton.
        _confirmButton.gameObject.SetActive(false);
        _buyButton.gameObject.SetActive(true);
        _messageLabel.gameObject.SetActive(false);

        _imageSpriteObject.SetActive(true);
        _imageSprite2.gameObject.SetActive(false);
        _imageSprite3.gameObject.SetActive(false);

        // Other imageType values keep the prefab sprite; 4 also hides the count label below.
        if (imageType == 1) // Gold
        {
            _imageSprite1.spriteName = "Img_Goods_Gold";
        }
        else if (imageType == 2) // Crystal
        {
            _imageSprite1.spriteName = "Img_Goods_Crystal";
        }
        else if (imageType == 3) //  Heart
        {
            _imageSprite1.spriteName = "ic_heart";
        }
        else if (imageType == 4)
        {
            _imageSprite1.spriteName = "img_grade_star_01_s";
        }

        UISprite buySprite = _buyButton.transform.FindChild("Sprite_Goods").GetComponent<UISprite>();
        UILabel priceLabel = _buyButton.transform.FindChild("Label_Price").GetComponent<UILabel>();

        // With # placeholders 12500 becomes "12,500" and a price of 0 renders as an empty string.
        priceLabel.text = string.Format("{0:##,##}", price);

        // Any GoodsType other than Gem or Coin keeps the prefab's icon.
        if (type == GlobalTopGoodController.GoodsType.Gem)
        {
            buySprite.spriteName = "ic_ruby";
        }
        else if (type == GlobalTopGoodController.GoodsType.Coin)
        {
            buySprite.spriteName = "ic_gold";
        }

        _imageSprite1.MakePixelPerfect();
        // Same Label_Num object as _messageLabel3; it shows the raw price without separators, so
        // 12500 gives "x12500".
        transform.FindChild("TweenObject/Popup/Sprite_ImgBg/Label_Num").GetComponent<UILabel>().text = "x" + price;
        if (imageType == 4)
        {
            transform.FindChild("TweenObject/Popup/Sprite_ImgBg/Label_Num").gameObject.SetActive(false);
        }

        UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
        UIEventListener.Get(_buyButton.gameObject).onClick += ProcessConfirmButton;
    }

    void Roulette (GameObject go, string title, string body, string count, string spriteName, CallButton callback = null)
    {
        _callback = callback;
        _titleLabel.text = title;
        _messageLabel2.text = body;
        // A count of "3" is shown as "x3".
        _messageLabel3.text = string.Format("x{0}",count);
		_messageLabel.gameObject.SetActive(false);

        _imageSpriteObject.SetActive(true);
        _imageSprite1.spriteName = spriteName;
        _imageSprite2.gameObject.SetActive(false);
        _imageSprite3.gameObject.SetActive(false);

        _imageSprite1.MakePixelPerfect();

        UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
        // Confirm is wired to ProcessCloseButton with a non-null sender, so both buttons report
        // false.
        UIEventListener.Get(_confirmButton.gameObject).onClick += ProcessCloseButton;
    }

    void YesOrNo (GameObject go, string title, string body, CallButton callback)
    {
        _callback = callback;
        _popUp = go;
        _titleLabel.text = title;
        _messageLabel.gameObject.SetActive(true);
        _messageLabel.text = body;
        _imageSpriteObject.SetActive(false);

        // The yes/no pair replaces the ok/close pair.
        _confirmButton.gameObject.SetActive(false);
        _closeButton.gameObject.SetActive(false);
        _yesButton.gameObject.SetActive(true);
        _noButton.gameObject.SetActive(true);
        

        UIEventListener.Get(_noButton.gameObject).onClick += ProcessCloseButton;
        UIEventListener.Get(_yesButton.gameObject).onClick += ProcessConfirmButton;
    }

    void YesAndYes(GameObject go, string title, string body, string button1, string button2, CallButton callback)
    {
        _callback = callback;
        _popUp = go;
		_titleLabel.text = title;
		_messageLabel.text = body;
		_messageLabel.gameObject.SetActive(true);
		_imageSpriteObject.SetActive(false);

        _confirmButton.gameObject.SetActive(false);
        _closeButton.gameObject.SetActive(true);
        _yesButton.gameObject.SetActive(true);
        _yes2Button.gameObject.SetActive(true);

	    _yesButton.gameObject.transform.FindChild("Label").GetComponent<UILabel>().text = button1;
	    _yes2Button.gameObject.transform.FindChild("Label").GetComponent<UILabel>().text = button2;

	    // Both action buttons report true, so the callback receives the same value for either
	    // label.
	    UIEventListener.Get(_yesButton.gameObject).onClick += ProcessConfirmButton;
	    UIEventListener.Get(_yes2Button.gameObject).onClick += ProcessConfirmButton;
	    UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
    }
}
