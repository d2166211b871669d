/*
 * Shows a localized no-connection panel that grows in with an overshoot. When messWithInput is
 * set, it sends enableInput false to the main camera on Start; on destroy it resets timeScale to 1
 * and sends enableInput true. Tapping the fade destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NoInternet : MonoBehaviour {
	public Transform panel;
	public Text noInternetMessageText;
	public bool messWithInput;

	public virtual void Start () {
		if (messWithInput == true) Camera.main.SendMessage ("enableInput", false);
		noInternetMessageText.text = TextLocalization.GetString ("NoInternet");
		StartCoroutine(animateIn());
	}

	public virtual void OnDestroy () {
		if (messWithInput == true) {
			Time.timeScale = 1;
			Camera.main.SendMessage ("enableInput", true);
		}
	}

	public virtual IEnumerator animateIn(){
		float time = 0;
		float initTime = Time.realtimeSinceStartup;
		Vector3 startScale = Vector3.one*0.75f;
		Vector3 changeInScale = Vector3.one-startScale;
		float duration = 0.3f;
		while(time < duration){
			panel.localScale = BackOut(time, startScale, changeInScale, duration, 1.70158f);
			time = Time.realtimeSinceStartup-initTime;
			yield return null;
		}
		panel.localScale = Vector3.one;
	}

	public virtual void fadeTapped(){
		Destroy (gameObject);
	}

	//BackOut is the "Back.easeOut" ease type.
	public virtual Vector3 BackOut(float t, Vector3 b, Vector3 c, float d, float overshoot){
		// With u = t/d − 1 running from −1 to 0, the result goes from b to b+c. Halfway through,
		// it is about 0.75 + 0.25×1.088 ≈ 1.022, which is the overshoot.
		return c*((t=t/d-1)*t*((overshoot+1)*t+overshoot)+1) + b;
	}
	 
}
