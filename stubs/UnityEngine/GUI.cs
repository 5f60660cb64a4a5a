// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUILayout, GUILayoutOption, GUISkin, GUIStyle, GUIStyleState, GUIContent): debug menus only, nothing is drawn and buttons return false.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GUIStyleState
	{
		public GUIStyleState()
		{
		}

		public Color textColor { get; set; } = Color.black;
		public Texture2D background { get; set; }
	}

	public sealed class RectOffset
	{
		public RectOffset()
		{
		}

		public RectOffset(int left, int right, int top, int bottom)
		{
			this.left = left;
			this.right = right;
			this.top = top;
			this.bottom = bottom;
		}

		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }

		public int horizontal
		{
			get { return left + right; }
		}

		public int vertical
		{
			get { return top + bottom; }
		}
	}

	public sealed class GUIStyle
	{
		public GUIStyle()
		{
		}

		/// <summary>
		/// Margin and padding are not copied, so the new style keeps fresh zero offsets, whereas
		/// Unity's copy takes every setting of the source style.
		/// </summary>
		public GUIStyle(GUIStyle other)
		{
			if (other == null)
			{
				return;
			}
			name = other.name;
			fontSize = other.fontSize;
			fontStyle = other.fontStyle;
			font = other.font;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
			richText = other.richText;
			fixedWidth = other.fixedWidth;
			fixedHeight = other.fixedHeight;
			stretchWidth = other.stretchWidth;
			stretchHeight = other.stretchHeight;
			normal = CopyState(other.normal);
			hover = CopyState(other.hover);
			active = CopyState(other.active);
			focused = CopyState(other.focused);
		}

		private static GUIStyleState CopyState(GUIStyleState s)
		{
			GUIStyleState c = new GUIStyleState();
			if (s != null)
			{
				c.textColor = s.textColor;
				c.background = s.background;
			}
			return c;
		}

		public static GUIStyle none
		{
			get { return new GUIStyle(); }
		}

		public string name { get; set; } = string.Empty;
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public Font font { get; set; }
		public TextAnchor alignment { get; set; }
		public bool wordWrap { get; set; }
		public bool richText { get; set; } = true;
		public float fixedWidth { get; set; }
		public float fixedHeight { get; set; }
		public bool stretchWidth { get; set; } = true;
		public bool stretchHeight { get; set; }
		public RectOffset margin { get; set; } = new RectOffset();
		public RectOffset padding { get; set; } = new RectOffset();
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public GUIStyleState hover { get; set; } = new GUIStyleState();
		public GUIStyleState active { get; set; } = new GUIStyleState();
		public GUIStyleState focused { get; set; } = new GUIStyleState();

		/// <summary>
		/// Line height is fontSize, or 16 when that is 0 or less, rather than being read from the
		/// font as in Unity.
		/// </summary>
		public float lineHeight
		{
			get { return fontSize > 0 ? fontSize : 16f; }
		}

		/// <summary>
		/// Width is a fixed half line height per character, not a measure of the font, padding and
		/// wrapping as in Unity: four characters at fontSize 0 give 4 × 16 × 0.5 = 32 wide and 16
		/// high.
		/// </summary>
		public Vector2 CalcSize(GUIContent content)
		{
			string text = content != null ? content.text ?? string.Empty : string.Empty;
			return new Vector2(text.Length * lineHeight * 0.5f, lineHeight);
		}
	}

	public class GUIContent
	{
		public GUIContent()
		{
		}

		public GUIContent(string text)
		{
			this.text = text;
		}

		public GUIContent(Texture image)
		{
			this.image = image;
		}

		public GUIContent(string text, Texture image)
		{
			this.text = text;
			this.image = image;
		}

		public string text { get; set; } = string.Empty;
		public Texture image { get; set; }
		public string tooltip { get; set; } = string.Empty;

		public static GUIContent none
		{
			get { return new GUIContent(); }
		}
	}

	public sealed class GUISkin : ScriptableObject
	{
		private readonly Dictionary<string, GUIStyle> m_Styles = new Dictionary<string, GUIStyle>();

		public GUISkin()
		{
			label = new GUIStyle();
			label.name = "label";
			button = new GUIStyle();
			button.name = "button";
			box = new GUIStyle();
			box.name = "box";
			textField = new GUIStyle();
			textField.name = "textfield";
			textArea = new GUIStyle();
			textArea.name = "textarea";
			toggle = new GUIStyle();
			toggle.name = "toggle";
			window = new GUIStyle();
			window.name = "window";
		}

		public Font font { get; set; }
		public GUIStyle label { get; set; }
		public GUIStyle button { get; set; }
		public GUIStyle box { get; set; }
		public GUIStyle textField { get; set; }
		public GUIStyle textArea { get; set; }
		public GUIStyle toggle { get; set; }
		public GUIStyle window { get; set; }
		public GUIStyle[] customStyles { get; set; } = new GUIStyle[0];

		// The built-in styles by name (case-insensitive, as Unity); any other name gets a style of its own.
		public GUIStyle GetStyle(string styleName)
		{
			GUIStyle s = FindStyle(styleName);
			if (s == null)
			{
				s = new GUIStyle();
				s.name = styleName;
				m_Styles[styleName.ToLowerInvariant()] = s;
			}
			return s;
		}

		public GUIStyle FindStyle(string styleName)
		{
			if (styleName == null)
			{
				return null;
			}
			switch (styleName.ToLowerInvariant())
			{
				case "label": return label;
				case "button": return button;
				case "box": return box;
				case "textfield": return textField;
				case "textarea": return textArea;
				case "toggle": return toggle;
				case "window": return window;
			}
			for (int i = 0; i < customStyles.Length; i++)
			{
				if (customStyles[i] != null && string.Equals(customStyles[i].name, styleName, System.StringComparison.OrdinalIgnoreCase))
				{
					return customStyles[i];
				}
			}
			GUIStyle found;
			return m_Styles.TryGetValue(styleName.ToLowerInvariant(), out found) ? found : null;
		}
	}

	public sealed class GUILayoutOption
	{
		internal GUILayoutOption()
		{
		}
	}

	public class GUI
	{
		private static GUISkin s_Skin;

		public static GUISkin skin
		{
			get
			{
				if (s_Skin == null)
				{
					s_Skin = new GUISkin();
				}
				return s_Skin;
			}
			set { s_Skin = value; }
		}

		public static Color color { get; set; } = Color.white;
		public static Color backgroundColor { get; set; } = Color.white;
		public static Color contentColor { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static bool changed { get; set; }
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static void Label(Rect position, Texture image) { }
		public static void Label(Rect position, GUIContent content) { }
		public static void Box(Rect position, string text) { }
		public static void Box(Rect position, string text, GUIStyle style) { }
		public static void DrawTexture(Rect position, Texture image) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Button(Rect position, string text, GUIStyle style) { return false; }
		public static bool Button(Rect position, Texture image) { return false; }
		public static bool RepeatButton(Rect position, string text) { return false; }
		/// <summary>
		/// Toggle, text field and slider calls give back the value passed in, since no input
		/// reaches them; in Unity they return what the user changed it to.
		/// </summary>
		public static bool Toggle(Rect position, bool value, string text) { return value; }
		public static string TextField(Rect position, string text) { return text; }
		public static string TextField(Rect position, string text, int maxLength) { return text; }
		public static string TextArea(Rect position, string text) { return text; }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
		public static float VerticalSlider(Rect position, float value, float topValue, float bottomValue) { return value; }
		public static void BeginGroup(Rect position) { }
		public static void EndGroup() { }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void FocusControl(string name) { }
		public static void SetNextControlName(string name) { }
	}

	public sealed class GUILayout
	{
		/// <summary>
		/// Each layout option comes back blank and drops the size or flag given, so layout calls
		/// here cannot act on it, unlike Unity's options, which carry them.
		/// </summary>
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
		public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxWidth(float maxWidth) { return new GUILayoutOption(); }
		public static GUILayoutOption MinHeight(float minHeight) { return new GUILayoutOption(); }
		public static GUILayoutOption MaxHeight(float maxHeight) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandWidth(bool expand) { return new GUILayoutOption(); }
		public static GUILayoutOption ExpandHeight(bool expand) { return new GUILayoutOption(); }

		public static void BeginArea(Rect screenRect) { }
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
		public static void EndScrollView() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }
		public static void Label(string text, params GUILayoutOption[] options) { }
		public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { }
		public static void Label(Texture image, params GUILayoutOption[] options) { }
		public static void Box(string text, params GUILayoutOption[] options) { }
		public static bool Button(string text, params GUILayoutOption[] options) { return false; }
		public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static bool RepeatButton(string text, params GUILayoutOption[] options) { return false; }
		public static bool RepeatButton(string text, GUIStyle style, params GUILayoutOption[] options) { return false; }
		public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return value; }
		public static string TextField(string text, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, int maxLength, params GUILayoutOption[] options) { return text; }
		public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options) { return text; }
		public static string TextArea(string text, params GUILayoutOption[] options) { return text; }
		public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options) { return value; }
		public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) { return selected; }
		public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) { return selected; }
	}
}
