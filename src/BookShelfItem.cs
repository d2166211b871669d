using UnityEngine;

/// <summary>
/// One book or brick on the shelf. A tap (its button calls bookShelfItemClicked) opens the parent
/// gate for its product rather than the product itself.
/// </summary>
public class BookShelfItem : MonoBehaviour {

	public int productIndex;
	public GameObject bookShelf;
	public GameObject mainPicture;
	public GameObject tick;
	public GameObject strap;

	public virtual void bookShelfItemClicked(){
		BookShelfUnityUI shelf = (BookShelfUnityUI)bookShelf.GetComponent(typeof(BookShelfUnityUI));
		shelf.displayParentGate(productIndex);
	}
}
