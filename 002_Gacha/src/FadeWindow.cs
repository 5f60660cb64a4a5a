/*
 * Fades a window in or out by playing the fadeBase sprite animation forward or in reverse in a
 * coroutine. Every other child stays hidden while the animation plays. After fading in, page 0 is
 * shown. SetPage enables only the child at the given index and sets the label text from the string
 * table.
 */
using UnityEngine;
using System.Collections;

public class FadeWindow : MonoBehaviour {
	public SsSprite fadeBase;
	public SsSprite[] child;

	public string[] TextLabel;
	public TextMesh text;
	
	bool isFadeIn;

	public void FadeIn() {
		// A coroutine cannot start on an inactive object, so the object is activated first.
		gameObject.SetActive(true);
		StartCoroutine(_FadeIn());
	}

	public void FadeOut() {
		gameObject.SetActive(true);
		StartCoroutine(_FadeOut());
	}

	public void SetPage(int index) {
		if (child == null) {
			return;
		}
		// An index outside child hides every page. The text changes only when the index is inside
		// TextLabel.
		for (int i = 0; i < child.Length; ++i) {
			child[i].gameObject.SetActive(i == index ? true : false);
		}
		if (text != null && TextLabel != null){
			if (index >= 0 && TextLabel.Length > index) {
				text.text = StringTable.Instance.GetText (TextLabel [index]); 
			}
		}
	}

	public bool IsInFadeAnimation() {
		return fadeBase.IsPlaying();
	}

	// Use this for initialization
	void Start () {
		if (!fadeBase) {
			fadeBase = GetComponent<SsSprite>();
		}
		ChildActive(false);
	}
	

	void ChildActive(bool active) {
		foreach(Transform t in transform) {
			if (t.gameObject == fadeBase.gameObject) {
				continue;
			}
			t.gameObject.SetActive(active);
		}
	}
	
	IEnumerator _FadeIn() {
		gameObject.SetActive(true);
		fadeBase.SetPlayDirection(SsAnimePlayDirection.Forward, false);
		fadeBase.ResetAnimationStatus();
		fadeBase.Play();
		while (fadeBase.IsPlaying()) {
			yield return null;
		}
		ChildActive(true);
		SetPage(0);
	}

	IEnumerator _FadeOut() {
		ChildActive(false);
		fadeBase.SetPlayDirection(SsAnimePlayDirection.Reverse, false);
		fadeBase.ResetAnimationStatus();
		fadeBase.Play();
		while (fadeBase.IsPlaying()) {
			yield return null;
		}
		gameObject.SetActive(false);
	}
}
