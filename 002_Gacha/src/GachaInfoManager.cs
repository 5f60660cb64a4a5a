using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// ガチャ情報管理.
/// Holds the gacha list from get/gasha/list/data (ParseGachaList), the gacha being played (id and
/// play count, kept by id so it survives a re-read of the list), the prizes of the last draw from
/// play/gasha or get/gasha/tutorial (ParseGachaData) and the copy of them that the draw show walks
/// through. Values come from the server as strings or numbers; both are accepted.
/// </summary>
public class GachaInfoManager
{
	/// <summary>
	/// ガチャの種類
	/// </summary>
	public enum TYPE
	{
		RARE = 0,		//	通常（単発）
		EVENT,			//	イベント
		TICKET,			//	チケット
		CONTINUOUS,		//	連続
	}

	/// <summary>
	/// ガチャ1件の情報
	/// </summary>
	public class Info
	{
		public int			id				= -1;
		public TYPE			type			= TYPE.RARE;
		public int			cost			= 0;			//	1回の消費（ジュエル or チケット）
		public bool			is_ticket		= false;		//	チケットで引く
		public bool			is_play			= false;		//	今引ける
		public bool			is_detail		= false;		//	詳細ページがある
		public long			start			= -1;			//	開始（-1:無期限）
		public long			end				= -1;			//	終了（-1:無期限）
		public List<string>	banner_id		= new List<string>();
		public string		fix_image		= "-1";			//	固定絵（"-1":なし）
		public string		button_id		= "-1";
		public Vector2		button_size		= new Vector2( 400, 120 );
		public float		image_height	= 450;
		public float		margin			= 0;
		public List<BonusItem>	bonus_item	= new List<BonusItem>();	//	次に引いた時のおまけ
		public DetailInfo	detail_info		= null;

		public Info()
		{
		}

		/// <summary>
		/// 指定回数のボタン（詳細ページ）. Null when there is no detail or no button for that count.
		/// </summary>
		private ButtonInfo GetButton( int playcount )
		{
			if( playcount == -1 || detail_info == null || detail_info.button == null )
			{
				return null;
			}
			foreach( ButtonInfo button in detail_info.button )
			{
				if( button != null && button.playCount == playcount )
				{
					return button;
				}
			}
			return null;
		}

		/// <summary>
		/// 消費数. -1 means the gacha's own count; a count of a detail-page button costs what that
		/// button says.
		/// </summary>
		public int GetGachaCost( int playcount )
		{
			ButtonInfo button = GetButton( playcount );
			if( button != null )
			{
				return button.consumeCube;
			}
			return cost;
		}

		/// <summary>
		/// その回数で引けるか
		/// </summary>
		public bool GetGachaPlayFlg( int playcount )
		{
			if( !is_play )
			{
				return false;
			}
			ButtonInfo button = GetButton( playcount );
			if( button != null )
			{
				return button.isPlay;
			}
			return true;
		}

		/// <summary>
		/// 「もう一回」を出せるか（同じ回数でもう一度引けるか）
		/// </summary>
		public bool GetGachaOneMoreEnable( int playcount )
		{
			if( id == -1 )
			{
				return false;
			}
			return GetGachaPlayFlg( playcount );
		}
	}

	/// <summary>
	/// おまけ
	/// </summary>
	public class BonusItem
	{
		public string				id			= "-1";
		public string				name		= string.Empty;
		public string				num			= "0";
		public string				rarity		= "1";
		public GameDefine.ItemType	item_type	= GameDefine.ItemType.OTHER;
		public string				subject		= string.Empty;		//	おまけの見出し
		public int					bonus_count	= 0;				//	何回目で貰えるか

		public BonusItem()
		{
		}
	}

	/// <summary>
	/// 詳細ページの情報
	/// </summary>
	public class DetailInfo
	{
		/// <summary>
		/// The role of a button is its place in the list.
		/// </summary>
		public enum ButtonType
		{
			GACHA_SINGLE = 0,
			GACHA_MULTI,
			RESET,
			OMAKE,
		}

		//	並びが足りない時の既定（1行に並べる数）
		private const int LAYOUT_DEFAULT = 4;
		private const int LAYOUT_ROW_MAX = 64;

