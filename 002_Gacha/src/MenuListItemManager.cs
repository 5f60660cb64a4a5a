/*
 * Manages a recycled pool of per-item icon holders for a vertically scrolling grid menu. Init
 * sizes the pool to the visible rows plus two spare rows, builds the root objects and a
 * MenuScroll, and calls the caller's set delegate for every index in the first visible range. Item
 * index i always lives in pool slot i modulo the pool size. UpdateScroll reads the scroll offset
 * and, only when the top visible row changes, recomputes the visible index range and asks the
 * caller to clear the indices that left and set the ones that entered. DrawObj holds one slot's
 * sprites and reuses them: each setter creates its sprite on first use, afterwards only passes a
 * new frame id to Stop and shows it again, and returns true only when something was newly created.
 */
using UnityEngine;
using System.Collections.Generic;

/**
 * @class		MenuListItemManager
 * @brief		スクロールメニューで使用するアイコンスプライトを管理するクラス.
 * @date        2014/9/16
 */
class MenuListItemManager {
	/*======================================*/
	/* CLASS                                */
	/*======================================*/
	/**
   * @class   DrawObj
   * @brief   １アイテム分のスプライトを管理するクラス
   * @date    2014/9/16
   */
	public class DrawObj {
		/*======================================*/
		/* PUBLIC DELEGATE                      */
		/*======================================*/
		public delegate void InfoBtnBeganProc (DrawObj obj);
		/// <summary>
		/// The ended callback also carries the touch state handed to BtnEndedProc by the info
		/// button. Both callbacks receive the owning DrawObj, so one handler can serve every pooled
		/// slot.
		/// </summary>
		public delegate void InfoBtnEndedProc (DrawObj obj, TouchScreen.TouchState state);
		
		/*======================================*/
		/* PUBLIC PARAM                         */
		/*======================================*/
		public InfoBtnBeganProc m_InfoBtnBeganProc;
		public InfoBtnEndedProc m_InfoBtnEndedProc;
		/// <summary>
		/// Parent passed to every DrawIcon creator in this class. Its own MenuSprite is also
		/// fetched into m_IconRoot by the background, chip, dogtag, takeoff, blank and invite bonus
		/// setters.
		/// </summary>
		public GameObject m_Obj;
		/// <summary>
		/// Source of m_RootSprite, which only SetSpriteNew uses. It is separate from m_Obj, so
		/// SpriteClear does not hide the NEW marker.
		/// </summary>
		public GameObject m_Root;
		public ColorPlate m_IconParamBG;
		public MenuText m_IconName;
		public MenuTextBlink m_IconParam;
		public Dictionary<int, MenuText> m_IconParams;
		public Dictionary<int, MenuText> m_InfoParams;
		/// <summary>
		/// Sprites keyed by role, at most one per key. It must be assigned before any setter that
		/// reads it, because this class never creates it. The pilot, trail and parts faces all
		/// share FACE, and the parts type and plan type badges both share PARTS_TYPE.
		/// </summary>
		public Dictionary<DrawIcon.TYPE, MenuSprite> m_IconSprites;
		public Dictionary<int, MenuSprite> m_InfoSprites;
		public MenuSprite m_InfoBG;
		public MenuSprite m_Protect;
		public bool m_InfoBtnEnable = false;
		/// <summary>
		/// The info button callbacks are registered only when this is already non-null.
		/// </summary>
		public MenuSprite m_InfoBtn;
		/// <summary>
		/// The MenuSprite on m_Obj itself, fetched lazily. Backgrounds, chip, dogtag, takeoff,
		/// blank and invite bonus all draw on this one sprite, so the most recent of those calls
		/// decides what it shows.
		/// </summary>
		public MenuSprite m_IconRoot;
		public MenuSprite m_RootSprite;

		/*======================================*/
		/* PUBLIC FUNC                          */
		/*======================================*/
		/**
         * @brief       初期化.
         * @date        2014/9/16
         */
		public void Clear() {
			// Hides the item without destroying anything, so a later set call can reuse the slot.
			// m_IconRoot also loses its collision here.
			if (m_Obj != null) {
				m_Obj.SetActive(false);
			}
			if (m_RootSprite != null) {
				m_RootSprite.SetRenderEnable(false);
			}
			if (m_IconRoot != null) {
				m_IconRoot.RemoveCollision();
			}
		}
		
		/**
         * @brief       削除.
         * @date        2014/9/16
         */
		public void Destory() {
			// Each reference is set to null after it is destroyed, so a second call skips it.
			// m_IconSprites and m_InfoSprites are left as they are.
			if (m_Obj != null) {
				Object.Destroy(m_Obj);
				m_Obj = null;
			}
			if(m_IconParam != null){
				Object.Destroy(m_IconParam);
				m_IconParam = null;
			}
			if(m_InfoParams != null){
				m_InfoParams.Clear();
				m_InfoParams = null;
			}
		}
		
		/**
         * @brief       パイロット情報を描画.
         * @date        2014/9/16
         * @param[in]	pilot_id パイロットID
         * @param[in]	pilot_rarity パイロットレアリティ
         */
		public bool SetIconPilot(int pilot_id, int pilot_rarity){
			// Returns true if any of the three layers was newly created on this call. It returns
			// false when every layer already existed and was only switched.
			bool ret = false;
			
			// rarity and attr_id come back as strings and go through int.Parse, which throws
			// FormatException on a non-numeric value.
			M_pilot_rarity pilot_rarity_data = PilotTable.Get(pilot_id, pilot_rarity);		//パレット取得に使用
			
			//背景設定
			if(SetSpritePilotBG()){
				ret = true;
			}
			//顔アイコンの描画
			if(SetSpritePilot(pilot_id, pilot_rarity)){
				ret = true;
			}
			//枠アイコンの描画
			if(SetSpriteFrameLargeGrade(int.Parse(pilot_rarity_data.rarity), int.Parse(pilot_rarity_data.attr_id))){
				ret = true;
			}
			
			return ret;
		}
		
		/**
         * @brief       トレール情報を描画.
         * @date        2014/9/18
         * @param[in]	pilot_id トレールアイコンID
         * @param[in]	wepon_frame トレール武器絵枠
         */
		public bool SetIconTrail(int trail_id, bool wepon_frame){
			bool ret = false;

			// The robot record supplies the rarity and attribute for the small-grade frame.
			// wepon_frame is passed through unchanged to select the frame variant.
			M_robot trail_data = RobotTable.Get(trail_id);							//カラー取得に使用

			//背景設定
			if(SetSpriteTrailBG()){
				ret = true;
			}
			//トレールアイコンの描画
			if(SetSpriteTrail(trail_id)){
				ret = true;
			}
			//枠アイコンの描画
			if(SetSpriteFrameSmallGrade(int.Parse(trail_data.rarity), int.Parse(trail_data.attr_id), wepon_frame)){
				ret = true;
			}
			
			return ret;
		}
		
		/**
         * @brief       プラン情報描画.
         * @date        2014/9/24
         * @param[in]	pilot_id プランアイコンID
         * @param[in]	wepon_frame プラン武器絵枠
         */
		public bool SetIconTrailPlan(int trail_id, bool wepon_frame){
			bool ret = false;
			
			// Same steps as SetIconTrail, but with the parts background (SetIconTrailBG called
			// with true) and an extra plan type badge in the PARTS_TYPE slot.
			M_robot trail_data = RobotTable.Get(trail_id);							//カラー取得に使用
			
			//背景設定
			if(SetSpritePartsBG()){
				ret = true;
			}
			//トレールアイコンの描画
			if(SetSpriteTrail(trail_id)){
				ret = true;
			}
			//枠アイコンの描画
			if(SetSpriteFrameSmallGrade(int.Parse(trail_data.rarity), int.Parse(trail_data.attr_id), wepon_frame)){
				ret = true;
			}
			//プランタイプアイコンの描画
			if(SetSpritePlanType(trail_id)){
                ret = true;
			}
			
			return ret;
		}
		
