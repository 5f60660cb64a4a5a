using System;
using UnityEngine;

namespace MenuCommon{
	/// <summary>
	/// バナー1枚.
	/// Holds a banner image name and its jump target as the server sends them (banner_image_id,
	/// jump_to). Load fetches the texture; SetupImage makes the plane that shows it. The jump target
	/// is "openurl:URL" (browser), "webview:URL" (in-game web view, with the same name= parameters the
	/// home banners fill) or a menu path such as "mission/event", "gasha" or "shop/nanocube";
	/// "-1" or empty means the banner does not jump.
	/// </summary>
	public class BannerObject {

		public enum TOUCH_EVENT {
			GO_STATE,		//	メニュー遷移
			OPEN_URL,		//	ブラウザ
			OPEN_WEBVIEW,	//	ウェブビュー
		}

		private const string PREFIX_OPENURL = "openurl:";
		private const string PREFIX_WEBVIEW = "webview:";

		public string		imageName	= string.Empty;
		public string		nextState	= "-1";
		public Texture		tex			= null;
		public GameObject	image		= null;
		public bool			isLoaded	= false;
		public bool			error		= false;

		public BannerObject()
		{
		}

		public BannerObject( string image_name, string next_state )
		{
			imageName = image_name;
			nextState = ( next_state == null ) ? "-1" : next_state;
		}

		/// <summary>
		/// 画像の読み込み開始. isLoaded turns true when the load ends, error when it failed.
		/// </summary>
		public void Load()
		{
			isLoaded	= false;
			error		= false;
			AssetBundleManager.LoadResource( imageName, delegate( UnityEngine.Object res )
			{
				if( res == null )
				{
					error = true;
				}
				else
				{
					tex = res as Texture;
				}
				isLoaded = true;
			}, AssetBundleManager.TYPE.AD_HOC );
		}

		/// <summary>
		/// 表示用の板を作る（width x height）. A banner whose texture is not loaded shows the
		/// default texture.
		/// </summary>
		public void SetupImage( int width, int height )
		{
			if( image == null )
			{
				image = MenuSceneBase.InstantiateMenuPlane();
				image.name = "Banner_" + imageName;
			}
			MenuPlane plane = image.GetComponent<MenuPlane>();
			if( plane != null )
			{
				if( tex != null )
				{
					plane.SetTexture( tex );
				}
				plane.SetSize( width, height );
			}
		}

		/// <summary>
		/// 遷移先があるか
		/// </summary>
		public bool IsJump()
		{
			return !( nextState == null || nextState == string.Empty || nextState == "-1" );
		}

		public static TOUCH_EVENT GetTouchEvent( string next_state )
		{
			string param = Unescape( next_state );
			if( param.IndexOf( PREFIX_OPENURL ) != -1 )	return TOUCH_EVENT.OPEN_URL;
			if( param.IndexOf( PREFIX_WEBVIEW ) != -1 )	return TOUCH_EVENT.OPEN_WEBVIEW;
			return TOUCH_EVENT.GO_STATE;
		}

		/// <summary>
		/// 飛び先URL（URLでなければ空）. Web view links get their name= parameters filled.
		/// </summary>
		public static string GetURL( string next_state )
		{
			string param = Unescape( next_state );
			if( param.IndexOf( PREFIX_OPENURL ) != -1 )
			{
				return param.Replace( PREFIX_OPENURL, string.Empty );
			}
			if( param.IndexOf( PREFIX_WEBVIEW ) != -1 )
			{
				string url = param.Replace( PREFIX_WEBVIEW, string.Empty );
				url = ReplaceURLParam( url, "platform", ConnectDefine.PLATFORM );
				url = ReplaceURLParam( url, "uuid", PlayerPrefs.GetString( "uuid" ) );
				url = ReplaceURLParam( url, "os_info", SystemInfo.operatingSystem );
				url = ReplaceURLParam( url, "model", SystemInfo.deviceModel );
				url = ReplaceURLParam( url, "timestamp", GameTimer.GetNowTimeLocal().ToString() );
				return url;
			}
			return string.Empty;
		}

		/// <summary>
		/// 飛び先のメニュー（なければ None）. The first path segment picks the menu; "mission/event"
		/// and "event" open the event page, "shop/nanocube" the crystal shop (back goes to the shop
		/// menu).
		/// </summary>
		public static MenuSceneMain.MenuState GetState( string next_state, MenuSceneMain scene )
		{
			string param = Unescape( next_state );
			if( param == string.Empty || param == "-1" )
			{
				return MenuSceneMain.MenuState.None;
			}
			string[] array = param.Split( '/' );
			string key = array[0];
			string option = ( array.Length > 1 ) ? array[1] : string.Empty;

			switch( key )
			{
			case "mission":
				if( option == "event" && scene != null )
				{
					scene.SetGiveStateParam( "starting_page", "event" );
				}
				return MenuSceneMain.MenuState.Mission;

			case "gacha":
				key = "gasha";
				break;

			case "shop":
				if( option == "nanocube" )
				{
					key = "nanocube";
				}
				break;
			}

			if( key == "nanocube" && scene != null )
			{
				scene.SetBackState( MenuSceneMain.MenuState.ShopMenu );
			}
			return MenuSceneMain.GetWebviewNextState( key, scene );
		}

		private static string Unescape( string next_state )
		{
			if( next_state == null )
			{
				return string.Empty;
			}
			return next_state.Replace( "\\/", "/" );
		}

		private static string ReplaceURLParam( string url, string param, string str )
		{
			string text = param + "=";
			if( url.IndexOf( text ) != -1 )
			{
				url = url.Replace( text, text + Uri.EscapeDataString( str ) );
			}
			return url;
		}
	}
}
