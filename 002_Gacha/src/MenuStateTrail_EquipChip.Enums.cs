/*
 * Declares the named steps for MenuStateTrail_EquipChip and its nested Phase_EquipChipMain: outer
 * phases, sub-phases, per-operation states, per-view parameter indices and a slot state.
 */
using UnityEngine;

internal partial class MenuStateTrail_EquipChip : MenuStateBase
{
    /// <summary>
    /// Values are implicit, from In = 0 to Fin = 8, so inserting a member renumbers every later
    /// one.
    /// </summary>
    private enum Phase
    {
        In,
        SelectBaseRobo,
        ChipSetMain,
        SelectSozaiChip,
        Out,
        ReturnPhase,
        End,
        None,
        Fin
    }

    public partial class Phase_EquipChipMain : PhaseBase
    {
        /// <summary>
        /// Public, unlike the sibling enums, so code outside this phase can name these steps; NONE
        /// is 17.
        /// </summary>
        public enum SubPhase
        {
            IN,
            MAIN,
            DETAIL,
            CONFIRM,
            CONNECT_ATTACH,
            CONNECT_EXCHANGE,
            CONNECT_ERROR,
            EXEC,
            TAKEOFF,
            LIMIT_CHANGE,
            RESULT,
            WAIT,
            OUT,
            CHIP_STATUS,
            STATUS_INIT,
            STATUS,
            END,
            NONE
        }

        private enum SubState
        {
            Confirm,
            TakeOff,
            LimitChange,
            Exec
        }

        /// <summary>
        /// These operation-state enums give explicit values, which stay fixed even if members are
        /// reordered.
        /// </summary>
        private enum ConfirmState
        {
            WAIT = 0,
            START = 1,
            HIGH_RARE = 2,
            NEED_ITEM = 3,
            NORMAL_CONFIRM = 4,
            CANCEL = 5,
            FINISH = 6,
        }

        private enum ExecState
        {
            WAIT = 0,
            START = 1,
            ANIM = 2,
            SKIP = 3,
            FINISH = 4,
        }

        private enum LimitChangeState
        {
            WAIT = 0,
            START = 1,
            FIRST_CONFIRM = 2,
            FAILED_DIALOG = 3,
            FINISH = 4,
        }

        private enum ResultState
        {
            START = 0,
            UPDATE = 1,
            FINISH = 2,
        }

        private enum TakeoffState
        {
            WAIT = 0,
            START = 1,
            CONFIRM_PARAM_DOWN = 2,
            CONFIRM_NO_ITEM = 3,
            CONFIRM_HAVE_MAX = 4,
            CONFIRM_LAST = 5,
            CONNECT_UNATTACH = 6,
            RESULT = 7,
            FAILED = 8,
            CANCEL = 9,
            FINISH = 10,
        }

        /// <summary>
        /// MAX is implicitly 9, the count of members above it; adding a member before it raises
        /// that value.
        /// </summary>
        private enum VIEW_PARAM
        {
            ICON,
            NAME,
            LEVEL,
            NEXT_EXP,
            SKILL,
            TIMER,
            LIFE,
            ATTACK,
            SPEED,
            MAX
        }
    }

    /// <summary>
    /// Public and nested in MenuStateTrail_EquipChip, so outside code refers to it as
    /// MenuStateTrail_EquipChip.SLOT_STATE.
    /// </summary>
    public enum SLOT_STATE
    {
        NONE,
        EQUIPED,
        TEMP,
        TEMP_LIMIT
    }
}
