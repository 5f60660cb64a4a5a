// Stand-in for the Unity engine: TouchScreenKeyboard. The host types into the open keyboard with
// EngineHost.KeyboardType(text) and closes it with EngineHost.KeyboardDone().
namespace UnityEngine
{
	public enum TouchScreenKeyboardType
	{
		Default = 0,
		ASCIICapable = 1,
		NumbersAndPunctuation = 2,
		URL = 3,
		NumberPad = 4,
		PhonePad = 5,
		NamePhonePad = 6,
		EmailAddress = 7
	}

	public sealed class TouchScreenKeyboard
	{
		internal static TouchScreenKeyboard s_Current;

		string m_Text;
		internal bool m_Active;
		internal bool m_Done;
		internal bool m_WasCanceled;
		internal TouchScreenKeyboardType m_Type;
		internal string m_Placeholder;
		internal bool m_Secure;

		public static bool hideInput { get; set; }

		public static bool isSupported
		{
			get { return true; }
		}

		public static bool visible
		{
			get { return s_Current != null && s_Current.m_Active; }
		}

		public static Rect area
		{
			get { return new Rect(0f, 0f, 0f, 0f); }
		}

		public static TouchScreenKeyboard Open(string text)
		{
			return Open(text, TouchScreenKeyboardType.Default, true, false, false, false, "");
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType)
		{
			return Open(text, keyboardType, true, false, false, false, "");
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection)
		{
			return Open(text, keyboardType, autocorrection, false, false, false, "");
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline)
		{
			return Open(text, keyboardType, autocorrection, multiline, false, false, "");
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure)
		{
			return Open(text, keyboardType, autocorrection, multiline, secure, false, "");
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert)
		{
			return Open(text, keyboardType, autocorrection, multiline, secure, alert, "");
		}

		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			if (s_Current != null)
			{
				s_Current.m_Active = false;
			}
			TouchScreenKeyboard kb = new TouchScreenKeyboard();
			kb.m_Text = text ?? "";
			kb.m_Type = keyboardType;
			kb.m_Secure = secure;
			kb.m_Placeholder = textPlaceholder;
			kb.m_Active = true;
			s_Current = kb;
			return kb;
		}

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}

		public bool active
		{
			get { return m_Active; }
			set
			{
				m_Active = value;
			}
		}

		public bool done
		{
			get { return m_Done; }
		}

		public bool wasCanceled
		{
			get { return m_WasCanceled; }
		}
	}
}
