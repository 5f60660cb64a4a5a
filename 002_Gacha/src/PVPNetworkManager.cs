using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 対戦（PvP）通信管理.
/// Matches two players over the engine's legacy networking and carries what the battle exchanges:
///  - StartMatching first tries to join a session at ServerAddress:ListenPort; when nobody is
///    there it opens the session itself (Network.InitializeServer) and waits for the other player.
///    Two instances on one machine thus pair up, the first as server.
///  - On connection each side allocates VIEW_ID_NUM view ids and sends them to the other; the
///    battle gives them to its robots and item boxes (GetMyViewID / GetOtherViewID), so an object
///    has the same id on both sides. isConnected() is true once both id lists are through and
///    until the session ends.
///  - The manager talks through its own NetworkView, which must carry the same id on both sides
///    before any RPC can pass: a scene's NetworkView (the menu scene holds the manager with it, and
///    the scene gives the view its id). A manager made at run time has no such view and logs it.
///  - StartSyncWait is a barrier: the callback runs when both sides have reached the same step.
///  - SendPVPStageId / SendPVPPlayerInfo swap the stage (the server's one is played) and the
///    parties; the other side's party goes to StageCreater.SetPVPEnemyInfo.
/// Destroying the manager (DestroyInstance) closes the session.
/// </summary>
public class PVPNetworkManager : SingletonMonoBehaviour<PVPNetworkManager>
{
	/// <summary>
	/// 同期待ちの種類
	/// </summary>
	public enum SYNC_STATE
	{
		STAGE_ID_SYNC = 0,	//	ステージIDの交換前
		START_DEMO,			//	開始デモの前
		START_MISSION,		//	戦闘開始の前
	}

	private enum MATCH_STATE
	{
		NONE = 0,
		CONNECTING,		//	既存のセッションに接続中
		SERVER,			//	セッションを開いて相手待ち
		RETRY_WAIT,		//	少し待ってやり直し
		MATCHED,		//	成立
	}

	//	接続先（同じマシンの2つのゲーム）
	public static string	ServerAddress	= "127.0.0.1";
	public static int		ListenPort		= 25000;

	//	配るビューIDの数（ロボット 0..9 とアイテムボックス 10..19）
	public const int		VIEW_ID_NUM		= 20;

	//	やり直しまでの待ち時間
	private const float		RETRY_WAIT_SEC	= 0.5f;

	public bool				DebugGUI				= false;	//	no debug label is drawn
	public bool				RecieveOtherPlayerInfo	= false;
	public bool				RecieveOtherStageId		= false;

	private NetworkView		m_View;
	private static NetworkViewID	s_SceneViewID	= NetworkViewID.unassigned;
	private MATCH_STATE		m_MatchState	= MATCH_STATE.NONE;
	private float			m_RetryTimer	= 0.0f;

	private bool			m_IsSession		= false;	//	相手とつながっている
	private bool			m_IsReceiveViewID = false;	//	相手のビューIDを受け取った
	private List<NetworkViewID> m_MyViewIDs		= new List<NetworkViewID>();
	private List<NetworkViewID> m_OtherViewIDs	= new List<NetworkViewID>();
	private NetworkViewID[]	m_OtherViewIDWork	= new NetworkViewID[VIEW_ID_NUM];

	//	同期待ち
	private Dictionary<SYNC_STATE, Action>	m_SyncWait		= new Dictionary<SYNC_STATE, Action>();
	private List<SYNC_STATE>				m_SyncOtherReady = new List<SYNC_STATE>();

	protected override void Init()
	{
		DontDestroyOnLoad( gameObject );

		m_View = GetComponent<NetworkView>();
		if( m_View == null )
		{
			m_View = gameObject.AddComponent<NetworkView>();
		}
		//	the menu scene's manager gives its view id; one made again after DestroyInstance (a second search in the
		//	same scene) takes that id, as the scene's object would have it
		if( m_View.viewID != NetworkViewID.unassigned )
		{
			s_SceneViewID = m_View.viewID;
		}
		else if( s_SceneViewID != NetworkViewID.unassigned )
		{
			m_View.viewID = s_SceneViewID;
		}
		if( m_View.viewID == NetworkViewID.unassigned )
		{
			Debug.LogError( "PVPNetworkManager : no scene NetworkView id; the other player cannot be reached" );
		}
		m_View.stateSynchronization = NetworkStateSynchronization.Off;
	}

