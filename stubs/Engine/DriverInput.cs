// Part of the Unity stand-in's Driver: the host's input commands (click, drag, back) and a printout of the object tree.
using System.Collections.Generic;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
	public static partial class Driver
	{
		const int DragFrames = 5;

		// A tap on the object at path: its tk2dUIItem gets OnDown, OnUp and OnClick (the pointer at the
		// object) while the scene's tk2dUIManager, which hands touches to the items, is enabled; then its UIEventListener.onClick and uGUI Button.onClick run. Nothing happens on a
		// missing or inactive object or a disabled UIButton. False when nothing handled the tap.
		// "GUI:title" presses the OnGUI button of that title.
		public static bool Click(string path)
		{
			if (path.StartsWith("GUI:"))
			{
				GUI.pressed = path.Substring(4);
				GUI.answered = false;
				Step();
				GUI.pressed = null;
				return GUI.answered;
			}
			GameObject go = FindPath(path);
			if (go == null || !go.activeInHierarchy)
			{
				return false;
			}
			UIButton button = go.Existing<UIButton>();
			if (button != null && !button.isEnabled)
			{
				return false;
			}
			bool handled = false;
			// As in Unity, an exception in a click handler is logged and the game goes on.
			try
			{
				Vector3 pos = go.transform.position;
				tk2dUIItem item = go.Existing<tk2dUIItem>();
				if (item != null && item.HasHandlers && tk2dUIManager.Instance.enabled)
				{
					SetPointer(pos, true, false);
					item.RaiseDown();
					SetPointer(pos, false, true);
					item.RaiseUp();
					item.RaiseClick();
					handled = true;
				}
				UIEventListener listener = go.Existing<UIEventListener>();
				if (listener != null && listener.onClick != null)
				{
					handled = true;
					listener.onClick(go);
				}
				Button uguiButton = go.Existing<Button>();
				if (uguiButton != null && uguiButton.onClick.ListenerCount > 0)
				{
					handled = true;
					uguiButton.onClick.Invoke();
				}
			}
			catch (System.Exception e)
			{
				Debug.LogError(e.ToString());
			}
			return handled;
		}

		// A press on the object at path (its tk2dUIItem gets OnDown while the tk2dUIManager is enabled), a move by dx,dy over a few frames,
		// then a release (OnUp). False on a missing or inactive object.
		public static bool Drag(string path, float dx, float dy)
		{
			return Drag(FindPath(path), dx, dy);
		}

		public static bool Drag(GameObject go, float dx, float dy)
		{
			if (go == null || !go.activeInHierarchy)
			{
				return false;
			}
			tk2dUIItem item = tk2dUIManager.Instance.enabled ? go.Existing<tk2dUIItem>() : null;
			Vector3 start = go.transform.position;
			SetPointer(start, true, false);
			if (item != null) item.RaiseDown();
			Step();
			for (int i = 1; i <= DragFrames; i++)
			{
				SetPointer(start + new Vector3(dx * i / DragFrames, dy * i / DragFrames, 0f), false, false);
				Step();
			}
			SetPointer(start + new Vector3(dx, dy, 0f), false, true);
			if (item != null) item.RaiseUp();
			Step();
			return true;
		}

		public static void Back()
		{
			PressKey(KeyCode.Escape);
			Step();
		}

		// One line an object, indented two spaces a level: name, "[off]" when inactive, then what the
		// player sees on it: label/text "...", sprite=..., tk2d=..., "[disabled]" for a disabled button.
		public static string Tree(string path)
		{
			StringBuilder sb = new StringBuilder();
			if (string.IsNullOrEmpty(path))
			{
				foreach (GameObject root in Roots())
				{
					AppendTree(sb, root.transform, 0);
				}
			}
			else
			{
				GameObject go = FindPath(path);
				if (go != null)
				{
					AppendTree(sb, go.transform, 0);
				}
			}
			return sb.ToString();
		}

		static void AppendTree(StringBuilder sb, Transform t, int depth)
		{
			GameObject go = t.gameObject;
			sb.Append(' ', depth * 2).Append(go.name);
			if (!go.activeSelf) sb.Append(" [off]");
			UILabel label = go.Existing<UILabel>();
			if (label != null) sb.Append(" label=").Append(Quote(label.text));
			UISprite sprite = go.Existing<UISprite>();
			if (sprite != null && sprite.spriteName != null) sb.Append(" sprite=").Append(sprite.spriteName);
			tk2dBaseSprite tk2dSprite = go.Existing<tk2dBaseSprite>();
			if (tk2dSprite != null && tk2dSprite.GetCurrentSpriteDef().name != null) sb.Append(" tk2d=").Append(tk2dSprite.GetCurrentSpriteDef().name);
			tk2dTextMesh textMesh = go.Existing<tk2dTextMesh>();
			if (textMesh != null) sb.Append(" text=").Append(Quote(textMesh.text));
			Text text = go.Existing<Text>();
			if (text != null) sb.Append(" text=").Append(Quote(text.text));
			UIButton button = go.Existing<UIButton>();
			if (button != null && !button.isEnabled) sb.Append(" [disabled]");
			sb.Append('\n');
			for (int i = 0; i < t.childCount; i++)
			{
				AppendTree(sb, t.GetChild(i), depth + 1);
			}
		}

		static string Quote(string s)
		{
			return "\"" + (s ?? "").Replace("\n", "\\n") + "\"";
		}
	}
}
