/*
 * Keeps the battle root object and its children alive across the stage scene load, and runs a
 * coroutine that downloads the shared resources and the stage bundle, loads the stage scene, reads
 * its stage data and then loads the map bundle. IsLoaded is set true both on success and on every
 * error path, so anything waiting on it is released, and IsLoadError tells the two apart.
 * OnBattleEnd tears everything down, but only once IsLoaded is true. Instance finds the object
 * lazily by searching the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleRoot : MonoBehaviour
{
	protected static BattleRoot instance;
	public static BattleRoot Instance
	{
		get
		{
			// Looks the object up only on first use; if none exists it just logs, so Instance can
			// return null and callers must check.
			if( instance == null )
			{
				instance = (BattleRoot)FindObjectOfType(typeof(BattleRoot));
				if( instance == null )
				{
					Debug.Log("No Instance");
				}
			}
			return instance;
		}
	}

	//------------------------------------------------------------------------------
	void Awake()
	{
		QualitySettings.blendWeights = BlendWeights.OneBone;
	}
	//------------------------------------------------------------------------------
	//Startを呼ぶのはヒエラルキーに表示されている時のみ
	void Start ()
	{
		// A root that has already loaded skips setup entirely.
		if ( !IsLoaded )
		{
			// チュートリアル管理オブジェクト追加(戦闘専用)
			if (( MenuTutorialManager.IsTutorialNow() && MissionTableBase.GetMissionStatus( BattleSetting.instance.m_MissionId ) != MissionTableBase.STATUS.CLEAR ) || BattleManager.StageId == 0 ) 
			{
				// Added during an uncleared tutorial mission or on stage 0; parenting it here puts
				// it in the child list built below.
				GameObject obj = Instantiate( Resources.Load( "prefab/Battle/InScene/Menu/BattleTutorial" ) ) as GameObject;
				obj.transform.parent = transform;
			}

			//インゲームシーン上で生成していたオブジェクトを消えなくする
			DontDestroyOnLoad(gameObject);
			//このオブジェクトの子オブジェクト全て消えなくする
			for(int i = 0; i < transform.childCount; ++i)
			{
				// Each child is recorded so OnBattleEnd can destroy it even after it has been
				// reparented or moved.
				GameObject child = transform.GetChild(i).gameObject;
				DontDestroyOnLoad(child);
				m_childList.Add(child);
			}
			if( BattleManager.IsPVP )
			{
				
			}
			else
			{
				// Cleared before the coroutine starts because every later error is merged in with
				// |=.
				IsLoadError = false;

				StartDownloadStageScene();
			}
		}
		else
		{
		}
	}

	IEnumerator DownloadStageScene()
	{
		AssetBundleManager.ReStart();
		while( !AssetBundleManager.IsReady() )
		{
			yield return null;
			if( AssetBundleManager.IsInitError() )
			{
				// Both flags are set so code waiting on IsLoaded stops waiting and sees the
				// failure.
				IsLoadError = true;
				IsLoaded = true;
				yield break;
			}
		}
		SingletonMonoBehaviour< AssetBundleManager >.Instance.StartResidentResourceDownload();
		while( SingletonMonoBehaviour< AssetBundleManager >.Instance.ResidentResourceDownloadProgress < 1.0f )
		{
			yield return null;
		}

		IsLoadError |= SingletonMonoBehaviour< AssetBundleManager >.Instance.isResidentResourceDownloadError;
		// With LoadLocalScene set, the stage bundle download is skipped.
		if( !LoadLocalScene )
		{
			bool downloadEnd = false;
			SingletonMonoBehaviour<AssetBundleManager>.Instance.Load( BattleManager.GetStageNameString(), ( UnityEngine.AssetBundle bundle ) => {
				downloadEnd = true;
				// The callback ends the wait whether or not it succeeded; a null bundle counts as
				// a failure.
				IsLoadError |= bundle == null;
			}, 0, AssetBundleManager.TYPE.BATTLE );
			
			while( !downloadEnd )
			{
				yield return null;
			}
		}
		// 読み込み失敗時はスキップ
		if( IsLoadError )
		{
			IsLoaded = true;
			yield break;
		}

		Application.LoadLevel(BattleManager.GetStageNameString());

		GameObject MapRoot = null;
		// Polled each frame until the new scene's MapRoot-tagged object exists.
		while( MapRoot == null )
		{
			yield return null;
			MapRoot = GameObject.FindGameObjectWithTag("MapRoot");
		}

		TextAsset xml = MapRoot.GetComponent<StageDataXml>().Xml;
		// Must run before the block below, which takes the map bundle name from the stage info it
		// fills.
		StageCreater.ReadStageData( xml, BattleManager.IsPVPSystem );

		{
			bool downloadEnd = false;
			// BundleLoad
			// マップのステージ名
			string mapName = StageCreater.GetStageBaseInfo().mapName;
			
			SingletonMonoBehaviour<AssetBundleManager>.Instance.Load( mapName, ( UnityEngine.AssetBundle bundle ) => {
				downloadEnd = true;
				// A failure here still ends with IsLoaded true, so callers must check IsLoadError
				// as well.
				IsLoadError |= bundle == null;
			}, 0, AssetBundleManager.TYPE.BATTLE );
			
			while( !downloadEnd )
			{
				yield return null;
			}
		}

		yield return null;
		IsLoaded = true;
		yield break;
	}

	public void StartDownloadStageScene()
	{
		StartCoroutine( DownloadStageScene() );
	}

	void OnBattleEnd()
	{
		Debug.Log("OnBattleEnd.");

		// If loading never finished, nothing is torn down and only an error is logged.
		if ( IsLoaded )
		{
			//非アクティブにして戦闘が終了しているように見せる。(別フレーム削除有効化のため)
			for(int i = 0; i < transform.childCount; ++i)
			{
				GameObject child = transform.GetChild(i).gameObject;
				// Children are hidden right away because Destroy takes effect later in the frame.
				child.SetActive(false);
			}
			//登録した子アクティブを削除
			foreach ( GameObject child in m_childList )
			{
				// Skips entries that Unity has already destroyed.
				if ( child )
				{
					Destroy(child);
				}
			}

			AssetBundleManager.UnLoadBattleAssetBundle();

			//ここでBattleRootを削除。次フレームでBattleRootを使用した場合再度生成される
			Destroy( gameObject );

			//ここでPVP検索マネージャーを削除
			SingletonMonoBehaviour<PVPNetworkManager>.DestroyInstance();

			IsLoaded = false;
			Debug.Log("Destroy BattleRoot Complete.");
		}
		else
		{
			Debug.LogError( "BattleRoot End Failed." );
		}
	}
	
	public bool IsLoaded;
	public bool IsLoadError;

	// Textureの制限数
	static public int battleTextureLimit;

	// 戦闘突入時にプレハブに配置していたオブジェクトが削除されてしまったので、BattleRootからアクセスできるように設定追加
	private List<GameObject> m_childList = new List<GameObject>();

	static public bool LoadLocalScene = false;
}
