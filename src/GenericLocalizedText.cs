/*
 * Sets the Text to the localized string for key on Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericLocalizedText : MonoBehaviour {
	public Text textComp;
	public string key;
	public virtual void Start(){
		textComp.text = TextLocalization.GetString(key);
	}
}