		/**
         * @brief       パーツ情報描画.
         * @date        2014/9/27
         * @param[in]	parts_id パーツID
         */
		public bool SetIconParts(int parts_id){
			bool ret = false;

			M_robot_parts parts_data = RobotPartsTable.Get(parts_id);

			//背景設定
			if(SetSpritePartsBG()){
				ret = true;
			}
			//パーツアイコンの描画
			if(SetSpriteParts(parts_id)){
			ret = true;
			}
			//枠アイコンの描画
			int attr_id = Mathf.Max(Mathf.Min(int.Parse(parts_data.attr_id), 3), 1);		//好相性適正表示なしのため補正
			if(SetSpriteFrameSmallGrade(int.Parse(parts_data.rarity), attr_id, false)){
				ret = true;
			}
			//パーツタイプアイコンの描画
			if(SetSpritePartsType(parts_id)){
                ret = true;
			}

			return ret;
		}

		/**
         * @brief       チップ情報描画.
         * @date        2014/11/12
         * @param[in]	chip_id チップID
         */
		public bool SetIconChip(int chip_id){
			bool ret = false;
			
			// Chips have no background step and use the frame variant that depends on rarity
			// alone.
			M_custom_tip chip_data = ChipTable.Get(chip_id);
			
			//チップアイコンの描画
			if(SetSpriteChip(chip_id)){
				ret = true;
			}
			//枠アイコンの描画
			if(SetSpriteFrameNonArmy(int.Parse(chip_data.rarity))){
				ret = true;
			}
			
			return ret;
		}
		
		/**
         * @brief       ドッグタグ情報描画.
         * @date        2014/9/29
         * @param[in]	dogtag_id ドッグタグID
         */
		public bool SetIconDogtag(int dogtag_id){
			bool ret = false;
			
			// The dogtag table is keyed by string, so the numeric id is converted with ToString
			// before lookup.
			M_dog_tag dogtag_data = DogtagTable.Get(dogtag_id.ToString());
			
			//パイロットアイコンの描画
			if(SetSpriteDogtag(dogtag_id)){
				ret = true;
			}
			//枠アイコンの描画
			if(SetSpriteFrameSmallGrade(int.Parse(dogtag_data.rarity), int.Parse(dogtag_data.attr_id), false)){
				ret = true;
			}

			return ret;
		}
		
		/**
         * @brief       テイクオフ情報描画.
         * @date        2014/9/29
         */
		public bool SetIconTakeoff(){
			bool ret = false;

			// The first call fetches m_Obj's MenuSprite, draws on it and returns true. Later calls
			// reuse the cached sprite and explicitly re-enable rendering, which undoes the hiding
			// done by Clear.
			if (m_IconRoot == null) {
				m_IconRoot = m_Obj.GetComponent<MenuSprite>();
				m_IconRoot = DrawIcon.SetIconTakeoff(m_IconRoot);
				ret = true;
			} else {
				m_IconRoot = DrawIcon.SetIconTakeoff(m_IconRoot);
				m_IconRoot.SetRenderEnable(true);
			}
			return ret;
		}

		/**
         * @brief       テイクオフ情報描画.
         * @date        2014/9/29
         */
		public bool SetIconBlank() {
			bool ret = false;
			
			// Same create-once pattern as SetIconTakeoff, drawing the blank image on the shared
			// m_IconRoot.
			if (m_IconRoot == null) {
				m_IconRoot = m_Obj.GetComponent<MenuSprite>();
				m_IconRoot = DrawIcon.SetIconBlank(m_IconRoot);
				ret = true;
			} else {
				m_IconRoot = DrawIcon.SetIconBlank(m_IconRoot);
				m_IconRoot.SetRenderEnable(true);
			}
			return ret;
		}

		/**
         * @brief       ブランクプラン情報描画.
         * @date        2014/9/29
         */
		public bool SetIconBlankTrail() {
			bool ret = false;
			
			// Same create-once pattern, drawing the blank trail image on m_IconRoot.
			if (m_IconRoot == null) {
				m_IconRoot = m_Obj.GetComponent<MenuSprite>();
				m_IconRoot = DrawIcon.SetIconBlankTrail(m_IconRoot);
				ret = true;
			} else {
				m_IconRoot = DrawIcon.SetIconBlankTrail(m_IconRoot);
				m_IconRoot.SetRenderEnable(true);
			}
			return ret;
		}

		/**
         * @brief       招待特典情報描画.
         * @date        2014/10/3
         */
		public bool SetIconInviteBonus(InviteBonusDataManager.INVITE_BONUS type) {
			bool ret = false;

			// Only CUBE_MANY draws anything; any other value leaves the item as it is.
			switch(type){
			case(InviteBonusDataManager.INVITE_BONUS.CUBE_MANY):
				// 画像初期化
				SetSpriteInviteBonus(type);
				break;
			case(InviteBonusDataManager.INVITE_BONUS.CUBE_FEW):
				break;
			}
			return ret;
		}

		/**
         * @brief       パイロット顔アイコンの描画.
         * @date        2014/9/17
         * @param[in]	pilot_id パイロットID
         * @param[in]	attr パイロットアイコンのレアリティ、属性、グレードを内包する数値
         */
		public bool SetSpritePilot(int pilot_id, int rarity){
			bool ret = false;

			// Because FACE is shared, switching a slot from a trail to a pilot reuses the same
			// sprite. Only the pilot icon id passed to Stop changes.
			if(!m_IconSprites.ContainsKey(DrawIcon.TYPE.FACE)){
				m_IconSprites[DrawIcon.TYPE.FACE] = DrawIcon.CreateIconPilot(m_Obj, pilot_id, rarity);
				ret = true;
			}else{
				m_IconSprites[DrawIcon.TYPE.FACE].Stop(DrawIcon.GetPilotIconId(pilot_id, rarity));
				m_IconSprites[DrawIcon.TYPE.FACE].SetRenderEnable(true);
			}
			return ret;
		}
		
		/**
         * @brief       トレールアイコンの描画.
         * @date        2014/9/18
         * @param[in]	template_no トレールアイコンID
         */
		public bool SetSpriteTrail(int trail_id){
			bool ret = false;

			// Shares the FACE sprite with pilot and parts faces; on reuse the trail icon id is
			// passed to Stop.
			if(!m_IconSprites.ContainsKey(DrawIcon.TYPE.FACE)){
				m_IconSprites[DrawIcon.TYPE.FACE] = DrawIcon.CreateIconTrail(m_Obj, trail_id);
				ret = true;
			}else{
				m_IconSprites[DrawIcon.TYPE.FACE].Stop(DrawIcon.GetTrailIconId(trail_id));
				m_IconSprites[DrawIcon.TYPE.FACE].SetRenderEnable(true);
			}
			return ret;
		}
		
		/**
         * @brief       パーツアイコンの描画.
         * @date        2014/9/27
         * @param[in]	template_no パーツアイコンID
         */
		public bool SetSpriteParts(int parts_id){
			bool ret = false;
			// Shares the FACE sprite with the pilot and trail faces; on reuse the parts icon id is
			// passed to Stop.
			if(!m_IconSprites.ContainsKey(DrawIcon.TYPE.FACE)){
				m_IconSprites[DrawIcon.TYPE.FACE] = DrawIcon.CreateIconParts(m_Obj, parts_id);
				ret = true;
			}else{
				m_IconSprites[DrawIcon.TYPE.FACE].Stop(DrawIcon.GetPartsIconId(parts_id));
				m_IconSprites[DrawIcon.TYPE.FACE].SetRenderEnable(true);
			}
			return ret;
		}
		
		/**
         * @brief       チップアイコンの描画.
         * @date        2014/11/12
         * @param[in]	chip_id チップアイコンID
         */
		public bool SetSpriteChip(int chip_id){
			bool ret = false;
			
			// Draws on the shared m_IconRoot, so the chip image replaces whatever background or
			// icon that sprite showed before.
			if (m_IconRoot == null) {
				m_IconRoot = m_Obj.GetComponent<MenuSprite>();
				m_IconRoot = DrawIcon.SetIconChip(m_IconRoot, chip_id);
				ret = true;
			} else {
				m_IconRoot = DrawIcon.SetIconChip(m_IconRoot, chip_id);
				m_IconRoot.SetRenderEnable(true);
			}

			return ret;
		}
		
		/**
         * @brief       ドッグタグ情報の描画.
         * @date        2014/9/29
         * @param[in]	template_no ドッグタグアイコンID
         */
		public bool SetSpriteDogtag(int dogtag_id){
			bool ret = false;

			// Draws on the shared m_IconRoot in the same way as SetSpriteChip.
			if (m_IconRoot == null) {
				m_IconRoot = m_Obj.GetComponent<MenuSprite>();
				m_IconRoot = DrawIcon.SetIconDogtag(m_IconRoot, dogtag_id);
				ret = true;
			} else {
				m_IconRoot = DrawIcon.SetIconDogtag(m_IconRoot, dogtag_id);
				m_IconRoot.SetRenderEnable(true);
			}
			return ret;
		}
		
