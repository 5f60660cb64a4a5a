/*
 * Runs the cancel-request sequence. It shows a yes/no confirmation over a darkened plate. On yes,
 * a second, OK-only dialog reports the cancellation, after which the plate fades out and the flow
 * ends. On no, it goes straight to END.
 */
using UnityEngine;

//申請取り消しフロー

namespace FriendList
{
	public class RequestCancelFlow : FriendFlowBase
	{
		private string m_UserID;
		private string m_UserName;
		private enum STEP
		{
			CACEL_CONFIRM,				//確認ダイアログ

			CONNECT_REQUEST_CANCEL,     //申請を取り消し

			RESULT,
			END,
		}

		public RequestCancelFlow(GameObject root) : base(root)
		{

		}

		public void Init(string user_id, string user_name)
		{
			m_UserID = user_id;
			m_UserName = user_name;
			// Because of the BLACK_FADE delay, the confirmation appears on the first frame after
			// that wait has elapsed.
			SetStep((int)STEP.CACEL_CONFIRM, BLACK_FADE);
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
				case STEP.CACEL_CONFIRM:

					if (init)
					{
						m_Dialog = FriendListDialog.InstantiateDialog().GetComponent<FriendListDialog>();
						m_Dialog.Init(m_FlowRoot, m_UserName + "さんへの\n申請を取り消しますか？", FriendListDialog.SIZE.S, FriendListDialog.BTN_TYPE.YES_NO);

						m_Dialog.Open();

						SetBlackPlate(true);
					}

					//ダイアログ表示状態で、「申請を取り消す」「やめておく」を押したときの処理
					if (m_Dialog.m_Select != FriendListDialog.SELECT.NONE)
					{
						m_Dialog.Close();

						//「申請を取り消す」が押されたときの判定
						if (m_Dialog.m_Select == FriendListDialog.SELECT.DECIDE)
						{
							SetStep((int)STEP.CONNECT_REQUEST_CANCEL, BLACK_FADE);
						}
						//「やめておく」が押されたときの判定
						else if (m_Dialog.m_Select == FriendListDialog.SELECT.CANCEL)
						{
							SetStep((int)STEP.END, BLACK_FADE);
						}
					}
					break;

				case STEP.CONNECT_REQUEST_CANCEL:
					if (init)
					{
						// The confirmation closed in the previous step still finishes its shrink
						// tween and destroys itself; m_Dialog now refers to the new result dialog.
						m_Dialog = FriendListDialog.InstantiateDialog().GetComponent<FriendListDialog>();
						m_Dialog.Init(m_FlowRoot, m_UserName + "さんへの\n申請を取り消しました。", FriendListDialog.SIZE.S, FriendListDialog.BTN_TYPE.OK_ONLY);
						m_Dialog.Open();
						SetStep((int)STEP.RESULT, BLACK_FADE);
					}
					break;


				case STEP.RESULT:
					// The plate stays dark from the confirmation through this result dialog and
					// fades out only here.
					if (m_Dialog.m_Select != FriendListDialog.SELECT.NONE)
					{
						m_Dialog.Close();
						SetBlackPlate(false);
						SetStep((int)STEP.END, BLACK_FADE);
					}
					break;
				case STEP.END:
					return true;
			}
			return false;

		}

	}
}
