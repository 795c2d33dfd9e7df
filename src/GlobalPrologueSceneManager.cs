/*
 * Drives the prologue book. It fills the page texts from TextManager and tracks a one-based
 * current page from 1 to 6 alongside the Book component. It then shows the Previous, Next, Start
 * and Skip buttons to match that page. Start and Skip both leave for the title scene through
 * LoadingSceneManager.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class GlobalPrologueSceneManager : MonoBehaviour
{
    #region Public Field
    public Button _prevButton;
    public Button _nextButton;
    public Button _startButton;
    public Button _skipButton;
    public Text[] _pageTexts;
    public Book _bookController;
    #endregion

    #region Private Field
    private const int BEGIN_PAGE = 1;
    private const int END_PAGE = 6;
    /// <summary>
    /// Counter kept in step with the book; it changes only through OnPrevButton and OnNextButton.
    /// </summary>
    private int _currentPage = BEGIN_PAGE;
#endregion


    #region Unity Method
    void Awake()
    {
        InitButtons();
        InitPageTexts();
    }

    void Start()
    {
        UpdateButtonState();
        UISoundManager.GetShardInstance().PlayBackgroundMusic(UISoundManager.BGMType.TitleScene);
    }

    void Update()
    {

    }
#endregion


    #region Method
    private void InitButtons()
    {
        _prevButton.gameObject.SetActive(false);
        _startButton.gameObject.SetActive(false);

        _prevButton.onClick.AddListener(OnPrevButton);
        _nextButton.onClick.AddListener(OnNextButton);
        _startButton.onClick.AddListener(OnStartButton);
        _skipButton.onClick.AddListener(OnStartButton);
    }

    private void InitPageTexts()
    {
        for (int i = 0; i < _pageTexts.Length; i++)
        {
            // Text i is filled from key INTRO_0 followed by i+1, e.g. index 0 reads INTRO_01.
            _pageTexts[i].text = TextManager.Instance.GetText(String.Format("INTRO_0{0}", i + 1));
        }
    }

    private void OnPrevButton()
    {
        // Book pages come in pairs, so book page 4 maps to 4/2+1 = 3. When the book's page and the
        // counter disagree, the counter is left unchanged.
        if (((_bookController.GetPage() / 2) + 1 == _currentPage) && _currentPage > BEGIN_PAGE)
        {
            _currentPage--;
        }
        UpdateButtonState();
    }

    private void OnNextButton()
    {
        if (((_bookController.GetPage() / 2) + 1 == _currentPage) && _currentPage < END_PAGE)
        {
            _currentPage++;
        }
        UpdateButtonState();
    }

    private void OnStartButton()
    {
        LoadingSceneManager.GetSharedInstance().LoadingScene(SceneType.Title, SceneType.Prologue);
    }

    /// <summary>
    /// Each button change is applied by a coroutine after a one-second delay. On the last page Next
    /// and Skip hide and Start appears; on other pages Next shows and Start hides.
    /// </summary>
    private void UpdateButtonState()
    {
        if (_currentPage == BEGIN_PAGE)
        {
            StartCoroutine(TurnOnButton(_prevButton, false, 1));
        }
        else
        {
            StartCoroutine(TurnOnButton(_prevButton, true, 1));
        }

        if (_currentPage == END_PAGE)
        {
            StartCoroutine(TurnOnButton(_nextButton, false, 1));
            StartCoroutine(TurnOnButton(_startButton, true, 1));
            StartCoroutine(TurnOnButton(_skipButton, false, 1));
        }
        else
        {
            StartCoroutine(TurnOnButton(_nextButton, true, 1));
            StartCoroutine(TurnOnButton(_startButton, false, 1));
        }
    }

    IEnumerator TurnOnStartButton(bool isOn)
    {
        yield return new WaitForSeconds(1.0f);
        _nextButton.gameObject.SetActive(!isOn);
        _startButton.gameObject.SetActive(isOn);
    }

    /// <summary>
    /// Sets the button's active state after delay seconds.
    /// </summary>
    IEnumerator TurnOnButton(Button button, bool isOn, float delay = 1)
    {
        yield return new WaitForSeconds(delay);
        button.gameObject.SetActive(isOn);
    }
#endregion
}