		public List<ButtonInfo>	button			= new List<ButtonInfo>();
		public int				gachaCount		= 0;		//	引いた回数
		public string			gachaCountText	= string.Empty;	//	回数表示（空 or "-1":表示なし）
		public int[]			listIconLayout	= null;		//	一覧の各行に並べる数

		public DetailInfo()
		{
		}

		/// <summary>
		/// GashaDetailData を読む. Null gives null.
		/// </summary>
		public static DetailInfo ParseJson( JsonData json )
		{
			if( json == null || json.GetJsonType() == JsonType.None )
			{
				return null;
			}

			DetailInfo detail = new DetailInfo();
			detail.gachaCount		= ParseInt( json.GetField( "gasha_count" ), 0 );
			detail.gachaCountText	= ParseString( json.GetField( "gasha_count_text" ), string.Empty );

			List<int> layout = new List<int>();
			JsonData layoutJson = json.GetField( "list_icon_layout" );
			if( layoutJson != null && layoutJson.IsArray )
			{
				for( int i = 0; i < layoutJson.Count; i++ )
				{
					int perRow = ParseInt( layoutJson[i], LAYOUT_DEFAULT );
					layout.Add( perRow > 0 ? perRow : LAYOUT_DEFAULT );
				}
			}
			// The list is laid out row by row through this table, so it is padded with its last
			// value: a short table never runs out.
			int last = ( layout.Count > 0 ) ? layout[layout.Count - 1] : LAYOUT_DEFAULT;
			while( layout.Count < LAYOUT_ROW_MAX )
			{
				layout.Add( last );
			}
			detail.listIconLayout = layout.ToArray();

			JsonData buttonJson = json.GetField( "ButtonData" );
			if( buttonJson != null && buttonJson.IsArray )
			{
				for( int i = 0; i < buttonJson.Count; i++ )
				{
					detail.button.Add( ButtonInfo.ParseJson( buttonJson[i] ) );
				}
			}
			return detail;
		}
	}

	/// <summary>
	/// 詳細ページのボタン
	/// </summary>
	public class ButtonInfo
	{
		public string	imgName		= "-1";
		public Vector2	size		= new Vector2( 280, 110 );
		public int		consumeCube	= 0;		//	消費ジュエル
		public int		playCount	= -1;		//	引く数
		public bool		isPlay		= false;

		public ButtonInfo()
		{
		}

		public static ButtonInfo ParseJson( JsonData json )
		{
			ButtonInfo info = new ButtonInfo();
			if( json == null )
			{
				return info;
			}
			info.imgName		= ParseString( json.GetField( "image_id" ), info.imgName );
			info.size.x			= ParseFloat( json.GetField( "width" ), info.size.x );
			info.size.y			= ParseFloat( json.GetField( "height" ), info.size.y );
			info.consumeCube	= ParseInt( json.GetField( "consume_jewel" ), 0 );
			info.playCount		= ParseInt( json.GetField( "gasha_count" ), -1 );
			info.isPlay			= ParseBool( json.GetField( "play_flg" ), false );
			return info;
		}
	}

	/// <summary>
	/// 当選品
	/// </summary>
	public class Prize
	{
		public int	id					= -1;
		public int	type				= (int)GameDefine.ItemType.ROBO;
		public int	level				= 1;
		public int	total_exp			= 0;
		public int	skill_level			= 1;
		public int	custom_chip_slot	= 0;
		public bool	is_new				= false;	//	初めて手に入れた
		public bool	to_gift				= false;	//	所持数オーバーでプレゼントボックスへ

		public Prize()
		{
		}
	}

	private static GachaInfoManager s_Instance = null;

	public static GachaInfoManager instance
	{
		get
		{
			if( s_Instance == null )
			{
				s_Instance = new GachaInfoManager();
			}
			return s_Instance;
		}
	}

	private List<Info>	m_InfoList		= new List<Info>();
	private List<Prize>	m_PrizeList		= new List<Prize>();
	private List<Prize>	m_ShowPrizeList	= new List<Prize>();

