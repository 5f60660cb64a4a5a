/*
 * Places a pickup box on the battle map and opens it when a player robot comes near it. Start
 * sizes a trigger collider and attaches the icons. A box with a reinforcement type instead waits
 * hidden above its spot and drops in later. Update moves through three states: AppearWait, then
 * Appear (the drop), then Idle. While Idle it checks for robots until OpenBox runs, then hides the
 * box a second later. SetOpend and SetIdel let outside code force the box open or back to
 * unopened.
 */
using System;
using UnityEngine;
public class BattleItemBox : MonoBehaviour
{
	public enum BoxType
	{
		Gold,
		Silver,
		Copper,
		RecoverCampHp,
		RecoverCampStock,
		blank
	}

	public enum ReinforceType
	{
		None,
		AllEnemyDead,
		EnemyDead,
		CampDead,
		OnTime,
		GroupEnemyDead,
		OnP1CampHp,
		OnP2CampHp,
		OnP1CampStock,
		OnP2CampStock,
		blank
	}

	public enum ReinforceCameraType
	{
		None,
		Spot,
		blank
	}

	private enum ItemBoxState
	{
		Idle,
		Appear,
		AppearWait
	}

	private const float itemGetColScale = 2.8f;

	private const float appearPosY = 3.3f;

	public BattleItemBox.BoxType Type;

	public BoxCollider BoxCol;

	public string MapPrefabName;

	[NonSerialized]
	public int GroupID;

	[NonSerialized]
	public int Num;

	[NonSerialized]
	public int Rarity;

	[NonSerialized]
	public bool ClearFlag;

	[NonSerialized]
	public int CatID;

	[NonSerialized]
	public BattleItemBox.ReinforceType Reinforce;

	[NonSerialized]
	public int ReinforceValue;

	[NonSerialized]
	public BattleItemBox.ReinforceCameraType ReinforceCamera = BattleItemBox.ReinforceCameraType.Spot;

	[NonSerialized]
	public bool PauseAfterAppearance;

	private Vector3 m_defPos = default(Vector3);

	private BattleItemBox.ItemBoxState m_state;

	private GameObject m_itemPointEffect;

	private GameObject m_itemFlashEffect;

	private Animation[] m_animations;

	private Renderer[] m_rendererList;

	private BoxCollider m_itemGetCol;

	private bool m_isOpen;

	private float m_flashCnt = 0f;

	private float m_flashTime = 0f;

	private float m_stateWorkCnt = 0f;

	private bool m_isFlash;

	private TreasureBoxIcon m_icon;

	private bool m_isAppearance;

	private GameObject m_minimapIcon;

	/// <summary>
	/// These counts equal the number of members before blank in each enum: five box types, ten
	/// reinforce types and two camera types.
	/// </summary>
	[NonSerialized]
	public static int BoxTypeMax = 5;

	[NonSerialized]
	public static int ReinforceTypeMax = 10;

	[NonSerialized]
	public static int ReinforceCameraTypeMax = 2;

