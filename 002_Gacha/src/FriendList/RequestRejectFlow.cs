/*
 * Runs the reject-request confirmation. After a fade-length delay it shows a yes/no dialog over a
 * darkened plate. On either answer it closes the dialog and fades the plate out before moving on.
 */
using UnityEngine;

namespace FriendList
{
	//拒否ボタンを押したときに表示されるアレ
	public class RequestRejectFlow : FriendFlowBase
	{

		private string m_UserID;
		private string m_UserName;
		private enum STEP
		{
			REJECT_CONFIRM,				//確認ダイアログ
			CONNECT_REQUEST_REJECT,		//申請を拒否
			END,
		}

		public RequestRejectFlow(GameObject root) : base(root)
		{

		}

		//初期化
		public void Init(string user_id, string user_name)
		{
			m_UserID = user_id;
			m_UserName = user_name;
			SetStep((int)STEP.REJECT_CONFIRM, BLACK_FADE);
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
				case STEP.REJECT_CONFIRM:

					if (init)
					{
						m_Dialog = FriendListDialog.InstantiateDialog().GetComponent<FriendListDialog>();
						m_Dialog.Init(m_FlowRoot, m_UserName + "さんからの\n申請を拒否しますか？", FriendListDialog.SIZE.S, FriendListDialog.BTN_TYPE.YES_NO);

						m_Dialog.Open();
						SetBlackPlate(true);
					}
					if (m_Dialog.m_Select != FriendListDialog.SELECT.NONE)
					{
						m_Dialog.Close();
						// The plate is cleared here for both answers, since neither path shows
						// another dialog.
						SetBlackPlate(false);

						if (m_Dialog.m_Select == FriendListDialog.SELECT.DECIDE)
						{
							SetStep((int)STEP.CONNECT_REQUEST_REJECT, BLACK_FADE);
						}
						else if (m_Dialog.m_Select == FriendListDialog.SELECT.CANCEL)
						{
							SetStep((int)STEP.END, BLACK_FADE);
						}
					}
					break;

				case STEP.CONNECT_REQUEST_REJECT:
					if (init)
					{
						// Goes to END with no delay, so Update returns true on the next call.
						SetStep((int)STEP.END, 0);
					}
					break;

				case STEP.END:
					return true;
			}
			return false;

		}

	}
}
