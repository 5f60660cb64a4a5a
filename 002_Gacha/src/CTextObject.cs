/*
 * Draws one string as a main TextMesh plus four copies that sit behind it, switching the copies on
 * or off to give plain, shadowed or outlined text. The static factory instantiates the TextObject
 * prefab and hands it the font. Unity runs Awake during that instantiation and Start on a later
 * frame, so text, size, colour and anchor set in between are kept in fields and replayed by Start.
 * Every setter fans out to the five meshes through helpers that skip inactive copies, which is why
 * setFontStyle re-pushes all cached values after switching copies on. Delayed calls go through
 * CEventTimer, moves and fades through iTween, with frame counts converted at 60 per second.
 */
using UnityEngine;
using System.Collections;
using System.Globalization;

public class CTextObject : MonoBehaviour {
	public GameObject txt;
	public GameObject txtSub1;
	public GameObject txtSub2;
	public GameObject txtSub3;
	public GameObject txtSub4;
	
	/// <summary>
	/// Font handed in by createText before Start runs; Start assigns it to all five meshes and
	/// takes the main material from it, so it must be set by then.
	/// </summary>
	private Font fontData;
	/// <summary>
	/// matMain is the main mesh's renderer material and matSub one copy shared by all four sub
	/// meshes; both stay null until Start, and setAlpha relies on them existing.
	/// </summary>
	private Material matMain,matSub;
	/// <summary>
	/// Cached so that setColor and setColorSub called before Start still take effect when Start
	/// builds the materials.
	/// </summary>
	private Color colMain,colSub;
	/// <summary>
	/// Last string given to setText, kept so Start and setFontStyle can push it again to meshes
	/// that were inactive when it was set.
	/// </summary>
	private string viewText;
	private float characterSize;
	private int fontSize;
	private TextAnchor anchor;
	/// <summary>
	/// NORMAL shows only the main mesh, SHADOW adds txtSub1, and OUTLINE adds all four sub meshes.
	/// </summary>
	public enum STYLE{
		NORMAL,
		SHADOW,
		OUTLINE
	}
	private STYLE style;
	private bool shadowFlg = true;
	private bool outLineFlg = true;
	private bool anmEndInvisible;

	public static CTextObject createText( string name, Font f ){
		return createText( name, f, 0.0f, 0.0f );
	}
	public static CTextObject createText( string name, Font f, float x, float y ){
		// Awake runs inside Instantiate, so its defaults are in place before this method returns;
		// Start has not run yet, which is why fontData can still be assigned below.
		GameObject obj = (GameObject)Instantiate( Resources.Load( "prefab/TextObject" ) );
		obj.name = name;
		CTextObject cto = obj.GetComponent<CTextObject>();
		cto.fontData = f;
		return cto;
	}

	void Awake(){
		colMain = GameDefine.TEXT_COLOR;
		colSub = Color.black;
		viewText = string.Empty;
		style = STYLE.NORMAL;
	}

	/// <summary>
	/// Unlike the other setters, this writes all five meshes directly, active or not, and does not
	/// cache the value.
	/// </summary>
	public void SetLineSpacing( float _space )
	{
		TextMesh obj;
		
		obj = txt.GetComponent<TextMesh>();
		obj.lineSpacing = _space;
		obj = txtSub1.GetComponent<TextMesh>();
		obj.lineSpacing = _space;
		obj = txtSub2.GetComponent<TextMesh>();
		obj.lineSpacing = _space;
		obj = txtSub3.GetComponent<TextMesh>();
		obj.lineSpacing = _space;
		obj = txtSub4.GetComponent<TextMesh>();
		obj.lineSpacing = _space;
	}

    void Start () {
		// Character size is fixed here for every mesh; the size from setFontSize is applied later
		// by setFontStyle.
		characterSize = 10.5f;
	
		TextMesh obj;
		//メインの文字
		obj = txt.GetComponent<TextMesh>();
		obj.font = fontData;
		obj.renderer.material = fontData.material;
		obj.characterSize = characterSize;
		// Reading renderer.material gives this renderer its own material instance, so colouring
		// matMain does not touch the font's shared material.
		matMain = obj.renderer.material;
		matMain.color = colMain;
		// The sub meshes get a separate copy so their colour (black by default) can differ from
		// the main text; all four share this one copy, so setColorSub recolours them together.
		matSub = new Material( GameObject.Instantiate(matMain) );
		matSub.color = colSub;

		obj = txtSub1.GetComponent<TextMesh>();
		obj.font = fontData;
		obj.characterSize = characterSize;
		obj.renderer.material = matSub;
		obj = txtSub2.GetComponent<TextMesh>();
		obj.font = fontData;
		obj.characterSize = characterSize;
		obj.renderer.material = matSub;
		obj = txtSub3.GetComponent<TextMesh>();
		obj.font = fontData;
		obj.characterSize = characterSize;
		obj.renderer.material = matSub;
		obj = txtSub4.GetComponent<TextMesh>();
		obj.font = fontData;
		obj.characterSize = characterSize;
		obj.renderer.material = matSub;

		// Text set between createText and Start was cached in viewText and is pushed again now
		// that the fonts are assigned.
		if( viewText != string.Empty ){
			this.setText( viewText );
		}
		// Applies the cached style, which also replays text, font size, anchor and layer; if
		// setFontSize was never called, fontSize is still 0 here.
		setFontStyle( style );
	}

