/*
 * Spins the object around Z by decreasing its Z angle 100 degrees per second after StartRotate, or
 * from Start when m_InitRotate is set.
 */
using UnityEngine;

public class Rotator : MonoBehaviour
{
    public bool m_InitRotate = false;
    private bool m_IsRotating = false;
    private float m_RotationZ;

    private void Start()
    {
        m_IsRotating = m_InitRotate;
    }

    private void Update()
    {
        if (m_IsRotating)
        {
            m_RotationZ -= 100 * Time.deltaTime;
            // The X and Y tilt is kept as Euler angles; only Z turns.
            transform.rotation = Quaternion.Euler(transform.eulerAngles.x, transform.eulerAngles.y, m_RotationZ);
        }
    }

    public void StartRotate()
    {
        m_IsRotating = true;
    }

    /// <summary>
    /// Clearing m_RotationZ means the next spin restarts from a Z angle of 0, even when the current
    /// rotation was kept.
    /// </summary>
    public void StopRotate(bool p_ResetRot)
    {
        if(p_ResetRot)
            transform.rotation = Quaternion.identity;
            
        m_IsRotating = false;
        m_RotationZ = 0;
    }
}
