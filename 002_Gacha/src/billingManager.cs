/*
 * Runs Google Play in-app purchase, consume and restore flows as a state machine driven once per
 * frame. A public request picks an ACTION, whose row in ActionStatusTable lists the STATUS steps
 * in order. SetStatus starts each step by calling the billing plugin, contacting the server, or
 * reporting success at once. Plugin events and server callbacks set the shared isSuccess flag, and
 * Update then moves to the next step of the row. Failures go through CallOnFailed, which clears
 * the action. Purchase data is kept in PlayerPrefs under CONNECT_INFO_KEY so a purchase cut off
 * before the server finish can be sent again by a later restore.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using System.Security.Cryptography;
using System.Text;


/// <summary>
/// Billing management.
/// IAB連携を行う管理クラス.
/// </summary>
public class BillingManager : MonoBehaviour
{
    /// <summary>
    /// GooglePlayのサービスから強制キルされた際にアイテムのリストア確認をマジックフラグで判定する
    /// このコメントが削除されてもみないでください＞◇＜
    /// </summary>
    public const string RESTORE_FLG_KEY = "Billing_restore";
    /// <summary>
    /// PlayerPrefs key holding connectInfo as a string. It is written after each plugin purchase or
    /// consume succeeds, read back by SendRestoreRequest, and deleted when a purchase or restore
    /// completes.
    /// </summary>
    public const string CONNECT_INFO_KEY = "BillingManager_connectInfo";

    /**
    * Billningサーバーの確認状態.
    */
    public enum STATUS
    {
        NONE = -1, /**< 確認待ち */
        SUPPORT, /**< IBAサーバーチェック */
        BUYCONSUME, /**< アイテム購入 */
        BUYNOCONSUME, /**< アイテム購入 */
        INVENTORY, /**< アイテム所持チェック */
        CONSUME, /**< アイテム消費 */
        CONSUMEALL, /**< アイテム消費(all) */
        RESTORE, /**< アイテム復元 */
        RESTORE_CONNECTFINISH_SET, /**< 復元処理時や内部データを整えただけの処理向け */
        CONNECTSTART, /**< アイテム購入処理開始確認（※これを通らない購入は全て失敗とみなす） */
        CONNECTFINISH, /**< サーバー処理完了※（※これを通らない購入は全て失敗とみなす） */
        BUYCOMPLETE, /**< アイテム購入完了か */
        RESTOREITEM, /**< アイテム復元完了か */
        ALREADYBUY_CHECK, /**< 復元処理処理（未完了の消費対象アイテムのリストア） */
        ACTIONCOMPLETE, /**< 総合的なActionが完了した際の確認タグ */
        /// <summary>
        /// WAIT_SEC is in no row of ActionStatusTable. When it is set, Update counts frame time up
        /// to waitTimeSec and then reports success by itself.
        /// </summary>
        WAIT_SEC
    }

    /**
    * あらかじめ決められたAction.
    */
    public enum ACTION
    {
        NONE = -1, /**< 選択なし */
        /// <summary>
        /// Values from INIT upward are used directly as row indices into ActionStatusTable (INIT=0
        /// … RESTORE=3), so the member order must match the row order. NONE (-1) is never used as
        /// an index because SetAction and Update both check for it first.
        /// </summary>
        INIT, /**< Init状態 */
        BUY_CONSUME, /**< 現金オブジェの購入（消費型） */
        BUY_NOCONSUME, /**< 現金オブジェの購入（消費型） */
        RESTORE  /**< 現金オブジェのリストア */
    }

    /**
    * エラーコード.
    * 今のところCodeは多少ごまかしてOKが帰ってくることがあるので参考程度に.
    */
    public enum ERROR_CODE
    {
        /// <summary>
        /// NONE is the value every SetStatus call resets to. OK is set only by the inventory and
        /// consume success events.
        /// </summary>
        NONE = -1, /**< エラーなし */
        OK, /**< 正常 */
        NO_SUPPORT, /**< BillingがAPP側（AndroidManifest）で有効になってない or　そもそも端末が対応しない */
        TIMEOUT, /**< BillingManagerがTimeout */
        INVENTORY_FAILED, /**< アイテム所持チェック */
        CANCEL, /**< ユーザーによるアプリケーションのキャンセルボタンクリックなど */
        CONSUME_FAILED, /**< アイテムの消費失敗 */
        RESTORE_FAILED, /**< リストア失敗 */
        /*以下サーバー通信でのエラーなど*/
        SERVER_PREPARATION, /**< サーバイベント準備かつ処理継続不可 */
        SERVER_MAINTENANCE, /**< サーバメンテナンスかつ処理継続不可 */
        SERVER_BUSY, /**< サーバビジーかつ処理継続不可 */
        CONNECT_ERROR, /**< サーバとの通信自体が失敗 */
        SAVEDATA_TAKEOVER, /**< セーブデータ引き継ぎがされる可能性が出たのでサーバトラブルのような終了をする */
        FINISH_CONNECT_FAILED,/**<購入処理は完了したがサーバへの通信に失敗した*/
        PROCESS_BREAK, /**<処理中にアプリケーションを中断した（戻る、バックボタンなど）*/
        APP_VERSIONUP, /** < アプリのバージョンアプ  */
    }

    /**
    * あらかじめ決められたAction状況列.
    */
    public static readonly STATUS[][] ActionStatusTable = {
        //Init
        new STATUS[] { STATUS.SUPPORT, STATUS.ACTIONCOMPLETE  },
        //Store
        new STATUS[] { STATUS.INVENTORY, STATUS.ALREADYBUY_CHECK, STATUS.CONNECTSTART, STATUS.BUYCONSUME, STATUS.CONSUME, STATUS.CONNECTFINISH, STATUS.BUYCOMPLETE },
        //StoreNoconsume
        new STATUS[] { STATUS.CONNECTSTART, STATUS.BUYNOCONSUME, STATUS.CONNECTFINISH, STATUS.BUYCOMPLETE },
        //Restore
        new STATUS[] { STATUS.INVENTORY, STATUS.CONNECTFINISH, STATUS.RESTOREITEM, STATUS.CONSUMEALL, STATUS.CONNECTFINISH, STATUS.RESTOREITEM, STATUS.ACTIONCOMPLETE }
    };

    /**
    * 通信成功時のデリゲートイベント.
    * @param purchase connectの purchase
    */
    public delegate void CallbackEventSuccess(string purchase);
    /**
    * 通信成功時のデリゲートイベント.
    * @param purchase connectの purchase
    */
    private static event CallbackEventSuccess OnSuccess;
    /**
    * 復元時のデリゲートイベント.
    * @param purchase connectの purchase
    */
    private static event CallbackEventSuccess OnRestore;
    /**
    * 失敗時のデリゲートイベント.
    * @param error ERROR_CODE
    */
    public delegate void CallbackEventFailed(ERROR_CODE code, string error);
    /**
    * 失敗時のデリゲートイベント.
    * @param purchase connectの error
    */
    private static event CallbackEventFailed OnFailed;
    /**
     * 完了時のデリゲートイベント.
     */
    public delegate void CallbackEventComplete();
    /**
    * 完了時のデリゲートイベント.
    */
    private static event CallbackEventComplete OnActionComplete;
    /**
     * 購入処理直後に処理待ち秒数を設ける時のデリゲートイベント
     */
    public delegate void CallbackEventConnectFinishWait();
    private static event CallbackEventConnectFinishWait OnConnectFinishWait;


    /// <summary>
    /// Seconds a WAIT_SEC step lasts; SetStatus copies it into waitTimeSec.
    /// </summary>
    const float WAIT_SEC_COUNT = 4.0f; //４秒
    const float TIMEOUT_COUNT = 10.0f; //10秒はあまり根拠がない

    /// <summary>
    /// Error of the current step. It is reset to NONE at every step start and set by the plugin
    /// failure and success events.
    /// </summary>
    public static ERROR_CODE billingError;
    static STATUS billingStatus;
    static ACTION billingAction;
    /// <summary>
    /// Position of the current step within the active action's row. It is reset to 0 by SetAction
    /// and moved forward one step per success by Update; ALREADYBUY_CHECK and CallOnRestoreItem
    /// also move it directly.
    /// </summary>
    static int actionStatusIndex = 0;
    /// <summary>
    /// Handshake between the asynchronous callbacks and Update. A callback sets it, and Update
    /// clears it and advances exactly one step, so it must not be set twice for one step.
    /// </summary>
    static bool isSuccess = false;
    static string errorStr;
    static bool timeoutFlg;

    static float connectTimer = -1.0f;

    static string publicKey;
    /// <summary>
    /// Purchase being processed. Its product id, receipt and signature are filled from plugin
    /// results and sent by CONNECTFINISH. A product id of "-1" tells CONNECTFINISH to skip the
    /// server call.
    /// </summary>
    public static BillingConnectInfo connectInfo;

    /// <summary>
    /// Product master set by Init or SetItemList. It supplies the ids for the inventory query and
    /// the type string that decides whether a product is consumable.
    /// </summary>
    static List<M_product> itemList;
    /// <summary>
    /// Purchases returned by the last successful inventory query. They are still owned, so they
    /// have not been consumed yet. It starts empty and is replaced, not appended to, on each query.
    /// </summary>
    static List<GooglePurchase> inventoryList = new List<GooglePurchase>();
    /// <summary>
    /// Scan position used by the CONSUMEALL loop in Update. It always points past the last purchase
    /// already picked, and SetAction resets it to 0.
    /// </summary>
    static int inventoryListIndex = 0;
    /// <summary>
    /// Product id passed to the plugin by the BUYCONSUME and BUYNOCONSUME steps.
    /// </summary>
    static string purchaseProductId;
    /// <summary>
    /// Product id passed to consumeProduct by the CONSUME and CONSUMEALL steps.
    /// </summary>
    static string consumeProductId;
    /// <summary>
    /// Product id reported to OnSuccess or OnRestore. It is set by the server finish or by consume
    /// success, and cleared right after it is reported.
    /// </summary>
    public static string completeProductId;

    /// <summary>
    /// Confirmation dialog built on first use by CreateDialog and reused afterwards.
    /// </summary>
    static MenuMessageDialog m_Dialog;

    // CONNECT接続を無効にする
    public static bool CONNECT_SKIP = false;
    // BILLING購入処理を無効にする
    public static bool BUY_SKIP = false;
    //次の消費処理で強制的に失敗させる
    public static bool FORCEERROR_CONSUME = false;
    /// <summary>
    /// The instance.
    /// </summary>
    protected static BillingManager instance;

    /// <summary>
    /// Starts at 1 second, but SetStatus(WAIT_SEC) always overwrites it with WAIT_SEC_COUNT before
    /// the timer runs.
    /// </summary>
    static float waitTimeSec = 1.0f;
    static float waitTimer = 0;

    /// <summary>
    /// Finds an existing manager in the scene and caches it. Unlike Create, it never adds one: with
    /// none present it logs an error and returns null.
    /// </summary>
    public static BillingManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = (BillingManager)FindObjectOfType(typeof(BillingManager));

                if (instance == null)
                {
                    Debug.LogError("Instance Error");
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// 復元フラグの保持地
    /// </summary>
    /// <returns><c>true</c>, if enable restore flag was ised, <c>false</c> otherwise.</returns>
    public static bool IsEnableRestoreFlag()
    {
        // Only the presence of the key matters; its stored value is ignored.
        return PlayerPrefs.HasKey(RESTORE_FLG_KEY);
    }
    /// <summary>
    /// Deletes the flag and saves at once so the removal survives an abrupt shutdown.
    /// </summary>
    public static void DeleteRestoreFlag()
    {
        PlayerPrefs.DeleteKey(RESTORE_FLG_KEY);
        PlayerPrefs.Save();
    }

    // Use this for initialization.
    private void Awake()
    {
        // The result includes this object itself, so a length above 1 means another manager
        // already exists. The newer object is destroyed, and the remaining one survives scene
        // loads.
        BillingManager[] objs = FindObjectsOfType(typeof(BillingManager)) as BillingManager[];
        if (objs.Length > 1)
        {
            UnityEngine.Object.Destroy(gameObject);
            return;
        }
        UnityEngine.Object.DontDestroyOnLoad(gameObject);
    }

    private void OnApplicationQuit()
    {
        Debug.Log("BillingManager_ApplicationQuit");
        GoogleIAB.unbindService();
    }

    /// <summary>
    /// Clears the active action and the pending product ids. PlayerPrefs and connectInfo are left
    /// untouched, so a saved purchase can still be restored.
    /// </summary>
    public static void Reset()
    {
        SetAction(ACTION.NONE);
        consumeProductId = null;
        purchaseProductId = null;
    }
    /// <summary>
    /// Runs the INIT action again with the key and item list stored by the last Init call.
    /// </summary>
    public static void Init()
    {
        Init(publicKey, itemList);
    }
    /// <summary>
    /// Makes sure a manager component exists, stores the key and product list, then starts INIT.
    /// That runs SUPPORT (plugin init with the key) followed by ACTIONCOMPLETE.
    /// </summary>
    public static void Init(string key, List<M_product> item)
    {
        Create();
        if (instance == null)
        {
            instance = (BillingManager)FindObjectOfType(typeof(BillingManager));

            if (instance == null)
            {
                (new GameObject("BillingManager")).AddComponent<BillingManager>();
            }
        }

        publicKey = key;
        itemList = item;

        SetAction(ACTION.INIT);
    }

    /// <summary>
    /// Replaces the product list without restarting any action.
    /// </summary>
    public static void SetItemList(List<M_product> item)
    {
        itemList = item;
    }

    /// <summary>
    /// Adds a new BillingManager game object only if none is found in the scene. Its Awake then
    /// marks it to persist across scenes.
    /// </summary>
    public static void Create()
    {
        if (instance == null)
        {
            instance = (BillingManager)FindObjectOfType(typeof(BillingManager));
            if (instance == null)
            {
                (new GameObject("BillingManager")).AddComponent<BillingManager>();
            }
        }
    }

    /// <summary>
    /// Advances the active action one step per frame at most, once the current step has reported
    /// success.
    /// </summary>
    void Update()
    {
        // For example, with waitTimeSec 4 and 60 frames per second, success is raised on about the
        // 241st frame, after the sum passes 4.
        if (billingStatus == STATUS.WAIT_SEC)
        {
            waitTimer += Time.deltaTime;
            if (waitTimer > waitTimeSec)
            {
                waitTimer = 0;
                isSuccess = true;
            }
        }

        // The flag is cleared before advancing so a single success report moves exactly one step.
        if (isSuccess == true && billingAction != ACTION.NONE)
        {
            isSuccess = false;

            STATUS[] status = ActionStatusTable[(int)billingAction];

            // The log shows a 1-based position: after the first success in the 4-step
            // BUY_NOCONSUME row, it prints 2/4 and the step becomes BUYNOCONSUME.
            actionStatusIndex++;
            Debug.Log("BillingManager_update " + billingAction + " " + (actionStatusIndex + 1) + "/" + status.Length);
            if (actionStatusIndex < status.Length)
            {
                STATUS nextStatus = status[actionStatusIndex];
                Debug.Log("_____set_"+ status[actionStatusIndex]);
                //restore
                if (status[actionStatusIndex] == STATUS.CONSUMEALL)
                {
                    Debug.Log("Check InventoryList " + inventoryListIndex + "/" + inventoryList.Count);
                    int searchIndex = -1;

                    // Scans forward from inventoryListIndex for the next consumable purchase. It
                    // copies that purchase's data into connectInfo, so the CONNECTFINISH that
                    // follows the consume sends it, and into consumeProductId for the consume
                    // call. Non-consumable purchases are passed over.
                    if (inventoryListIndex < inventoryList.Count)
                    {
                        while (inventoryListIndex < inventoryList.Count)
                        {
                            if (IsItemConsume(inventoryList[inventoryListIndex].productId) != false)
                            {
                                connectInfo.buyProductId = inventoryList[inventoryListIndex].productId;
                                connectInfo.buyReceipt = inventoryList[inventoryListIndex].originalJson;
                                connectInfo.buySignature = inventoryList[inventoryListIndex].signature;
                                consumeProductId = inventoryList[inventoryListIndex].productId;
                                Debug.Log(consumeProductId);
                                searchIndex = inventoryListIndex;

                                break;
                            }
                            inventoryListIndex++;
                        }

                        // Moves the index past the chosen purchase so the next round continues
                        // after it.
                        if (searchIndex != -1)
                        {
                            inventoryListIndex++;
                            nextStatus = STATUS.CONSUMEALL;
                        }
                        else
                        {
                            // No consumable purchase is left, so the step jumps to the row's last
                            // entry. For RESTORE that entry is ACTIONCOMPLETE, which skips the
                            // second CONNECTFINISH and RESTOREITEM.
                            actionStatusIndex = status.Length - 1;
                            nextStatus = status[actionStatusIndex];
                        }
                    }
                    else
                    {
                        actionStatusIndex = status.Length - 1;
                        nextStatus = status[actionStatusIndex];
                    }
                }

                // No row contains NONE, but if one did it would be skipped by raising success
                // again.
                if (nextStatus != STATUS.NONE)
                {
                    SetStatus(nextStatus);
                }
                else
                {
                    isSuccess = true;
                }
            }
            else
            {
                // Reached only if the last step leaves the action active. BUYCOMPLETE and
                // ACTIONCOMPLETE already clear it themselves.
                SetAction(ACTION.NONE);
            }

        }
    }

    /**
    *  通信成功時のデリゲートを登録する.
    *       @param func resop RpcbaseCallBack
    */
    public static void SetCallbackFuncOnSuccess(CallbackEventSuccess func)
    {
        // Assignment replaces any handler registered before rather than adding to it, and passing
        // null removes it. The same holds for the other setters below.
        OnSuccess = func;
    }
    /**
     *  復元成功時のデリゲートを登録する.
     *       @param func resop RpcbaseCallBack
     */
    public static void SetCallbackFuncOnRestore(CallbackEventSuccess func)
    {
        OnRestore = func;
    }
    /**
    *  失敗時のデリゲートを登録する.
    *       @param func resop RpcbaseCallBack
    */
    public static void SetCallbackFuncOnFailed(CallbackEventFailed func)
    {
        OnFailed = func;
    }
    /**
     *  完了時のデリゲートを登録する.
     *       @param func resop RpcbaseCallBack
     */
    public static void SetCallbackFuncOnActionComplete(CallbackEventComplete func)
    {
        OnActionComplete = func;
    }

    /**
     *  接続完了直後の待機デリゲートを登録する.
     *       @param func resop RpcbaseCallBack
     */
    public static void SetCallbackFuncOnConnectFinishWait(CallbackEventConnectFinishWait func)
    {
        OnConnectFinishWait = func;
    }
    /**
     *  商品一を返す.
     */
    static string[] GetListProductId()
    {
        // Returns every product's platform id in itemList order for the inventory query, or null
        // when no list was given.
        if (itemList == null) return null;
        string[] s = new string[itemList.Count];
        for (int i = 0; i < s.Length; i++)
        {
            s[i] = itemList[i].platform_product_id;
        }
        return s;
    }

    /**
    *  商品一を返す.
    */
    static string[] GetListProductId(BillingItemInfo.TYPE tp)
    {
        // Filters by the exact type strings "consumable" and "noconsumable". It returns null
        // rather than an empty array when nothing matches.
        if (itemList == null) return null;
        List<string> s = new List<string>();
        for (int i = 0; i < itemList.Count; i++)
        {
            if (itemList[i].type == "consumable" && tp == BillingItemInfo.TYPE.CONSUME)
            {
                s.Add(itemList[i].platform_product_id);
            }
            else if (itemList[i].type == "noconsumable" && tp == BillingItemInfo.TYPE.NO_CONSUME)
            {
                s.Add(itemList[i].platform_product_id);
            }
        }
        if (s.Count < 1)
        {
            return null;
        }
        return s.ToArray();
    }
    /**
     *  現金ジェム消費の有無を確認する
     */
    static bool IsItemConsume(string id)
    {
        // The first product with a matching platform id decides the answer. An id that is not in
        // the list counts as non-consumable.
        foreach (M_product p in itemList)
        {
            if (p.platform_product_id == id)
            {
                if (p.type == "consumable")
                {
                    return true;
                }
                return false;
            }
        }
        return false;
    }

    /**
     *  次回リストア対象アイテムのリストを取得する
     */
    public static List<string> GetInventoryItems()
    {
        // Product ids of the last inventory result, in order and with duplicates kept.
        if (inventoryList == null) return null;
        List<string> items = new List<string>();
        foreach (GooglePurchase p in inventoryList)
        {
            items.Add(p.productId);
        }
        return items;
    }
    /**
    *  現在のActionをセットする.
    */
    static void SetAction(ACTION act)
    {
        // Resets all per-action state before starting, so a new action never inherits the index,
        // scan position or result id of the previous one.
        billingAction = act;
        actionStatusIndex = 0;
        isSuccess = false;
        inventoryListIndex = 0;
        completeProductId = null;

        switch (billingAction)
        {
            case ACTION.NONE:
                {
                    SetStatus(STATUS.NONE);
                    connectTimer = -1.0f;
                    timeoutFlg = false;
                    isSuccess = false;
                }
                break;
            default:
                {
                    // For example, SendRestoreRequest sets RESTORE (3), row 3 starts with
                    // INVENTORY, and so the first thing it does is query the inventory.
                    STATUS[] status = ActionStatusTable[(int)billingAction];
                    SetStatus(status[actionStatusIndex]);
                }
                break;
        }
    }

    public static ACTION GetAction()
    {
        return billingAction;
    }

    public static STATUS GetStatus()
    {
        return billingStatus;
    }

    /**
    *  現在のStatusをセットする.
    */
    static void SetStatus(STATUS st)
    {
        // Every step start resets the error, timer and timeout flag. Most cases then begin
        // asynchronous work whose callback later raises isSuccess.
        Debug.Log("SetStatus : " + st);
        connectTimer = -1.0f;
        billingStatus = st;
        billingError = ERROR_CODE.NONE;
        timeoutFlg = true;
        switch (st)
        {
            // The success raised here is cleared again by SetAction(NONE) right after this call.
            case STATUS.NONE:
                {
                    timeoutFlg = false;
                    isSuccess = true;
                }
                break;
            case STATUS.WAIT_SEC:
                {
                    timeoutFlg = false;
                    waitTimeSec = WAIT_SEC_COUNT;
                    waitTimer = 0;
                }
                break;
            // Both report the id left by the preceding CONNECTFINISH. That id is null when the
            // server call was skipped, and in that case no handler runs.
            case STATUS.RESTOREITEM: CallOnRestoreItem(completeProductId); break;
            case STATUS.BUYCOMPLETE: CallOnSuccess(completeProductId); break;
            // Saved restore data is dropped only for RESTORE. The action is cleared before
            // OnActionComplete so the handler sees IsProcessing false and may start a new request.
            case STATUS.ACTIONCOMPLETE:
                {
                    timeoutFlg = false;
                    if (billingAction == ACTION.RESTORE)
                    {
                        PlayerPrefs.DeleteKey(CONNECT_INFO_KEY);
                        PlayerPrefs.DeleteKey(RESTORE_FLG_KEY);
                        PlayerPrefs.Save();
                    }
                    SetAction(ACTION.NONE);
                    if (OnActionComplete != null)
                    {
                        OnActionComplete();
                    }
                }
                break;

            // Asks the server whether the purchase may start before anything is bought.
            case STATUS.CONNECTSTART:
                {
                    completeProductId = null;
                    Dictionary<string, string> parameters = new Dictionary<string, string>();

                    Debug.Log("connectStart connectInfo" + connectInfo.ToString());
                    new ConnectPurchaseStart(Instance, connectInfo.buyProductId, (connect, response) =>
                    {
                        if (response.result)
                        {
                            bool isCheck = false;
                            LitJson.JsonData d = response.data.ToObject();
                            // The purchase goes ahead without asking only when the response has no
                            // PurchaseUseMuchData field. If the field is present, the user must
                            // confirm.
                            LitJson.JsonData md = d.GetField("PurchaseUseMuchData");
                            if (md != null)
                            {
                                isCheck = true;
                            }
                            if (isCheck)
                            {
                                string maxtotal = "0";
                                string beforeototal = "0";
                                LitJson.JsonData f = md.GetField("max_total_amount");
                                if (f != null)
                                {
                                    maxtotal = ConnectBase.GetJsonParam(f);
                                }
                                f = md.GetField("before_total_amount");
                                if (f != null)
                                {
                                    beforeototal = ConnectBase.GetJsonParam(f);
                                }
                                // A missing or non-numeric amount stays 0. For example, max "5000"
                                // and before "5000" give 5000 >= 5000, which selects the
                                // over-limit text. If both amounts are missing, 0 >= 0 selects it
                                // too.
                                int v = 0;
                                int max = 0;
                                int roman = 0;
                                if (int.TryParse(maxtotal, out v))
                                {
                                    max = v;
                                }
                                if (int.TryParse(beforeototal, out v))
                                {
                                    roman = v;
                                }
                                string message = StringTable.Instance.GetText("dialog_text_billing_limit");
                                if (roman >= max)
                                {
                                    message = StringTable.Instance.GetText("dialog_text_billing_over");
                                }
                                // The raw max amount string, not the parsed number, fills the
                                // text's {0} slot.
                                message = string.Format(message, maxtotal);
                                //メニューシーンの容量軽減のため必要になったタイミングで作る
                                CreateDialog();
                                m_Dialog.PlaySE();
                                m_Dialog.UseBG();

                                m_Dialog.Disp(string.Empty,
                                    message,
                                    MenuMessageDialog.Type.YesNo,
                                    (isYes) =>
                                    {
                                        // Yes advances to the purchase step. No ends the action as
                                        // CANCEL, which also removes the restore flag.
                                        if (isYes == true)
                                        {
                                            isSuccess = true;
                                        }
                                        else
                                        {
                                            CallOnFailed(ERROR_CODE.CANCEL, StringTable.Instance.GetText("dialog_text_billing_cancel"));
                                        }
                                    },
                                    0);
                            }
                            else
                            {
                                isSuccess = true;
                            }
                        }
                        else
                        {
                            // A server refusal shows the server's error text. Whatever the user
                            // taps, the action then fails as CANCEL.
                            CreateDialog();
                            m_Dialog.PlaySE();
                            m_Dialog.UseBG();
                            m_Dialog.Disp(string.Empty,
                                response.error,
                                MenuMessageDialog.Type.Ok,
                                (isYes) =>
                                {
                                    CallOnFailed(ERROR_CODE.CANCEL, StringTable.Instance.GetText("dialog_text_billing_cancel"));
                                },
                                0);
                        }
                    });
                }
                break;

            // Nothing to do; it advances at once.
            case STATUS.RESTORE_CONNECTFINISH_SET: isSuccess = true; break;

            case STATUS.CONNECTFINISH:
                {
                    // The server call is skipped when nothing was saved or the product id is "-1".
                    // Success is still raised, with a null result id, so the following BUYCOMPLETE
                    // or RESTOREITEM reports nothing.
                    if (PlayerPrefs.GetString(CONNECT_INFO_KEY) == string.Empty || connectInfo.buyProductId == "-1")
                    {
                        completeProductId = null;
                        isSuccess = true;
                        //一気に残り全部を消費する時に一番最後にこの処理が通ってしまうので、強制的に成功する
                        return;
                    }
                    Debug.Log("connectFinished connectInfo = " + PlayerPrefs.GetString(CONNECT_INFO_KEY));
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    // Null receipt or signature values are replaced by "-1" so both parameters
                    // always carry a value.
                    if (connectInfo.buyReceipt == null) connectInfo.buyReceipt = "-1";
                    if (connectInfo.buySignature == null) connectInfo.buySignature = "-1";
                    parameters.Add("signed_data", connectInfo.buyReceipt);
                    parameters.Add("signature", connectInfo.buySignature);

                    new ConnectPurchaseFinish(Instance, parameters, (connect, response) =>
                    {
                        if (response.result)
                        {
                            // The id is kept for the next step (BUYCOMPLETE or RESTOREITEM) to
                            // report. The saved CONNECT_INFO_KEY is deleted only there or at
                            // ACTIONCOMPLETE.
                            completeProductId = connectInfo.buyProductId;
                            isSuccess = true;
                            //売上計測用
                            int pr = BillingItemData.GetPriceFromProductId(connectInfo.buyProductId);
                            AdXTracking.SendAdXEvent("YOUR_ADX_EVENT_ID", "Sale", pr.ToString(), "");
                        }
                        else {
                            // The maintenance check by error code comes first, then the error
                            // text; any other failure is CONNECT_ERROR. CallOnFailed keeps
                            // CONNECT_INFO_KEY here, so a later restore can send the purchase
                            // again.
                            if (ResponseData.IsMaintenanceError(response.error_code))
                            {
                                CallOnFailed(ERROR_CODE.SERVER_MAINTENANCE, response.error);
                            }
                            else
                            {
                                switch (response.error)
                                {
                                    case "SERVER_PREPARATION":
                                        CallOnFailed(ERROR_CODE.SERVER_PREPARATION, response.error);
                                        break;
                                    default:
                                        CallOnFailed(ERROR_CODE.CONNECT_ERROR, response.error);
                                        break;
                                }

                            }
                        }
                    });
                }
                break;
            // The result arrives through purchaseSucceededEvent or purchaseFailedEvent. The
            // payload is read from PlayerPrefs at this moment.
            case STATUS.BUYCONSUME: GoogleIAB.purchaseProduct(purchaseProductId, PlayerPrefs.GetString("purchase_developer_payload")); break;
            case STATUS.BUYNOCONSUME: GoogleIAB.purchaseProduct(purchaseProductId, PlayerPrefs.GetString("purchase_developer_payload")); break;
            // Either the supported or the not-supported event advances the step, so INIT completes
            // in both cases.
            case STATUS.SUPPORT: GoogleIAB.init(publicKey); break;
            case STATUS.INVENTORY:
                {
                    string[] id = GetListProductId();
                    GoogleIAB.queryInventory(id);
                }
                break;
            //購入前に商品を既に保持しているかを確認する
            case STATUS.ALREADYBUY_CHECK:
                {
                    // If the product being bought is already owned, that is, bought but not
                    // consumed, its data is loaded and the index is set to one before CONSUME.
                    // Update then jumps straight there. For the Store row, CONSUME is at 4, so the
                    // index becomes 3 and CONNECTSTART and BUYCONSUME are skipped.
                    if (inventoryList.Count > 0)
                    {
                        switch (billingAction)
                        {
                            case ACTION.BUY_CONSUME:
                                {
                                    for (int i = 0; i < inventoryList.Count; i++)
                                    {
                                        if (inventoryList[i].productId == purchaseProductId)
                                        {
                                            Debug.Log("BillingManager : OneItem Restore  id=" + purchaseProductId);
                                            connectInfo.buyProductId = inventoryList[i].productId;
                                            connectInfo.buyReceipt = inventoryList[i].originalJson;
                                            connectInfo.buySignature = inventoryList[i].signature;
                                            consumeProductId = inventoryList[i].productId;

                                            //購入するアイテムが既に所持リストに存在したら消費から行う
                                            STATUS[] status = ActionStatusTable[(int)billingAction];
                                            for (int k = 0; k < status.Length; k++)
                                            {
                                                if (status[k] == STATUS.CONSUME)
                                                {
                                                    actionStatusIndex = k - 1;
                                                }
                                            }

                                            isSuccess = true;
                                            // This break leaves only the inner loop. The step
                                            // reports success whether or not a match was found.
                                            break;
                                        }
                                    }
                                    isSuccess = true;
                                }
                                break;
                            default: isSuccess = true; break;
                        }
                    }
                    else
                    {
                        isSuccess = true;
                    }
                }
                break;

            case STATUS.RESTORE: isSuccess = true; break;
            // In the Store row the id comes from purchaseSucceededEvent or ALREADYBUY_CHECK; in
            // CONSUMEALL it comes from the scan in Update. The result arrives through the consume
            // events.
            case STATUS.CONSUME:
            case STATUS.CONSUMEALL:
                {
                    Debug.Log("==exec consumeProduct== " + consumeProductId);
                    GoogleIAB.consumeProduct(consumeProductId);
                }
                break;
        }
    }

    /**
    * 現在処理中かを調べる
    * @return 処理中か否か.
    */
    public static bool IsProcessing()
    {
        // True from the moment a request starts until success, failure or completion clears the
        // action.
        return (ACTION.NONE != billingAction);
    }

    /**
    *  BillingManagerに購入リクエストをする.
    */
    public static void SendPurchaseRequest(BillingConnectInfo info)
    {
        // Runs the consumable row: inventory, owned-item check, server start, purchase, consume,
        // server finish, report.
        Create();
        connectInfo = info;
        purchaseProductId = info.buyProductId;
        Debug.Log("BuyRequest : " + purchaseProductId);

        // Marks a purchase as in progress before anything happens. Success, cancel, or failure at
        // CONNECTSTART removes it; other failures leave it for IsEnableRestoreFlag to find.
        PlayerPrefs.SetInt(RESTORE_FLG_KEY, 1);
        PlayerPrefs.Save();
        SetAction(ACTION.BUY_CONSUME);
    }
    /// <summary>
    /// Same as SendPurchaseRequest, but runs the shorter row with no inventory check and no
    /// consume.
    /// </summary>
    public static void SendPurchaseRequestNoConsume(BillingConnectInfo info)
    {
        Create();
        connectInfo = info;
        purchaseProductId = info.buyProductId;
        Debug.Log("BuyRequest : " + purchaseProductId);

        PlayerPrefs.SetInt(RESTORE_FLG_KEY, 1);
        PlayerPrefs.Save();
        SetAction(ACTION.BUY_NOCONSUME);
    }

    /**
    *  BillingManagerに復元リクエストをする.
    *  購入対象ではない商品の消費なども入る.
    */
    public static void SendRestoreRequest()
    {
        Create();

        // Restores the purchase left by an interrupted flow so the first CONNECTFINISH of the
        // restore row can send it.
        connectInfo = BillingConnectInfo.Parse(PlayerPrefs.GetString(CONNECT_INFO_KEY));
        Debug.Log("restore connectInfo = " + PlayerPrefs.GetString(CONNECT_INFO_KEY));

        // Restore row, by index: INVENTORY 0, CONNECTFINISH 1, RESTOREITEM 2, CONSUMEALL 3,
        // CONNECTFINISH 4, RESTOREITEM 5, ACTIONCOMPLETE 6. Steps 3–5 repeat once per consumable
        // purchase still owned.
        SetAction(ACTION.RESTORE);
    }

    /**
    *  成功をOnSuccessでCallしてAction完了する.
    */
    static void CallOnSuccess(string purchase)
    {
        // The handler runs only for a non-null id. The saved data and the action are cleared in
        // every case, which ends the purchase.
        timeoutFlg = false;
        if (purchase != null)
        {
            if (OnSuccess != null)
            {
                Debug.Log("Billing CallSuccess! " + purchase);
                OnSuccess(purchase);
            }
        }
        completeProductId = null;

        PlayerPrefs.DeleteKey(CONNECT_INFO_KEY);
        PlayerPrefs.DeleteKey(RESTORE_FLG_KEY);
        PlayerPrefs.Save();
        SetAction(ACTION.NONE);
    }

    /**
    *  リストア成功をOnRestoreでCallする.
    */
    static void CallOnRestoreItem(string purchase)
    {
        // Reports one restored item, then decides whether the consume loop repeats.
        timeoutFlg = false;
        Debug.Log("CallRestore : id " + purchase);
        if (purchase != null)
        {
            if (OnRestore != null)
            {
                OnRestore(purchase);
            }
        }
        completeProductId = null;
        //残りのアイテムがある時は通信しないようにconnectInfo.buyProductIdへ[-1] を入れている
        if (inventoryListIndex < inventoryList.Count)
        {
            connectInfo.buyProductId = "-1";
            PlayerPrefs.SetString(CONNECT_INFO_KEY, connectInfo.ToString());
        }
        else
        {
            PlayerPrefs.DeleteKey(CONNECT_INFO_KEY);
        }

        // An index above 2 means this is the RESTOREITEM at 5 that ends a consume round, not the
        // first one at 2. Setting it to 2 makes Update go to CONSUMEALL (3) again. For example,
        // with two consumables owned, the rounds run 3-4-5, 3-4-5, then 3 jumps to 6.
        if (actionStatusIndex > 2)
        {
            STATUS[] status = ActionStatusTable[(int)billingAction];
            for (int k = 0; k < status.Length; k++)
            {
                if (status[k] == STATUS.CONSUMEALL)
                {
                    actionStatusIndex = k - 1;
                }
            }
        }

        PlayerPrefs.Save();
        isSuccess = true;
    }


    /**
    *  失敗をOnFailedでCallしてAction完了する.
    */
    static void CallOnFailed(ERROR_CODE er, string erstr)
    {
        // Ends the active action with an error and notifies the failure handler.
        Debug.Log("BillingManager_ERROR! : " + erstr);
        timeoutFlg = false;
        // A failure still at CONNECTSTART means nothing was bought yet, so the restore flag is
        // dropped. CANCEL drops it too; other errors keep it.
        if (billingStatus == STATUS.CONNECTSTART)
        {
            PlayerPrefs.DeleteKey(RESTORE_FLG_KEY);
        }
        switch (er)
        {
            case ERROR_CODE.CANCEL:
                {
                    PlayerPrefs.DeleteKey(RESTORE_FLG_KEY);
                }
                break;
            default:
                {

                }
                break;
        }
        PlayerPrefs.Save();

        // The action is read before it is cleared, so a failed restore can also fire
        // OnActionComplete for callers waiting for the restore to end.
        ACTION ac = GetAction();
        SetAction(ACTION.NONE);
        if (OnFailed != null)
        {
            OnFailed(er, erstr);
        }
        //restore対応
        if (ac == ACTION.RESTORE)
        {
            if (OnActionComplete != null)
            {
                OnActionComplete();
            }
        }
    }

    public static bool IsBillingPause()
    {
        // Always returns true.
        return true;
    }

    //BillingSupported
    void billingSupportedEvent()
    {
        timeoutFlg = false;
        isSuccess = true;
    }

    //BillingNotSupported
    void billingNotSupportedEvent(string error)
    {
        // Also reports success, so INIT finishes even on devices without billing support.
        timeoutFlg = false;
        isSuccess = true;
    }

    // Called if the inventory was successfully fetched
    void queryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
    {
        // Replaces the inventory with the purchases just returned. The CONSUMEALL scan and
        // ALREADYBUY_CHECK read from this new list.
        timeoutFlg = false;
        billingError = ERROR_CODE.OK;
        if (inventoryList != null)
        {
            inventoryList.Clear();
        }
        inventoryList = null;
        inventoryList = new List<GooglePurchase>();


        foreach (GooglePurchase purchase in purchases)
        {
            inventoryList.Add(purchase);
        }

        Debug.Log("inventoryList have Items : " + inventoryList.Count + "count");

        isSuccess = true;
    }

    //queryInventoryFailedEvent
    void queryInventoryFailedEvent(string error)
    {
        billingError = ERROR_CODE.INVENTORY_FAILED;
        Debug.Log("queryInventoryFailedEvent : " + error);
        CallOnFailed(billingError, error);
    }

    //purchaseCompleteAwaitingVerificationEvent
    void purchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
    {
        // Only logs. No state changes, so the step keeps waiting for a success or failure event.
        Debug.Log("purchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData
            + ", signature: " + signature);
    }

    //purchaseSucceededEvent
    void purchaseSucceededEvent(GooglePurchase purchase)
    {
        // The purchase is saved to PlayerPrefs before the server finish, so a shutdown after this
        // point can still be completed by a restore.
        timeoutFlg = false;
        isSuccess = true;
        Debug.Log("purchaseSucceededEvent : " + purchase);
        //通信情報設置
        connectInfo.buyProductId = purchase.productId;
        connectInfo.buyReceipt = purchase.originalJson;
        connectInfo.buySignature = purchase.signature;

        PlayerPrefs.SetString(CONNECT_INFO_KEY, connectInfo.ToString());
        //購入直後にプレイヤ情報セーブ
        PlayerPrefs.Save();

        Debug.Log("buySuccess connectInfo " + connectInfo.ToString());

        // A non-consumable is reported as complete at once; a consumable is queued for the CONSUME
        // step.
        if (IsItemConsume(purchase.productId) == false)
        {
            completeProductId = purchase.productId;
        }
        else {
            consumeProductId = purchase.productId;
        }
    }

    //purchaseFailedEvent
    void purchaseFailedEvent(string error, int code)
    {
        //ここに来るエラーが非常に多いので場合分けをせずに
        //何でもキャンセル処理に降っている
        Debug.Log("purchaseFailedEvent : " + error);
        // Because every failure here is a CANCEL, CallOnFailed also removes the restore flag.
        billingError = ERROR_CODE.CANCEL;
        CallOnFailed(billingError, error);
    }

    //consumePurchaseSucceededEvent
    void consumePurchaseSucceededEvent(GooglePurchase purchase)
    {
        // Records the consumed purchase as the one for the following CONNECTFINISH to send, and
        // saves it in case the flow is cut off.
        Debug.Log("consumePurchaseSucceededEvent : " + purchase);
        timeoutFlg = false;
        billingError = ERROR_CODE.OK;
        completeProductId = purchase.productId;

        connectInfo.buyProductId = purchase.productId;
        connectInfo.buyReceipt = purchase.originalJson;
        connectInfo.buySignature = purchase.signature;

        PlayerPrefs.SetString(CONNECT_INFO_KEY, connectInfo.ToString());
        //購入直後にプレイヤ情報セーブ
        PlayerPrefs.Save();

        isSuccess = true;
    }

    //consumePurchaseFailedEvent
    void consumePurchaseFailedEvent(string error)
    {
        // Ends the action as CONSUME_FAILED. The restore flag and any saved purchase data stay in
        // place.
        Debug.Log("consumePurchaseFailedEvent : " + error);
        timeoutFlg = false;
        billingError = ERROR_CODE.CONSUME_FAILED;
        CallOnFailed(billingError, error);
    }

    void OnEnable()
    {
        // Each plugin event is routed to the handler of the same name; OnDestroy removes every one
        // of them.
        GoogleIABManager.billingSupportedEvent += billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent += billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent += queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent += queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent += purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent += purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseFailedEvent;
    }

    void OnDestroy()
    {
        GoogleIABManager.billingSupportedEvent -= billingSupportedEvent;
        GoogleIABManager.billingNotSupportedEvent -= billingNotSupportedEvent;
        GoogleIABManager.queryInventorySucceededEvent -= queryInventorySucceededEvent;
        GoogleIABManager.queryInventoryFailedEvent -= queryInventoryFailedEvent;
        GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= purchaseCompleteAwaitingVerificationEvent;
        GoogleIABManager.purchaseSucceededEvent -= purchaseSucceededEvent;
        GoogleIABManager.purchaseFailedEvent -= purchaseFailedEvent;
        GoogleIABManager.consumePurchaseSucceededEvent -= consumePurchaseSucceededEvent;
        GoogleIABManager.consumePurchaseFailedEvent -= consumePurchaseFailedEvent;
    }

    /// <summary>
    /// Option Dialogの作成
    /// </summary>
    static void CreateDialog()
    {
        // Built once, under the manager's game object, and reused for later confirmations.
        if (m_Dialog == null)
        {
            m_Dialog = MenuSceneBase.InstantiateMessageDialog(instance.gameObject, "MenuMassageDialog").GetComponent<MenuMessageDialog>();
            m_Dialog.SetObjName("BillingManager_MsgDialog");
        }
    }

}
