// Stand-in for the Everyplay SDK (game video recording): this device has no recording support,
// so nothing is recorded or shared and no event is ever raised (the SDK raises them only where it runs).
using UnityEngine;

public static class Everyplay
{
    public delegate void RecordingStartedDelegate();
    public delegate void RecordingStoppedDelegate();
    public delegate void FaceCamRecordingPermissionDelegate(bool granted);
    public delegate void FaceCamSessionStartedDelegate();
    public delegate void FaceCamSessionStoppedDelegate();
    public delegate void ThumbnailTextureReadyDelegate(Texture2D texture, bool portrait);
    public delegate void UploadDidStartDelegate(int videoId);
    public delegate void UploadDidCompleteDelegate(int videoId);
    public delegate void ReadyForRecordingDelegate(bool enabled);

#pragma warning disable 67
    public static event RecordingStartedDelegate RecordingStarted;
    public static event RecordingStoppedDelegate RecordingStopped;
    public static event FaceCamRecordingPermissionDelegate FaceCamRecordingPermission;
    public static event FaceCamSessionStartedDelegate FaceCamSessionStarted;
    public static event FaceCamSessionStoppedDelegate FaceCamSessionStopped;
    public static event ThumbnailTextureReadyDelegate ThumbnailTextureReady;
    public static event UploadDidStartDelegate UploadDidStart;
    public static event UploadDidCompleteDelegate UploadDidComplete;
    public static event ReadyForRecordingDelegate ReadyForRecording;
#pragma warning restore 67

    /// <summary>
    /// Always false here, as are IsRecordingSupported and FaceCamIsSessionRunning, where the SDK
    /// reports the device's real state.
    /// </summary>
    public static bool IsSupported()
    {
        return false;
    }

    public static bool IsRecordingSupported()
    {
        return false;
    }

    public static bool FaceCamIsSessionRunning()
    {
        return false;
    }

    public static void Initialize()
    {
    }

    public static void SetThumbnailTargetTexture(Texture2D texture)
    {
    }

    public static void SetMetadata(string key, string value)
    {
    }

    public static void StartRecording()
    {
    }

    public static void StopRecording()
    {
    }

    public static void PauseRecording()
    {
    }

    public static void ResumeRecording()
    {
    }

    public static void TakeThumbnail()
    {
    }

    public static void PlayLastRecording()
    {
    }

    public static void ShowSharingModal()
    {
    }

    public static void Show()
    {
    }

    public static void FaceCamRequestRecordingPermission()
    {
    }

    public static void FaceCamStartSession()
    {
    }

    public static void FaceCamStopSession()
    {
    }
}
