/*
 * Keeps a table of sound effects and a list of BGM tracks, fills their clips from inspector lists,
 * from a batch download in load, or on demand through LoadClip, and plays them through two child
 * GameObjects that carry their own AudioSources. Clip lookup uses Sound.SE and Sound.BGM values as
 * positions in audioClipsSE and audioClipsBGM, so each enum and its table must stay in the same
 * order. Pilot voices are fetched per pilot id into two dictionaries, where a null value marks a
 * download still in flight. BGM volume is a track level multiplied by audioBgmMasterVolume, and
 * Update fades it frame by frame. The static wrappers send callers to the single instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

//-------------------------------------------
//SE呼び出し用ゲームオブジェクト
//-------------------------------------------
public class SoundPlayer : SingletonMonoBehaviour<SoundPlayer> 
{
	/// <summary>
	/// Inspector pairing of an SE value with a clip; Init stores the clip at index (int)se of
	/// audioClipsSE, so every value listed must be a valid index there.
	/// </summary>
	[Serializable]
	public class AudioClipSE
	{
		public Sound.SE se;
		public AudioClip clip;
	}
	/// <summary>
	/// Inspector pairing for BGM; Init stores the clip at index (int)bgm of audioClipsBGM, which
	/// has as many entries as Init's localFile array.
	/// </summary>
	[Serializable]
	public class AudioClipBGM
	{
		public Sound.BGM bgm;
		public AudioClip clip;
	}

	
	#region ---- メンバ変数 ----
	
	/// <summary>
	/// 音量
	/// </summary>
	private const float baseVolume = 1.0f;
	
	//-------------------------------------------
	//SE設定
	//-------------------------------------------
	protected struct AudioSeClipInfo{
		public enum TYPE{
			ONE_SHOT,
			LOOP,
		}
		
		/// <summary>
		/// These fields sit in a struct held in an array, so the code always writes them through
		/// audioClipsSE[i]; copying an element to a local first would change only the copy.
		/// </summary>
		public TYPE 		type;
		public AudioClip 	clip;
		public float 		volume;
		public string 		resourceName;
		public LoopSoundController loop;
		
		public AudioSeClipInfo( string resourceName, float volume, TYPE type )
		{
			this.resourceName = resourceName;
			this.volume = volume;
			this.type = type;
			this.clip = null;
			this.loop = null;
		}
		/// <summary>
		/// Only LOOP entries get a LoopSoundController on the given object; ONE_SHOT entries keep
		/// loop null, which PlayLoop and StopAllLoop use to tell them apart.
		/// </summary>
		public void SetSoundObject( GameObject obj )
		{
			if( type == TYPE.LOOP ){
				loop = new LoopSoundController( 3 , obj);
			}
		}
	}
	
	//-------------------------------------------
	//BGM設定
	//-------------------------------------------
	protected class AudioBgmClipInfo{
		/// <summary>
		/// A class, unlike the SE struct, so the info captured in load and the BGM play callbacks
		/// is the same object held in audioClipsBGM, and setting its clip updates the list.
		/// </summary>
		public string resourceName;
		public AudioClip clip;
		
		public AudioBgmClipInfo( string resourceName )
		{
			this.resourceName = resourceName;
		}
	}
	
	//-------------------------------------------
	//BGMリスト
	//-------------------------------------------
	protected List<AudioBgmClipInfo> audioClipsBGM;
	//-------------------------------------------
	//SEリスト
	//-------------------------------------------
	protected AudioSeClipInfo[] audioClipsSE = new AudioSeClipInfo[]{
		new AudioSeClipInfo("01" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("02" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("03" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("04" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("05" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("06" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("07" ,0.5f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("08" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("09" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("10" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("11" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("12" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("13" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("14" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("15" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("16" ,1.0f  ,AudioSeClipInfo.TYPE.LOOP) ,
		new AudioSeClipInfo("17" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("18" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("19" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("20" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("21" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("22" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("23" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("24" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("25" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("26" ,0.75f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("27" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("28" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("29" ,0.4f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("30" ,0.4f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("31" ,0.5f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("32" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("33" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("34" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("35" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("36" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("37" ,0.3f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("38" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("39" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("40" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("41" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("42" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("43" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("44" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("45" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("46" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("47" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("48" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("49" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("50" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("51" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("52" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("53" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("54" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("55" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("56" ,1.0f  ,AudioSeClipInfo.TYPE.LOOP) ,
		new AudioSeClipInfo("57" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("58" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("59" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("60" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("61" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("62" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("63" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("64" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("65" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("66" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("67" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("68" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("69" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("70" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("71" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("72" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("73" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("74" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("75" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("76" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("77" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("78" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("79" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("80" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("81" ,0.8f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("82" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("83" ,1.0f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("84" ,1.4f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("85" ,1.8f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("86" ,1.4f  ,AudioSeClipInfo.TYPE.LOOP) ,
		new AudioSeClipInfo("87" ,0.8f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
		new AudioSeClipInfo("88" ,1.2f  ,AudioSeClipInfo.TYPE.ONE_SHOT) ,
	};
	
	//-------------------------------------------
	//ボイス
	//-------------------------------------------
	protected Dictionary<int, AudioClip[]> 	voiceClipTable = new Dictionary<int, AudioClip[]>();
	/// <summary>
	/// Holds every object from a pilot's bundle, for the name lookup in the string PlayPilotVoice;
	/// voiceClipTable keeps only names that parse as Sound.VOICE, and both hold null while that
	/// pilot is loading.
	/// </summary>
	protected Dictionary<int, UnityEngine.Object[]>	voiceObjTable  = new Dictionary<int, UnityEngine.Object[]>();

	//SE再生用ゲームオブジェクト
	protected GameObject   soundSePlayerObj;
	//再生してるSE
	protected Sound.SE     soundSePlayNo;
	//再生中のSE
	protected AudioSource  oneShotSAaudioSource;
	
	//BGM再生用のゲームオブジェクト
	protected GameObject   soundBgmPlayerObj;
	//再生中のBGM
	protected Sound.BGM    soundBgmPlayNo;
	//再生用のコンポーネント
	protected AudioSource  audioBgmSource;
	
	//BGMフェード
	protected bool 		audioBgmFadeEnable;
	/// <summary>
	/// Fade state read by Update: begin and end are track levels before the master volume is
	/// applied, time counts elapsed seconds from 0, and finish is the fade length in seconds.
	/// </summary>
	protected float 	audioBgmFadeBegin;
	protected float 	audioBgmFadeEnd;
	protected float 	audioBgmFadeTime;
	protected float 	audioBgmFadeFinish;
	
	//マスターボリューム
	public float 		audioSeMasterVolume = 1.0f;
	/// <summary>
	/// Master volumes multiply the per-clip levels; MuteBGM, MuteSE and MuteVoice set them to
	/// exactly 0 or 1.
	/// </summary>
	public float 		audioBgmMasterVolume = 1.0f;
	public float 		audioVoiceMasterVolume = 1.0f;
		
	/// <summary>
	/// Static and set when a pilot bundle fails; it makes isVoiceDownloading return false and is
	/// cleared only by ReleaseDownloadedVoice.
	/// </summary>
	public static bool isVoiceDownloadError = false;
	
	public AudioClipSE[] PackagedSeList;
		
	public AudioClipBGM[] PackagedBGMList;

	/// <summary>
	/// Progress counter for soundLoadRate; load adds one per table entry whether or not a clip was
	/// found.
	/// </summary>
	protected int soundLoadNum = 0;
	public bool isDownloadError = false;
	
	/// <summary>
	/// The running listener fade, kept so a new fade or ResetListenerVolume can stop it first.
	/// </summary>
	private IEnumerator volumeFadeEnumerator = null;

	[SerializeField]
	private bool DispDebugButton = false;

	#endregion
	
	public float soundLoadRate
	{
		get
		{
			// 114 is the 88 SE entries plus the 26 BGM entries, so the rate reaches 1.0 once load
			// has counted each entry once; after the SE pass alone it is 88/114, about 0.77.
			return (float)soundLoadNum / 114; 
		}
	}

	public static SoundPlayer GetInstance()
	{
		return Instance;
	}
	
	/// <summary>
	/// The order matters: the BGM list and both player objects must exist before the packaged clips
	/// are assigned and before ApplyLogSetting rescales their volumes.
	/// </summary>
	protected override void Init()
	{
		string[] localFile = new string[]
		{
			"No_01.wav",
			"No_02.wav",
			"No_03.wav",
			"No_04.wav",
			"No_05.wav",
			"No_06.wav",
			"No_07.wav",
			"No_08.wav",
			"No_09.wav",
			"No_10.wav",
			"No_11.wav",
			"No_12.wav",
			"No_13.wav",
			"No_14.wav",
			"No_15.wav",
			"No_16.wav",
			"No_17.wav",
			"No_18.wav",
			"No_19.wav",
			"No_20.wav",
			"No_21.wav",
			"No_22.wav",
			"No_23.wav",
			"No_24.wav",
			"JINGLE_WIN.wav",
			"JINGLE_LOSE.wav",
		};
		
		// Entries follow localFile order, which must match Sound.BGM values and the bgmList array
		// in load, because all three are matched by position.
		audioClipsBGM = new List<AudioBgmClipInfo>(localFile.Length);
		
		for( int i=0 ;i<localFile.Length ;i++ )
		{
			audioClipsBGM.Add( new AudioBgmClipInfo(localFile[i]) );
		}
		
		soundSePlayNo      = Sound.SE.NONE;
		soundBgmPlayNo     = Sound.BGM.NONE;
		
		CreateSePlayerObject();
		CreateBgmPlayerObject();
		
		// This one-shot source is on the SE object and is shared by all one-shot SEs and voices;
		// SetSEMasterVolume skips it because each PlayOneShot call passes its own volume.
		oneShotSAaudioSource = soundSePlayerObj.AddComponent<AudioSource>();
		for( int i=0 ; i < audioClipsSE.Length ;i++ ){
			audioClipsSE[i].SetSoundObject( soundSePlayerObj );
		}

		DontDestroyOnLoad( this.gameObject );
		if (PackagedSeList != null)
		{
			foreach (AudioClipSE item in PackagedSeList)
			{
				// Filling clips here lets load and LoadClip skip fetching these entries; load
				// still counts them toward progress.
				audioClipsSE[(int)item.se].clip = item.clip;
			}
		}
		if (PackagedBGMList != null)
		{
			foreach (AudioClipBGM item in PackagedBGMList)
			{
				audioClipsBGM[(int)item.bgm].clip = item.clip;
			}
		}
		// Runs last so the saved mute flags reach the SE sources and the BGM source created above.
		ApplyLogSetting();
	}
	
	public delegate void PlayCallback( AudioClip clip ); 
	
	/// <summary>
	/// Resolves a clip and hands it to proc. A cached clip is passed at once, before LoadClip
	/// returns. A null clip is loaded from the bundle named assetBundleName, or from file_name when
	/// that is empty, and proc runs from the loader's callback. For example, BGM callers pass
	/// string.Empty, so an entry with resourceName "No_05.wav" is looked up in a bundle also named
	/// "No_05.wav".
	/// </summary>
	private void LoadClip( string file_name , AudioClip clip , PlayCallback proc , string assetBundleName="" )
	{
		if (clip == null)
		{
			if (string.IsNullOrEmpty(assetBundleName))
			{
				assetBundleName = file_name;
			}
			AssetBundleManager.Instance.Load(assetBundleName , (AssetBundle bundle)=>{
				clip = AssetBundleManager.GetResource(file_name, bundle) as AudioClip;
				if (proc != null) {
					proc(clip);
				}
			}, 0 , AssetBundleManager.TYPE.RESIDENT);

		}
		else 
		{
			// A cached clip takes this path, so proc runs at once with no bundle load.
			proc(clip);
		}
	}

	public void ResetDownloadAsset()
	{
		soundLoadNum = 0;
		isDownloadError = false;
	}
	
	public void StartDownload(bool forTutorial)
	{
		// Resets the counter and error flag so soundLoadRate and isDownloadError describe only
		// this run.
		ResetDownloadAsset ();
		
		StartCoroutine( load(forTutorial) );
	}
	
	// サウンドファイルのロード
	private IEnumerator load(bool forTutorial)
	{
		// Same order as audioClipsBGM; load uses an entry's IndexOf position to find its enum
		// value for the tutorial check.
		Sound.BGM[] bgmList = new Sound.BGM[]
		{
			Sound.BGM.BGM_001,
			Sound.BGM.BGM_002,
			Sound.BGM.BGM_003,
			Sound.BGM.BGM_004,
			Sound.BGM.BGM_005,
			Sound.BGM.BGM_006,
			Sound.BGM.BGM_007,
			Sound.BGM.BGM_008,
			Sound.BGM.BGM_009,
			Sound.BGM.BGM_010,
			Sound.BGM.BGM_011,
			Sound.BGM.BGM_012,
			Sound.BGM.BGM_013,
			Sound.BGM.BGM_014,
			Sound.BGM.BGM_015,
			Sound.BGM.BGM_016,
			Sound.BGM.BGM_017,
			Sound.BGM.BGM_018,
			Sound.BGM.BGM_019,
			Sound.BGM.BGM_020,
			Sound.BGM.BGM_021,
			Sound.BGM.BGM_022,
			Sound.BGM.BGM_023,
			Sound.BGM.BGM_024,
			Sound.BGM.BGM_BTL_JINGLE_WIN,
			Sound.BGM.BGM_BTL_JINGLE_LOSE
		};

		// One load of the SE bundle; the callback walks every SE entry, so each adds exactly one
		// to soundLoadNum.
		AssetBundleManager.Instance.Load( "SE" , (AssetBundle bundle)=>{
				for( int i=0 ;i<audioClipsSE.Length ;i++ )
				{
					// Entries that already have a clip are not fetched again but are still
					// counted; a missing resource sets isDownloadError and the loop carries on.
					if(audioClipsSE[i].clip == null){
						AudioClip clip = AssetBundleManager.GetResource(audioClipsSE[i].resourceName,bundle) as AudioClip;
						audioClipsSE[i].clip = clip;

						// 結果のリターンはなし
						if (clip == null)
						{
							isDownloadError = true;
						}
					}
					// プログレスだけ１つ進める
					soundLoadNum += 1;
					Debug.Log("Sound Load Num = " + soundLoadNum);
				}
			} , 0  , AssetBundleManager.TYPE.AUTO );
		AssetBundleManager.Instance.UnloadAssetBundle("SE");	// キャッシュから削除
		yield return null;

		foreach (AudioBgmClipInfo info in audioClipsBGM)
		{
			// In tutorial mode only the entry matching BGMListForSetup[0] is requested. If that
			// value is BGM_003, only "No_03.wav" loads and the other 25 entries are counted
			// without loading, so the rate still reaches 1.0.
			if (forTutorial)
			{
				//チュートリアルの場合、最初に再生をリクエストするBGMのみロード
				if (bgmList[audioClipsBGM.IndexOf(info)] != BattleSetting.instance.BGMListForSetup[0])
				{
					soundLoadNum += 1;
					Debug.Log("Sound Load Num = " + soundLoadNum);
					continue;
				}
			}
			// One bundle load per track, taking the clip named by resourceName; a null result sets
			// isDownloadError without stopping the loop.
			AssetBundleManager.Instance.Load( "BGM" , (AssetBundle bundle)=>{
					info.clip = AssetBundleManager.GetResource(info.resourceName,bundle) as AudioClip;
					if (info.clip == null)
					{
						isDownloadError = true;
					}
				} , 0 , AssetBundleManager.TYPE.AUTO );

			{
				soundLoadNum += 1;
				Debug.Log("Sound Load Num = " + soundLoadNum);
			}
			// Yields one frame per track, so the requests are spread over frames instead of issued
			// all at once.
			yield return null;
		}
		AssetBundleManager.Instance.UnloadAssetBundle("BGM");
	}
	
	void Update()
	{
		// Advances the BGM fade by the frame time; nothing happens until SetBGMFade enables it.
		float delta = Time.deltaTime;

		if( soundBgmPlayerObj != null && audioBgmFadeEnable )
		{
			audioBgmFadeTime += delta;
			if( audioBgmFadeTime < audioBgmFadeFinish )
			{
				// The interpolation fraction is elapsed over total. With begin 1, end 0, a 2 s
				// fade and 0.5 s elapsed, the fraction is 0.25, and the result is multiplied by
				// audioBgmMasterVolume.
				audioBgmSource.volume = UtilityMath.Lerp(audioBgmFadeBegin , audioBgmFadeEnd , audioBgmFadeTime / audioBgmFadeFinish) * audioBgmMasterVolume;
			}
			else 
			{
				// When the fade ends, the end level is applied exactly, so rounding in the last
				// frame cannot leave a small residue.
				audioBgmSource.volume = audioBgmFadeEnd * audioBgmMasterVolume;
				audioBgmFadeEnable = false;
				// A fade that ends at 0 calls stopBGM, which resets soundBgmPlayNo to NONE so a
				// later playBGM of the same track is not refused.
				if( audioBgmSource.volume == 0 ){
					stopBGM();
				}
			}
		}
	}
	
	
	#region ---- 効果音セッター ----
	
	/// <summary>
	/// SEをone shotで再生する
	/// </summary>
	/// <param name="seName"></param>
	/// <returns></returns>
	public bool playSEOneShot(Sound.SE seName)
	{
		// Always returns true, even when the clip still has to load. An uncached clip plays from
		// the load callback once its bundle arrives. The volume is the entry's level times the SE
		// master, so entry "07" at 0.5 with a master of 0.8 plays at 0.4.
		int index = (int)seName;
		
		{
			LoadClip( audioClipsSE[index].resourceName , audioClipsSE[index].clip , (AudioClip clip) =>{
				audioClipsSE[index].clip = clip;
				// サウンドプレイヤーがなければ生成
				if (soundSePlayerObj == null) {
					CreateSePlayerObject();
				}
				// 再生.
				oneShotSAaudioSource.PlayOneShot(audioClipsSE[index].clip , audioClipsSE[index].volume * audioSeMasterVolume);	
			},"SE");
		}
		return true;
	}
	
	public LoopSoundHandle PlayLoop( Sound.SE seName )
	{
		int idx = (int)seName;
		
		// タイプ以上
		if ( audioClipsSE[idx].type != AudioSeClipInfo.TYPE.LOOP || audioClipsSE[idx].loop == null )
		{
			Debug.LogError( "Is Not Loop Sound!! :" + seName );
			return null;
		}
		
		// まだダウンロードが終わっていない
		if ( audioClipsSE[idx].clip == null )
		{
			// サウンドのロード
			LoadClip( audioClipsSE[idx].resourceName , null , (AudioClip clip) =>
			{
				audioClipsSE[idx].clip = clip;
			} ,"SE");
		}

		// Play is called at once with whatever clip the entry holds now; a load started above only
		// fills the entry later. The id stores the table index so StopLoop can find the controller
		// again.
		LoopSoundHandle handle = audioClipsSE[idx].loop.Play( audioClipsSE[idx].clip , audioClipsSE[idx].volume * audioSeMasterVolume );
		handle.id = idx;
		return handle;
	}
	
	public void StopLoop( LoopSoundHandle handle , float fadeSec = 0.0f )
	{
		// Null handles and ids past the table end are ignored, and so are ids of non-loop entries,
		// whose loop controller is null.
		if ( handle == null ){
			return;
		}
		
		if( handle.id >= audioClipsSE.Length ){
			return;
		}
		
		if ( audioClipsSE[handle.id].type != AudioSeClipInfo.TYPE.LOOP ){
			return;
		}
		
		audioClipsSE[handle.id].loop.Stop( handle , fadeSec );
	}
	
	public void StopAllLoop()
	{
		// Each LOOP entry has its own controller, so every one is told to stop; ONE_SHOT entries
		// have no controller and are skipped.
		for( int i=0 ; i<audioClipsSE.Length ; i++ )
		{
			if( audioClipsSE[i].loop != null ){
				audioClipsSE[i].loop.StopAll();
			}
		}
	}
	
	/// <summary>
	/// SEはSoundManagerで鳴らしつつこいつでコントロールライフ
	/// </summary>
	/// <param name="seName"></param>
	public GameObject InstantinateSoundSource( Sound.SE seName )
	{
		// Creates a new named GameObject on every call. The SoundSource is given the entry's own
		// volume without the SE master, either at once or after the clip loads.
		int idx = (int)seName;
		if( idx >= audioClipsSE.Length ){
			return null;
		}
		
		GameObject go = new GameObject();
		go.name       = string.Format("SoundSource:{0}" , seName.ToString() );
		SoundSource source = go.AddComponent<SoundSource>();
		
		// クリップ未ロード
		if ( audioClipsSE[idx].clip == null )
		{
			LoadClip( audioClipsSE[idx].resourceName , null , (AudioClip clip) =>{
				audioClipsSE[idx].clip = clip;
				//! 生成したときにもうソースが死んでいたらセットしない
				if( go ){
					go.GetComponent<SoundSource>().Init( audioClipsSE[idx].clip , audioClipsSE[idx].volume );
				}
			} , "SE" );
		}
		else 
		{
			source.Init( audioClipsSE[idx].clip , audioClipsSE[idx].volume );
		}
		
		return go;
	}
	
	public void DownloadVoice( int pilotId )
	{
		// Accepts ids 1 to 61 and skips id 36; already-known ids return early, including ones
		// still loading.
		if (pilotId > 61 || pilotId <= 0)
		{
			return;
		}

		// 鬼子ボイスはないので無視する
		if (pilotId == 36)
		{
			return;
		}
		
		if( voiceClipTable.ContainsKey( pilotId ) ){
			return ;
		}
		
		// Null placeholders are added before the async load, so repeated calls return at the check
		// above and isVoiceDownloading sees the pilot as pending.
		voiceClipTable.Add( pilotId , null );
		voiceObjTable.Add( pilotId , null );

		// The bundle name is the id padded to three digits, so pilot 7 loads "007".
		string resourcePath = string.Format( "{0:000}" , pilotId );
		AssetBundleManager.Instance.Load( resourcePath , (AssetBundle bundle)=>
		{
			if (bundle)
			{
				// The clip array has 17 slots, indexed by the Sound.VOICE value parsed from each
				// object's name.
				int cnt = 17;

				AudioClip[] clips = new AudioClip[cnt];
				
				UnityEngine.Object[] objs = bundle.LoadAll();
				foreach( UnityEngine.Object obj in objs )
				{
					// Objects whose names are not Sound.VOICE members are skipped here but stay in
					// objs for the string lookup.
					if(!System.Enum.IsDefined(typeof(Sound.VOICE), obj.name)){
						continue;
					}

					Sound.VOICE voice = (Sound.VOICE)System.Enum.Parse( typeof(Sound.VOICE) , obj.name );
					int idx           = (int)voice;
					
					clips[idx]     = obj as AudioClip;
				}
				
				// Replacing the null placeholders is what marks this pilot as finished for
				// isVoiceDownloading.
				voiceClipTable[pilotId] = clips;
				voiceObjTable[pilotId]     = objs;
			}
			else {
				// On failure the placeholders stay null and the static error flag is set, which
				// makes isVoiceDownloading return false from then on.
				isVoiceDownloadError = true;
			}
		},0 , AssetBundleManager.TYPE.RESIDENT);
	}
	
	public bool isVoiceDownloading()
	{
		// The error flag takes priority, so a failed pilot does not keep reporting as downloading;
		// otherwise any null value means a load is still in flight.
		if( isVoiceDownloadError )
		{
			return false;
		}
		
		foreach( KeyValuePair<int,AudioClip[]> pair in voiceClipTable )
		{
			if( pair.Value == null ){
				return true;
			}
		}
		
		return false;
	}
	
	public void PlayPilotVoice( int pilotID , Sound.VOICE voice , bool oneShot )
	{
		// Pilots that were never requested or are still loading play nothing.
		if( !voiceClipTable.ContainsKey(pilotID) ){
			return;
		}
		
		if( voiceClipTable[pilotID] == null ){
			return;
		}
		
		if( oneShot )
		{
			// Voice volume is twice the voice master, so a master of 1 plays at scale 2.0 and a
			// muted master plays at 0.
			oneShotSAaudioSource.PlayOneShot( voiceClipTable[pilotID][(int)voice] , audioVoiceMasterVolume * 2.0f );
		}
		else 
		{
			// The non-one-shot path puts the clip on the shared one-shot source and plays it with
			// looping off and volume set from the voice master.
			oneShotSAaudioSource.clip = voiceClipTable[pilotID][(int)voice];
			oneShotSAaudioSource.volume = audioVoiceMasterVolume * 2.0f;
			oneShotSAaudioSource.loop = false;
			oneShotSAaudioSource.Play();
		}
	}
	
	public void PlayPilotVoice( int pilotID , string voice , bool oneShot )
	{
		// Looks up by the raw object name among all objects loaded for the pilot, so names that
		// are not Sound.VOICE members can also be played.
		if( !voiceObjTable.ContainsKey(pilotID) ){
			return;
		}
		
		if( voiceObjTable[pilotID] == null ){
			return;
		}
		
		AudioClip clip = null;
		foreach( UnityEngine.Object obj in voiceObjTable[pilotID] )
		{
			if( obj.name == voice )
			{
				clip = obj as AudioClip;
				break;
			}
		}
		
		if (clip == null)
		{
			return;
		}
		
		if( oneShot )
		{
			oneShotSAaudioSource.PlayOneShot( clip , audioVoiceMasterVolume * 2.0f );
		}
		else 
		{
			oneShotSAaudioSource.clip = clip;
			oneShotSAaudioSource.volume = audioVoiceMasterVolume * 2.0f;
			oneShotSAaudioSource.loop = false;
			oneShotSAaudioSource.Play();
		}
	}
	
	public void ReleaseDownloadedVoice()
	{
		// Clears the slots of each clip array in place, then unloads each pilot's bundle by its
		// padded name, including pilots still loading, and resets the error flag.
		voiceObjTable.Clear();
		
		foreach( KeyValuePair<int,AudioClip[]> pair in voiceClipTable )
		{
			if( pair.Value != null )
			{
				for( int i=0 ;i<pair.Value.Length ;i++ ){
					pair.Value[i] = null;
				}
			}
			string resourcePath = string.Format( "{0:000}" , pair.Key );
			AssetBundleManager.Instance.UnloadAssetBundle(resourcePath , false);
		}
		
		voiceClipTable.Clear();
		isVoiceDownloadError = false;
	}
	#endregion
	
	/// <summary>
	/// Same flow as playBGM, but it does not reset the track volume and starts after a delay. The
	/// delay goes to the sample-count overload of Play as seconds times 44100, so 0.5 s becomes
	/// 22050.
	/// </summary>
	public bool playBGMDelay( Sound.BGM bgmName , float delay )
	{
		AudioBgmClipInfo info = audioClipsBGM[(int)bgmName];
		
		if( soundBgmPlayNo == bgmName ){
			return false;
		}

		// The requested track is recorded before the clip loads, so a callback that finishes after
		// a newer request sees a different value and does not replace the newer track.
		soundBgmPlayNo = bgmName;
			
		// サウンドのロード
		LoadClip( info.resourceName , info.clip , (AudioClip clip) =>
		{
				//読み込んだらいれる
			info.clip = clip;
				
			if( soundBgmPlayerObj == null ){
				CreateBgmPlayerObject();
			}
				
				// 読み込み中に別の物が再生される場合部分的にキャンセル
			if(soundBgmPlayNo == bgmName)
			{
				audioBgmSource.clip = info.clip;
				audioBgmSource.loop = true;
				audioBgmSource.Play( (ulong)(delay * 44100) );
			}
		} , string.Empty );

		return true;
		
	}

	public bool playBGM( Sound.BGM bgmName, bool loop = true)
	{
		// Indexes audioClipsBGM by enum value. A request for the track already recorded returns
		// false without restarting it, even if it was paused or has ended.
		AudioBgmClipInfo info = audioClipsBGM[(int)bgmName];
		
		if( soundBgmPlayNo == bgmName ){
			return false;
		}

		soundBgmPlayNo = bgmName;
			
		// サウンドのロード
		LoadClip( info.resourceName , info.clip , (AudioClip clip) =>
		{
				//読み込んだらいれる
			info.clip = clip;
				
			if( soundBgmPlayerObj == null ){
				CreateBgmPlayerObject();
			}
				
				// 読み込み中に別の物が再生される場合部分的にキャンセル
			if(soundBgmPlayNo == bgmName)
			{
					//! 明示的に音量を
					SetBGMVolume(1.0f);

				audioBgmSource.clip = info.clip;
				audioBgmSource.loop = loop;
				audioBgmSource.Play();
			}
		} , string.Empty );

		return true;
	}
	
	public bool playBGMSeek( Sound.BGM bgmName , float seek, bool loop = true)
	{
		AudioBgmClipInfo info = audioClipsBGM[(int)bgmName];
		
		// Unlike playBGM there is no same-track check, so this restarts the current track at the
		// new position.
		soundBgmPlayNo = bgmName;
		
		// サウンドのロード
		LoadClip( info.resourceName , info.clip , (AudioClip clip) =>
		{
				//読み込んだらいれる
			info.clip = clip;
				
			if( soundBgmPlayerObj == null ){
				CreateBgmPlayerObject();
			}
				
				// 読み込み中に別の物が再生される場合部分的にキャンセル
			if(soundBgmPlayNo == bgmName)
			{
				audioBgmSource.clip = info.clip;
				audioBgmSource.loop = loop;
				// time is in seconds from the start of the clip.
				audioBgmSource.time = seek;
				audioBgmSource.Play();
			}
		} , string.Empty );
		
		return true;
	}
	
	//-------------------------------------------
	//BGM停止
	//-------------------------------------------
	public bool stopBGM()
	{
		// Resetting soundBgmPlayNo to NONE lets the next playBGM of any track, including this one,
		// go ahead.
		if( audioBgmSource != null ){
			audioBgmSource.Stop();
		}
		soundBgmPlayNo = Sound.BGM.NONE;
		return true;
	}


	//-------------------------------------------------
	// BGM再生状態
	//-------------------------------------------------
	public bool IsPlayBGM()
	{
		if( audioBgmSource != null ){
			return audioBgmSource.isPlaying;
		}
		return false;
	}


	//-------------------------------------------------
	// 再生中のBGMを取得
	//-------------------------------------------------
	public Sound.BGM GetPlayBGM()
	{
		// Reports NONE whenever the source is missing or not playing, even if soundBgmPlayNo still
		// records a track.
		if(audioBgmSource == null){
			return Sound.BGM.NONE;
		}
		if(audioBgmSource.isPlaying == false){
			return Sound.BGM.NONE;
		}
		return soundBgmPlayNo;
	}

	public void SetBGMVolume(float volume)
	{
		if( soundBgmPlayerObj == null ){
			CreateBgmPlayerObject();
		}
		// The level is scaled by the BGM master, and the fade is disabled so Update does not
		// overwrite it.
		audioBgmSource.volume = volume * audioBgmMasterVolume;
		audioBgmFadeEnable = false;
	}
	
	public void SetBGMFade(float volume , float time)
	{
		if( soundBgmPlayerObj == null ){
			CreateBgmPlayerObject();
		}
		// Recovers the current track level from the source volume: 0.4 under a master of 0.8 gives
		// a begin of 0.5; with a master of 0, begin is 0.
		SetBGMFade(audioBgmMasterVolume != 0 ? audioBgmSource.volume / audioBgmMasterVolume : 0.0f, volume, time);
	}

	public void SetBGMFade(float begin , float end , float time)
	{
		if( soundBgmPlayerObj == null ){
			CreateBgmPlayerObject();
		}
		
		audioBgmFadeBegin  = begin;
		audioBgmFadeEnd    = end;
		audioBgmFadeTime   = 0;
		audioBgmFadeFinish = time;
		audioBgmFadeEnable = true;
		// The begin level is applied at once so the first frame of the fade does not jump.
		audioBgmSource.volume = begin * audioBgmMasterVolume;
	}

	public void SetSEMasterVolume( float volume )
	{
		// Rescales the SE object's other sources by new over old master: at old 1 and new 0.5, a
		// source at 0.8 drops to 0.4. If the old master is 0, the source is set to the new master.
		if( volume == this.audioSeMasterVolume ){
			return;
		}
		float master = this.audioSeMasterVolume;
		this.audioSeMasterVolume = volume;
		if( this.soundSePlayerObj )
		{
			AudioSource[] sources = this.soundSePlayerObj.GetComponents<AudioSource>();
			
			foreach( AudioSource source in sources )
			{
				if( source == this.oneShotSAaudioSource ){
					continue;
				}
				source.volume 		  = (master > 0 ? source.volume / master : 1.0f) * volume;
			}
		}
		
		// SoundSource objects made by InstantinateSoundSource are told to recompute their volume.
		SoundSource.UpdateAllVolume();
	}

	
	public void SetBGMMasterVolume( float volume )
	{
		if( volume == this.audioBgmMasterVolume ){
			return;
		}
		float master = this.audioBgmMasterVolume;
		this.audioBgmMasterVolume = volume;
		// Skipped while a fade runs, because Update multiplies by the new master on every frame
		// anyway.
		if( this.soundBgmPlayerObj != null && !audioBgmFadeEnable ){
			this.audioBgmSource.volume = (master > 0 ? this.audioBgmSource.volume / master : 1.0f) * volume;
		}
	}

	public void SetVoiceMasterVolume( float volume )
	{
		this.audioVoiceMasterVolume = volume;
	}
	
	public void FadeOutListenerVolume( float sec )
	{
		// Any earlier listener fade is stopped first, so only one coroutine writes
		// AudioListener.volume.
		if (volumeFadeEnumerator != null) {
			StopCoroutine(volumeFadeEnumerator );
		}
		
		volumeFadeEnumerator = FadeOutListenerVolumeCoro( sec );
		StartCoroutine( volumeFadeEnumerator );
	}
	
	/// <summary>
	/// リスナーの音量を強制的に戻す
	/// フェードの停止
	/// </summary>
	public void ResetListenerVolume()
	{
		if (volumeFadeEnumerator != null) {
			StopCoroutine(volumeFadeEnumerator );
		}
		
		// AudioListener.volume is global, so this restores every sound, not just the ones from
		// this manager.
		AudioListener.volume = 1.0f;
	}
	
	private IEnumerator FadeOutListenerVolumeCoro( float sec )
	{
		float time = 0.0f;
		while( time < sec )
		{
			time += Time.deltaTime;
			// Falls linearly from 1 to 0: with sec 2, after 0.5 s the volume is 0.75, and after
			// the loop it is forced to exactly 0.
			AudioListener.volume = (sec - time) / sec;
			yield return null;
		}
		
		AudioListener.volume = 0.0f;
		
	}

	protected void CreateSePlayerObject()
	{
		// Creates the object only once and parents it to this manager, so it survives scene loads
		// along with it.
		if( soundSePlayerObj == null ){
			soundSePlayerObj = new GameObject("SeSoundPlayer");
			
			soundSePlayerObj.transform.parent = transform;
			
		}
	}
	protected void CreateBgmPlayerObject()
	{
		if( soundBgmPlayerObj == null ){
			soundBgmPlayerObj = new GameObject("BgmSoundPlayer");
			
			// 親子関係をつくる
			soundBgmPlayerObj.transform.parent = transform;
			
			// The BGM object is created together with its source, which starts at the master
			// volume; the BGM methods rely on this source existing whenever the object does.
			audioBgmSource = soundBgmPlayerObj.AddComponent<AudioSource>();
			audioBgmSource.volume = audioBgmMasterVolume;
		}
	}
	
	//鳴らすぞ
	public static bool PlaySE( Sound.SE seName )
	{
		// The static SE, loop and stop wrappers check the instance first and do nothing, or return
		// false or null, without it.
		if( SoundPlayer.GetInstance() )
		{
			return SoundPlayer.GetInstance().playSEOneShot( seName );
		}
		return false;
	}
	
	public static LoopSoundHandle PlayLoopSE( Sound.SE seName )
	{
		if( SoundPlayer.GetInstance() )
		{
			return SoundPlayer.GetInstance().PlayLoop( seName );
			
		}
		return null;
	}
	
	public static void StopLoopSE( LoopSoundHandle handle , float fadeSec = 0.0f )
	{
		if( SoundPlayer.IsAlive() ){
			SoundPlayer.Instance.StopLoop(handle , fadeSec);
		}
	}
	
	public static void StopAllLoopSE()
	{
		if(SoundPlayer.IsAlive()){
			SoundPlayer.Instance.StopAllLoop();
		}
	}

	public static GameObject InstantinateSoundObject( Sound.SE seName )
	{
		// This wrapper, the PlayVoice ones and PlayBGM call GetInstance() without a check, so they
		// assume the singleton exists.
		return SoundPlayer.GetInstance().InstantinateSoundSource( seName );
	}
	
	public static bool PlayVoice( int pilotID , Sound.VOICE voice )
	{
		SoundPlayer.GetInstance().PlayPilotVoice( pilotID , voice , true );
		return true;
	}
	
	public static bool PlayVoice( int pilotID , string voiceName  )
	{
		SoundPlayer.GetInstance().PlayPilotVoice( pilotID , voiceName , true );	
		return true;
	}
	
	public static bool PlayVoiceSole( int pilotID , Sound.VOICE voice )
	{
		SoundPlayer.GetInstance().PlayPilotVoice( pilotID , voice , false );
		return true;
	}
	
	public static bool PlayBGM( Sound.BGM bgmName , bool loop = true)
	{
		return SoundPlayer.GetInstance().playBGM(bgmName, loop);
	}

	public static bool PlayMissionBGM()
	{
		// Plays BGM_003, or BGM_007 when the battle type is RAID; because it goes through playBGM,
		// it is refused if that track is already recorded.
		Sound.BGM bgmName = Sound.BGM.BGM_003;
		
		if(BattleSetting.instance.m_BattleType == BattleSetting.BATTLE_TYPE.RAID )
		{
			bgmName = Sound.BGM.BGM_007;
		}
		return SoundPlayer.GetInstance().playBGM( bgmName, true );
	}
	
	public static bool StopBGM()
	{
		if(SoundPlayer.IsAlive())
		{
			return SoundPlayer.Instance.stopBGM();
		}
		else
		{
			return false;
		}
	}

	public static void MuteSE(bool mute)
	{
		if (SoundPlayer.Instance)
		{
			// Muting sets the master to 0 and unmuting sets it to 1, so any earlier custom master
			// level is lost on unmute.
			SoundPlayer.Instance.SetSEMasterVolume(mute ? 0 : 1);
		}
	}

	public static void MuteBGM(bool mute)
	{
		if (SoundPlayer.Instance)
		{
			SoundPlayer.Instance.SetBGMMasterVolume(mute ? 0 : 1);
		}
	}
	public static void MuteVoice(bool mute)
	{
		if (SoundPlayer.Instance)
		{
			SoundPlayer.Instance.SetVoiceMasterVolume(mute ? 0 : 1);
		}
	}

	public static void ApplyLogSetting()
	{
		// Reads the saved option flags and mutes each channel whose flag is off, which is why Init
		// calls it after creating the players.
		LogManager.OptionData option = LogManager.GetOptionData();
		MuteBGM(!option.Bgm);
		MuteSE(!option.Se);
		MuteVoice(!option.Voice);
	}
}
