/*
 * Runs a popup tutorial overlay placed over the map or ready screen. Instance spawns the prefab,
 * Awake finds its children, positions them and wires the Next, Skip and PvP buttons, and
 * StartTutorial runs a coroutine that picks texts and highlights for the given index. Next and
 * Skip page through the texts or close the popup via EndCloseTween, which restores the ready
 * background's depth and destroys the popup. The PvP button reports tutorial step 2 to the web
 * server and loads a PvP scene on success, and retries through Error when the error manager calls
 * back. _sequence counts pages shown, and _step holds the last step sent.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Common;

[AddComponentMenu("0_Scene/Tutorial/TutorialController")]
public class TutorialController : SceneBehaviour
{
	private const string _prefabPath = "Prefabs/0_UI/Tutorial/Tutorial_Popup";
	private const string _stagePrefabPath = "Prefabs/Map/Stage_Button";
	private const string _activeStagePrefabPath = "Prefabs/Effects/Effect_NextStage";
	private const string _readyButtonPath = "Prefabs/0_UI/Tutorial/Button_Ready";
	private const string _itemButtonPath_1 = "Prefabs/0_UI/Tutorial/Item_1";
	private const string _itemButtonPath_2 = "Prefabs/0_UI/Tutorial/Item_2";
	private const string _itemButtonPath_3 = "Prefabs/0_UI/Tutorial/Item_3";

	
	private GameObject 	_nextButton;
	private UIButton    _skipButton;
	private UILabel		_text;
	private GameObject	_handObject;
	private GameObject	_textbox;
	private GameObject	_character;
	private GameObject	_pvpButton;

	private int _tutorialIndex = 0;
	private int _sequence = 0;
	private int _step = 0;
	
	/// <summary>
	/// Returns null for a null parent. Otherwise it instantiates the popup under t and attaches a
	/// new controller, whose Awake runs during AddComponent if the object is active.
	/// </summary>
	public static TutorialController Instance(Transform t)
	{
		if (t == null)
			return null;
		
		GameObject go = AddStaticChild(t, _prefabPath);
		return go.AddComponent<TutorialController>();			
	}

	private void Awake()
	{			
		_nextButton 	= transform.FindChild("PopUp/Button_Next").gameObject;
		_skipButton 	= transform.FindChild("PopUp/Button_TutorialSkip").GetComponent<UIButton>();
		_handObject		= transform.FindChild("PopUp/UI_Tutorial_Hand").gameObject;
		_textbox		= transform.FindChild("PopUp/TextBox").gameObject;
		_text			= _textbox.transform.FindChild("Label").GetComponent<UILabel>();
		_character		= transform.FindChild("PopUp/Character").gameObject;
		_pvpButton		= transform.FindChild("Button_PVP").gameObject;
		
		_character.transform.localPosition = new Vector3(-225, -406, 0);
		_handObject.transform.localPosition = new Vector3(320, -473, 0);
		_textbox.transform.localPosition = new Vector3(87, -313, 0);
		
		// If the menu button exists, its local offset and those of its two parents are summed so
		// the overlay's PvP button sits over it. Otherwise the prefab position stays.
		Transform pvpButton = transform.parent.FindChild("UI_Map_Menus(Clone)/Anchor_BottomRight/Button_PVP");
		
		if(pvpButton != null)
			_pvpButton.transform.localPosition = pvpButton.localPosition + pvpButton.parent.localPosition + pvpButton.parent.parent.localPosition; 
		
		// The background is shifted 1090 units up here, and tutorial 15 moves it back down by the
		// same amount.
		transform.FindChild("Sprite_Background").Translate(new Vector3(0, 1090));
		
		UIEventListener.Get(_nextButton.gameObject).onClick += ProcessNextButton;
		UIEventListener.Get(_skipButton.gameObject).onClick += ProcessSkipButton;
		UIEventListener.Get(_pvpButton).onClick += ProcessPvPButton;		
	}

	public void StartTutorial(int index)
	{
		_tutorialIndex = index;
		
		Debug.Log("[[[TutorialController]]] StartTutorial() " + index);
		StartCoroutine(TutorialCoroutine());
		
	}	
	
	IEnumerator TutorialCoroutine()
	{
		Debug.Log("TutorialCoroutine : " + _tutorialIndex);
		// Even a zero wait suspends the coroutine until a later frame.
		yield return new WaitForSeconds(0.0f);

		// The first page shown is sequence 1, and each Next press raises it.
		_sequence++;
		
		_skipButton.transform.localPosition = _textbox.transform.localPosition + new Vector3(140, 113, 0);
		_nextButton.transform.localPosition = _textbox.transform.localPosition + new Vector3(160, -97, 0);
		
		// This needs a UI_Ready(Clone) sibling with a Background child, otherwise gameObject is
		// read on null. EndCloseTween resets the depth to 0.
		if(_tutorialIndex != 15)
		{
			GameObject bg = transform.parent.FindChild("UI_Ready(Clone)/Background").gameObject;
		
			bg.GetComponent<UIWidget>().depth = 50;
			bg.SetActive(true);
		}
		
		// Indices 5, 22 and 35 map to text keys "9", "22" and "35" and to items 0, 1 and 2.
		if(_tutorialIndex == 5)
		{
			_text.text = TextManager.Instance.GetTutorialText("9", _sequence);

			GlobalReadyController.GetSharedInstance().CheckEnableItem();
			GlobalReadyController.GetSharedInstance().TurnOnItem(0, true);
			
			Transform target = transform.parent.FindChild("UI_Ready(Clone)/TweenObject/Item/Button_Item_01");

			// Children and grandchildren of the item button get 100 more depth, which lifts them
			// above the depth-50 background. Deeper descendants are unchanged, and each run adds
			// 100 again.
			for(int i = 0; i < target.childCount; i++)
			{
				target.GetChild(i).GetComponent<UIWidget>().depth += 100;
				
				for(int j = 0; j < target.GetChild(i).childCount; j++)
					target.GetChild(i).GetChild(j).GetComponent<UIWidget>().depth += 100;
			}
		}
		else if(_tutorialIndex == 22)
		{		
			_text.text = TextManager.Instance.GetTutorialText("22", _sequence);
			
			GlobalReadyController.GetSharedInstance().CheckEnableItem();
			GlobalReadyController.GetSharedInstance().TurnOnItem(1, true);
			
			Transform target = transform.parent.FindChild("UI_Ready(Clone)/TweenObject/Item/Button_Item_02");
			
			for(int i = 0; i < target.childCount; i++)
			{
				target.GetChild(i).GetComponent<UIWidget>().depth += 100;
				
				for(int j = 0; j < target.GetChild(i).childCount; j++)
					target.GetChild(i).GetChild(j).GetComponent<UIWidget>().depth += 100;
			}
		}
		else if(_tutorialIndex == 35)
		{			
			_text.text = TextManager.Instance.GetTutorialText("35", _sequence);
			
			GlobalReadyController.GetSharedInstance().CheckEnableItem();
			GlobalReadyController.GetSharedInstance().TurnOnItem(2, true);
			
			Transform target = transform.parent.FindChild("UI_Ready(Clone)/TweenObject/Item/Button_Item_03");
			
			for(int i = 0; i < target.childCount; i++)
			{
				target.GetChild(i).GetComponent<UIWidget>().depth += 100;
				
				for(int j = 0; j < target.GetChild(i).childCount; j++)
					target.GetChild(i).GetChild(j).GetComponent<UIWidget>().depth += 100;
			}
		}
		else if(_tutorialIndex == 15)
		{
			// Tutorial 15 has no Next or Skip, so it ends only through the PvP button.
			_text.text = TextManager.Instance.GetTutorialText("PVP_15", _sequence);
			
			_skipButton.gameObject.SetActive(false);
			_nextButton.gameObject.SetActive(false);
			_handObject.SetActive(false);
			
			transform.FindChild("Sprite_Background").Translate(new Vector3(0, -1090));
			
			_character.transform.localPosition = new Vector3(-225, -126, 0);
			_textbox.transform.localPosition = new Vector3(87, -33 , 0);
			_pvpButton.SetActive(true);
			
			// The menu's UI manager is disabled after 0.4 seconds and re-enabled in
			// ProcessPvPButton.
			yield return new WaitForSeconds(0.4f);
			
			GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(false);	
		}	
		else
		{
			// Any unlisted index closes the popup at once.
			EndCloseTween(this);
		}
	}
	
	void ProcessNextButton(GameObject sender)
	{	
		_sequence++;
		
		Debug.Log("ProcessNextButton : " + _tutorialIndex + " " + _sequence);
		
		// The second press shows page 2 and hides Skip. The third press, at _sequence 3, closes
		// the popup, and so does any index other than 5, 22 or 35.
		if(_sequence == 2)
		{
			if(_tutorialIndex == 5)
			{
				_text.text = TextManager.Instance.GetTutorialText("9", _sequence);	
			}
			else if(_tutorialIndex == 22)
			{
				_text.text = TextManager.Instance.GetTutorialText("22", _sequence);	
			}
			else if(_tutorialIndex == 35)
			{
				_text.text = TextManager.Instance.GetTutorialText("35", _sequence);	
			}
			
			_skipButton.gameObject.SetActive(false);
		}
		else
 		{
			EndCloseTween(null);
		}
	}
	
	void ProcessSkipButton(GameObject sender)
	{
		EndCloseTween(null);
	}
	
	void ProcessPvPButton(GameObject Obj)
	{				
		// Stage key 14 must be in the clear infos. Otherwise a notice is shown, but the UI manager
		// is still re-enabled below.
		if(!UserInformationManager.GetSharedInstance().GetStageClearInfos().ContainsKey(14))
		{
			PopUpController.Instance(transform.parent, TextManager.Instance.GetText ("PVPNOTICE_TITLE"), StageTextScirptController.Instance.GetTextIndex(177), false, null);
		}
		else
		{
			UISoundManager.GetShardInstance().PlayEffect (UISoundManager.SoundType.Button);
			
			if(!UserInformationManager.GetSharedInstance ().GetIsGuestMode ())
			{
				DefineManager.Instance().SetDefine(DefineType.COSTUMESHOP, 0);
				// A registered user leaves through the scene load triggered on a successful
				// response, so the popup is not closed here.
				SetUserTutorialWebserver(2);
			}
			else
			{
				PopUpController.Instance(transform.parent, TextManager.Instance.GetText ("REQUIRE_LOGIN_TITLE"), TextManager.Instance.GetText ("REQUIRE_LOGIN_TEXT"), true, OnLogin);
				// The login popup is parented to transform.parent, so it survives this object's
				// destruction.
				EndCloseTween(null);
			}
		}
		
		GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);

		ProcessClose ();
	}
	
	private void OnLogin(bool isDone)
	{
		if(isDone)
			LoadingSceneManager.GetSharedInstance().LoadingScene (SceneType.Title, SceneType.Title);	
	}
	
	private void ProcessClose()
	{	
		UISoundManager.GetShardInstance ().PlayEffect (UISoundManager.SoundType.Button);
		UISoundManager.GetShardInstance ().PlayEffect (UISoundManager.SoundType.Popup);
	}
	
	void EndCloseTween (object sender)
	{					
		// For tutorials 5, 22 and 35 the menu's UI manager is left as it is when the popup closes.
		if(GlobalMainMenuManager.GetInstance() != null && _tutorialIndex != 5 && _tutorialIndex != 22 && _tutorialIndex != 35)
			GlobalMainMenuManager.GetInstance().SetEnableTkUIManager(true);

		// Mirrors the coroutine, which raised this background for every index except 15.
		if(_tutorialIndex != 15)
		{
			GameObject bg =  transform.parent.FindChild("UI_Ready(Clone)/Background").gameObject;
		
			bg.GetComponent<UIWidget>().depth = 0;
		}
		
		Destroy(gameObject);
	}
	
	private void SetUserTutorialWebserver(int index)
	{
		Debug.Log("SetUserTutorialWebserver " + index);
		
		// The step is stored so that the success handler saves it and Error can resend the same
		// value.
		_step = index;
		
		WebServerManagerInstance webServerManagerInstance = WebServerManagerInstance.Instance();
		
		WebServerManagerInstance.RequstDelegate req = delegate(){
			// The progress indicator starts when the request is built, and each response or start
			// failure ends it.
			ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).Begin();
			return new WebProtocol.ToServer.SetUserTutorialPlay(){ tutorialstep = index};
		};
		
		WebServerManagerInstance.ResponseDelegate res = delegate(WebProtocol.Response response){
			ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).End();
			WebProtocol.ToClient.SetUserTutorialPlay webResponse = response as WebProtocol.ToClient.SetUserTutorialPlay;
			
			if(webResponse.code == 0)
			{
				UserInformationManager.GetSharedInstance().SetTutorialStep(_step);
				
				// The in-game PvP tutorial loads only when its define already reads
				// "PVPTUTORIAL_NO" and the PvP grade is 10. Every other case marks it
				// "PVPTUTORIAL_YES" and loads the PvP scene.
				if( (string)DefineManager.Instance().GetDefine(DefineType.PVPINGAMETUTORIAL) == "PVPTUTORIAL_NO"
				   && UserInformationManager.GetSharedInstance().GetPvpInfo().GetGrade() == 10 )
				{
					Debug.Log("type 1");
					DefineManager.Instance().SetDefine(DefineType.PVPINGAMETUTORIAL, "PVPTUTORIAL_NO");
					DefineManager.Instance().SetDefine(DefineType.PVPLOBBYTUTORIAL, "PVPTUTORIAL_NO");
                   	LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.PVPInGameTutorial, SceneType.Title);										   
					
				}
				else
				{
					Debug.Log("type 2");
					DefineManager.Instance().SetDefine(DefineType.PVPINGAMETUTORIAL, "PVPTUTORIAL_YES");
                    LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Pvp, SceneType.Title);
				}
				
			}
			else
			{
				// A non-zero code goes to the web error manager with Error as its callback. A
				// false result means the code went unhandled, so a generic popup is shown.
				bool isWebProtocolError = WebProtocolErrorManager.ManagingWebWebProtocolError(UICamera.mainCamera.transform, webResponse.code, Error);	
				
				if(isWebProtocolError == false)
					PopUpController.InstanceUnknownError(UICamera.mainCamera.transform);
			}
			
		};
		
		bool b = webServerManagerInstance.AsyncProcess(req, res);
		
		// False means the request was not started, so the indicator is ended here and a network
		// error is shown.
		if(!b)
		{
			ProtocolProgressManager.GetSharedInstance(UICamera.mainCamera.transform).End();
			PopUpController.Instance(UICamera.mainCamera.transform,  TextManager.Instance.GetText ("ERR_POP_TITLE_NETWORK_ERROR"), StageTextScirptController.Instance.GetTextIndex(66), false, null);			
		}
	}
	
	private void Error(bool isdone)
	{
		// Resends the stored step, and each failure can lead to another retry.
		SetUserTutorialWebserver(_step);
	}
	
}
