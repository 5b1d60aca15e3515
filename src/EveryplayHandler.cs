/*
 * Wraps the Everyplay recording SDK for the scene. Awake initializes the SDK, creates a thumbnail
 * texture the size of the menu's thumbnail sprite, and subscribes to the SDK events; OnDestroy
 * removes those subscriptions. The event handlers set private flags (recording, paused, finished,
 * shared, camera permission, ready received) and push visual state to EveryplayOverlayHandler and
 * EveryplayMenuHandler. The public methods called by the UI branch on m_PermissionState: in
 * Granted they call the SDK, in Debug they only change overlay or button visuals, and in Denied
 * the recording controls do nothing. Results of SDK calls come back later through the handlers;
 * for example, StartRecording shows Loading and RecordingStarted then shows Recording.
 */
using System.Collections;
using UnityEngine;

public class EveryplayHandler : MonoBehaviour
{
    /// <summary>
    /// Chooses how the public methods behave. Granted calls into the SDK, Debug only updates
    /// visuals without recording, and Denied makes the recording controls do nothing.
    /// </summary>
    private enum PermissionState
    {
        Granted,
        Denied,

        Debug
    }

    private static EveryplayHandler m_Instance;

    /// <summary>
    /// Found with FindObjectOfType on first access and then cached. While no handler exists in the
    /// scene it returns null and searches again on each access.
    /// </summary>
    public static EveryplayHandler Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = GameObject.FindObjectOfType<EveryplayHandler>();
            }

            return m_Instance;
        }
    }
    public GameObject m_EveryplayMenu;
    public GameObject m_EveryplayOverlay;

    /// <summary>
    /// Starts as Granted, the enum's zero value, even before Start runs.
    /// </summary>
    private PermissionState m_PermissionState;

    private bool m_IsRecording;
    private bool m_IsRecordingPaused;
    /// <summary>
    /// Set by RecordingStopped and cleared by RecordingStarted. Together with m_IsRecording it
    /// decides whether ShowVideo and ShareVideo act at once, ask to stop first, or do nothing.
    /// </summary>
    private bool m_IsRecordingFinished;
    /// <summary>
    /// Set when an upload starts and cleared by each new recording; CanShare reads it.
    /// </summary>
    private bool m_HasShared;
    private bool m_CamPermissionGranted;
    private bool m_HasRecievedReadyForRecording;

    /// <summary>
    /// The SDK writes the thumbnails it takes into this texture.
    /// </summary>
    private Texture2D m_ThumbnailTexture;


    #region Unity

    private void Awake()
    {
        // The SDK is initialized before the thumbnail target and the event subscriptions are set.
        Everyplay.Initialize();

        // EveryplayMenuHandler.Instance must already exist with a thumbnail sprite assigned. For a
        // sprite 1.28 by 0.72 units at 100 pixels per unit, the texture is 128 by 72.
        Vector2 m_ThumbSpriteSize = EveryplayMenuHandler.Instance.GetThumbsSpriteSize();
        m_ThumbnailTexture = new Texture2D((int)m_ThumbSpriteSize.x, (int)m_ThumbSpriteSize.y, TextureFormat.RGBA32, false);
        // Clamp makes samples outside the 0 to 1 range repeat the edge pixels instead of wrapping
        // around.
        m_ThumbnailTexture.wrapMode = TextureWrapMode.Clamp;
        Everyplay.SetThumbnailTargetTexture(m_ThumbnailTexture);

        // Each of these subscriptions is removed again in OnDestroy.
        Everyplay.RecordingStarted += RecordingStarted;
        Everyplay.RecordingStopped += RecordingStopped;
        Everyplay.FaceCamRecordingPermission += FaceCamRecordingPermission;
        Everyplay.FaceCamSessionStarted += FaceCamSessionStarted;
        Everyplay.FaceCamSessionStopped += FaceCamSessionStopped;
        Everyplay.ThumbnailTextureReady += ThumbnailTextureReady;
        Everyplay.UploadDidStart += UploadDidStart;
        Everyplay.UploadDidComplete += UploadDidComplete;
        Everyplay.ReadyForRecording += ReadyForRecording;
    }

    private void Start()
    {
        m_PermissionState = PermissionState.Granted;
    }

    private void OnDestroy()
    {
        Everyplay.RecordingStarted -= RecordingStarted;
        Everyplay.RecordingStopped -= RecordingStopped;
        Everyplay.FaceCamRecordingPermission -= FaceCamRecordingPermission;
        Everyplay.FaceCamSessionStarted -= FaceCamSessionStarted;
        Everyplay.FaceCamSessionStopped -= FaceCamSessionStopped;
        Everyplay.ThumbnailTextureReady -= ThumbnailTextureReady;
        Everyplay.UploadDidStart -= UploadDidStart;
        Everyplay.UploadDidComplete -= UploadDidComplete;
        Everyplay.ReadyForRecording -= ReadyForRecording;
    }

    #endregion Unity

    #region EveryplayEvents

    private void RecordingStarted()
    {
        // Resets the flags for the new recording. Because m_HasShared is cleared, CanShare becomes
        // true again once this recording stops.
        m_IsRecordingFinished = false;

        m_IsRecording = true;
        m_IsRecordingPaused = false;

        m_HasShared = false;

        EveryplayOverlayHandler.Instance.SetState(EveryplayOverlayHandler.State.Recording);

        // The thumbnail is requested one second after recording starts; the image arrives later
        // through ThumbnailTextureReady. Unity stops the coroutine if this object is destroyed
        // first.
        StartCoroutine(TakeThumbnail());

        Everyplay.SetMetadata("gamename", "Hunt for Props");
    }

    private IEnumerator TakeThumbnail()
    {
        yield return new WaitForSeconds(1f);
        Everyplay.TakeThumbnail();
    }

    private void RecordingStopped()
    {
        // Marks the recording finished, so ShowVideo and ShareVideo now play or share it directly.
        m_IsRecordingFinished = true;

        m_IsRecording = false;
        EveryplayOverlayHandler.Instance.SetState(EveryplayOverlayHandler.State.Idle);
    }

    private void FaceCamRecordingPermission(bool granted)
    {
        m_CamPermissionGranted = granted;
        // Re-enters ToggleFaceCamera on a grant, so it starts the session the user asked for; a
        // denial leaves the button inactive instead of asking again.
        if (granted)
        {
            ToggleFaceCamera();
        }
        else
        {
            EveryplayMenuHandler.Instance.SetFaceCameraButtonInactive();
        }
    }

    private void FaceCamSessionStarted()
    {
        EveryplayMenuHandler.Instance.SetFaceCameraButtonActive();
    }

    private void FaceCamSessionStopped()
    {
        EveryplayMenuHandler.Instance.SetFaceCameraButtonInactive();
    }

    /// <summary>
    /// Cuts a sprite from the texture's origin, using the same pixel size the target texture got in
    /// Awake, with a centred pivot. It then hands the sprite to the menu for display.
    /// </summary>
    private void ThumbnailTextureReady(Texture2D texture, bool portrait)
    {
        Vector2 m_SpriteSize = EveryplayMenuHandler.Instance.GetThumbsSpriteSize();
        Sprite m_Sprite = Sprite.Create(texture, new Rect(0, 0, (int)m_SpriteSize.x, (int)m_SpriteSize.y), new Vector2(0.5f, 0.5f));

        EveryplayMenuHandler.Instance.UpdateThumbnail(m_Sprite);
    }

    /// <summary>
    /// The overlay stays on Loading until UploadDidComplete sets Idle. Marking the recording as
    /// shared makes CanShare false until the next recording. The upload id is not used.
    /// </summary>
    private void UploadDidStart(int id)
    {
        EveryplayOverlayHandler.Instance.SetState(EveryplayOverlayHandler.State.Loading);
        m_HasShared = true;
    }

    private void UploadDidComplete(int id)
    {
        EveryplayOverlayHandler.Instance.SetState(EveryplayOverlayHandler.State.Idle);
    }

    private void ReadyForRecording(bool isSupported)
    {
        // Once this flag is set, EveryplayMenuHandler.Open stops returning early.
        m_HasRecievedReadyForRecording = true;

        // MenuHandler wins if both menus exist. If neither exists, only the flag records that the
        // event arrived.
        if( MenuHandler.Instance != null )
        {
            MenuHandler.Instance.EnableRecordingButton(isSupported);
        }
        else if( GUIGameHandler.Instance != null )
        {
            GUIGameHandler.Instance.EnableRecordingButton(isSupported);
        }
    }

    #endregion EveryplayEvents

    #region Public Methods 
    /// <summary>
    /// Loading is shown first. A paused recording is resumed and shown as Recording at once. A
    /// fresh start waits for RecordingStarted to switch the overlay. In Debug the overlay jumps
    /// straight to Recording.
    /// </summary>
    public void StartRecording()
    {
        if (m_PermissionState != PermissionState.Denied)
        {
            EveryplayOverlayHandler.Instance.SetState(EveryplayOverlayHandler.State.Loading);

            if (m_PermissionState == PermissionState.Granted)
            {
                if (m_IsRecordingPaused)
                {
                    m_IsRecordingPaused = false;
                    Everyplay.ResumeRecording();
                    EveryplayOverlayHandler.Instance.SetState(EveryplayOverlayHandler.State.Recording);
                }
                else
                {
                    Everyplay.StartRecording();
                }
            }
            else if (m_PermissionState == PermissionState.Debug)
            {
                EveryplayOverlayHandler.Instance.SetState(EveryplayOverlayHandler.State.Recording);
            }
        }
    }

    /// <summary>
    /// The overlay switches to Paused without waiting for an SDK event. Only Granted sets the pause
    /// flag that makes the next StartRecording resume instead of start.
    /// </summary>
    public void PauseRecording()
    {
        if (m_PermissionState != PermissionState.Denied)
        {
            if (m_PermissionState == PermissionState.Granted)
            {
                m_IsRecordingPaused = true;
                Everyplay.PauseRecording();
            }

            EveryplayOverlayHandler.Instance.SetState(EveryplayOverlayHandler.State.Paused);
        }
    }

    /// <summary>
    /// In Granted the overlay stays on Loading until RecordingStopped sets Idle. In Debug it
    /// returns to Idle immediately.
    /// </summary>
    public void StopRecording()
    {
        if (m_PermissionState != PermissionState.Denied)
        {
            EveryplayOverlayHandler.Instance.SetState(EveryplayOverlayHandler.State.Loading);

            if (m_PermissionState == PermissionState.Granted)
            {
                Everyplay.StopRecording();
            }
            else if (m_PermissionState == PermissionState.Debug)
            {
                EveryplayOverlayHandler.Instance.SetState(EveryplayOverlayHandler.State.Idle);
            }
        }
    }

    public void ShowVideo()
    {
        if (m_PermissionState == PermissionState.Granted)
        {
            // A finished recording plays at once; one still running first asks for confirmation
            // and on OK is stopped, then played.
            if (m_IsRecordingFinished)
            {
                Everyplay.PlayLastRecording();
            }
            else if (m_IsRecording)
            {
                // Both calls run one after the other inside the OK callback. If the user cancels,
                // nothing happens.
                AskStopRecording(() =>
                {
                    StopRecording();
                    Everyplay.PlayLastRecording();
                });                
            }
        }
    }

    /// <summary>
    /// Follows the same rules as ShowVideo, but opens the sharing modal instead of playing the
    /// recording.
    /// </summary>
    public void ShareVideo()
    {
        if (m_PermissionState == PermissionState.Granted)
        {
            if (m_IsRecordingFinished)
            {
                Everyplay.ShowSharingModal();
            }
            else if (m_IsRecording)
            {
                AskStopRecording(() =>
                {
                    StopRecording();
                    Everyplay.ShowSharingModal();
                });
            }
        }
    }

    /// <summary>
    /// Opens the SDK's own interface regardless of the permission state.
    /// </summary>
    public void OpenEverplay()
    {
        Everyplay.Show();
    }

    public void ToggleFaceCamera()
    {
        // The button shows the loading spinner first. The session events or the permission
        // callback set its final look, and in Debug it is set active directly.
        EveryplayMenuHandler.Instance.SetFaceCameraButtonLoading();

        if (m_PermissionState == PermissionState.Granted)
        {
            if (m_CamPermissionGranted)
            {
                if (!Everyplay.FaceCamIsSessionRunning())
                {
                    Everyplay.FaceCamStartSession();
                }
                else
                {
                    Everyplay.FaceCamStopSession();
                }               
            }
            else
            {
                // The answer arrives in FaceCamRecordingPermission, which calls this method again
                // after a grant.
                Everyplay.FaceCamRequestRecordingPermission();
            }
        }
        else if(m_PermissionState == PermissionState.Debug)
        {
            EveryplayMenuHandler.Instance.SetFaceCameraButtonActive();
        }
    }

    /// <summary>
    /// Does not check the permission state; it stops the session only when one is running.
    /// </summary>
    public void CloseFaceCamera()
    {
        if (Everyplay.FaceCamIsSessionRunning())
        {
            Everyplay.FaceCamStopSession();
        }
    }

    #endregion Public Methods

    #region Getter/Setter

    public bool HasCamPermission()
    {
        return m_CamPermissionGranted;
    }

    public bool HasFinishedRecording()
    {
        return m_IsRecordingFinished;
    }

    public bool IsRecording()
    {
        return m_IsRecording;
    }

    /// <summary>
    /// True only after a recording has stopped and before any upload of it has started.
    /// </summary>
    public bool CanShare()
    {
        return m_IsRecordingFinished && !m_HasShared;
    }

    /// <summary>
    /// OK runs the callback, if there is one, and then closes the alert; Cancel only closes it.
    /// Assigning the delegates with = replaces whatever either button did before.
    /// </summary>
    public void AskStopRecording(System.Action p_Callback)
    {
        AlertHandler.Instance.Open("Do you want to stop recording?", "OK", "Cancel");
        AlertHandler.Instance.m_GreenButton.clickedDelegate = (b) => { if (p_Callback != null) p_Callback(); AlertHandler.Instance.Close(); };
        AlertHandler.Instance.m_GreyButton.clickedDelegate = (b) => { AlertHandler.Instance.Close(); };
    }

    public bool ReadyForRecordingRecieved()
    {
        return m_HasRecievedReadyForRecording;
    }
    #endregion Getter/Setter
}
