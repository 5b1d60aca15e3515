/// <summary>Optional matchmaking behavior modes. Value depends (not required) on autoJoinLobby (see RoomOptions). </summary>
/// <remarks>Only used in Matchmaking with autoJoinLobby = false.</remarks>
public enum MatchmakingMode : byte
{
    /// <summary>Used by default and server-side defined.</summary>
    /// <remarks>
    /// Rooms are filled in the oldest to newest manner. Since people are removed from the oldest rooms most, 
    /// this will result more old rooms than new ones with free slots.
    /// </remarks>
    FillRoom = 0,

    /// <summary>This mode fills rooms in the creation order (starting with the oldest one), until the room is considered full.</summary>
    /// <remarks>A room is considered full when maxPlayer is reached and from all those players, the "low level count is reached.</remarks>
    SerialMatching = 1,

    /// <summary>This setting is used in PhotonNetwork.JoinRandomRoom() as defined by the server.</summary>
    /// <remarks>The matchmaking will pick any room which is (not) full but has a slot available in that moment.</remarks>
    RandomMatching = 2
}
