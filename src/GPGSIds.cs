/// <summary>
/// Holds string constants for five achievement identifiers and one leaderboard identifier, so
/// callers use a constant name instead of repeating the literal string.
/// </summary>
public static class GPGSIds
{
    public const string achievement_achievement_5 = "YOUR_ACHIEVEMENT_5_ID";
    public const string leaderboard_leaderboard = "YOUR_LEADERBOARD_ID";
    public const string achievement_achievement_1 = "YOUR_ACHIEVEMENT_1_ID";
    public const string achievement_achievement_2 = "YOUR_ACHIEVEMENT_2_ID";
    public const string achievement_achievement_3 = "YOUR_ACHIEVEMENT_3_ID";
    public const string achievement_achievement_4 = "YOUR_ACHIEVEMENT_4_ID";
}
