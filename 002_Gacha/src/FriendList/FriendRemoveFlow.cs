/*
 * Runs the remove-friend confirmation. After a fade-length delay it shows a yes/no dialog over a
 * darkened plate. It then moves to CONNECT_REMOVE_FRIEND on yes or END on no, and Update returns
 * true once END is reached.
 */
using UnityEngine;

namespace FriendList
{
	//フレンド解除フロー
	public class FriendRemoveFlow : FriendFlowBase
	{

		private string m_UserID;
		private string m_UserName;
		private enum STEP
		{
			REMOVE_CONFIRM,				//確認ダイアログ
			CONNECT_REMOVE_FRIEND,		//フレンド削除
			END,
		}

		public FriendRemoveFlow(GameObject root) : base(root)
		{

		}

		//初期化
		public void Init(string user_id, string user_name)
		{
			m_UserID = user_id;
			m_UserName = user_name;
			SetStep((int)STEP.REMOVE_CONFIRM, BLACK_FADE);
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
				case STEP.REMOVE_CONFIRM:

					if (init)
					{
						m_Dialog = FriendListDialog.InstantiateDialog().GetComponent<FriendListDialog>();
						m_Dialog.Init(m_FlowRoot, m_UserName + "さんを\nフレンドから削除します。\nよろしいですか？", FriendListDialog.SIZE.S, FriendListDialog.BTN_TYPE.YES_NO);

						m_Dialog.Open();
						SetBlackPlate(true);
					}
					// Checked every frame in this step. The dialog is closed as soon as a choice
					// exists, and the next step waits BLACK_FADE while it shrinks.
					if (m_Dialog.m_Select != FriendListDialog.SELECT.NONE)
					{
						m_Dialog.Close();

						if (m_Dialog.m_Select == FriendListDialog.SELECT.DECIDE)
						{
							SetStep((int)STEP.CONNECT_REMOVE_FRIEND, BLACK_FADE);
						}
						else if (m_Dialog.m_Select == FriendListDialog.SELECT.CANCEL)
						{
							SetStep((int)STEP.END, BLACK_FADE);
						}
					}
					break;

				case STEP.CONNECT_REMOVE_FRIEND:
					if (init)
					{
						// Goes straight to END with no delay on the frame this step is entered.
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
