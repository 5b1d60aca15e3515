// Stand-in for the Photon cloud game server: rooms held in memory for this process, with matchmaking.
using System;
using System.Collections.Generic;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

internal static class GameServer
{
    private static readonly List<Room> s_Rooms = new List<Room>();
    // Room names made up for CreateRoom(null): GUID-shaped, repeatable from run to run.
    private static readonly Random s_Names = new Random(1);

    internal static string NewRoomName()
    {
        byte[] bytes = new byte[16];
        s_Names.NextBytes(bytes);
        return new Guid(bytes).ToString();
    }

    // A lobby is a region and a game version; rooms of other lobbies are not seen.
    internal static string Lobby(CloudRegionCode region, string version) => region + "/" + version;

    internal static Room Find(string lobby, string name) => s_Rooms.Find(r => r.m_Lobby == lobby && r.m_Name == name);

    internal static Room Create(string lobby, string name, RoomOptions options)
    {
        Room room = new Room();
        room.m_Lobby = lobby;
        room.m_Name = name;
        room.m_MaxPlayers = options.MaxPlayers;
        room.m_LobbyProps = options.CustomRoomPropertiesForLobby ?? new string[0];
        if (options.CustomRoomProperties != null)
        {
            PhotonNetwork.Merge(room.m_Props, PhotonNetwork.StringKeys(options.CustomRoomProperties));
        }
        s_Rooms.Add(room);
        return room;
    }

    // Oldest first: an open, visible, not full room whose lobby-listed properties hold every expected
    // key and value (0 max players = any).
    internal static Room FindRandom(string lobby, Hashtable expected, byte maxPlayers)
    {
        foreach (Room room in s_Rooms)
        {
            if (room.m_Lobby != lobby || !room.m_Open || !room.m_Visible || room.IsFull || (maxPlayers != 0 && room.m_MaxPlayers != maxPlayers))
            {
                continue;
            }
            bool match = true;
            if (expected != null)
            {
                foreach (KeyValuePair<object, object> pair in expected)
                {
                    string key = pair.Key as string;
                    if (key == null || Array.IndexOf(room.m_LobbyProps, key) < 0 || !Equals(room.m_Props[key], pair.Value))
                    {
                        match = false;
                        break;
                    }
                }
            }
            if (match)
            {
                return room;
            }
        }
        return null;
    }

    // The lobby's room list: visible rooms, with only their lobby-listed properties.
    internal static RoomInfo[] List(string lobby)
    {
        List<RoomInfo> list = new List<RoomInfo>();
        foreach (Room room in s_Rooms)
        {
            if (room.m_Lobby != lobby || !room.m_Visible)
            {
                continue;
            }
            RoomInfo info = new RoomInfo();
            info.m_Name = room.m_Name;
            info.m_Open = room.m_Open;
            info.m_MaxPlayers = room.m_MaxPlayers;
            info.m_PlayerCount = room.m_Players.Count;
            foreach (string key in room.m_LobbyProps)
            {
                if (room.m_Props.ContainsKey(key))
                {
                    info.m_Props[key] = room.m_Props[key];
                }
            }
            list.Add(info);
        }
        return list.ToArray();
    }

    // A joining player gets the room's next actor number; the first one becomes master client.
    internal static void Join(Room room, PhotonPlayer player)
    {
        player.m_ID = room.m_NextActor++;
        room.m_Players.Add(player);
        if (room.m_MasterId == 0)
        {
            room.m_MasterId = player.m_ID;
        }
    }

    // The leaver's buffered RPCs go with it; the lowest actor number left becomes master; an empty
    // room is removed.
    internal static void Leave(Room room, PhotonPlayer player)
    {
        room.m_Players.Remove(player);
        room.m_Buffer.RemoveAll(rpc => rpc.Sender == player.m_ID);
        if (room.m_Players.Count == 0)
        {
            s_Rooms.Remove(room);
        }
        else if (room.m_MasterId == player.m_ID)
        {
            room.m_MasterId = room.m_Players.Min(p => p.m_ID);
        }
    }
}
