/*
 * Slides a UI panel in with a stored animation clip and out with a position tween, tracking a
 * four-value state. Pop works only from Close while Close works from any state; finishing a close
 * deactivates the object, calls the optional delegate and removes this component, so each instance
 * performs one close.
 */
using UnityEngine;
using System.Collections;

public class PopupTweenController : SceneController
{
    public enum Direction
    {
        Top2Bottom = 0,
        Bottom2Top = 1,
    }
    public delegate void OnCloseEnd ();
    private enum State
    {
        Close = 0,
        Poping  = 1,
        Pop = 2,
        Closing = 3,
    }
	
    State _state;
    OnCloseEnd _closeDelegate;

    /// <summary>
    /// Parks the panel off-screen before waiting: Top2Bottom starts at 1.2 × Screen.height + addY,
    /// e.g. 1296 on a 1080-pixel screen, Bottom2Top at -Screen.height + addY.
    /// </summary>
    public IEnumerator DelayPop (float delay, Direction direction = Direction.Top2Bottom, float addY = 0)
    {
        if (direction == Direction.Top2Bottom)
        {
            MoveToY(transform, Screen.height * 1.2f + addY);
        }
        else
        {
            MoveToY(transform, -Screen.height + addY);
        }
        yield return new WaitForSeconds(delay);
        Pop(direction, addY);
    }

    public bool Pop (Direction direction = Direction.Top2Bottom, float addY = 0)
    {
        
		// The sound plays before the state check, so a refused pop still plays it.
		UISoundManager.GetShardInstance().PlayEffect(UISoundManager.SoundType.Popup);
        
        // Returns false while already popping, shown or closing.
        if (_state != State.Close)
		{
			return false;
		}
        _state = State.Poping;
        
        gameObject.SetActive(true);
        // A new Animation component is added on every pop; the clip is chosen by direction and
        // loaded from Resources.
        Animation anim = gameObject.AddComponent<Animation>();
        if (direction == Direction.Top2Bottom)
        {
            AnimationClip clip = Resources.Load("Prefabs/UI/Stage/Anim_Stage_Ready_Popup") as AnimationClip;
            anim.AddClip(clip, "Anim_Stage_Ready_Popup");
            anim.Play("Anim_Stage_Ready_Popup");
        }
        else
        {
            AnimationClip clip = Resources.Load("Prefabs/UI/Stage/Anim_Stage_Ready_Rank") as AnimationClip;
            anim.AddClip(clip, "Anim_Stage_Ready_Rank");
            anim.Play("Anim_Stage_Ready_Rank");
        }
		return true;
    }

    public bool Close (OnCloseEnd callback = null, Direction direction = Direction.Bottom2Top)
    {
        _closeDelegate = callback;
        _state = State.Closing;
        // Bottom2Top (the default) exits upward to +1.2 × screen height, Top2Bottom downward to
        // the negative value; x is kept.
        float y = Screen.height * 1.2f;
        if (direction == Direction.Top2Bottom)
        {
            y = -y;
        }
        Vector3 goalPos = new Vector3(transform.localPosition.x, y, 0f);
        TweenManager.GetSharedInstance().PositionEase(gameObject, TweenManager.EaseType.EaseInExpo, goalPos, 0.3f, true, OnClosingEnd);
		return true;
    }

    void OnPopingEnd (object obj)
    {
        _state = State.Pop;
    }

    void OnClosingEnd (object obj)
    {
        _state = State.Close;
        gameObject.SetActive(false);
        if (_closeDelegate != null)
        {
            _closeDelegate();
        }
        // Removes only this component, not the GameObject.
        Destroy(this);
    }
}