	private void Start()
	{
		// The scale is enlarged before the position is stored. The default position is stored
		// before the reinforcement lift. As a result, m_defPos is the placed ground spot that the
		// drop returns to.
		base.gameObject.transform.localScale = base.gameObject.transform.localScale * 1.2f;
		this.m_defPos = base.gameObject.transform.position;
		this.m_animations = base.gameObject.GetComponentsInChildren<Animation>();
		this.m_rendererList = base.gameObject.GetComponentsInChildren<Renderer>();
		this.m_itemGetCol = base.gameObject.AddComponent<BoxCollider>();
		// The footprint is square: the x size is used for both x and z. Example: BoxCol size (1,
		// 2, 3) with RoboScale "1.5" gives a multiplier of 4.2 and a size of (4.2, 8.4, 4.2).
		Vector3 size = new Vector3(this.BoxCol.size.x, this.BoxCol.size.y, this.BoxCol.size.x);
		size *= 2.8f * float.Parse(BattleCommonParam.Get(BattleCommonParam.ParamType.RoboScale));
		this.m_itemGetCol.size = size;
		this.m_itemGetCol.center = Vector3.zero;
		this.m_itemGetCol.isTrigger = true;
		// The trigger stays disabled except during CheckPlayerOnOpenArea. That method turns it on
		// only long enough to read its bounds.
		this.m_itemGetCol.enabled = false;
		// A reinforcement box is lifted 3.3 units and deactivated. Update does not run while the
		// object is inactive, so the drop begins only after something activates it again.
		if (this.Reinforce != BattleItemBox.ReinforceType.None)
		{
			base.gameObject.transform.Translate(new Vector3(0f, 3.3f, 0f));
			base.gameObject.SetActive(false);
			this.m_isAppearance = true;
			this.m_state = BattleItemBox.ItemBoxState.AppearWait;
		}
		else
		{
			this.PlayItemPointEffect(base.gameObject.transform.position);
		}
		GameObject iconObj = UnityEngine.Object.Instantiate(Resources.Load("prefab/Battle/OutScene/Other/TreasureIcon")) as GameObject;
		Transform iconTrans = iconObj.transform;
		iconTrans.parent = base.transform;
		iconTrans.localPosition = Vector3.zero;
		this.m_icon = iconObj.GetComponent<TreasureBoxIcon>();
		this.m_icon.SetBoxType(this.Type);
		// Each box type gets its own band of 20 offsets, and GroupID fills up to 19 within the
		// band. Example: Silver (1) with GroupID 25 gives 19 + 20 = 39.
		this.m_icon.zOffset = Mathf.Min(19, this.GroupID) + 20 * (int)this.Type;
		this.m_minimapIcon = UnityEngine.Object.Instantiate(Resources.Load("prefab/Battle/InScene/HUD/btl_main_arrow_item_ssa")) as GameObject;
		this.m_minimapIcon.transform.parent = base.gameObject.transform;
		this.m_minimapIcon.transform.localPosition = Vector3.zero;
		this.m_minimapIcon.transform.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Copper, Silver and Gold share the "ItemPoint2" effect, and each loops its own 30-frame range
	/// of the sprite. Silver and Gold also add a flash 2 units higher. The flash is added only when
	/// the sprite is found. The recover types use "ItemPoint". For blank, nothing is played and the
	/// effect fields keep their previous values.
	/// </summary>
	private void PlayItemPointEffect(Vector3 _pos)
	{
		switch (this.Type)
		{
		case BattleItemBox.BoxType.Copper:
		{
			this.m_itemPointEffect = BattleEffects.Play("ItemPoint2", _pos, Quaternion.identity);
			SsSprite copperSprite = this.m_itemPointEffect.GetComponentInChildren<SsSprite>();
			if (copperSprite)
			{
				copperSprite.StartFrame = 0f;
				copperSprite.EndFrame = 29f;
				copperSprite.LoopBackFrame = copperSprite.StartFrame;
			}
			break;
		}
		case BattleItemBox.BoxType.Silver:
		{
			this.m_itemPointEffect = BattleEffects.Play("ItemPoint2", _pos, Quaternion.identity);
			SsSprite silverSprite = this.m_itemPointEffect.GetComponentInChildren<SsSprite>();
			if (silverSprite)
			{
				silverSprite.StartFrame = 30f;
				silverSprite.EndFrame = 59f;
				silverSprite.LoopBackFrame = silverSprite.StartFrame;
				this.m_itemFlashEffect = BattleEffects.Play("ItemSilverFlash", _pos, Quaternion.identity);
				this.m_itemFlashEffect.transform.position += Vector3.up * 2f;
			}
			break;
		}
		case BattleItemBox.BoxType.Gold:
		{
			this.m_itemPointEffect = BattleEffects.Play("ItemPoint2", _pos, Quaternion.identity);
			SsSprite goldSprite = this.m_itemPointEffect.GetComponentInChildren<SsSprite>();
			if (goldSprite)
			{
				goldSprite.StartFrame = 60f;
				goldSprite.EndFrame = 89f;
				goldSprite.LoopBackFrame = goldSprite.StartFrame;
				this.m_itemFlashEffect = BattleEffects.Play("ItemGoldFlash", _pos, Quaternion.identity);
				this.m_itemFlashEffect.transform.position += Vector3.up * 2f;
			}
			break;
		}
		case BattleItemBox.BoxType.RecoverCampHp:
		case BattleItemBox.BoxType.RecoverCampStock:
			this.m_itemPointEffect = BattleEffects.Play("ItemPoint", _pos, Quaternion.identity);
			break;
		}
	}

	private void Update()
	{
		// All state progress, including the drop timer and the pickup check, stops while the
		// battle is not in game.
		if (!BattleManager.Instance.IsInGame())
		{
			return;
		}
		switch (this.m_state)
		{
		case BattleItemBox.ItemBoxState.AppearWait:
			// This state lasts one in-game frame. It plays the entry effect at the ground spot,
			// then hands over to the drop.
			BattleEffects.Play("ItemIn", this.m_defPos, Quaternion.identity);
			this.m_state = BattleItemBox.ItemBoxState.Appear;
			break;
		case BattleItemBox.ItemBoxState.Appear:
		{
			float dropTime;
			// The drop lasts 2 seconds with the Spot camera and 1 second otherwise.
			if (this.ReinforceCamera == BattleItemBox.ReinforceCameraType.Spot)
			{
				dropTime = 2f;
			}
			else
			{
				dropTime = 1f;
			}
			if (this.m_stateWorkCnt >= dropTime)
			{
				base.gameObject.transform.position = this.m_defPos;
				this.PlayItemPointEffect(this.m_defPos);
				this.m_state = BattleItemBox.ItemBoxState.Idle;
				this.m_stateWorkCnt = 0f;
				this.m_isAppearance = false;
				// The pause is broadcast to this object and its children one time only, because
				// the flag is cleared afterwards.
				if (this.PauseAfterAppearance)
				{
					base.gameObject.BroadcastMessage("OnPause", PauseType.Reinforce, SendMessageOptions.DontRequireReceiver);
					this.PauseAfterAppearance = false;
				}
			}
			else
			{
				// Each frame the box covers 16% of the remaining distance, so the motion is
				// frame-rate dependent. From the 3.3 lift, the gap after n frames is 3.3 × 0.84^n,
				// about 0.58 after 10 frames. The final snap above removes what is left.
				base.gameObject.transform.position = Vector3.Lerp(base.gameObject.transform.position, this.m_defPos, 0.16f);
				this.m_stateWorkCnt += Time.deltaTime;
			}
			break;
		}
		case BattleItemBox.ItemBoxState.Idle:
			if (!this.m_isOpen)
			{
				if (this.CheckPlayerOnOpenArea())
				{
					this.OpenBox(false);
				}
			}
			else
			{
				// m_flashCnt starts counting only once the box is open. The box hides after one
				// second, except during the game-clear states, when it stays visible.
				if (this.m_flashCnt >= 1f && BattleManager.Instance.GetGameState() != BattleManager.GameState.GAMECLEAR && BattleManager.Instance.GetGameState() != BattleManager.GameState.GAMECLEAR_AFTER)
				{
					base.gameObject.SetActive(false);
				}
				this.m_flashCnt += Time.deltaTime;
			}
			break;
		}
	}

	/// <summary>
	/// Returns true for the first player robot that stands inside the trigger's horizontal
	/// footprint with no BattleWall between it and the box. A robot behind a wall is skipped, and
	/// the next robot is checked.
	/// </summary>
	private bool CheckPlayerOnOpenArea()
	{
		bool result = false;
		// Bounds of a disabled collider are empty, so the trigger is enabled for the test and
		// disabled again before returning.
		this.m_itemGetCol.enabled = true;
		foreach (GameObject robo in BattleManager.Instance.PlayerRoboList)
		{
			Vector3 point = default(Vector3);
			point.x = robo.transform.position.x;
			// The test point takes the collider's own height, so only the robot's x and z decide
			// containment.
			point.y = this.m_itemGetCol.gameObject.transform.position.y;
			point.z = robo.transform.position.z;
			if (this.m_itemGetCol.bounds.Contains(point))
			{
				Vector3 toRobo = robo.transform.position - base.gameObject.transform.position;
				float distance = toRobo.magnitude;
				Vector3 origin = base.gameObject.transform.position;
				origin.y += 1f;
				RaycastHit raycastHit;
				int mask = 1 << LayerMask.NameToLayer("BattleWall");
				Ray ray = new Ray(origin, toRobo.normalized);
				if (Physics.Raycast(ray, out raycastHit, distance, mask))
				{
					continue;
				}
				result = true;
				break;
			}
		}
		this.m_itemGetCol.enabled = false;
		return result;
	}

	/// <summary>
	/// m_isOpen makes repeated calls do nothing. _isGetEnemy is passed on to GetItem and skips the
	/// money grant.
	/// </summary>
	protected virtual void OpenBox(bool _isGetEnemy = false)
	{
		if (this.m_isOpen)
		{
			return;
		}
		BattleManager.Instance.GetItem(this.CatID, this.Num, this.Rarity, base.gameObject.transform.position, this.GroupID, this.ClearFlag, _isGetEnemy);
		// For CatID 10 taken by this side, Num is also added through AddMoney, on top of GetItem.
		if (this.CatID == 10 && !_isGetEnemy)
		{
			BattleManager.Instance.AddMoney(this.Num);
		}
		BattleEffects.Destroy(this.m_itemPointEffect);
		BattleEffects.Destroy(this.m_itemFlashEffect);
		Animation[] animations = this.m_animations;
		for (int i = 0; i < animations.Length; i++)
		{
			Animation animation = animations[i];
			base.animation[animation.clip.name].speed = 1f;
			animation.Play();
		}
		// Setting this flag switches Update's Idle branch from pickup checks to the one-second
		// hide countdown.
		this.m_isOpen = true;
	}

	public bool IsAppearWait()
	{
		return this.m_state == BattleItemBox.ItemBoxState.AppearWait;
	}

	public bool IsAppearance()
	{
		return this.m_isAppearance;
	}

	public bool IsOpened()
	{
		return this.m_isOpen;
	}

	/// <summary>
	/// Forces the box into an opened, hidden state without calling GetItem. Each effect is
	/// destroyed only if it exists.
	/// </summary>
	public void SetOpend()
	{
		this.m_state = BattleItemBox.ItemBoxState.Idle;
		this.m_isOpen = true;
		base.gameObject.SetActive(false);
		if (this.m_itemPointEffect)
		{
			BattleEffects.Destroy(this.m_itemPointEffect);
		}
		if (this.m_itemFlashEffect)
		{
			BattleEffects.Destroy(this.m_itemFlashEffect);
		}
	}

	/// <summary>
	/// Returns the box to unopened at its ground spot and restarts its point effect. m_flashCnt is
	/// left as it is.
	/// </summary>
	public void SetIdel()
	{
		this.m_state = BattleItemBox.ItemBoxState.Idle;
		this.m_isOpen = false;
		base.gameObject.SetActive(true);
		base.gameObject.transform.position = this.m_defPos;
		this.PlayItemPointEffect(base.gameObject.transform.position);
	}
}
