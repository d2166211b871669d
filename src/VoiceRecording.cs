using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/// <summary> The engine class </summary>
public class VoiceRecordingEngine : MonoBehaviour
{
    /// <summary>
    /// Names carry a leading underscore so they are valid identifiers. Awake strips it and parses
    /// the rest, so _22050 becomes 22050.
    /// </summary>
    public enum Rate { _16000, _22050, _32000, _44100, _48000, _88200, _96000 }
    public Rate rate = Rate._22050;
    public int maxClipLength = 5;
    public float timeout = 10.0f;

    /// <summary> Minimum input level to consider that we are recording a voice, set from minVoiceTreshold</summary>
    public static float minVoiceLevel = 0.08f; 
    /// <summary>
    /// Awake copies this into the static minVoiceLevel, which the UI also reads.
    /// </summary>
    public float minVoiceTreshold = 0.175f; //over this magnitude voice is considered to be recording
    public float minVoiceTresholdDuration = 0.1f; //voice must be recoreded for at least inputs above the treshold
    public float endRecSilenceDuration = 1.5f; //if voice level is silent (below minVoiceTreshold for this duration) and we are recording a voice we end the recording process

    public MyAudioClipEvent onRecordingFinish;
    public UnityEngine.Events.UnityEvent onRecordingFailed;
    public UnityEngine.Events.UnityEvent onTimeOut;
    public UnityEngine.Events.UnityEvent onPermissionNotGranted;

	/// <summary>
	/// Window for the input level: 370 samples is about 17 ms at 22050 Hz.
	/// </summary>
	float[] averagingSamples = new float[370];

	public static float currentInputLevel = 0;

    AudioClip outputClip = null;
    AudioClip recordedClip = null;

    int frequency;

	static bool _isRecordingRecognizedVoice;
	public static bool isRecordingRecognizedVoice
	{
		get {return _isRecordingRecognizedVoice;}
	}

    void Awake()
    {
        string rateString = rate.ToString();
        rateString = rateString.Remove(0, 1);
        frequency = int.Parse(rateString);

        minVoiceLevel = minVoiceTreshold;
    }

	/// <summary>
	/// Starts the voice recording.
	/// </summary>
	public void StartRecording()
	{
		// Without the permission the microphone is never started and only onPermissionNotGranted
		// fires.
		if (!UniAndroidPermission.IsPermitted(AndroidPermission.RECORD_AUDIO))
		{
			onPermissionNotGranted.Invoke();
			return;
		}

        StartCoroutine(VoiceRecording());
	}

	public void StopRecording()
	{
		// A null device means the default microphone. Resetting the statics makes the overlay show
		// the inactive state.
		Microphone.End(null);
		
		//Reset variables
		currentInputLevel = 0;
		_isRecordingRecognizedVoice = false;
	}

    /// <summary>
    /// This function will start the recording of voice.
    /// 1.) Initial buffer recording will be done and we wait for a voice input over the minVoiceTreshold for at least minVoiceTresholdDuration.
    /// The initial buffer long maxClipLength can be shorter than minVoiceTresholdDuration
    /// 2.) When a voice is detected we record until the input is under minVoiceTreshold for endRecSilenceDuration or we cannot record any more into the initial buffer.
    /// (this is because when actually recognizing the utterance later we must remove the end silence where a recognizable utterance is, 
    /// not where the file ends, see ProcessRecordedClip() for more detail)
    /// </summary>
    /// <returns></returns>
    IEnumerator VoiceRecording()
    {
        // Looping buffer of maxClipLength seconds: 5 s at 22050 Hz is 110250 samples, and the
        // write position wraps back to 0.
        recordedClip = Microphone.Start(null, true, maxClipLength, frequency);
        _isRecordingRecognizedVoice = false;

        if (recordedClip == null)
        {
            Debug.LogError("Microphone failed to start!!!");
            onRecordingFailed.Invoke();
            yield break;
        }
        
        int voiceStartPos = -1;
        float silenceDuration = 0;
        float voiceOverTresholdDuration = 0;

        float timeOutTimer = 0;
        bool timeOutReached = false;
        bool permissionCheckTimeOutReached = false;
        float inputLevelSum = 0;
        float permissionCheckTimeOut = 1.5f;

        // Phase 1: the level must stay above minVoiceLevel for minVoiceTresholdDuration in a row.
        // Any quieter frame resets the count.
        while (Microphone.IsRecording(null) && voiceOverTresholdDuration < minVoiceTresholdDuration)
        {
            currentInputLevel = GetCurrentInputLevel();

            inputLevelSum += currentInputLevel;

            if (currentInputLevel > minVoiceLevel)
            {
                voiceOverTresholdDuration += Time.deltaTime;
            } else
            {
                voiceOverTresholdDuration = 0;
            }

            // The timeout fires its event once. The loop keeps waiting until voice is found or the
            // microphone stops.
            if (!timeOutReached)
            {
                timeOutTimer += Time.deltaTime;
                if (timeOutTimer >= timeout)
                {
                    timeOutReached = true;
                    onTimeOut.Invoke();
                    Debug.LogError("Time out reached!!!");
                }

                // After 1.5 s, an almost zero summed level is taken as missing permission. This
                // check fires once.
                if (!permissionCheckTimeOutReached && timeOutTimer >= permissionCheckTimeOut)
                {
                    permissionCheckTimeOutReached = true;
                    if (inputLevelSum < 0.0001f)
                    {
                        onPermissionNotGranted.Invoke();
                        Debug.LogError("Permission not granted!!!");
                    }
                }
            }

            yield return null;
        }

        if (voiceOverTresholdDuration >= minVoiceTresholdDuration)
        {
            // Back up by the time spent above the threshold, to where the voice first crossed it:
            // 0.1 s at 22050 Hz is 2205 samples. A negative result wraps to the looping buffer's
            // end in ProcessRecordedClip.
            voiceStartPos = Microphone.GetPosition(null);
            voiceStartPos -= Mathf.RoundToInt(voiceOverTresholdDuration * frequency);
        }
        else
        {
            Debug.LogError("Microphone failed to record!!!");
            onRecordingFailed.Invoke();
            yield break;
        }

        float recordingDuration = 0;
        _isRecordingRecognizedVoice = true;
        // Phase 2: silence means below half of minVoiceLevel, so a quieter tail still counts as
        // voice. Recording stops 0.05 s short of the buffer length.
        while (Microphone.IsRecording(null) && silenceDuration < endRecSilenceDuration && recordingDuration < maxClipLength - .05f)
        {
			currentInputLevel = GetCurrentInputLevel();

            if (currentInputLevel < minVoiceLevel * .5f)
            {
                silenceDuration += Time.deltaTime;
            }
            else
            {
                silenceDuration = 0;
            }

            recordingDuration += Time.deltaTime;

            yield return null;
        }
        _isRecordingRecognizedVoice = false;

        // The microphone stopping on its own is treated as a failure, and no clip is produced.
        if (!Microphone.IsRecording(null))
        {
            Debug.LogError("Microphone failed to record!!!");
            onRecordingFailed.Invoke();
            yield break;
        }

        //Silence where we stop recording does not have to be exactly correct
        //if we know the sounds end before silence, we can start taking samples from small portion of silence before the sound begin
        //this solves another bug, where we can remove a small part of the sound itself
        outputClip = ProcessRecordedClip(voiceStartPos - Mathf.RoundToInt(.05f * frequency), recordingDuration);
        // Listeners get the clip before StopRecording resets the microphone and the statics.
        onRecordingFinish.Invoke(outputClip);

        StopRecording();
    }

