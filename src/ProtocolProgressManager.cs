/*
 * Shows one shared spinning progress indicator. GetSharedInstance creates it under a camera
 * transform on first use; Begin fades it in after an optional delay and End fades it out, with a
 * four-value state deciding which steps still apply, so End during the delay or mid fade-in
 * cancels the fade-in. Update spins the progress child each frame while the object is active.
 */
using UnityEngine;
using System.Collections;

public class ProtocolProgressManager : SceneController
{
    static ProtocolProgressManager _instance = null;

    const string _prefabPath = "Prefabs/UI/Shop/ProtocolProgress";
    const string _progressName = "progress";
    const string _backgroundName = "background";

    GameObject _progress;
    GameObject _background;

    /// <summary>
    /// Degrees per second about the z axis; -360 is one full turn per second.
    /// </summary>
    public float _progressAnimaionVelocity = -360;

    enum State
    {
        Unvisible = 0,
        FadeIn = 1,
        Visible = 2,
        FadeOut = 3
    };
    State state = State.Unvisible;

    float _duration = 0.3f;

    /// <summary>
    /// The first call needs cameraTransform and returns null without it; later calls return the
    /// existing instance and ignore the argument.
    /// </summary>
    public static ProtocolProgressManager GetSharedInstance (Transform cameraTransform = null)
    {
        if (_instance == null)
        {
            if (cameraTransform == null)
            {
                return null;
            }
            GameObject go = Instantiate(Resources.Load(_prefabPath)) as GameObject;
            go.transform.parent = cameraTransform;
            go.transform.localScale = Vector3.one;
            go.transform.localPosition = Vector3.zero;
            go.name = "ProtocolProgressManager";

            _instance = go.AddComponent<ProtocolProgressManager>();
            _instance.InitObjects();
        }
        return _instance;
    }

    void InitObjects ()
    {
        _background = transform.FindChild(_backgroundName).gameObject;
        _progress = transform.FindChild(_progressName).gameObject;
    }

    void Update ()
    {
        // Scaled by frame time: at 60 fps each frame adds -6 degrees.
        _progress.transform.localRotation *= Quaternion.AngleAxis(Time.deltaTime * _progressAnimaionVelocity, Vector3.forward);
    }

    /// <summary>
    /// Returns false unless fully hidden, so Begin during a fade or while shown does nothing; both
    /// children stay hidden until the delay passes.
    /// </summary>
    public bool Begin (float delay = 0)
    {
        if (state != State.Unvisible)
        {
            return false;
        }

        state = State.FadeIn;

        gameObject.SetActive(true);
        _background.SetActive(false);
        _progress.SetActive(false);

        StartCoroutine(BeginFadeIn(delay));

        return true;
    }

    private IEnumerator BeginFadeIn(float delay)
    {
        yield return new WaitForSeconds(delay);

        // If End ran during the delay the state is FadeOut and the fade-in is skipped.
        if (state == State.FadeIn)
        {
            _background.SetActive(true);
            _progress.SetActive(true);

            TweenAlpha ta = gameObject.AddComponent<TweenAlpha>();
            ta.duration = _duration;
            ta.from = 0;
            ta.to = 1;
            ta.SetOnFinished(OnFadeInEnd);
        }
    }

    /// <summary>
    /// Works from any state; a running fade-in tween is removed first so two TweenAlpha components
    /// do not drive the alpha at once.
    /// </summary>
    public void End ()
    {
        if (state == State.FadeIn)
        {
            Destroy(gameObject.GetComponent<TweenAlpha>());
        }

        state = State.FadeOut;

        TweenAlpha ta = gameObject.AddComponent<TweenAlpha>();
        ta.duration = _duration;
        ta.from = 1;
        ta.to = 0;
        ta.SetOnFinished(OnFadeOutEnd);
    }

    /// <summary>
    /// Ignores a finish that arrives after End has switched to FadeOut.
    /// </summary>
    void OnFadeInEnd()
    {
        if (state == State.FadeIn)
        {
            state = State.Visible;
            Destroy(gameObject.GetComponent<TweenAlpha>());
        }
    }

    /// <summary>
    /// Returning to Unvisible lets Begin run again; deactivating also stops Update's spinning.
    /// </summary>
    void OnFadeOutEnd ()
    {
        state = State.Unvisible;
        Destroy(gameObject.GetComponent<TweenAlpha>());

        gameObject.SetActive(false);
    }
}
