/*
 * Shows a player's name on a text mesh and switches between the prop and hunter avatar objects;
 * after either setter runs, exactly one of the two is active.
 */
using UnityEngine;

public class EndScreenAvatar : MonoBehaviour
{
    #region Public Properties
    public Transform m_PropAvatar;
    public Transform m_HunterAvatar;

    public TextMesh m_NameText;
    #endregion

    #region Public Functions
    public void SetName(string p_Name)
    {
        m_NameText.text = p_Name;
    }

    public void SetProp()
    {
        m_PropAvatar.gameObject.SetActive(true);
        m_HunterAvatar.gameObject.SetActive(false);
    }

    public void SetHunter()
    {
        m_PropAvatar.gameObject.SetActive(false);
        m_HunterAvatar.gameObject.SetActive(true);
    }
    #endregion
}
