/*
 * Serves as a base component for menu scenes and as a set of static helpers those scenes share.
 * Each instance holds two string-keyed parameter tables: one it fills for the next scene, and one
 * it reads as received from the previous scene. It also holds a Mersenne Twister generator, and
 * InitRand must create that generator before RandNextDouble is used. The static helpers load named
 * prefabs from Resources, optionally parent them under a root and configure their components.
 * Other helpers fit a camera viewport to a design aspect ratio and assign a layer across a
 * hierarchy.
 */
using System;
using System.Collections.Generic;
using NPack;
using UnityEngine;

public class MenuSceneBase : MonoBehaviour
{
	/// <summary>
	/// String-to-string table passed between scenes; values of other types are stored as their
	/// ToString text.
	/// </summary>
	public class StateParam
	{
		public Dictionary<string, string> Param = new Dictionary<string, string>();

		public StateParam()
		{
			Clear();
		}

		/// <summary>
		/// Resets the table to exactly four entries, keys "0" through "3", each holding "0", so
		/// reads of those keys succeed right after construction or clearing.
		/// </summary>
		public void Clear()
		{
			Param.Clear();
			Param["0"] = "0";
			Param["1"] = "0";
			Param["2"] = "0";
			Param["3"] = "0";
		}
	}

	/// <summary>
	/// Null until InitRand runs.
	/// </summary>
	private MersenneTwister m_Rand;

	/// <summary>
	/// Parameters this scene fills for the next scene; GetGiveStateParam hands the whole table out.
	/// </summary>
	protected StateParam m_GiveStateParam = new StateParam();

	/// <summary>
	/// 他のシーンから受け取ったステートパラメータ
	/// </summary>
	protected StateParam m_TakeStateParam = new StateParam();

	public static string LISENCE_KEY
	{
		get
		{
			return "YOUR_LICENSE_KEY";
		}
	}

	public static void PrintLog(string str)
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// Fits the camera viewport to a width:height design ratio, centred, by shrinking one side.
	/// Example with a 2:1 design: a 1600x1000 screen gives 1.6 / 2 = 0.8, so the rect becomes y 0.1
	/// and height 0.8, with bars top and bottom. A 2500x1000 screen gives 1.25, which is inverted
	/// to 0.8, so the rect becomes x 0.1 and width 0.8, with bars left and right.
	/// </summary>
	public static void SetCameraAspect(Camera camera, float width, float height)
	{
		// Unity's overloaded comparison also treats a destroyed camera as null, so nothing is
		// changed in that case.
		if (!(camera != null))
		{
			return;
		}
		float designAspect = width / height;
		float screenAspect = (float)Screen.width / Screen.height;
		float viewRatio = screenAspect / designAspect;
		Rect rect = new Rect(0f, 0f, 1f, 1f);
		// Below 1 the screen is narrower than the design, so the full width is kept and the height
		// shrinks.
		if (1f > viewRatio)
		{
			rect.x = 0f;
			rect.width = 1f;
			rect.y = (1f - viewRatio) / 2f;
			rect.height = viewRatio;
		}
		else
		{
			// Inverted so the same 0..1 fraction shrinks the width instead of the height.
			viewRatio = 1f / viewRatio;
			rect.x = (1f - viewRatio) / 2f;
			rect.width = viewRatio;
			rect.y = 0f;
			rect.height = 1f;
		}
		camera.rect = rect;
	}

	/// <summary>
	/// 他のシーンに渡すステートパラメータを設定する
	/// </summary>
	/// <param name="key">ステートキー</param>
	/// <param name="param">ステートパラメータ</param>
	public void SetGiveStateParam(string key, string param)
	{
		m_GiveStateParam.Param[key] = param;
	}

	/// <summary>
	/// 他のシーンに渡すステートパラメータを設定する
	/// </summary>
	/// <typeparam name="T">パラメータ型</typeparam>
	/// <param name="key">ステートキー</param>
	/// <param name="param">ステートパラメータ</param>
	public void SetGiveStateParam<T>(string key, T param)
	{
		// Stored as ToString text; GetTakeIntStateParam later reads with int.Parse, so only
		// integer text reads back as a number.
		m_GiveStateParam.Param[key] = param.ToString();
	}

	/// <summary>
	/// 他のシーンに渡すステートパラメータをクリアする
	/// </summary>
	public void ClearGiveStateParam()
	{
		m_GiveStateParam.Clear();
	}

	/// <summary>
	/// 他のシーンから受け取ったステートパラメータをクリアする
	/// </summary>
	public void ClearTakeStateParam()
	{
		m_TakeStateParam.Clear();
	}

