/*
 * Turns all listed renderers and colliders off or on together, making the object invisible and
 * removing it from collisions and raycasts.
 */
using UnityEngine;

public class Hidable : MonoBehaviour {
	public Renderer[] renderers;
	public Collider[] colliders;

	public void Hide() {
		for (var i = 0; i < renderers.Length; i++) {
			renderers[i].enabled = false;
		}
		for (var i = 0; i < colliders.Length; i++) {
			colliders[i].enabled = false;
		}
	}

	public void Show() {
		for (var i = 0; i < renderers.Length; i++) {
			renderers[i].enabled = true;
		}
		for (var i = 0; i < colliders.Length; i++) {
			colliders[i].enabled = true;
		}
	}
}
