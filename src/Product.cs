using UnityEngine;

/// <summary>
/// One book or app shown on the shelf and behind its parent gate.
/// </summary>
[System.Serializable]
public class Product {
	public string name;
	public string url;
	// "Book" is laid out as a book; anything else as a brick.
	public string panelType;
	public Texture2D coverImage;
	public Texture2D iconImage;
	public bool isInstalledOnDevice;
	// Art under BookShelf/BookShelfAssets/, empty when the product has no strap.
	public string strapImageName = "";
}
