/*
 * Builds a horizontally scrolling shelf of product tiles from BookShelfContent.Instance.products,
 * sizes it against the canvas reference resolution, and slides it up into view each time it is
 * enabled. OnEnable finds the parent Canvas and CanvasScaler, then calls layOut only when the
 * content reports new content, clearing that flag. After that it starts animateIn. Update fades
 * the edge shadows by scroll position, and OnDisable saves that position for the next layOut to
 * restore. Each tile gets its product index and this GameObject; bookShelfItemClicked and
 * displayParentGate look a product up by that index.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class BookShelfUnityUI : MonoBehaviour {

	public GameObject bookShelfItemPrefab;
	/// <summary>
	/// Static, so it is shared by every shelf instance and outlives disable and re-enable; only
	/// layOut applies it.
	/// </summary>
	public static float lastScrollPosition;
	/// <summary>
	/// Asset tier: 0.5 when the screen height is 400 or less, 1 up to 1000, and 2 above that.
	/// </summary>
	private float screenScale = 0.5f;
	private Transform canvas;
	private CanvasScaler canvasScaler;

	public Transform contentPanel;
	public RectTransform bookShelfPanel;
	public Material alphaMaskMaterial;
	public GameObject parentGatePrefab;
	public ScrollRect scrollRect;
	public Image leftEdgeShadow;
	public Image rightEdgeShadow;

	/// <summary>
	/// Null until the first layOut. Each entry is a tile instantiated for the product at the same
	/// index.
	/// </summary>
	private List <GameObject> shelfItems;
	// The layout group's spacing and padding as first laid out, so each layOut scales them afresh.
	private float? baseSpacing;
	private int basePaddingLeft;
	private int basePaddingRight;

	public virtual void OnEnable(){
		Canvas rootCanvas = (Canvas)GetComponentInParent(typeof(Canvas));
		canvas = rootCanvas.transform;
		canvasScaler = (CanvasScaler)GetComponentInParent(typeof(CanvasScaler));
		if (BookShelfContent.Instance.hasNewContent == true){
			layOut ();
			BookShelfContent.Instance.hasNewContent = false;
		}
		StartCoroutine(animateIn());
	}

	public virtual void Update(){
		// Alpha is the scroll position times ten, so at 0.05 the left shadow has alpha 0.5, and
		// past 0.1 it exceeds 1. The right shadow mirrors this from the other end.
		float shadowOpacity = scrollRect.horizontalNormalizedPosition*10;
		Color shadowColor = leftEdgeShadow.color;
		shadowColor.a = shadowOpacity;
		leftEdgeShadow.color = shadowColor;
		shadowOpacity = (1-scrollRect.horizontalNormalizedPosition)*10;
		shadowColor = rightEdgeShadow.color;
		shadowColor.a = shadowOpacity;
		rightEdgeShadow.color = shadowColor;
	}

	public virtual void OnDisable(){
		lastScrollPosition = scrollRect.horizontalNormalizedPosition;
	}

	public virtual void layOut(){
		Debug.Log ("Bookshelf LayOut()");
		int i;
		// Each tile's material was instantiated separately (see the loop below), so it is
		// destroyed on its own before the tile is.
		if (shelfItems!=null) {
			for (i=0; i<shelfItems.Count; i++) {
				Destroy(((RawImage)((BookShelfItem)shelfItems[i].GetComponent(typeof(BookShelfItem))).mainPicture.GetComponent(typeof(RawImage))).material);
				Destroy(shelfItems[i]);
			}
			shelfItems.Clear();
		}else{
			shelfItems = new List <GameObject>();
		}

		// For example, a 900-pixel-high screen gives screenScale 1 and loads the @2x assets.
		screenScale = 0.5f;
		if (Screen.height>400) screenScale = 1f;
		if (Screen.height>1000) screenScale = 2f;

		//Scale the resolution to that of the reference resolution of the canvas.
		float resScale = canvasScaler.referenceResolution.y/Screen.height*screenScale;

		Vector2 bookSize = new Vector2 ();
		Vector2 brickSize = new Vector2 ();
		Sprite bookShelfSprite = null;
		Texture2D bookmask = null;
		Texture2D brickmask = null;
		Texture2D tickMask = null;

		HorizontalLayoutGroup hlg = (HorizontalLayoutGroup)contentPanel.gameObject.GetComponent(typeof(HorizontalLayoutGroup));
		// Worked through with a reference height of 768 on a 900-pixel screen: resScale =
		// 768/900*1 ≈ 0.853, so the shelf is about 218 units high and a book is about 137×154.
		float bookshelfHeight = 256 * resScale;
		bookShelfPanel.sizeDelta = new Vector2 (bookShelfPanel.sizeDelta.x, bookshelfHeight);

		bookSize = new Vector2 (160, 180)*resScale;
		brickSize = new Vector2 (328, 180)*resScale;
		
		// These scale the layout group's values as first laid out, so a rebuild doesn't scale them
		// again.
		if (baseSpacing == null) {
			baseSpacing = hlg.spacing;
			basePaddingLeft = hlg.padding.left;
			basePaddingRight = hlg.padding.right;
		}
		hlg.spacing = baseSpacing.Value*resScale;
		hlg.padding.left = (int)(basePaddingLeft*resScale);
		hlg.padding.right = (int)(basePaddingRight*resScale);

		// Resetting the position and width while keeping the new height lets animateIn start from
		// exactly one shelf height below.
		bookShelfPanel.anchoredPosition = Vector2.zero;
		bookShelfPanel.sizeDelta = new Vector2 (0, bookShelfPanel.sizeDelta.y);
  
  		// A screenScale of 0.5 truncates to 0 and falls to the default branch, which loads the
  		// unsuffixed assets.
  		switch ((int)screenScale){
			case 1:
				bookShelfSprite = (Sprite)Resources.Load("BookShelf/BookShelfAssets/shelfSprite@2x", typeof(Sprite));
     
				bookmask = (Texture2D)Resources.Load("BookShelf/BookShelfAssets/bookmask@2x", typeof(Texture2D));
				brickmask = (Texture2D)Resources.Load("BookShelf/BookShelfAssets/brickmask@2x", typeof(Texture2D));
				tickMask = (Texture2D)Resources.Load("BookShelf/BookShelfAssets/tick@2x", typeof(Texture2D));
				break;
			case 2:
				bookShelfSprite = (Sprite)Resources.Load("BookShelf/BookShelfAssets/shelfSprite@4x", typeof(Sprite));

				bookmask = (Texture2D)Resources.Load("BookShelf/BookShelfAssets/bookmask@4x", typeof(Texture2D));
				brickmask = (Texture2D)Resources.Load("BookShelf/BookShelfAssets/brickmask@4x", typeof(Texture2D));                
				tickMask = (Texture2D)Resources.Load("BookShelf/BookShelfAssets/tick@4x", typeof(Texture2D));
				break;
			default:
				bookShelfSprite = (Sprite)Resources.Load("BookShelf/BookShelfAssets/shelfSprite", typeof(Sprite));

				bookmask = (Texture2D)Resources.Load("BookShelf/BookShelfAssets/bookmask", typeof(Texture2D));
				brickmask = (Texture2D)Resources.Load("BookShelf/BookShelfAssets/brickmask", typeof(Texture2D));
				tickMask = (Texture2D)Resources.Load("BookShelf/BookShelfAssets/tick", typeof(Texture2D));
				break;
		}
		Image bookShelfImage = (Image)bookShelfPanel.GetComponent(typeof(Image));
		bookShelfImage.sprite = bookShelfSprite;

		for (i = 0; i < BookShelfContent.Instance.products.Length; i++) {
            //Instantiate prefabs and parent them to the content window
            GameObject bookShelfItem;
			bookShelfItem = Instantiate (bookShelfItemPrefab);
			// SetParent keeps the world transform by default, so the scale is reset to one
			// afterwards.
			bookShelfItem.transform.SetParent (contentPanel);
			bookShelfItem.transform.localScale = Vector3.one;
			shelfItems.Add (bookShelfItem);

			LayoutElement le = (LayoutElement)bookShelfItem.GetComponent(typeof(LayoutElement));
			Material bookMat = Instantiate(alphaMaskMaterial);

			// The string match is exact. Any other panelType is laid out as a brick.
			if (BookShelfContent.Instance.products [i].panelType == "Book") {
				le.minWidth = bookSize.x;
				le.minHeight = bookSize.y;
				bookMat.SetTexture("_Mask", bookmask);

			}else{
				le.minWidth = brickSize.x;
				le.minHeight = brickSize.y;
				bookMat.SetTexture("_Mask", brickmask);
			}

			bookMat.mainTexture = BookShelfContent.Instance.products [i].coverImage;
			BookShelfItem bsi = (BookShelfItem)bookShelfItem.GetComponent(typeof(BookShelfItem));
			bsi.productIndex = i;
			bsi.bookShelf = gameObject;

			RawImage ri = (RawImage) bsi.mainPicture.GetComponent(typeof(RawImage));
			ri.material = bookMat;

			RawImage tickImage = (RawImage) bsi.tick.GetComponent(typeof(RawImage));
			RawImage strapImage = (RawImage) bsi.strap.GetComponent(typeof(RawImage));
			
			// An installed product shows the tick. A strap is only considered when the product is
			// not installed.
			if (BookShelfContent.Instance.products [i].isInstalledOnDevice == true) {
				tickImage.texture = tickMask;

				RectTransform rt = (RectTransform)bsi.tick.GetComponent(typeof(RectTransform));
				// These multiply the prefab's own values. Since every tile is freshly
				// instantiated, the scaling doesn't compound across rebuilds.
				rt.anchoredPosition *= resScale;
				rt.sizeDelta *=resScale;
				
			} else if (BookShelfContent.Instance.products [i].strapImageName != string.Empty) {
                strapImage.texture = (Texture2D)Resources.Load("BookShelf/BookShelfAssets/" + BookShelfContent.Instance.products [i].strapImageName, typeof(Texture2D));

				RectTransform rt = (RectTransform)bsi.strap.GetComponent(typeof(RectTransform));
				rt.anchoredPosition *= resScale;
				rt.sizeDelta *=resScale;
            }
            
            // Remove tick and strap images if it won't be using them. So they don't block touches
            if (tickImage.texture == null) Destroy(bsi.tick);
            if (strapImage.texture == null) Destroy(bsi.strap);

		}
		scrollRect.horizontalNormalizedPosition = lastScrollPosition;
		
	}

	/// <summary>
	/// Opens the URL straight away with no gate. An index outside products throws.
	/// </summary>
	public virtual void bookShelfItemClicked (int productIndex) {
		//A book or brick has been tapped. Open the product's page.
		print ("Clicked: " + BookShelfContent.Instance.products[productIndex].name); 
		Application.OpenURL(BookShelfContent.Instance.products[productIndex].url);
	}

	/// <summary>
	/// The gate is parented to the root canvas with its local layout kept. Its product is assigned
	/// before its Start runs, which is when Start reads the product's icon.
	/// </summary>
	public virtual void displayParentGate (int productIndex) {
		GameObject parentGate;
		parentGate = Instantiate (parentGatePrefab);
		parentGate.transform.SetParent (canvas, false);
		parentGate.transform.localScale = Vector3.one;
		BookShelfParentGate pg = (BookShelfParentGate) parentGate.GetComponent(typeof(BookShelfParentGate));
		pg.product = BookShelfContent.Instance.products[productIndex];
	}

	public virtual IEnumerator animateIn(){
		// OnEnable runs layOut before starting this, so the height here is the freshly set one
		// whenever content was rebuilt.
		float startValue = -(bookShelfPanel.sizeDelta.y);
		float time = 0;
		// Real time is used, so the slide still plays when Time.timeScale is zero.
		float initTime = Time.realtimeSinceStartup;
		float duration = 0.5f;
		float t;
		 
		while(time < duration){
			//Ease the shelf in over the duration.
			t = time/duration;
			Vector2 position = bookShelfPanel.anchoredPosition;
			// -t*(t-2) is a quadratic ease-out: at t = 0.5 it gives 0.75, so after 0.25 s the
			// shelf has covered three quarters of the distance.
			position.y = Mathf.Lerp (startValue, 0, -t*(t-2));
			bookShelfPanel.anchoredPosition = position;
			
			//We set time to equal the number of seconds since init.
			time = Time.realtimeSinceStartup-initTime;
			yield return null;
		}
		// The loop exits before t reaches 1, so the last step snaps the shelf to 0.
		Vector2 finalPosition = bookShelfPanel.anchoredPosition;
		finalPosition.y = 0;
		bookShelfPanel.anchoredPosition = finalPosition;
	}
	 
}
