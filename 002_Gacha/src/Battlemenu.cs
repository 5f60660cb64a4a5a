/*
 * Runs the in-battle menu panel that BattleMenuButton instantiates. Start fills the text meshes
 * with the mission's clear condition, names, experience and money. It then turns on one icon
 * sprite and one rarity sprite for each acquired item, and fades a black plane in to fadeColor.
 * Close fades the plane back out and destroys the object, which is how the opener detects the menu
 * has closed.
 */
using UnityEngine;
using System.Collections;

public class Battlemenu : MonoBehaviour {

	
	public TextMesh ClearCondition;
	public TextMesh MissionName;
	public TextMesh ChapterName;
	public TextMesh PlayerExp;
	public TextMesh PilotExp;
	public TextMesh Money;
	public TextMesh PilotNum;
	public TextMesh PaperNum;
	public TextMesh TKNum;
	public TextMesh PartsNum;
	public TextMesh JewelNum;
	public TextMesh TagNum;
	public TextMesh TicketNum;
	public SsSprite[] ItemAnim;
	public SsSprite[] RarityAnim;
    public GameObject[] ButtonAndTitle;
	
	public float fadeTime = 0.2f;
	public float fadeColor = 0.75f;
	ColorPlate m_FadePlane;
	private float currentAlpha;
	private bool closing;
	
	void Awake () {
		m_FadePlane = ColorPlate.Create(gameObject , "_FadePlane");
		m_FadePlane.SetPosition( new Vector3( 0,0,1));
		m_FadePlane.SetSize( 1278 , 2272);
	}

	// Use this for initialization
	IEnumerator Start () {
		//BATTLE_SCRIPT TARGETITEM SETTING
			BattleSetting inst = BattleSetting.instance;
			ClearCondition.text = MissionTableBase.GetMissionClearName(inst.m_MissionClear,
			                                               inst.m_MissionClearItem,
			                                               inst.m_IsMissionTimeLimit);
			
			//ミッション名、チャプター名
			       MissionName.text = StringTable.Instance.GetText("mission_name_" + string.Format("{0:0000}", BattleSetting.instance.m_MissionId));
			       ChapterName.text = StringTable.Instance.GetText("story_name_" + string.Format("{0:0000}", BattleSetting.instance.m_StoryId));
			      
			       PlayerExp.text	= BattleManager.GetPlayerExp.ToString();
			       PilotExp.text	= BattleManager.GetPilotExp.ToString();
			       // The money shown is (GetMoney − GetItemMoney) × moneyAdd, formatted with group
			       // separators. For example, (15000 − 3000) × 1 is shown as 12,000.
			       Money.text		= string.Format("{0:#,0}", (BattleManager.GetMoney - BattleManager.GetItemMoney) * StageCreater.GetStageSubInfo().moneyAdd);
			      
			       // Every slot is hidden first, so slots without an item stay hidden.
			       foreach(SsSprite itemSprite in ItemAnim){
						itemSprite.gameObject.SetActive(false);
			       }
			       
			       foreach(SsSprite itemSprite in RarityAnim){
						itemSprite.gameObject.SetActive(false);
			       }
			       
			       foreach(BattleManager.GetItemInfo getItemInfo in BattleManager.GetItemInfoList){
						// An item's slot index is its position in GetItemInfoList.
						int ItemInfoCount = BattleManager.GetItemInfoList.IndexOf(getItemInfo);
						ItemAnim[ItemInfoCount].gameObject.SetActive(true);
						RarityAnim[ItemInfoCount].gameObject.SetActive(true);
						// Rarity 1 maps to frame 0 of the rarity sprite.
						RarityAnim[ItemInfoCount].AnimFrame = getItemInfo.rarity - 1;
						
						// Each category id selects an icon frame. Categories 14, 9, 8, 13 and 10
						// also hide the rarity sprite. An unlisted id leaves the icon on whatever
						// frame it already shows.
						switch(getItemInfo.catId)
						{
						case 1:
							///パーツ
							ItemAnim[ItemInfoCount].AnimFrame = 0;
							break;
						case 3:
							///タグ
							ItemAnim[ItemInfoCount].AnimFrame = 1;
							break;
						case 4:
							///農場物生物
							ItemAnim[ItemInfoCount].AnimFrame = 2;
							break;
						case 6:
							///料理
							ItemAnim[ItemInfoCount].AnimFrame = 3;
							break;
						case 2:
							///ジュエル
							ItemAnim[ItemInfoCount].AnimFrame = 4;
							break;
						case 14:
							///TK
							ItemAnim[ItemInfoCount].AnimFrame = 5;
							RarityAnim[ItemInfoCount].gameObject.SetActive(false);
							break;
						case 9:
							///チケット
							ItemAnim[ItemInfoCount].AnimFrame = 6;
							RarityAnim[ItemInfoCount].gameObject.SetActive(false);
							break;
						case 8:
							///Rガチャチケ
							ItemAnim[ItemInfoCount].AnimFrame = 7;
							RarityAnim[ItemInfoCount].gameObject.SetActive(false);
							break;
						case 5:
							///自国の建物
							ItemAnim[ItemInfoCount].AnimFrame = 8;
							break;
						case 13:
							///EXP
							ItemAnim[ItemInfoCount].AnimFrame = 9;
							RarityAnim[ItemInfoCount].gameObject.SetActive(false);
							break;
						case 10:
							///SEED
							ItemAnim[ItemInfoCount].AnimFrame = 10;
							RarityAnim[ItemInfoCount].gameObject.SetActive(false);
							break;
						}			   
			       }
		m_FadePlane.SetVisible(true);

		if(fadeTime > 0.0f)
		{
			// Each frame, alpha rises by deltaTime / fadeTime. With fadeTime 0.2 and fadeColor
			// 0.75, the fade takes about 0.15 s. The loop stops early if Close has been called.
			while(!closing && currentAlpha < fadeColor)
			{
				m_FadePlane.SetColor( new Color( 0,0,0,currentAlpha));

				currentAlpha += Time.deltaTime / fadeTime;
				yield return null;
			}
		}
		// After a Close, the fade-out owns the plane, so the final alpha is not forced back up.
		if(closing) yield break;
		// The loop can stop just short of the target, so the exact alpha is set here.
		m_FadePlane.SetColor( new Color( 0,0,0,fadeColor));
		
		yield break;
	}

    public void ActivateButtonAndTitle(bool active)
    {
        foreach (GameObject obj in ButtonAndTitle)
        {
            obj.SetActive(active);
        }
    }

	public void Close(){
		// closing is set before the coroutine starts so that the fade-in loop in Start exits.
		closing = true;
		StartCoroutine(CloseProc());
	}

	private IEnumerator CloseProc()
	{
		if(fadeTime > 0.0f)
		{
			// The fade-out starts from the current alpha, which may be partway through the
			// fade-in, and falls at the same rate.
			while(currentAlpha > 0) {
				m_FadePlane.SetColor( new Color( 0,0,0,currentAlpha));
				currentAlpha -= Time.deltaTime / fadeTime;
				yield return null;
			}
		}
		
		m_FadePlane.SetVisible(false);
		
		if(gameObject){
			Destroy(gameObject);
		}		

		yield break;
	}
	
}
