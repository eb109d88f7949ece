// A stand-in for the Unity engine, written from what src/ calls: the immediate-mode GUI. Nothing is drawn;
// each OnGUI's labels, buttons, toggles and text field are recorded, and a click or typed text set by the
// start program is answered by the widget that it names.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class GUI
	{
		public static GUISkin skin;
		public static Matrix4x4 matrix;
		public static Color color;

		/// <summary>
		/// The text or texture name of the widget clicked in this frame, and the text typed in it.
		/// </summary>
		public static string click, typed;

		/// <summary>
		/// What this frame's OnGUI drew: label texts, [buttons], (x) toggles and {text fields}.
		/// </summary>
		public static readonly List<string> drawn = new List<string>();

		public static void Label(Rect position, string text) => Label(position, text, (GUIStyle)null);

		public static void Label(Rect position, string text, GUIStyle style)
		{
			if (text != "")
			{
				drawn.Add(text);
			}
		}

		public static bool Button(Rect position, string text) => Button(position, text, null);

		public static bool Button(Rect position, Texture2D image) => Clicked("[" + image.name + "]", image.name);

		/// <summary>
		/// A button without text is named by its style's background.
		/// </summary>
		public static bool Button(Rect position, string text, GUIStyle style)
		{
			string name = text != "" ? text : style?.normal.background?.name;
			return Clicked("[" + name + "]", name);
		}

		public static bool Toggle(Rect position, bool value, string text) => Clicked((value ? "(x) " : "( ) ") + text, text) != value;

		public static string TextField(Rect position, string text)
		{
			text = typed ?? text;
			drawn.Add("{" + text + "}");
			return text;
		}

		private static bool Clicked(string shown, string name)
		{
			drawn.Add(shown);
			if (click != name)
			{
				return false;
			}
			click = null;
			return true;
		}
	}

	public class GUIStyleState
	{
		public Texture2D background;
	}

	public class GUIStyle
	{
		public string name = "";
		public GUIStyleState normal = new GUIStyleState();
		public GUIStyleState hover = new GUIStyleState();
		public GUIStyleState active = new GUIStyleState();

		/// <summary>
		/// A style named by a string is the current skin's style of that name.
		/// </summary>
		public static implicit operator GUIStyle(string str) => GUI.skin.GetStyle(str);
	}

	public class GUISkin : Object
	{
		public GUIStyle[] customStyles = new GUIStyle[0];

		public GUIStyle GetStyle(string styleName) => customStyles.First(s => s.name == styleName);
	}
}
