/*
 * Plays a six-cut prologue across two pages, revealing cuts on a timer and on a Next button. After
 * the last cut it stores that the prologue was seen and loads the main scene. Instance creates the
 * panel from a prefab under the UI camera on first access. Cuts 0 to 2 live on page 1 and cuts 3
 * to 5 on page 2, and moving past cut 2 hides the page 1 cuts. Update only advances within a page,
 * so going from cut 2 to cut 3 needs the button.
 */
using UnityEngine;
using System.Collections;

public class PrologueController : MonoBehaviour
{
    private static PrologueController _instance;

	public GameObject[] cutAnimation = new GameObject[6];

	private GameObject _nexkButton;

	public int _cutIndex = 0;
    private float _cutTimeDuration = 0f;
    private float _cutTime = 2f;

    /// <summary>
    /// True means the Update timer is stopped; it starts true and is cleared once the first cut
    /// shows after 0.3 s.
    /// </summary>
    private bool _IsAnimation = true;

	private Common.NVoidEventHandler _hdr;

    public static PrologueController Instance
	{
        get
		{
            if(_instance == null)
			{
				var obj = Instantiate(Resources.Load("Prefabs/UI/Logo/ProloguePanel")) as GameObject;
				obj.transform.parent = UICamera.mainCamera.transform;
				obj.transform.localScale = Vector3.one;

				_instance = obj.AddComponent<PrologueController>();
			}

			return _instance;
        }
    }

	public void Init(Common.NVoidEventHandler hdr)
	{
		_hdr = hdr;
	}

	private void Awake()
	{
		// Indices 0 to 2 map to ProloguePage_1/Prologue1..3 and indices 3 to 5 to
		// ProloguePage_2/Prologue4..6; every cut starts hidden.
		for(int i = 0 ; i < 6; ++i)
		{
			if(i < 3)
			{
				cutAnimation[i] = transform.FindChild("ProloguePage_1/Prologue"+ (i + 1)).gameObject;
			}
			else
			{
				cutAnimation[i] = transform.FindChild("ProloguePage_2/Prologue"+ (i + 1)).gameObject;
			}
			
			cutAnimation[i].SetActive(false);
		}

		_nexkButton = transform.FindChild("Button (Next)").gameObject;
		UIEventListener.Get(_nexkButton).onClick += NextProcess;

        UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.PrologueScene);
	}

	private void Start()
	{
        StartCoroutine( startAnimation());
	}

    IEnumerator startAnimation()
    {
        yield return new WaitForSeconds(0.3f);
        cutAnimation[_cutIndex].SetActive(true);
        _IsAnimation = false;
    }


    private void NextProcess(GameObject go)
    {
        // The timer resets on each press, so an auto-advance never follows a manual one within 2
        // s.
        _cutTimeDuration = 0;
        _cutIndex++;

        UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Button);

        // Index 6 means every cut has been passed. The Prologue pref set to 1 is what the title
        // scene reads to skip this scene on later logins.
        if (_cutIndex < 6)
		{
			if(_cutIndex > 2)
			{
				cutAnimation[0].SetActive(false);
				cutAnimation[1].SetActive(false);
				cutAnimation[2].SetActive(false);
			}
			cutAnimation[_cutIndex].SetActive(true);
		}
		else
		{
			PlayerPrefs.SetInt("Prologue", 1);
            LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Main, SceneType.Title);
		}
	}

    void Update()
    {
        if (_IsAnimation == false)
        {
            _cutTimeDuration += Time.deltaTime;
            if (_cutTimeDuration > _cutTime)
            {
                _cutTimeDuration = 0f;

                // At index 2 neither branch matches, so auto-advance waits for the button to move
                // to page 2.
                if (_cutIndex < 2)
                {
                    _cutIndex++;
                    cutAnimation[_cutIndex].SetActive(true);
                }

                if ( _cutIndex > 2 && _cutIndex < 6)
                {
                    _cutIndex++;

                    // Reaching 6 clamps back to 5 and stops the timer. For example, 4→5 shows cut
                    // 5; the next tick reaches 6, clamps to 5 and sets _IsAnimation. The move to
                    // the main scene is left to the button.
                    if (_cutIndex > 5)
                    {
                        _cutIndex = 5;
                        _IsAnimation = true;
                    }

                    if (_cutIndex > 2)
                    {
                        cutAnimation[0].SetActive(false);
                        cutAnimation[1].SetActive(false);
                        cutAnimation[2].SetActive(false);
                    }

                    cutAnimation[_cutIndex].SetActive(true);
                }

            }            
        }
    }
}
