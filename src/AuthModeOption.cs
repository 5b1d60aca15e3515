/// <summary>
/// Three authentication modes, valued zero to two in declaration order.
/// </summary>
public enum AuthModeOption
{
    Auth,
    AuthOnce,
    AuthOnceWss
}
