using UnityEngine;

/// <summary>
/// Controller for the menu/GUI/lobby camera(s)
/// </summary>
public class GUICameraHandler : MonoBehaviour
{
    // Singleton instance.
    private static GUICameraHandler m_Instance;
    /// <summary>
    /// Found lazily and cached; stays null until a camera handler exists in the scene.
    /// </summary>
    public static GUICameraHandler Instance { get { if (m_Instance == null) m_Instance = GameObject.FindObjectOfType<GUICameraHandler>(); return m_Instance; } }


    // Internal camera space
    private Camera _CAMERA;
    // Public accessor for the internal camera
    public Camera CAMERA { get { if (_CAMERA == null) _CAMERA = this.GetComponent<Camera>(); return _CAMERA; } }

    // Layer for rendering object by this camera
    public int m_Layer;

    void Awake()
    {

    }
}