	private int			m_CurrentId			= -1;
	private int			m_CurrentPlayCount	= -1;
	private int			m_CurrentShowPrize	= 0;
	private int			m_TutorialEndGachaId = -1;

	//---------------------------------------------------------------------------------------
	//	一覧

	public void Clear()
	{
		m_InfoList.Clear();
		PrizeClear();
		m_ShowPrizeList.Clear();
		CurrentReset();
		m_TutorialEndGachaId = -1;
	}

	public void AddInfo( Info info )
	{
		if( info != null )
		{
			m_InfoList.Add( info );
		}
	}

	public int InfoLength()
	{
		return m_InfoList.Count;
	}

	/// <summary>
	/// 並び順で取得. Out of range gives an empty Info whose id is -1 (the callers' "no gacha").
	/// </summary>
	public Info GetInfo( int index )
	{
		if( index < 0 || index >= m_InfoList.Count )
		{
			return new Info();
		}
		return m_InfoList[index];
	}

	/// <summary>
	/// ガチャIDで取得. Unknown ids give an empty Info whose id is -1.
	/// </summary>
	public Info GetInfoFromID( int id )
	{
		foreach( Info info in m_InfoList )
		{
			if( info.id == id )
			{
				return info;
			}
		}
		return new Info();
	}

	/// <summary>
	/// チュートリアル終了時に引かせるガチャのID（-1:なし）
	/// </summary>
	public int GetTutorialEndGachaID()
	{
		return m_TutorialEndGachaId;
	}

	//---------------------------------------------------------------------------------------
	//	選択中

	public void SetCurrentInfo( int id )
	{
		SetCurrentInfo( id, -1 );
	}

	public void SetCurrentInfo( int id, int playcount )
	{
		m_CurrentId			= id;
		m_CurrentPlayCount	= playcount;
	}

	public void CurrentReset()
	{
		m_CurrentId			= -1;
		m_CurrentPlayCount	= -1;
	}

	public Info GetCurrentInfo()
	{
		return GetInfoFromID( m_CurrentId );
	}

	public int GetCurrentPlayCount()
	{
		return m_CurrentPlayCount;
	}

	//---------------------------------------------------------------------------------------
	//	当選品

	public void PrizeClear()
	{
		m_PrizeList.Clear();
	}

	public int PrizeLength()
	{
		return m_PrizeList.Count;
	}

	public Prize GetPrize( int index )
	{
		if( index < 0 || index >= m_PrizeList.Count )
		{
			return null;
		}
		return m_PrizeList[index];
	}

	/// <summary>
	/// 演出用に当選品を写す
	/// </summary>
	public void CopyPrizeToShowPrize()
	{
		m_ShowPrizeList = new List<Prize>( m_PrizeList );
		m_CurrentShowPrize = 0;
	}

	public int ShowPrizeLength()
	{
		return m_ShowPrizeList.Count;
	}

	public void SetCurrentShowPrizeIndex( int index )
	{
		m_CurrentShowPrize = index;
	}

	public Prize GetCurrentShowPrize()
	{
		if( m_CurrentShowPrize < 0 || m_CurrentShowPrize >= m_ShowPrizeList.Count )
		{
			return null;
		}
		return m_ShowPrizeList[m_CurrentShowPrize];
	}

	/// <summary>
	/// 演出中の当選品のレアリティ（ロボットのレアリティ. 不明なら1）
	/// </summary>
	public int GetShowCurrentPrizeRarity()
	{
		Prize prize = GetCurrentShowPrize();
		if( prize == null )
		{
			return 1;
		}
		M_robot robot = RobotTable.Get( prize.id );
		int rarity;
		if( robot == null || !int.TryParse( robot.rarity, out rarity ) )
		{
			return 1;
		}
		return rarity;
	}

	//---------------------------------------------------------------------------------------
	//	解析

	/// <summary>
	/// get/gasha/list/data の答え（GashaDataList）を読む. False when the list is missing.
	/// </summary>
	public bool ParseGachaList( JsonData json )
	{
		return ParseGachaList( json, true );
	}

