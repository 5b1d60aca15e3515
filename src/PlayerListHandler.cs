/*
 * Keeps an on-screen roster of the room's actors, split into hunter and prop slots, and switches
 * between lobby, in-game and end-game panels. UpdatePlayerList rebuilds the actor-to-row map from
 * GameHandler's actors. The Photon listeners registered in Start and the UpdatePlayer overloads
 * either refresh one row or trigger a full rebuild, and GetPlayerObject looks rows up in the same
 * map. Open and Close decide which panel is visible, and Open records the state that gates the
 * close button and the end-game popup.
 */
using ExitGames.Client.Photon;
using Hunts4Props.Models;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Picks the sub-panel that Open shows. The stored value also limits the close button to Game and
/// the row popup to GameEnd.
/// </summary>
public enum PlayerListState
{
    Lobby,
    Game,
    GameEnd
}

public class PlayerListHandler : MonoBehaviour
{
    /// <summary>
    /// Cached by the Instance getter; while no object is found it stays null, so every access
    /// repeats the FindObjectOfType search.
    /// </summary>
    private static PlayerListHandler m_Instance;

    public GameObject m_Holder;
    public Button m_CloseButton;

    [Header("Resizable")]
    public Transform m_Resizable;
    public SpriteRenderer m_RedArea;
    public SpriteRenderer m_BlueArea;

    [Header("Players")]
    public GameStatsPlayerObjectProp[] m_PropPlayers;
    public GameStatsPlayerObjectHunter[] m_HunterPlayers;

    [Header("End Game")]
    public PlayerListPopup m_Popup;

    [Header("Lobby")]
    public GameObject m_LobbyHolder;
    public Button m_LobbyCloseButton;
    public Button m_LobbyStartGameButton;
    public TMPro.TextMeshPro m_LobbyStartGameButtonText;
    public Button m_LobbyInviteFriendsButton;
    public TMPro.TextMeshPro m_LobbyStatusText;
    public Button m_addCPUPlayers;
    public Button m_removeCPUPlayers;

    [Header("Game")]
    public GameObject m_GameHolder;

    [Header("End Game")]
    public GameObject m_EndGameHolder;
    public Button m_EndGameViewReplayButton;
    public Button m_EndGameShareReplayButton;
    public TMPro.TextMeshPro m_EndGameResumingText;

    /// <summary>
    /// Set at the end of Open and read by the close button handler and by PlayerClicked.
    /// </summary>
    private PlayerListState m_CurrentState;

    /// <summary>
    /// Null until UpdatePlayerList first runs. Actors that got no free slot are left out, so
    /// lookups here miss them.
    /// </summary>
    private Dictionary<IGameActor, GameStatsPlayerObject> m_Players;

    public static PlayerListHandler Instance
    {
        get
        {
            if (m_Instance == null)
            {
                m_Instance = FindObjectOfType<PlayerListHandler>();
            }
            return m_Instance;
        }
    }

    /// <summary>
    /// Returns a new list on each call, and needs UpdatePlayerList to have run first because
    /// m_Players starts out null.
    /// </summary>
    public List<IGameActor> Actors => m_Players.Keys.ToList();

    private void Start()
    {
        // the close button only closes the list during the game
        m_CloseButton.clickedDelegate = (x) =>
        {
            if (m_CurrentState == PlayerListState.Game)
            {
                Close();
            }
        };

        // subscribe to listeners
        {
            // Refreshes only the row of the player whose properties changed; it does nothing
            // before the first rebuild or when that player has no row.
            PhotonEventHandler.Instance.photonPlayerPropertiesChangedDelegate += (object[] playerAndUpdatedProps) =>
            {
                PhotonPlayer player = (PhotonPlayer)playerAndUpdatedProps[0];

                if (m_Players != null)
                {
                    // find that player as an actor from our room
                    var foundActor = m_Players.Keys.Where(iga => iga.PhotonPlayer != null && iga.PhotonPlayer == player).FirstOrDefault();
                    if (foundActor != null)
                    {
                        // update the player in our list
                        m_Players[foundActor].UpdateComponents(player);
                    }
                }
            };

            // Rebuilt from GameHandler's current actors rather than patched.
            PhotonEventHandler.Instance.photonPlayerDisconnectedDelegate += (player) =>
            {
                UpdatePlayerList();
            };

            // Listen for our cpu player session changes
            PhotonEventHandler.Instance.roomPropertiesChanged += (ExitGames.Client.Photon.Hashtable props) =>
            {
                // Only a change to this room key triggers a rebuild; other room property updates
                // are ignored here.
                if (props.ContainsKey("cpu_player_session_ket"))
                {
                    var data = props["cpu_player_session_ket"];
                    var updatedSession = (data != null) ? JsonUtility.FromJson<CPUPlayerSessionData>((string)data) : new CPUPlayerSessionData();

                    // if so lets just update the player list
                    UpdatePlayerList();
                }
            };
        }

        // Runs once, after the listeners are registered, and nothing else in this class calls it
        // again.
        CheckResizable();
    }

