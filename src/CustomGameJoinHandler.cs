/*
 * Runs the join panel. Open makes sure the friend list is loaded, fetching it first and
 * re-entering itself when it arrives, then polls CheckForRooms once a second. Each poll keeps only
 * the network rooms whose name matches a friend's ID, and either rebuilds the rows through
 * CustomGameJoinUIHandler or shows the empty placeholder. Close stops the polling and destroys the
 * built rows, and JoinRoom closes the panel before asking Connector to join.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Hashtable = ExitGames.Client.Photon.Hashtable;

public class CustomGameJoinHandler : MonoBehaviour
{

    private static CustomGameJoinHandler m_Instance;
    public static CustomGameJoinHandler Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<CustomGameJoinHandler>();
            }
            return m_Instance;
        }
    }

    public GameObject m_Holder;
    public GameObject m_Empty;
    public GameObject m_Rooms;
    public Button m_CloseButton;
    public Button m_HostButton;
    public UICheckBox m_PrivateCheckBox;

    void Start()
    {
        m_HostButton.clickedDelegate = delegate (Button b)
        {
            CustomGameHandler.Instance.Host(m_PrivateCheckBox.GetValue());
        };

        m_CloseButton.clickedDelegate = delegate (Button b)
        {
            Close();
        };
    }

    public void Open()
    {
        if (FacebookHandler.Instance.IsFriendsRetrieved())
        {
            m_Holder.SetActive(true);
            // The first check runs at once and then every second until Close cancels it by the
            // same method name.
            InvokeRepeating("CheckForRooms", 0f, 1f);
        }
        else
        {
            AlertHandler.Instance.Open("Retrieving friend list", null, null, 1f);
            FacebookHandler.Instance.RetrieveFriends(delegate ()
            {
                AlertHandler.Instance.Close();
                // Re-enters Open; if the friend list still isn't reported as retrieved, another
                // fetch starts.
                Open();
            });
        }
    }

    public void Close()
    {
        CancelInvoke("CheckForRooms");
        m_Holder.SetActive(false);
        CustomGameJoinUIHandler.Instance.Reset();
    }

    private void CheckForRooms()
    {
        List<CustomGameJoinRoomInfo> l_Rooms = GetRooms();
        if (l_Rooms.Count > 0)
        {
            CustomGameJoinUIHandler.Instance.Initialize(l_Rooms);
            m_Empty.SetActive(false);
            m_Rooms.SetActive(true);
        }
        else
        {
            m_Empty.SetActive(true);
            m_Rooms.SetActive(false);
        }
    }

    public List<CustomGameJoinRoomInfo> GetRooms()
    {
        List<CustomGameJoinRoomInfo> l_Return = new List<CustomGameJoinRoomInfo>();
        RoomInfo[] l_Rooms = PhotonNetwork.GetRoomList();
        for (int i = 0; i < l_Rooms.Length; i++)
        {
            // A room whose name isn't a friend's ID gets null here and is left out of the list.
            FacebookFriend l_Friend = FacebookHandler.Instance.GetFriendByID(l_Rooms[i].name);
            if (l_Friend != null)
            {
                l_Return.Add(new CustomGameJoinRoomInfo(l_Rooms[i], l_Friend));
            }
        }
        return l_Return;
    }

    public void JoinRoom(RoomInfo p_Room)
    {
        if (CanJoinRoom(p_Room))
        {
            // Close runs first so polling stops and the rows are torn down before the join starts.
            Close();
            AlertHandler.Instance.Open("Joining room...", null, null, 1f);
            Preferences.Instance.WantedLevel = Level.Smalltown;
            Connector.Instance.JoinRoom(p_Room.name, null);
        }
    }

    public bool CanJoinRoom(RoomInfo p_Room)
    {
        // An open room with 7 of 8 players passes; at 8 of 8, or when closed, it fails.
        return p_Room.open && p_Room.playerCount < p_Room.maxPlayers;
    }

    private delegate void FacebookFriendsRetrieved();

}
