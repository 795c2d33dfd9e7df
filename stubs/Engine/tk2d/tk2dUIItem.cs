// Stand-in for 2D Toolkit's tk2dUIItem: a touchable item; Driver.Click and Driver.Drag raise its events.
using System;
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;

	public bool registerPressFromChildren;
	public bool isHoverEnabled { get; set; }

	// Driver.Click raises the item at the clicked path only, so nesting changes nothing.
	public void InternalSetIsChildOfAnotherUIItem(bool state)
	{
	}

	internal bool HasHandlers
	{
		get { return OnDown != null || OnUp != null || OnClick != null; }
	}

	internal void RaiseDown()
	{
		if (OnDown != null) OnDown();
	}

	internal void RaiseUp()
	{
		if (OnUp != null) OnUp();
	}

	internal void RaiseClick()
	{
		if (OnClick != null) OnClick();
	}
}