	/// <summary>
	/// 一覧を読む. With is_list_required false (the play/gasha answer) a missing list keeps the
	/// current one and counts as success. The list replaces the old one; the current gacha is kept
	/// by id.
	/// </summary>
	public bool ParseGachaList( JsonData json, bool is_list_required )
	{
		if( json == null )
		{
			return !is_list_required;
		}

		JsonData list = json.GetField( "GashaDataList" );
		if( list == null || !list.IsArray )
		{
			return !is_list_required;
		}

		List<Info> infoList = new List<Info>();
		for( int i = 0; i < list.Count; i++ )
		{
			Info info = ParseInfo( list[i] );
			if( info != null )
			{
				infoList.Add( info );
			}
		}
		m_InfoList = infoList;

		m_TutorialEndGachaId = -1;
		JsonData tutorial = json.GetField( "TutorialGashaData" );
		if( tutorial != null )
		{
			m_TutorialEndGachaId = ParseInt( tutorial.GetField( "gasha_id" ), -1 );
		}
		if( m_TutorialEndGachaId == -1 && m_InfoList.Count > 0 )
		{
			// The tutorial list holds just the tutorial-end gacha.
			m_TutorialEndGachaId = m_InfoList[0].id;
		}
		return true;
	}

	private static Info ParseInfo( JsonData json )
	{
		if( json == null || json.GetJsonType() == JsonType.None )
		{
			return null;
		}

		Info info = new Info();
		info.id = ParseInt( json.GetField( "gasha_id" ), -1 );
		if( info.id == -1 )
		{
			return null;
		}

		string payment = ParseString( json.GetField( "payment_type" ), "jewel" );
		info.is_ticket = ( payment == "item" );
		if( info.is_ticket )
		{
			info.cost = ParseInt( json.GetField( "consume_item_quantity" ), 0 );
		}
		else
		{
			info.cost = ParseInt( json.GetField( "consume_jewel" ), 0 );
		}

		int normalCount		= ParseInt( json.GetField( "normal_gasha_count" ), 1 );
		int specialCount	= ParseInt( json.GetField( "special_gasha_count" ), 0 );
		int drawCount		= normalCount + specialCount;

		string type = ParseString( json.GetField( "type" ), "normal" );
		switch( type )
		{
			case "event":		info.type = TYPE.EVENT;			break;
			case "ticket":		info.type = TYPE.TICKET;		break;
			case "continuous":	info.type = TYPE.CONTINUOUS;	break;
			case "rare":		info.type = TYPE.RARE;			break;
			default:
				info.type = ( drawCount > 1 ) ? TYPE.CONTINUOUS : TYPE.RARE;
				break;
		}
		if( info.is_ticket && info.type == TYPE.RARE )
		{
			info.type = TYPE.TICKET;
		}

		info.is_play	= ParseBool( json.GetField( "play_flg" ), false );
		info.is_detail	= ParseBool( json.GetField( "is_detail" ), false );
		info.start		= ParseLong( json.GetField( "start_time" ), -1 );
		info.end		= ParseLong( json.GetField( "end_time" ), -1 );

		JsonData banner = json.GetField( "banner_image_id" );
		for( int i = 0; i < banner.Count; i++ )
		{
			string name = ParseString( banner[i], string.Empty );
			if( name != string.Empty && name != "-1" )
			{
				info.banner_id.Add( name );
			}
		}

		info.fix_image		= ParseString( json.GetField( "fix_image_id" ), "-1" );
		if( info.fix_image == string.Empty )
		{
			info.fix_image = "-1";
		}
		info.button_id		= ParseString( json.GetField( "button_image_id" ), "-1" );
		info.button_size.x	= ParseFloat( json.GetField( "button_width" ), info.button_size.x );
		info.button_size.y	= ParseFloat( json.GetField( "button_height" ), info.button_size.y );
		info.image_height	= ParseFloat( json.GetField( "image_size" ), info.image_height );
		info.margin			= ParseFloat( json.GetField( "padding_size" ), info.margin );

		ParseJsonNowBonusItem( json, info );

		return info;
	}

