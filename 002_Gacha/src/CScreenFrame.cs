/*
 * Builds a screen-edge frame from CTile meshes. The simple type is one tile covering the whole
 * screen plus a 10-unit border. The square type is two side tiles that fill the space left and
 * right of a central area 639 units wide and 1136 high. The static factories pack slice counts
 * into a Hashtable and pass it to Init. Init stores the type, params, material and texture so that
 * Reflesh can destroy the tiles and rebuild them from the same inputs. Update builds a default
 * simple tile if Init never ran, and rebuilds when the public reflesh flag is set.
 */
using UnityEngine;
using System.Collections;

public class CScreenFrame : MonoBehaviour
{
	/// <summary>
	/// These values select the branch in Init and Reflesh; any other value creates no tiles, but
	/// Init still marks the frame as initialized.
	/// </summary>
	public const int TYPE_SIMPLE_TILE = 0;
	public const int TYPE_SQUARE_TILE = 1;

	protected int type;
	protected Hashtable param;
	protected Material material;
	protected Texture texture;

	public CTile tileL;
	public CTile tileR;

	/// <summary>
	/// Init sets init to true and Update checks it. Setting reflesh to true, for example in the
	/// Inspector, rebuilds the tiles on the next Update, and Reflesh then clears it.
	/// </summary>
	public bool init = false;
	public bool reflesh = false;

	public static CScreenFrame CreateObject(
		string objname,
		int type,
		Hashtable param,
		Material mat = null,
		Texture tex = null)
	{
		GameObject obj = new GameObject(objname);
		CScreenFrame model = obj.AddComponent<CScreenFrame>();

		if (model != null) {
			model.Init(type, param, mat, tex);
		}

		return model;
	}

	public static CScreenFrame CreateSimpleTile(
		string objname,
		float slice_x = 2.0f,
		float slice_y = 2.0f,
		Material mat = null,
		Texture tex = null)
	{
		Hashtable param = new Hashtable();
		param.Add("slice_x", slice_x);
		param.Add("slice_y", slice_y);
		return CreateObject(objname, TYPE_SIMPLE_TILE, param, mat, tex);
	}

	public static CScreenFrame CreateSquareTile(
		string objname,
		float slice_min_x = 2.0f,
		float slice_min_y = 2.0f,
		Material mat = null,
		Texture tex = null)
	{
		Hashtable param = new Hashtable();
		param.Add("slice_min_x", slice_min_x);
		param.Add("slice_min_y", slice_min_y);
		return CreateObject(objname, TYPE_SQUARE_TILE, param, mat, tex);
	}

	// Use this for initialization
	void Awake ()
	{
	}

