/*
 * Downloads and reference-counts Unity asset bundles through one persistent manager object.
 * Startup runs DownloadAssetBundleDownloadList. It asks the server for the bundle base URL,
 * fetches a list asset that holds each bundle's CRC and version, then loads the common bundle.
 * IsReady turns true only once both the list and the common bundle are held. Load, LoadCoroutine
 * and LoadResource add a reference in the static m_LoadList, and DownloadResource waits for
 * startup before DownloadAndCache fetches through Unity's cache with a stall timeout. Ad-hoc
 * bundles are unloaded when their count reaches zero, battle bundles by UnLoadBattleAssetBundle,
 * and UnLoadAll drops everything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;


/// <summary>
/// アセットバンドルの管理クラス
/// </summary>
public class AssetBundleManager : SingletonMonoBehaviour<AssetBundleManager>
{
    /// <summary>
    /// DownloadAndCache yields while NowActiveWWWCount is greater than this value before it starts
    /// its own fetch.
    /// </summary>
    private const int MaxActiveWWWCount = 2;
    public static int UseTestAssetBundle = 0;
    /// <summary>
    /// Key used both to find the common bundle's CRC and version in the list and to build its URL.
    /// </summary>
    public static string CommonAssetBundleName = "CommonAssetBundle";
    
    /// <summary>
    /// アセットバンドルのダウンロードURLを生成する
    /// </summary>
    private string ASSET_BUNDLE_URL(string name, string suffix)
    {
        // Concatenates base, name, ".unity3d" and suffix; name "Foo" with suffix "?crc=123" gives
        // the base URL followed by "Foo.unity3d?crc=123".
        return ConnectDefine.ASSET_BUNDLE_URL + name + ".unity3d" + suffix;
    }
    
    /// <summary>
    /// Bookkeeping for one bundle, stored in m_LoadList under the bundle name.
    /// </summary>
    private class BundleManager
    {
        public TYPE type;
        /// <summary>
        /// Number of requests that have been registered but not yet finished in DownloadAndCache;
        /// each finished request takes one off.
        /// </summary>
        public int count;
        /// <summary>
        /// True while one DownloadAndCache fetches this name; later requests for the same name wait
        /// on it and then reuse the stored bundle.
        /// </summary>
        public bool downloading;
        public AssetBundle bundle;
    }
    /// <summary>
    /// Static, so entries are shared by all callers; keys are file names without path or extension,
    /// with a trailing _AutoMask removed.
    /// </summary>
    private static Dictionary<string, BundleManager> m_LoadList = new Dictionary<string, BundleManager>();

    public delegate void LoadCallback(AssetBundle bundle);


    /// <summary>
    /// アセットバンドルマネージャのリセット処理
    /// </summary>
    public void ResetAll(bool downloadCommonAssetBundle = true)
    {
        // Unloads every tracked bundle first, so no bundle from before the reset stays in memory
        // next to the new list.
        UnLoadAll();
        
        // A list download that is already running is not started twice; that download will also
        // replace the common bundle.
        if ( downloadCommonAssetBundle && !DownloadListDownloading )
        {
            StartCoroutine(DownloadAssetBundleDownloadList());
        }
    }


    protected override void Init()
    {
        // Keeps the manager and its running coroutines alive across scene loads.
        GameObject.DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Use this for initialization
    /// </summary>
    void Start()
    {
    }
    
    public static void ReStart()
    {
        if ( Instance.DownloadListDownloading )
        {
            return;
        }

        // The flag is set before the coroutine starts, so a second ReStart in the same frame
        // returns early.
        Instance.DownloadListDownloading = true;
        Instance.StartCoroutine( Instance.DownloadAssetBundleDownloadList() );
    }

    public static bool IsReady()
    {
        return Instance.HasAssetBundleDownloadList();
    }

    public static bool IsInitError()
    {
        // Reports an error only when no download is running and the list or common bundle is still
        // missing; during a running download this returns false.
        if ( !Instance.HasAssetBundleDownloadList() && 
             !Instance.DownloadListDownloading )
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// List asset holding name, CRC and version per bundle; null until the list download succeeds.
    /// </summary>
    private AssetBundleDLList DownloadList;
    private bool DownloadListDownloading = false;
    private AssetBundle CommonAssetBundle;
    /// <summary>
    /// Count of DownloadAndCache fetches in progress, compared with MaxActiveWWWCount to throttle
    /// new ones.
    /// </summary>
    private int NowActiveWWWCount;

    /// <summary>
    /// アセットバンドルリストのダウンロード処理をおこなう
    /// </summary>
    IEnumerator DownloadAssetBundleDownloadList()
    {
        // Clearing the list keeps HasAssetBundleDownloadList false for the whole download, and the
        // flag makes DownloadResource callers wait.
        DownloadListDownloading = true;
        DownloadList = null;
        // キャッシュの初期化が終了するまで待つ
        while (!Caching.ready)
        {
            yield return null;
        }
        // ダウンロードするアセットバンドルのURLを取得する
        ConnectDefine.AssetBundleURL = string.Empty;
        // Set from inside the server callback and polled below, since the callback may run on a
        // later frame.
        bool complete = false;
        bool isError = false;
        // The callback reads the URL under "AssetConnectionData" and then "url"; a failed result
        // or any missing level leaves the URL empty and marks an error.
        new ConnectGetAssetConnection(
            this,
            ( connect, response ) =>
            {
                // 返答データがない場合はダウンロード失敗
                if ( response.result )
                {
                    var hash = response.data.ToObject();
                    if ( hash != null && hash.GetJsonType() != JsonType.None )
                    {
                        var data = hash.GetField( "AssetConnectionData" );
                        if ( data != null )
                        {
                            var result = data.GetField( "url" );
                            if ( result != null )
                            {
                                ConnectDefine.AssetBundleURL = result.ToString();
                            }
                        }
                    }
                }

                if ( ConnectDefine.HasAssetBundleURL  )
                {
                    complete = true;
                }
                else
                {
                    Debug.LogError( "アセットバンドルURLのダウンロードにエラーがありました:" );
                    isError = true;
                }
            });
        // 完了するまでwait
        while (!complete)
        {
            // Polls each frame; on error the flag is cleared and startup stops, so IsInitError
            // becomes true.
            yield return null;
            if (isError)
            {
                DownloadListDownloading = false;
                yield break;
            }
        }
        
        // アセットバンドルのダウンロードリスト取得
        string listUrl = ASSET_BUNDLE_URL(ConnectDefine.ASSET_BUNDLE_LIST_FILE, "?time="+DateTime.Now.Ticks.ToString());
        {
            WWW www = null;
            yield return StartCoroutine(WWWLoadWithTimeout(listUrl, ( WWW result) => { www = result; }));
            if ( www == null || !www.isDone || !string.IsNullOrEmpty(www.error))
            {
                Debug.LogError( "アセットバンドルリストのダウンロードにエラーがありました:" + listUrl + ":" + www.error );
                DownloadListDownloading = false;
                yield break;
            }
            var bundle = www.assetBundle;
            // A copy of the main asset is kept because the Unload(true) below destroys objects
            // loaded from the bundle.
            DownloadList = Instantiate(bundle.mainAsset) as AssetBundleDLList;
            bundle.Unload(true);

            SingletonMonoBehaviour<WWWDisposer>.Instance.AddWWWToDispose( www );
        }

        // The previous common bundle and its loaded objects are released before the new one is
        // fetched.
        if ( CommonAssetBundle )
        {
            CommonAssetBundle.Unload( true );
            CommonAssetBundle = null;
        }

        uint crc = 0;
        int version = 0;
        // When the name is not in the list, crc and version both stay 0.
        GetCrcAndVersionOfAssetBundle( CommonAssetBundleName, out crc, out version );
        var _url = ASSET_BUNDLE_URL( CommonAssetBundleName, "?crc=" + crc.ToString() );
        {
            WWW www = null;
            yield return StartCoroutine(LoadFromCacheOrDownloadWithTimeOut(_url, version, crc, (WWW result) => { www = result; }));
            if ( www == null || !www.isDone || !string.IsNullOrEmpty(www.error))
            {
                Debug.LogError( "共通アセットバンドルダウンロードにエラーがありました:" + _url + ":" + www.error );
                DownloadListDownloading = false;
                yield break;
            }
            CommonAssetBundle = www.assetBundle;

            var objs = CommonAssetBundle.LoadAll();
            // Shaders are warmed after every asset of the common bundle has been loaded.
            Shader.WarmupAllShaders();
            
            SingletonMonoBehaviour<WWWDisposer>.Instance.AddWWWToDispose( www );
        }
        
        // Cleared only after both downloads, so waiting DownloadResource callers resume when
        // IsReady can be true.
        DownloadListDownloading = false;
    }
    
    /// <summary>
    /// アセットバンドルリストを取得済みであるかどうかを取得する
    /// </summary>
    public bool HasAssetBundleDownloadList()
    {
        // Both parts are required; a list without the common bundle still counts as not ready.
        return DownloadList != null && CommonAssetBundle != null;
    }
    
    public bool IsAssetBundleListDownloading()
    {
        return DownloadListDownloading;
    }

    /// <summary>
    /// Strips a trailing "_AutoMask" so such resources share the bundle of the base name;
    /// "Hero_AutoMask" becomes "Hero" and true is returned.
    /// </summary>
    public bool ConverResourceNameToAssetBundleName( ref string name )
    {
        // AUTOマスクの指定であれば、アセットバンドル名から
        // 拡張を剥がして処理する
        if ( name.EndsWith("_AutoMask") )
        {
            name = name.Substring(0, name.Length - "_AutoMask".Length);
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// 指定されたアセットバンドルをロードする
    /// </summary>
    public void Load(string resource_name, LoadCallback proc, int frame = 0, TYPE type = TYPE.AD_HOC)
    {
        // Path and extension are dropped, so "Chara/Hero.prefab" maps to the key "Hero".
        string name = Path.GetFileNameWithoutExtension(resource_name);
        ConverResourceNameToAssetBundleName( ref name );


        // Each call adds one reference; two Loads of the same name before either finishes give
        // count 2, and each DownloadAndCache finish takes one off.
        if (m_LoadList.ContainsKey(name))
        {
            m_LoadList[name].count++;
        }
        else
        {
            var b = new BundleManager();
            b.type = type;
            b.count = 1;
            b.downloading = false;
            m_LoadList.Add(name, b);
        }
        
        // Returns at once; proc is called later, with null if the download fails.
        StartCoroutine(DownloadResource(name, proc));
    }
    
    public delegate void LoadResorceCallback(UnityEngine.Object res);

    /// <summary>
    /// Wraps Load and resolves a single asset from the returned bundle; name goes to Load
    /// unchanged, which strips its path and extension for the key.
    /// </summary>
    public static void LoadResource(string name, LoadResorceCallback callback, TYPE type = TYPE.AD_HOC)
    {
        Instance.Load
        (
            name,
            (bundle) =>
            {
                if (bundle == null)
                {
                    callback(null);
                    return;
                }
                // Compares the name as given with the main asset's name; otherwise GetResource
                // strips path and extension and loads by that name.
                if (bundle.mainAsset && bundle.mainAsset.name == name)
                {
                    callback(bundle.mainAsset);
                }
                else
                {
                    UnityEngine.Object t = AssetBundleManager.GetResource(name, bundle);
                    callback(t);
                }
            },
            0,
            type
        );
    }

    /// <summary>
    /// Bundle アンロード注意！(フレーム単位でアンロードされないようにwaitをいれる必要あり)
    /// </summary>
    public IEnumerator LoadCoroutine(string resource_name, LoadCallback proc, int frame = 0, TYPE type = TYPE.AD_HOC)
    {
        string AssetBundleName = Path.GetFileNameWithoutExtension(resource_name);
        ConverResourceNameToAssetBundleName( ref AssetBundleName );

        if (m_LoadList.ContainsKey(AssetBundleName))
        {
            m_LoadList[AssetBundleName].count++;
        }
        else
        {
            BundleManager _data = new BundleManager();
            _data.type = type;
            _data.count = 1;
            _data.downloading = false;
            m_LoadList.Add(AssetBundleName, _data);
        }

        // Yielding lets the caller continue only after proc has run.
        yield return StartCoroutine(DownloadResource(AssetBundleName, proc));
    }

    /// <summary>
    /// Releases the bundle at once regardless of its count and removes its entry; an entry with no
    /// bundle yet, such as one still downloading, is left in place.
    /// </summary>
    public void UnloadAssetBundle(string resource_name, bool unloadAllLoadedObject = false)
    {
        string name = Path.GetFileNameWithoutExtension(resource_name);
        ConverResourceNameToAssetBundleName( ref name );

        if (!m_LoadList.ContainsKey(name))
        {
            return;
        }
        if (!m_LoadList[name].bundle)
        {
            return;
        }
        m_LoadList[name].bundle.Unload(unloadAllLoadedObject);
        m_LoadList[name].bundle = null;
        m_LoadList.Remove(name);
    }
    

    /// <summary>
    /// 指定したパスとアセットバンドルからリソース取得
    /// </summary>
    public static UnityEngine.Object GetResource(string path, AssetBundle bundle)
    {
        if (bundle != null)
        {
            string name = Path.GetFileNameWithoutExtension(path);

            //※注 UnityEngine.Object.name で取得したオブジェクト名が
            //     最大31文字である問題に対応するため、mainAsset の名前が、
            //     オブジェクト名と同じであれば、mainAsset アセットを返すようにしております。
            if ( bundle.mainAsset && bundle.mainAsset.name == name )
            {
                return bundle.mainAsset;
            }
            // Loads by file name without extension, so "Effects/Fire.prefab" asks the bundle for
            // "Fire".
            return bundle.Load(name);
        }
        return null;
    }

    /// <summary>
    /// AssetBundle取得
    /// </summary>
    public static AssetBundle GetAssetBundle(string name)
    {
        // This lookup does not strip _AutoMask, so such names look up their own key rather than
        // the base bundle.
        name = Path.GetFileNameWithoutExtension(name);
        if (!m_LoadList.ContainsKey(name))
        {
            return null;
        }
        return m_LoadList[name].bundle;
    }

    /// <summary>
    /// アセットバンドルのダウンロード処理
    /// </summary>
    IEnumerator DownloadResource(string resource_name, LoadCallback proc)
    {
        // Waits for any running list download, then starts one if the list or common bundle is
        // still missing.
        while ( IsAssetBundleListDownloading() )
        {
            yield return null;
        }
        
        if ( !HasAssetBundleDownloadList() )
        {
            // If this fails, DownloadAndCache still runs, with crc and version 0 because no list
            // is held.
            yield return StartCoroutine(DownloadAssetBundleDownloadList());
        }
                
        yield return StartCoroutine(DownloadAndCache(resource_name, proc));
    }


    /// <summary>
    /// アセットバンドルのダウンロードおよびキャッシュ処理
    /// </summary>
    IEnumerator DownloadAndCache(string name, LoadCallback proc)
    {
        // キャッシュの初期化が終了するまで待つ
        while (!Caching.ready)
        {
            yield return null;
        }

        // Requests for a name that is being fetched wait here and then take the stored bundle
        // instead of fetching again.
        while (m_LoadList.ContainsKey(name) && m_LoadList[name].downloading)
        {
            yield return null;
        }

        // UnLoadAll dropped the entry while this request waited, so it ends as a failed load.
        if (!m_LoadList.ContainsKey(name))
        {
            if (proc != null)
            {
                proc(null);
            }
            yield break;
        }

        // A bundle already in memory is handed out and this request's reference is released.
        if (m_LoadList[name].bundle != null)
        {
            if (proc != null)
            {
                proc(m_LoadList[name].bundle);
            }
            
            m_LoadList[name].count--;
            // An AD_HOC bundle is unloaded as soon as its last request is served; Unload(false)
            // keeps assets already loaded from it, so proc must take what it needs before
            // returning.
            if ( m_LoadList[name].count == 0 && m_LoadList[name].type == TYPE.AD_HOC )
            {
                m_LoadList[name].bundle.Unload(false);
                m_LoadList[name].bundle = null;
                m_LoadList.Remove(name);
            }
        }
        else
        {
            uint crc = 0;
            int version = 0;
            GetCrcAndVersionOfAssetBundle( name, out crc, out version );
            // Kept so a replaced or removed entry can be detected after the download.
            BundleManager entry = m_LoadList[name];
            m_LoadList[name].downloading = true;
            string _url = ASSET_BUNDLE_URL( name, "?crc=" + crc.ToString() );
            while (this.NowActiveWWWCount > MaxActiveWWWCount)
            {
                yield return null;
            }
            
            ++NowActiveWWWCount;
            WWW www = null;
            AssetBundle bundle = null;
            // The callback stores the final WWW, which may be unfinished after a timeout.
            yield return StartCoroutine(LoadFromCacheOrDownloadWithTimeOut(_url, version, crc, (WWW result) => { www = result; }));
            // A failed or timed-out download leaves bundle null, and proc receives null.
            if (www.isDone && string.IsNullOrEmpty(www.error))
            {
                bundle = www.assetBundle;
            }
            // proc runs before the entry is checked, so it gets the bundle even when the entry was
            // dropped meanwhile.
            if (proc != null)
            {
                proc(bundle);
            }

            --NowActiveWWWCount;
            BundleManager current;
            // The entry was removed or replaced during the download, so the bundle is not stored
            // and is unloaded here.
            if (!m_LoadList.TryGetValue(name, out current) || current != entry)
            {
                if ( bundle )
                {
                    bundle.Unload(false);
                }
                SingletonMonoBehaviour<WWWDisposer>.Instance.AddWWWToDispose( www );
                yield break;
            }

            m_LoadList[name].downloading = false;
            m_LoadList[name].bundle = bundle;
            
            m_LoadList[name].count--;
            // With count 1 and type AD_HOC, the bundle is unloaded right after proc and the entry
            // removed; other types stay stored at count 0.
            if ( m_LoadList[name].count == 0 && m_LoadList[name].type == TYPE.AD_HOC)
            {
                if ( bundle )
                {
                    bundle.Unload(false);
                }
                bundle = null;
                m_LoadList.Remove(name);
            }
            
            SingletonMonoBehaviour<WWWDisposer>.Instance.AddWWWToDispose( www );
        }
    }

    /// <summary>
    /// Lifetime class of a bundle: DownloadAndCache unloads AD_HOC at count zero, and
    /// UnLoadBattleAssetBundle unloads BATTLE.
    /// </summary>
    public enum TYPE
    {
	    AD_HOC = 0,
	    BATTLE = 1,
	    RESIDENT = 2,
	    AUTO = 3,
    }

    /// <summary>
    /// URLのWWWロードをタイムアウト付きで実行するコルーチン
    /// </summary>
    IEnumerator WWWLoadWithTimeout(string _url, Action<WWW> callback, float timeoutSec = 3.0f, int retry = 1, float timeoutAdd = 3.0f)
    {
        var www = new WWW(_url);
        float prevProgress = 0.0f;
        float silenceTime = 0.0f;
        while(!www.isDone){
            // A progress value that stays the same across frames counts as a stall; any change
            // resets the stall timer.
            if(prevProgress != www.progress)
            {
                prevProgress = www.progress;
                silenceTime = 0.0f;
            }
            else
            {
                silenceTime += Time.deltaTime;
                // After a stall longer than timeoutSec the request is replaced and the limit grows
                // by timeoutAdd; with the defaults that is 3 s first, 6 s on the one retry, then
                // it gives up.
                if(silenceTime > timeoutSec)
                {
                    if(retry-- > 0)
                    {
                        SingletonMonoBehaviour<WWWDisposer>.Instance.AddWWWToDispose( www );
                        www = new WWW(_url);
                        prevProgress = 0.0f;
                        silenceTime = 0.0f;
                        timeoutSec += timeoutAdd;
                    }
                    else
                    {
                        // Breaking out leaves www not done, which callers check through isDone.
                        break;
                    }
                }
            }
            yield return null;
        }
        // The callback gets the last WWW whether or not it finished; the caller hands it to
        // WWWDisposer.
        callback( www );
    }

    /// <summary>
    /// URLとversion、crcを指定してWWWでキャッシュのロードをタイムアウト付きで実行するコルーチン
    /// </summary>
    IEnumerator LoadFromCacheOrDownloadWithTimeOut(string _url, int version, uint crc, Action<WWW> callback, float timeoutSec = 3.0f, int retry = 1, float timeoutAdd = 3.0f)
    {
        // Same stall and retry logic as WWWLoadWithTimeout, but through Unity's cache keyed by URL
        // and version, with the CRC checked on download.
        var www = WWW.LoadFromCacheOrDownload(_url, version, crc);
        float prevProgress = 0.0f;
        float silenceTime = 0.0f;
        while(!www.isDone){
            if(prevProgress != www.progress)
            {
                prevProgress = www.progress;
                silenceTime = 0.0f;
            }
            else
            {
                silenceTime += Time.deltaTime;
                if(silenceTime > timeoutSec)
                {
                    if(retry-- > 0)
                    {
                        SingletonMonoBehaviour<WWWDisposer>.Instance.AddWWWToDispose( www );
                        www = WWW.LoadFromCacheOrDownload(_url, version, crc);
                        prevProgress = 0.0f;
                        silenceTime = 0.0f;
                        timeoutSec += timeoutAdd;
                    }
                    else
                    {
                        break;
                    }
                }
            }
            yield return null;
        }
        callback( www );
    }
    
    /// <summary>
    /// 戦闘用アセットバンドルのうち未使用のものをアンロードする
    /// </summary>
    public static void UnLoadBattleAssetBundle()
    {
        // Keys are collected first because removing from the dictionary while enumerating it would
        // throw.
        List<string> unloadKeys = new List<string>();
        foreach ( var v in m_LoadList )
        {
            // Only battle bundles with no requests in flight are dropped; Unload(true) also
            // destroys objects loaded from them.
            if ( v.Value.type == TYPE.BATTLE && v.Value.count == 0 )
            {
                if ( v.Value.bundle )
                {
                    v.Value.bundle.Unload(true);
                }
                unloadKeys.Add(v.Key);
            }
        }
        foreach ( var key in unloadKeys )
        {
            m_LoadList.Remove(key);
        }
    }

    /// <summary>
    /// UNLOAD全てのロード済みアセットリソース
    /// </summary>
    public static void UnLoadAll()
    {
        // Unload(true) destroys objects loaded from each bundle, and clearing the map makes
        // in-flight downloads discard their results.
        foreach ( var v in m_LoadList )
        {
            if ( v.Value.bundle )
            {
                v.Value.bundle.Unload(true);
            }
        }
        m_LoadList.Clear();
        // IsAlive is checked because this static method can run when no instance exists.
        if ( SingletonMonoBehaviour<AssetBundleManager>.IsAlive() &&
            SingletonMonoBehaviour<AssetBundleManager>.Instance.CommonAssetBundle != null )
        {
            // The reference is not cleared, so HasAssetBundleDownloadList can stay true; ResetAll's
            // download, or the one already running, replaces it.
            SingletonMonoBehaviour<AssetBundleManager>.Instance.CommonAssetBundle.Unload( true );
        }
    }

    void OnDestroy()
    {
    }

    bool GetCrcAndVersionOfAssetBundle( string name, out uint crc, out int version )
    {
        // Zeros are returned whenever the list is missing or the name is not found; the bool
        // result tells these cases from a match.
        crc = 0;
        version = 0;
        if ( !DownloadList )
        {
            return false;
        }

        // Linear search; the first entry with a matching name wins.
        foreach ( var ad in DownloadList.crcList )
        {
            if ( ad.abName == name )
            {
                crc = System.Convert.ToUInt32( ad.crc );
                version = ad.version;
                return true;
            }
        }
        return false;
    }
    
    
    #region 常駐アセットのダウンロード処理
    
    /// <summary>
    /// 常駐アセットのエラー判定
    /// </summary>
    public bool isResidentResourceDownloadError
    {
        get
        {
            // True if either resident download has failed.
            return FontManager.isDownloadError || SsAssetBundleManager.isDownloadError;
        }
    }

    /// <summary>
    /// 常駐アセットのダウンロードのダウンロードプログレス
    /// </summary>
    public float ResidentResourceDownloadProgress
    {
        // Fonts done and SS at 0.5 give (1.0 + 0.5) / 2 = 0.75.
        get
        {
            // それぞれのprogressが終わっていれば 1.0 になっている
            var sum = FontManager.DownloadProgress + 
                      SsAssetBundleManager.DownloadProgress;

            // 常駐アセットの管理数で割る
            return sum / 2;
        }
    }

    /// <summary>
    /// ダウンロードのステータスをリセットする処理
    /// </summary>
    public void ResetDownloadAsset()
    {
        FontManager.ResetDownloadAsset();
        SsAssetBundleManager.ResetDownloadAsset();
    }

    /// <summary>
    /// 常駐アセットダウンロード処理スタート
    /// </summary>
    public void StartResidentResourceDownload()
    {
        StartCoroutine(ResidentResourceDownload());
    }

    /// <summary>
    /// 常駐アセットのダウンロードを制御するコルーチン
    /// </summary>
    private IEnumerator ResidentResourceDownload()
    {
        // The downloads run one after the other, and the SS download starts only after font
        // progress reaches 1.0; if progress never reaches 1.0, the coroutine keeps waiting.
        FontManager.StartDownload( this );
        // FONTは１つのアセットであるので、ダウンロードしきるまで
        while ( FontManager.DownloadProgress < 1.0f )
        {
            yield return null;
        }
        SsAssetBundleManager.StartDownload( this );
        // SS側はプログレスを見て完了を待つ
        while ( SsAssetBundleManager.DownloadProgress < 1.0f )
        {
            yield return null;
        }
    }

    #endregion
}
