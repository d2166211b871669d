/*
 * Tapping while the Animator's base layer is in its "Hidden" state triggers the peek animation and
 * sound. Other pointer callbacks do nothing.
 */
using UnityEngine;

public class CaterpillarPeak : MonoBehaviour, IInteractable {

	// Use this for initialization
	void Start () {
		
	}
	
	public void OnPointerDown (InputManager.MyTouch touch) {
		Animator anim = GetComponent<Animator>();
		// Taps during any other state are ignored, so the animation cannot restart mid-play.
		if (anim.GetCurrentAnimatorStateInfo(0).IsName("Hidden")) {
			anim.SetTrigger("Peak");
			MusicManager.Instance.PlayClip("caterpillar_pop",1f,0.1f);
		}
	}

	public void OnPointerDrag (InputManager.MyTouch touch) {
		
	}

	public void OnPointerUp (InputManager.MyTouch touch) {
		
	}

	public void OnPointerUpAsButton(InputManager.MyTouch touch) {

	}
}
