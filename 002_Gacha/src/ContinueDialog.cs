/*
 * Popup asking whether to continue, which scales in on Open and shows the cost and wallet counts.
 * On Close it scales out and then destroys itself. Callers poll the two buttons' isPushed state
 * through isContinueYES and isContinueNO.
 */
using UnityEngine;

public class ContinueDialog : MonoBehaviour {
	public BattleButtonAnim ButtonYes;
	public BattleButtonAnim ButtonNo;
	public GameObject BattleMenuPrefab;
	bool isClosing;

	public TextMesh CoinCostText;
	public TextMesh WalletCoinText;

	void Start(){
		// Adds a battle menu as a child 100 units below, on the Battle2D layer, with its buttons
		// and title turned off.
		GameObject obj = Instantiate(BattleMenuPrefab);
		obj.transform.parent = gameObject.transform;
		obj.transform.localPosition = new Vector3(0, -100, 0);
		obj.transform.localRotation = Quaternion.identity;
		obj.transform.localScale = Vector3.one;
		obj.layer = LayerMask.NameToLayer("Battle2D");
		obj.GetComponent<Battlemenu>().ActivateButtonAndTitle(false);

	}

	public void Open() {
		gameObject.SetActive(true);
		gameObject.transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		iTween.ScaleTo(gameObject, iTween.Hash("x", 1.0f, "y", 1.0f, "z", 1.0f, "easeType", "easeOutCubic", "loopType", "none", "time", 0.15f));
	}

	public void SetCost(int cost, int haveCube){
		// The current text is the format template, so its placeholder is filled only by the first
		// call.
		CoinCostText.text = string.Format(CoinCostText.text, cost);
		WalletCoinText.text = string.Format (WalletCoinText.text, haveCube);
	}

	public void Close() {
		if (isClosing) {
			return;
		}
		iTween.ScaleTo(gameObject, iTween.Hash("x", 0.1f, "y", 0.1f, "z", 0.1f, "easeType", "easeInBack", "loopType", "none", "time", 0.15f, "oncomplete", "TweenCompleteHandler"));
		isClosing = true;
	}
	
	public void TweenCompleteHandler() {
		if (gameObject) Destroy (gameObject);	
	}

	public bool isContinueYES() {
		return ButtonYes.isPushed;
	}

	public bool isContinueNO() {
		return ButtonNo.isPushed;
	}
}
