/*
 * Base row of a statistics list, showing one networked or CPU player's flag, name and dead state,
 * plus per-role counters and a kill summary. Both UpdateComponents overloads follow the same path:
 * flag, then name, then dead-state fading, then clearing the kill list while the room is in a
 * lobby or restart state. Subclasses override UpdateComponents, call the base first, and then fill
 * their own counters through UpdatePlayerStat. Kills are collected through AddKill and SetKilledBy
 * and rendered as rich text by GetKDText.
 */
using System.Collections.Generic;
using Hunts4Props.Models;
using UnityEngine;
using TMPro;

public class GameStatsPlayerObject : MonoBehaviour
{
    /// <summary>
    /// Selects how UpdatePlayerStat turns an integer stat into text: a plain number, a time through
    /// GetFormatedTime, or a distance through FormatDistance.
    /// </summary>
    public enum Format
    {
        None,
        Time,
        Distance
    }

    #region Public Properties
    public SpriteRenderer m_FlagRenderer;
    public TextMesh m_NameRenderer;
    public TextMeshPro m_GamesPlayedRenderer;
    public TextMeshPro m_TimePlayedRenderer;

    public Button m_WrapperButton;
    #endregion

    #region Private Properties
    private string m_CurrentCountryCode;

    /// <summary>
    /// Names of players this one killed, in the order they were added. The list is recreated empty
    /// in Start and whenever UpdateKills sees a lobby or restart state.
    /// </summary>
    private List<string> m_Kills;
    private string m_KilledBy;
    #endregion
	
	#region MonoBehaviour Functions
    /// <summary>
    /// Start creates the kill list, so AddKill and GetKDText rely on Start having run first.
    /// </summary>
    private void Start()
    {
        ResetKills();
    }
	#endregion
	
	#region Public Functions
    /// <summary>
    /// A null player leaves the row unchanged.
    /// </summary>
    public virtual void UpdateComponents(PhotonPlayer p_Player)
    {
        if (p_Player != null)
        {
            ExitGames.Client.Photon.Hashtable customProperties = p_Player.CustomProperties;

            // A missing countryCode key passes null, which shows the unknown flag.
            UpdateFlagComponent(customProperties.ContainsKey("countryCode") ? (string)customProperties["countryCode"] : null);
            UpdateNameComponent(PhotonCustomPropertiesHelper.GetPlayerDisplayName(p_Player, true));

            UpdateDeath(p_Player);

            UpdateKills();
        }
    }

    public virtual void UpdateComponents(CPUPlayerData cpuPlayer)
    {
        if (cpuPlayer != null)
        {
            UpdateFlagComponent(cpuPlayer.Flag);
            UpdateNameComponent(cpuPlayer.Name);

            UpdateDeath(cpuPlayer.GUID);

            UpdateKills();
        }
    }

    //Kill
    public void AddKill(string p_PlayerName)
    {
        m_Kills.Add(p_PlayerName);
    }

    //Death
    public void SetKilledBy(string p_PlayerName)
    {
        m_KilledBy = p_PlayerName;
    }
	
	//Kills
    private void ResetKills()
    {
        m_Kills = new List<string>();
        m_KilledBy = null;
    }

    private void UpdateKills()
    {
        GameState gameState = PhotonCustomPropertiesHelper.GetRoomGameState();

        // Any other game state keeps the kills collected so far.
        switch (gameState)
        {
            case GameState.Lobby:
            case GameState.LobbyStarting:
            case GameState.GameRestart:

                ResetKills();

                break;
        }
    }

	//Death
    private void UpdateDeath(PhotonPlayer p_Player)
    {
        GameState gameState = PhotonCustomPropertiesHelper.GetRoomGameState();

        // Lobby and restart states always show the row at full opacity. Starting or running games
        // fade the row if the player is dead. Any other state leaves the current alpha as it is.
        switch(gameState)
        {
            case GameState.Lobby:
            case GameState.LobbyStarting:
            case GameState.GameRestart:

                SetDead(false);

                break;
            case GameState.GameStarting:
            case GameState.Game:

                CheckDeath(p_Player);

                break;
        }
    }

    private void UpdateDeath(string guid)
    {
        GameState gameState = PhotonCustomPropertiesHelper.GetRoomGameState();

        switch (gameState)
        {
            case GameState.Lobby:
            case GameState.LobbyStarting:
            case GameState.GameRestart:

                SetDead(false);

                break;
            case GameState.GameStarting:
            case GameState.Game:

                CheckDeath(guid);

                break;
        }
    }

