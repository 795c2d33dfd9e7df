/*
 * Runs the logo splash. On wake it records screen geometry in UserInformationManager and creates
 * the Facebook controller. After a two-second hold it fades both logos and loads the title scene,
 * or the prologue on first launch.
 */
using System.Collections;
using UnityEngine;

public class GlobalLogoSceneController : MonoBehaviour
{
    #region Private Field
    private const string _drarolioLogoPrefabPath = "Prefabs/UI/Logo/DRAROLIOlogo";

    private UITexture _logoTexture;
    private UITexture _titleTexture;
    private UILabel _titleMessageLabel;
    private UILabel _versionLabel;
    private GameObject _logoObject;
    #endregion

    #region Unity Method
    void Awake()
    {
        // Screen width scaled to a 1136-pixel-tall reference, e.g. 750x1334 gives 750*1136/1334 ≈
        // 638.7.
        float _lScreenWidth = ((Screen.width * 1136f) / Screen.height);
        float _lScreenRatio = (float)Screen.width / (float)Screen.height;

        // Ratios above 0.57 count as wide, and only wide devices also store the ratio itself.
        if (_lScreenRatio > 0.57f)
        {
            UserInformationManager.GetSharedInstance().SetIsDeviceWide(true);
            UserInformationManager.GetSharedInstance().SetScreenWidth(_lScreenWidth);
            UserInformationManager.GetSharedInstance().SetScreenRatio(_lScreenRatio);
        }
        else
        {
            UserInformationManager.GetSharedInstance().SetIsDeviceWide(false);
            UserInformationManager.GetSharedInstance().SetScreenWidth(_lScreenWidth);
        }
        // Creating the singleton runs its Awake, which starts Facebook SDK initialization.
        FaceBookController.GetSharedInstance();
    }

   

    void Start()
    {
        StartCoroutine(LogoFadeOut());
    }

    IEnumerator LogoFadeOut()
    {
        yield  return new WaitForSeconds(2.0f);
        TweenAlpha.Begin(transform.FindChild("CI/Texture_Nimble").gameObject, 1, 0);
        TweenAlpha.Begin(transform.FindChild("CI/Texture_Drarolio").gameObject, 1, 0);
        // Waits slightly longer than the one-second fade before switching scenes.
        yield return new WaitForSeconds(1.1f);
        // Only the key's presence matters. It is written just before the first prologue load, so
        // the prologue shows once per install.
        if (PlayerPrefs.HasKey("SAW_PROLOGUE"))
        {
            Application.LoadLevel("NewTitleScene");
        }
        else
        {
            PlayerPrefs.SetInt("SAW_PROLOGUE", 0);
            Application.LoadLevel("3.Prologue_New");
        }
    }

    void Update()
    {

    }
    #endregion
}
