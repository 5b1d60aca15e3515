using UnityEngine;

/// <summary>
/// Scales its sprite to cover the GUI camera's view; children placed against it wait for
/// onFilledDelegate.
/// </summary>
public class FillScreen : MonoBehaviour
{
    public delegate void OnFilled();
    public OnFilled onFilledDelegate;

    private bool m_Initialized = false;

    private void Start()
    {
        Camera guiCamera = GUICameraHandler.Instance.CAMERA;
        Bounds bounds = GetComponent<Renderer>().bounds;
        float height = guiCamera.orthographicSize * 2.0f;
        Vector3 scale = transform.localScale;
        scale.x *= height * guiCamera.aspect / bounds.size.x;
        scale.y *= height / bounds.size.y;
        transform.localScale = scale;

        m_Initialized = true;
        if (onFilledDelegate != null)
        {
            onFilledDelegate();
        }
    }

    public bool IsInitialized()
    {
        return m_Initialized;
    }
}
