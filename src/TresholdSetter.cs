/*
 * Binds a slider to the static minimum voice level. The slider is loaded from that level on enable
 * and start, and each change writes the level back and shows it with two decimals.
 */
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
        // Rounding first means 0.456 becomes 46 hundredths and shows as "0.46".
        int hundredths = Mathf.RoundToInt(value * 100);

        // Formats to two decimals, e.g. 0.07 gives 7 hundredths, shown as "0.07".
        int units = hundredths / 100;
        int fraction = hundredths - units * 100;
        valueText.text = units + "." + fraction.ToString("00");
    }
}
