// Stands in for UniAndroidPermission, the plugin that asks Android for a runtime permission
// (VoiceRecordingEngine.StartRecording checks RECORD_AUDIO with it). A device permission: it is granted
// unless the host refuses it. Host-facing switch: UniAndroidPermission.Refused = true makes every
// permission refused until it is set back to false.
public enum AndroidPermission
{
    RECORD_AUDIO
}

public static class UniAndroidPermission
{
    /// <summary> Host-facing: true while the device refuses permissions. </summary>
    public static bool Refused;

    public static bool IsPermitted(AndroidPermission permission)
    {
        return !Refused;
    }
}
