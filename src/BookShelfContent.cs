using UnityEngine;

/// <summary>
/// Holds the shelf's products; hasNewContent tells the shelf to lay them out again on its next
/// enable.
/// </summary>
public class BookShelfContent : MonoBehaviour {

	public static BookShelfContent Instance;

	public Product[] products;
	public bool hasNewContent = true;

	public virtual void Awake(){
		Instance = this;
	}
}
