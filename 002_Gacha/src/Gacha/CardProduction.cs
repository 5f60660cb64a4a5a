/*
 * Drives the result screen for one drawn prize. The constructor builds a hidden card and a status
 * window from the current prize. IsCardScale then grows and raises the card on each call until the
 * window's entry finishes. After that, UpdateStatus runs a per-frame state machine that covers an
 * optional gift dialog, a server call retried on error, and the check for another draw. Only prize
 * type 3 builds anything, and every object hangs under one child root so Destroy can remove them
 * together. The owner polls IsLoaded, calls StatusIn, calls IsCardScale until it returns true,
 * then calls UpdateStatus until it returns true, and finally reads IsOneMore, IsShop or IsGoTop.
 */
using UnityEngine;

namespace Gacha
{
/*
  演出 共通部分
*/
public class CardProduction
{
	/// <summary>
	/// Steps of UpdateStatus; START is the field's default value, and IsCardScale also resets the
	/// state to it once the window is in.
	/// </summary>
	private enum STATE
	{
		START,
		CONNECT_GET_COST,
		CONNECT_GET_COST_WAIT,
		SEND_GIFT,
		WAIT,
		PLAYCHECK,
		ONE_MORE,
		SHOP,
		CLOSE,
		GO_TOP
	}

    private const int POS_Z_2D = -750;

    private GameObject m_Root;
    /// <summary>
    /// Card size passed to CardRobo.SetSize; it starts at 420 and IsCardScale caps it at 640.
    /// </summary>
    private int scale_cnt;
	/// <summary>
	/// Vertical card position; it starts from the constructor's card_pos.y and IsCardScale caps it
	/// at 248.
	/// </summary>
	private float card_pos_y;
	private bool scale_finish;
    
    private CardRobo m_RoboCard;
    private CardPilot m_PilotCard;

    private StatusViewBase m_StatusView;
    private MenuSceneMain scene;
	private STATE state;

	/// <summary>
	/// Read once in the constructor; its type picks what gets built, to_gift decides whether
	/// UpdateStatus makes the server call, and is_new drives the new badge.
	/// </summary>
	private GachaInfoManager.Prize prize;
    
    private GachaSendGift m_GachaSendGift;
    private GachaPlayCheckFlow m_GachaPlayCheckFlow;

    public CardProduction(GameObject root, MenuSceneMain scene, Vector2 card_pos)
    {
        m_Root = new GameObject("CardProductionRoot");
        m_Root.transform.parent = root.transform;
        this.scene = scene;
        scale_finish = false;
        
        m_GachaSendGift = null;
        m_GachaPlayCheckFlow = null;

		// 抽選結果情報 取得
		prize = GachaInfoManager.instance.GetCurrentShowPrize();

        // At 40 per IsCardScale call the size reaches its cap on the sixth call: 420, 460, 500,
        // 540, 580, 620, then 660, which is clamped to 640.
        scale_cnt = 420;
		card_pos_y = card_pos.y;

        switch (prize.type)
        {
			case 3:
	            m_RoboCard = CardRobo.Create(m_Root, "_CardRobo", card_pos.x, card_pos.y, scale_cnt);
	            m_RoboCard.SetID(prize.id);
	            m_RoboCard.FrameOn();
	            m_RoboCard.SetVisible(false);

                var statusRobo = StatusViewRobo.Create(scene, m_Root, "RoboStatus", false);
                var info = GachaInfoManager.instance.GetCurrentInfo();
                // The left button starts enabled only if the current gacha allows another draw at
                // the current play count.
                statusRobo.SetLeftBtnEnable(info.GetGachaOneMoreEnable(GachaInfoManager.instance.GetCurrentPlayCount()), false);
                // The prize fields are copied as strings into a robot record, which is the form
                // SetGachaView takes.
                var roboData = new T_user_has_robot();
                roboData.trail_id = prize.id.ToString();
                roboData.trail_level = prize.level.ToString();
                roboData.total_exp = prize.total_exp.ToString();
                roboData.skill_level = prize.skill_level.ToString();
                roboData.custom_tip_slot = prize.custom_chip_slot.ToString();
                statusRobo.SetGachaView(roboData);
                m_StatusView = statusRobo;

	            break;

            default:
                break;
        }
        // Buttons stay off until UpdateStatus reaches WAIT or the gift dialog is decided.
        m_StatusView.SetButtonEnable(false);
    }

