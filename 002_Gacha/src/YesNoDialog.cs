/*
 * A dialog with up to three buttons. It opens by scaling from 0.1 to 1 and closes by scaling back,
 * then deactivates or destroys itself. Callers poll isYES, isNO and isOther for the pushed state,
 * or the Immediate variants for the current touch. No and Other may be unassigned and then read
 * false, but Yes must be assigned.
 */
using UnityEngine;

public class YesNoDialog : MonoBehaviour
{
	public BattleButtonAnim ButtonYes;
	public BattleButtonAnim ButtonNo;
	public BattleButtonAnim ButtonOther;
	
	public TextMesh Text;
	public bool m_forceYesDeactive { get; set; }
	/// <summary>
	/// 閉じた時にゲームオブジェクトを削除するか？
	/// </summary>
	public bool DestoryAtClose;
	
	private bool m_isClosing = false;	// 閉じ中
	public void Open()
	{
		// Clears the closing flag and pushed states so a reused dialog starts fresh.
		m_isClosing = false;
		if(ButtonYes) {
			ButtonYes.isPushed = false;
		}
		if(ButtonNo) {
			ButtonNo.isPushed = false;
		}
		if(ButtonOther) {
			ButtonOther.isPushed = false;
		}

		gameObject.SetActive(true);
		gameObject.transform.localScale = new Vector3(0.1f,0.1f,0.1f);
		iTween.ScaleTo(gameObject,iTween.Hash("x",1.0f
											,"y",1.0f
											,"z",1.0f
											,"easeType","easeOutCubic"
											,"loopType","none"
											,"time",0.15f));
	}

	public void Close()
	{
		// 閉じ状態のときは無視
		if(m_isClosing) {
			return;
		}
		
		gameObject.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		// When the tween completes, iTween sends TweenCompleteHandler to this object.
		iTween.ScaleTo(gameObject,iTween.Hash("x",0.1f
											,"y",0.1f
											,"z",0.1f
											,"easeType","easeOutCubic"
											,"loopType","none"
											,"time",0.15f
											,"oncomplete","TweenCompleteHandler"));
		m_isClosing = true;
	}

	/// <summary>
	/// tweenが完了した時に呼ばれる
	/// </summary>
	public void TweenCompleteHandler()
	{
		// DestoryAtClose chooses between destroying the object and deactivating it so it can be
		// opened again.
		if(this.DestoryAtClose) {
			if(gameObject) {
				Destroy(gameObject);
			}
		}
		else {
			if(gameObject) {
				gameObject.SetActive(false);
			}
		}
	}
	
	void Update()
	{
		if(!isYES() && !isNO() && isOther()) {
		}
	}

	
	public void SetText(string text)
	{
		if (Text) {
			Text.text = text;	
		}
	}

	public bool isYES()
	{
		return ButtonYes.isPushed;
	}
	
	public bool isYESImmediate()
	{
		return ButtonYes.isTouched();
	}

	public void resetYES()
	{
		ButtonYes.Reset();
	}

	public bool isNO()
	{
		return ButtonNo && ButtonNo.isPushed;
	}
	
	public bool isNOImmediate()
	{
		return ButtonNo && ButtonNo.isTouched();
	}

	public void resetNO()
	{
		ButtonNo.Reset();
	}
	
	public bool isOther()
	{
		return ButtonOther && ButtonOther.isPushed;
	}
	
	public bool isOtherImmediate()
	{
		return ButtonOther && ButtonOther.isTouched();
	}
	
	public void resetOther()
	{
		ButtonOther.Reset();
	}
	
	/// <summary>
	/// 閉じつつある状態か
	/// </summary>
	/// <returns>
	/// The close.
	/// </returns>
	public bool isClose() {
		return m_isClosing;
	}
}
