/*
 * Checks how the string table picks its language: a saved choice comes first, then the designer's
 * override, then the device language, with English as the fallback for a missing language or a
 * missing string. Load builds the localization component on an inactive object, so its fields can
 * be set before it starts. Activating it then resolves the language, and text components read
 * their string when they are enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalizationTests : EngineTest
{
	internal static LocalizationScript Load()
	{
		// Clearing the static instance makes each test build a fresh table. The object stays
		// inactive so the caller can set language fields before activation runs the loading.
		LocalizationScript.Instance = null;
		GameObject go = new GameObject("Localization");
		go.SetActive(false);
		LocalizationScript script = go.AddComponent<LocalizationScript>();
		script.xmlDoc = (TextAsset)Resources.Load("Strings", typeof(TextAsset));
		return script;
	}

	/// <summary>The strings loaded in French, as a French device starts.</summary>
	internal static void French()
	{
		EngineHost.SystemLanguage = SystemLanguage.French;
		Load().gameObject.SetActive(true);
	}

	[Fact]
	public void SystemLanguageTextReachesTheTextsAndSwitchingChangesIt()
	{
		EngineHost.SystemLanguage = SystemLanguage.French;
		LocalizationScript script = Load();
		script.gameObject.SetActive(true);
		Text text = new GameObject("Label", typeof(RectTransform)).AddComponent<Text>();
		// The label stays inactive while its key is set, so the lookup on enable sees the key.
		text.gameObject.SetActive(false);
		text.gameObject.AddComponent<LocalizedText>().key = "NoInternet";
		text.gameObject.SetActive(true);
		Assert.Equal("fr", TextLocalization.currentLanguage);
		Assert.Equal(LocalizationScript.allStrings["NoInternet"], text.text);
		Assert.NotEqual("", text.text);
		string french = text.text;

		script.switchLanguage(Languages.en);
		// Toggling re-enables the label, and enabling is when it reads its string again.
		text.gameObject.SetActive(false);
		text.gameObject.SetActive(true);
		Assert.NotEqual(french, text.text);
		// After the switch to English, the localised name of a key carries the language tag as a
		// suffix.
		Assert.Equal("NoInternet_en", TextLocalization.GetLocalisedName("NoInternet"));
	}

	[Theory]
	[InlineData("fr", Languages.en, SystemLanguage.English, "fr")]
	[InlineData(null, Languages.en, SystemLanguage.French, "en")]
	[InlineData("zh_Hans", null, SystemLanguage.French, "zh-Hans")]
	[InlineData(null, Languages.pt_BR, SystemLanguage.French, "pt-BR")]
	[InlineData(null, null, SystemLanguage.Chinese, "zh-Hans")]
	[InlineData(null, null, SystemLanguage.Portuguese, "pt-BR")]
	[InlineData(null, null, SystemLanguage.Dutch, "en")]
	public void SavedLanguageWinsOverDesignerOverSystem(string saved, Languages? designer, SystemLanguage system, string tag)
	{
		// The rows trace the order. A saved French choice beats an English designer override, and
		// a designer English beats a French device. A Chinese device maps to zh-Hans and a
		// Portuguese one to pt-BR. A Dutch device falls back to en and logs an error.
		if (saved != null) PlayerPrefs.SetString("TextLocalization", saved);
		EngineHost.SystemLanguage = system;
		LocalizationScript script = Load();
		// In rows without a designer language the flag is off, so the fr value written next has no
		// effect; the Chinese row still ends in zh-Hans.
		script.overrideLanguage = designer != null;
		script.language = designer ?? Languages.fr;
		script.gameObject.SetActive(true);
		Assert.Equal(tag, TextLocalization.currentLanguage);
		Assert.Equal(tag == "fr" ? "Pas de connexion Internet. Connectez-vous et réessayez." : "No internet connection. Please connect and try again.",
			TextLocalization.GetString("NoInternet"));
		Assert.Equal(system == SystemLanguage.Dutch, EngineHost.Errors.Exists(e => e.Contains("Defaulting to English")));
	}

	[Fact]
	public void MissingLanguageFallsBackToEnglishAndUnknownKeysAreEmpty()
	{
		EngineHost.SystemLanguage = SystemLanguage.German;
		Load().gameObject.SetActive(true);
		Assert.Equal("de", TextLocalization.currentLanguage);
		// German is chosen even though some strings lack it. Each such string logs this error and
		// uses the English text.
		Assert.Contains("Error: 'ParentsOnly' doesn't have a 'de' string, falling back to English!", EngineHost.Errors);

		GenericLocalizedText generic = new GameObject("Generic", typeof(RectTransform)).AddComponent<GenericLocalizedText>();
		generic.textComp = generic.gameObject.AddComponent<Text>();
		generic.key = "ParentsOnly";
		Assert.Equal("", generic.textComp.text);
		// The generic text fills in only after a step, not when its key is assigned.
		EngineHost.Step();
		Assert.Equal("Parents only", generic.textComp.text);

		EngineHost.Errors.Clear();
		// An unknown key yields an empty string and exactly one error.
		Assert.Equal("", TextLocalization.GetString("Nope"));
		Assert.Equal(new[] { "Error: There is no 'Nope' key in the XML document." }, EngineHost.Errors);
	}
}