	/// <summary>
	/// 　他のシーンから受け取ったステートパラメータを取得する
	/// </summary>
	/// <param name="key">ステートキー</param>
	/// <returns>他のシーンから受け取ったステートパラメータ</returns>
	public string GetTakeStateParam(string key)
	{
		// Throws KeyNotFoundException for a key that was never set; keys "0" to "3" exist after
		// every Clear, and ContainsTakeStateParam can check any other key first.
		return m_TakeStateParam.Param[key];
	}

	/// <summary>
	/// 　他のシーンから受け取ったステートパラメータを取得する
	/// </summary>
	/// <param name="key">ステートキー</param>
	/// <returns>他のシーンから受け取ったステートパラメータ</returns>
	public int GetTakeIntStateParam(string key)
	{
		// int.Parse throws FormatException when the stored text is not an integer.
		return int.Parse(m_TakeStateParam.Param[key]);
	}

	public bool ContainsTakeStateParam(string key)
	{
		return m_TakeStateParam.Param.ContainsKey(key);
	}

	protected void SetTakeStateParam(string key, string param)
	{
		m_TakeStateParam.Param[key] = param;
	}

	/// <summary>
	/// 他のシーンに渡すステートパラメータを取得する
	/// </summary>
	/// <returns>他のシーンに渡すステートパラメータ</returns>
	protected StateParam GetGiveStateParam()
	{
		// Returns the live instance, not a copy, so a caller's changes go straight into what is
		// passed on.
		return m_GiveStateParam;
	}

	/// <summary>
	/// 他のシーンから受け取ったステートパラメータを取得する
	/// </summary>
	/// <returns>他のシーンから受け取ったステートパラメータ</returns>
	protected StateParam GetTakeStateParam()
	{
		return m_TakeStateParam;
	}

	public virtual void UpdateUITop(bool isGaugeAnim = true)
	{
	}

	public virtual bool IsTutorialNow()
	{
		return false;
	}

	/// <summary>
	/// The prefab is loaded by path on every call; the as-cast yields null if the instantiated
	/// object is not a GameObject.
	/// </summary>
	public static GameObject InstantiateMenuSsSprite()
	{
		return UnityEngine.Object.Instantiate(Resources.Load("prefab/menu/MenuSsSprite Perfab")) as GameObject;
	}

	public static GameObject InstantiateMenuSsSpriteNullAnim()
	{
		return UnityEngine.Object.Instantiate(Resources.Load("prefab/menu/MenuSsSpriteNullAnim Prefab")) as GameObject;
	}

	public static GameObject InstantiateMenuText()
	{
		return UnityEngine.Object.Instantiate(Resources.Load("prefab/menu/MenuText Prefab")) as GameObject;
	}

	public static GameObject InstantiateMenuTextBlink()
	{
		return UnityEngine.Object.Instantiate(Resources.Load("prefab/menu/MenuTextBlink Prefab")) as GameObject;
	}

	public static GameObject InstantiateMenuTextFade()
	{
		return UnityEngine.Object.Instantiate(Resources.Load("prefab/menu/MenuTextFade Prefab")) as GameObject;
	}

	/// <summary>
	/// Unlike InstantiateLoadingObj and the dialog helpers, root must not be null here, since
	/// root.transform is read unconditionally.
	/// </summary>
	public static GameObject InstantiateMenuText(GameObject root)
	{
		GameObject gameObject = InstantiateMenuText();
		gameObject.transform.parent = root.transform;
		return gameObject;
	}

	public static GameObject InstantiateMenuSsSprite(GameObject root)
	{
		GameObject gameObject = InstantiateMenuSsSprite();
		gameObject.transform.parent = root.transform;
		return gameObject;
	}

	public static GameObject InstantiateScrollText()
	{
		return UnityEngine.Object.Instantiate(Resources.Load("prefab/menu/ScrollText Prefab")) as GameObject;
	}

	public static GameObject InstantiateScrollBar()
	{
		return UnityEngine.Object.Instantiate(Resources.Load("prefab/menu/ScrollBar Prefab")) as GameObject;
	}

	public static GameObject InstantiateMenuScroll()
	{
		return UnityEngine.Object.Instantiate(Resources.Load("prefab/menu/MenuScroll Prefab")) as GameObject;
	}

	public static GameObject InstantiateMenuCharacter()
	{
		return UnityEngine.Object.Instantiate(Resources.Load("prefab/menu/MenuCharacter Prefab")) as GameObject;
	}

	public static GameObject InstantiateMenuPlane()
	{
		return UnityEngine.Object.Instantiate(Resources.Load("prefab/menu/MenuPlane Prefab")) as GameObject;
	}

