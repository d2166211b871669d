/*
 * Registers the Button on this object with the back-button queue while enabled and removes it when
 * disabled, so the newest enabled one answers Escape.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackButtonRegister : MonoBehaviour
{

    private void OnEnable()
    {
        Button thisButton = GetComponent<Button>();
        if (thisButton != null)
        {
            AndroidBackButtonQueue.Instace.AddButton(thisButton);
        }
    }

    private void OnDisable()
    {
        Button thisButton = GetComponent<Button>();
        if (thisButton != null)
        {
            AndroidBackButtonQueue.Instace.RemoveButton(thisButton);
        }
    }
}
