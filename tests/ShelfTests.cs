/*
 * Builds a BookShelfUnityUI by hand on a canvas whose CanvasScaler reference height is 500, feeds
 * it products through a BookShelfContent object, then activates it and steps the engine to check
 * the result. The theory runs at three screen heights and checks item count and sizes, the art
 * suffix picked for sprites and masks, ticks and straps, and the panel sliding in from below. The
 * fact checks that edge-shadow alpha follows the scroll position, and that a rebuild on new
 * content keeps that position and scales layout spacing only once.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShelfTests : EngineTest
{
	/// <summary>
	/// The RectTransform is added at creation, SetParent with false keeps local values rather than
	/// world ones, and a null parent leaves the object at the scene root.
	/// </summary>
	internal static GameObject UI(string name, Transform parent, params Type[] components)
	{
		GameObject go = new GameObject(name, typeof(RectTransform));
		if (parent) go.transform.SetParent(parent, false);
		foreach (Type t in components) go.AddComponent(t);
		return go;
	}

	/// <summary>
	/// Each call makes a new 4x4 cover texture, so tests can match items to products by reference
	/// with Assert.Same.
	/// </summary>
	internal static Product Product(string type, bool installed, string strap = "")
	{
		return new Product { name = type, url = "http://" + type, panelType = type, coverImage = new Texture2D(4, 4), isInstalledOnDevice = installed, strapImageName = strap };
	}

	/// <summary>The shelf on a canvas of reference height 500, wired as in the scene, left inactive.</summary>
	internal static BookShelfUnityUI Shelf(params Product[] products)
	{
		// The last scroll position is static, so it is zeroed here to keep one test's scroll from
		// carrying into the next.
		BookShelfUnityUI.lastScrollPosition = 0;
		new GameObject("Content").AddComponent<BookShelfContent>().products = products;
		GameObject canvas = UI("Canvas", null, typeof(Canvas), typeof(CanvasScaler));
		canvas.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1024, 500);
		GameObject go = UI("Shelf", canvas.transform);
		// Unity runs no Awake or OnEnable on an inactive object, so the shelf stays off until
		// every field below is wired.
		go.SetActive(false);
		BookShelfUnityUI shelf = go.AddComponent<BookShelfUnityUI>();
		shelf.bookShelfPanel = (RectTransform)UI("Panel", go.transform, typeof(Image)).transform;
		shelf.contentPanel = UI("Items", shelf.bookShelfPanel, typeof(HorizontalLayoutGroup)).transform;
		shelf.scrollRect = go.AddComponent<ScrollRect>();
		shelf.leftEdgeShadow = UI("Left", go.transform, typeof(Image)).GetComponent<Image>();
		shelf.rightEdgeShadow = UI("Right", go.transform, typeof(Image)).GetComponent<Image>();
		shelf.alphaMaskMaterial = new Material((Shader)null);
		// The tick offset (10, 20) and strap size 40x40 on this template are the base values the
		// theory expects multiplied by its scale.
		GameObject item = UI("Item", null, typeof(LayoutElement), typeof(BookShelfItem));
		BookShelfItem bsi = item.GetComponent<BookShelfItem>();
		bsi.mainPicture = UI("Picture", item.transform, typeof(RawImage));
		bsi.tick = UI("Tick", item.transform, typeof(RawImage));
		bsi.strap = UI("Strap", item.transform, typeof(RawImage));
		((RectTransform)bsi.tick.transform).anchoredPosition = new Vector2(10, 20);
		((RectTransform)bsi.strap.transform).sizeDelta = new Vector2(40, 40);
		shelf.bookShelfItemPrefab = EngineHost.MakePrefab(item);
		return shelf;
	}

	[Theory]
	[InlineData(300, "")]
	[InlineData(768, "@2x")]
	[InlineData(1536, "@4x")]
	public void ShelfLaysOutOneItemPerProductAndSlidesIn(int height, string art)
	{
		EngineHost.ScreenHeight = height;
		// Expected factor is 500 over the screen height, times 2 above 1000, 1 above 400 and 0.5
		// otherwise: 300 gives 1.667 × 0.5 ≈ 0.833, while 768 and 1536 both give about 0.651.
		float scale = 500f / height * (height > 1000 ? 2 : height > 400 ? 1 : 0.5f);
		Product[] products = { Product("Book", true, "icon_mask"), Product("App", false, "icon_mask"), Product("Book", false) };
		BookShelfUnityUI shelf = Shelf(products);
		shelf.gameObject.SetActive(true);
		// Before the first step the panel already sits its scaled 256 height below its resting
		// place, and 0.6 seconds later it is at 0.
		Assert.Equal(-256 * scale, shelf.bookShelfPanel.anchoredPosition.y, 3);
		EngineHost.Step();

		Assert.Equal(256 * scale, shelf.bookShelfPanel.sizeDelta.y, 3);
		Assert.Equal("shelfSprite" + art, shelf.bookShelfPanel.GetComponent<Image>().sprite.name);
		Assert.Equal(3, shelf.contentPanel.childCount);
		for (int i = 0; i < 3; i++)
		{
			BookShelfItem item = shelf.contentPanel.GetChild(i).GetComponent<BookShelfItem>();
			LayoutElement le = item.GetComponent<LayoutElement>();
			Material mat = item.mainPicture.GetComponent<RawImage>().material;
			bool book = products[i].panelType == "Book";
			Assert.Equal(i, item.productIndex);
			Assert.Same(shelf.gameObject, item.bookShelf);
			// Books take 160 units of width and other panel types 328, all 180 high, each times
			// the scale.
			Assert.Equal((book ? 160 : 328) * scale, le.minWidth, 3);
			Assert.Equal(180 * scale, le.minHeight, 3);
			Assert.Equal((book ? "bookmask" : "brickmask") + art, mat.GetTexture("_Mask").name);
			Assert.Same(products[i].coverImage, mat.mainTexture);
			// The first product has a strap name but is installed, so it shows the tick and no
			// strap; only the uninstalled product with a strap name gets a strap.
			Assert.Equal(i == 0, (bool)item.tick);
			Assert.Equal(i == 1, (bool)item.strap);
		}
		BookShelfItem installed = shelf.contentPanel.GetChild(0).GetComponent<BookShelfItem>();
		Assert.Equal("tick" + art, installed.tick.GetComponent<RawImage>().texture.name);
		Assert.Equal(20 * scale, ((RectTransform)installed.tick.transform).anchoredPosition.y, 3);
		BookShelfItem strapped = shelf.contentPanel.GetChild(1).GetComponent<BookShelfItem>();
		Assert.Equal("icon_mask", strapped.strap.GetComponent<RawImage>().texture.name);
		Assert.Equal(40 * scale, ((RectTransform)strapped.strap.transform).sizeDelta.x, 3);

		EngineHost.Run(0.6f);
		Assert.Equal(0, shelf.bookShelfPanel.anchoredPosition.y);
	}

	[Fact]
	public void ShadowsFollowTheScrollWhichIsKeptThroughARebuild()
	{
		BookShelfUnityUI shelf = Shelf(Product("Book", false), Product("App", false));
		HorizontalLayoutGroup hlg = shelf.contentPanel.GetComponent<HorizontalLayoutGroup>();
		hlg.spacing = 30;
		hlg.padding.left = 60;
		shelf.gameObject.SetActive(true);
		// Scroll 0.04 from the left edge gives left alpha 0.4, and 0.95, which is 0.05 from the
		// right edge, gives right alpha 0.5.
		shelf.scrollRect.horizontalNormalizedPosition = 0.04f;
		EngineHost.Step();
		Assert.Equal(0.4f, shelf.leftEdgeShadow.color.a, 3);
		shelf.scrollRect.horizontalNormalizedPosition = 0.95f;
		EngineHost.Step();
		Assert.Equal(0.5f, shelf.rightEdgeShadow.color.a, 3);

		// While inactive the scroll is zeroed and new content flagged, so reactivating must
		// rebuild two items rather than four, clear the flag and bring back the 0.95 position.
		shelf.gameObject.SetActive(false);
		shelf.scrollRect.horizontalNormalizedPosition = 0;
		BookShelfContent.Instance.hasNewContent = true;
		shelf.gameObject.SetActive(true);
		EngineHost.Step();
		Assert.Equal(0.95f, shelf.scrollRect.horizontalNormalizedPosition);
		Assert.Equal(2, shelf.contentPanel.childCount);
		Assert.False(BookShelfContent.Instance.hasNewContent);
		// Spacing and padding were set before the first build, and the shelf builds twice, yet
		// each is scaled by 500/768 once: 30 × 0.651 ≈ 19.53 and 60 × 0.651 ≈ 39.06, stored as the
		// integer 39.
		Assert.Equal(30 * 500f / 768, hlg.spacing, 3);
		Assert.Equal(39, hlg.padding.left);
	}
}
