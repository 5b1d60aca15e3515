/// <summary>
/// Byte-backed list of three levels, with None as zero for no level.
/// </summary>
public enum Level : byte
{
    None = 0,
    Smalltown = 1,
    Summerville = 2,
    HellValley = 3
}
