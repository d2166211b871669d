/*
 * Spawns a message popup from the menu's prefab as the last, top-drawn child of the canvas and
 * sets its text; tapping the fade destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class GenericMessage : MonoBehaviour
{

    public Text messageText;

    public static GenericMessage ShowMessage(string msg)
    {
        GameObject go = Instantiate(UIMenu.Instance.genericMessagePrefab);
        go.transform.SetParent(UIMenu.Instance.canvasRect, false);
        go.transform.SetAsLastSibling();

        GenericMessage message = go.GetComponent<GenericMessage>();
        message.messageText.text = msg;
        return message;
    }

    public void FadeTapped()
    {
        Destroy(gameObject);
    }
}