	/// <summary>
	/// Local scale is reset after parenting because assigning transform.parent keeps the world
	/// scale, which would leave a local scale compensating for the root's scale.
	/// </summary>
	public static GameObject InstantiateMenuPlane(GameObject root, Texture tex, string ssce, string cell)
	{
		GameObject gameObject = InstantiateMenuPlane();
		gameObject.transform.parent = root.transform;
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		MenuPlane plane = gameObject.GetComponent<MenuPlane>();
		plane.SetTexture(tex);
		plane.SetSsce(ssce, cell);
		return gameObject;
	}

	/// <summary>
	/// Same as the overload above, except that a mask texture is passed to SetTexture with the main
	/// one.
	/// </summary>
	public static GameObject InstantiateMenuPlane(GameObject root, Texture tex, Texture mask, string ssce, string cell)
	{
		GameObject gameObject = InstantiateMenuPlane();
		gameObject.transform.parent = root.transform;
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		MenuPlane plane = gameObject.GetComponent<MenuPlane>();
		plane.SetTexture(tex, mask);
		plane.SetSsce(ssce, cell);
		return gameObject;
	}

	public static GameObject InstantiateLoadingObj(GameObject root)
	{
		GameObject gameObject = InstantiateMenuSsSprite();
		if (root != null)
		{
			gameObject.transform.parent = root.transform;
		}
		// Set after parenting, so the position is relative to root when one is given and in world
		// space otherwise.
		gameObject.transform.localPosition = new Vector3(319f, -568f, -900f);
		MenuSprite sprite = gameObject.GetComponent<MenuSprite>();
		sprite.ChangeAnime("UI/Loading/assets/pw_loading_anime_1_ssa", 0);
		return gameObject;
	}

	/// <summary>
	/// Builds an empty GameObject and adds MenuMessageDialog instead of loading a prefab; the
	/// default name is used unless the caller passes another.
	/// </summary>
	public static GameObject InstantiateMessageDialog(GameObject root, string name = "MenuMassageDialog")
	{
		GameObject gameObject = new GameObject();
		if (root != null)
		{
			gameObject.transform.parent = root.transform;
		}
		gameObject.name = name;
		gameObject.AddComponent<MenuMessageDialog>();
		gameObject.transform.localPosition = new Vector3(0f, 0f, -990f);
		return gameObject;
	}

	public static GameObject InstantiateMenuInputText(GameObject root)
	{
		GameObject gameObject = new GameObject();
		if (root != null)
		{
			gameObject.transform.parent = root.transform;
		}
		gameObject.AddComponent<MenuInputText>();
		gameObject.name = "MenuInputText";
		gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		return gameObject;
	}

	/// <summary>
	/// Init runs right after AddComponent, so the number component is configured before the caller
	/// receives the object; the comma arguments default to none.
	/// </summary>
	public static GameObject InstantiateMenuPlaneNumber(Transform root, Texture tex, string ssce, string cell, int digit, int width, string comma_cell = null, int comma_width = 0, int comma_offset = 0)
	{
		GameObject gameObject = new GameObject();
		if (root != null)
		{
			gameObject.transform.parent = root;
		}
		gameObject.AddComponent<MenuPlaneNumber>();
		gameObject.name = "MenuPlaneNumber";
		gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		gameObject.GetComponent<MenuPlaneNumber>().Init(tex, ssce, cell, digit, width, comma_cell, comma_width, comma_offset);
		return gameObject;
	}

	/// <summary>
	/// NameToLayer returns -1 when the project defines no layer with that name.
	/// </summary>
	public static int GetLayerScrollMenu()
	{
		return LayerMask.NameToLayer("ScrollMenu1");
	}

	public static int GetLayerScrollMenu2()
	{
		return LayerMask.NameToLayer("ScrollMenu2");
	}

	/// <summary>
	/// With is_child true the whole subtree is relayered, because each recursive call uses the
	/// default true; with false only root itself changes.
	/// </summary>
	public static void SetLayer(GameObject root, int layer, bool is_child = true)
	{
		if (is_child)
		{
			foreach (Transform child in root.transform)
			{
				SetLayer(child.gameObject, layer);
			}
		}
		root.transform.gameObject.layer = layer;
	}

	protected void InitRand()
	{
		// The seed is the fractional part of the elapsed real time scaled to 0..999,999,999, which
		// fits in an int; for example, 12.3456789 s gives 0.3456789 × 1e9 = 345,678,900.
		int seed = (int)(Time.realtimeSinceStartup % 1.0 * 1E+09);
		m_Rand = new MersenneTwister(seed);
	}

	public double RandNextDouble()
	{
		// Throws NullReferenceException if InitRand has not yet been called on this instance.
		return m_Rand.NextDouble();
	}
}
