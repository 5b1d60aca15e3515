namespace Hunts4Props.Models {
    /// <summary>
    /// A player in the game: a network player (GameActor) or a CPU player (CPUActor).
    /// </summary>
    public interface IGameActor {
        string GUID { get; }
        PhotonPlayer PhotonPlayer { get; set; }
        CPUPlayerData CPUPlayerData { get; set; }
    }
}
