/*
 * Finds the scene's handler on first use, caches it and hands out its button, or null when no
 * handler exists.
 */
using UnityEngine;

public class ActionButtonHandler : MonoBehaviour {
    private static ActionButtonHandler m_Instance;

    public ActionButton m_ActionButton;

    public static ActionButton Instance {
        get {
            if(m_Instance == null)
                m_Instance = FindObjectOfType<ActionButtonHandler>();

            return m_Instance != null ? m_Instance.m_ActionButton : null;
        }
    }
}
