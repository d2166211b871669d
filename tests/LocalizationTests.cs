using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LocalizationTests : EngineTest
{
	static LocalizationScript Load()
	{
		LocalizationScript.Instance = null;
		GameObject go = new GameObject("Localization");
		go.SetActive(false);
		LocalizationScript script = go.AddComponent<LocalizationScript>();
		script.xmlDoc = (TextAsset)Resources.Load("Strings", typeof(TextAsset));
		return script;
	}

	[Fact]
	public void SystemLanguageTextReachesTheTextsAndSwitchingChangesIt()
	{
		EngineHost.SystemLanguage = SystemLanguage.French;
		LocalizationScript script = Load();
		script.gameObject.SetActive(true);
		Text text = new GameObject("Label", typeof(RectTransform)).AddComponent<Text>();
		text.gameObject.SetActive(false);
		text.gameObject.AddComponent<LocalizedText>().key = "NoInternet";
		text.gameObject.SetActive(true);
		Assert.Equal("fr", TextLocalization.currentLanguage);
		Assert.Equal(LocalizationScript.allStrings["NoInternet"], text.text);
		Assert.NotEqual("", text.text);
		string french = text.text;

		script.switchLanguage(Languages.en);
		text.gameObject.SetActive(false);
		text.gameObject.SetActive(true);
		Assert.NotEqual(french, text.text);
		Assert.Equal("NoInternet_en", TextLocalization.GetLocalisedName("NoInternet"));
	}
}
