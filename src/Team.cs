/// <summary>
/// Sent in player properties as its byte value and kept in CPU data by name, so both the numbers
/// and the names must stay as they are.
/// </summary>
public enum Team : byte
{
    none = 0,
    hunter = 1,
    prop = 2
}
