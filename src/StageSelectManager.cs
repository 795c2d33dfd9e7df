/*
 * Lets the player pick a stage number with up and down buttons and starts loading it with the play
 * button.
 */
using UnityEngine;

public class StageSelectManager : MonoBehaviour
{
    void Awake()
    {
        _stageLabel = transform.FindChild("StageLabel").GetComponent<UILabel>();
        _upButton = transform.FindChild("Button_up").GetComponent<UIButton>();
        _downButton = transform.FindChild("Button_down").GetComponent<UIButton>();
        _playButton = transform.FindChild("Button_play").GetComponent<UIButton>();

        UIEventListener.Get(_upButton.gameObject).onClick += ProcessUpButton;
        UIEventListener.Get(_downButton.gameObject).onClick += ProcessDownButton;
        UIEventListener.Get(_playButton.gameObject).onClick += ProcessPlayButton;
    }

    /// <summary>
    /// Clamps at maxStage, so pressing up at 10 keeps 10.
    /// </summary>
    void ProcessUpButton(GameObject sender)
    {
        currentStage += 1;
        if (currentStage > maxStage)
        {
            currentStage = maxStage;
        }

        _stageLabel.text = currentStage.ToString();
    }

    /// <summary>
    /// Clamps at 1, the lowest stage.
    /// </summary>
    void ProcessDownButton(GameObject sender)
    {
        currentStage -= 1;
        if (currentStage < 1)
        {
            currentStage = 1;
        }

        _stageLabel.text = currentStage.ToString();
    }

    /// <summary>
    /// Saves the chosen stage as CURRENT_STAGE before switching to the loading scene, so the value
    /// is set when the scene change starts.
    /// </summary>
    void ProcessPlayButton(GameObject sender)
    {
        DefineManager.Instance().SetDefine(DefineType.CURRENT_STAGE, currentStage);
        SceneManager.Instance.LoadScene(SceneManager.SceneType.STAGE_LOADING);
    }

    private UILabel _stageLabel = null;
    private UIButton _upButton = null;
    private UIButton _downButton = null;
    private UIButton _playButton = null;

    /// <summary>
    /// Kept between 1 and maxStage by the two button handlers; the label only changes after the
    /// first press.
    /// </summary>
    private int currentStage = 1;
    private int maxStage = 10;
}