	void OnDestroy()
	{
		CloseSession();
	}

	//---------------------------------------------------------------------------------------
	//	マッチング

	/// <summary>
	/// マッチング開始. The menu then polls isConnected(); goDirectBattle is not used.
	/// </summary>
	public void StartMatching( bool goDirectBattle )
	{
		CloseSession();
		ResetState();
		TryConnect();
	}

	/// <summary>
	/// 相手とつながっていて、ビューIDの交換も済んでいるか
	/// </summary>
	public bool isConnected()
	{
		if( !m_IsSession || !m_IsReceiveViewID )
		{
			return false;
		}
		return Network.isServer || Network.isClient;
	}

	public NetworkViewID GetMyViewID( int index )
	{
		if( index < 0 || index >= m_MyViewIDs.Count )
		{
			Debug.LogError( "PVPNetworkManager.GetMyViewID : invalid index " + index );
			return NetworkViewID.unassigned;
		}
		return m_MyViewIDs[index];
	}

	public NetworkViewID GetOtherViewID( int index )
	{
		if( index < 0 || index >= m_OtherViewIDs.Count )
		{
			Debug.LogError( "PVPNetworkManager.GetOtherViewID : invalid index " + index );
			return NetworkViewID.unassigned;
		}
		return m_OtherViewIDs[index];
	}

	private void ResetState()
	{
		m_MatchState			= MATCH_STATE.NONE;
		m_RetryTimer			= 0.0f;
		m_IsSession				= false;
		m_IsReceiveViewID		= false;
		m_MyViewIDs.Clear();
		m_OtherViewIDs.Clear();
		m_OtherViewIDWork		= new NetworkViewID[VIEW_ID_NUM];
		RecieveOtherPlayerInfo	= false;
		RecieveOtherStageId		= false;
		m_SyncWait.Clear();
		m_SyncOtherReady.Clear();
	}

	private void CloseSession()
	{
		if( Network.peerType != NetworkPeerType.Disconnected )
		{
			Network.Disconnect();
		}
		m_IsSession = false;
		if( m_MatchState != MATCH_STATE.NONE )
		{
			m_MatchState = MATCH_STATE.NONE;
		}
	}

	private void TryConnect()
	{
		NetworkConnectionError error = Network.Connect( ServerAddress, ListenPort );
		if( error == NetworkConnectionError.NoError )
		{
			m_MatchState = MATCH_STATE.CONNECTING;
		}
		else
		{
			OpenServer();
		}
	}

	private void OpenServer()
	{
		NetworkConnectionError error = Network.InitializeServer( 1, ListenPort, false );
		if( error == NetworkConnectionError.NoError )
		{
			m_MatchState = MATCH_STATE.SERVER;
		}
		else
		{
			// The port is taken (the other player opened it meanwhile): join it after a moment.
			m_MatchState = MATCH_STATE.RETRY_WAIT;
			m_RetryTimer = RETRY_WAIT_SEC;
		}
	}

	void Update()
	{
		if( m_MatchState == MATCH_STATE.RETRY_WAIT )
		{
			m_RetryTimer -= Time.deltaTime;
			if( m_RetryTimer <= 0.0f )
			{
				TryConnect();
			}
		}
	}

	//---------------------------------------------------------------------------------------
	//	ネットワークのメッセージ

	void OnFailedToConnect( NetworkConnectionError error )
	{
		if( m_MatchState != MATCH_STATE.CONNECTING )
		{
			return;
		}
		// Nobody holds a session yet: open one and wait.
		OpenServer();
	}

	void OnConnectedToServer()
	{
		if( m_MatchState != MATCH_STATE.CONNECTING )
		{
			return;
		}
		BeginSession();
	}

	void OnPlayerConnected( NetworkPlayer player )
	{
		if( m_MatchState != MATCH_STATE.SERVER )
		{
			return;
		}
		BeginSession();
	}

	void OnPlayerDisconnected( NetworkPlayer player )
	{
		m_IsSession = false;
	}

