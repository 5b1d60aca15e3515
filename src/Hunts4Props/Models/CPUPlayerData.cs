/*
 * Serializable records for computer players: identity fields, survivor and hunter statistics as
 * integer counters, and a session list of players.
 */
using System.Collections.Generic;

namespace Hunts4Props.Models {
    [System.Serializable]
    public class CPUPlayerData {
        public string GUID;
        public int ID;
        public string Name;
        public string Team;
        public string Flag;

        // Survivor stats
        public int SurvivorDeaths;
        public int SurvivorHuntersKilled;
        public int SurvivorSecondsPlayed;
        public int SurvivorDistanceTraveled;
        public int SurvivorSecondsSurvived;
        public int SurvivorGamesPlayed;

        // Hunter stats
        public int HunterShotsFired;
        public int HunterShotsHit;
        public int HunterPropsKilled;
        public int HunterDeaths;
        public int HunterSecondsPlayed;
        public int HunterGamesPlayed;

        public CPUPlayerData() {

        }
    }

    /// <summary>
    /// Holds the computer players of a session; building it through its constructor gives an empty
    /// list rather than null.
    /// </summary>
    [System.Serializable]
    public class CPUPlayerSessionData {
        public List<CPUPlayerData> CPUPlayerList;

        public CPUPlayerSessionData() {
            CPUPlayerList = new List<CPUPlayerData>();
        }
    }
}
