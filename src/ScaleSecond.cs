/*
 * Applies the global Scale.RATIO to this object's x and y, keeping z, relative to the scale
 * captured in Awake. If Scale already reports scaled, it rescales at once, and it subscribes to
 * Scale's delegate for later rescales, unsubscribing on destroy. Its own scaledDelegate passes
 * each rescale on to listeners.
 */
using UnityEngine;

public class ScaleSecond : MonoBehaviour
{
    public delegate void OnScaled();
    static ScaleSecond m_Instance;
    public OnScaled scaledDelegate;
    bool m_Scaled = false;
    Vector3    m_OriginalScale;

    void Awake()
    {
        m_OriginalScale = transform.localScale;
        if(Scale.Instance.IsScaled())
        {
            ReScale();
        }
        Scale.Instance.scaledDelegate += ReScale;
    }

    void OnDestroy()
    {
        if(Scale.Instance != null)
        {
            Scale.Instance.scaledDelegate -= ReScale;
        }
    }

    void ReScale()
    {
        // The ratio multiplies the stored original scale, not the current one, so repeated calls
        // do not compound.
        transform.localScale = new Vector3(m_OriginalScale.x * Scale.RATIO, m_OriginalScale.y * Scale.RATIO, m_OriginalScale.z);
        m_Scaled = true;
        if(scaledDelegate != null)
        {
            scaledDelegate();
        }
    }

    public static ScaleSecond Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<ScaleSecond>();
            }
            return m_Instance;
        }
    }

    public bool IsScaled()
    {
        return m_Scaled;
    }
}
