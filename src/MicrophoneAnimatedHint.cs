/*
 * Pulses a mouth image and two wave images each frame by scaling them uniformly with sine waves of
 * the game clock.
 */
using UnityEngine;

public class MicrophoneAnimatedHint : MonoBehaviour
{
    public RectTransform mouthRect;
    public RectTransform waveRect1;
    public RectTransform waveRect2;

    public float frequency = 10f;
    public float waveOffset = 0.5f;


    #region private members
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Sine is mapped from -1..1 to 0..1, so the mouth scale swings from 0.5 to 0.9.
        mouthRect.localScale = ((Mathf.Sin(Time.time * frequency) + 1f) * 0.5f * 0.4f + 0.5f) * Vector3.one;
        // Waves pulse at twice the mouth's rate, shifted in time by waveOffset; this one scales
        // 0.85 to 1.0.
        waveRect1.localScale = ((Mathf.Sin((Time.time + waveOffset) * frequency * 2) + 1f) * 0.5f * 0.15f + 0.85f) * Vector3.one;
        // Shifted by 1.5 times waveOffset, and scales only 0.9 to 1.0.
        waveRect2.localScale = ((Mathf.Sin((Time.time + waveOffset * 1.5f) * frequency * 2) + 1f) * 0.5f * 0.1f + 0.9f) * Vector3.one;
    }
    #endregion
}
