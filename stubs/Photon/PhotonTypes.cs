// Stand-in for Photon PUN classic (data types): regions, causes, targets, rooms, players, RPC info, stream.
using System;
using System.Collections.Generic;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public enum CloudRegionCode
{
    eu = 0,
    us = 1,
    asia = 2,
    jp = 3,
    none = 4,
    au = 5
}

public enum DisconnectCause
{
    ExceptionOnConnect = 1023,
    DisconnectByClientTimeout = 1040
}

public enum PhotonTargets
{
    All = 0,
    AllBufferedViaServer = 6
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public struct PhotonMessageInfo
{
    public readonly PhotonPlayer sender;
    public readonly double timestamp;
    public readonly PhotonView photonView;

    public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view)
    {
        sender = player;
        this.timestamp = timestamp;
        photonView = view;
    }
}

// Carries OnPhotonSerializeView data. Only sent to other players' copies, and there are none here.
public class PhotonStream
{
    private readonly bool m_Write;
    private readonly List<object> m_Data;
    private int m_Read;

    public PhotonStream(bool write, object[] incomingData)
    {
        m_Write = write;
        m_Data = incomingData == null ? new List<object>() : new List<object>(incomingData);
    }

    public bool isWriting => m_Write;

    public void SendNext(object obj)
    {
        if (!m_Write)
        {
            UnityEngine.Debug.LogError("Error: you cannot write/send to this stream as it's not writing.");
            return;
        }
        m_Data.Add(obj);
    }

    public object ReceiveNext()
    {
        if (m_Write)
        {
            UnityEngine.Debug.LogError("Error: you cannot read this stream that you are writing!");
            return null;
        }
        return m_Data[m_Read++];
    }
}

public class RoomOptions
{
    public byte MaxPlayers;
    public Hashtable CustomRoomProperties;
    public string[] CustomRoomPropertiesForLobby = new string[0];
}

// A room as listed in the lobby: a snapshot holding only the lobby-listed properties.
public class RoomInfo
{
    internal string m_Name;
    internal Hashtable m_Props = new Hashtable();
    internal bool m_Open = true;
    internal bool m_Visible = true;
    internal byte m_MaxPlayers;
    internal int m_PlayerCount;

    public string name => m_Name;
    public Hashtable CustomProperties => m_Props;
    public Hashtable customProperties => m_Props;
    public bool open => m_Open;
    public bool IsOpen => m_Open;
    public byte MaxPlayers => m_MaxPlayers;
    public byte maxPlayers => m_MaxPlayers;
    public int PlayerCount => CountPlayers();
    public int playerCount => CountPlayers();

    internal virtual int CountPlayers() => m_PlayerCount;
}

// A room on the game server stand-in; PhotonNetwork.room is the one the local player is in.
public class Room : RoomInfo
{
    internal class BufferedRpc
    {
        public int Sender;
        public int ViewID;
        public string Method;
        public object[] Args;
        public double Time;
    }

    internal string m_Lobby;
    internal string[] m_LobbyProps = new string[0];
    internal readonly List<PhotonPlayer> m_Players = new List<PhotonPlayer>();
    internal readonly List<BufferedRpc> m_Buffer = new List<BufferedRpc>();
    internal int m_NextActor = 1;
    internal int m_MasterId;

    public new bool open
    {
        get { return m_Open; }
        set { m_Open = value; }
    }

    internal bool IsFull => m_MaxPlayers != 0 && m_Players.Count >= m_MaxPlayers;

    internal override int CountPlayers() => m_Players.Count;

    // Merges string keys (a null value removes the key); the change is echoed back on the next tick.
    public void SetCustomProperties(Hashtable propertiesToSet)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        Hashtable changed = PhotonNetwork.StringKeys(propertiesToSet);
        PhotonNetwork.Merge(m_Props, changed);
        PhotonNetwork.Later(0f, () => PhotonNetwork.Send("OnPhotonCustomRoomPropertiesChanged", changed), true);
    }
}

public class PhotonPlayer
{
    internal int m_ID;
    private readonly bool m_IsLocal;
    private readonly Hashtable m_Props = new Hashtable();

    internal PhotonPlayer(int id, bool isLocal)
    {
        m_ID = id;
        m_IsLocal = isLocal;
    }

    public int ID => m_ID;
    public Hashtable CustomProperties => m_Props;
    public Hashtable customProperties => m_Props;
    public bool IsMasterClient => PhotonNetwork.room != null && PhotonNetwork.room.m_MasterId == m_ID;

    // Merges string keys (a null value removes the key); OnPhotonPlayerPropertiesChanged follows on
    // the next tick. With expected values, nothing changes unless they all match.
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null)
        {
            return;
        }
        if (expectedValues != null)
        {
            foreach (KeyValuePair<object, object> pair in expectedValues)
            {
                if (!Equals(m_Props[pair.Key], pair.Value))
                {
                    return;
                }
            }
        }
        Hashtable changed = PhotonNetwork.StringKeys(propertiesToSet);
        PhotonNetwork.Merge(m_Props, changed);
        PhotonNetwork.Later(0f, () => PhotonNetwork.Send("OnPhotonPlayerPropertiesChanged", new object[] { this, changed }), true);
    }

    // Players of the current room only.
    public static PhotonPlayer Find(int ID)
    {
        Room room = PhotonNetwork.room;
        return room == null ? null : room.m_Players.Find(p => p.m_ID == ID);
    }

    public override string ToString() => "#" + m_ID.ToString("00") + (m_IsLocal ? " (local)" : "");
}

public class NetworkingPeer
{
    internal CloudRegionCode m_Region = CloudRegionCode.none;

    internal NetworkingPeer()
    {
    }

    // The region of the current connection; none while disconnected.
    public CloudRegionCode CloudRegion => m_Region;
}