    private void CheckDeath(PhotonPlayer p_Player)
    {
        GameHandler gameHandler = GameHandler.Instance;
        if (p_Player != null && gameHandler != null)
        {
            // The player is looked up by Photon ID converted to a string, which serves as the GUID
            // key.
            Player gamePlayer = gameHandler.GetPlayerByGUID(p_Player.ID.ToString());

            // A player the game handler cannot find counts as dead and is faded. Without a
            // GameHandler, the alpha is left unchanged.
            SetDead(gamePlayer != null ? gamePlayer.IsDead() : true);
        }
    }

    private void CheckDeath(string guid)
    {
        GameHandler gameHandler = GameHandler.Instance;
        // A null or empty GUID skips the lookup and leaves the alpha as it is.
        if (!string.IsNullOrEmpty(guid) && gameHandler != null)
        {
            Player gamePlayer = gameHandler.GetPlayerByGUID(guid);

            SetDead(gamePlayer != null ? gamePlayer.IsDead() : true);
        }
    }

    private void SetDead(bool p_State)
    {
        Color color = m_NameRenderer.color;
        // A dead row drops the name and flag alpha to 0.25, and a living row restores 1. The
        // existing RGB is kept.
        color.a = p_State ? 0.25f : 1.0f;

        m_NameRenderer.color = color;

        color = m_FlagRenderer.color;
        color.a = p_State ? 0.25f : 1.0f;

        m_FlagRenderer.color = color;
    }

    //FlagComponent
    private void UpdateFlagComponent(string p_CountryCode)
    {
        if (p_CountryCode != null)
        {
            if (m_CurrentCountryCode == null || !m_CurrentCountryCode.Equals(p_CountryCode))
            {
                Sprite flag = Resources.Load<Sprite>("Flags/country_flag_" + p_CountryCode);
                if (flag != null)
                {
                    m_FlagRenderer.sprite = flag;
                }
            }
            m_CurrentCountryCode = p_CountryCode;
        }
        else
        {
            // The stored code is cleared, so a code that returns later reloads its flag over the
            // unknown one.
            m_FlagRenderer.sprite = ResourceHandler.Instance.GetUnknownFlagSprite();
            m_CurrentCountryCode = null;
        }            
    }

    //NameComponent
    private void UpdateNameComponent(string p_Name)
    {
        m_NameRenderer.text = p_Name;
        // The name object must carry a TextEllipsis component, whose Format runs again after every
        // text change.
        m_NameRenderer.GetComponent<TextEllipsis>().Format ();
    }

    //PlayerStat
    protected void UpdatePlayerStat(TextMeshPro p_Renderer, ExitGames.Client.Photon.Hashtable p_Scores, byte p_Stat, Format p_Format = Format.None)
    {
        // A stat missing from the table shows as 0. Stored values must be boxed ints, because the
        // cast unboxes them.
        int stat = p_Scores.ContainsKey(p_Stat) ? (int)p_Scores[p_Stat] : 0;
        string statString = string.Empty;
        if (p_Format == Format.Time)
        {
            statString = SystemHandeler.Instance.GetFormatedTime(stat);
        }
        else if (p_Format == Format.Distance)
        {
            statString = SystemHandeler.Instance.FormatDistance(stat);
        }
        else
        {
            statString = stat.ToString();
        }

        p_Renderer.text = statString;
    }

    //Button
    public Button GetPlayerButton()
    {
        return m_WrapperButton;
    }

    //FlagRenderer
    public SpriteRenderer GetFlagRenderer()
    {
        return m_FlagRenderer;
    }

    //NameRenderer
    public TextMesh GetNameRenderer()
    {
        return m_NameRenderer;
    }

    //KD
    public string GetKDText()
    {
        // Builds rich-text markup. For example, kills of A and B with killer C give "Killed: A,
        // B", a new line, then "Killed by: C", with each part wrapped in colour tags. An empty
        // kill list or a null killer shows "none".
        string killText = "<color=#93de29>Killed:</color> ";

        if (m_Kills.Count > 0)
        {
            killText += "<color=#50f2fc>";
            foreach (string s in m_Kills)
            {
                killText += s;
                killText += ", ";
            }
            //Remove trailing comma
            killText = killText.Substring(0, killText.Length - 2);
            killText += "</color>";
        }
        else
        {
            killText += "none";
        }

        killText += "\n<color=#f83b3b>Killed by:</color> " + (m_KilledBy != null ? "<color=#50f2fc>" + m_KilledBy + "</color>" : "none");

        return killText;
    }
	#endregion
}