		/**
         * @brief       レアリティ・属性・グレード情報の描画.
         * @date        2014/9/17
         * @param[in]	attr パレット名
         * @param[in]	attr レアリティ・属性・グレードを示す数値
         */
		public bool SetSpriteFrameLargeGrade(int rarity, int army_type){
			// Entry point for the larger frame. It leaves wepon_frame at its default of false.
			return SetSpriteFrame(rarity, army_type, true);
		}
		
		
		/**
         * @brief       レアリティ・属性・グレード情報の描画.
         * @date        2014/9/17
         * @param[in]	attr パレット名
         * @param[in]	attr レアリティ・属性・グレードを示す数値
         */
		public bool SetSpriteFrameSmallGrade(int rarity, int army_type, bool wepon_frame){
			// Entry point for the small frame used by trail, plan, parts and dogtag icons.
			return SetSpriteFrame(rarity, army_type, false, wepon_frame);
		}
		
		/**
         * @brief       レアリティ・属性・グレード情報の描画.
         * @date        2014/9/17
         * @param[in]	attr パレット名
         * @param[in]	attr レアリティ・属性・グレードを示す数値
         */
		private bool SetSpriteFrame(int rarity, int army_type, bool is_large_grade, bool wepon_frame = false){
			bool ret = false;

			// Large and small frames share the FRAME key, so the kind chosen on the first call
			// decides which creator built the sprite. Later calls only pass a new frame id to
			// Stop, looked up for the kind asked for now.
			if(!m_IconSprites.ContainsKey(DrawIcon.TYPE.FRAME)) {
				if (is_large_grade) {
					m_IconSprites[DrawIcon.TYPE.FRAME] = DrawIcon.CreateIconFrameLargeGrade(m_Obj, rarity, army_type, false);
				}else{
					m_IconSprites[DrawIcon.TYPE.FRAME] = DrawIcon.CreateIconFrameSmallGrade(m_Obj, rarity, army_type, wepon_frame, false);
				}
				ret = true;
			}else {
				if (is_large_grade) {
					m_IconSprites[DrawIcon.TYPE.FRAME].Stop(DrawIcon.GetFrameLargeGradeIconId(rarity, army_type, wepon_frame));
					
				}else {
					m_IconSprites[DrawIcon.TYPE.FRAME].Stop(DrawIcon.GetFrameSmallGradeIconId(rarity, army_type, wepon_frame, false));
				}
				m_IconSprites[DrawIcon.TYPE.FRAME].SetRenderEnable(true);
			}
			return ret;
		}
		
		/**
         * @brief       レアリティ・属性・グレード情報の描画.チップのみ独立.
         * @date        2014/10/29
         * @param[in]	rarity レアリティ
         */
		private bool SetSpriteFrameNonArmy(int rarity){
			bool ret = false;
			
			// Shares the FRAME key with the other frame setters. The chip frame ids produced here
			// are what the Chip branch of SetGrayOut shifts.
			if(!m_IconSprites.ContainsKey(DrawIcon.TYPE.FRAME)) {
				m_IconSprites[DrawIcon.TYPE.FRAME] = DrawIcon.CreateIconFrameNonArmy(m_Obj, rarity, false);
				ret = true;
			}else {
				//この枠のみ、フレーム番号調整不要
				m_IconSprites[DrawIcon.TYPE.FRAME].Stop(rarity - 1);
				m_IconSprites[DrawIcon.TYPE.FRAME].SetRenderEnable(true);
			}
			return ret;
		}

		/**
         * @brief       アイコン背景情報の描画.
         * @date        2014/9/23
         * @param[in]	attr パレット名
         * @param[in]	attr レアリティ・属性・グレードを示す数値
         */
		public bool SetSpritePilotBG(){
			bool ret = false;
		
			// Pilot background on the shared m_IconRoot; it is called first in SetIconPilot.
			if (m_IconRoot == null) {
				m_IconRoot = m_Obj.GetComponent<MenuSprite>();
				m_IconRoot = DrawIcon.SetIconPilotBG(m_IconRoot, false);
				ret = true;
			} else {
				m_IconRoot = DrawIcon.SetIconPilotBG(m_IconRoot, false);
				m_IconRoot.SetRenderEnable(true);
			}
			return ret;
		}
		
		/**
         * @brief       アイコン背景情報の描画.
         * @date        2014/9/23
         * @param[in]	attr パレット名
         * @param[in]	attr レアリティ・属性・グレードを示す数値
         */
		public bool SetSpriteTrailBG(){
			bool ret = false;
			
			// Trail background on m_IconRoot, drawn with false as the second argument.
			if (m_IconRoot == null) {
				m_IconRoot = m_Obj.GetComponent<MenuSprite>();
				m_IconRoot = DrawIcon.SetIconTrailBG(m_IconRoot, false);
				ret = true;
			} else {
				m_IconRoot = DrawIcon.SetIconTrailBG(m_IconRoot, false);
				m_IconRoot.SetRenderEnable(true);
			}
			return ret;
		}
		
		/**
         * @brief       アイコン背景情報の描画.
         * @date        2014/9/23
         * @param[in]	attr パレット名
         * @param[in]	attr レアリティ・属性・グレードを示す数値
         */
		public bool SetSpritePartsBG(){
			bool ret = false;
			
			// Uses the same trail background creator as SetSpriteTrailBG, differing only in
			// passing true.
			if (m_IconRoot == null) {
				m_IconRoot = m_Obj.GetComponent<MenuSprite>();
				m_IconRoot = DrawIcon.SetIconTrailBG(m_IconRoot, true);
				ret = true;
			} else {
				m_IconRoot = DrawIcon.SetIconTrailBG(m_IconRoot, true);
				m_IconRoot.SetRenderEnable(true);
			}
			return ret;
		}
		
		/**
         * @brief       パーツアイコンの描画.
         * @date        2014/9/27
         * @param[in]	parts_id パーツボULID
         * @param[in]	pilot_parts_type パーツのタイプ
         */
		public bool SetSpritePartsType(int parts_id){
			bool ret = false;
			
			// Both the parts type and the army type come from the parts record and select the
			// badge.
			M_robot_parts parts_data = RobotPartsTable.Get(parts_id);
			
			if(!m_IconSprites.ContainsKey(DrawIcon.TYPE.PARTS_TYPE)){
				m_IconSprites[DrawIcon.TYPE.PARTS_TYPE] = DrawIcon.CreateIconPartsType(m_Obj, RobotPartsTable.GetPartsType(parts_data), RobotPartsTable.GetArmyType(parts_data), false);
				ret = true;
			}else{
				m_IconSprites[DrawIcon.TYPE.PARTS_TYPE].SetRenderEnable(true);
				// On reuse, the parts type is clamped to 1..4 before the icon id is looked up. For
				// example, 0 becomes 1 and 6 becomes 4. The creating branch passes the value
				// straight from the table.
				int parts_type = Mathf.Max(1,Mathf.Min(4,RobotPartsTable.GetPartsType(parts_data)));
				m_IconSprites[DrawIcon.TYPE.PARTS_TYPE].Stop(DrawIcon.GetPartsTypeIconId(parts_type, RobotPartsTable.GetArmyType(parts_data), false));
			}
			return ret;
		}
		
		/**
         * @brief       プランアイコンの描画.
         * @date        2014/9/27
         * @param[in]	pilot_parts_type パーツのタイプ
         */
		public bool SetSpritePlanType(int trail_id){
			bool ret = false;

			M_robot trail_data = RobotTable.Get(trail_id);

			if(!m_IconSprites.ContainsKey(DrawIcon.TYPE.PARTS_TYPE)){
				// The plan badge is chosen from the robot's attr_id. It occupies the same
				// PARTS_TYPE key as the parts badge.
				m_IconSprites[DrawIcon.TYPE.PARTS_TYPE] = DrawIcon.CreateIconPlanType(m_Obj, int.Parse(trail_data.attr_id), false);
				ret = true;
			}else{
				m_IconSprites[DrawIcon.TYPE.PARTS_TYPE].SetRenderEnable(true);
				m_IconSprites[DrawIcon.TYPE.PARTS_TYPE].Stop(DrawIcon.GetPlanTypeIconId(int.Parse(trail_data.attr_id), false));
			}
			return ret;
		}
		