	/// <summary>
	/// Takes object so it can also serve as a CEventTimer callback; the argument must be a string
	/// or null, or the cast throws. It also activates the whole object, so setting text shows
	/// hidden text.
	/// </summary>
	public void setText( object str ){
		viewText = (string)str;
		
		setMeshText( txt, viewText );
		setMeshText( txtSub1, viewText );
		setMeshText( txtSub2, viewText );
		setMeshText( txtSub3, viewText );
		setMeshText( txtSub4, viewText );
			
		setViewFlg( true );
	}
	
	public void setText( string str, float x, float y ){
		this.setText( str );
		this.setPosition( x, y );
	}
	
	/// <summary>
	/// waitfrm counts frames at 60 per second, so 30 frames wait 0.5 seconds before setText runs
	/// with str.
	/// </summary>
	public void setTextWait( string str, int waitfrm ){
		float wait = waitfrm / 60.0f;
		CEventTimer.startTimer( wait, new CEventTimer.eventCallbackArg( setText ), str, "Text_setTextWait" );
	}
	
	public void setFontSize( int size ){
		fontSize = size;
		setMeshFontSize( txt, size );
		setMeshFontSize( txtSub1, size );
		setMeshFontSize( txtSub2, size );
		setMeshFontSize( txtSub3, size );
		setMeshFontSize( txtSub4, size );
	}
	
	/// <summary>
	/// z serves as draw priority. The layer reaches only active sub meshes; setFontStyle copies it
	/// again when subs are switched on.
	/// </summary>
	public void setLayerAndPriority( string layer, float z ){
		this.gameObject.layer = LayerMask.NameToLayer( layer );
		Vector3 pos = this.gameObject.transform.position;
		pos.z = z;
		this.gameObject.transform.position = pos;
		
		setMeshLayer( txt, this.gameObject.layer );
		setMeshLayer( txtSub1, this.gameObject.layer );
		setMeshLayer( txtSub2, this.gameObject.layer );
		setMeshLayer( txtSub3, this.gameObject.layer );
		setMeshLayer( txtSub4, this.gameObject.layer );
	}
	
	public void setPosition( float x, float y ){
		Vector3 pos = this.gameObject.transform.position;
		setPosition( x, y, pos.z );
	}

	public void setPosition( float x, float y, float z ){
		this.gameObject.transform.position = new Vector3( x, y, z );
	}

	/// <summary>
	/// Setters skip inactive sub meshes, so after enabling subs their text, size, anchor and layer
	/// must be pushed again; that is why the calls after the switch follow.
	/// </summary>
	public void setFontStyle( STYLE st ){
		this.style = st;
		switch( this.style ){
		case STYLE.NORMAL:
			txtSub1.SetActive( false );
			txtSub2.SetActive( false );
			txtSub3.SetActive( false );
			txtSub4.SetActive( false );
			break;
		case STYLE.OUTLINE:
			txtSub1.SetActive( true );
			txtSub2.SetActive( true );
			txtSub3.SetActive( true );
			txtSub4.SetActive( true );
			break;
		case STYLE.SHADOW:
			txtSub1.SetActive( true );
			txtSub2.SetActive( false );
			txtSub3.SetActive( false );
			txtSub4.SetActive( false );
			break;
		}
		this.setText( viewText );
		this.setFontSize( fontSize );
		this.setAnchor( anchor );
		setMeshLayer( txtSub1, this.gameObject.layer );
		setMeshLayer( txtSub2, this.gameObject.layer );
		setMeshLayer( txtSub3, this.gameObject.layer );
		setMeshLayer( txtSub4, this.gameObject.layer );
	}
//アニメ
	public void setAnimation( Vector2 from, Vector2 to, int frm ){
		// Jumps to from at once, keeping the current z, and then tweens to to.
		setPosition( from.x, from.y );
		setAnimation( to, frm );
	}
	public void setAnimation( Vector2 to, int frm ){
		// frm is in frames at 60 per second, so 60 frames take one second; iTween moves only x and
		// y, with ease-out-quad.
		float time = frm/60.0f;
		Hashtable args = new Hashtable();
		args.Add( "x", to.x );
		args.Add( "y", to.y );
		args.Add( "time", time );
		args.Add( "easetype", iTween.EaseType.easeOutQuad );
		iTween.MoveTo( gameObject, args );
	}

