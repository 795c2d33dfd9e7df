/*
 * Shows a yes/no popup built from a prefab and reports the user's choice at most once. Instance
 * creates the prefab and attaches this controller, whose Awake locates the labels and buttons;
 * Alert then sets the text and hooks the buttons, and Start plays the entrance tween and sound.
 * Yes reports true, while No or Close report false. The popup destroys itself once the exit tween
 * ends.
 */
using UnityEngine;

public class YesNoPopUpController : SceneController
{
    private const string			_prefabPath = "Prefabs/0_UI/Public/Popup_YesNoDefault";
    private const string			_confirmButtonName = "Button_Confirm";


    public delegate void CallButton(bool isDone);

    YesNoPopUpController.CallButton		_callback;

    GameObject						_popUp;

    UILabel                         _titleLabel;
    UILabel                         _messageLabel;
    UIButton						_confirmButton;
    UIButton						_closeButton;
    UIButton                         _noButton;
    UISprite                        _backgroundSprite;
    bool                            _isClosing;
    #region Public Unity method


    // Instance
    public static YesNoPopUpController Instance(Transform cameraTransform, string title, string body,
        YesNoPopUpController.CallButton callback = null)
    {
        GameObject go = Instantiate(Resources.Load(_prefabPath)) as GameObject;
        go.transform.parent = cameraTransform;
        go.transform.localScale = Vector3.one;
        // The popup starts 1000 units above its place; Start eases it down to the origin.
        go.transform.localPosition = new Vector3(0f, 1000f, 0f);

        // AddComponent runs Awake immediately, so the child lookups are done before Alert uses
        // them.
        go.AddComponent<YesNoPopUpController>();
        YesNoPopUpController popupController = go.GetComponent<YesNoPopUpController>();
        popupController.Alert(go, title, body, callback);

        return popupController;
    }

	public static YesNoPopUpController InstanceUnknownError(Transform cameraTransform)
	{
		// No callback is given, so either button just closes the popup.
		return Instance(cameraTransform, StageTextScirptController.Instance.GetTextIndex(216), StageTextScirptController.Instance.GetTextIndex(217));
	}

    #endregion


    #region Unity method
    // Awake
    void Awake()
    {
        // These paths must match the prefab hierarchy. If a child is missing, FindChild returns
        // null and the GetComponent call throws.
        _titleLabel = transform.FindChild("Sprite (Popup)/Label_Title").GetComponent<UILabel>();
        _messageLabel   = transform.FindChild("Sprite (Popup)/Label").GetComponent<UILabel>();
        _confirmButton  = transform.FindChild("Button_Yes").GetComponent<UIButton>();
        _noButton       = transform.FindChild("Button_No").GetComponent<UIButton>();
        _closeButton    = transform.FindChild("Sprite (Popup)/Button_Close").GetComponent<UIButton>();
        _backgroundSprite = transform.FindChild("Sprite (Bg_Black)").GetComponent<UISprite>();
    }

    // Start
    void Start()
    {
        TweenManager.GetSharedInstance().PositionEase(base.gameObject, TweenManager.EaseType.EaseOutBack, Vector3.zero, 0.3f, true, null);
        TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 1f);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
    }

    #endregion





    #region Private method
    // Alert
    void Alert(GameObject go,
        string title,
        string body,
        YesNoPopUpController.CallButton callback = null)
    {
        _callback = callback;
        _popUp = go;

        _titleLabel.text = title;
        _messageLabel.text = body;

        // Close and No share ProcessCloseButton with a non-null sender, which reports false.
        UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
        UIEventListener.Get(_confirmButton.gameObject).onClick += ProcessConfirmButton;
        UIEventListener.Get(_noButton.gameObject).onClick += ProcessCloseButton;
    }

    //Process Confirm Button
    void ProcessConfirmButton(GameObject sender)
    {
        // Passing null is how ProcessCloseButton knows the choice was Yes, so it reports true.
        ProcessCloseButton(null);
    }

    // Process Close Button
    void ProcessCloseButton(GameObject sender)
    {
        // Blocks repeated clicks during the 0.3-second exit tween, so the callback runs once.
        if (_isClosing)
            return;
        _isClosing = true;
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
        
        // EndCloseTween destroys the popup once this tween ends.
        TweenManager.GetSharedInstance().PositionEase(base.gameObject, TweenManager.EaseType.EaseInBack, new Vector3(0f, 1000f, 0f), 0.3f, true, EndCloseTween);
        TweenAlpha.Begin(_backgroundSprite.gameObject, 0.3f, 0f);
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);

    }

    void EndCloseTween(object sender)
    {
        Destroy(gameObject);
    }

    private void OnButton(GameObject go)
    {
        if (_callback != null)
        {
            // Reports true only when the clicked object is named Button_Confirm; any other name
            // reports false.
            bool isConfirm = (go.name == _confirmButtonName)? true : false;
            _callback(isConfirm);
        }
    }
    void OnClosedEnd()
    {
        Destroy(_popUp);
    }

    #endregion
}
