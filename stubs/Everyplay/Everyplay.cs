// Stand-in for Everyplay (gameplay video recording and sharing SDK): recording is not supported here, so nothing records,
// no session runs, and a face-cam permission request gets no answer, as on a device the SDK does not support.
using System;

public static class Everyplay
{
    public static event Action<bool> ReadyForRecording;
    public static event Action RecordingStarted;
    public static event Action RecordingStopped;
    public static event Action<bool> FaceCamRecordingPermission;

    public static bool IsRecordingSupported() { return false; }
    public static bool IsRecording() { return false; }
    public static void StartRecording() { }
    public static void StopRecording() { }
    public static void PlayLastRecording() { }
    public static void ShowSharingModal() { }
    public static void SetMetadata(string key, object value) { }
    public static bool FaceCamIsSessionRunning() { return false; }
    public static void FaceCamStartSession() { }
    public static void FaceCamStopSession() { }
    public static void FaceCamRequestRecordingPermission() { }
}