	// Use this for initialization
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(init == false) {
			// An empty Hashtable makes InitSimpleTile fall back to one slice per axis, and the
			// null material becomes the default black one.
			Init(TYPE_SIMPLE_TILE,new Hashtable(), null, null);
		}
		if (reflesh == true) {
			Reflesh();
		}
	}

	public void Init(
		int type,
		Hashtable param,
		Material mat,
		Texture tex)
	{
		// Without a material, an opaque black Diffuse material is created, so the frame still
		// renders.
		if(mat == null) {
			mat = new Material( Shader.Find("Diffuse") );
			mat.color = new Color(0, 0, 0, 1);
		}

		this.type = type;
		this.param = param;
		this.material = mat;
		this.texture = tex;
		switch(type) {
			case TYPE_SIMPLE_TILE:
				InitSimpleTile(param, mat, tex);
				break;
			case TYPE_SQUARE_TILE:
				InitSquareTile(param, mat, tex);
				break;
		}

		init = true;
	}

	public void InitSimpleTile(
		Hashtable param,
		Material mat,
		Texture tex)
	{
		// Values are boxed, so the (float) unbox needs them stored as float, as the factories do;
		// a boxed int here would throw InvalidCastException.
		float slice_x = param.ContainsKey("slice_x") ? (float)param["slice_x"] : 1;
		float slice_y = param.ContainsKey("slice_y") ? (float)param["slice_y"] : 1;
		float border = 10;
		float bottom_border = 10;
		// Example: a 640x1136 screen gives a 660x1156 tile, overhanging each edge by 10.
		float width = Screen.width + border * 2;
		float height = Screen.height + bottom_border * 2;

		if (tex != null) {
			tex.wrapMode = TextureWrapMode.Repeat;
		}
		
		tileL = CTile.CreateObject(name + "_Tile", (int)width, (int)height, (int)slice_x, (int)slice_y, mat, tex);
		tileL.transform.parent = transform;
		tileL.gameObject.layer = gameObject.layer;
		// The UV range is centred on zero and as wide as the slice count, so 2 slices give -1 to
		// 1; with Repeat wrap the texture tiles across it.
		tileL.NormalizeUVs(
			-1.0f * slice_x * 0.5f,
			-1.0f * slice_y * 0.5f,
			1.0f * slice_x * 0.5f,
			1.0f * slice_y * 0.5f,
			true);
	}
	
	public void InitSquareTile(
		Hashtable param,
		Material mat,
		Texture tex)
	{
		float slice_min_x = 1.0f;
		float slice_min_y = 1.0f;
		float border = 10;
		float bottom_border = 10;
		float width = 639.0f + border * 2;
		float height = 1136.0f + bottom_border * 2;

		float real_width = Screen.width;
		float real_height = Screen.height;

		// k scales the screen into reference units; taking the larger ratio keeps the whole
		// 639x1136 area inside. Example: 1536x2048 gives np_x 0.416 and np_y 0.5547, so k is
		// 0.5547 and the scaled screen is 852x1136.
		float np_x = 639.0f / real_width;
		float np_y = 1136.0f / real_height;
		
		float k = Mathf.Max(np_x, np_y);

		float real_width_max  = real_width * k;
		float real_height_max = real_height * k;

		width = (real_width_max - 639.0f) / 2.0f;
		height = real_height_max;
		
		// A screen no wider than the reference aspect leaves no side space. Destroy(this) removes
		// only this component, not its GameObject.
		if (width <= 0 || height <= 0) {
			Destroy(this);
			return;
		}

		// Continuing the example: (852-639)/2 = 106.5, which is above the 80 minimum, and adding
		// the 20-unit overlap gives 126.5.
		if (width < 80.0f) {
			width = 80.0f;
		}
		width += 20.0f;
		
		// This makes the cells square. With one slice, w is 126.5 and h is 1136, so h becomes
		// 126.5 and slice_min_y becomes about 8.98. The mesh is cut into 8 rows, while the UVs use
		// 8.98.
		float w = (float)(width) / (float)(slice_min_x);
		float h = (float)(height) / (float)(slice_min_y);

		if (w > h) {
			w = h;
			slice_min_x = width / w;
		}
		else if (w < h) {
			h = w;
			slice_min_y = height / h;
		}

		if (tex != null) {
			tex.wrapMode = TextureWrapMode.Repeat;
		}

		tileL = CTile.CreateObject(name + "_TileL", (int)width, (int)height, (int)slice_min_x, (int)slice_min_y, mat, tex);
		tileL.transform.parent = transform;
		tileL.gameObject.layer = gameObject.layer;
		tileL.NormalizeUVs(
			-1.0f * slice_min_x,
			-1.0f * slice_min_y,
			1.0f * slice_min_x,
			1.0f * slice_min_y,
			true);
		//
		tileR = CTile.CreateObject(name + "_TileR", (int)width, (int)height, (int)slice_min_x, (int)slice_min_y, mat, tex);
		tileR.transform.parent = transform;
		tileR.gameObject.layer = gameObject.layer;
		tileR.NormalizeUVs(
			-1.0f * slice_min_x,
			-1.0f * slice_min_y,
			1.0f * slice_min_x,
			1.0f * slice_min_y,
			true);
		//
		float sepl_x = -319.0f - (width) / 2.0f;
		float sepr_x =  319.0f + (width) / 2.0f;
		tileL.gameObject.transform.localPosition = new Vector3(sepl_x, 0.0f, 0.0f);
		tileR.gameObject.transform.localPosition = new Vector3(sepr_x, 0.0f, 0.0f);
	}

	public void Reflesh() {
		switch(type) {
			case TYPE_SIMPLE_TILE:
				RefleshSimpleTile();
				break;
			case TYPE_SQUARE_TILE:
				RefleshSquareTile();
				break;
		}
		reflesh = false;
	}

	public void RefleshSimpleTile() {
		if (tileL != null) {
			// Destroy is deferred to the end of the frame, so the old tile objects still exist
			// while the new ones are created.
			Destroy(tileL.gameObject);
			tileL = null;
		}
		if (tileR != null) {
			Destroy(tileR.gameObject);
			tileR = null;
		}

		InitSimpleTile(param, material, texture);
	}

	public void RefleshSquareTile() {
		if (tileL != null) {
			Destroy(tileL.gameObject);
			tileL = null;
		}
		if (tileR != null) {
			Destroy(tileR.gameObject);
			tileR = null;
		}
		
		InitSquareTile(param, material, texture);
	}
}
