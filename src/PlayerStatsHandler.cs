/*
 * Keeps the local player's statistics in a Hashtable keyed by PlayerStat and, separately, keeps
 * tallies for each AI player keyed by a GUID string. Scores are loaded from Preferences on Start,
 * raised through AddScore during play and written back by SaveScores. GetScoresPUN exports them as
 * a Photon table. AI tallies live only in memory and are copied onto a CPUPlayerData by
 * SetScoreToCPUPlayerData.
 */
using Hunts4Props.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerStatsHandler : MonoBehaviour
{
    private static PlayerStatsHandler m_Instance;
    private Hashtable m_Scores;
    private Dictionary<string, Hashtable> _aiPlayerScoreData = new Dictionary<string, Hashtable>();

    /// <summary>
    /// Finds the component in the scene on first use and caches it; yields null if none exists.
    /// </summary>
    public static PlayerStatsHandler Instance
    {
        get
        {
            if (m_Instance == null)
                m_Instance = FindObjectOfType<PlayerStatsHandler>();
            return m_Instance;
        }
    }

    private void Start()
    {
        ReadScores();
    }

    public void AddScore(PlayerStat stat, int value = 1)
    {
        if (m_Scores == null)
            m_Scores = new Hashtable();

        // An absent key reads as null and starts at value; otherwise the stored boxed int is
        // unboxed and increased, so AddScore(stat, 3) on 2 stores 5.
        m_Scores[stat] = m_Scores[stat] == null ? value : (int)m_Scores[stat] + value;
    }

    /// <summary>
    /// Creates the per-GUID table on first use; the same stat key then accumulates as in AddScore.
    /// </summary>
    public void AddAIScore(string guid, PlayerStat stat, int value = 1)
    {
        Hashtable data = null;
        if (_aiPlayerScoreData.ContainsKey(guid))
        {
            data = _aiPlayerScoreData[guid];
        }
        else
        {
            data = new Hashtable();
            _aiPlayerScoreData.Add(guid, data);
        }

        if (data.Contains(stat))
        {
            int curval = (int)data[stat];
            data[stat] = curval + value;
        }
        else
        {
            data.Add(stat, value);
        }
        _aiPlayerScoreData[guid] = data;
    }

    /// <summary>
    /// Copies only the stats this GUID has recorded and leaves the other fields of data at their
    /// current values; an unknown GUID leaves data untouched. It reads through Instance, not
    /// through this object.
    /// </summary>
    public void SetScoreToCPUPlayerData(CPUPlayerData data)
    {
        var stats = Instance.GetAIScore(data.GUID);
        if (stats != null)
        {
            data.HunterDeaths = stats[PlayerStat.hunter_deaths] != null ? (int)stats[PlayerStat.hunter_deaths] : data.HunterDeaths;
            data.HunterGamesPlayed = stats[PlayerStat.hunter_gamesPlayed] != null ? (int)stats[PlayerStat.hunter_gamesPlayed] : data.HunterGamesPlayed;
            data.HunterPropsKilled = stats[PlayerStat.hunter_propsKilled] != null ? (int)stats[PlayerStat.hunter_propsKilled] : data.HunterPropsKilled;
            data.HunterSecondsPlayed = stats[PlayerStat.hunter_secondsPlayed] != null ? (int)stats[PlayerStat.hunter_secondsPlayed] : data.HunterSecondsPlayed;
            data.HunterShotsFired = stats[PlayerStat.hunter_shotsFired] != null ? (int)stats[PlayerStat.hunter_shotsFired] : data.HunterShotsFired;
            data.HunterShotsHit = stats[PlayerStat.hunter_shotsHit] != null ? (int)stats[PlayerStat.hunter_shotsHit] : data.HunterShotsHit;
            data.SurvivorDeaths = stats[PlayerStat.survivor_deaths] != null ? (int)stats[PlayerStat.survivor_deaths] : data.SurvivorDeaths;
            data.SurvivorDistanceTraveled = stats[PlayerStat.survivor_unitsTraveled] != null ? (int)stats[PlayerStat.survivor_unitsTraveled] : data.SurvivorDistanceTraveled;
            data.SurvivorGamesPlayed = stats[PlayerStat.survivor_gamesPlayed] != null ? (int)stats[PlayerStat.survivor_gamesPlayed] : data.SurvivorGamesPlayed;
            data.SurvivorHuntersKilled = stats[PlayerStat.survivor_hunterskilled] != null ? (int)stats[PlayerStat.survivor_hunterskilled] : data.SurvivorHuntersKilled;
            data.SurvivorSecondsPlayed = stats[PlayerStat.survivor_secondsPlayed] != null ? (int)stats[PlayerStat.survivor_secondsPlayed] : data.SurvivorSecondsPlayed;
            data.SurvivorSecondsSurvived = stats[PlayerStat.survivor_secondsSurvived] != null ? (int)stats[PlayerStat.survivor_secondsSurvived] : data.SurvivorSecondsSurvived;
        }
    }
    
    public void SaveScores()
    {
        SaveScoresLocal();
    }

    public void ReadScores()
    {
        ReadScoresLocal();
    }
    
    private void SaveScoresLocal()
    {
        foreach (PlayerStat stat in Enum.GetValues(typeof(PlayerStat)))
        {
            // Writes one int per PlayerStat value, keyed by the enum name, and stores 0 for stats
            // never recorded.
            Preferences.Instance.SaveInt(stat.ToString(), m_Scores.ContainsKey(stat) ? (int)m_Scores[stat] : 0);
        }
    }

    private void ReadScoresLocal()
    {
        if (m_Scores == null)
            m_Scores = new Hashtable();
        
        foreach (PlayerStat stat in Enum.GetValues(typeof(PlayerStat)))
        {
            // Every stat gets an entry from Preferences, replacing whatever m_Scores held for it.
            m_Scores[stat] = Preferences.Instance.ReadInt(stat.ToString());
        }
    }


    public void SetScores(Hashtable p_Scores)
    {
        // Stores the given table itself, so later AddScore calls also change the caller's table.
        m_Scores = p_Scores;
    }

    public Hashtable GetScores()
    {
        return m_Scores;
    }

    /// <summary>
    /// Returns null for a GUID that has never been scored.
    /// </summary>
    public Hashtable GetAIScore(string guid)
    {
        Hashtable data = null;
        if (_aiPlayerScoreData.ContainsKey(guid))
        {
            data = _aiPlayerScoreData[guid];
        }

        return data;
    }

    public ExitGames.Client.Photon.Hashtable GetScoresPUN()
    {
        if (m_Scores == null)
            m_Scores = new Hashtable();

        ExitGames.Client.Photon.Hashtable hacky_hash = new ExitGames.Client.Photon.Hashtable();
        foreach (PlayerStat stat in Enum.GetValues(typeof(PlayerStat)))
        {
            // The Photon table's keys are the stats cast to byte and its values are boxed ints,
            // with 0 for missing stats.
            hacky_hash.Add((byte)stat, m_Scores.ContainsKey(stat) ? m_Scores[stat] : (object)0);
        }

        return hacky_hash;
    }
}
