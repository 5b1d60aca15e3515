/// <summary>Defines a set of possible modes to join or create a room.</summary>
/// <remarks>Values are used to send and receive actions over the network.</remarks>
public enum JoinMode : byte
{
    /// <summary>Creates a game and sets it key to the desired state. If the game does not exist the result depends on the room state passed.</summary>
    Default,

    /// <summary>Creates a game and sets it key to the desired state. If the game does not exist the game will be created.</summary>
    CreateIfNotExists,

    /// <summary>
    /// Values follow declaration order, Default 0 through RejoinOnly 3. They travel over the
    /// network, so don't reorder.
    /// </summary>
    JoinOrRejoin,

    RejoinOnly
}
