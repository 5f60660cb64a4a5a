using System;
using UnityEngine;

/// <summary>
/// In-app web page (terms, help, notices) in a screen rectangle given in 640 x 1136 layout pixels
/// from the top left. There is no native browser in this build: the view is an empty object and
/// shows nothing.
/// </summary>
public class WebView : MonoBehaviour {
	public static WebView CreateWebViewObject(Rect rect, Action<string> callback) {
		GameObject obj = new GameObject("WebViewObject");
		return obj.AddComponent<WebView>();
	}

	public static WebView CreateWebViewObject(float x, float y, float width, float height, Action<string> callback) {
		return CreateWebViewObject(new Rect(x, y, width, height), callback);
	}

	public void SetUrl(string url) {
	}

	// アプリ内のページ
	public void SetLocalUrl(string url) {
	}

	public void OpenView() {
	}

	public void CloseView() {
	}

	public void RemoveObject() {
		Destroy(gameObject);
	}
}
