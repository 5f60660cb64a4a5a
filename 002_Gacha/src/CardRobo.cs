/*
 * Builds and drives a card view for one robot. The 2D card parts and a 3D robot model each sit on
 * their own layer, each drawn by its own camera. Create makes the object and runs the setup steps
 * in a fixed order, and the card starts hidden. SetID then reads the robot's table row and
 * rebuilds the model and the 2D parts. m_ViewRect and m_Scale are shared state: SetSize and
 * SetPosition update them and pass them through ChangeViewRect, which moves and clips all three
 * cameras. ChangeFrameView switches between the normal card and an enlarged view, and restores the
 * stored model placement when it switches back.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardRobo : MonoBehaviour
{
	/// <summary>
	/// Each layer is drawn by one camera: this one by m_Camera3D, the front layer (plus "Frame") by
	/// m_CameraFront, and the background layer (plus "Frame") by m_CameraBG. SetupLayer moves
	/// objects onto these layers.
	/// </summary>
	private const string LAYER_NAME = "MenuRobo";
	private const string LAYER_NAME_FRONT = "CardFront";
	private const string LAYER_NAME_BG = "CardBG";

	// @@@ 2013.10.2 ロボットの表示角度とかを変更するときはここを変更すること。
	// !!! 手でさわっちゃダメ !!!
	private const float MODEL_DEFAULT_SCALE = 120f;

	// カードの大きさの基準値。2Dパーツはこのサイズで作ること！(image/CardBG/card_bg0)
	private const float BASE_SIZE = 640;

	// ロボットモデルのスケールや描画座標は定数が入っているのでクソスクリプトで直す
	// に、してもいいような気もするが、怖いのでまーだめ。

	// @@@ 2013.10.2 カードのサイズ変更用
	private float m_Scale;

	// カメラのクリップ距離
	private const float CAMERA_CLIPPLANE = 700;
	/// <summary>
	/// Base Z of the 3D camera. ChangeViewRect multiplies it by m_Scale, so a 320 card (scale 0.5)
	/// puts the camera at Z -500.
	/// </summary>
	private const float CAMERA3D_ZPOS = -1000;
	/// <summary>
	/// Used as the 3D camera's field of view and also as the front camera's depth. Depths end up as
	/// background 28, 3D 29, front 30, so the frame draws over the robot.
	/// </summary>
	private const float CAMERA3D_BASE_VIEW = 30;

	/// <summary>
	/// -1 means no robot has been set yet; SetID and Reload return early on -1.
	/// </summary>
	private int m_ID;								// ロボットのID
	private bool m_Visible;							// 表示するかどうか

	/// <summary>
	/// Flipped by ChangeFrameView. While true, the card is in its enlarged view; IsFrameOn returns
	/// the inverse.
	/// </summary>
	private bool m_FrameOff;						// フレームを無くすかどうか

	// 表示位置とサイズ
	private Rect m_ViewRect;

	// 以下トランスフォーム一覧
	private GameObject m_2DData;					// 2D情報群
	private GameObject m_3DData;					// 3D情報群
	private MenuPlane m_Bg;							// カードの背景
	private MenuSprite m_Frame;						// カードフレーム
	private MenuSprite m_AttrIcon;					// 属性アイコン
	private MenuSprite m_CardType;					// ヒーロー・ヘルパー表示
	private MenuSprite m_New;						// New表示
	private RaidAttackerManager.RaidAttackerIcon m_RaidAttackerIcon;	// レイド襲撃者
	private MenuText m_TxtName;						// ロボット名
	private MenuRoboModel m_RoboModel;				// ロボット
	/// <summary>
	/// The placement read from the table is kept here so SetSize, SetPosition and ChangeFrameView
	/// can reapply it after changing the model.
	/// </summary>
	private Vector3 m_RoboModelPos;
	private Vector3 m_RoboModelAngle;
	private float m_RoboModelSize;
	private GameObject m_Light;						// 3D映像用のライト
	/// <summary>
	/// Sized and shown only in the enlarged view, set up by ChangeFrameView.
	/// </summary>
	private ColorPlate m_Plate;						// カードが拡大されているときに背景を暗くするヤツ

	private Camera m_CameraFront;					// 2Dフレーム描画用
	private Camera m_Camera3D;						// ロボット描画用
	private Camera m_CameraBG;						// 背景描画用

	/// <summary>
	/// ロボファイルを作る
	/// </summary>
	/// <param name="parent">親オブジェクト</param>
	/// <param name="x">描画位置X(カメラから見た位置)</param>
	/// <param name="y">描画位置Y(カメラから見た位置)</param>
	/// <param name="size">描画サイズ</param>
	/// <returns></returns>
	public static CardRobo Create(GameObject parent, string name, float x, float y, float size)
	{
		Debug.Log("CardRobo Create");

		// AddComponent runs Awake at once, so the defaults set there are in place before Create
		// fills the fields below.
		GameObject obj = new GameObject(name);
		CardRobo ret = obj.AddComponent<CardRobo>();

		ret.transform.parent = parent.transform;
		
		// カード位置
		ret.transform.position = new Vector3(0f, 0f, 0f);
		// The view rect is always square; its width doubles as the card size.
		ret.m_ViewRect = new Rect(x, y, size, size);
		// Parts are authored at BASE_SIZE, so a size of 320 gives a scale of 0.5.
		ret.m_Scale = size / BASE_SIZE;

		// Order matters: the cameras must exist before ChangeViewRect can move them, Create2D
		// reads m_ViewRect and m_Scale, and the model must exist before SetPosition and SetSize
		// can place it. No ID is set yet, so the model position used here is still the zero
		// vector.
		ret.CreateCamera();
		ret.Create2D();
		ret.CreateRoboModel();
		ret.SetPosition(x, y);
		ret.SetSize(size, false);
		ret.SetVisible(false);

		return ret;
	}
	void Awake()
	{
		m_3DData = null;
		m_2DData = null;

		m_ID = -1;

		m_FrameOff = false;
	}

	// 各種カメラの作成
	private void CreateCamera()
	{
		// @@@ 2013.10.10 CardRoboがRobotの3Dデータの描画位置を毎回決めているのが問題の根。
		//				処理上今後もこの形式しかさしあたってはありえないが、
		//				かといって将来的に見た目を変えられたらかなわないので
		//				最悪でもパラメータはXMLから読み取ることも考える必要。

		// ライトの作成
		m_Light = UnityEngine.Object.Instantiate(Resources.Load("prefab/menu/Light/RoboCardLight")) as GameObject;
		// The light is parented to the card so that SetSize can scale it with the card.
		m_Light.transform.parent = this.gameObject.transform;

		// フロントカメラの作成
		m_CameraFront = new GameObject("CameraFront").AddComponent<Camera>();
		m_CameraFront.transform.parent = this.gameObject.transform;
		// Each camera starts at the card position and only clears depth, so it layers over
		// whatever was drawn before it.
		m_CameraFront.transform.localPosition = new Vector3(m_ViewRect.x, m_ViewRect.y, 0f);
		m_CameraFront.clearFlags = CameraClearFlags.Depth;
		m_CameraFront.cullingMask = 1 << LayerMask.NameToLayer(LAYER_NAME_FRONT);
		m_CameraFront.cullingMask |= 1 << LayerMask.NameToLayer("Frame");
		m_CameraFront.isOrthoGraphic = true;
		// Front range is Z -700 to 350 and background range is Z -350 to 700. At scale 1 the frame
		// (Z -490) lies only in the front range and the background plane (Z 490) only in the
		// background range.
		m_CameraFront.nearClipPlane = -CAMERA_CLIPPLANE;
		m_CameraFront.farClipPlane = CAMERA_CLIPPLANE / 2;
		m_CameraFront.useOcclusionCulling = false;

		// 背景カメラの作成
		m_CameraBG = new GameObject("CameraBG").AddComponent<Camera>();
		m_CameraBG.transform.parent = this.gameObject.transform;
		m_CameraBG.transform.localPosition = new Vector3(m_ViewRect.x, m_ViewRect.y, 0f);
		m_CameraBG.clearFlags = CameraClearFlags.Depth;
		m_CameraBG.cullingMask = 1 << LayerMask.NameToLayer(LAYER_NAME_BG);
		m_CameraBG.cullingMask |= 1 << LayerMask.NameToLayer("Frame");
		m_CameraBG.isOrthoGraphic = true;
		m_CameraBG.nearClipPlane = -CAMERA_CLIPPLANE / 2;
		m_CameraBG.farClipPlane = CAMERA_CLIPPLANE;
		m_CameraBG.depth = 28;
		m_CameraBG.useOcclusionCulling = false;

		// ロボット用カメラの作成
		m_Camera3D = new GameObject("Camera3D").AddComponent<Camera>();
		m_Camera3D.transform.parent = this.gameObject.transform;
		m_Camera3D.transform.localPosition = new Vector3(m_ViewRect.x, m_ViewRect.y, CAMERA3D_ZPOS);
		m_Camera3D.clearFlags = CameraClearFlags.Depth;
		m_Camera3D.cullingMask = 1 << LayerMask.NameToLayer(LAYER_NAME);
		m_Camera3D.useOcclusionCulling = false;

		// デフォルトスケール適応
		ChangeViewRect(m_ViewRect.x, m_ViewRect.y, m_ViewRect.width);
	}

	/// <summary>
	/// Rebuilds the square rect from size, then for each camera that exists sets its position,
	/// calls CCameraControl.SetCameraClipping with the rect, and resets its depth. This also undoes
	/// the camera changes ChangeFrameView makes for the enlarged view.
	/// </summary>
	private void ChangeViewRect(float x, float y, float size)
	{
		m_ViewRect = new Rect(x, y, size, size);

		if (m_CameraFront)
		{
			m_CameraFront.transform.localPosition = new Vector3(m_ViewRect.x, m_ViewRect.y, 0);
			CCameraControl.SetCameraClipping(m_CameraFront, m_ViewRect.x, m_ViewRect.y, m_ViewRect.width, m_ViewRect.height);

			m_CameraFront.depth = CAMERA3D_BASE_VIEW;
		}

		if (m_CameraBG)
		{
			m_CameraBG.transform.localPosition = new Vector3(m_ViewRect.x, m_ViewRect.y, 0);
			CCameraControl.SetCameraClipping(m_CameraBG, m_ViewRect.x, m_ViewRect.y, m_ViewRect.width, m_ViewRect.height);

			m_CameraBG.depth = 28;
		}

		if (m_Camera3D)
		{
			// The 3D camera backs off in proportion to the card scale; for example, scale 0.5
			// gives Z -500.
			m_Camera3D.transform.localPosition = new Vector3(m_ViewRect.x, m_ViewRect.y, CAMERA3D_ZPOS * m_Scale);
			CCameraControl.SetCameraClipping(m_Camera3D, m_ViewRect.x, m_ViewRect.y, m_ViewRect.width, m_ViewRect.height);

			m_Camera3D.depth = 29;
			m_Camera3D.fieldOfView = CAMERA3D_BASE_VIEW;
			// Near and far clip values are reset on every call, which also restores the far clip
			// of 2500 after the enlarged view set 2000.
			m_Camera3D.nearClipPlane = 100;
			m_Camera3D.farClipPlane = 2500;
		}
	}

	/// <summary>
	/// 2D表示分の作成処理
	/// </summary>
	private void Create2D()
	{
		// The 2D parts are built under one container, so scaling or hiding the container affects
		// all of them.
		m_2DData = new GameObject("_2D");
		m_2DData.transform.parent = this.gameObject.transform;
		m_2DData.transform.localPosition = new Vector3(m_ViewRect.x, m_ViewRect.y, 0f);

		// The background sits behind the origin and the frame in front of it. Icons and text go 10
		// units further forward, and the New mark 20 units.
		float CARD_BASIC_Z = 490f;
		float FRAME_Z = -CARD_BASIC_Z;

		// 背景の作成
		m_Bg = MenuSceneBase.InstantiateMenuPlane().GetComponent<MenuPlane>();
		m_Bg.name = "Bg";
		m_Bg.transform.parent = m_2DData.transform;
		m_Bg.transform.localPosition = new Vector3(0f, 0f, CARD_BASIC_Z);
		m_Bg.SetTexture(Resources.Load("image/CardBG/card_bg0") as Texture, null, false);
		m_Bg.SetSize(m_ViewRect.width, m_ViewRect.height);

		// 枠の作成
		m_Frame = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_Frame.name = "Frame";
		m_Frame.transform.parent = m_2DData.transform;
		m_Frame.transform.localPosition = new Vector3(0f, 0f, FRAME_Z);
		m_Frame.SetPlayAtStart(false);
		m_Frame.ChangeAnime("ssa/Menu/status/assets/card_flame_flame_0_ssa", 1);
		m_Frame.Stop(9);

		// 属性アイコンの作成
		m_AttrIcon = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_AttrIcon.name = "Icon";
		m_AttrIcon.transform.parent = m_2DData.transform;
		// Offsets are in BASE_SIZE units; the container scale set at the end of this method brings
		// them down to the actual card size.
		m_AttrIcon.transform.localPosition = new Vector3(230f, -255f, FRAME_Z - 10f);
		m_AttrIcon.SetPlayAtStart(false);
		m_AttrIcon.ChangeAnime("ssa/Menu/status/assets/heika_icon_B_ssa", 1);
		m_AttrIcon.Stop(0);

		// Hero・Helperの作成
		m_CardType = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_CardType.name = "Type";
		m_CardType.transform.parent = m_2DData.transform;
		m_CardType.transform.localPosition = new Vector3(-180f, -226f, FRAME_Z - 10f);
		m_CardType.SetPlayAtStart(false);
		m_CardType.ChangeAnime("ssa/Menu/status/assets/txt_TK_ssa", 1);
		m_CardType.Stop(0);

		// ロボット名表示用ラベルの作成
		m_TxtName = MenuSceneBase.InstantiateMenuText().GetComponent<MenuText>();
		m_TxtName.name = "Name";
		m_TxtName.transform.parent = m_2DData.transform;
		m_TxtName.transform.localPosition = new Vector3(-15f, -258f, FRAME_Z - 10f);
		m_TxtName.SetCharacterSize(11f);
		m_TxtName.SetAnchor(UnityEngine.TextAnchor.MiddleCenter);

		// New表示
		m_New = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		m_New.name = "New";
		m_New.transform.parent = m_2DData.transform;
		m_New.ChangeAnime("ssa/Dialog/assets/icon_new_anime_1_ssa", 0);

		// New表示の位置をアニメのヌルパーツから取得
		Vector3 ICON_POS = new Vector3(0f, 0f, FRAME_Z - 20f);
		MenuSprite tmp_new = MenuSceneBase.InstantiateMenuSsSprite().GetComponent<MenuSprite>();
		tmp_new.ChangeAnime("ssa/Menu/status/assets/null_new_anime_1_ssa", 0);
		tmp_new.GetNullPos("part_1", ref ICON_POS.x, ref ICON_POS.y);
		tmp_new.transform.parent = m_2DData.transform;

		m_New.transform.localPosition = ICON_POS;

		m_New.SetRenderEnable(false);

		// レイド襲撃者マークを作成
		List<T_raid_killer> killers;
		// m_ID is still -1 here, because Create calls this before any SetID; Change2DData repeats
		// this check with the real ID.
		if (RaidAttackerManager.IsRaidAttacker(m_ID, out killers, null))
		{
			m_RaidAttackerIcon =
				RaidAttackerManager.RaidAttackerIcon.InstantiateIcon(
				m_2DData, new Vector3(222f, -138f, FRAME_Z - 10f));
			m_RaidAttackerIcon.LoadStart(killers);
		}

		// 拡大時に背景を暗くするヤツ
		Material plate_mat = new Material(Shader.Find("Transparent/Diffuse"));
		m_Plate = ColorPlate.Create(m_2DData, "ColorPlate");
		m_Plate.SetMatrial(plate_mat);
		m_Plate.SetColor(new Color(0f, 0f, 0f, 0.7f));
		// The plate is larger than the card; ChangeFrameView places it and shows it.
		m_Plate.SetSize(649f, 1146f);
		m_Plate.SetVisible(false);

		// バランス取り
		m_2DData.transform.localScale = new Vector3(m_Scale, m_Scale, m_Scale);

		// 最初は表示しない
		m_2DData.SetActive(false);
	}

	void OnDestroy()
	{
		Debug.Log("RoboData OnDestroy");
	}

	/// <summary>
	/// Destroys any existing model and 3D container, then builds fresh ones. The fields are cleared
	/// straight away, so the null check below always creates a new model.
	/// </summary>
	private void CreateRoboModel()
	{
		// 削除
		if (m_RoboModel)
		{
			UnityEngine.Object.Destroy(m_RoboModel.gameObject);
			m_RoboModel = null;
		}
		if (m_3DData)
		{
			UnityEngine.Object.Destroy(m_3DData);
			m_3DData = null;
		}

		// データオブジェクトの作成
		m_3DData = new GameObject("_3D");
		m_3DData.transform.parent = this.gameObject.transform;
		// The 3D container sits at the card position, like the 2D container.
		m_3DData.transform.localPosition = new Vector3(m_ViewRect.x, m_ViewRect.y, 0f);

		// ロボットモデルの作成
		if (m_RoboModel == null)
		{
			m_RoboModel = MenuRoboModel.Create(m_3DData);
		}
	}
	private void ChangeRoboModel(int id)
	{
		// モデルのリフレッシュ
		CreateRoboModel();

		// 3D表示情報の問い合わせ
		M_robot robot = RobotTable.Get(id);
		// These defaults apply when the table has no row or a field fails to parse. Each field is
		// parsed on its own, so if menu_pos_y is not a number, Y stays at 20 while X and Z still
		// come from the table.
		Vector3 robot_pos = new Vector3(0f, 20f, 0f);
		Vector3 robot_angle = new Vector3(10f, 190f, 2f);
		float robot_size = MODEL_DEFAULT_SCALE;

		if (robot != null)
		{
			// 位置
			float res = 0;
			if (float.TryParse(robot.menu_pos_x, out res)) { robot_pos.x = res; }
			if (float.TryParse(robot.menu_pos_y, out res)) { robot_pos.y = res; }
			if (float.TryParse(robot.menu_pos_z, out res)) { robot_pos.z = res; }
			// 角度
			if (float.TryParse(robot.menu_rotate_x, out res)) { robot_angle.x = res; }
			if (float.TryParse(robot.menu_rotate_y, out res)) { robot_angle.y = res; }
			if (float.TryParse(robot.menu_rotate_z, out res)) { robot_angle.z = res; }
			// 拡大率
			if (float.TryParse(robot.veiw_scale, out res)) { robot_size = res; }
		}

		m_RoboModelPos = robot_pos;
		m_RoboModelAngle = robot_angle;
		m_RoboModelSize = robot_size;

		// モデル情報の適応
		m_RoboModel.SetID(id);
		// The model is put on LAYER_NAME so that only m_Camera3D draws it.
		m_RoboModel.SetPosition(m_RoboModelPos);
		m_RoboModel.SetSize(m_RoboModelSize);
		m_RoboModel.SetModelAngle(m_RoboModelAngle);
		m_RoboModel.SetLayerName(LAYER_NAME);
		m_RoboModel.SetShaderName("Specular");

		// 初期化
		m_RoboModel.SetScale(m_Scale);
		// The model stays hidden until SetVisible(true).
		m_RoboModel.SetVisible(false);
	}
	/// <summary>
	/// カードレイヤー変更
	/// </summary>
	public void Change2DData(int id)
	{
		// フレーム取得用の情報
		int frame_id = 0;
		// Rarity in the table starts at 1; after the decrement it is a 0-based index. For example,
		// rarity 3 gives index 2 and background card_bg2. int.Parse throws if the field is not an
		// integer.
		string Anime_1 = string.Empty;

		// 3D表示情報の問い合わせ
		M_robot robot = RobotTable.Get(id.ToString());

		// レア度によって表示内容を変化
		int raritu = int.Parse(robot.rarity);
		raritu--;
		List<T_raid_killer> killers;
		switch (raritu)
		{
			case 0:
			// ブロンズ
			frame_id = 0;
			break;

			case 1:
			// シルバー
			frame_id = 1;
			break;

			case 2:
			// ゴールド
			frame_id = 2;
			break;

			case 3:
			// プラチナ
			frame_id = 3;
			break;

			case 4:
			// ダイヤ
			frame_id = 4;
			break;

			case 5:
			// ユーザーメイド専用背景
			frame_id = 5;
			break;

			default:
			// An index outside 0 to 5 leaves every 2D part unchanged, the raid marker included.
			return;
		}
		// 背景更新
		m_Bg.SetTexture(Resources.Load("image/CardBG/card_bg" + frame_id) as Texture, null, false);
		// The size is given in BASE_SIZE units; the container scale turns 640 into, for example,
		// 320 at scale 0.5.
		m_Bg.SetSize(BASE_SIZE, BASE_SIZE);
		
		// フレーム更新
		Anime_1 = "TK_card_flame_flame_";
		// Index 0 uses the first frame set and every higher index uses the second. For example,
		// index 2 loads "ssa/Menu/status/assets/TK_card_flame2_flame_2_ssa".
		if (raritu > 0)
		{
			Anime_1 = "TK_card_flame2_flame_";
		}
		// The frame animation is loaded and then stopped at 9, the same way as in Create2D.
		m_Frame.ChangeAnime("ssa/Menu/status/assets/" + Anime_1 + raritu + "_ssa", 1);
		m_Frame.Stop(9);

		// ロボット名更新
		m_TxtName.SetText(StringTable.Instance.GetText(robot.name_text_id));

		// 属性更新
		switch (robot.attr_id)
		{
			// An attribute ID not listed here leaves the previous icon animation in place.
			case "1":
			// 火属性
			m_AttrIcon.ChangeAnime("ssa/Menu/status/assets/heika_icon_R_ssa", 1);
			break;

			case "3":
			// 林属性
			m_AttrIcon.ChangeAnime("ssa/Menu/status/assets/heika_icon_G_ssa", 1);
			break;

			case "2":
			// 水属性
			m_AttrIcon.ChangeAnime("ssa/Menu/status/assets/heika_icon_B_ssa", 1);
			break;
		}
		// The animation is reloaded before stopping at 0, so the newly chosen icon is the one
		// shown.
		m_AttrIcon.GetSsSprite().ReloadAnim();
		m_AttrIcon.Stop(0);

		// レイド襲撃者パネル
		if (RaidAttackerManager.IsRaidAttacker(id, out killers, null))
		{
			// The raid marker is created the first time a raid attacker is shown, at the attribute
			// icon's depth. After that, it is only hidden or shown, never destroyed here.
			if (m_RaidAttackerIcon == null)
			{
				m_RaidAttackerIcon =
					RaidAttackerManager.RaidAttackerIcon.InstantiateIcon(
					m_2DData, new Vector3(222f, -138f, m_AttrIcon.transform.localPosition.z));
			}
			m_RaidAttackerIcon.LoadStart(killers);
			m_RaidAttackerIcon.SetRenderEnable(true);
		}
		else
		{
			if (m_RaidAttackerIcon != null)
			{
				m_RaidAttackerIcon.SetRenderEnable(false);
			}
		}
	}

	/// <summary>
	/// データの持つオブジェクトのレイヤーを適用しなおす
	/// </summary>
	public void SetupLayer()
	{
		// Runs after objects are created or shown, so that newly created parts end up on their
		// camera's layer.
		if (m_2DData != null)
		{
			MenuSceneBase.SetLayer(m_2DData, LayerMask.NameToLayer(LAYER_NAME_FRONT), true);
		}
		if (m_3DData != null)
		{
			MenuSceneBase.SetLayer(m_3DData, LayerMask.NameToLayer(LAYER_NAME), true);
		}
		if (m_Bg != null)
		{
			// The background is a child of the 2D container, so it is handled last; this puts it
			// on the layer drawn only by the background camera.
			MenuSceneBase.SetLayer(m_Bg.gameObject, LayerMask.NameToLayer(LAYER_NAME_BG), true);
		}
	}

	/// <summary>
	/// データ情報を適用する
	/// </summary>
	/// <param name="id">ID</param>
	public void SetID(int id)
	{
		// -1 is ignored, matching the "no robot" value of m_ID.
		if (id == -1)
		{
			return;
		}

		// Setting the same ID again skips the rebuild, but the layers are still reapplied.
		if (m_ID != id)
		{
			m_ID = id;
			ChangeRoboModel(id);
			Change2DData(id);
		}
		SetupLayer();
	}

	/// <summary>
	/// 現在持っているIDから再ロードを行う(デバッグメニュー用)
	/// </summary>
	public void Reload()
	{
		if (m_ID == -1)
		{
			return;
		}

		// Only the 3D model is rebuilt; the 2D parts keep their current content.
		ChangeRoboModel(m_ID);
		SetupLayer();
	}

	/// <summary>
	/// このロボットデータを表示するかどうかを設定する
	/// </summary>
	public void SetVisible(bool flg)
	{
		// The cameras, 2D container, model and light are all switched together, so a hidden card
		// renders nothing.
		m_Visible = flg;

		if (m_CameraFront) { m_CameraFront.gameObject.SetActive(flg); }
		if (m_CameraBG) { m_CameraBG.gameObject.SetActive(flg); }
		if (m_Camera3D) { m_Camera3D.gameObject.SetActive(flg); }
		if (m_2DData) { m_2DData.SetActive(flg); }
		if (m_RoboModel) { m_RoboModel.SetVisible(flg); }
		if (m_Light) { m_Light.SetActive(flg); }

		if (flg)
		{
			// @@@ 2013.10.0 ここは表示されるたびに選択状態をリセットします。
			//				ここを変更すると選択状態が切り替わるときにロボットが消えちゃいます
			m_RoboModel.UpdateRoboMotion();
			m_RoboModel.SetShadow(false);
		}

		SetupLayer();
	}

	public void SetNewVisible(bool visible)
	{
		// Turns the New mark on or off; Create2D starts it off.
		m_New.SetRenderEnable(visible);
	}

	/// <summary>
	/// カードフレームの表示・非表示
	/// </summary>
	public void ChangeFrameView()
	{
		// On entering the enlarged view, the cameras move to the container origin and clip to 639
		// by 1136. The 3D camera moves to Z -1500 with depth 31, so the robot draws above the
		// front camera at depth 30.
		m_FrameOff = m_FrameOff == true ? false : true;
		if (m_FrameOff == true)
		{
			// 視点と背景をカードの外周まで広げる
			m_CameraFront.transform.localPosition = new Vector3(0, 0f, 0);
			CCameraControl.SetCameraClipping(m_CameraFront, 0, 0, 639, 1136);
			m_Camera3D.transform.localPosition = new Vector3(0, 0, -1500);
			CCameraControl.SetCameraClipping(m_Camera3D, 0, 0, 639, 1136);

			m_Camera3D.depth = 31;
			// @@@ 2013.10.8 カードをでかくして描画範囲が増えたので遠クリップを伸ばす
			m_Camera3D.farClipPlane = 2000;

			// ロボットを中央に持ってくる
			m_RoboModel.SetSize(100);
			// @@@ 2013.10.11 体力バー表示のため位置変更
			m_RoboModel.SetPosition(new Vector3(10f, -200f, 0f));
			// @@@ 2013.10.11 モデルによっては撮影位置が微妙に異なるのでずらす
			m_RoboModel.SetModelAngle(0, 200, 0f);
			m_RoboModel.SetWaitMotion();

			// 背景板を裏に追加
			m_Plate.transform.position = new Vector3(0f, 0f, -700f);
			m_Plate.SetVisible(true);

			// 名前を隠す
			m_TxtName.gameObject.SetActive(false);
		}
		else
		{
			// Leaving the enlarged view restores the stored table placement and restarts the
			// motion.
			m_TxtName.gameObject.SetActive(true);

			// ロボットのサイズを戻してやる
			m_RoboModel.SetSize(m_RoboModelSize);
			m_RoboModel.SetModelAngle(m_RoboModelAngle);
			m_RoboModel.SetPosition(m_RoboModelPos);
			// 再生物が止まっているので再生を再開し、位置も同じになるように再生位置を修正
			m_RoboModel.UpdateRoboMotion();
			// @@@ 2013.10.10 再生位置を元に戻さないと操作ポリが変な位置になるので直す
			SetPosition(m_ViewRect.x, m_ViewRect.y);

			// The plate is hidden again, leaving only the normal card.
			m_Plate.SetVisible(false);
		}
	}

	/// <summary>
	/// フレームを強制で表示する
	/// </summary>
	public void FrameOn()
	{
		// The 0.01 fade time makes the icons and name reappear almost at once; the frame is
		// stopped at 9 again, as when it was loaded.
		m_CardType.SetAlphaFadeIn(0.01f, 0f);
		m_AttrIcon.SetAlphaFadeIn(0.01f, 0f);
		iTween.FadeTo(m_TxtName.gameObject, iTween.Hash("alpha", 1, "time", 0.01f));
		m_Frame.Stop(9);
	}

	/// <summary>
	/// カードのサイズを変更する
	/// </summary>
	/// <param name="size">サイズ</param>
	/// <param name="fix2D">2DのZスケールを1に固定するかどうか</param>
	public void SetSize(float size, bool fix2D = false)
	{
		// バランス取り
		m_Scale = size / BASE_SIZE;
		
		// m_Scale is updated before ChangeViewRect below, because the 3D camera Z depends on it.
		// With fix2D set, the container's Z scale stays 1, so the layer depth offsets are not
		// shrunk.
		if (m_2DData)
		{
			m_2DData.transform.localScale = new Vector3(m_Scale, m_Scale, fix2D ? 1f : m_Scale);
		}
		if (m_Light)
		{
			// The light is scaled with the card as well.
			m_Light.transform.localScale = new Vector3(m_Scale, m_Scale, m_Scale);
		}

		// ビューポートの変更
		ChangeViewRect(m_ViewRect.x, m_ViewRect.y, size);

		// ロボットをスケールに合わせる
		if (m_RoboModel)
		{
			// Changing the scale also moves the model, so its stored position is applied again
			// afterwards.
			m_RoboModel.SetScale(m_Scale);
			m_RoboModel.SetPosition(m_RoboModelPos);
		}
	}

	/// <summary>
	/// カードの位置を変更する
	/// </summary>
	/// <param name="x">X座標</param>
	/// <param name="y">Y座標</param>
	public void SetPosition(float x, float y)
	{
		// The current width is kept; only the position changes, and the cameras follow it through
		// ChangeViewRect.
		ChangeViewRect(x, y, m_ViewRect.width);

		if (m_2DData)
		{
			m_2DData.transform.localPosition = new Vector3(m_ViewRect.x, m_ViewRect.y, 0);
		}
		if (m_3DData)
		{
			// Both containers move to the new card position.
			m_3DData.transform.localPosition = new Vector3(m_ViewRect.x, m_ViewRect.y, 0);
		}
		if (m_RoboModel)
		{
			// The model's scale and stored position are reapplied after the move.
			m_RoboModel.SetScale(m_Scale);
			m_RoboModel.SetPosition(m_RoboModelPos);
		}
	}

	/// <summary>
	/// 2Dで表示している情報を取得
	/// </summary>
	//--------------------------------------------------
	public GameObject Get2DData()
	{
		// Returns the container that holds all 2D card parts.
		return m_2DData;
	}

	/// <summary>
	/// フレーム以外の表示・非表示を切り替える (boolが逆だったので途中で変えた時に混乱を防ぐために別名で作成)
	/// </summary>
	//--------------------------------------------------
	public void SetVisibleRobo(bool visible)
	{
		// Covers the background, frame, icons, name and raid marker; the New mark and the plate
		// are left as they are.
		m_Bg.SetRenderEnable(visible);
		m_Frame.SetRenderEnable(visible);
		m_AttrIcon.SetRenderEnable(visible);
		m_CardType.SetRenderEnable(visible);
		m_TxtName.SetRenderEnable(visible, false);
		if (m_RaidAttackerIcon != null)
		{
			m_RaidAttackerIcon.SetRenderEnable(visible);
		}
	}

	/// <summary>
	/// フレームが表示状態かどうか
	/// </summary>
	//--------------------------------------------------
	public bool IsFrameOn()
	{
		return !m_FrameOff;
	}

	/// <summary>
	/// データを持っているロボット情報を取得
	/// </summary>
	//--------------------------------------------------
	public MenuRoboModel GetMenuRobo()
	{
		return m_RoboModel;
	}

	/// <summary>
	/// モデルがロードし終えているか
	/// </summary>
	//--------------------------------------------------
	public bool IsLoaded()
	{
		// With no model the card counts as not loaded. If a raid marker exists, it must have
		// finished loading as well.
		if (m_RoboModel == null)
		{
			return false;
		}
		if (m_RaidAttackerIcon != null)
		{
			if (!m_RaidAttackerIcon.IsLoaded())
			{
				return false;
			}
		}
		return m_RoboModel.IsLoaded();
	}

	/// <summary>
	/// モデルがロードエラーを起こしているか
	/// </summary>
	//--------------------------------------------------
	public bool IsResourceError()
	{
		// With no model, no error is reported. An error in the raid marker is reported before the
		// model is checked.
		if (m_RoboModel == null)
		{
			return false;
		}
		if (m_RaidAttackerIcon != null)
		{
			if (m_RaidAttackerIcon.IsResourceError())
			{
				return true;
			}
		}
		return m_RoboModel.IsResourceError();
	}
}
