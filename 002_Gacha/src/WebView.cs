using System;
using UnityEngine;

/// <summary>
/// In-app web page (terms, help, notices) in a screen rectangle given in 640 x 1136 layout pixels
/// from the top left. There is no native browser in this build: the view keeps its URL, rectangle
/// and visibility, which the host can show, and passes messages to the callback.
/// </summary>
public class WebView : MonoBehaviour {
	private Action<string>	m_Callback = null;
	private Rect			m_Rect;
	private string			m_Url = string.Empty;
	private bool			m_IsLocal = false;
	private bool			m_IsVisible = false;

	public static WebView CreateWebViewObject(Rect rect, Action<string> callback) {
		GameObject obj = new GameObject("WebViewObject");
		WebView view = obj.AddComponent<WebView>();
		view.m_Rect = rect;
		view.m_Callback = callback;
		return view;
	}

	public static WebView CreateWebViewObject(float x, float y, float width, float height, Action<string> callback) {
		return CreateWebViewObject(new Rect(x, y, width, height), callback);
	}

	public void SetUrl(string url) {
		m_Url = url;
		m_IsLocal = false;
	}

	// アプリ内のページ
	public void SetLocalUrl(string url) {
		m_Url = url;
		m_IsLocal = true;
	}

	public string GetUrl() {
		return m_Url;
	}

	public bool IsLocalUrl() {
		return m_IsLocal;
	}

	public Rect GetRect() {
		return m_Rect;
	}

	public void OpenView() {
		m_IsVisible = true;
	}

	public void CloseView() {
		m_IsVisible = false;
	}

	public bool IsVisible() {
		return m_IsVisible;
	}

	/// <summary>
	/// A message from the page (e.g. a link the page asks the app to follow).
	/// </summary>
	public void CallFromPage(string message) {
		if (m_Callback != null) {
			m_Callback(message);
		}
	}

	public void RemoveObject() {
		m_IsVisible = false;
		Destroy(gameObject);
	}
}
