/*
 * Pairs a network room with the friend who owns it, so the list builder can hand both to each row.
 */
using UnityEngine;

public class CustomGameJoinRoomInfo
{

    private RoomInfo m_Room;
    private FacebookFriend m_Owner;

    public CustomGameJoinRoomInfo(RoomInfo p_Room, FacebookFriend p_Owner)
    {
        m_Room = p_Room;
        m_Owner = p_Owner;
    }

    public RoomInfo Room
    {
        get { return m_Room; }
        set { m_Room = value; }
    }

    public FacebookFriend Owner
    {
        get { return m_Owner; }
        set { m_Owner = value; }
    }

}