    // Due to aspect changes and size of buttons, lets resize the player list to not overlap buttons
    // This is dependant on buttons being a constant size
    private void CheckResizable()
    {
        Vector3 closeButtonSize = m_CloseButton.GetComponent<SpriteRenderer>().bounds.size;

        // Close buttons
        float margin_top = SystemHandeler.Instance.IsTablet(6) ? 90.0f : 50.0f;
        // The margin's share of the screen height, scaled by the close button's world height.
        float close_button_height = margin_top / Screen.height * closeButtonSize.y;

        // Portrait Mode / square-er screens, bottom half
        Vector2 lobbyStartButtonSize = m_LobbyStartGameButton.GetComponent<SpriteRenderer>().bounds.size;

        // Get large side
        float width = ((m_BlueArea.GetComponent<BoxCollider2D>().bounds.size.x + m_RedArea.GetComponent<BoxCollider2D>().bounds.size.x) * 1.1f);
        // Long side
        float height = (m_BlueArea.GetComponent<BoxCollider2D>().bounds.size.y * 1.1f) + Mathf.Max(close_button_height * 2.0f, lobbyStartButtonSize.y * 1.5f);

        // Example: close button 2x2 and Screen.height 1000 on a non-tablet give
        // close_button_height 50/1000*2 = 0.1. A blue area 4x3 with red width 4 gives width
        // (4+4)*1.1 = 8.8. A start button of height 0.5 gives height 3*1.1 + max(0.2, 0.75) =
        // 4.05.
        Vector2 actualSize = new Vector2(width, height);
        // Per-axis ratio of the close button's size to the panel's size; in the example (2/8.8,
        // 2/4.05) ≈ (0.227, 0.494).
        Vector2 aspectChange = new Vector2(closeButtonSize.x / actualSize.x, closeButtonSize.y / actualSize.y);

        // Using the smaller ratio on all three axes scales the panel uniformly, so it is not
        // stretched; the example gives a scale of 0.227.
        float lowest = Mathf.Min(aspectChange.x, aspectChange.y);

        m_Resizable.localScale = new Vector3(lowest, lowest, lowest);
    }

    /// <summary>
    /// Does nothing before the first rebuild, and actors whose PhotonPlayer is null are never
    /// matched.
    /// </summary>
    public void UpdatePlayer(int p_PlayerID)
    {
        PhotonPlayer player = PhotonPlayer.Find(p_PlayerID);

        if (m_Players != null)
        {
            // find that player as an actor from our room
            var foundActor = m_Players.Keys.Where(iga => iga.PhotonPlayer != null && iga.PhotonPlayer == player).FirstOrDefault();
            if (foundActor != null)
            {
                // update the player in our list
                m_Players[foundActor].UpdateComponents(player);
            }
        }
    }

    /// <summary>
    /// Matches by GUID and uses only the first hit. It passes the Photon player for a GameActor and
    /// the CPU data for a CPUActor; an actor of any other type is found but not refreshed.
    /// m_Players must already be built.
    /// </summary>
    public void UpdatePlayer(string p_guid)
    {
        // find that player as an actor from our room
        var foundActor = m_Players.Keys.Where(iga => iga.GUID == p_guid).FirstOrDefault();
        if (foundActor != null)
        {
            if (foundActor is GameActor)
            {
                // update the player in our list
                m_Players[foundActor].UpdateComponents((foundActor as GameActor).PhotonPlayer);
            }
            else if (foundActor is CPUActor)
            {
                // update the player in our list
                m_Players[foundActor].UpdateComponents((foundActor as CPUActor).CPUPlayerData);
            }
        }
    }

