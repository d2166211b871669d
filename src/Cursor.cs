/*
 * Shows a one-shot marker at a given world position. The marker fades out and hides itself, and a
 * global Instance lets other code trigger it.
 */
using UnityEngine;
using System.Collections;

public class Cursor : MonoBehaviour {

	public static Cursor Instance;

	public Color cursorColor = Color.green;

	Material mat;
	int animID;

	void Awake () {
		Instance = this;
		this.gameObject.SetActive(false);
		// Renderer.material returns this renderer's own material instance, so animating it affects
		// only this cursor.
		mat = GetComponent<Renderer>().material;
	}

	/// <summary>
	/// Each call restarts the animation; the newer run's ID stops any older one.
	/// </summary>
	public void SetPosition (Vector3 pos) {
		this.gameObject.SetActive(true);
		transform.position = pos;
		StartCoroutine(Animate());
	}

	IEnumerator Animate () {
		animID ++;
		int internalID = animID;
		float t = 0;
		float d = 0.5f;
		Vector2 startTiling = new Vector2 (1,2);
		Vector2 startOffset = new Vector2 (0,0);
		// Over 0.5 s the tiling goes from (1,2) to (1,10), the offset to (0,−9), and the alpha
		// from 1 to 0.
		Vector2 changeInTiling = new Vector2(1,10) - startTiling;
		Vector2 changeInOffset = new Vector2(0,-9) - startOffset;
		float startAlpha = 1f;
		float changeInAlpha = -1f;
		Color c = cursorColor;

		while (t < d && animID == internalID) {
			mat.mainTextureScale = Tween.Linear (t, startTiling, changeInTiling, d);
			mat.mainTextureOffset = Tween.Linear (t, startOffset, changeInOffset, d);

			c.a = Tween.Linear (t, startAlpha, changeInAlpha, d);

			mat.color = c;
			t += Time.deltaTime;
			yield return null;
		}
		// Only the latest animation hides the cursor, so an interrupted run leaves a newer one
		// visible.
		if (animID == internalID)
			this.gameObject.SetActive(false);
		

	}
}
