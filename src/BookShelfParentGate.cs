using UnityEngine;
using UnityEngine.UI;
using GateInstructionType = SwipeGate.GateInstructionType;

/// <summary>
/// Shown for one product; Start masks its icon, and the gate destroys itself once passed or once
/// the no-internet notice is shown.
/// </summary>
public class BookShelfParentGate : MonoBehaviour {
	
	public Product product;
	
	public Text parentsOnly;
	public Text instructions;
	public RawImage icon;
	public Material iconMaterial;
	
	public GameObject noInternetPrefab;
	
	public virtual void Start(){
	  string maskTextureName = "icon_mask";
		// Screen height picks the mask resolution: 400 or less uses the base art, up to 1000 uses
		// @2x, above that @4x.
		if (Screen.height > 400) maskTextureName = "icon_mask@2x";
		if (Screen.height > 1000) maskTextureName = "icon_mask@4x";
		Texture2D maskTexture = (Texture2D)Resources.Load("BookShelf/BookShelfAssets/" + maskTextureName, typeof(Texture2D));
		if (maskTexture!=null && product.iconImage != null){
			// The material is copied so setting this icon's textures does not change the shared
			// asset used by other gates.
			Material mat = Instantiate(iconMaterial);
			mat.mainTexture = product.iconImage;
			mat.SetTexture("_Mask", maskTexture);
			icon.material = mat;
		}else{
			// Without a mask or icon the icon's parent is removed entirely rather than left
			// showing a blank frame.
			Destroy(icon.gameObject.transform.parent.gameObject);
		}
		parentsOnly.text = TextLocalization.GetString("ParentsOnly");
	}

	public virtual void instructionRolled (GateInstructionType instructionType) {
		// Any value other than Left, Down or Right falls to the swipe-up text.
		switch(instructionType){
		case GateInstructionType.Left:
			instructions.text = TextLocalization.GetString("BookshelfGateSwipeLeft");
			break;
		case GateInstructionType.Down:
			instructions.text = TextLocalization.GetString("BookshelfGateSwipeDown");
			break;
		case GateInstructionType.Right:
			instructions.text = TextLocalization.GetString("BookshelfGateSwipeRight");
			break;
		default:
			instructions.text = TextLocalization.GetString("BookshelfGateSwipeUp");
			break;  
		}
	}

	public virtual void gatePassed () {
		if (Application.internetReachability != NetworkReachability.NotReachable) {
			sendGatePassedEvent ();
			Application.OpenURL (product.url);
		} else {
			displayNoConnectionDialogue ();
		}
		
		// The gate is destroyed on both paths, so it never stays open after a pass.
		Destroy(gameObject);		
	}

	public virtual void SetProductUrlFromSwrveMessage (string url) {
		// A marketing message names only a URL, so the gate gets a product holding just that.
		product = new Product();
		product.url = url;
	}

	public virtual void sendGatePassedEvent (){
		//Your analytics calls to record success should probably go here.

	}

	public virtual void displayNoConnectionDialogue () {
		//With no internet available, it's best to display a dialogue saying there's no internet.
		//The player should always have the option to access their apps/videos.
		GameObject noInternet;
		noInternet = Instantiate (noInternetPrefab);
		// Parented beside the gate with worldPositionStays false so it keeps its prefab layout
		// after the gate is gone.
		noInternet.transform.SetParent (transform.parent, false);
		noInternet.transform.localScale = Vector3.one;
		Destroy(gameObject);
	}
	
}
