/*
 * Builds the chip-equip menu state's parameter view and its dialogs. ChipParamView totals the stat
 * and skill bonuses of the chips selected in a trail slot and shows them in two fading text
 * blocks. Init must run once before SetSlot, because it creates the materials, the FadeText
 * objects and the counter array that SetSlot resets and refills. The remaining classes derive from
 * EquipChipDialogBase; each constructor calls Create on the parent's m_Root, adds its texts or
 * sprites, and finishes with Open(true). TakeoffDownParamDialog compares stats before and after a
 * chip is removed, and HaveMaxDialog turns three buttons into a select value.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using UnityEngine;

internal partial class MenuStateTrail_EquipChip : MenuStateBase
{
    public partial class ChipParamView {
        /// <summary>
        /// One cloned Material per FontColor, filled in Init. SetSlot only uses the White entry,
        /// for the single-effect SetText case.
        /// </summary>
        private Dictionary<FontColor, Material> m_FontMaterial;
        /// <summary>
        /// Indexed by (int)FadeMat, because Init adds exactly one component per enum value in enum
        /// order. The same list is handed by ref to both FadeText objects, so they share one set of
        /// fade materials.
        /// </summary>
        private List<FadeMaterial> m_FadeMaterial;

        /// <summary>
        /// Parent of every object this view creates. It is attached under the root passed to Init.
        /// </summary>
        private GameObject m_Root;
        /// <summary>
        /// Text block for the life/attack/speed totals. It is reset to its fixed position on every
        /// SetSlot call.
        /// </summary>
        private FadeText   m_FadeParam;
        /// <summary>
        /// Text block for the other effects (skill, timer, guard, limit break, money, exp), placed
        /// just below m_FadeParam.
        /// </summary>
        private FadeText   m_FadeOther;

        /// <summary>
        /// Per-ChipUpType totals, indexed by (int)ChipUpType. They are rebuilt from zero on each
        /// SetSlot call.
        /// </summary>
        private int[] m_ChipUp;

        public ChipParamView() {}

        /// <summary>
        /// Creates the root, the materials, both text blocks and the counter array. Calling it a
        /// second time builds another ChipParamViewRoot and replaces the references held in these
        /// fields.
        /// </summary>
        public void Init(GameObject root) {
            m_Root        = new GameObject("ChipParamViewRoot");
            m_Root.transform.parent = root.transform;

            m_FontMaterial = new Dictionary<FontColor, Material>();
            // Each FontColor gets its own copy of the MenuText mesh material, so changing one
            // entry's color does not touch the template or the other entries.
            foreach (FontColor color in Enum.GetValues(typeof(FontColor))) {
                //  フォントマテリアルはMenuTextのものを流用しているが、
                //  例外対応用に仮作成するローカルゲームオブジェクトをここで即破棄
                GameObject local = MenuSceneBase.InstantiateMenuText();
                // new Material(source) makes an independent copy. The copy therefore stays usable
                // after the temporary MenuText object below is destroyed.
                m_FontMaterial[color] = new Material(local.transform.FindChild("Text").GetComponent<MeshRenderer>().material);
                // The instantiated MenuText is only needed as a source for its material, so it is
                // thrown away at once.
                UnityEngine.Object.Destroy(local);
                // Only White gets an explicit color. Every other FontColor keeps the color of the
                // copied template material.
                switch (color) {
                    case FontColor.White:
                        m_FontMaterial[color].color = new Color(1.0f, 1.0f, 1.0f);
                        break;
                }
            }

            //  フェード用マテリアルの生成
            GameObject mat = new GameObject();
            // A single GameObject carries all FadeMaterial components, one for each FadeMat value.
            mat.transform.parent = m_Root.transform;
            m_FadeMaterial = new List<FadeMaterial>();
            // Indexing with (int)mat_type right after Add only matches the entry just added while
            // FadeMat values run 0, 1, 2 and so on with no gaps.
            foreach (FadeMat mat_type in Enum.GetValues(typeof(FadeMat))) {
                m_FadeMaterial.Add(mat.AddComponent<FadeMaterial>());
                //  FadeMat番目に登録
                switch (mat_type) {
                    case FadeMat.WHITE_INVISIBLE:
                        // WHITE_INVISIBLE goes from opaque white (alpha 1) as the first color to
                        // transparent white (alpha 0) as the second.
                        m_FadeMaterial[(int) mat_type].Init(new Color(1.0f, 1.0f, 1.0f, 1.0f), new Color(1.0f, 1.0f, 1.0f, 0.0f));
                        break;

                    case FadeMat.INVISIBLE_WHITE:
                        // INVISIBLE_WHITE is the reverse pair: transparent first, opaque second.
                        m_FadeMaterial[(int) mat_type].Init(new Color(1.0f, 1.0f, 1.0f, 0.0f), new Color(1.0f, 1.0f, 1.0f, 1.0f));
                        break;
                }
            }

            //  チップ効果情報の生成
            GameObject param = new GameObject("ChipUpParam");
            param.transform.parent = m_Root.transform;
            // Both FadeText objects are initialised with m_Root and the shared material list, so
            // they fade with the same materials.
            m_FadeParam = param.AddComponent<FadeText>();
            m_FadeParam.Init(m_Root, ref m_FadeMaterial);

            //  その他スキル情報の生成
            GameObject other = new GameObject("ChipUpOther");
            other.transform.parent = m_Root.transform;
            m_FadeOther = other.AddComponent<FadeText>();
            m_FadeOther.Init(m_Root, ref m_FadeMaterial);

            // One counter per ChipUpType; every ChipUpType index used
            // in SetSlot must stay below this length.
            m_ChipUp = new int[(int) ChipUpType.MAX];
        }

        /// <summary>
        /// Recomputes and redraws the bonus display for one slot. Steps: reset both text blocks and
        /// every counter, add up each selected chip by its master type_id, then list the nonzero
        /// totals. Stats go to m_FadeParam and everything else to m_FadeOther. Requires that Init
        /// has already run.
        /// </summary>
        public void SetSlot(TrailSlot trail_slot) {
            //  表示の初期化
            m_FadeParam.Reset(new Vector3(-275.0f, -445.0f, -10.0f));
            m_FadeOther.Reset(new Vector3(-275.0f, -470.0f, -10.0f));
            //  ステータスアップ値のリセット
            System.Array.Clear(m_ChipUp, 0, m_ChipUp.Length);
            // Every fade material goes back to COLOR_FIRST_WAIT, so the fade starts over for the
            // new slot's text.
            foreach (FadeMat mat in Enum.GetValues(typeof(FadeMat))) {
                m_FadeMaterial[(int) mat].SetStep(FadeMaterial.FadeStep.COLOR_FIRST_WAIT);
            }

            // Walks every slot entry. An empty selectUserId array simply leaves all counters at
            // zero and shows nothing.
            int size = trail_slot.selectUserId.Length;
            for (int i = 0; i < size; i++) {
                //  素材にセットされていない場合は飛ばす
                if (trail_slot.selectUserId[i] <= 0) {
                    continue;
                }

                //  現在セット中の素材をマスター情報で参照
                T_user_has_custom_tip  materialInfo  = UserHasChipManager.Get(trail_slot.selectUserId[i]);
                M_custom_tip      materialTip   = ChipTable.Get(materialInfo.custom_tip_id);
                int               chipType      = int.Parse(materialTip.type_id);

                //  どのチップタイプかで挙動を変更
                switch (int.Parse(materialTip.type_id)) {
                    // Types 1 to 3 each add one stat value. For example, two type-1 chips worth 20
                    // and 10 leave LIFE at 30.
                    case 1:
                        m_ChipUp[(int) ChipUpType.LIFE]   += UserHasChipManager.GetChipValueInt(materialTip, UserHasChipManager.ChipUpValue.LIFE);
                        break;

                    case 2:
                        m_ChipUp[(int) ChipUpType.ATTACK] += UserHasChipManager.GetChipValueInt(materialTip, UserHasChipManager.ChipUpValue.ATTACK);
                        break;

                    case 3:
                        m_ChipUp[(int) ChipUpType.SPEED]  += UserHasChipManager.GetChipValueInt(materialTip, UserHasChipManager.ChipUpValue.SPEED);
                        break;

                    case 4:
                        // Type 4 adds all three stat values from the same chip.
                        m_ChipUp[(int) ChipUpType.LIFE]   += UserHasChipManager.GetChipValueInt(materialTip, UserHasChipManager.ChipUpValue.LIFE);
                        m_ChipUp[(int) ChipUpType.ATTACK] += UserHasChipManager.GetChipValueInt(materialTip, UserHasChipManager.ChipUpValue.ATTACK);
                        m_ChipUp[(int) ChipUpType.SPEED]  += UserHasChipManager.GetChipValueInt(materialTip, UserHasChipManager.ChipUpValue.SPEED);
                        break;

                    case 5:
                        m_ChipUp[(int) ChipUpType.SKILL]  += UserHasChipManager.GetChipValueInt(materialTip, UserHasChipManager.ChipUpValue.SKILL_LEVEL);
                        break;

                    case 6:
                        m_ChipUp[(int) ChipUpType.TIMER]  += UserHasChipManager.GetChipValueInt(materialTip, UserHasChipManager.ChipUpValue.SKILL_TIMER);
                        break;

                    case 7:
                        {
                            // Type 7 counts chips rather than summing their values. A damage-down
                            // value of 0.1 or less counts as SMALL, so 0.1 goes to SMALL and 0.15
                            // goes to LARGE.
                            float damageDown = UserHasChipManager.GetChipValue(materialTip, UserHasChipManager.ChipUpValue.DAMAGE_DOWN);
                            if (damageDown <= 0.1f) {
                                m_ChipUp[(int) ChipUpType.WEAK_GARD_SMALL]++;
                            } else {
                                m_ChipUp[(int) ChipUpType.WEAK_GARD_LARGE]++;
                            }
                        }
                        break;

                    case 8:
                        // LIMIT_BREAK adds up the integer value of every type-8 chip.
                        m_ChipUp[(int) ChipUpType.LIMIT_BREAK]  += UserHasChipManager.GetChipValueInt(materialTip, UserHasChipManager.ChipUpValue.LIMIT_BREAK);
                        break;

                    case 9:
                        // MONEY and EXP only need to be nonzero to get listed. Each chip adds 1 no
                        // matter what its master values are.
                        m_ChipUp[(int) ChipUpType.MONEY] += 1;
                        break;

                    case 10:
                        m_ChipUp[(int) ChipUpType.EXP] += 1;
                        break;
                }
            }

            //  強化ステータスを一時配列へ格納
            List<int> stateupEffect = new List<int>();
            //  効果のある強化ステータスを検索
            if (m_ChipUp[(int) ChipUpType.LIFE] != 0) {
                stateupEffect.Add((int) ChipUpType.LIFE);
            }
            if (m_ChipUp[(int) ChipUpType.ATTACK] != 0) {
                stateupEffect.Add((int) ChipUpType.ATTACK);
            }
            if (m_ChipUp[(int) ChipUpType.SPEED] != 0) {
                stateupEffect.Add((int) ChipUpType.SPEED);
            }

            //  ステータスアップ効果がある場合は表示
            if (stateupEffect.Count == 1) {
                // minus is true only when the summed total is negative. GetChipUpParam uses it to
                // choose the sign and the tag color.
                bool minus = m_ChipUp[stateupEffect[0]] < 0 ? true : false;
                m_FadeParam.SetText(GetChipUpName((ChipUpType) stateupEffect[0]),
                                    GetChipUpParam((ChipUpType) stateupEffect[0], m_ChipUp[stateupEffect[0]], minus),
                                    m_FontMaterial[FontColor.White]);
            } else if (stateupEffect.Count > 1) {
                // Each nonzero stat becomes one AddText call in list order. For example, LIFE and
                // SPEED both nonzero give two calls, LIFE first.
                for (int i = 0; i < stateupEffect.Count; i++) {
                    bool minus = m_ChipUp[stateupEffect[i]] < 0 ? true : false;
                    m_FadeParam.AddText(GetChipUpName((ChipUpType) stateupEffect[i]),
                                        GetChipUpParam((ChipUpType) stateupEffect[i], m_ChipUp[stateupEffect[i]], minus));
                }
            }

            //  その他スキルを一時配列へ格納
            List<int> otherEffect = new List<int>();
            //  効果のあるその他スキルを取得
            if (m_ChipUp[(int) ChipUpType.SKILL] != 0) {
                otherEffect.Add((int) ChipUpType.SKILL);
            }
            if (m_ChipUp[(int) ChipUpType.TIMER] != 0) {
                otherEffect.Add((int) ChipUpType.TIMER);
            }
            if (m_ChipUp[(int) ChipUpType.WEAK_GARD_SMALL] != 0) {
                otherEffect.Add((int) ChipUpType.WEAK_GARD_SMALL);
            }
            if (m_ChipUp[(int) ChipUpType.WEAK_GARD_LARGE] != 0) {
                otherEffect.Add((int) ChipUpType.WEAK_GARD_LARGE);
            }
            if (m_ChipUp[(int) ChipUpType.LIMIT_BREAK] != 0) {
                otherEffect.Add((int) ChipUpType.LIMIT_BREAK);
            }
            if (m_ChipUp[(int) ChipUpType.MONEY] != 0) {
                otherEffect.Add((int) ChipUpType.MONEY);
            }
            if (m_ChipUp[(int) ChipUpType.EXP] != 0) {
                otherEffect.Add((int) ChipUpType.EXP);
            }

            //  効果がある場合は表示
            if (otherEffect.Count == 1) {
                bool minus = m_ChipUp[otherEffect[0]] < 0 ? true : false;
                m_FadeOther.SetText(GetChipUpName((ChipUpType) otherEffect[0]),
                                    GetChipUpParam((ChipUpType) otherEffect[0], m_ChipUp[otherEffect[0]], minus),
                                    m_FontMaterial[FontColor.White]);
            } else if (otherEffect.Count > 1) {
                for (int i = 0; i < otherEffect.Count; i++) {
                    bool minus = m_ChipUp[otherEffect[i]] < 0 ? true : false;
                    m_FadeOther.AddText(GetChipUpName((ChipUpType) otherEffect[i]),
                                        GetChipUpParam((ChipUpType) otherEffect[i], m_ChipUp[otherEffect[i]], minus));
                }
            }
        }

        //  UP名のテキスト取得
        private string GetChipUpName(ChipUpType up_type) {
            switch (up_type) {
                case ChipUpType.LIFE:
                    return StringTable.Instance.GetText("icon_list_thumb_param_life");

                case ChipUpType.ATTACK:
                    return StringTable.Instance.GetText("icon_list_thumb_param_atk");

                case ChipUpType.SPEED:
                    return StringTable.Instance.GetText("icon_list_thumb_param_spd");

                case ChipUpType.SKILL:
                    return StringTable.Instance.GetText("icon_thumb_chip_type_05") + ":";

                case ChipUpType.TIMER:
                    return StringTable.Instance.GetText("icon_thumb_chip_type_06") + ":";

                case ChipUpType.WEAK_GARD_SMALL:
                    return StringTable.Instance.GetText("icon_thumb_chip_type_07") + ":";

                case ChipUpType.WEAK_GARD_LARGE:
                    //  表示は小大どちらも同じなので、小大は使わない
                    return StringTable.Instance.GetText("icon_thumb_chip_type_07") + ":";

                case ChipUpType.LIMIT_BREAK:
                    return StringTable.Instance.GetText("icon_thumb_chip_type_08") + ":";

                case ChipUpType.MONEY:
                    return StringTable.Instance.GetText("icon_thumb_chip_type_09");

                case ChipUpType.EXP:
                    return StringTable.Instance.GetText("icon_thumb_chip_type_10");

                default:
                    return string.Empty;
            }
        }

        //  UP効果の数値テキストを取得
        private string GetChipUpParam(ChipUpType up_type, int val, bool minus = false) {
            string param = string.Empty;

            switch (up_type) {
                case ChipUpType.LIFE:
                case ChipUpType.ATTACK:
                case ChipUpType.SPEED:
                    if (val != 0) {
                        // Stats become a sign plus the number. For example, val 30 with minus
                        // false gives "+30".
                        param = (minus ? "-" : "+") + val.ToString();
                    }
                    break;

                case ChipUpType.SKILL:
                    if (val != 0) {
                        // Only 1 and 2 have their own words. Any other nonzero value, such as 3 or
                        // 5, falls through to "大".
                        param = (val == 1 ? "小" : val == 2 ? "中" : "大");
                    }
                    break;

                case ChipUpType.TIMER:
                    if (val != 0) {
                        // The timer shows the raw count followed by "段階". For example, 2 gives
                        // "2段階".
                        param = val.ToString() + "段階";
                    }
                    break;

                case ChipUpType.WEAK_GARD_SMALL:
                    if (val != 0) {
                        param = "小";
                        // The count in parentheses appears only for two or more chips. 1 gives "小"
                        // and 3 gives "小(3)".
                        if (val > 1) { param += "(" + val.ToString() +")"; }
                    }
                    break;

                case ChipUpType.WEAK_GARD_LARGE:
                    if (val != 0) {
                        param = "大";
                        if (val > 1) { param += "(" + val.ToString() +")"; }
                    }
                    break;

                case ChipUpType.LIMIT_BREAK:
                    if (val != 0) {
                        // Limit break shows the summed level. For example, 2 gives "Lv.+2".
                        param = "Lv.+" + val.ToString();
                    }
                    break;

                case ChipUpType.MONEY:
                    // MONEY and EXP return an empty string on purpose, so they skip the color tag
                    // below and show as a label only.
                    param = string.Empty;
                    break;

                case ChipUpType.EXP:
                    param = string.Empty;
                    break;
            }

            //  テキストカラータグを追加
            if (param != string.Empty) {
                if (minus) {
                    param = "<color=red>" + param + "</color>";
                } else {
                    param = "<color=#1a66ff>" + param + "</color>";
                }
            }


            return param;
        }
    }

    /// <summary>
    /// Dialog that warns before running the equip action and asks for confirmation.
    /// </summary>
    class ExecNeedItemDialog : EquipChipDialogBase
    {
        /// <summary>
        /// Uses Create's default size and type. It puts a red, shadowless warning line at y 60 and
        /// a confirmation line below it at y -12, both centred, before opening.
        /// </summary>
        public ExecNeedItemDialog(MenuStateTrail_EquipChip parent)
            : base(parent)
        {
            GameObject parentObj = Create(m_Parent.m_Root);

            MenuText msg = MenuSceneBase.InstantiateMenuText(parentObj).GetComponent<MenuText>();
            msg.SetAlignment(TextAlignment.Center);
            msg.SetAnchor(TextAnchor.MiddleCenter);
            msg.SetColor(new Color(1.0f, 0.0f, 0.0f));
            msg.SetShadow(false);
            msg.SetText(StringTable.Instance.GetText("dialog_text_equipchip_exe_warning"));
            msg.transform.localPosition = new Vector3(0.0f, 60.0f, -5.0f);
            MenuText confirm = MenuSceneBase.InstantiateMenuText(parentObj).GetComponent<MenuText>();
            confirm.SetAlignment(TextAlignment.Center);
            confirm.SetAnchor(TextAnchor.MiddleCenter);
            confirm.SetShadow(false);
            confirm.SetText(StringTable.Instance.GetText("dialog_text_equipchip_exe_confirm"));
            confirm.transform.localPosition = new Vector3(0.0f, -12.0f, -5.0f);

            Open(true);
        }
    }

    /// <summary>
    /// Single-line final confirmation before execution.
    /// </summary>
    class ExecFinalConfirmDialog : EquipChipDialogBase
    {
        public ExecFinalConfirmDialog(MenuStateTrail_EquipChip parent)
            : base(parent)
        {
            // Default dialog layout with one centred confirmation line at y 30.
            GameObject parentObj = Create(m_Parent.m_Root);

            MenuText confirm = MenuSceneBase.InstantiateMenuText(parentObj).GetComponent<MenuText>();
            confirm.SetAlignment(TextAlignment.Center);
            confirm.SetAnchor(TextAnchor.MiddleCenter);
            confirm.SetShadow(false);
            confirm.SetText(StringTable.Instance.GetText("dialog_text_equipchip_exe_final_confirm"));
            confirm.transform.localPosition = new Vector3(0.0f, 30.0f, -5.0f);

            Open(true);
        }
    }

    //  限界突破変更時のダイアログ
    class LimitChangeStartDialog : EquipChipDialogBase
    {
        private MenuText      m_Text;

        /// <summary>
        /// Builds the limit-break change confirmation with Create's default size and type. The one
        /// text is kept in m_Text.
        /// </summary>
        public LimitChangeStartDialog(MenuStateTrail_EquipChip parent)
            : base(parent)
        {
            GameObject parentObj = Create(m_Parent.m_Root);

            m_Text = MenuSceneBase.InstantiateMenuText(parentObj).GetComponent<MenuText>();
            m_Text.SetAlignment(TextAlignment.Center);
            m_Text.SetAnchor(TextAnchor.MiddleCenter);
            m_Text.SetShadow(false);
            m_Text.SetText(StringTable.Instance.GetText("dialog_text_equipchip_limit_confirm"));
            m_Text.transform.localPosition = new Vector3(0.0f, 30.0f, -5.0f);

            Open(true);
        }
    }

    class LimitChangeMissDialog : EquipChipDialogBase
    {

        /// <summary>
        /// The label values double as indices into TEXT_NAME and m_Text. MAX is the label count,
        /// which is 3.
        /// </summary>
        public enum TEXT_LABEL {
            DEFAULT,
            NOT_MAX_LEVEL,
            EQUIP_TEMP_CHIP,
            MAX
        }

        /// <summary>
        /// Keyed by TEXT_LABEL value. It always holds three MenuText objects after the constructor
        /// runs.
        /// </summary>
        private Dictionary<int, MenuText>  m_Text;

        /// <summary>
        /// TEXT_NAME is indexed by label. The three tables below it are indexed by display slot
        /// instead, and all four have exactly MAX entries.
        /// </summary>
        private readonly ReadOnlyCollection<string>   TEXT_NAME      = Array.AsReadOnly(new string[]{"dialog_text_equipchip_limit_failed", "dialog_text_equipchip_limit_failed_level", "dialog_text_equipchip_limit_failed_temp"});
        /// <summary>
        /// Slot positions run from top to bottom: y 80, 20, then 0.
        /// </summary>
        private readonly ReadOnlyCollection<Vector3>  TEXT_POS       = Array.AsReadOnly(new Vector3[]{new Vector3(0.0f, 80.0f, -5.0f), new Vector3(0.0f, 20.0f, -5.0f), new Vector3(0.0f, 0.0f, -5.0f)});
        /// <summary>
        /// The first slot is white and centred. The following slots are red and left-aligned.
        /// </summary>
        private readonly ReadOnlyCollection<Color>    TEXT_COLOR     = Array.AsReadOnly(new Color[]{new Color(1.0f, 1.0f, 1.0f), new Color(1.0f, 0.0f, 0.0f), new Color(1.0f, 0.0f, 0.0f)});
        private readonly ReadOnlyCollection<TextAlignment> TEXT_ALIGNMENT = Array.AsReadOnly(new TextAlignment[]{TextAlignment.Center, TextAlignment.Left, TextAlignment.Left});

        /// <summary>
        /// Always shows the DEFAULT line. It adds the level and temporary-chip reasons only when
        /// their flags are set, packing the shown lines into consecutive display slots. With both
        /// flags set, the lines take slots 0, 1 and 2 in label order.
        /// </summary>
        public LimitChangeMissDialog(MenuStateTrail_EquipChip parent, bool not_max_level, bool equip_temp_chip)
            : base(parent)
        {
            // Small dialog that offers only OK.
            GameObject parentObj = Create(m_Parent.m_Root, SIZE.S, TYPE.OK_ONLY);
            m_Text = new Dictionary<int, MenuText>();

            int textNum = (int) TEXT_LABEL.MAX;
            int index = 0;
            for (int i = 0; i < textNum; i++) {
                // A MenuText is created for every label, shown or not. A label whose flag is off
                // gets no text, color or position.
                m_Text[i]   = MenuSceneBase.InstantiateMenuText(parentObj).GetComponent<MenuText>();
                m_Text[i].SetAnchor(TextAnchor.MiddleCenter);
                m_Text[i].SetShadow(false);
                //  表示順のindexテキストに
                if (i == (int) TEXT_LABEL.DEFAULT || (i == (int) TEXT_LABEL.NOT_MAX_LEVEL && not_max_level) || (i == (int) TEXT_LABEL.EQUIP_TEMP_CHIP && equip_temp_chip)) {
                    // Because index runs by display order, when only EQUIP_TEMP_CHIP is set it
                    // takes the position in slot 1 while keeping its own string.
                    m_Text[i].SetColor(TEXT_COLOR[index]);
                    m_Text[i].SetAlignment(TEXT_ALIGNMENT[index]);
                    m_Text[i].SetText(StringTable.Instance.GetText(TEXT_NAME[i]));
                    m_Text[i].transform.localPosition = TEXT_POS[index];
                    // index moves on only for shown lines. That is how a skipped label leaves no
                    // gap in the layout.
                    index++;
                }
            }
            Open(true);
        }
    }

    //  限界突破変更キャンセルのダイアログ
    class LimitChangeCancelDialog : EquipChipDialogBase
    {
        private MenuText      m_Text;

        /// <summary>
        /// Default-layout dialog with a single centred cancel message at y 30.
        /// </summary>
        public LimitChangeCancelDialog(MenuStateTrail_EquipChip parent)
            : base(parent)
        {
            GameObject parentObj = Create(m_Parent.m_Root);

            m_Text = MenuSceneBase.InstantiateMenuText(parentObj).GetComponent<MenuText>();
            m_Text.SetAlignment(TextAlignment.Center);
            m_Text.SetAnchor(TextAnchor.MiddleCenter);
            m_Text.SetShadow(false);
            m_Text.SetText(StringTable.Instance.GetText("dialog_text_equipchip_limit_cancel"));
            m_Text.transform.localPosition = new Vector3(0.0f, 30.0f, -5.0f);

            Open(true);
        }
    }

    //  チップ解除時、DOWNパラメーターが存在する場合のダイアログ
    class TakeoffDownParamDialog : EquipChipDialogBase
    {

        /// <summary>
        /// Yes/no dialog shown before removing a chip that lowers stats. It shows the chip image,
        /// the owned count of the removal item, and a before→after row for each of life, attack and
        /// speed that the chip affects. If the chip affects none of them, it shows the chip's
        /// detail text instead.
        /// </summary>
        public TakeoffDownParamDialog(MenuStateTrail_EquipChip parent, M_custom_tip takeoff_chip)
            : base(parent)
        {
            GameObject parentObj = Create(m_Parent.m_Root, SIZE.M2, TYPE.YES_NO);

            //  確認用素材チップ画像
            MenuSprite chi = AddSpriteAssetsBundle(parentObj, "ssa/Menu/List/assets/icon_item_anime_1_ssa", new Vector3(0.0f, 170.0f, -5.0f));
            // The sprite animation is stopped on frame 10 to show a fixed image.
            chi.Stop(10);

            //  確認文言の追加
            MenuText yesText = AddText(parentObj, StringTable.Instance.GetText("dialog_text_equipchip_takeoff_use_item"), new Vector3(0.0f, 68.0f, -5.0f), TextAnchor.MiddleCenter, TextAlignment.Center);
            // Line spacing and character size are reduced for this confirmation text.
            yesText.SetLineSpacing(0.9f);
            yesText.SetCharacterSize(10.5f);

            AddSprite(parentObj, "ssa/Dialog/assets/status_shoji_item_ssa", new Vector3(0.0f, 0.0f, -5.0f));
            // Owned count of the CHIP_REMOVE item, right-anchored at x 94, beside the item sprite
            // added on the line above.
            AddText(parentObj, UserHasItemManager.GetItemNum(ItemTable.ItemID.CHIP_REMOVE).ToString(), new Vector3(94.0f, 0.0f, -10.0f), TextAnchor.MiddleRight, TextAlignment.Center);

            //  パラメータ低下文言の追加
            MenuText messageText = AddText(parentObj, StringTable.Instance.GetText("dialog_text_equipchip_takeoff_miss_param"),  new Vector3(0.0f, -38.0f, -5.0f), TextAnchor.MiddleCenter, TextAlignment.Center);
            // Same reduced character size as the confirmation text above.
            messageText.SetCharacterSize(10.5f);

            //  ステータスアップのチップタイプ順番を指定
            string[] paramText = new string[3] {
                //  0 : 体力
                "耐久力",
                //  1 : 攻撃
                "攻撃力",
                //  2 : 速度
                "機動力"
            };
            //  ステータスアップ計算用
            UserHasChipManager.ChipUpValue[] chipUpType = new UserHasChipManager.ChipUpValue[3] {
                UserHasChipManager.ChipUpValue.LIFE,
                UserHasChipManager.ChipUpValue.ATTACK,
                UserHasChipManager.ChipUpValue.SPEED
            };

            //  解除前・解除後のステータスを取得
            int[]  currentParam = new int[3];
            // The chip's own contribution to each stat, in the same index order as paramText and
            // chipUpType.
            int[]  restorParam  = new int[3];
            // Number of stats the removed chip changes, from 0 to 3.
            int    haveChipUp   = 0;
            // Index 0 is life, 1 is attack, 2 is speed. The current values come from the With-Chip
            // getters on the parent's m_BaseRoboData.
            for (int i = 0; i < restorParam.Length; i++) {
                //  解除前
                switch (i) {
                    case 0:
                        currentParam[i] = UserHasTrailKriegerManager.GetLifeWithChip(m_Parent.m_BaseRoboData);
                        break;

                    case 1:
                        currentParam[i] = UserHasTrailKriegerManager.GetAttackWithChip(m_Parent.m_BaseRoboData);
                        break;
                        
                    case 2:
                        currentParam[i] = UserHasTrailKriegerManager.GetSpeedWithChip(m_Parent.m_BaseRoboData);
                        break;

                    default:
                        currentParam[i] = 0;
                        break;
                }

                //  解除によるステータス低化(チップからの取得なので0以上の数値しか入っていない)
                restorParam[i] = (int) UserHasChipManager.GetChipValue(takeoff_chip, chipUpType[i]);

                //  該当するチップがある場合は表示
                if (restorParam[i] != 0) {
                    haveChipUp++;
                }
            }

            // Rows are drawn only for stats with a nonzero contribution, so a chip touching just
            // attack yields one row.
            if (haveChipUp != 0) {
                //  表示可能なステータスチップ分繰り返す
                int   count       = restorParam.Length;
                // idx counts the rows drawn so far. It spaces the rows evenly even when a stat in
                // between is skipped.
                int   idx         = 0;   //  表示順番で使うので別途定義
                for (int i = 0; i < count; i++) {
                    //  表示するチップがある場合
                    if (restorParam[i] != 0) {
                        // Row y values: idx 0 gives 10 - 80 - 0 = -70, idx 1 gives 0 - 80 - 20 =
                        // -100, and idx 2 gives -10 - 80 - 40 = -130. Rows are therefore 30 units
                        // apart.
                        float offset_y = ((idx - 1) * 0.5f) * -20.0f;
                        offset_y = (offset_y  + -80.0f) + (-20.0f * idx);
                        //  作成
                        CreateParam(parentObj, paramText[i], currentParam[i], currentParam[i] - restorParam[i], new Vector3(0.0f + 0.0f, offset_y, -5.0f));
                        idx++;
                    }
                }
            } else {
                //  ステータスが変動されないことを知らせる文言の追加
                AddText(parentObj, StringTable.Instance.GetText(takeoff_chip.detail_text_id), new Vector3(0.0f, -100.0f), TextAnchor.MiddleCenter, TextAlignment.Center);
            }

            // Opens the dialog once every row, or the fallback text, has been added.
            Open(true);
        }

        /// <summary>
        /// Draws one row at ofs: the label at x -160, the old value at -50, an arrow at 0 and the
        /// new value at +80. Each z adds -5 to ofs's z.
        /// </summary>
        private void CreateParam(GameObject base_obj, string name_str, int befor_val, int after_val, Vector3 ofs)
        {
            //  ステータスラベルの追加
            AddText(base_obj, name_str, ofs + new Vector3(-160.0f, 0.0f, -5.0f), TextAnchor.MiddleCenter, TextAlignment.Center);

            //  変化前のパラメータテキストを追加
            AddText(base_obj, befor_val.ToString(), ofs + new Vector3(-50.0f, 0.0f, -5.0f), TextAnchor.MiddleCenter, TextAlignment.Center);
            
            //  "変化"矢印を追加
            AddText(base_obj, "→", ofs + new Vector3(0.0f, 0.0f, -5.0f), TextAnchor.MiddleCenter, TextAlignment.Center);

            MenuText after_text = AddText(base_obj, after_val.ToString(), ofs + new Vector3(80.0f, 0.0f, -5.0f), TextAnchor.MiddleCenter, TextAlignment.Center);
            // The new value turns red when it is lower and blue when it is higher. When the values
            // are equal it keeps the default color.
            if (befor_val > after_val) {
                after_text.SetColor(new Color(1.0f, 0.0f, 0.0f));
            }

            if (befor_val < after_val) {
                after_text.SetColor(new Color(0.0f, 0.0f, 1.0f));
            }
        }
    }

    class TakeoffNoItemDialog : EquipChipDialogBase
    {
        private MenuText      m_Text;

        public TakeoffNoItemDialog(MenuStateTrail_EquipChip parent)
            : base(parent)
        {
            // Medium yes/no dialog with one centred message at y 30.
            GameObject parentObj = Create(m_Parent.m_Root, SIZE.M, TYPE.YES_NO);

            AddText(parentObj, StringTable.Instance.GetText("dialog_text_equipchip_takeoff_no_item"), new Vector3(0.0f, 30.0f, -5.0f), TextAnchor.MiddleCenter, TextAlignment.Center);

            Open(true);
        }
    }

    class HaveMaxDialog : EquipChipDialogBase
    {
        /// <summary>
        /// Touch area used for each of the three buttons.
        /// </summary>
        readonly Vector2 COL_RECT = new Vector2(160.0f, 70.0f);

        private MenuSprite chip;
        private MenuSprite sell;
        private MenuSprite box;

        public HaveMaxDialog(MenuStateTrail_EquipChip parent)
            : base(parent)
        {
            // NOT_TOUCH type. Here the choice comes from the three button sprites, which set
            // select.
            GameObject parentObj = Create(m_Parent.m_Root, SIZE.M, TYPE.NOT_TOUCH);

            AddText(parentObj, StringTable.Instance.GetText("dialog_text_chip_over"), new Vector3(0.0f, 30.0f, -5.0f), TextAnchor.MiddleCenter, TextAlignment.Center);

            //  チップボタン
            MenuSprite itemSprite = AddSprite(parentObj, "ssa/Dialog/assets/cmn_button_to_chip_ssa", new Vector3(-175.0f, -90.0f, -5.0f));
            // All three buttons are drawn at 0.75 scale along y -90, at x -175, 0 and 175.
            itemSprite.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
            // The collision name passed to CreateCollision must match the one given to SetSize, or
            // the size lands on another collider.
            itemSprite.CreateCollision("_Chip");
            TouchCollisionManager.Instance.SetSize("_Chip", COL_RECT);
            // The three buttons share ItemTouchBeganProc. Each has its own ended handler that sets
            // a different select value.
            itemSprite.m_TouchBeganProc = ItemTouchBeganProc;
            itemSprite.m_TouchEndedProc = ChipTouchEndedProc;
            chip = itemSprite;

            //  売却ボタン
            MenuSprite sellSprite = AddSprite(parentObj, "ssa/Dialog/assets/cmn_button_to_sell_ssa", new Vector3(0.0f, -90.0f, -5.0f));
            sellSprite.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
            sellSprite.CreateCollision("_Sell");
            TouchCollisionManager.Instance.SetSize("_Sell", COL_RECT);
            sellSprite.m_TouchBeganProc = ItemTouchBeganProc;
            sellSprite.m_TouchEndedProc = SellTouchEndedProc;
            sell = sellSprite;

            //  拡張ボタン
            MenuSprite boxSprite = AddSprite(parentObj, "ssa/Dialog/assets/cmn_button_kakuchou_ssa", new Vector3(175.0f, -90.0f, -5.0f));
            boxSprite.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
            boxSprite.CreateCollision("_Etc");
            TouchCollisionManager.Instance.SetSize("_Etc", COL_RECT);
            boxSprite.m_TouchBeganProc = ItemTouchBeganProc;
            boxSprite.m_TouchEndedProc = BoxTouchEndedProc;
            box = boxSprite;

            Open(true);
        }

        /// <summary>
        /// Runs the base cleanup, then removes the three collisions registered in the constructor.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();

            chip.RemoveCollision();
            sell.RemoveCollision();
            box.RemoveCollision();
        }

        /// <summary>
        /// Plays frames 13 to 19 on any call. select is set only when the touch state is Ended.
        /// </summary>
        private void ChipTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
        {
            MenuSprite obj = (MenuSprite)sprite;
            obj.Play(13, 19, false);
            if (state == TouchScreen.TouchState.Ended)
            {
                select = SELECT.EQUIPCHIP;
            }
        }

        /// <summary>
        /// Same pattern as the chip button, but selects SELL.
        /// </summary>
        private void SellTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
        {
            MenuSprite obj = (MenuSprite)sprite;
            obj.Play(13, 19, false);
            if (state == TouchScreen.TouchState.Ended)
            {
                select = SELECT.SELL;
            }
        }

        /// <summary>
        /// Same pattern again; the expand button selects ETC.
        /// </summary>
        private void BoxTouchEndedProc(MenuSpriteBase sprite, TouchScreen.TouchState state)
        {
            MenuSprite obj = (MenuSprite)sprite;
            obj.Play(13, 19, false);
            if (state == TouchScreen.TouchState.Ended)
            {
                select = SELECT.ETC;
            }
        }
    }

    //  チップ解除の確認用最終ダイアログ
    class TakeoffLastConfirmDialog : EquipChipDialogBase
    {

        /// <summary>
        /// Small yes/no dialog with one centred final-confirmation line at y 30.
        /// </summary>
        public TakeoffLastConfirmDialog(MenuStateTrail_EquipChip parent)
            : base(parent)
        {
            GameObject parentObj = Create(m_Parent.m_Root, SIZE.S, TYPE.YES_NO);

            //  最終確認の文言を追加
            AddText(parentObj, StringTable.Instance.GetText("dialog_text_equipchip_takeoff_confirm"), new Vector3(0.0f, 30.0f, -5.0f), TextAnchor.MiddleCenter, TextAlignment.Center);

            Open(true);
        }
    }

    class TakeoffResultDialog : EquipChipDialogBase
    {
        
        /// <summary>
        /// Small OK-only dialog that reports the removal with one centred line at y 30.
        /// </summary>
        public TakeoffResultDialog(MenuStateTrail_EquipChip parent)
            : base(parent)
        {
            GameObject parentObj = Create(m_Parent.m_Root, SIZE.S, TYPE.OK_ONLY);

            //  解除の文言を追加
            AddText(parentObj, StringTable.Instance.GetText("dialog_text_equipchip_takeoff_result"), new Vector3(0.0f, 30.0f, -5.0f), TextAnchor.MiddleCenter, TextAlignment.Center);

            Open(true);
        }
    }
}
