/*
 * Scales this object uniformly to fit the GUI camera's visible area against a 17.8 by 10.8 target
 * size and publishes that factor in the static RATIO, which GUIPositioner divides by. Awake
 * records the starting scale and applies the factor once. It then polls every half second,
 * rescales when the screen size changes and fires scaledDelegate after each rescale.
 */
using UnityEngine;

public class Scale : MonoBehaviour
{
    private static Scale m_Instance;
    public OnScaled scaledDelegate;
    private bool m_IsScaled = false;
    private Vector3 m_OriginalScale;
    private int m_LastScreenWidth;
    private int m_LastScreenHeight;

    private Vector2 TARGET_SCREEN_SIZE = new Vector2(17.8f, 10.8f);
    public static float RATIO = 1;

    public static Scale Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<Scale>();
            return m_Instance;
        }
    }

    private void Awake()
    {
        m_OriginalScale = transform.localScale;
        ReScale();

        InvokeRepeating("CheckRescale", 0, 0.5f);
    }

    private void CheckRescale()
    {
        if(m_LastScreenWidth != Screen.width || m_LastScreenHeight != Screen.height)
        {
            ReScale();
        }
    }

    private void ReScale()
    {
        Vector2 diff = GetScreenDifference();
        
        // Takes the smaller ratio so the content fits on both axes: orthographicSize 5 at aspect
        // 16:9 gives 17.78 by 10, ratios 0.999 and 0.926, so the scale is 0.926.
        float scale = (diff.x > diff.y) ? diff.y : diff.x;
        
        transform.localScale = new Vector3(m_OriginalScale.x * scale, m_OriginalScale.y * scale, m_OriginalScale.z);
        RATIO = scale;
        m_IsScaled = true;
        m_LastScreenWidth = Screen.width;
        m_LastScreenHeight = Screen.height;

        if(scaledDelegate != null)
            scaledDelegate();
    }

    private Vector2 GetScreenSize()
    {
        Vector2 ret = new Vector2();
        // Without a GUI camera this returns (0, 0), which makes the scale and RATIO 0.
        if(GUICameraHandler.Instance.CAMERA)
        {
            float height = (GUICameraHandler.Instance.CAMERA.orthographicSize * 2);
            float width = height * GUICameraHandler.Instance.CAMERA.aspect;
            ret = new Vector2(width, height);
        }
        return ret;
    }

    private Vector2 GetScreenDifference()
    {
        Vector2 screenSize = GetScreenSize();
        return new Vector2(screenSize.x / TARGET_SCREEN_SIZE.x, screenSize.y / TARGET_SCREEN_SIZE.y);
    }

    public bool IsScaled()
    {
        return m_IsScaled;
    }

    public delegate void OnScaled();
}
