/// <summary>
/// A lobby defines how matchmaking is done (on server side).
/// A room can be listed in multiple lobbies.
/// </summary>
/// <see cref="http://doc.photonengine.com/en-us/pun/current/pun-matchmaking"/>
public enum LobbyType : byte 
{
    /// <summary>This lobby type lists rooms like Quake3 (sorted by region). Room names must be unique.</summary>
    Default = 0,

    /// <summary>This lobby type lists rooms like SQLLobby does but supports only a fixed number (4) of string filter rooms. Room names must be unique.</summary>
    SqlLobby = 2,

    /// <summary>
    /// This lobby is used in PhotonNetwork.JoinRandomRoom() only and does not contain any room listing.
    /// Consider using another type for efficiency.
    /// </summary>
    AsyncRandomLobby = 3
}
