/*
 * Sets the sibling Text to the localized string for key each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    private Text textComponent;
    public string key;


    private void OnEnable()
    {
        if (textComponent == null)
        {
            textComponent = gameObject.GetComponent<Text>();
        }

        textComponent.text = TextLocalization.GetString(key);
    }



}
