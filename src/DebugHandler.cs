/*
 * Lazily found scene singleton that shows or hides the assigned game holder object through
 * SetForGame.
 */
using UnityEngine;

public class DebugHandler : MonoBehaviour
{
    private static DebugHandler m_Instance;
    public static DebugHandler Instance { get { if (m_Instance == null) { m_Instance = FindObjectOfType<DebugHandler>(); } return m_Instance; } }

    public GameObject m_GameHolder;

    void Awake()
    {

    }
    public void SetForGame(bool p_State)
    {
        m_GameHolder.SetActive(p_State);
    }
}