    /// <summary>
    /// Rebuilds the map from scratch, giving each actor the next free slot of its team's array. An
    /// actor whose team is neither, or whose array is full, gets no row and no entry. Example:
    /// three hunters with two hunter slots leave the third unshown, and one prop with four prop
    /// slots leads to prop slots 1 to 3 being hidden afterwards.
    /// </summary>
    public void UpdatePlayerList()
    {
        m_Players = new Dictionary<IGameActor, GameStatsPlayerObject>();

        int propIndex = 0, hunterIndex = 0;

        // For each player in the player list
        var actors = GameHandler.Instance.Actors;
        foreach (IGameActor actor in actors)
        {
            // Find a list that has space for our player
            GameStatsPlayerObject player = null;
            Team team = PhotonCustomPropertiesHelper.GetPlayerTeam(actor.GUID, actors);
            if (team == Team.hunter && hunterIndex < m_HunterPlayers.Length)
            {
                player = m_HunterPlayers[hunterIndex++];
            }
            else if (team == Team.prop && propIndex < m_PropPlayers.Length)
            {
                player = m_PropPlayers[propIndex++];

            }

            // If we found a place for them
            if (player != null)
            {
                // Enable it
                player.gameObject.SetActive(true);

                if (actor is GameActor)
                {
                    player.UpdateComponents((actor as GameActor).PhotonPlayer);
                }
                else if (actor is CPUActor)
                {
                    player.UpdateComponents((actor as CPUActor).CPUPlayerData);
                }

                // Set the clicked function
                player.GetPlayerButton().clickedDelegate = (b) =>
                {
                    if (actor is GameActor)
                    {
                        PlayerClicked((actor as GameActor).PhotonPlayer);
                    }
                    else if (actor is CPUActor)
                    {
                        PlayerClicked((actor as CPUActor).CPUPlayerData);
                    }
                };

                // Add throws if the same actor appears twice in GameHandler's list.
                m_Players.Add(actor, player);
            }
        }

        // Disable the rest
        for (int i = hunterIndex; i < m_HunterPlayers.Length; i++)
        {
            if (m_HunterPlayers[i] != null && m_HunterPlayers[i].gameObject != null)
                m_HunterPlayers[i].gameObject.SetActive(false);
        }

        // Disable the rest
        for (int i = propIndex; i < m_PropPlayers.Length; i++)
        {
            if (m_PropPlayers[i] != null && m_PropPlayers[i].gameObject != null)
                m_PropPlayers[i].gameObject.SetActive(false);
        }
    }

    // Show the popup
    private void PlayerClicked(PhotonPlayer p_Player)
    {
        if (m_Players != null)
        {
            // find that player as an actor from our room
            var foundActor = m_Players.Keys.Where(iga => iga.PhotonPlayer != null && iga.PhotonPlayer == p_Player).FirstOrDefault();

            // Only shows the popup in GameEnd. The text anchor is the flag's position moved left
            // and down by its half-size, and the arrow's x is the name's position plus half the
            // name's width. For example, a flag at (5,2) with extents (0.5,0.25) anchors the text
            // at (4.5,1.75).
            if (foundActor != null && m_CurrentState == PlayerListState.GameEnd)
            {
                SpriteRenderer flag = m_Players[foundActor].GetFlagRenderer();
                Vector3 textPos = flag.transform.position;
                textPos.x -= flag.bounds.extents.x;
                textPos.y -= flag.bounds.extents.y;

                TextMesh playerName = m_Players[foundActor].GetNameRenderer();

                Vector3 arrowPos = playerName.transform.position;
                arrowPos.x += playerName.GetComponent<Renderer>().bounds.extents.x;

                m_Popup.Initialize(m_Players[foundActor].GetKDText(), textPos, arrowPos);
            }
        }
    }