    public CardRobo GetCardRobo()
    {
        return m_RoboCard;
    }

    // 破棄
    public void Destroy()
    {
        // The card and status view are destroyed before their shared root, and m_Root is cleared
        // afterwards.
        Object.Destroy(m_RoboCard);
        Object.Destroy(m_StatusView);
        Object.Destroy(m_Root);
        m_Root = null;
    }

    // ロードが終わったか
    public bool IsLoaded()
    {
        // Only type 3 creates a card, so every other type reports not loaded.
        switch(prize.type)
        {
			case 3:
				return m_RoboCard.IsLoaded();

            default:
                break;
        }
        return false;
    }

    public bool IsResourceError()
    {
        switch (prize.type)
        {
			case 3:
				return m_RoboCard.IsResourceError();

            default:
                break;
        }
        return false;
    }

    // カードの表示設定
	public void SetCardVisible(bool visible)
    {
        switch (prize.type)
        {
			case 3:
	            m_RoboCard.SetVisible(visible);
	            // The new badge shows only while the card is visible and the prize is marked new,
	            // so hiding the card always hides the badge.
	            if(visible && prize.is_new) 
	            {
	                m_RoboCard.SetNewVisible(true);
	            }
	            else
	            {
	                m_RoboCard.SetNewVisible(false);
	            }
				break;
				
            default:
                break; 
        }
    }

    // ステータスウィンドウを開始
    public void StatusIn()
    {
		// Under either tutorial parameter set to "true", the left button is turned off after the
		// window starts coming in.
		m_StatusView.GachaIn();

		//お迎え後は１度きりのチュートリアル
		if ((scene.ContainsTakeStateParam ("Tutorial") && scene.GetTakeStateParam ("Tutorial") == "true") ||
           (scene.ContainsTakeStateParam("TutorialEndGacha") && scene.GetTakeStateParam("TutorialEndGacha") == "true")
			) {
			//shopボタンを消す
			m_StatusView.SetLeftBtnEnable (false, true);
		}
    }

    // 開始したステータスウィンドウが見えたか
    public bool IsCardScale()
    {
        bool ret = false;
        // Each call is one animation step: size and y each move by 40 and then clamp, so further
        // calls keep them at their caps.
        scale_cnt += 40;
        if(scale_cnt > 640)
        {
            scale_cnt = 640;
        }
		card_pos_y += 40.0f;
		if(card_pos_y > 248.0f)
		{
			card_pos_y = 248.0f;
		}


        switch(prize.type)
        {
		case 3:
            m_RoboCard.SetSize(scale_cnt, false);
			m_RoboCard.SetPosition(0, card_pos_y);
            break;
            
        default:
            break;
        }

        // Until the status window reports its entry done, this returns false; then the state
        // machine is reset to START and true is returned.
        if(m_StatusView.IsInFinished())
        {
			state = STATE.START;
            ret = true;
        }

        return ret;
    }

