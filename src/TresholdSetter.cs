using UnityEngine;
using UnityEngine.UI;

public class TresholdSetter : MonoBehaviour {

    public Slider slider;
    public Text valueText;

	private void OnEnable () {
        slider.value = VoiceRecordingEngine.minVoiceLevel;
	}

    // Use this for initialization
    void Start () {
       slider.value = VoiceRecordingEngine.minVoiceLevel;
    }
	
	public void SliderValueChange( float value )
    {
        VoiceRecordingEngine.minVoiceLevel = value;
        int val = Mathf.RoundToInt(value * 100);

        // Formats to two decimals, e.g. 0.07 gives val 7, shown as "0.07".
        int a = val / 100;
        int b = val - a * 100;
        valueText.text = a + "." + b.ToString("00");
    }
}
