/*
 * Measures frame rate by counting Update calls and, once per second, publishing that count and
 * starting again from zero. GetFPS returns -1 until the first second has passed, and Instance
 * locates the component in the scene on first use.
 */
using UnityEngine;

public class FPSHandler : MonoBehaviour
{
    #region Singleton Properties
    private static FPSHandler m_Instance;
    #endregion

    #region Private Properties
    private int m_CurrentFPS;
    private int m_LastFPS;
    #endregion

    #region Public Properties
    public static FPSHandler Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = GameObject.FindObjectOfType<FPSHandler>();
            }
            return m_Instance;
        }
    }
    #endregion

    #region MonoBehaviour Functions
    public void Start()
    {
        m_LastFPS = -1;

        // Reset is called by name, so renaming it stops the once-per-second refresh.
        InvokeRepeating("Reset", 1.0f, 1.0f);
    }

    public void Update()
    {
        m_CurrentFPS++;
    }
    #endregion

    #region Private Functions
    private void Reset()
    {
        m_LastFPS = m_CurrentFPS;
        m_CurrentFPS = 0;
    }
    #endregion

    #region Public Functions
    public int GetFPS()
    {
        return m_LastFPS;
    }
    #endregion
}