    // ステータスウィンドウの更新
    public bool UpdateStatus()
    {
        // Called once per frame after IsCardScale has returned true. Returns true once the flow is
        // in CLOSE, ONE_MORE, SHOP or GO_TOP, and false while it is still working.
        switch(state)
        {
		case STATE.START:
			state = STATE.WAIT;
			if(prize.to_gift)
			{
				state = STATE.CONNECT_GET_COST;
			}
			break;

		case STATE.CONNECT_GET_COST:
			// The state moves to the wait value before the request is sent, so later frames do not
			// send it again while the reply is pending.
			state = STATE.CONNECT_GET_COST_WAIT;
			scene.SetActiveConnecting(true);
			// On success the callback opens the gift dialog with the jewel cost from the
			// STORAGE_ROBOT consume data and moves to SEND_GIFT. On failure the retry dialog puts
			// the state back to CONNECT_GET_COST, so the request is sent again on the next frame.
			new ConnectGetConsumeData(scene, delegate(ConnectBase connect, ResponseData response) {
				scene.SetActiveConnecting(false);
				if(response.result)
				{
					switch(prize.type)
					{
					case 3:
						var consume = ConsumeData.Get( ConsumeData.ID.STORAGE_ROBOT );
						m_GachaSendGift = MissionDialogBase.InstantiateDialogObject<GachaSendGift>().GetComponent<GachaSendGift>();
						m_GachaSendGift.Init( m_Root, StringTable.Instance.GetText( "robo_generic" ), int.Parse( consume.consume_jewel ), 1 );
					break;
					
					default:
						break;
					}

					state = STATE.SEND_GIFT;
				}
				else
				{
					scene.GetMenuMessageDialog().PlaySE();
					scene.DispMessageDialog(response.error, MenuMessageDialog.Type.Retry, delegate(bool isYes) {
						state = STATE.CONNECT_GET_COST;
					} , 0);
				}
			});
			break;

		case STATE.SEND_GIFT:
			// Waits until the dialog has any selection; only DECIDE moves on to WAIT.
			if (m_GachaSendGift != null && m_GachaSendGift.select != GachaDialogBase.SELECT.NONE)
			{
				m_GachaSendGift.Close();
				if(m_GachaSendGift.select == GachaDialogBase.SELECT.DECIDE)
				{
					state = STATE.WAIT;
					m_StatusView.SetButtonEnable(true);
				}
			}
			break;

        case STATE.WAIT:
            // Buttons are re-enabled on every frame here because PLAYCHECK turns them off.
            m_StatusView.SetButtonEnable(true);
			
			// A touch that ends on the left button starts a new draw check, but while a tutorial
			// parameter is "true" the touch is ignored.
			TouchScreen.TouchState leftButtonState = TouchCollisionManager.Instance.GetCollisionState(m_StatusView.GetLeftColName());
            if(leftButtonState == TouchScreen.TouchState.Ended)
            {
				//お迎え後は１度きりのチュートリアル
				if ((scene.ContainsTakeStateParam ("Tutorial") && scene.GetTakeStateParam ("Tutorial") == "true") ||
                    (scene.ContainsTakeStateParam("TutorialEndGacha") && scene.GetTakeStateParam("TutorialEndGacha") == "true")
					) {
				} else {

	                var info = GachaInfoManager.instance.GetCurrentInfo();
	                var count = GachaInfoManager.instance.GetCurrentPlayCount();

	                // Any earlier check flow is destroyed before the new one is made.
	                if (m_GachaPlayCheckFlow != null)
	                {
	                    m_GachaPlayCheckFlow.Destroy();
	                    m_GachaPlayCheckFlow = null;
	                }
					
	                m_GachaPlayCheckFlow = new GachaPlayCheckFlow(scene, m_Root, info, false, false, count);

					state =	STATE.PLAYCHECK;
	                LogManager.AddLog(LogFormat.ResultsPointId("107", info.id.ToString()));
	                // Unused assets are unloaded and a collection is forced only at the moment a
	                // new check starts.
	                Resources.UnloadUnusedAssets();
	                System.GC.Collect();
	            }

            }
            else if(m_StatusView.IsFinished())
            {
				// With no touch, the window closes once the status view reports finished.
				state = STATE.CLOSE;
            }
			break;

		case STATE.PLAYCHECK:
			m_StatusView.SetButtonEnable(false);

			// The flow's Update returns true once it has an outcome. Shop, cancel and go-top are
			// tested in that order, and any other outcome counts as another draw.
			if(m_GachaPlayCheckFlow.Update())
			{
				if(m_GachaPlayCheckFlow.IsShop())
				{
					scene.SetBackState(MenuSceneMain.MenuState.GachaTop);
					state = STATE.SHOP;
				}
				else if (m_GachaPlayCheckFlow.IsCancel())
				{
					state = STATE.WAIT;
					m_StatusView.SetButtonEnable(true);
				}
				else if (m_GachaPlayCheckFlow.IsGoTop())
				{
					state = STATE.GO_TOP;
				}
				else
				{
					state = STATE.ONE_MORE;
				}
			}
			break;

		// Out is called again on every call that reaches these states.
		case STATE.ONE_MORE:
        case STATE.SHOP:
        case STATE.GO_TOP:
            m_StatusView.Out();
            return true;

		case STATE.CLOSE:
			return true;
        }

        return false;
    }

	public bool IsOneMore()
	{
		return state == STATE.ONE_MORE;
	}

	public bool IsShop()
	{
		return state == STATE.SHOP;
	}

	public bool IsGoTop()
	{
		return state == STATE.GO_TOP;
	}

}
}
