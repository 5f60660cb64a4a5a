/*
 * Wraps the platform touch-screen keyboard for one text entry. KeyBoardOpen opens the keyboard
 * with the stored text. InputText copies the keyboard's text back into the stored text each time
 * it is called, and IsClose reports whether input has ended. OnGUI forwards every GUI event to a
 * registered callback, which lets an owner poll InputText once per GUI event.
 */
using UnityEngine;
using System.Text.RegularExpressions;

public class MenuInputText : MonoBehaviour
{
	public	delegate	void	OnGUICallback();

	private TouchScreenKeyboard	m_keyboard = null;
	private Rect				m_TextFieldRect;
	private string				m_InputText = string.Empty;
	/// <summary>
	/// Runs from OnGUI on each GUI event while this component is active; while it is null, nothing
	/// runs.
	/// </summary>
	protected				OnGUICallback		m_CallbackProc;
	private TouchScreenKeyboardType				m_InputType;
	private string				m_TextPlaceHolder = string.Empty;

	//------------------------------------------------------------
	void Awake()
	{
		m_TextFieldRect.x = -1;
		m_TextFieldRect.y = -1;
		m_TextFieldRect.width = -1;
		m_TextFieldRect.height = -1;
		m_InputType = TouchScreenKeyboardType.Default;
	}

	public void SetOnGUICallback( OnGUICallback proc )
	{
		m_CallbackProc = proc;
	}

	void OnGUI()
	{
		if( m_CallbackProc != null )
		{
			m_CallbackProc();
		}
	}
	// 入力が完了してるかのチェック
	public bool IsClose()
	{
		// Reports closed when no keyboard has been opened yet, or when the opened one is no longer
		// shown.
		if( m_keyboard != null )
		{
			if( !TouchScreenKeyboard.visible )
			{
				return true;
			}
			return false;
		}
		return true;
	}

	public void InitText( string str = "" )
	{
		m_InputText = str;
		if( m_keyboard != null )
		{
			m_keyboard.text = str;
		}
	}

	public string GetInputText( int len = 25)
	{
		if( m_InputText != null )
		{
			// Cuts the stored text to len characters, for example 30 characters with the default
			// 25 keeps the first 25. It also writes the shorter text back to an open keyboard, so
			// a later InputText call does not restore the longer text.
			if( m_InputText.Length > len )
			{
				m_InputText = m_InputText.Substring( 0, len );
				if( m_keyboard != null)
				{
					m_keyboard.text = m_InputText;
				}
			}
		}

		return m_InputText;
	}

	public void KeyBoardOpen( bool pass = false )
	{
		// Autocorrection, multiline and alert are off, and pass sets secure (hidden) entry. The
		// keyboard starts with the stored text and the current type and placeholder.
		m_keyboard = TouchScreenKeyboard.Open( m_InputText, m_InputType, false, false, pass, false, m_TextPlaceHolder );
	}

	// 入力中の処理
	public string InputText( int type, int len = 25, bool flg = false )
	{
		if( m_keyboard != null )
		{
			if( flg == true )
			{
				// With flg set, non-empty keyboard text that holds anything but ASCII letters and
				// digits is replaced by the last accepted text. For example, "ab1" is kept but
				// "ab-" reverts.
				if( m_keyboard.text != string.Empty &&
					Regex.IsMatch( m_keyboard.text, "^[a-zA-Z0-9]+$") == false )
				{
					m_keyboard.text = m_InputText;
				}
			}
			m_InputText = m_keyboard.text;
		}
		return m_InputText;
	}

	public void SetKeyboardType( TouchScreenKeyboardType type )
	{
		m_InputType = type;
	}

	public void SetTextPlaceHolder( string str )
	{
		m_TextPlaceHolder = str;
	}
}
