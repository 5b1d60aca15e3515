/*
 * Fills one row of the friend-room list from a room and the friend who owns it, showing the name,
 * the open or closed state and the player count, and wires the join button to
 * CustomGameJoinHandler. The row subscribes to the friend's profile-picture event so a picture
 * that arrives later still appears, and it unsubscribes on re-initialize and on destroy.
 */
using TMPro;
using UnityEngine;

public class CustomGameJoinFacebookFriend : MonoBehaviour
{

    public BoxCollider2D m_ColliderWrapper;
    public TextMeshPro m_NameTextRenderer;
    public TextMeshPro m_StatusTextRenderer;
    public SpriteRenderer m_ProfilePictureRenderer;
    public Button m_JoinButton;

    private FacebookFriend m_Owner;
    private RoomInfo m_Room;

    public void Initialize(RoomInfo p_Room, FacebookFriend p_Friend)
    {
        // The list refreshes every second: the row leaves its earlier friend's callback before it
        // takes the new one's, so the callbacks do not pile up.
        if (m_Owner != null)
        {
            m_Owner.OnProfilePictureRetrieved -= SetProfilePicture;
        }
        m_Owner = p_Friend;
        m_Room = p_Room;
        m_NameTextRenderer.text = m_Owner.FirstName;
        // For an open room with 3 of 8 players this reads "[OPEN] 3/8 players" with the tag in
        // green.
        m_StatusTextRenderer.text = (m_Room.open ? "<color=green>[OPEN]</color>" : "<color=red>[CLOSED]</color>") + " " + m_Room.playerCount + "/" + m_Room.maxPlayers + " players";
        SetProfilePicture();
        p_Friend.OnProfilePictureRetrieved += SetProfilePicture;
        // The button is hidden rather than disabled when the room is closed or full.
        m_JoinButton.SetActive(CustomGameJoinHandler.Instance.CanJoinRoom(m_Room));
        m_JoinButton.clickedDelegate = delegate (Button b)
        {
            CustomGameJoinHandler.Instance.JoinRoom(m_Room);
        };
    }

    private void OnDestroy()
    {
        if (m_Owner != null)
        {
            m_Owner.OnProfilePictureRetrieved -= SetProfilePicture;
        }
    }

    public float GetHeight()
    {
        // World-space height of the row's collider bounds.
        return m_ColliderWrapper.bounds.size.y;
    }

    private void SetProfilePicture()
    {
        // Keeps the current sprite until the friend's picture has loaded.
        if (m_Owner.ProfilePictureSprite != null)
        {
            m_ProfilePictureRenderer.sprite = m_Owner.ProfilePictureSprite;
        }
    }

}