		/**
         * @brief       選択状態アイコンの描画.
         * @date        2014/9/17
         */
		public bool SetSpriteSelected(){
			bool ret = false;
			
			// Selection, party, protected and select-number markers share one pattern: created
			// once under m_Obj, then only shown again. In this class they are hidden only by
			// SpriteClear, SetSpriteActive or Clear deactivating m_Obj.
			if(!m_IconSprites.ContainsKey(DrawIcon.TYPE.SELECTED)){
				m_IconSprites[DrawIcon.TYPE.SELECTED] = DrawIcon.CreateIconSellected(m_Obj);
				ret = true;
			}else{
				m_IconSprites[DrawIcon.TYPE.SELECTED].SetRenderEnable(true);
			}
			return ret;
		}
		
		/**
         * @brief       選択状態解除アイコンの描画.
         * @date        2014/9/17
         */
		public bool SetSpriteNotSelect(){
			bool ret = false;
			
			// Stored under its own NOT_SELECT key, so it can be shown and hidden independently of
			// SELECTED.
			if(!m_IconSprites.ContainsKey(DrawIcon.TYPE.NOT_SELECT)){
				m_IconSprites[DrawIcon.TYPE.NOT_SELECT] = DrawIcon.CreateIconSellected(m_Obj);
				ret = true;
			}else{
				m_IconSprites[DrawIcon.TYPE.NOT_SELECT].SetRenderEnable(true);
			}
			return ret;
		}
		
		/**
         * @brief       選択状態アイコンの描画.
         * @date        2014/9/17
         */
		public bool SetSpriteSelectParty() {
			bool ret = false;

			// Party marker, created once and then only re-shown.
			if (!m_IconSprites.ContainsKey(DrawIcon.TYPE.PARTY)) {
				m_IconSprites[DrawIcon.TYPE.PARTY] = DrawIcon.CreateIconParty(m_Obj);
				ret = true;
			} else {
				m_IconSprites[DrawIcon.TYPE.PARTY].SetRenderEnable(true);
			}
			return ret;
		}

		/**
         * @brief       選択状態アイコンの描画.
         * @date        2014/9/17
         */
		public bool SetSpriteSelectPartyLeader() {
			bool ret = false;

			// Party leader marker, kept under its own key separate from the plain party marker.
			if (!m_IconSprites.ContainsKey(DrawIcon.TYPE.PARTY_LEADER)) {
				m_IconSprites[DrawIcon.TYPE.PARTY_LEADER] = DrawIcon.CreateIconPartyLeader(m_Obj);
				ret = true;
			} else {
				m_IconSprites[DrawIcon.TYPE.PARTY_LEADER].SetRenderEnable(true);
			}
			return ret;
		}

		/**
         * @brief       選択状態アイコンの描画.
         * @date        2014/9/17
         */
		public bool SetSpriteSelectPartyMember(int unit_id) {
			bool ret = false;

			if (!m_IconSprites.ContainsKey(DrawIcon.TYPE.PARTY_MEMBER)) {
				// On reuse, the sprite is switched to the member icon id for unit_id.
				m_IconSprites[DrawIcon.TYPE.PARTY_MEMBER] = DrawIcon.CreateIconPartyMember(m_Obj, unit_id);
				ret = true;
			} else {
				m_IconSprites[DrawIcon.TYPE.PARTY_MEMBER].SetRenderEnable(true);
				m_IconSprites[DrawIcon.TYPE.PARTY_MEMBER].Stop(DrawIcon.GetMemberIconId(unit_id));
			}
			return ret;
		}

		/**
         * @brief       LOC状態アイコンの描画.
         * @date        2014/9/17
         */
		public bool SetSpriteProtected(){
			bool ret = false;

			if(!m_IconSprites.ContainsKey(DrawIcon.TYPE.PROTECTED)){
				// Protected marker, following the same create-once pattern.
				m_IconSprites[DrawIcon.TYPE.PROTECTED] = DrawIcon.CreateIconProtected(m_Obj);
				ret = true;
			}else{
				m_IconSprites[DrawIcon.TYPE.PROTECTED].SetRenderEnable(true);
			}
			return ret;
		}
		
		/**
         * @brief       選択枚数アイコンの描画.
         * @date        2014/9/17
         */
		public bool SetSpriteSelectNumber(){
			bool ret = false;
			
			if(!m_IconSprites.ContainsKey(DrawIcon.TYPE.SELECT_NUMBER)){
				// Select-number marker. Nothing here sets a number, only its visibility.
				m_IconSprites[DrawIcon.TYPE.SELECT_NUMBER] = DrawIcon.CreateIconSellectNumber(m_Obj);
				ret = true;
			}else{
				m_IconSprites[DrawIcon.TYPE.SELECT_NUMBER].SetRenderEnable(true);
			}
			return ret;
		}
		
		/**
         * @brief       NEWアイコンの描画.
         * @date        2014/9/17
         */
		public bool SetSpriteNew() {
			bool ret = false;
			
			// Draws on m_Root's sprite rather than on m_Obj. After the first call the icon is
			// never redrawn; only rendering is re-enabled.
			if (m_RootSprite == null) {
				m_RootSprite = m_Root.GetComponent<MenuSprite>();
				m_RootSprite = DrawIcon.SetIconNew(m_RootSprite);
				ret = true;
			}else{
				m_RootSprite.SetRenderEnable(true);
			}
			return ret;
		}

		/**
         * @brief       NEWアイコンの描画.
         * @date        2014/9/17
         */
		public bool SetIconParamBG(float width, float height, Vector3 ofs, Material mat) {
			bool ret = false;

			// Size, position and material are applied only on creation. Later calls with different
			// arguments just make the existing plate visible again.
			if (m_IconParamBG == null) {
				m_IconParamBG = ColorPlate.Create(m_Obj, "IconParamBg");
				m_IconParamBG.SetSize(width, height);
				m_IconParamBG.transform.localPosition = ofs;
				m_IconParamBG.SetMatrial(mat);
				m_IconParamBG.SetVisible(true);
				ret = true;
			}else{
				m_IconParamBG.SetVisible(true);
			}
			return ret;
		}


		/**
         * @brief       招待特典描画.
         * @date        2014/10/3
         */
		public bool SetSpriteInviteBonus(InviteBonusDataManager.INVITE_BONUS type) {
			bool ret = false;
			
			// The first call draws the bonus image through DrawIcon. Later calls pass the bonus's
			// icon id to Stop on the same m_IconRoot sprite.
			if (m_IconRoot == null) {
				m_IconRoot = m_Obj.GetComponent<MenuSprite>();
				DrawIcon.SetIconInviteBonus(m_IconRoot, type);
				ret = true;
			}else{
				m_IconRoot.Stop( DrawIcon.GetInviteBonusId(type) );
				m_IconRoot.SetRenderEnable(true);
			}
			return ret;
		}

