/// <summary>
/// Four ways to enter a room, visible only within this assembly.
/// </summary>
internal enum JoinType
{
    CreateRoom,
    JoinRoom,
    JoinRandomRoom,
    JoinOrCreateRoom
}
