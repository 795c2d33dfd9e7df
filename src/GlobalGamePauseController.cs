/*
 * Shows the in-game pause popup and freezes the game while it is open. Creating it sets the pause
 * state and stops scaled time. Closing it slides the panel out, destroys it and restores play
 * state and normal time. The BGM and sound-effect buttons flip the stored on/off settings and
 * apply the mute at once. The Main and Retry buttons first ask for confirmation through a popup.
 * Only a confirmed choice restores time and leaves the scene or restarts through the ready popup.
 */
using UnityEngine;

public class GlobalGamePauseController : SceneBehaviour
{
    private const string _prefabPath = "Prefabs/02_UI_InGame/UI_Pause";

    private UIButton _closeButton;
    private UIButton _retryButton;
    private UIButton _bgmButton;
    private UIButton _sfxButton;
    private UIButton _mainButton;

    private UILabel _stageNumLabel;
    private UISprite _backgroundSprte;
    private GameObject _tweenObject;

    private int _stageIndex;
    private static GlobalGamePauseController _instance = null;

    /// <summary>
    /// Awake, which pauses the game, has already run when AddComponent returns; the stage number is
    /// stored afterwards for Start's title. A null parent creates nothing and returns null.
    /// </summary>
    public static GlobalGamePauseController Instance(Transform t, int stageindex)
    {
        if (t == null)
        {
            return null;
        }

        GameObject obj = SceneBehaviour.AddStaticChild(t, _prefabPath);
        GlobalGamePauseController controller = obj.AddComponent<GlobalGamePauseController>();

        _instance = controller;
        _instance.SetStageIndex(stageindex);

        return controller;
    }

    public static GlobalGamePauseController GetSharedInstance()
    {
        return _instance;
    }

    private void Awake()
    {
        _tweenObject = base.transform.FindChild("TweenObject").gameObject;
        _backgroundSprte = base.transform.FindChild("Background").GetComponent<UISprite>();
        _closeButton = _tweenObject.transform.FindChild("Button_Close").GetComponent<UIButton>();
        _retryButton = _tweenObject.transform.FindChild("Button_Retry").GetComponent<UIButton>();
        _stageNumLabel = _tweenObject.transform.FindChild("Popup/Label_Title").GetComponent<UILabel>();
        _bgmButton = _tweenObject.transform.FindChild("Button_Bgm").GetComponent<UIButton>();
        _sfxButton = _tweenObject.transform.FindChild("Button_EffectSound").GetComponent<UIButton>();
        _mainButton = _tweenObject.transform.FindChild("Button_Main").GetComponent<UIButton>();

        UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
        UIEventListener.Get(_bgmButton.gameObject).onClick += ProcessBGMButton;
        UIEventListener.Get(_sfxButton.gameObject).onClick += ProcessSFXButton;
        UIEventListener.Get(_mainButton.gameObject).onClick += ProcessMainButton;
        UIEventListener.Get(_retryButton.gameObject).onClick += ProcessRetryButton;

        // Pausing happens in Awake, as soon as the popup is created, and not one frame later in
        // Start.
        GamePlayManager.Instance.SetGameState(Common.GameState.GamePause);

        // The global time scale stays at 0 until ProcessCloseButton, GoToMain or RetryConfirm sets
        // it back to 1.
        Time.timeScale = 0f;
    }

    // Use this for initialization
    private void Start()
    {
        _stageNumLabel.text = string.Format(TextManager.Instance.GetText("INGAME_CLEAR_TITLE"), _stageIndex);
        // The effect camera is turned off while paused and turned back on when the popup closes.
        EffectManager.GetSharedInstance().EffectCameraOnOff(false);

        // Syncs both toggle buttons and the actual mute state with the stored settings as the
        // popup opens.
        BGMButtonSetting();
        SFXButtonSetting();

        AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
    }

    public void SetStageIndex(int index)
    {
        _stageIndex = index;
    }

    // Update is called once per frame
    private void Update()
    {

    }

    void BackButtonEvent()
    {
        ProcessCloseButton(null);
    }

    private void ProcessCloseButton(GameObject obj)
    {
        EffectManager.GetSharedInstance().EffectCameraOnOff(true);
        // The button is disabled so a second press during the slide-out tween cannot start another
        // close.
        _closeButton.isEnabled = false;
        // Slides the panel back up to its parked height and destroys the popup through close when
        // the tween ends.
        TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseOutBack, new Vector3(0f, 1000f, 0f), 0.3f, true, close);

        AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);

        // Normal time and the play state are restored at once, without waiting for the slide-out
        // to finish.
        Time.timeScale = 1f;
        GamePlayManager.Instance.SetGameState(Common.GameState.GamePlay);
    }

    private void ProcessMainButton(GameObject obj)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        // Opens a quit confirmation; GoToMain receives the answer.
        PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("INGAME_QUITE_TILE"), TextManager.Instance.GetText("INGAME_QUITE_TEXT"), GoToMain, true);
    }

    /// <summary>
    /// A declined confirmation changes nothing, and the game stays paused. On confirm, time scale
    /// is reset first, because the global time scale would otherwise stay at 0 after leaving.
    /// </summary>
    private void GoToMain(bool isdone)
    {
        if (isdone)
        {
            Time.timeScale = 1f;
            GamePlayManager.Instance.GameOut(SceneType.Main);
        }
    }

    private void ProcessBGMButton(GameObject obj)
    {

        // Flips the stored BGM setting. Any value other than "on" is treated as off and becomes
        // "on".
        if (DefineManager.Instance().GetDefine(DefineType.SOUND_BGM).ToString() == "on")
        {
            DefineManager.Instance().SetDefine(DefineType.SOUND_BGM, "off");
        }
        else
        {
            DefineManager.Instance().SetDefine(DefineType.SOUND_BGM, "on");
        }

        print(DefineManager.Instance().GetDefine(DefineType.SOUND_BGM).ToString());
        // Refreshes the button look and applies the mute to match the new setting.
        BGMButtonSetting();
    }

    private void ProcessSFXButton(GameObject obj)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        // Same toggle as for BGM, applied to the sound-effect setting. The button sound plays
        // before the toggle, so it still uses the old setting.
        if (DefineManager.Instance().GetDefine(DefineType.SOUND_SE).ToString() == "on")
        {
            DefineManager.Instance().SetDefine(DefineType.SOUND_SE, "off");
        }
        else
        {
            DefineManager.Instance().SetDefine(DefineType.SOUND_SE, "on");
        }

        print(DefineManager.Instance().GetDefine(DefineType.SOUND_SE).ToString());

        SFXButtonSetting();
    }

    private void ProcessRetryButton(GameObject obj)
    {
        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);
        PopUpController.Instance(UICamera.mainCamera.transform, TextManager.Instance.GetText("INGAME_RETRY_TITLE"), TextManager.Instance.GetText("INGAME_RETRY_TEXT"), RetryConfirm, true);
    }

    private void RetryConfirm(bool isdone)
    {
        if (isdone)
        {
            Time.timeScale = 1f;
            GamePlayManager.Instance.GetGameCardManager().SetEnableAllCards(false);
            GamePlayManager.Instance.SetGameState(Common.GameState.GameResult);
            GlobalTopGoodController.Instance(UICamera.mainCamera.transform);
            // The ready popup is opened for the stage currently being played, as recorded by the
            // game manager.
            GlobalReadyController.Instance(UICamera.mainCamera.transform, GamePlayManager.Instance._stage);
            // The pause popup is destroyed directly, without the slide-out tween, after
            // removing its back button event.
            AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
            close(null);
        }
    }

    /// <summary>
    /// Uses full white with the off marker hidden when the setting reads "on". Any other value
    /// greys the button to 150/255 (about 59%), shows the off marker and mutes.
    /// </summary>
    private void BGMButtonSetting()
    {
        if (DefineManager.Instance().GetDefine(DefineType.SOUND_BGM).ToString() == "on")
        {
            _bgmButton.defaultColor = Color.white;
            _bgmButton.transform.FindChild("Sprite_Off").gameObject.SetActive(false);
            UISoundManager.GetShardInstance().MuteBgm(false);
        }
        else
        {
            _bgmButton.defaultColor = new Color(150 / 255f, 150 / 255f, 150 / 255f);
            _bgmButton.transform.FindChild("Sprite_Off").gameObject.SetActive(true);
            UISoundManager.GetShardInstance().MuteBgm(true);
        }
    }

    private void SFXButtonSetting()
    {
        if (DefineManager.Instance().GetDefine(DefineType.SOUND_SE).ToString() == "on")
        {
            _sfxButton.defaultColor = Color.white;
            _sfxButton.transform.FindChild("Sprite_Off").gameObject.SetActive(false);
            UISoundManager.GetShardInstance().MuteSFX(false);
        }
        else
        {
            _sfxButton.defaultColor = new Color(150 / 255f, 150 / 255f, 150 / 255f);
            _sfxButton.transform.FindChild("Sprite_Off").gameObject.SetActive(true);
            UISoundManager.GetShardInstance().MuteSFX(true);
        }
    }

    /// <summary>
    /// The parameter lets this serve as the tween completion callback; RetryConfirm calls it
    /// directly with null.
    /// </summary>
    private void close(object obj)
    {
        Destroy(gameObject);
    }
}