		/**
         * @brief       レイドバトル攻撃者アイコンの描画.
         * @date        2015/1/29
         */
		public bool SetSpriteRaidAttacker(bool is_plan, int boss_id){
			bool ret = false;
			
			// On reuse, boss_id itself is passed to Stop as the frame id.
			if(!m_IconSprites.ContainsKey(DrawIcon.TYPE.RAID_ATTACKER)){
				m_IconSprites[DrawIcon.TYPE.RAID_ATTACKER] = DrawIcon.CreateIconRaidAttacker(m_Obj, is_plan, boss_id);
				ret = true;
			}else{
				m_IconSprites[DrawIcon.TYPE.RAID_ATTACKER].SetRenderEnable(true);
				m_IconSprites[DrawIcon.TYPE.RAID_ATTACKER].Stop(boss_id);
			}
			return ret;
		}
		/**
         * @brief       グレーアウト設定.
         * @date        2014/11/5
         */
		internal void SetGrayOut(MenuListBase.ListItem list_item, bool gray_out){
			// Gray variants sit a fixed distance after the normal frames in each sheet. Graying
			// adds that distance and restoring subtracts it, and the threshold check stops
			// repeated calls from shifting twice.
			switch(list_item){
			case(MenuListBase.ListItem.Pilot):
				if(m_IconSprites.ContainsKey(DrawIcon.TYPE.FRAME)){
					int frame_id = (int)m_IconSprites[DrawIcon.TYPE.FRAME].GetFrame();
					// Pilot frames use 30. Frame 4 grays to 34 and restores to 4; a second gray
					// request on frame 34 does nothing.
					if(gray_out && frame_id < 30){
						m_IconSprites[DrawIcon.TYPE.FRAME].Stop(frame_id + 30);
					}else if(!gray_out && frame_id >= 30){
						m_IconSprites[DrawIcon.TYPE.FRAME].Stop(frame_id - 30);
					}
				}
				break;
			case(MenuListBase.ListItem.Trail):
			case(MenuListBase.ListItem.Dogtag):
				if(m_IconSprites.ContainsKey(DrawIcon.TYPE.FRAME)){
					int frame_id = (int)m_IconSprites[DrawIcon.TYPE.FRAME].GetFrame();
					// Trail and dogtag frames use 36, so frame 10 grays to 46. Only one of the two
					// checks can pass for a given gray_out value.
					if(gray_out && frame_id < 36){
						m_IconSprites[DrawIcon.TYPE.FRAME].Stop(frame_id + 36);
					}
					if(!gray_out && frame_id >= 36){
						m_IconSprites[DrawIcon.TYPE.FRAME].Stop(frame_id - 36);
					}
				}
				break;
			case(MenuListBase.ListItem.Parts):
				// Parts frames also use 36, the same shift as trail and dogtag frames.
				if(m_IconSprites.ContainsKey(DrawIcon.TYPE.FRAME)){
					int frame_id = (int)m_IconSprites[DrawIcon.TYPE.FRAME].GetFrame();
					if(gray_out && frame_id < 36){
						m_IconSprites[DrawIcon.TYPE.FRAME].Stop(frame_id + 36);
					}else if(!gray_out && frame_id >= 36){
						m_IconSprites[DrawIcon.TYPE.FRAME].Stop(frame_id - 36);
					}
				}
				//パーツタイプの枠も同様にグレーアウトする
				if(m_IconSprites.ContainsKey(DrawIcon.TYPE.PARTS_TYPE)){
					int frame_id = (int)m_IconSprites[DrawIcon.TYPE.PARTS_TYPE].GetFrame();
					if(gray_out && frame_id < 16){
						m_IconSprites[DrawIcon.TYPE.PARTS_TYPE].Stop(frame_id + 16);
					}else if(!gray_out && frame_id >= 16){
						m_IconSprites[DrawIcon.TYPE.PARTS_TYPE].Stop(frame_id - 16);
					}
				}
				break;
			case(MenuListBase.ListItem.Plan):
				// The plan frame uses the same 36 shift as the parts frame.
				if(m_IconSprites.ContainsKey(DrawIcon.TYPE.FRAME)){
					int frame_id = (int)m_IconSprites[DrawIcon.TYPE.FRAME].GetFrame();
					if(gray_out && frame_id < 36){
						m_IconSprites[DrawIcon.TYPE.FRAME].Stop(frame_id + 36);
					}else if(!gray_out && frame_id >= 36){
						m_IconSprites[DrawIcon.TYPE.FRAME].Stop(frame_id - 36);
					}
				}
				//パーツタイプの枠も同様にグレーアウトする
				if(m_IconSprites.ContainsKey(DrawIcon.TYPE.PARTS_TYPE)){
					int frame_id = (int)m_IconSprites[DrawIcon.TYPE.PARTS_TYPE].GetFrame();
					if(gray_out && frame_id < 35){
						m_IconSprites[DrawIcon.TYPE.PARTS_TYPE].Stop(frame_id + 3);
					}else if(!gray_out && frame_id >= 35){
						m_IconSprites[DrawIcon.TYPE.PARTS_TYPE].Stop(frame_id - 3);
					}
				}
				break;
			case(MenuListBase.ListItem.Chip):
				if(m_IconSprites.ContainsKey(DrawIcon.TYPE.FRAME)){
					int frame_id = (int)m_IconSprites[DrawIcon.TYPE.FRAME].GetFrame();
					// Chip frames use 6. Rarity 2 shows frame 1, which grays to 7 and restores to
					// 1.
					if(gray_out && frame_id < 6){
						m_IconSprites[DrawIcon.TYPE.FRAME].Stop(frame_id + 6);
					}
					if(!gray_out && frame_id >= 6){
						m_IconSprites[DrawIcon.TYPE.FRAME].Stop(frame_id - 6);
					}
				}
				break;
			}
		}
		
		/**
         * @brief       アイコンの表示状態の変更.
         * @date        2014/11/7
         */
		public bool SetSpriteActive(DrawIcon.TYPE key, bool active){
			// Returns false when no sprite of that role was ever created, so a caller can tell a
			// missing sprite from a real change.
			if(m_IconSprites.ContainsKey(key)){
				m_IconSprites[key].SetRenderEnable(active);
				return true;
			}
			return false;
		}
		
		/**
         * @brief       アイコンの表示OFF.
         * @date        2014/11/7
         */
		public void SpriteClear(){
			// Walks the DrawIcon.TYPE values 0 through 11 by casting ints. A member whose value is
			// 12 or more is not hidden here.
			for(int i = 0; i < 12; i ++){
				if(m_IconSprites.ContainsKey((DrawIcon.TYPE)i)){
					m_IconSprites[(DrawIcon.TYPE)i].SetRenderEnable(false);
				}
			}
		}
		/**
         * @brief       情報ボタンを押したときの処理設定.
         * @date        2014/11/10
         */
		public void SetInfoBtnBeganProc(InfoBtnBeganProc proc) {
			// The button always gets BtnBeganProc as its handler, which forwards to the stored
			// delegate with this DrawObj. If m_InfoBtn is still null, the delegate is not stored
			// either, so call this only after the button exists.
			if(m_InfoBtn != null) {
				m_InfoBtn.SetTouchBeganProc(BtnBeganProc);
				m_InfoBtnBeganProc = proc;
			}
		}
		
		/**
         * @brief       情報ボタンを離したときの処理設定.
         * @date        2014/11/10
         */
		public void SetInfoBtnEndedProc(InfoBtnEndedProc proc) {
			// Same rule as the began setter: nothing is stored unless m_InfoBtn already exists.
			if(m_InfoBtn != null) {
				m_InfoBtn.SetTouchEndedProc(BtnEndedProc);
				m_InfoBtnEndedProc = proc;
			}
		}

		/**
         * @brief       情報ボタンを押したときの処理.
         * @date        2014/11/10
         */
		private void BtnBeganProc(MenuSpriteBase sprite) {
			// The sprite argument is not used; the callback receives this DrawObj so the handler
			// knows which slot was touched.
			if(m_InfoBtnBeganProc != null) {
				m_InfoBtnBeganProc.Invoke(this);
			}
		}
		
