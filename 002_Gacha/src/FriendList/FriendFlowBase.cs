/*
 * Base class for the step-driven confirmation flows shown over the friend list. The constructor
 * builds a root object with a transparent black plate behind it, and subclasses advance their
 * steps in Update once per frame. SetStep changes the step and can queue a delay. Update returns
 * early while Wait counts that delay down, and IsInitStep marks the first frame a new step runs.
 * SetBlackPlate fades the plate between clear and 70% black.
 */
using UnityEngine;

namespace FriendList
{
	public abstract class FriendFlowBase
	{
		/// <summary>
		/// Seconds used both for the plate fade tween and as the delay subclasses pass to SetStep,
		/// so the next step starts after the fade.
		/// </summary>
		protected const float BLACK_FADE = 0.2f;
		
		protected GameObject m_FlowRoot;
		protected FriendListDialog m_Dialog;
		protected ColorPlate m_BlackPlate;

		public int m_EndType;

		protected int m_Layer;
		protected float m_Wait;
		protected int m_Step;
		protected int m_StepOld;

		public abstract bool Update();

		public FriendFlowBase(GameObject root)
		{
			m_FlowRoot = new GameObject(GetType().Name + "_Root");
			m_FlowRoot.transform.parent = root.transform;
			m_BlackPlate = ColorPlate.Create(m_FlowRoot, "BlackPlate");
			m_BlackPlate.gameObject.transform.localPosition = m_FlowRoot.transform.localPosition + new Vector3(0, 0, 10);
			m_BlackPlate.SetSize(649, 1146);
			m_BlackPlate.SetColor(new Color(0, 0, 0, 0));
			m_BlackPlate.SetVisible(true);

			m_Layer = -1;
			m_Wait = 0;
			// -1 never equals a step value, so the first IsInitStep call always reports a new
			// step, including step 0.
			m_StepOld = -1;
		}

		//フレンドリストの上に表示されるアレのデストラクタ
		public void Destroy()
		{
			if (m_FlowRoot != null)
			{
				GameObject.Destroy(m_FlowRoot);
				m_FlowRoot = null;
			}
		}

		//フレンドリストの上に表示されるウィンドウの座標設定
		public void SetPosition(Vector3 pos)
		{
			if(m_FlowRoot != null)
			{
				m_FlowRoot.transform.localPosition = pos;
			}
			if(m_BlackPlate != null)
			{
				// Reset to z 10 under the root, so the plate follows the root that was just moved.
				m_BlackPlate.gameObject.transform.localPosition = new Vector3(0, 0, 10);
			}
			if(m_Dialog != null)
			{
				m_Dialog.transform.localPosition = Vector3.zero;
			}
		}

		//フレンドリストの上に表示されるウィンドウのレイヤー指定
		public void SetLayer(int layer)
		{
			m_Layer = layer;
		}

		//ステップ進めるための関数
		protected void SetStep(int step, float wait = 0)
		{
			m_Step = step;
			m_Wait = wait;
		}

		//ウェイトをかけるための関数
		protected bool Wait()
		{
			if(m_Wait > 0)
			{
				m_Wait -= Time.deltaTime;
				return true;
			}
			return false;
		}

		//ステップ初期化かどうか見分けるやつっぽい
		protected bool IsInitStep()
		{
			if(m_StepOld != m_Step)
			{
				m_StepOld = m_Step;
				return true;
			}
			return false;
		}

		//暗幕表示
		protected void SetBlackPlate(bool visible)
		{
			if (visible)
			{
				iTween.ColorTo(m_BlackPlate.gameObject, new Color(0, 0, 0, 0.7f), BLACK_FADE);
			}
			else
			{
				iTween.ColorTo(m_BlackPlate.gameObject, new Color(0, 0, 0, 0), BLACK_FADE);
			}
		}

	}
}
