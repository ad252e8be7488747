// Stand-in for the Unity engine: immediate-mode GUI. Each call is recorded with its text and its rect on
// the screen, offset and clipped by the groups around it; a Button is pressed in the frame the left
// button is released inside its rect.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// ScaleMode holds only StretchToFill here, unlike Unity, which also has ScaleAndCrop and
	/// ScaleToFit.
	/// </summary>
	public enum ScaleMode { StretchToFill }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public int fontSize;
		public GUIStyleState normal = new GUIStyleState();
	}

	public struct GuiCall
	{
		public string Kind;
		public Rect Rect;
		public string Text;
	}

	public static class GUI
	{
		static readonly Stack<(Vector2 offset, Rect clip)> groups = new Stack<(Vector2, Rect)>();
		static bool clickUsed;

		internal static void BeginFrame() { groups.Clear(); clickUsed = false; }

		static Rect Clip(Rect r, Rect clip)
		{
			float x = Math.Max(r.x, clip.x), y = Math.Max(r.y, clip.y);
			return new Rect(x, y, Math.Max(0, Math.Min(r.xMax, clip.xMax) - x), Math.Max(0, Math.Min(r.yMax, clip.yMax) - y));
		}

		/// <summary>The rect on the screen: offset and clipped by the groups around it.</summary>
		static Rect Place(Rect r)
		{
			if (groups.Count == 0) return r;
			Vector2 offset = groups.Peek().offset;
			return Clip(new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height), groups.Peek().clip);
		}

		static Rect Record(string kind, Rect r, string text)
		{
			r = Place(r);
			Engine.Gui.Add(new GuiCall { Kind = kind, Rect = r, Text = text });
			return r;
		}

		static string Name(Texture t) { return t == null ? "" : t.name; }

		public static bool Button(Rect position, string text)
		{
			Rect r = Record("Button", position, text);
			Vector3 mouse = Input.mousePosition;
			if (clickUsed || !Input.GetMouseButtonUp(0) || !r.Contains(new Vector3(mouse.x, Screen.height - mouse.y, 0))) return false;
			clickUsed = true;
			return true;
		}

		public static void Label(Rect position, string text, GUIStyle style) { Record("Label", position, text); }
		public static void Box(Rect position, Texture image) { Record("Box", position, Name(image)); }
		/// <summary>
		/// The text comes back unchanged, whereas Unity's TextArea returns the user's edits.
		/// </summary>
		public static string TextArea(Rect position, string text, GUIStyle style) { Record("TextArea", position, text); return text; }
		public static void DrawTexture(Rect position, Texture image) { Record("DrawTexture", position, Name(image)); }
		/// <summary>
		/// The scale mode is ignored, so each mode records the same call; Unity draws by it.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) { DrawTexture(position, image); }
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) { DrawTexture(position, image); }

		public static void BeginGroup(Rect position) { BeginScrollView(position, Vector2.zero, position); }
		public static void EndGroup() { groups.Pop(); }

		/// <summary>
		/// The scroll position comes back unchanged, unlike Unity, which returns it as the user
		/// scrolled.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
		{
			Vector2 offset = groups.Count == 0 ? Vector2.zero : groups.Peek().offset;
			groups.Push((new Vector2(offset.x + position.x - scrollPosition.x, offset.y + position.y - scrollPosition.y), Place(position)));
			return scrollPosition;
		}
		public static void EndScrollView() { groups.Pop(); }
	}
}