	public struct ANIME_WAIT{
		public Vector2 from;
		public Vector2 to;
		public int frame;
	}
	public void setAnimationWait( Vector2 from, Vector2 to, int movefrm, int waitfrm ){
		ANIME_WAIT tmp;
		tmp.frame = movefrm;
		tmp.from = from;
		tmp.to = to;
		float wait = waitfrm / 60.0f;
		// Stops any running tween on this object, then runs a 0-to-1 value tween that only takes
		// up the wait time; on completion iTween calls finishedAnimationWait with tmp, which
		// starts the actual move.
		iTween.Stop( gameObject );
		Hashtable args = new Hashtable();
		args.Add( "from", 0 );
		args.Add( "to", 1 );
		args.Add( "time", wait );
		args.Add( "onupdate", "sklTweenUpdate" );
		args.Add( "oncomplete", "finishedAnimationWait" );
		args.Add( "oncompleteparams", tmp );
		args.Add( "oncompleteTarget", gameObject );
		iTween.ValueTo( gameObject, args );
	}
	public void setAnimationWait( Vector2 to, int movefrm, int waitfrm ){
		// The start point is read at the time of this call, not when the wait ends.
		Vector2 from = new Vector2( transform.position.x, transform.position.y );
		setAnimationWait( from, to, movefrm, waitfrm );
	}
	/// <summary>
	/// Receives the ANIME_WAIT passed as oncompleteparams, and its fields decide the move.
	/// </summary>
	public void finishedAnimationWait( ANIME_WAIT info ){
		setAnimation( info.from, info.to, info.frame );
	}

	public void setViewFlg( bool flg ){
		this.gameObject.SetActive( flg );
	}
	
	public void setColor( Color32 col ){
		colMain = col;
		if( matMain != null ){
			matMain.color = colMain;
		}
	}

	public void setColorSub( Color32 col ){
		colSub = col;
		if( matSub != null ){
			matSub.color = colSub;
		}
	}

	/// <summary>
	/// Needs matMain and matSub, which exist only after Start. The same alpha goes to main and sub
	/// so that the outline or shadow fades with the text.
	/// </summary>
	public void setAlpha( float alpha )
	{
		Color temp;

		temp = matMain.color;
		temp.a = alpha;
		matMain.color = temp;

		temp = matSub.color;
		temp.a = alpha;
		matSub.color = temp;
	}

	public void setAlphaAnimation( float from, float to, int movefrm ){
		float time = movefrm / 60f;
		// Stopping all tweens on this object first also cancels a running move; each update passes
		// the tweened value to updateAlphaAnimation.
		iTween.Stop( gameObject );
		Hashtable args = new Hashtable();
		args.Add( "from", from );
		args.Add( "to", to );
		args.Add( "time", time );
		args.Add( "onupdate", "updateAlphaAnimation" );
		args.Add( "onupdateTarget", gameObject );
		iTween.ValueTo( gameObject, args );
	}
	
	public void setAlphaAnimationWait( float from, float to, int movefrm, int waitfrm ){
		float wait = waitfrm / 60f;
		// The three values travel through the timer as one comma-separated string, e.g. from 0.5,
		// to 1 and 30 frames become "0.5,1,30". Invariant culture keeps the decimal separator a
		// dot, so it cannot clash with the commas.
		CEventTimer.startTimer( wait, new CEventTimer.eventCallbackArg( finishedAlphaAnimationWait ), from.ToString(CultureInfo.InvariantCulture)+","+to.ToString(CultureInfo.InvariantCulture)+","+movefrm.ToString(CultureInfo.InvariantCulture), "Text_setTextWait" );
	}
	
	public void finishedAlphaAnimationWait( object str ){
		// Parses the string built by setAlphaAnimationWait in the same order and culture; any
		// other format throws.
		string[] temp1 = ((string)str).Split(',');
		float f = float.Parse(temp1[0], CultureInfo.InvariantCulture);
		float t = float.Parse(temp1[1], CultureInfo.InvariantCulture);
		int m = int.Parse(temp1[2], CultureInfo.InvariantCulture);
		setAlphaAnimation( f, t, m );
	}
	
	public void updateAlphaAnimation( float param ){
		setAlpha(param);
	}
	
	public void setAnchor( TextAnchor an ){
		anchor = an;
		setMeshAnchor( txt, an );
		setMeshAnchor( txtSub1, an );
		setMeshAnchor( txtSub2, an );
		setMeshAnchor( txtSub3, an );
		setMeshAnchor( txtSub4, an );
	}
	
	//以下補助メソッド
	private void setMeshText( GameObject obj, string str ){
		// Inactive meshes are skipped here; the cached field is replayed through setFontStyle when
		// a mesh is switched on.
		if( !obj.activeSelf ) return;
		TextMesh mesh = obj.GetComponent<TextMesh>();
		mesh.text = str;
	}
	private void setMeshFontSize( GameObject obj, int size ){
		if( !obj.activeSelf ) return;
		TextMesh mesh = obj.GetComponent<TextMesh>();
		mesh.fontSize = size;
	}
	private void setMeshLayer( GameObject obj, int layer ){
		if( !obj.activeSelf ) return;
		obj.layer = layer;
	}
	private void setMeshColor( GameObject obj, Color col ){
		if( !obj.activeSelf ) return;
		TextMesh mesh = obj.GetComponent<TextMesh>();
		mesh.renderer.material.color = col;
	}
	private void setMeshAnchor( GameObject obj, TextAnchor an ){
		if( !obj.activeSelf ) return;
		TextMesh mesh = obj.GetComponent<TextMesh>();
		mesh.anchor = an;
	}
}
