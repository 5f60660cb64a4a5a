/*
 * Shows an OK-only notice that the user was added as a friend and darkens the plate. It then waits
 * in RESULT for the button, fades the plate out and ends.
 */
using UnityEngine;

//申請承認フロー

namespace FriendList
{
	public class RequestAgreeFlow : FriendFlowBase
	{
		public enum END_TYPE
		{
			NONE,
			ADD_FRIEND,
			FROM_FRIEND_MAX,
			MY_FRIEND_MAX,
			REQUEST_REJECTED,
		}

		private FriendListDialog m_FriendRequestDialog;

		private string m_UserID;
		private string m_UserName;
		private enum STEP
		{
			CONNECT_REQUEST_AGREE,      //申請承認した
			RESULT,
			END
		}

		public RequestAgreeFlow(GameObject root) : base(root)
		{

		}

		public void Init(string user_id, string user_name)
		{
			m_UserID = user_id;
			m_UserName = user_name;
			SetStep((int)STEP.CONNECT_REQUEST_AGREE, 0);
		}

		public override bool Update()
		{
			if (Wait())
			{
				return false;
			}
			bool init = IsInitStep();
			switch ((STEP)m_Step)
			{
				case STEP.CONNECT_REQUEST_AGREE:
					if (init)
					{
						// Set first, because the END step returns true only when the end type is
						// not NONE.
						m_EndType = (int)END_TYPE.ADD_FRIEND;

						m_Dialog = FriendListDialog.InstantiateDialog().GetComponent<FriendListDialog>();
						m_Dialog.Init(m_FlowRoot, m_UserName + "さんが\nフレンドに登録されました。", FriendListDialog.SIZE.S, FriendListDialog.BTN_TYPE.OK_ONLY);
						m_Dialog.Open();
						SetBlackPlate(true);
						// The step changes in the same frame the dialog is created; the BLACK_FADE
						// delay covers the open and fade animations.
						SetStep((int)STEP.RESULT, BLACK_FADE);
					}
					break;

				case STEP.RESULT:
					if (m_Dialog.m_Select != FriendListDialog.SELECT.NONE)
					{
						m_Dialog.Close();
						SetBlackPlate(false);
						SetStep((int)STEP.END, BLACK_FADE);
					}
					break;

				case STEP.END:
					if (m_EndType != (int)END_TYPE.NONE)
					{
						return true;
					}
					break;

			}

			return false;
		}

	}
}
