/// <summary>
/// Byte-backed list of five platforms, with None as the zero default.
/// </summary>
public enum BuildPlatform : byte
{
    None, Android, Amazon, iOS, Facebook
}
