/*
 * Invokes the configured UnityEvent each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class MonoCallback : MonoBehaviour
{
    public UnityEvent m_Event;

    void OnEnable()
    {
        m_Event.Invoke();
    }
}
