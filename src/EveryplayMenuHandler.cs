/*
 * Drives the recording menu panel. Awake connects its buttons to EveryplayHandler. Open shows the
 * panel only after the SDK has reported readiness, recording is supported, and PermissionsHandler
 * grants the recording permissions. EveryplayHandler's callbacks switch the face camera button
 * between loading, active and inactive looks. The controls button toggles the recording overlay,
 * and turning it off also stops any recording and face camera session. The thumbnail renderer both
 * displays thumbnails and, through GetThumbsSpriteSize, sets the size of the texture
 * EveryplayHandler allocates in Awake.
 */
using UnityEngine;

public class EveryplayMenuHandler : MonoBehaviour
{
    private static EveryplayMenuHandler m_Instance;

    public static EveryplayMenuHandler Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = GameObject.FindObjectOfType<EveryplayMenuHandler>();
            }

            return m_Instance;
        }
    }

    public GameObject m_Holder;
    public Button m_CloseButton;
    public Button m_ControlsButton;
    public Button m_FaceCameraButton;
    public Button m_EveryplayButton;

    public SpriteRenderer m_ThumbRenderer;

    public Sprite m_FaceCameraButtonActiveSprite;
    public Sprite m_FaceCameraButtonLoadingSprite;
    public Sprite m_FaceCameraButtonInactiveSprite;

    private bool m_ControlsToggled;
    private Sprite m_DefaultThumbSprite;

    private void Awake()
    {
        m_CloseButton.clickedDelegate = (b) => { Close(); };
        // Unlike the other buttons, this one uses +=, so any handler already on the controls
        // button is kept.
        m_ControlsButton.clickedDelegate += (b) => { ToggleControls(); };
        m_FaceCameraButton.clickedDelegate = (b) => { EveryplayHandler.Instance.ToggleFaceCamera(); };
        m_EveryplayButton.clickedDelegate = (b) => {
            // When a recording exists or is running, ShowVideo is used, and it asks to stop a
            // running recording first; otherwise the SDK's own interface opens.
            if( EveryplayHandler.Instance.HasFinishedRecording() || EveryplayHandler.Instance.IsRecording())
            {
                EveryplayHandler.Instance.ShowVideo();
            }
            else
            {
                EveryplayHandler.Instance.OpenEverplay();
            }
        };
    }

    void Start ()
    {
        // Kept so that ResetThumbnail can restore the sprite after thumbnails have replaced it.
        m_DefaultThumbSprite = m_ThumbRenderer.sprite;
    }

    /// <summary>
    /// Each of the first two checks returns silently and shows nothing. The panel opens only from
    /// the permission callback.
    /// </summary>
    public void Open()
    {
        if( ! EveryplayHandler.Instance.ReadyForRecordingRecieved() )
        {
            return;
        }

        if ( ! Everyplay.IsRecordingSupported() || ! Everyplay.IsSupported() )
        {
            return;
        }

        PermissionsHandler.Instance.RequestPermissions(DefaultSettings.RecordingPermissions, (granted) => {
            if (granted)
            {
                DoOpen();
            }
            else
            {
                AlertHandler.Instance.Open("You need to accept the permissions to record", "OK");
                AlertHandler.Instance.m_GreenButton.clickedDelegate = AlertHandler.Instance.ButtonClose;
            }
        });
    }

    private void DoOpen()
    {
        m_Holder.SetActive(true);
    }

    public void Close()
    {
        m_Holder.SetActive(false);
    }

    #region FaceCamera
    public void SetFaceCameraButtonActive()
    {
        m_FaceCameraButton.SetActive(true);
        m_FaceCameraButton.SetSprite(m_FaceCameraButtonActiveSprite);
        m_FaceCameraButton.GetComponent<Rotator>().StopRotate(true);
    }

    /// <summary>
    /// While loading, the button is set inactive and its rotator spins. Both the active and
    /// inactive states set it active again and stop the rotation.
    /// </summary>
    public void SetFaceCameraButtonLoading()
    {
        m_FaceCameraButton.SetActive(false); 
        m_FaceCameraButton.SetSprite(m_FaceCameraButtonLoadingSprite);
        m_FaceCameraButton.GetComponent<Rotator>().StartRotate();
    }

    public void SetFaceCameraButtonInactive()
    {
        m_FaceCameraButton.SetActive(true);
        m_FaceCameraButton.SetSprite(m_FaceCameraButtonInactiveSprite);
        m_FaceCameraButton.GetComponent<Rotator>().StopRotate(true);
    }
    #endregion

    /// <summary>
    /// Turning the controls off during a recording first asks for confirmation; Cancel leaves the
    /// controls on.
    /// </summary>
    public void ToggleControls()
    {
        if (m_ControlsToggled)
        {
            if (EveryplayHandler.Instance.IsRecording())
            {
                EveryplayHandler.Instance.AskStopRecording(() =>
                {
                    ControlsToggled(false);
                });
            }
            else
            {
                ControlsToggled(false);
            }
        }
        else
        {
            ControlsToggled(true);
        }
    }

    /// <summary>
    /// When switched off, the method closes the overlay, stops a running recording and ends any
    /// face camera session. The controls button reuses the face camera sprites for its own on and
    /// off looks.
    /// </summary>
    private void ControlsToggled(bool p_State)
    {
        m_ControlsToggled = p_State;

        if (!p_State)
        {
            EveryplayOverlayHandler.Instance.Close();
            m_ControlsButton.SetSprite(m_FaceCameraButtonInactiveSprite);

            if (EveryplayHandler.Instance.IsRecording())
            {
                EveryplayHandler.Instance.StopRecording();
            }

            EveryplayHandler.Instance.CloseFaceCamera();
        }
        else
        {
            EveryplayOverlayHandler.Instance.Open();
            m_ControlsButton.SetSprite(m_FaceCameraButtonActiveSprite);
        }
    }

    public void UpdateThumbnail(Sprite p_Sprite)
    {
        m_ThumbRenderer.sprite = p_Sprite;
    }

    /// <summary>
    /// Returns the sprite size in pixels, computed as its world bounds times pixels per unit. For
    /// example, 1.28 by 0.72 units at 100 gives 128 by 72. It reads whatever sprite is currently
    /// set, so it changes after UpdateThumbnail.
    /// </summary>
    public Vector2 GetThumbsSpriteSize()
    {
        return m_ThumbRenderer.sprite.bounds.size * m_ThumbRenderer.sprite.pixelsPerUnit;
    }

    public void ResetThumbnail()
    {
        m_ThumbRenderer.sprite = m_DefaultThumbSprite;
    }
}
