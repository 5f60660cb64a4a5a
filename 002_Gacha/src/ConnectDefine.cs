/*
 * Holds the endpoints and build constants that requests and web views use. ConnectBase.Connect
 * appends a controller path to GetURL, and GetURLWebView builds page URLs from the same base with
 * platform, revision and timestamp. The support, trade-law and fund-settlement helpers then add
 * the escaped uuid, OS and model.
 */
using UnityEngine;
using System;

public class ConnectDefine {

	//現在使用中のURL
	public static readonly string MASTER_URL = "http://app.game-server.example/ag/";
	/// <summary>
	/// Unlike the other URLs this is writable, so the request base can change at runtime, and
	/// GetURL reads it on every call.
	/// </summary>
	public static string URL = MASTER_URL;

	//ストア
	public static readonly string STORE_URL = "https://play.google.com/store/apps/details?id=com.example.app";

	//文字列バージョン
	public static readonly string TABLE_VERSION = String.Empty;
	public static readonly string IMAGE_VERSION = String.Empty;
	public static readonly string TEXT_VERSION = String.Empty;

	// AssetBundleのURL
	public static string AssetBundleURL = String.Empty; 
	/// <summary>
	/// Built once when the class loads, from Application.dataPath plus a relative climb of two
	/// folders.
	/// </summary>
	public static readonly string ASSET_BUNDLE_LOCAL_PATH = "file://" + Application.dataPath + "/../../AssetBundles/WebPlayer/"; // editor用 Assets/AssetBundles/以下に手動で展開しておく必要あり
	public static readonly int ASSET_BUNDLE_VERSION = 0;
	// AssetBundle用List.datのファイル名
	public static string ASSET_BUNDLE_LIST_FILE = "list";
	public static readonly string PLATFORM = "android"; // プラットホーム

	//ライセンスキー
	public static readonly string LISENCE_KEY = "YOUR_LICENSE_KEY";

	//リビジョン
	public const int REVISION = 18751;

	//疎通状態
	public static readonly bool IS_CONNECT = true;

	public static string GetURL()
	{
		return URL;
	}

	public static bool HasAssetBundleURL
	{
		get{ return !string.IsNullOrEmpty( AssetBundleURL ); }
	}

	/// <summary>
	/// Only meaningful when HasAssetBundleURL is true; otherwise it yields just "Android/".
	/// </summary>
	public static string ASSET_BUNDLE_URL
	{
		get{ return AssetBundleURL + "Android/"; }
	}

	public static void SetConnectFlag(bool flag)
	{
	}

	public static string GetURLSupport()
	{
		string url = GetURLWebView("inquiry");
		url += "&uuid=" + Uri.EscapeDataString(PlayerPrefs.GetString("uuid"));
		url += "&os_info=" + Uri.EscapeDataString(SystemInfo.operatingSystem);
		url += "&model=" + Uri.EscapeDataString(SystemInfo.deviceModel);
		return(url);
	}

	public static string GetURLTradeLaw()
	{
		string url = GetURLWebView("static/tradelaw");
		url += "&uuid=" + Uri.EscapeDataString(PlayerPrefs.GetString("uuid"));
		url += "&os_info=" + Uri.EscapeDataString(SystemInfo.operatingSystem);
		url += "&model=" + Uri.EscapeDataString(SystemInfo.deviceModel);
		return(url);
	}

	public static string GetURLFundSet()
	{
		string url = GetURLWebView("static/fundsettlement");
		url += "&uuid=" + Uri.EscapeDataString(PlayerPrefs.GetString("uuid"));
		url += "&os_info=" + Uri.EscapeDataString(SystemInfo.operatingSystem);
		url += "&model=" + Uri.EscapeDataString(SystemInfo.deviceModel);
		return(url);
	}

	/// <summary>
	/// The path goes in unescaped and only the query values are escaped. GetURLWebView("inquiry")
	/// gives the base URL plus "inquiry?platform=android&amp;revision=…" followed by the local
	/// time, so callers add further values with "&amp;".
	/// </summary>
	public static string GetURLWebView(string param)
	{
		string url = GetURL();
		url += param;
		url += "?platform=" + Uri.EscapeDataString(PLATFORM);
		url += "&revision=" + Uri.EscapeDataString(REVISION.ToString());
		url += "&timestamp=" + Uri.EscapeDataString(GameTimer.GetNowTimeLocal().ToString());
		return(url);
	}
}
