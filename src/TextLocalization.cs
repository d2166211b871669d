using UnityEngine;

public static class TextLocalization {
	[System.NonSerialized]
	public static string currentLanguage;
	
	/// <summary>
	/// Logs an error and returns an empty string if nothing is loaded, the key is missing or the
	/// text is empty, so callers never get null.
	/// </summary>
	public static string GetString(string stringID){
		
		// if the allStrings is null we havent loaded a locaization file
		if(LocalizationScript.allStrings == null){
			Debug.LogError("Bad XML Document or Localization not initialized!!!");
			return string.Empty;
		}
		// allStrings does exist, but string is not in it
		else if(!LocalizationScript.allStrings.ContainsKey(stringID)){
			Debug.LogError("There is no '" + stringID + "' key in the XML document.");
			return string.Empty;
		}
		
		// looks like we got a valid string
		else{ 
			string str = LocalizationScript.allStrings[stringID];
			if(string.IsNullOrEmpty(str)){	
				Debug.LogError("There is '" + stringID + "' key in the XML document but the string is empty!");
				return string.Empty;
			}
			
			return str;
		}
	} // GetString()
	
	public static string GetLocalisedName(string str) {
		
		// Appends the active language tag, for example "title" becomes "title_fr" when French is
		// active.
		str += ("_" + TextLocalization.currentLanguage);
		
		return str;
	}
	
} // TextLocalization