	void OnDisconnectedFromServer( NetworkDisconnection info )
	{
		m_IsSession = false;
	}

	/// <summary>
	/// 相手とつながった: 自分のビューIDを確保して送る
	/// </summary>
	private void BeginSession()
	{
		m_MatchState = MATCH_STATE.MATCHED;
		m_IsSession = true;

		m_MyViewIDs.Clear();
		for( int i = 0; i < VIEW_ID_NUM; i++ )
		{
			NetworkViewID id = Network.AllocateViewID();
			m_MyViewIDs.Add( id );
			m_View.RPC( "RecvViewID", RPCMode.Others, i, id );
		}
		m_View.RPC( "RecvViewIDEnd", RPCMode.Others, VIEW_ID_NUM );
	}

	//---------------------------------------------------------------------------------------
	//	同期

	/// <summary>
	/// 相手も同じ所まで来たら callback を呼ぶ
	/// </summary>
	public void StartSyncWait( SYNC_STATE state, Action callback )
	{
		m_SyncWait[state] = callback;
		if( isConnected() )
		{
			m_View.RPC( "RecvSyncReady", RPCMode.Others, (int)state );
		}
		CheckSync( state );
	}

	private void CheckSync( SYNC_STATE state )
	{
		if( !m_SyncWait.ContainsKey( state ) || !m_SyncOtherReady.Contains( state ) )
		{
			return;
		}
		Action callback = m_SyncWait[state];
		m_SyncWait.Remove( state );
		m_SyncOtherReady.Remove( state );
		if( callback != null )
		{
			callback();
		}
	}

	/// <summary>
	/// ステージIDを送る. The server's stage is the one both play, so the client takes the id it
	/// receives and the server keeps its own.
	/// </summary>
	public void SendPVPStageId( int stageId )
	{
		m_View.RPC( "RecvStageId", RPCMode.Others, stageId );
	}

	/// <summary>
	/// 自分の部隊（ロボットと陣地, StageCreater の形のJSON）を送る
	/// </summary>
	public void SendPVPPlayerInfo( string roboJson, string campJson )
	{
		m_View.RPC( "RecvPlayerInfo", RPCMode.Others, roboJson, campJson );
	}

	//---------------------------------------------------------------------------------------
	//	RPC

	[RPC]
	void RecvViewID( int index, NetworkViewID id )
	{
		if( index >= 0 && index < m_OtherViewIDWork.Length )
		{
			m_OtherViewIDWork[index] = id;
		}
	}

	[RPC]
	void RecvViewIDEnd( int count )
	{
		m_OtherViewIDs.Clear();
		for( int i = 0; i < count && i < m_OtherViewIDWork.Length; i++ )
		{
			m_OtherViewIDs.Add( m_OtherViewIDWork[i] );
		}
		m_IsReceiveViewID = true;
	}

	[RPC]
	void RecvSyncReady( int state )
	{
		SYNC_STATE sync = (SYNC_STATE)state;
		if( !m_SyncOtherReady.Contains( sync ) )
		{
			m_SyncOtherReady.Add( sync );
		}
		CheckSync( sync );
	}

	[RPC]
	void RecvStageId( int stageId )
	{
		if( Network.isClient )
		{
			BattleManager.StageId = stageId;
		}
		RecieveOtherStageId = true;
	}

	[RPC]
	void RecvPlayerInfo( string roboJson, string campJson )
	{
		List<StageCreater.PlayerRoboInfo> roboList = null;
		StageCreater.CampInfo campInfo = null;
		try
		{
			roboList = UtilityFunc.DeserializeObject<List<StageCreater.PlayerRoboInfo>>( roboJson );
			campInfo = UtilityFunc.DeserializeObject<StageCreater.CampInfo>( campJson );
		}
		catch( Exception e )
		{
			Debug.LogException( e );
		}
		if( roboList == null )
		{
			roboList = new List<StageCreater.PlayerRoboInfo>();
		}
		if( campInfo == null )
		{
			campInfo = new StageCreater.CampInfo();
		}
		StageCreater.SetPVPEnemyInfo( ref roboList, ref campInfo );
		RecieveOtherPlayerInfo = true;
	}
}
