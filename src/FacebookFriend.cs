/*
 * Holds one friend's id, names and picture URL, plus the downloaded picture sprite. Setting the
 * sprite notifies listeners.
 */
using UnityEngine;

public class FacebookFriend {
    public delegate void OnProfilePictureRetrievedDelegate();

    private string m_ID;
    private string m_FirstName;
    private string m_LastName;
    private string m_ProfilePictureID;
    private Sprite m_ProfilePictureSprite;

    /// <summary>
    /// Assign this before the sprite arrives. It fires synchronously on every set, even when the
    /// sprite is null.
    /// </summary>
    public OnProfilePictureRetrievedDelegate OnProfilePictureRetrieved;

    public string ID {
        set { m_ID = value; }
        get { return m_ID; }
    }

    public string FirstName {
        set { m_FirstName = value; }
        get { return m_FirstName; }
    }

    public string LastName {
        set { m_LastName = value; }
        get { return m_LastName; }
    }

    public string ProfilePictureID {
        set { m_ProfilePictureID = value; }
        get { return m_ProfilePictureID; }
    }

    public Sprite ProfilePictureSprite {
        set { SetProfilePictureSprite(value); }
        get { return m_ProfilePictureSprite; }
    }

    /// <summary>
    /// The field is stored before the callback runs, so listeners can read ProfilePictureSprite
    /// inside it.
    /// </summary>
    private void SetProfilePictureSprite(Sprite p_Sprite) {
        m_ProfilePictureSprite = p_Sprite;

        // Invoke callback
        if(OnProfilePictureRetrieved != null) {
            OnProfilePictureRetrieved();
        }
    }
}