    /// <summary>
    /// Removes unneseccary fragments of the recorded clips.
    /// Removes the initial silence and half of the end silence from the recorded data.
    /// </summary>
    AudioClip ProcessRecordedClip(int voiceStartPos, float recordingDuration)
    {
        // Keeps recordingDuration minus half the end silence: 2.0 s with 1.5 s silence keeps 1.25
        // s, or 27562 samples at 22050 Hz.
        if (voiceStartPos < 0)
            voiceStartPos += recordedClip.samples;

        int remainingSampleCount = Mathf.RoundToInt(recordedClip.frequency * (recordingDuration - (endRecSilenceDuration * .5f)));
        
        float[] samples = new float[remainingSampleCount];
        recordedClip.GetData(samples, voiceStartPos);

        outputClip = AudioClip.Create("Recording",
                                      samples.Length,
                                      recordedClip.channels,
                                      recordedClip.frequency, false);
        outputClip.SetData(samples, 0);

        return outputClip;
    }

    /// <summary>
    /// Gets the amplitude of the sound samples which will corespond to the volume of sound loud
    /// </summary>
    /// <returns></returns>
    float GetCurrentInputLevel()
    {
        //We take out part from the current sound position in the buffer, the buffer is "big enough" that we will not hit negative or overextend array sizes
        //this only works if averagingSamples.Length < outputAudioClip.length and microphone buffer size has same characteristics
        //we technically get a moving window of averagingSamples.Length size
        int position = Microphone.GetPosition(null) - averagingSamples.Length; 

        //this is needed if input clip is shorter than averagingSamples.Lenght
        while (position < 0)
            position += recordedClip.samples;

        recordedClip.GetData(averagingSamples, position);

        float averageSample = 0f;
        // Mean absolute sample value over the window.
        for (int i = 0; i < averagingSamples.Length; i++)
        {
            averageSample += Mathf.Abs(averagingSamples[i]);
        }
        return averageSample / averagingSamples.Length;
    }

    /// <summary>
    /// Plots the mean level of each 500-sample window, 0.2 units apart with y scaled by 10, then
    /// pauses the editor.
    /// </summary>
    void DebugVisualizeClipSamples(float[] samples)
    {
        int windowLength = 500;

        float accumulatedSampleLevel = 0;
        Vector3 prevPoint = Vector3.zero;

        int pointIndex = 0;
        for (int i = 0; i < samples.Length; i += windowLength)
        {
            int toSample = Mathf.Min(i + windowLength, samples.Length);
            float sampleLevel = 0;
            for (int j = i; j < toSample; j++)
            {
                sampleLevel += Mathf.Abs(samples[j]);
            }
            sampleLevel /= toSample - i;

            Vector3 point = new Vector3(pointIndex * .2f, sampleLevel * 10f, 0);

            Debug.DrawLine(prevPoint, point, Color.red);

            prevPoint = point;
            accumulatedSampleLevel = sampleLevel;
            pointIndex += 1;
        }
        Debug.Break();
    }
}

[Serializable]
public class MyAudioClipEvent : UnityEvent<AudioClip>
{
}
