/*
 * Keeps this sprite on the tutorial manager's cursor position every frame, even in the editor, and
 * hides it from enable until a manager instance exists.
 */
using UnityEngine;

// チュートリアルのカーソルさん
[ExecuteInEditMode]
public class MenuTutorialCursor : MonoBehaviour
{
	private Renderer	myRenderer;
	private Transform	trans;

	// 初期化
	void Awake()
	{
		trans = transform;
		myRenderer = renderer;
	}

	void OnEnable()
	{
		myRenderer.enabled = false;
	}

	// 毎フレームのハンドラ
	void Update()
	{
		if ( MenuTutorialManager.Instance == null )
		{
			return;
		}

		Vector2 tmpV2 = MenuTutorialManager.Instance.GetCursorPos();
		trans.position = new Vector3( tmpV2.x, tmpV2.y, trans.position.z );
		myRenderer.enabled = true;
	}
}
