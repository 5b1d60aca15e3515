using UnityEngine;

/// <summary>
/// On a phone, hides the PC-only objects and shows the mobile-only ones when the scene starts; null
/// entries in either array are skipped.
/// </summary>
public class PlatformHandler : MonoBehaviour
{
    public GameObject[] m_PCGameObjects;

    public GameObject[] m_MobileGameObjects;

    private void Start()
    {
        if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
        {
            // Disabling runs before enabling, so an object listed in both arrays ends up active.
            DisableGameObjects(m_PCGameObjects);
            EnableGameObjects(m_MobileGameObjects);
        }
    }

    private void DisableGameObjects(GameObject[] p_Objects)
    {
        foreach (GameObject obj in p_Objects)
        {
            if(obj != null)
            {
                obj.SetActive(false);
            }
        }
    }

    private void EnableGameObjects(GameObject[] p_Objects)
    {
        foreach (GameObject obj in p_Objects)
        {
            if (obj != null)
            {
                obj.SetActive(true);
            }
        }
    }
}
