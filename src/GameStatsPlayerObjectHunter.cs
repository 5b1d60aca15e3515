using System.Linq;
using TMPro;
using UnityEngine;
using Hunts4Props.Models;

/// <summary>
/// Stats row for a hunter: games, time, kills and accuracy.
/// </summary>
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
        // A player with no "scores" property shows all stats as zero.
        ExitGames.Client.Photon.Hashtable scores = customProperties.ContainsKey("scores") ? (ExitGames.Client.Photon.Hashtable)customProperties["scores"] : new ExitGames.Client.Photon.Hashtable();

        //games
        UpdatePlayerStat(m_GamesPlayedRenderer, scores, 3);

        //seconds played
        UpdatePlayerStat(m_TimePlayedRenderer, scores, 4, Format.Time);

        //kills
        UpdatePlayerStat(m_KillsRenderer, scores, 0);

        //accuracy
        UpdateAccuracy((int)(scores.ContainsKey((byte)1) ? scores[(byte)1] : 0), (int)(scores.ContainsKey((byte)2) ? scores[(byte)2] : 0));
   }

    public override void UpdateComponents(CPUPlayerData cpuPlayer)
    {
        base.UpdateComponents(cpuPlayer);

        // CPU stats come from the room's saved CPU list, matched by GUID, not from the passed
        // object.
        CPUPlayerSessionData cpuSessionData = PhotonCustomPropertiesHelper.GetCPUPlayers();
        CPUPlayerData savedCPUPlayerData = cpuPlayer == null ? null : cpuSessionData.CPUPlayerList.Where(cpu => cpu.GUID == cpuPlayer.GUID).FirstOrDefault();
        // Called even when no saved entry matched, so it receives null then.
        PlayerStatsHandler.Instance.SetScoreToCPUPlayerData(savedCPUPlayerData);

        if (savedCPUPlayerData != null)
        {
            ExitGames.Client.Photon.Hashtable scores = new ExitGames.Client.Photon.Hashtable();

            // Same byte keys as a networked hunter's scores so UpdatePlayerStat reads both alike.
            scores.Add((byte)3, savedCPUPlayerData.HunterGamesPlayed);
            scores.Add((byte)4, savedCPUPlayerData.HunterSecondsPlayed);
            scores.Add((byte)0, savedCPUPlayerData.HunterPropsKilled);
            scores.Add((byte)1, savedCPUPlayerData.HunterShotsFired);
            scores.Add((byte)2, savedCPUPlayerData.HunterShotsHit);

            //games
            UpdatePlayerStat(m_GamesPlayedRenderer, scores, 3);

            //seconds played
            UpdatePlayerStat(m_TimePlayedRenderer, scores, 4, Format.Time);

            //kills
            UpdatePlayerStat(m_KillsRenderer, scores, 0);

            //accuracy
            UpdateAccuracy((int)(scores.ContainsKey((byte)1) ? scores[(byte)1] : 0), (int)(scores.ContainsKey((byte)2) ? scores[(byte)2] : 0));
        }
    }
	#endregion
	
	#region Private Functions
    private void UpdateAccuracy(int p_ShotsFired, int p_ShotsHit)
    {
        // No shots fired shows 100%, not 0%.
        int accuracy = 100;
        if (p_ShotsFired > 0)
        {
            // Clamped so more hits than shots still reads at most 100%; truncated, e.g. 2 of 3
            // gives 66%.
            accuracy = (int)(Mathf.Clamp01((float)p_ShotsHit / (float)p_ShotsFired) * 100);
        }
        m_AccuracyRenderer.text = accuracy + "%";
	}
	#endregion
}
