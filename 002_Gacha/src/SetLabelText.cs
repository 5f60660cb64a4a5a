/*
 * On Awake, looks up the TextMesh's text in StringTable, keyed by label, or by the existing text
 * if label is empty.
 */
using UnityEngine;

public class SetLabelText : MonoBehaviour {
	public string label;

	// Use this for initialization
	void Awake () {
		TextMesh text = gameObject.GetComponent<TextMesh>();
		if(!text) {
			return;
		}
		
		if(label == string.Empty) {
			label = text.text;
		}
		text.text = StringTable.Instance.GetText(label);
	}
}