		/**
         * @brief       情報ボタンを離したときの処理.
         * @date        2014/11/10
         */
		private void BtnEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state) {
			// Forwards the touch state unchanged, with this DrawObj in place of the sprite.
			if(m_InfoBtnEndedProc != null) {
				m_InfoBtnEndedProc.Invoke(this, state);
			}
		}

	}

	/*======================================*/
	/* PUBLIC DELEGATE                      */
	/*======================================*/
	public delegate void DrawItemClear(DrawObj item, int request_data_index);
	/// <summary>
	/// request_data_index is the item's index in the whole list, except in ItemResize's and
	/// InitItem's clear loops, which pass slot indices. init is true for the rebuilds in Init,
	/// ItemResize and InitItem, and false for items entering while scrolling.
	/// </summary>
	public delegate void DrawItemSet(DrawObj item, int request_data_index, bool init);
	public delegate void DrawItemUpdate(DrawObj item, int request_data_index);

	/*======================================*/
	/* PRIVATE PARAM                        */
	/*======================================*/
	private GameObject m_ObjRoot = null;
	/// <summary>
	/// Child of m_ObjRoot handed to MenuScroll as the scrolling content. It is exposed through
	/// GetItemRoot.
	/// </summary>
	private GameObject m_ItemRoot = null;
	//スクロールコールバックで使用する関数群
	public Dictionary<int, DrawObj> m_DrawItemList = null;
	/// <summary>
	/// Caller-supplied delegates. Update may be null, but set and clear are called without a null
	/// check.
	/// </summary>
	protected DrawItemUpdate m_DrawItemUpdateProc = null;
	protected DrawItemSet m_DrawItemSetProc = null;
	protected DrawItemClear m_DrawItemClearProc = null;
	//パラメータ可変で変動する値
	private int m_LineItemNum = 0;							//1列に格納するアイテム数
	/// <summary>
	/// Visible rows rounded down, plus two spare rows so that rows partly shown at the top and
	/// bottom still have slots.
	/// </summary>
	private int m_LineNum = 0;
	/// <summary>
	/// Also the pool size and the modulus that maps an item index to its slot.
	/// </summary>
	private int m_ViewItemNum = 0;							//画面に表示する最大アイテム数
	private Vector2 m_ItemSize = Vector2.zero;				//1アイテムの幅. 1ベース
	private string m_ItemName = null;						//リストの名称
	private bool m_EnableTakeoff = false;					//"選ばない"と言う項目が増えるか
	/// <summary>
	/// Exclusive upper bound for item indices.
	/// </summary>
	private int m_ItemIdxMax = 0;							//描画するアイテムの最大値
	private bool m_PlaySE = true;							//スクロールの際にSEを鳴らすかどうか
	//変動する値
	public int m_DrawLine = 0;
	/// <summary>
	/// Kept as the negation of the scroll_y argument and of MenuScroll's offset.
	/// </summary>
	private float m_ScrollY = 0f;							//現在のスクロール位置
	private float m_ScrollYDefault = 0f;					//スクロールの初期位置
	private int m_DrawItemIdxMin = 0;						//描画するアイテム番号の最小値
	private int m_DrawItemIdxMax = 0;						//描画するアイテム番号の最大値
	/// <summary>
	/// Range before the latest change. UpdateDrawItemReset compares the old and new ranges.
	/// </summary>
	private int m_DrawItemIdxMinOld = 0;					//１つ前に描画したアイテム番号の最小値
	private int m_DrawItemIdxMaxOld = 0;					//１つ前に描画したアイテム番号の最大値
	private MenuScroll m_MenuScroll = null;					//メニュースクロール
	/// <summary>
	/// ofs and size exactly as passed in, reused for the collision rectangle and the scroll bar.
	/// </summary>
	private Vector2 m_OriginalOfs;
	private Vector2 m_OriginalSize;
	private int m_Layer = 0;
	/// <summary>
	/// When true, no pool is built and every delegate receives null instead of a DrawObj. Both this
	/// and m_NotRecycle must be set before Init.
	/// </summary>
	private bool m_NotUseDrawObj = false;
	/// <summary>
	/// When true, the pool holds every item and UpdateScroll stops recomputing the visible range.
	/// </summary>
	private bool m_NotRecycle = false;
	private float m_ScrollSizeOfs = 0;
	/*======================================*/
	/* PUBLIC FUNC                          */
	/*======================================*/
	public void SetNotUseDrawObj(bool not_use){ m_NotUseDrawObj = not_use; }
	public void SetNotRecycle(bool not_recycle){ m_NotRecycle = not_recycle; }
	/// <summary>
	/// Takes effect only at the next Init or ItemResize, which add it to the computed scroll
	/// height.
	/// </summary>
	public void SetScrollSizeOfs(float ofs){
		m_ScrollSizeOfs = ofs;
	}
	/**
	 * @brief		スクロールメニュー初期化.
	 * @date        2014/9/22
	 * @param[in]	item_name アイテム名
	 * @param[in]	line_item_num 1列に格納するアイテム数
	 * @param[in]	item_size アイテム1つのサイズ. 1ベース
	 * @param[in]	item_idx_max アイテムの最大値
	 * @param[in]	scroll_y スクロールの初期位置
	 * @param[in]	ofs 表示位置
	 * @param[in]	size 表示サイズ
	 * @param[in]	draw_item_update_proc アイテム毎に呼びたい更新処理
	 * @param[in]	draw_item_set_proc アイテム毎に呼びたい描画処理
	 * @param[in]	draw_item_clear_proc アイテム毎に呼びたい削除処理
	 * @param[in]	enable_takeoff 先頭に"選ばない"アイテムを作るならtrue
	 */
	public void Init(string item_name,
	                 int line_item_num,
	                 Vector2 item_size,
	                 int item_index_max,
	                 float scroll_y,
	                 Vector2 ofs,
	                 Vector2 size,
	                 DrawItemUpdate draw_item_update_proc,
	                 DrawItemSet draw_item_set_proc,
	                 DrawItemClear draw_item_clear_proc,
	                 bool enable_takeoff = false,
	                 int blank_line = 0) {
		m_ItemName = item_name;
		m_ObjRoot = new GameObject("List" + item_name + "ObjRoot");
		m_ItemRoot = new GameObject("List" + item_name + "ItemRoot");
		m_ItemRoot.transform.parent = m_ObjRoot.transform;
		m_ItemRoot.transform.localPosition = Vector3.zero;
		m_ItemIdxMax = item_index_max;
		// One extra index is reserved for a leading entry when m_EnableTakeoff is set.
		if(m_EnableTakeoff) {
			m_ItemIdxMax++;
		}
		m_ItemSize = item_size;
		m_LineItemNum = line_item_num;
		// Example: size.y 5.0 and item height 1.2 give 4 full rows, plus 2 gives 6; with 5 items
		// per line the pool holds 30 slots.
		m_LineNum = (int)((size.y) / m_ItemSize.y);
		m_LineNum = m_LineNum + 2;
		if(!m_NotRecycle)	m_ViewItemNum = m_LineItemNum * m_LineNum;
		else				m_ViewItemNum = item_index_max;//盤データ一覧表示が10行１ページ表示しかないため、余分な管理をやめて全個数を生成
		// Example: scroll_y -3.6 with item height 1.2 gives m_ScrollY 3.6 and row 3. With 5 per
		// line and 30 slots, the range starts at 15 and ends at the lesser of 45 and m_ItemIdxMax.
		m_ScrollYDefault = m_ScrollY = -scroll_y;
		m_DrawLine = (int)(m_ScrollY / m_ItemSize.y);
		m_DrawLine = m_DrawLine < 0 ? 0 : m_DrawLine;
		m_Layer = MenuSceneBase.GetLayerScrollMenu2();
		m_DrawItemIdxMin = m_DrawLine * m_LineItemNum;
		m_DrawItemIdxMinOld = m_DrawItemIdxMin;
		m_DrawItemIdxMax = m_DrawItemIdxMin + m_ViewItemNum;
		m_DrawItemIdxMax = m_DrawItemIdxMax > m_ItemIdxMax ? m_ItemIdxMax : m_DrawItemIdxMax;
		m_DrawItemIdxMaxOld = m_DrawItemIdxMax;
		if(!m_NotUseDrawObj){
			// One DrawObj per slot, keyed 0 to m_ViewItemNum - 1. They start with no fields set
			// and are handed to the set delegate.
			m_DrawItemList = new Dictionary<int, DrawObj>();
			// 画面６列分のスプライトを仮生成
			for( int i = 0; i < m_ViewItemNum; i ++) {
				m_DrawItemList.Add(i, new DrawObj());
			}
		}
		// The set delegate runs just below, before MenuScroll exists, so during this first pass
		// GetMenuScroll returns null.
		m_DrawItemUpdateProc = draw_item_update_proc;
		m_DrawItemSetProc = draw_item_set_proc;
		m_DrawItemClearProc = draw_item_clear_proc;
		
		if(!m_NotUseDrawObj){
			for(int i = m_DrawItemIdxMin; i < m_DrawItemIdxMax; i ++) {
				// Item i goes to slot i % m_ViewItemNum, so with 30 slots item 37 uses slot 7. The
				// range spans at most m_ViewItemNum indices, so no two visible items share a slot.
				m_DrawItemSetProc(m_DrawItemList[i % m_ViewItemNum], i, true);
			}
		}else{
			for(int i = m_DrawItemIdxMin; i < m_DrawItemIdxMax; i ++) {
				m_DrawItemSetProc(null, i, true);
			}
		}

		m_OriginalOfs = ofs;
		m_OriginalSize = size;
		// Both helpers return their argument unchanged.
		ofs = GetDrawOfs(ofs);
		size = GetDrawSize(size);

		GameObject menu_scroll_obj = MenuSceneBase.InstantiateMenuScroll();
		menu_scroll_obj.transform.parent = m_ObjRoot.transform;
		
		m_MenuScroll = menu_scroll_obj.GetComponent<MenuScroll>();
		// MenuScroll receives the original, non-negated scroll_y together with the original
		// height.
		m_MenuScroll.Create(m_Layer, scroll_y, ofs, size, true, item_name, m_OriginalSize.y);
		m_MenuScroll.SetCameraDepth(10);
		// Content height comes from the item count, items per line and blank_line; see
		// GetCalcScrollHeight for a worked value.
		float max_height = GetCalcScrollHeight(m_ItemIdxMax, m_LineItemNum, m_ItemSize.y, blank_line);
		max_height += m_ScrollSizeOfs;
		m_MenuScroll.SetScrollHeight(m_ItemRoot, max_height);
		m_MenuScroll.CreateCollisionRect(m_OriginalOfs, m_OriginalSize);
		m_MenuScroll.SetScrollBarOfsSize(m_OriginalOfs, new Vector2(1.7f, 1f));
	}

	/**
	 * @brief		アイテム情報リサイズ.
	 * @date        2014/9/22
	 * @param[in]	line_item_num 1列に格納するアイテム数
	 * @param[in]	item_size アイテム1つのサイズ. 1ベース
	 * @param[in]	item_idx_max アイテムの最大値
	 * @param[in]	scroll_y スクロールの初期位置
	 * @param[in]	ofs 表示位置
	 * @param[in]	size 表示サイズ
	 */
	public void ItemResize(int line_item_num,
	                       Vector2 item_size,
	                       int item_index_max,
	                       float scroll_y,
	                       Vector2 ofs,
	                       Vector2 size,
	                       int blank_line = 0) {
		// Every slot of the current pool is cleared before the sizes change, with the slot index
		// passed as the request index.
		if(!m_NotUseDrawObj){
			for(int i = 0; i < m_DrawItemList.Count; i ++) {
				m_DrawItemClearProc(m_DrawItemList[i], i);
			}
		}
		m_ItemIdxMax = item_index_max;
		if(m_EnableTakeoff) {
			m_ItemIdxMax++;
		}
		// リサイズしたサイズに変更
		m_ItemSize = item_size;
		m_LineItemNum = line_item_num;
		m_LineNum = (int)(size.y / m_ItemSize.y);
		m_LineNum = m_LineNum + 2;
		if(!m_NotRecycle)   m_ViewItemNum = m_LineItemNum * m_LineNum;
		else                m_ViewItemNum = item_index_max;//盤データ一覧表示が10行１ページ表示しかないため、余分な管理をやめて全個数を生成

		// ローカル座標系で保存しておく
		m_OriginalOfs = ofs;
		m_OriginalSize = size;
		ofs = GetDrawOfs(ofs);
		size = GetDrawSize(size);
		float max_y = GetCalcScrollHeight(m_ItemIdxMax, m_LineItemNum, m_ItemSize.y, blank_line);
		max_y += m_ScrollSizeOfs;
		// The new position is limited by the new content height, and m_ScrollY is then kept within
		// 0..max_y.
		if(max_y < Mathf.Abs(scroll_y)) {
			scroll_y = max_y;
		}
		m_ScrollY = -scroll_y;
		if(m_ScrollY < 0) {
			m_ScrollY = 0;
		}
		if(m_ScrollY > max_y) {
			m_ScrollY = max_y;
		}
		m_DrawLine = (int)(m_ScrollY / m_ItemSize.y);
		// 下にめり込んだ場合　下に引っ張る
		if(m_MenuScroll.GetScrollUpperOffset() < m_ItemSize.y || m_DrawLine < 0) {
			m_DrawLine = 0;
		}
		// スクロール最大値を超えるとき補正を入れる
		if(m_ScrollY >= (max_y - size.y)) {
			m_DrawItemIdxMin = m_ItemIdxMax - m_ViewItemNum;
			m_DrawItemIdxMin = m_DrawItemIdxMin < 0 ? 0 : m_DrawItemIdxMin;
			m_DrawItemIdxMax = m_ItemIdxMax;
		}else {
			m_DrawItemIdxMin = m_DrawLine * m_LineItemNum;
			m_DrawItemIdxMin = m_DrawItemIdxMin > m_ItemIdxMax ? m_ItemIdxMax : m_DrawItemIdxMin;
			m_DrawItemIdxMax = m_DrawItemIdxMin + m_ViewItemNum;
			m_DrawItemIdxMax = m_DrawItemIdxMax > m_ItemIdxMax ? m_ItemIdxMax : m_DrawItemIdxMax;
		}
		m_DrawItemIdxMinOld = m_DrawItemIdxMin;
		m_DrawItemIdxMaxOld = m_DrawItemIdxMax;
		if(!m_NotUseDrawObj){
			// The pool only grows. If the new view needs fewer slots, the extra DrawObjs remain in
			// the dictionary, but the modulus never reaches them.
			int amari = m_ViewItemNum - m_DrawItemList.Count;
			if(amari > 0) {
				for(int i = 0; i < amari; i++) {
					m_DrawItemList.Add(m_DrawItemList.Count, new DrawObj());
				}
			}
			for(int i = m_DrawItemIdxMin; i < m_DrawItemIdxMax; i ++) {
				m_DrawItemSetProc(m_DrawItemList[i % m_ViewItemNum], i, true);
			}
		}else{
			for(int i = m_DrawItemIdxMin; i < m_DrawItemIdxMax; i ++) {
				m_DrawItemSetProc(null, i, true);
			}
		}
		// MenuScroll gets the negated position, the same sign convention Init uses.
		m_MenuScroll.SetCameraSetting(-m_ScrollY, ofs, size);
		m_MenuScroll.SetCameraDepth(10);
		m_MenuScroll.SetScrollHeight(m_ItemRoot, max_y);
		m_MenuScroll.CreateCollisionRect(m_OriginalOfs, m_OriginalSize);
		m_MenuScroll.SetScrollBarOfsSize(m_OriginalOfs, new Vector2(1.7f, 1f));
	}

	/**
	 * @brief		アイテム初期化.
	 * @date        2014/9/22
	 */
	public void InitItem() {
		// Rebuilds the range from the stored scroll position without changing the content height.
		// It clears every slot (passing slot indices), sets the visible items with init true, and
		// calls MenuScroll.InitScroll last.
		m_DrawLine = (int)(m_ScrollY / m_ItemSize.y);
		m_DrawLine = m_DrawLine < 0 ? 0 : m_DrawLine;
		m_DrawItemIdxMin = m_DrawLine * m_LineItemNum;
		m_DrawItemIdxMin = m_DrawItemIdxMin > m_ItemIdxMax ? m_ItemIdxMax : m_DrawItemIdxMin;
		m_DrawItemIdxMinOld = m_DrawItemIdxMin;
		m_DrawItemIdxMax = m_DrawItemIdxMin + m_ViewItemNum;
		m_DrawItemIdxMax = m_DrawItemIdxMax > m_ItemIdxMax ? m_ItemIdxMax : m_DrawItemIdxMax;
		m_DrawItemIdxMaxOld = m_DrawItemIdxMax;
		
		if(!m_NotUseDrawObj){
			for(int i = 0; i < m_ViewItemNum; i ++) {
				m_DrawItemClearProc(m_DrawItemList[i % m_ViewItemNum], i);
			}
			for(int i = m_DrawItemIdxMin; i < m_DrawItemIdxMax; i ++) {
				m_DrawItemSetProc(m_DrawItemList[i % m_ViewItemNum], i, true);
			}
		}else{
			for(int i = 0; i < m_ViewItemNum; i ++) {
				m_DrawItemClearProc(null, i);
			}
			for(int i = m_DrawItemIdxMin; i < m_DrawItemIdxMax; i ++) {
				m_DrawItemSetProc(null, i, true);
			}
		}
		m_MenuScroll.InitScroll(m_ItemRoot);
	}

	/**
	 * @brief		スクロール更新.
	 * @date        2014/9/22
	 */
	public bool UpdateScroll() {
		// Returns MenuScroll's result unchanged. The pool only follows the scroll through this
		// method.
		bool ret = m_MenuScroll.UpdateScroll(m_PlaySE);
		m_ScrollY = -m_MenuScroll.GetScrollOffset();

		if(!m_NotRecycle) {
			// Example: item height 1.2 and m_ScrollY 4.0 give row 3. Slots are reassigned only
			// when this row number changes, not on every small movement.
			int scroll_line = (int)(m_ScrollY / m_ItemSize.y);
			if(m_MenuScroll.GetScrollUpperOffset() < m_ItemSize.y || scroll_line < 0) {
				scroll_line = 0;
			}
			if(scroll_line != m_DrawLine) {
				m_DrawLine = scroll_line;
				// The index update must run first, because it records the old range that the reset
				// then compares with the new one.
				UpdateDrawItemIndex();
				UpdateDrawItemReset();
			}
		}
		return ret;
	}
	
	/**
	 * @brief       情報更新.
	 * @date        2014/9/22
	 */
	public void UpdateDrawItem() {
		// The only per-item pass here that tolerates a null delegate.
		if(m_DrawItemUpdateProc == null) {
			return;
		}
		if(!m_NotUseDrawObj){
			for(int i = m_DrawItemIdxMin; i < m_DrawItemIdxMax; i ++) {
				m_DrawItemUpdateProc(m_DrawItemList[i % m_ViewItemNum], i);
			}
		}else{
			for(int i = m_DrawItemIdxMin; i < m_DrawItemIdxMax; i ++) {
				m_DrawItemUpdateProc(null, i);
			}
		}
	}
	
	/**
	 * @brief       アイコンの表示インデックス修正.
	 * @date        2014/9/22
	 */
	private void UpdateDrawItemIndex() {
		m_DrawItemIdxMinOld = m_DrawItemIdxMin;
		m_DrawItemIdxMaxOld = m_DrawItemIdxMax;
		// Example: row 4, 5 per line, 30 slots and 47 items give min 20 and max min(50, 47) = 47.
		m_DrawItemIdxMin = m_DrawLine * m_LineItemNum;
		if(m_DrawItemIdxMin < 0) {
			m_DrawItemIdxMin = 0;
		}
		m_DrawItemIdxMax = m_DrawLine * m_LineItemNum + m_ViewItemNum;
		if(m_DrawItemIdxMax > m_ItemIdxMax) {
			m_DrawItemIdxMax = m_ItemIdxMax;
		}
	}
	
	/**
	 * @brief       アイコンの初期化.
	 * @date        2014/9/22
	 */
	private void UpdateDrawItemReset() {
		// Clears run before adds so a slot leaving one end is released before the entering item
		// takes it. Scrolling one row down with 5 per line and 30 slots clears items 0 to 4, then
		// items 30 to 34 reuse slots 0 to 4.
		if(m_DrawItemIdxMin > m_DrawItemIdxMinOld) {
			ClearItemSpriteList(m_DrawItemIdxMinOld, m_DrawItemIdxMin);
		}
		if(m_DrawItemIdxMax < m_DrawItemIdxMaxOld) {
			ClearItemSpriteList(m_DrawItemIdxMax, m_DrawItemIdxMaxOld);
		}
		if(m_DrawItemIdxMin < m_DrawItemIdxMinOld) {
			AddItemSpriteList(m_DrawItemIdxMin, m_DrawItemIdxMinOld, true);
		}
		if(m_DrawItemIdxMax > m_DrawItemIdxMaxOld) {
			AddItemSpriteList(m_DrawItemIdxMaxOld, m_DrawItemIdxMax, false);
		}
	}
	
	/**
     * @brief       アイコンの描画更新.
     * @date        2014/9/22
     * @param[in]	start 描画スタート地点
	 * @param[in]	end 描画エンド地点
	 * @param[in]	up_scroll スクロール方向
     */
	private void AddItemSpriteList(int start, int end, bool up_scroll) {
		// If the jump spans more than the pool, only m_ViewItemNum items are set, so no slot is
		// filled twice. Scrolling up keeps the first ones; scrolling down keeps the last ones.
		int abs = end - start;
		if( abs > m_ViewItemNum) {
			if(up_scroll) {
				end = end > (start + m_ViewItemNum) ? (start + m_ViewItemNum) : end;
			}else if(!up_scroll) {
				start = start < (end - m_ViewItemNum) ? (end - m_ViewItemNum) : start;
			}
		}
		if(!m_NotUseDrawObj){
			for(int i = start; i < end; i ++) {
				m_DrawItemSetProc(m_DrawItemList[i % m_ViewItemNum], i, false);
			}
		}else{
			for(int i = start; i < end; i ++) {
				m_DrawItemSetProc(null, i, false);
			}
		}
	}
	
	/**
	 * @brief       アイコンの消去処理.
	 * @date        2014/9/22
	 * @param[in]	start 消去処理スタート地点
	 * @param[in]	end 消去処理エンド地点
	 */
	private void ClearItemSpriteList(int start, int end) {
		// UpdateDrawItemReset always passes start below end, so the step is +1 on that path.
		int dir = end - start > 0 ? 1 : -1;
		if(!m_NotUseDrawObj){
			for(int i = start; i < end; i += dir) {
				m_DrawItemClearProc(m_DrawItemList[i % m_ViewItemNum], i);
			}
		}else{
			for(int i = start; i < end; i += dir) {
				m_DrawItemClearProc(null, i);
			}
		}
	}
	
	/**
     * @brief       描画座標系に合わせる.
     * @date        2014/9/22
     * @param[in]	ofs 描画座標
     */
	private Vector2 GetDrawOfs(Vector2 ofs) {
		// Returns ofs unchanged. Init and ItemResize still pass through it before values reach
		// MenuScroll.
		return ofs;
	}
	
	/**
     * @brief       カメラ座標系に合わせる.
     * @date        2014/9/22
     * @param[in]	size カメラ範囲サイズ
     */
	private Vector2 GetDrawSize(Vector2 size) {
		// Returns size unchanged, just as GetDrawOfs does for the offset.
		return size;
	}
	
	/**
     * @brief       メニュースクロールを取得.
     * @date        2014/10/6
     * @return      メニュースクロール
     */
	public MenuScroll GetMenuScroll() {
		return m_MenuScroll;
	}

	/**
     * @brief       スクロールオブジェクトを取得.
     * @date        2014/11/12
     * @return      リストスクロール
     */
	public GameObject GetItemRoot() {
		return m_ItemRoot;
	}
	
	/**
     * @brief       破棄.
     * @date        2014/9/22
     */
	public void Destroy() {
		// m_ItemRoot is a child of m_ObjRoot. The pooled DrawObjs are not destroyed here.
		Object.Destroy(m_ObjRoot);
		Object.Destroy(m_ItemRoot);
	}
		
	public int GetItemNumWindow(){ return m_ViewItemNum; }

	/// <summary>
	/// Integer division gives the row. For example, item 12 with 5 per line is row 2, at twice the
	/// item height.
	/// </summary>
	public float GetItemViewScrollPos(int item_idx){ return (item_idx / m_LineItemNum) * m_ItemSize.y; }

	public DrawObj GetDrawObj(int item_idx){
		// Returns the slot object for any index, even one outside the visible range, since it only
		// checks that the slot exists. Returns null when no pool was built.
		if(!m_NotUseDrawObj && m_DrawItemList != null && m_DrawItemList.ContainsKey(item_idx % m_ViewItemNum)) return m_DrawItemList[item_idx % m_ViewItemNum];
		else return null;
	}

	/**
     * @brief       アイテムスクロールのSE再生設定.trueだとスクロールするたびに触り音が鳴る
     * @date        2014/10/28
	 * @param[in]	enable SE再生状態
     */
	public void SetTouchSEEnable(bool enable) {
		// Passed to MenuScroll.UpdateScroll on every UpdateScroll call.
		m_PlaySE = enable;
	}

	public float GetCalcScrollHeight (int item_idx_max, int line_item_num, float item_height, int blank_line = 0) {
		float height = 0;
		// Rows are items divided by per line, rounded up, plus blank_line, then multiplied by item
		// height. For example, 47 items, 5 per line and height 1.2 give (9 + 1) × 1.2 = 12.0; zero
		// items give 1 instead of 0.
		height = (float)(item_idx_max / line_item_num) + blank_line;

		if(item_idx_max % line_item_num != 0){
			height += 1;
		}

		height = height * item_height;
		
		if(height <= 0){
			height = 1;
		}

		return height;
	}
	/**
	 *  スクロールアイテム用の表示アイテム数を計算
	 */
	public static int GetCalcViewItemNum(int line_item_num, float item_height, float view_height){
		// Same pool-size formula Init uses with recycling on, but usable before a list exists. For
		// example, view 5.0, item 1.2 and 5 per line give (4 + 2) × 5 = 30.
		int row = (int)(view_height / item_height);
		row = row + 2;//前後１表示回り余分に表示するため
		return line_item_num * row;
	}
}
