/// <summary>Options for optional "payload encryption". The value defines which algorithm to use.</summary>
public enum EncryptionMode
{
    /// <summary>This is the default encryption mode: all messages get encrypted.</summary>
    PayloadEncryption = 0,

    /// <summary>
    /// This mode encrypts only messages which usually get sent unreliable, so are
    /// less important (and still can't take over information).
    /// </summary>
    DatagramEncryption = 10
}
