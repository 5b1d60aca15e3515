/*
 * Builds the rows of the friend-room list. The first room always reuses the scene's m_FirstFriend
 * row. Each further room gets a prefab instance under the holder, anchored to the row before it so
 * the rows form a chain. Only those instances are tracked in m_Friends and destroyed by Reset.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomGameJoinUIHandler : MonoBehaviour
{

    private static CustomGameJoinUIHandler m_Instance;
    public static CustomGameJoinUIHandler Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<CustomGameJoinUIHandler>();
            }
            return m_Instance;
        }
    }

    public Transform m_FriendObjectsHolder;
    public CustomGameJoinFacebookFriend m_FirstFriend;
    public CustomGameJoinFacebookFriend m_FriendObjectPrefab;

    private List<CustomGameJoinFacebookFriend> m_Friends;

    void Start()
    {
        m_Friends = new List<CustomGameJoinFacebookFriend>();
    }

    public void Reset()
    {
        for (int i = 0; i < m_Friends.Count; i++)
        {
            // m_FirstFriend is never in this list, so it survives a Reset and is simply
            // re-initialized.
            Destroy(m_Friends[i].gameObject);
        }
        m_Friends.Clear();
    }

    public void Initialize(List<CustomGameJoinRoomInfo> p_Rooms)
    {
        Reset();

        // p_Rooms must hold at least one entry; CheckForRooms calls this only when the count is
        // above zero.
        InitializeObject(m_FirstFriend, null, p_Rooms[0]);

        for (int i = 1; i < p_Rooms.Count; i++)
        {
            CustomGameJoinFacebookFriend l_Friend = Instantiate(m_FriendObjectPrefab);
            l_Friend.transform.parent = m_FriendObjectsHolder;
            // Each row anchors to the one before it: at index 1 m_Friends is empty, so the parent
            // is m_FirstFriend; at index 2 it is m_Friends[0]; at index 3 it is m_Friends[1].
            InitializeObject(l_Friend, m_Friends.Count > 0 ? m_Friends[i - 2] : m_FirstFriend, p_Rooms[i]);
            m_Friends.Add(l_Friend);
        }
    }

    private void InitializeObject(CustomGameJoinFacebookFriend p_Object, CustomGameJoinFacebookFriend p_Parent, CustomGameJoinRoomInfo p_Data)
    {
        p_Object.Initialize(p_Data.Room , p_Data.Owner);
        if (p_Parent != null)
        {
            // Rows with a parent start from the prefab's local position, then GUIPositioner2 is
            // reset, given anchor (0, 1) and attached to the parent row.
            p_Object.transform.localPosition = m_FriendObjectPrefab.transform.localPosition;
            GUIPositioner2 l_Positioner = p_Object.GetComponent<GUIPositioner2>();
            l_Positioner.Reset(false);
            l_Positioner.SetAnchor(new Vector2(0f, 1f), false);
            l_Positioner.SetParent(p_Parent.gameObject, true);
        }
    }

}
