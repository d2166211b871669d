/*
 * Picks one language tag and loads each string id's text for that tag from an XML TextAsset into a
 * static dictionary, which TextLocalization.GetString reads. The tag comes from a saved
 * PlayerPrefs choice first, then the inspector override, then the operating system language. A
 * single persistent instance holds this state, and switchLanguage saves a new choice and reruns
 * Awake to rebuild the dictionary.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Names become tags through ToString; zh_Hans and pt_BR are rewritten with hyphens later, since C#
/// identifiers cannot contain them.
/// </summary>
public enum Languages{
	en,
	fr,
	it,
	de,
	es,
	da,
	ja,
	ko,
	pt_BR,
	pl,
	ru,
	tu,
	ar,
	zh_Hans,
	zh
}

[Serializable]
public class LocalizationScript : MonoBehaviour{
	[System.NonSerialized]
	public static Dictionary<string, string> allStrings;
	public TextAsset xmlDoc;
	public bool overrideLanguage = false;
	public Languages language = Languages.en;
	
	[System.NonSerialized]
	public static string langTagName;
	
	[System.NonSerialized]
	public static LocalizationScript Instance;
	
	public virtual void Awake(){
		
		// A second copy destroys itself so the first keeps the loaded strings; a call from
		// switchLanguage passes because Instance is this.
		if(Instance != null && Instance != this){
			Destroy(gameObject);
			return;
		}
		
		Instance = this;
		DontDestroyOnLoad(gameObject);
		
		// A saved choice beats the override and the system language, e.g. saved "pt_BR" becomes
		// "pt-BR".
		if(PlayerPrefs.HasKey("TextLocalization")) {
			langTagName = PlayerPrefs.GetString("TextLocalization", "en");
			
			if(langTagName == "zh_Hans")
				langTagName = "zh-Hans";
			
			if(langTagName == "pt_BR")
				langTagName = "pt-BR";
			
			Debug.LogWarning("User select '" + langTagName + "' language, loading '" + langTagName + "' strings...");
		}
		
		else if(overrideLanguage) {
			langTagName = language.ToString();
			
			if(langTagName == "zh_Hans")
				langTagName = "zh-Hans";
			
			if(langTagName == "pt_BR")
				langTagName = "pt-BR";
		}
		else {
			switch(Application.systemLanguage)
			{
			case SystemLanguage.English:
				langTagName = Languages.en.ToString();
				break;
			case SystemLanguage.French:
				langTagName = Languages.fr.ToString();
				break;
			case SystemLanguage.Italian:
				langTagName = Languages.it.ToString();
				break;
			case SystemLanguage.German:
				langTagName = Languages.de.ToString();
				break;
			case SystemLanguage.Spanish:
				langTagName = Languages.es.ToString();
				break;
			case SystemLanguage.Danish:
				langTagName = Languages.da.ToString();
				break;
			case SystemLanguage.Japanese:
				langTagName = Languages.ja.ToString();
				break;
			case SystemLanguage.Korean:
				langTagName = Languages.ko.ToString();
				break;
			// Chinese maps to the "zh-Hans" tag, not to the zh member.
			case SystemLanguage.Chinese:
				langTagName = "zh-Hans";
				break;
			case SystemLanguage.Portuguese:
				langTagName = "pt-BR";
				break;
			case SystemLanguage.Polish:
				langTagName = Languages.pl.ToString();
				break;
			case SystemLanguage.Russian:
				langTagName = Languages.ru.ToString();
				break;
			case SystemLanguage.Turkish:
				langTagName = Languages.tu.ToString();
				break;
			case SystemLanguage.Arabic:
				langTagName = Languages.ar.ToString();
				break;
			
			default:
				// this language is not added to the enum options in this script
				langTagName = Languages.en.ToString();
				Debug.LogError("Defaulting to English, because " + Application.systemLanguage.ToString() + " is not added to the enum list of 'languages' in this script.");
				break;
			} // switch
		} // read default os language
		
		// TextLocalization.GetLocalisedName appends this tag, e.g. "logo" becomes "logo_de".
		TextLocalization.currentLanguage = langTagName;
		XMLNode xmlNode = null;
		XMLParser xmlParser = new XMLParser();
		xmlNode = xmlParser.Parse(xmlDoc.text);
		
		if(xmlNode["strings"] == null){
			Debug.LogError("Bad XML Document. There is no 'strings' root node!");
		}
		else{
			// Uses only the first "strings" element and collects all of its "string" children.
			XMLNode[] stringNodes = ((((xmlNode["strings"] as UnityScript.Lang.Array)[0] as XMLNode)["string"] as UnityScript.Lang.Array).ToBuiltin(typeof(XMLNode)) as XMLNode[]);
			if(stringNodes.Length < 1){
				Debug.LogError("Bad XML Document. There are no 'string' nodes!");
			}
			else{
				allStrings = new Dictionary<string, string>();
				foreach(XMLNode node in stringNodes){
					string idStr = node["@id"] as string;
					string langStr = null;
					// Nodes without an id are skipped.
					if(!string.IsNullOrEmpty(idStr)){
					
						UnityScript.Lang.Array itemValue = node[langTagName] as UnityScript.Lang.Array;
						
						if(itemValue != null) {
						
							langStr = (itemValue[0] as XMLNode)["_text"] as string;
						
							// Dictionary.Add throws if an id repeats.
							allStrings.Add(idStr, langStr);
						} else {
						
							// If the node has no element for the chosen tag, its English text is
							// stored instead, e.g. tag "de" missing gives the en text plus a
							// logged error.
							itemValue = node["en"] as UnityScript.Lang.Array;
						
							langStr = (itemValue[0] as XMLNode)["_text"] as string;
						
							allStrings.Add(idStr, langStr);
						
							Debug.LogError("'" + idStr + "' doesn't have a '" + langTagName + "' string, falling back to English!");
						}
					}
				}
			}
		}
		
	} // Awake()

	public virtual void switchLanguage(Languages lang)
	{
		// Stores the enum name with underscores; Awake converts it to the hyphenated tag.
		PlayerPrefs.SetString("TextLocalization", lang.ToString());
		Awake();
	}
} // LocalizationScript
