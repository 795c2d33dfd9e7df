/*
 * Builds the language selection window and maps each supported language to a button and a flag
 * sprite name. Two static parallel arrays hold the languages and their flag names at the same
 * index, read by GetFlagSpriteName and by Awake. Awake finds a button named after each language,
 * hooks its click and moves the selection marker onto the current language. Choosing a language
 * that TextManager accepts reloads the texts and goes through the loading scene, while the close
 * button slides the panel away and destroys it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class GlobalSettingLanguageController : SceneBehaviour
{
	private const string _prefabPath = "Prefabs/00_UI_New/UI_Setting_Language";

	private GameObject _tweenObject;
	private UIButton _closeButton; // 셋팅창 닫기
	
	/// <summary>
	/// Maps each found button object to its language, so one click handler serves every button.
	/// </summary>
	private Dictionary<GameObject, SystemLanguage> _languageButtonDic;

	//#####
	// 1. 여기에 추가
	// 2. GlobalSettingController에 텍스트 추가
	// 3. 다국어 텍스틀 파일에 텍스트 추가
	//#####
	private static readonly SystemLanguage[] _languages = new SystemLanguage[]{	SystemLanguage.Korean, SystemLanguage.English, SystemLanguage.Japanese, SystemLanguage.ChineseTraditional, 
																				SystemLanguage.French, SystemLanguage.Portuguese, SystemLanguage.Spanish, SystemLanguage.Russian,
																				SystemLanguage.German, SystemLanguage.Thai};
	/// <summary>
	/// Must stay index-aligned with _languages: entry i is the flag for _languages[i], so index 3
	/// pairs with ChineseTraditional.
	/// </summary>
	private static readonly string[] _flagSpriteNames = new string[]{	"flag_ko", "flag_en", "flag_jp", "flag_tw",
																		"flag_fr", "flag_pt", "flag_es", "flag_ru",
																		"flag_gm", "flag_th"};


	#region singleton
	private static GlobalSettingLanguageController _instance = null;

	/// <summary>
	/// A null t returns null; otherwise each call attaches a new controller and replaces the shared
	/// instance.
	/// </summary>
	public static GlobalSettingLanguageController Instance(Transform t)
	{
		if (t == null)
		{
			return null;
		}

		GameObject insObject = AddStaticChild(t, _prefabPath);
		GlobalSettingLanguageController globalBottomMenuInst = insObject.AddComponent<GlobalSettingLanguageController>();
		_instance = globalBottomMenuInst;

		return globalBottomMenuInst;
	}

	public static GlobalSettingLanguageController GetSharedInstance()
	{
		return _instance;
	}
	#endregion

	/// <summary>
	/// Linear search over _languages that returns the flag name at the matching index, or null when
	/// the language is not listed.
	/// </summary>
	public static string GetFlagSpriteName(SystemLanguage lang)
	{
		for(int i=0; i<_languages.Length; i++)
		{
			if(lang == _languages[i])
				return _flagSpriteNames[i];
		}

		return null;
	}

	private void Awake()
	{
		Transform tweenTransform = transform.FindChild("TweenObject");
		// The selection marker is only moved, never created; if no button matches the current
		// language, it keeps the active state and position it has in the prefab.
		Transform selectTransform = tweenTransform.FindChild("Sprite_Select");

		_tweenObject = tweenTransform.gameObject;

		_closeButton = tweenTransform.FindChild("Button_Close").GetComponent<UIButton>();
		
		_languageButtonDic = new Dictionary<GameObject, SystemLanguage>();

		for(int i=0; i<_languages.Length; i++)
		{
			// Button names come from the enum name, so SystemLanguage.Korean looks for
			// "Button_Korean"; a language without such a child is skipped and gets no handler and
			// no dictionary entry.
			Transform child = tweenTransform.FindChild(string.Format("Button_{0}", _languages[i].ToString()));

			if(child == null)
				continue;

			GameObject button = child.gameObject;

			UIEventListener.Get(button).onClick += ProcessLanguageButton;
			_languageButtonDic.Add(button, _languages[i]);
			// The marker and the buttons are all children of TweenObject, so copying the button's
			// localPosition places the marker on it.
			if(TextManager.language == _languages[i])
			{
				selectTransform.gameObject.SetActive(true);
				selectTransform.localPosition = child.localPosition;
			}
		}

		UIEventListener.Get(_closeButton.gameObject).onClick += ProcessCloseButton;
	}

	// Use this for initialization
	void Start ()
    {
		// Removed again on close or after a successful language change.
		AndroidBackButtonManager.GetSharedInstance().SetBackButtonEvent(BackButtonEvent);
	}

	private void ProcessLanguageButton(GameObject obj)
	{
		// Ignores clicks from objects that are not language buttons.
		if(!_languageButtonDic.ContainsKey(obj))
			return;

		// When SetLanguage returns false, nothing else runs and the window stays open.
		if(TextManager.SetLanguage(_languageButtonDic[obj]))
		{
			// This path leaves without ProcessCloseButton, so the main menu input is restored and
			// the back handler dropped here.
			GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
			AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);

			// Clears the stored stage play result before the texts and the scene are reloaded.
			UserInformationManager.GetSharedInstance().SetStagePlayResult(null); 
			TextManager.ReLoad(); // language changed, load text asset
			LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Main, SceneType.Title); // update scene text
		}
	}

	/// <summary>
	/// 창닫기 클릭
	/// </summary>
	/// <param name="obj">Object.</param>
	void ProcessCloseButton(GameObject obj)
	{
		_closeButton.isEnabled = false;
		// Same close sequence as the settings window: slides 1000 units up in 0.3 seconds, then
		// close destroys the object.
		TweenManager.GetSharedInstance().PositionEase(_tweenObject, TweenManager.EaseType.EaseOutBack, new Vector3(0.0f, 1000.0f, 0.0f), 0.3f, true, close);

		if (GlobalMainMenuManager.GetInstance() != null)
		{
			GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);
		}

		AndroidBackButtonManager.GetSharedInstance().RemoveBackButtonEvent(BackButtonEvent);
	}

	/// <summary>
	/// The back key takes the close path with a null argument, which is never read.
	/// </summary>
	private void BackButtonEvent()
	{
		ProcessCloseButton(null);
	}

	void close(object obj)
	{
		Destroy(gameObject);
	}
}
