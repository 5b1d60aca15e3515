/// <summary>
/// Byte keys for encryption data entries. Mode 0, Secret1 1 and Secret2 2 must stay distinct.
/// </summary>
public static class EncryptionDataParameters
{
    /// <summary>Key for encryption mode which is used in this connection.</summary>
    /// <remarks>See: EncryptionMode.</remarks>
    public const byte Mode = 0;

    /// <summary>Key for first secret (typically used by AesThenHmac), which hold an initialization vector for key generation.</summary>
    public const byte Secret1 = 1;

    /// <summary>Key for second secret (typically used by AesThenHmac), which holds a salt value for key generation.</summary>
    public const byte Secret2 = 2;
}