	/// <summary>
	/// play/gasha・get/gasha/tutorial の答え（RobotRewardData）を当選品にする. False when the
	/// answer holds no prize; is_new and to_gift (went to the present box) come with each prize.
	/// </summary>
	public bool ParseGachaData( JsonData json )
	{
		PrizeClear();
		if( json == null )
		{
			return false;
		}

		JsonData list = json.GetField( "RobotRewardData" );
		if( list == null || !list.IsArray || list.Count == 0 )
		{
			return false;
		}

		for( int i = 0; i < list.Count; i++ )
		{
			JsonData data = list[i];
			Prize prize = new Prize();
			prize.id				= ParseInt( data.GetField( "robot_id" ), -1 );
			prize.type				= ParseInt( data.GetField( "type" ), (int)GameDefine.ItemType.ROBO );
			prize.level				= ParseInt( data.GetField( "level" ), 1 );
			prize.total_exp			= ParseInt( data.GetField( "total_exp" ), 0 );
			prize.skill_level		= ParseInt( data.GetField( "skill_level" ), 1 );
			prize.custom_chip_slot	= ParseInt( data.GetField( "custom_tip_slot" ), 0 );
			if( prize.id == -1 )
			{
				continue;
			}

			prize.is_new			= ParseBool( data.GetField( "is_new" ), false );
			prize.to_gift			= ParseBool( data.GetField( "to_gift" ), false );
			m_PrizeList.Add( prize );
		}

		return m_PrizeList.Count > 0;
	}

	/// <summary>
	/// 次に引いた時のおまけ（GashaNowSpecialRewardData）を info に入れる. When the answer has no
	/// such field the bonus items are left as they were.
	/// </summary>
	public static void ParseJsonNowBonusItem( JsonData json, Info info )
	{
		if( json == null || info == null )
		{
			return;
		}
		JsonData list = json.GetField( "GashaNowSpecialRewardData" );
		if( list == null || !list.IsArray )
		{
			return;
		}
		List<BonusItem> items = new List<BonusItem>();
		for( int i = 0; i < list.Count; i++ )
		{
			BonusItem item = new BonusItem();
			ParseJsonBonusItem( list[i], item );
			items.Add( item );
		}
		info.bonus_item = items;
	}

	/// <summary>
	/// おまけ1件を読む
	/// </summary>
	public static void ParseJsonBonusItem( JsonData json, BonusItem item )
	{
		if( json == null || item == null )
		{
			return;
		}
		item.id				= ParseString( json.GetField( "item_id" ), item.id );
		item.name			= ParseString( json.GetField( "item_name" ), item.name );
		item.num			= ParseString( json.GetField( "item_num" ), item.num );
		item.rarity			= ParseString( json.GetField( "item_rarity" ), item.rarity );
		item.item_type		= (GameDefine.ItemType)ParseInt( json.GetField( "item_type" ), (int)item.item_type );
		item.subject		= ParseString( json.GetField( "subject" ), item.subject );
		item.bonus_count	= ParseInt( json.GetField( "bonus_count" ), item.bonus_count );
	}

	//---------------------------------------------------------------------------------------
	//	値の読み出し（文字列でも数値でも受ける）

	private static string ParseString( JsonData json, string def )
	{
		if( json == null || json.GetJsonType() == JsonType.None )
		{
			return def;
		}
		string s = json.ToString();
		return ( s == null ) ? def : s;
	}

	private static int ParseInt( JsonData json, int def )
	{
		string s = ParseString( json, null );
		int value;
		if( s != null && int.TryParse( s, out value ) )
		{
			return value;
		}
		return def;
	}

	private static long ParseLong( JsonData json, long def )
	{
		string s = ParseString( json, null );
		long value;
		if( s != null && long.TryParse( s, out value ) )
		{
			return value;
		}
		return def;
	}

	private static float ParseFloat( JsonData json, float def )
	{
		string s = ParseString( json, null );
		float value;
		if( s != null && float.TryParse( s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value ) )
		{
			return value;
		}
		return def;
	}

	private static bool ParseBool( JsonData json, bool def )
	{
		string s = ParseString( json, null );
		if( s == null )
		{
			return def;
		}
		s = s.ToLower();
		if( s == "true" || s == "1" )	return true;
		if( s == "false" || s == "0" )	return false;
		return def;
	}
}
