/*
 * Prop version of the statistics row, showing games played, time played, deaths, time survived and
 * distance travelled. A networked player's values come from the scores table in their custom
 * properties, and an empty table is used when that table is absent. A CPU player's values come
 * from the matching room CPU entry after it has been passed to the stats handler. Those values are
 * copied into a table with the same byte keys, so both paths share UpdatePlayerStat.
 */
using System.Linq;
using TMPro;
using Hunts4Props.Models;
using UnityEngine;

public class GameStatsPlayerObjectProp : GameStatsPlayerObject
{
    #region Public Properties
    public TextMeshPro m_DeathsRenderer;
    public TextMeshPro m_TimeAliveRenderer;
    public TextMeshPro m_DistanceTraveledRenderer;
    #endregion
	
    #region GameStatsPlayerObject Functions
    public override void UpdateComponents(PhotonPlayer p_Player)
    {
        base.UpdateComponents(p_Player);

        ExitGames.Client.Photon.Hashtable customProperties = p_Player.customProperties;
        // Any stat absent from this table renders as 0 through UpdatePlayerStat.
        ExitGames.Client.Photon.Hashtable scores = customProperties.ContainsKey("scores") ? (ExitGames.Client.Photon.Hashtable)customProperties["scores"] : new ExitGames.Client.Photon.Hashtable();

		//games
        UpdatePlayerStat(m_GamesPlayedRenderer, scores, (byte)PlayerStat.survivor_gamesPlayed);

		//seconds played
        UpdatePlayerStat(m_TimePlayedRenderer, scores, (byte)PlayerStat.survivor_secondsPlayed, Format.Time);

        //deaths
        UpdatePlayerStat(m_DeathsRenderer, scores, (byte)PlayerStat.survivor_deaths);

        //seconds alive
        UpdatePlayerStat(m_TimeAliveRenderer, scores, (byte)PlayerStat.survivor_secondsSurvived, Format.Time);

        //distance traveled
        UpdatePlayerStat(m_DistanceTraveledRenderer, scores, (byte)PlayerStat.survivor_unitsTraveled, Format.Distance);
   }
	 
    public override void UpdateComponents(CPUPlayerData cpuPlayer)
    {
        base.UpdateComponents(cpuPlayer);

        CPUPlayerSessionData cpuSessionData = PhotonCustomPropertiesHelper.GetCPUPlayers();
        // A null CPU player, or one not in the room list, gives null, so only the base fields are
        // refreshed.
        CPUPlayerData savedCPUPlayerData = cpuPlayer == null ? null : cpuSessionData.CPUPlayerList.Where(cpu => cpu.GUID == cpuPlayer.GUID).FirstOrDefault();
        PlayerStatsHandler.Instance.SetScoreToCPUPlayerData(savedCPUPlayerData);

        if (savedCPUPlayerData != null)
        {
            ExitGames.Client.Photon.Hashtable scores = new ExitGames.Client.Photon.Hashtable();

            // The two seconds fields get time formatting and the units field gets distance
            // formatting below, exactly as for networked players.
            scores.Add((byte)PlayerStat.survivor_gamesPlayed, savedCPUPlayerData.SurvivorGamesPlayed);
            scores.Add((byte)PlayerStat.survivor_secondsPlayed, savedCPUPlayerData.SurvivorSecondsPlayed);
            scores.Add((byte)PlayerStat.survivor_deaths, savedCPUPlayerData.SurvivorDeaths);
            scores.Add((byte)PlayerStat.survivor_secondsSurvived, savedCPUPlayerData.SurvivorSecondsSurvived);
            scores.Add((byte)PlayerStat.survivor_unitsTraveled, savedCPUPlayerData.SurvivorDistanceTraveled);

            //games
            UpdatePlayerStat(m_GamesPlayedRenderer, scores, (byte)PlayerStat.survivor_gamesPlayed);

            //seconds played
            UpdatePlayerStat(m_TimePlayedRenderer, scores, (byte)PlayerStat.survivor_secondsPlayed, Format.Time);

            //deaths
            UpdatePlayerStat(m_DeathsRenderer, scores, (byte)PlayerStat.survivor_deaths);

            //seconds alive
            UpdatePlayerStat(m_TimeAliveRenderer, scores, (byte)PlayerStat.survivor_secondsSurvived, Format.Time);

            //distance traveled
            UpdatePlayerStat(m_DistanceTraveledRenderer, scores, (byte)PlayerStat.survivor_unitsTraveled, Format.Distance);
        }
    }
	#endregion
}
