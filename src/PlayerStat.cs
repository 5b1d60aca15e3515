/// <summary>
/// The name is the PlayerPrefs key and the byte value the key in the "scores" property, which the
/// stats rows read.
/// </summary>
public enum PlayerStat : byte
{
    hunter_propsKilled = 0,
    hunter_shotsFired = 1,
    hunter_shotsHit = 2,
    hunter_gamesPlayed = 3,
    hunter_secondsPlayed = 4,
    hunter_deaths = 5,
    survivor_hunterskilled = 6,
    survivor_unitsTraveled = 7,
    survivor_secondsSurvived = 8,
    survivor_gamesPlayed = 9,
    survivor_secondsPlayed = 10,
    survivor_deaths = 11
}
