/// <summary>We need our own GameState to send.</summary>
public enum GameState : byte
{
    /// <summary>
    /// The state is sent between clients, so the sender and receivers must agree on each byte
    /// value.
    /// </summary>
    Lobby = 0,
    LobbyStarting = 1,
    GameStarting = 2,
    Game = 3,
    GameEnding = 4,
    GameEnd = 5,
    GameRestart = 6,
}
