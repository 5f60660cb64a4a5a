/*
 * Holds the chip-equip menu's phase objects and a small cycling text helper. FadeText keeps two
 * MenuText slots under its own root and, once strings are added with AddText, swaps the next
 * string into one slot each time the shared fade material reaches a wait step, so the entries take
 * turns on screen. Each phase derives from PhaseBase: Init builds its objects under the parent
 * state's root, Update is polled per frame and runs a sub-phase machine, and Destroy tears
 * everything down. In both list phases, IN waits 0.3 s, SELECT/DETAIL/SORT drive the list, OUT
 * waits 0.3 s after PhaseOut, and END writes the result into the parent and sets m_IsFinish. Both
 * restore the last sort rule and icon/list mode from GameData on Init and save them back at END.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

internal partial class MenuStateTrail_EquipChip : MenuStateBase {
#region Param Class
public partial class ChipParamView{
  /// <summary>
  /// Init must come before Reset, and Reset before any text call, because Reset builds the two
  /// slots that SetText, AddText and Update index into. m_FadeMat is the caller's list, held by
  /// reference; its element 0 sets the timing of every swap.
  /// </summary>
  public class FadeText : MonoBehaviour{
    GameObject m_Root = null;
    GameObject m_FadeRoot = null;
    MenuText[] m_ParamText = null;
    List<string> m_ParamStr = null;
    List<FadeMaterial> m_FadeMat = null;
    bool m_IsFirstColor = false;
    bool m_IsFadeEnable = false;
    /// <summary>
    /// Index into m_ParamStr of the string most recently placed in a slot; Update advances it
    /// modulo the string count.
    /// </summary>
    int m_FadeIdx = 0;
    public FadeText(){}
    public void Init(GameObject root, ref List<FadeMaterial> fade_mat){
      m_Root = root;
      m_FadeMat = fade_mat;
    }
    /// <summary>
    /// Destroys any previous root and texts first, so repeated calls do not pile up objects; pos is
    /// local to the Init root. Fading stays off until AddText is called.
    /// </summary>
    public void Reset(Vector3 pos){
      Clear();
      m_FadeRoot = new GameObject("FadeRoot");
      m_FadeRoot.transform.parent = m_Root.transform;
      m_FadeRoot.transform.localPosition = pos;
      m_ParamText = new MenuText[2];
      m_ParamText[0] = CreateMenuText(new Vector3(0.0f, 0.0f));
      m_ParamText[1] = CreateMenuText(new Vector3(0.0f, 0.0f));
      m_IsFirstColor = true;
      m_IsFadeEnable = false;
      m_FadeIdx = 0;
    }
    /// <summary>
    /// Destroying m_FadeRoot would also remove its child texts; the texts are still destroyed
    /// explicitly and every field is nulled, so Reset and Update start from a clean state.
    /// </summary>
    public void Clear(){
      if(m_FadeRoot != null){
        GameObject.Destroy(m_FadeRoot);
        m_FadeRoot = null;
      }
      if(m_ParamText != null){
        GameObject.Destroy(m_ParamText[0].gameObject);
        GameObject.Destroy(m_ParamText[1].gameObject);
        m_ParamText = null;
      }
      if(m_ParamStr != null){
        m_ParamStr.Clear();
        m_ParamStr = null;
      }
    }
    /// <summary>
    /// Called per frame by Unity; does nothing until AddText has turned fading on.
    /// </summary>
    void Update(){
      if(!m_IsFadeEnable){
        return;
      }
      if(m_FadeMat != null){
        // The swap happens at two points of the shared fade material's cycle, at COLOR_SECOND_WAIT
        // for the first pair and at COLOR_FIRST_WAIT for the second. Each step uses the mirrored
        // material, so one text fades in while the other fades out.
        if( (m_IsFirstColor && m_FadeMat[0].GetStep() == FadeMaterial.FadeStep.COLOR_SECOND_WAIT) ||
            (!m_IsFirstColor && m_FadeMat[0].GetStep() == FadeMaterial.FadeStep.COLOR_FIRST_WAIT) ){
          // Example with three strings after two AddText calls: the index goes 1 to 2, the flag
          // turns false and slot 0 gets string 2; at the next swap the index wraps to 0, the flag
          // turns true and slot 1 gets string 0. Slot 0 therefore always takes WHITE_INVISIBLE and
          // slot 1 INVISIBLE_WHITE.
          m_FadeIdx = (m_FadeIdx + 1) % m_ParamStr.Count;
          m_IsFirstColor = !m_IsFirstColor;
          int idx = (m_IsFirstColor)?1:0;
          m_ParamText[idx].SetText(m_ParamStr[m_FadeIdx]);
          m_ParamText[idx].SetMaterial(GetFadeMat(!m_IsFirstColor).GetMaterial());
        }
      }
    }
    /// <summary>
    /// Static display: slot 0 shows the joined name and value with the given material, and slot 1
    /// is hidden. It leaves m_IsFadeEnable as it is.
    /// </summary>
    public void SetText(string name_text, string param_text, Material param_mat){
      m_ParamText[0].SetText(name_text + param_text);
      m_ParamText[0].SetMaterial(param_mat);
      m_ParamText[1].SetRenderEnable(false, false);
    }
    /// <summary>
    /// Appends a name+value string and turns cycling on. Only the first two strings are written
    /// into slots directly (slot 0, then slot 1 with m_FadeIdx set to 1); the third and later
    /// strings are only stored and reach a slot through Update.
    /// </summary>
    public void AddText(string name_text, string param_text){
      m_IsFadeEnable = true;
      if(m_ParamStr == null){
      m_ParamStr = new List<string>();
      }
      m_ParamStr.Add(name_text + param_text);
      int param_idx = -1;
      if(m_ParamStr.Count == 1){
        param_idx = 0;
      }else if(m_ParamStr.Count == 2){
      param_idx = 1;
        m_FadeIdx = 1;
      }
      if(param_idx != -1){
        m_ParamText[param_idx].SetText(name_text + param_text);
        m_ParamText[param_idx].SetMaterial(GetFadeMat((param_idx==0)).GetMaterial());
      }
    }
    /// <summary>
    /// Requires m_FadeRoot to exist, since the text is parented to it; each text starts empty at
    /// character size 9.
    /// </summary>
    MenuText CreateMenuText(Vector3 pos){
      GameObject obj = MenuSceneBase.InstantiateMenuText();
      obj.transform.parent = m_FadeRoot.transform;
      obj.transform.localPosition = pos;
      MenuText comp = obj.GetComponent<MenuText>(); 
      comp.SetText(string.Empty);
      comp.SetCharacterSize(9.0f);
      
      return comp;
    }
    /// <summary>
    /// true maps to WHITE_INVISIBLE (index 0) and false to INVISIBLE_WHITE (index 1). If the list
    /// is shorter than the chosen index, it logs and falls back to element 0.
    /// </summary>
    FadeMaterial GetFadeMat(bool is_first_col){
      int fade_idx = (is_first_col)?(int)FadeMat.WHITE_INVISIBLE:(int)FadeMat.INVISIBLE_WHITE;
      if(fade_idx >= m_FadeMat.Count){
        Debug.Log("GetFadeMat() Failed !!!!! is_first_col:" + is_first_col);
        return m_FadeMat[0];
      }
      return m_FadeMat[fade_idx];
    }
  }
  /// <summary>
  /// Values count up from LIFE = 0, so MAX equals 10, the number of members before it.
  /// </summary>
  enum ChipUpType{
    LIFE = 0,
    ATTACK,
    SPEED,
    SKILL,
    TIMER,
    WEAK_GARD_SMALL,
    WEAK_GARD_LARGE,
    LIMIT_BREAK,
    MONEY,
    EXP,
    MAX,
  }

  /// <summary>
  /// Indices into the fade material list passed to FadeText.Init, read by GetFadeMat.
  /// </summary>
  enum FadeMat{
    WHITE_INVISIBLE = 0,
    INVISIBLE_WHITE,
  }

  enum FontColor{
    White = 0,
    Max
  }
}
#endregion

#region List Class
  /// <summary>
  /// Common shape of a menu phase: the subclass builds m_Root under the parent state's root in Init
  /// and sets m_IsFinish when its own sequence is done; IsFinish and GetObj expose these to the
  /// owner.
  /// </summary>
  public abstract class PhaseBase{
    public GameObject m_Root;
    public MenuStateTrail_EquipChip m_Parent;
    public bool m_IsFinish;
    public abstract void Init(MenuStateTrail_EquipChip parent);
    public abstract void Update();
    public abstract void Destroy();
    public abstract void PhaseOut();
    public abstract void SetBlackOut(bool black);

    public bool IsFinish(){
      return m_IsFinish;
    }
    public GameObject GetObj(){
      return m_Root;
    }
  }
  /// <summary>
  /// Lets the user pick the unit whose chip slots will be edited; a valid pick is stored in the
  /// parent's m_BaseRoboData and starts PhaseOut.
  /// </summary>
  public class Phase_SelectBaseRobo : PhaseBase{
    enum SubPhase{
      IN,
      SELECT,
      DETAIL,
      SORT,
      OUT,
      END,
      NONE,
    }
    private const int TYPE_NUM = 4;
    private GameObject m_Main;
    private SubPhase m_PhaseSub;
    private float m_StartTime;
    
    
    private MenuListTrailKrieger m_MenuListRobo;
    private SortDialog m_SortDialog;
    private MenuListButton m_MenuListBtn;
    /// <summary>
    /// Builds m_Root and a _Main child under the parent's root, then the list, sort dialog and list
    /// buttons. m_StartTime is set last, so the 0.3 s IN wait counts from the end of setup.
    /// </summary>
    public override void Init(MenuStateTrail_EquipChip parent){
      m_StartTime = -1.0f;
      m_Parent = parent;
      m_Root = new GameObject("Phase_SelectBaseRobo");
      m_Root.transform.parent = parent.m_Root.transform;
      m_Root.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
      m_Main = new GameObject("_Main");
      m_Main.transform.parent = m_Root.transform;
      m_Main.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
      m_PhaseSub = SubPhase.IN;

      GameDefine.SORT_RULE sort_rule = GameData.GetLastSort();
      // A saved rule that the TRAIL sort view does not allow is replaced with that view's default.
      if(!SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.TRAIL, sort_rule)){ sort_rule = SortDialog.GetSortRuleDefault(SortDialog.SORT_VIEW.TRAIL); }
      bool is_icon = GameData.GetLastIsIconList();

      m_MenuListRobo = new MenuListTrailKrieger(m_Parent.m_ParentScene);
      m_MenuListRobo.m_IsSelectableProc = IsSelectableProc;
      m_MenuListRobo.SetSortPriorityProc(SortPriorityProc);
      m_MenuListRobo.Init(0.0f, new Vector2(60.0f, 0.0f), new Vector2(0.0f, -100.0f), new Vector2(640.0f, 750.0f), SelectItemCallback, sort_rule, false, false, is_icon);
      m_MenuListRobo.SetItemNumEnable(true);
      m_MenuListRobo.SetListPhase(1);
      // When a unit is already chosen, the list opens scrolled to it; an id not found in the list
      // (-1) falls back to the first item.
      if(m_Parent.m_BaseRoboData != null){
      int idx = m_MenuListRobo.GetDataIdx(int.Parse(m_Parent.m_BaseRoboData.user_trail_id), true);
        if(idx == -1){
          idx = 0;
        }

        float scroll_pos = m_MenuListRobo.GetListItemManager().GetItemViewScrollPos(idx);
        // Clamps the offset into the range from the scroll end offset up to 0. Example: item
        // position 300 with end offset -200 gives Max(-200, -300) = -200, then Min(0, -200) =
        // -200; item position 100 gives -100.
        scroll_pos = Mathf.Min(0.0f, Mathf.Max(m_MenuListRobo.GetMenuScroll().GetScrollEndOffset(), -scroll_pos));
        m_MenuListRobo.GetMenuScroll().SetScrollOffset(scroll_pos);
        m_MenuListRobo.UpdateDrawItemList(true, false);
      }
      m_MenuListRobo.GetItemRoot().transform.parent = m_Main.transform;
      m_Parent.ListItemIn(m_Root, 1, DIR.LEFT, 0.014f);
      
      m_SortDialog = new SortDialog();
      m_SortDialog.Init(SortDialog.SORT_VIEW.TRAIL, sort_rule, false);
      m_MenuListBtn = new MenuListButton();
      m_MenuListBtn.Init(m_Root, m_Parent.m_ParentScene, false, true, is_icon);
      m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SWITCH, ListSwitchBeganProc);
      m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SWITCH, ListSwitchEndedProc);
      m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SORT, ListSortBeganProc);
      m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SORT, ListSortEndedProc);
      m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(sort_rule));
      m_StartTime = Time.realtimeSinceStartup;
    }
    public override void Update(){
      switch(m_PhaseSub){
      case SubPhase.IN:
        if((Time.realtimeSinceStartup-m_StartTime) > 0.3f){
          m_PhaseSub = SubPhase.SELECT;
        }
        break;
      case SubPhase.SELECT:
        m_MenuListRobo.ListUpdate();
        // Help scrolling is paused while the item detail view is open and resumed when the list
        // returns to SELECT.
        if(m_MenuListRobo.IsViewDetail()){
          m_Parent.m_Help.SetScrollPause(true);
          m_PhaseSub = SubPhase.DETAIL;
        }
        break;
      case SubPhase.DETAIL:
        m_MenuListRobo.ListUpdate();
        if(!m_MenuListRobo.IsViewDetail()){
          m_Parent.m_Help.SetScrollPause(false);
          m_PhaseSub = SubPhase.SELECT;
        }
        break;
      case SubPhase.SORT:
        GameDefine.SORT_RULE sort_rule = m_SortDialog.GetSelectSort();
        // Each rule chosen in the dialog is applied at once, and the choice is then reset to NONE
        // so the same sort is not reapplied on later frames; the phase stays in SORT until OK
        // closes the dialog and re-enables the parent's buttons.
        if(sort_rule != GameDefine.SORT_RULE.NONE){
          m_MenuListRobo.DataListSort(sort_rule);
          m_MenuListRobo.UpdateDrawItemList(true, false);
          m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(sort_rule));
          m_SortDialog.SetSelectSort(GameDefine.SORT_RULE.NONE);
        }else if(m_SortDialog.GetOK()){
          m_Parent.SetButtonEnable(true);
          m_SortDialog.SetOut();
          m_PhaseSub = SubPhase.SELECT;;
        }
        break;
      case SubPhase.OUT:
        if((Time.realtimeSinceStartup-m_StartTime) > 0.3f){
          m_PhaseSub = SubPhase.END;
        }
        break;
      case SubPhase.END:
        // A next phase the parent has already set is kept; ChipSetMain is only the default.
        if(m_Parent.m_NextPhase == Phase.None){
          m_Parent.m_NextPhase = Phase.ChipSetMain;
        }
        // Re-reads the chosen unit by id so the trail slot is built from the manager's current
        // record. This needs m_BaseRoboData to be set, which SelectItemCallback does before
        // calling PhaseOut.
        m_Parent.m_BaseRoboData = UserHasTrailKriegerManager.Get(int.Parse(m_Parent.m_BaseRoboData.user_trail_id));
        m_Parent.m_TrailSlot.Init(m_Parent.m_BaseRoboData, false);
        GameData.SetLastSort(m_MenuListRobo.GetLastSort());
        GameData.SetLastIsIconList(m_MenuListRobo.GetIsIconList());
        // m_PhaseSub stays END, so this block runs again on any later Update.
        m_IsFinish = true;
        break;
      }
    }
    /// <summary>
    /// Slides the content out to the right and restarts the timer, so OUT waits 0.3 s from this
    /// point.
    /// </summary>
    public override void PhaseOut(){
      m_Parent.ListItemOut(m_Root, 1, DIR.RIGHT, 0.013f);
      m_StartTime = Time.realtimeSinceStartup;
      m_PhaseSub = SubPhase.OUT;
    }
    /// <summary>
    /// Saves the sort rule and list/icon mode here as well as at END, so they persist even when the
    /// phase is destroyed without reaching END.
    /// </summary>
    public override void Destroy(){
      GameData.SetLastSort(m_MenuListRobo.GetLastSort());
      GameData.SetLastIsIconList(m_MenuListRobo.GetIsIconList());
      m_MenuListRobo.Destroy();
      GameObject.Destroy(m_Root);
      m_Root = null;

      m_SortDialog.Destroy();
      m_MenuListBtn.Destroy();
    }
    public override void SetBlackOut(bool black){
    }

    /// <summary>
    /// Both list buttons play frames 10 to 15 on press and 0 to 5 on release.
    /// </summary>
    void ListSwitchBeganProc(MenuSpriteBase sprite){
      m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SWITCH].Play(10, 15, false);
    }
    void ListSwitchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state){
      m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SWITCH].Play(0, 5, false);
      // Acts only in SELECT and only on a touch that ended normally, so a press during IN, DETAIL,
      // SORT or OUT just animates the button.
      if(m_PhaseSub == SubPhase.SELECT && state == TouchScreen.TouchState.Ended){
        m_MenuListBtn.SetSwitchAnim();
        m_MenuListRobo.ListSwitch(false);
      }
    }

    void ListSortBeganProc(MenuSpriteBase sprite){
      m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SORT].Play(10, 15, false);
    }
    void ListSortEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state){
      m_MenuListBtn.m_Btn[(int)MenuListButton.BTN.SORT].Play(0, 5, false);
      if(m_PhaseSub == SubPhase.SELECT && state == TouchScreen.TouchState.Ended){
        // The parent's buttons stay disabled until the dialog's OK is handled in SORT.
        m_Parent.SetButtonEnable(false);
        m_SortDialog.SetIn(true);
        m_PhaseSub = SubPhase.SORT;
      }
    }

#region List Parameter
    /// <summary>
    /// Party membership is checked first, so a unit in the party is ALREADY_PARTY even if it has no
    /// chip slots. A unit with custom_tip_slot of zero or less is GRAY_OUT, and an id the manager
    /// returns no record for counts as CAN.
    /// </summary>
    DrawItem.SELECTABLE IsSelectableProc(DrawItem item){
      int key = DrawItem.GetDataTypeEachIdKey((DrawItem.DATA_TYPE)item.data[(int)DrawItem.DATA.DATA_TYPE], true);
      int base_user_trail_id = item.data[key];
      int party_idx = PartyUnitManager.data.IsInPartyTrailKrieger( base_user_trail_id );
      if(party_idx >=0){
        return DrawItem.SELECTABLE.ALREADY_PARTY;
      }
      //SLOTチェック
      T_user_has_robot user_data = UserHasTrailKriegerManager.Get(base_user_trail_id);
      if(user_data != null){
        if(int.Parse(user_data.custom_tip_slot) <= 0){
          return DrawItem.SELECTABLE.GRAY_OUT;
        }
      }
      return DrawItem.SELECTABLE.CAN;
    }
    /// <summary>
    /// Ranks party units 1, grayed-out units 3 and all others 2. It reads the SELECTABLE value
    /// already stored in the item rather than recomputing it.
    /// </summary>
    int SortPriorityProc(DrawItem item){
      int base_user_trail_id = item.data[(int)DrawItem.DATA.USER_TRAILKRIEGER_ID];
      int party_idx = PartyUnitManager.data.IsInPartyTrailKrieger( base_user_trail_id );
      if(party_idx >=0){
        return 1;
      }
      if(item.data[(int)DrawItem.DATA.SELECTABLE] == (int)DrawItem.SELECTABLE.GRAY_OUT){
        return 3;
      }
      return 2;
    }
    void SelectItemCallback(DrawItem item){
      // Both CAN and ALREADY_PARTY accept the pick; GRAY_OUT or any other value leaves the
      // selection and the phase unchanged.
      switch((DrawItem.SELECTABLE)item.data[(int)DrawItem.DATA.SELECTABLE]){
      case DrawItem.SELECTABLE.CAN:
      case DrawItem.SELECTABLE.ALREADY_PARTY:
        // -1 is the value used when no unit was chosen before, so any pick counts as a change.
        string pre_id = "-1";
        if(m_Parent.m_BaseRoboData != null){
          pre_id = m_Parent.m_BaseRoboData.user_trail_id;
        }
        m_Parent.m_BaseRoboData = UserHasTrailKriegerManager.Get(item.data[(int)DrawItem.DATA.USER_TRAILKRIEGER_ID]);
        m_MenuListRobo.UpdateDrawItemList(false, false);
        // m_PrevIsStatus is cleared only when the pick differs from the previous unit; choosing
        // the same unit again keeps it.
        if(m_Parent.m_PrevIsStatus && pre_id != m_Parent.m_BaseRoboData.user_trail_id){
          m_Parent.m_PrevIsStatus = false;
        }
        PhaseOut();
        break;
      }
    }
#endregion
  }

  public partial class Phase_SelectSozaiChip : PhaseBase{
    /// <summary>
    /// Number of text lines built in Init; only the first two are kept in fields.
    /// </summary>
    private const int TYPE_NUM = 4;
    /// <summary>
    /// Collision names given to the OK and clear buttons, which share the same touch handlers.
    /// </summary>
    private const string COL_OK = "col_selectsozai_ok";
    private const string COL_CLEAR = "col_selectsozai_clear";
    /// <summary>
    /// Holds up to 10 number images; Init fills the first m_SozaiChipMax of them, so that count
    /// must not exceed 10.
    /// </summary>
    private Texture[] m_NumberTex = new Texture[10];
    private string[] TextStrLabel = 
    {
      "menu_equip_chip_word_sentaku", 
      "menu_equip_chip_goukei",
    };
    private string[] m_TextParam = 
    {
      string.Empty, string.Empty, string.Empty, string.Empty
    };
    private GameObject m_Main;
    private SubPhase m_PhaseSub;
    private SubPhase m_PhaseSubOld;
    private float m_StartTime;
    
    
    private MenuListChip m_MenuListChip;
    private SortDialog m_SortDialog;
    private MenuListButton m_MenuListBtn;

    private MenuText m_TxtSelectNum;
    private MenuText m_TxtUseMoney;
    private MenuSprite m_ClearBtn;

    private int m_SelectDialogWait = 0;
    private bool m_SelectDialogStateInit = false;
    private SelectDialogState m_SelectDialogState = SelectDialogState.START;
    private SelectDialogState m_SelectDialogStateNext = SelectDialogState.START;

    private ChipSelectNotSelectDialog m_ChipSelectNotSelectDialog = null;
    private ChipSelectNotMaximumDialog m_ChipSelectNotMaximumDialog = null;
    private ChipSelectNotTakeoffDialog m_ChipSelectNotTakeoffDialog = null;
   
    private ChipParamView m_ChipParam = null;
    private ColorPlate m_BlackPlate = null;

    /// <summary>
    /// Static, so it is shared across instances: the first Init while it is true opens in list mode
    /// instead of the saved icon mode and then clears it, and later Inits use the saved mode.
    /// </summary>
    public static bool m_FastList = true;
    /// <summary>
    /// Builds the bottom frame, clear and OK buttons, a hidden dim plate, the text lines, the chip
    /// list, the parameter view, the sort dialog and list buttons. It then slides _Main in from the
    /// right and the list from the left with no delay.
    /// </summary>
    public override void Init(MenuStateTrail_EquipChip parent){
      m_StartTime = -1.0f;
      m_Parent = parent;
      m_Root = new GameObject("Phase_SelectSozaiChip");
      m_Root.transform.parent = parent.m_Root.transform;
      m_Root.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);
      m_Main = new GameObject("_Main");
      m_Main.transform.parent = m_Root.transform;
      m_Main.transform.localPosition = new Vector3(0.0f,0.0f,0.0f);

      for(int i=0; i<m_SozaiChipMax; i++){
        // Loads image/kari/pict_1 upward, one image per index.
        m_NumberTex[i] = Resources.Load("image/kari/pict_" + (i + 1)) as Texture;
      }

      MenuSprite btm = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
      btm.transform.parent = m_Main.transform;
      btm.transform.localPosition = GameDefine.SCREEN_ORIGIN_POS;
      btm.SetPlayAtStart(false);
      btm.ChangeAnime("ssa/Menu/List/assets/bottom_waku_anime_1_ssa", 1);
      // In limit-change mode the frame is held at animation frame 10.
      if(m_Parent.m_IsLimitChipChange){
        btm.Stop(10);
      }

      m_ClearBtn = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
      m_ClearBtn.transform.parent = m_Main.transform;
      m_ClearBtn.transform.localPosition = new Vector3(85.0f, -430.0f, -5.0f);
      m_ClearBtn.SetPlayAtStart(false);
      m_ClearBtn.ChangeAnime("ssa/Dialog/assets/cmn_button_s_claer_ssa", 1);
      m_ClearBtn.Stop(0);
      m_ClearBtn.CreateCollision(COL_CLEAR);
      m_ClearBtn.m_TouchBeganProc = TouchBeganProc;
      m_ClearBtn.m_TouchEndedProc = TouchEndedProc;

      MenuSprite ok = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
      ok.transform.parent = m_Main.transform;
      ok.transform.localPosition = new Vector3(230.0f, -430.0f, -5.0f);
      ok.SetPlayAtStart(false);
      ok.ChangeAnime("ssa/Dialog/assets/cmn_button_s_kettei_ssa", 1);
      ok.Stop(0);
      ok.CreateCollision(COL_OK);
      ok.m_TouchBeganProc = TouchBeganProc;
      ok.m_TouchEndedProc = TouchEndedProc;

      // An 80% black plate placed far forward (z -780) on the Top layer; it starts hidden.
      m_BlackPlate = ColorPlate.Create(m_Root, "ColorPlate");
      m_BlackPlate.SetPosition(new Vector3(0.0f, 0.0f, -780.0f));
      m_BlackPlate.SetSize(649.0f, 1146.0f);
      m_BlackPlate.SetColor(new Color(0.0f,0.0f,0.0f,0.8f));
      m_BlackPlate.gameObject.layer = LayerMask.NameToLayer("Top");
      m_BlackPlate.SetVisible(false);
      
      for(int i=0; i<TYPE_NUM; i++){
        MenuText param = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
        param.name = "TextObj_" + i;
        param.transform.parent = m_Main.transform;
        // Lines step down 25 units from y -410: -410, -435, -460 and -485.
        param.transform.localPosition = new Vector3(-275.0f, -410-i*25, -100.0f);
        param.SetCharacterSize(9.0f);
        param.SetAnchor(TextAnchor.MiddleLeft);
        param.SetText(string.Empty);
       
        switch(i){
          case 0: m_TxtSelectNum = param; break;
          case 1: m_TxtUseMoney = param; break;
        }
      }
      UpdateText();
      UpdateClearBtn();
      m_PhaseSub = SubPhase.IN;

      bool is_icon = GameData.GetLastIsIconList();
      if(m_FastList){
        is_icon = false;
        m_FastList = false;
      }
      GameDefine.SORT_RULE sort_rule = GameData.GetLastSort();
      if(!SortDialog.CheckEnableSort(SortDialog.SORT_VIEW.CHIP, sort_rule)){ sort_rule = SortDialog.GetSortRuleDefault(SortDialog.SORT_VIEW.CHIP); }

      m_MenuListChip = new MenuListChip(m_Parent.m_ParentScene);
      m_MenuListChip.m_IsSelectableProc = IsSelectableProc;
      // The invisible filter is set only in limit-change mode, and the item count display only
      // outside it.
      if(m_Parent.m_IsLimitChipChange){
        m_MenuListChip.m_IsInvisibleProc = IsInvisibleProc;
      }
      m_MenuListChip.SetStatusProtectBtnEnable(false);
      m_MenuListChip.Init(0.0f, new Vector2(60.0f, 0.0f), new Vector2(0.0f, -46.0f), new Vector2(640.0f, 650.0f), SelectItemCallback, sort_rule, false, is_icon);
      if(!m_Parent.m_IsLimitChipChange){
        m_MenuListChip.SetItemNumEnable(true);
      }
      m_MenuListChip.SetListPhase(1);
      
      m_ChipParam = new ChipParamView();
      m_ChipParam.Init(m_Main);
      
      m_ChipParam.SetSlot(m_Parent.m_TrailSlot);
      m_Parent.ListItemIn(m_Main, 1, DIR.RIGHT, 0.000f);
      m_Parent.ListItemIn(m_MenuListChip.GetItemRoot(), 1, DIR.LEFT, 0.000f);
      
      m_SortDialog = new SortDialog();
      m_SortDialog.Init(SortDialog.SORT_VIEW.CHIP, sort_rule, false);
      m_MenuListBtn = new MenuListButton();
      m_MenuListBtn.Init(m_Root, m_Parent.m_ParentScene, false, true, is_icon);
      m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SWITCH, ListSwitchBeganProc);
      m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SWITCH, ListSwitchEndedProc);
      m_MenuListBtn.SetTouchBeganProc(MenuListButton.BTN.SORT, ListSortBeganProc);
      m_MenuListBtn.SetTouchEndedProc(MenuListButton.BTN.SORT, ListSortEndedProc);
      m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(sort_rule));
      m_StartTime = Time.realtimeSinceStartup;
    }
    /// <summary>
    /// Polled once per frame by the owning state.
    /// </summary>
    public override void Update(){
      bool is_oldphase_diff = false;
      // is_oldphase_diff is true on the first frame after the sub-phase changed, compared with the
      // value left by the previous call.
      if(m_PhaseSub != m_PhaseSubOld){
        is_oldphase_diff = true;
      }
      m_PhaseSubOld = m_PhaseSub;

      switch(m_PhaseSub){
      case SubPhase.IN:
        if((Time.realtimeSinceStartup-m_StartTime) > 0.3f){
          // With no chips, the phase parks in LIST_ZERO behind the blackout and a one-button
          // message. The dialog's callback restores the buttons and removes the blackout, then
          // leaves through ProcReturnBtn instead of going to SELECT.
          if(m_MenuListChip.GetDataNum() > 0){
            m_PhaseSub = SubPhase.SELECT;
          }else{
            m_Parent.SetButtonEnable(false);
            SetBlackOut(true);
            m_PhaseSub = SubPhase.LIST_ZERO;
            m_Parent.m_ParentScene.DispMessageDialog(StringTable.Instance.GetText("dialog_text_equipchip_not_nothave"), MenuMessageDialog.Type.Ok, (bool isYes)=>{
              m_Parent.SetButtonEnable(true);
              SetBlackOut(false);
              m_Parent.ProcReturnBtn();
            });
          }
        }
        break;
      case SubPhase.LIST_ZERO:
        break;
      case SubPhase.SELECT:
        m_MenuListChip.ListUpdate();
        if(m_MenuListChip.IsViewDetail()){
          m_Parent.m_Help.SetScrollPause(true);
          m_PhaseSub = SubPhase.DETAIL;
        }
        break;
      case SubPhase.DETAIL:
        m_MenuListChip.ListUpdate();
        if(!m_MenuListChip.IsViewDetail()){
          m_Parent.m_Help.SetScrollPause(false);
          m_PhaseSub = SubPhase.SELECT;
        }
        break;
      case SubPhase.SELECT_DIALOG:
        // Restarts the dialog sequence at START each time SELECT_DIALOG is entered, so state from
        // an earlier run is not carried over.
        if(is_oldphase_diff){
          m_SelectDialogState = SelectDialogState.START;
        }
        UpdateSelectDialog();
        break;
      case SubPhase.SORT:
        GameDefine.SORT_RULE sort_rule = m_SortDialog.GetSelectSort();
        // Same sort handling as in the unit selection phase: each choice is applied and reset to
        // NONE until OK closes the dialog.
        if(sort_rule != GameDefine.SORT_RULE.NONE){
          m_MenuListChip.DataListSort(sort_rule);
          m_MenuListChip.UpdateDrawItemList(true, false);
          m_MenuListBtn.SetSortText(m_SortDialog.GetSortText(sort_rule));
          m_SortDialog.SetSelectSort(GameDefine.SORT_RULE.NONE);
        }else if(m_SortDialog.GetOK()){
          m_Parent.SetButtonEnable(true);
          m_SortDialog.SetOut();
          m_PhaseSub = SubPhase.SELECT;;
        }
        break;
      case SubPhase.OUT:
        if((Time.realtimeSinceStartup-m_StartTime) > 0.3f){
          m_PhaseSub = SubPhase.END;
        }
        break;
      case SubPhase.END:
        if(m_Parent.m_NextPhase == Phase.None){
          m_Parent.m_NextPhase = Phase.ChipSetMain;
        }
        // Normal mode writes the whole selection into the slots through ReflectionSelectData;
        // limit-change mode looks only at the first selected id.
        if(!m_Parent.m_IsLimitChipChange){
          m_Parent.m_TrailSlot.ReflectionSelectData();
        }else{
          // With 0 as the first id, limit-change mode is turned off and reset. Otherwise the
          // chosen chip is written into the slot at m_SozaiSelectId as TEMP_LIMIT, with both of
          // its ids parsed from the record.
          if(m_Parent.m_TrailSlot.selectUserId[0] == 0){
            m_Parent.m_IsLimitChipChange = false;
            m_Parent.ResetLimitChangeChip();
          }else{
            T_user_has_custom_tip select_chip = UserHasChipManager.Get(m_Parent.m_TrailSlot.selectUserId[0]);
            m_Parent.m_TrailSlot.data[m_Parent.m_SozaiSelectId].slotState = SLOT_STATE.TEMP_LIMIT;
            m_Parent.m_TrailSlot.data[m_Parent.m_SozaiSelectId].userChipId = int.Parse(select_chip.user_has_custom_tip_id);
            m_Parent.m_TrailSlot.data[m_Parent.m_SozaiSelectId].attachChipId = int.Parse(select_chip.custom_tip_id);
          }
        }
        // Skipped when the list is empty, which leaves the stored sort and icon mode untouched.
        if(m_MenuListChip.GetDataNum() > 0){
          GameData.SetLastSort(m_MenuListChip.GetLastSort());
          GameData.SetLastIsIconList(m_MenuListChip.GetIsIconList());
        }
        m_IsFinish = true;
        break;
      }
    }
    /// <summary>
    /// Slides _Main out to the left and the list to the right, the reverse of Init, and restarts
    /// the timer for OUT's 0.3 s wait.
    /// </summary>
    public override void PhaseOut(){
      m_Parent.ListItemOut(m_Main, 1, DIR.LEFT, 0.000f);
      m_Parent.ListItemOut(m_MenuListChip.GetItemRoot(), 1, DIR.RIGHT, 0.000f);
      m_StartTime = Time.realtimeSinceStartup;
      m_PhaseSub = SubPhase.OUT;
    }
#region Dialog
#endregion
  }
#endregion
}