    /// <summary>
    /// Same placement as the Photon overload, but the actor is matched by its CPU data reference,
    /// and actors without CPU data are skipped.
    /// </summary>
    private void PlayerClicked(CPUPlayerData p_Player)
    {
        if (m_Players != null)
        {
            // find that player as an actor from our room
            var foundActor = m_Players.Keys.Where(iga => iga.CPUPlayerData != null && iga.CPUPlayerData == p_Player).FirstOrDefault();

            if (foundActor != null && m_CurrentState == PlayerListState.GameEnd)
            {
                SpriteRenderer flag = m_Players[foundActor].GetFlagRenderer();
                Vector3 textPos = flag.transform.position;
                textPos.x -= flag.bounds.extents.x;
                textPos.y -= flag.bounds.extents.y;

                TextMesh playerName = m_Players[foundActor].GetNameRenderer();

                Vector3 arrowPos = playerName.transform.position;
                arrowPos.x += playerName.GetComponent<Renderer>().bounds.extents.x;

                m_Popup.Initialize(m_Players[foundActor].GetKDText(), textPos, arrowPos);
            }
        }
    }

    /// <summary>
    /// Hides the root, all three sub-panels and the popup, but leaves m_CurrentState unchanged.
    /// </summary>
    public void Close()
    {
        m_Holder.SetActive(false);
        m_LobbyHolder.SetActive(false);
        m_GameHolder.SetActive(false);
        m_EndGameHolder.SetActive(false);
        m_Popup.Close();
    }

    public void Open(PlayerListState p_State)
    {
        // Closing first means only the chosen sub-panel is active after switching from another
        // state.
        Close();

        m_Holder.SetActive(true);

        switch (p_State)
        {
            case PlayerListState.Lobby:
                SetForLobby();
                break;

            case PlayerListState.Game:
                SetForGame();
                break;

            case PlayerListState.GameEnd:
                SetForEndGame();
                break;
        }

        // Also stored for a value with no case, in which case only the root holder is shown.
        m_CurrentState = p_State;
    }

    private void SetForLobby()
    {
        m_LobbyHolder.SetActive(true);
    }

    private void SetForGame()
    {
        m_GameHolder.SetActive(true);
    }

    private void SetForEndGame()
    {
        m_EndGameHolder.SetActive(true);
    }

    public Button GetLobbyCloseButton() { return m_LobbyCloseButton; }
    public Button GetLobbyStartButton() { return m_LobbyStartGameButton; }
    public Button GetLobbyAddCPUPlayerButton() { return m_addCPUPlayers; }
    public Button GetLobbyRemoveCPUPlayerButton() { return m_removeCPUPlayers; }
    public Button GetLobbyInviteButton() { return m_LobbyInviteFriendsButton; }

    public void SetLobbyStartButtonText(string p_Text) { m_LobbyStartGameButtonText.text = p_Text; }
    /// <summary>
    /// A null text hides the status object, while an empty string keeps it visible.
    /// </summary>
    public void SetLobbyStatusText(string p_Text) { m_LobbyStatusText.gameObject.SetActive(p_Text != null); m_LobbyStatusText.text = p_Text; }
    public void SetEndGameResumeText(string p_Text) { m_EndGameResumingText.text = p_Text; }
    public void SetCPUPlayerControlsVisibility(bool enable)
    {
        // Unity's implicit object test skips a button that is unassigned or destroyed.
        if (m_addCPUPlayers)
        {
            m_addCPUPlayers.gameObject.SetActive(enable);
        }

        if (m_removeCPUPlayers)
        {
            m_removeCPUPlayers.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Returns null when the player has no row; m_Players must already be built by
    /// UpdatePlayerList.
    /// </summary>
    public GameStatsPlayerObject GetPlayerObject(PhotonPlayer p_Player) {
        // find that player as an actor from our room
        var foundActor = m_Players.Keys.Where(iga => iga.PhotonPlayer != null && iga.PhotonPlayer == p_Player).FirstOrDefault();
        if (foundActor != null)
        {
            return m_Players[foundActor];
        }
        return null; 
    }

    public GameStatsPlayerObject GetPlayerObject(string guid)
    {
        // find that player as an actor from our room
        var foundActor = m_Players.Keys.Where(iga => iga.GUID == guid).FirstOrDefault();
        if (foundActor != null)
        {
            return m_Players[foundActor];
        }
        return null;
    }
    public void EnableRecordButtons(bool p_State) 
    { 
        m_EndGameViewReplayButton.gameObject.SetActive(p_State); 
        m_EndGameShareReplayButton.gameObject.SetActive(p_State); 
    }
}
