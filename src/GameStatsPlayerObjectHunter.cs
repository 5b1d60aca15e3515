/*
 * Hunter version of the statistics row, adding kill and accuracy fields to the shared games and
 * time fields. For a networked player it reads the nested scores table from custom properties. For
 * a CPU player it finds the matching entry in the room's CPU session data, passes it to the stats
 * handler, and copies its fields into a table with the same byte keys. Both paths then render
 * through the same UpdatePlayerStat and UpdateAccuracy calls.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Hunts4Props.Models;

public class GameStatsPlayerObjectHunter : GameStatsPlayerObject
{
    #region Public Properties
    public TextMeshPro m_KillsRenderer;
    public TextMeshPro m_AccuracyRenderer;
    #endregion
	
    #region GameStatsPlayerObject Functions
    public override void UpdateComponents(PhotonPlayer p_Player)
    {
        base.UpdateComponents(p_Player);

        ExitGames.Client.Photon.Hashtable customProperties = p_Player.customProperties;
        // A player without a scores entry gets an empty table, so every counter shows 0 and
        // accuracy shows 100%.
        ExitGames.Client.Photon.Hashtable scores = customProperties.ContainsKey("scores") ? (ExitGames.Client.Photon.Hashtable)customProperties["scores"] : new ExitGames.Client.Photon.Hashtable();

        //games
        UpdatePlayerStat(m_GamesPlayedRenderer, scores, (byte)PlayerStat.hunter_gamesPlayed);

        //seconds played
        UpdatePlayerStat(m_TimePlayedRenderer, scores, (byte)PlayerStat.hunter_secondsPlayed, Format.Time);

        //kills
        UpdatePlayerStat(m_KillsRenderer, scores, (byte)PlayerStat.hunter_propsKilled);

        //accuracy
        UpdateAccuracy((int)(scores.ContainsKey((byte)PlayerStat.hunter_shotsFired) ? scores[(byte)PlayerStat.hunter_shotsFired] : 0), (int)(scores.ContainsKey((byte)PlayerStat.hunter_shotsHit) ? scores[(byte)PlayerStat.hunter_shotsHit] : 0));
   }

    public override void UpdateComponents(CPUPlayerData cpuPlayer)
    {
        base.UpdateComponents(cpuPlayer);

        CPUPlayerSessionData cpuSessionData = PhotonCustomPropertiesHelper.GetCPUPlayers();
        // The match is made by GUID against the room's CPU list, and the first match is used. A
        // null player or no match gives null and leaves the hunter fields untouched.
        CPUPlayerData savedCPUPlayerData = cpuPlayer == null ? null : cpuSessionData.CPUPlayerList.Where(cpu => cpu.GUID == cpuPlayer.GUID).FirstOrDefault();
        // This is called before the table is built, so the fields copied below are read after
        // whatever it does to the entry.
        PlayerStatsHandler.Instance.SetScoreToCPUPlayerData(savedCPUPlayerData);

        if (savedCPUPlayerData != null)
        {
            // The keys are the same byte values found in a networked player's scores table, so the
            // shared rendering and accuracy code works unchanged.
            ExitGames.Client.Photon.Hashtable scores = new ExitGames.Client.Photon.Hashtable();

            scores.Add((byte)PlayerStat.hunter_gamesPlayed, savedCPUPlayerData.HunterGamesPlayed);
            scores.Add((byte)PlayerStat.hunter_secondsPlayed, savedCPUPlayerData.HunterSecondsPlayed);
            scores.Add((byte)PlayerStat.hunter_propsKilled, savedCPUPlayerData.HunterPropsKilled);
            scores.Add((byte)PlayerStat.hunter_shotsFired, savedCPUPlayerData.HunterShotsFired);
            scores.Add((byte)PlayerStat.hunter_shotsHit, savedCPUPlayerData.HunterShotsHit);

            //games
            UpdatePlayerStat(m_GamesPlayedRenderer, scores, (byte)PlayerStat.hunter_gamesPlayed);

            //seconds played
            UpdatePlayerStat(m_TimePlayedRenderer, scores, (byte)PlayerStat.hunter_secondsPlayed, Format.Time);

            //kills
            UpdatePlayerStat(m_KillsRenderer, scores, (byte)PlayerStat.hunter_propsKilled);

            //accuracy
            UpdateAccuracy((int)(scores.ContainsKey((byte)PlayerStat.hunter_shotsFired) ? scores[(byte)PlayerStat.hunter_shotsFired] : 0), (int)(scores.ContainsKey((byte)PlayerStat.hunter_shotsHit) ? scores[(byte)PlayerStat.hunter_shotsHit] : 0));
        }
    }
	#endregion
	
	#region Private Functions
    private void UpdateAccuracy(int p_ShotsFired, int p_ShotsHit)
    {
        // With no shots fired, accuracy shows 100%. Otherwise it is hits divided by shots, clamped
        // to 0..1 and truncated; for example, 7 hits from 9 shots gives 77%. More hits than shots
        // still shows 100%.
        int accuracy = 100;
        if (p_ShotsFired > 0)
        {
            accuracy = (int)(Mathf.Clamp01((float)p_ShotsHit / (float)p_ShotsFired) * 100);
        }
        m_AccuracyRenderer.text = accuracy + "%";
	}
	#endregion
}
