/*
 * Drives one client's side of a networked hide-and-seek match. It reacts to Photon room events,
 * runs the lobby, and moves the match through start countdown, hunter wait, play, end preparation,
 * end screen and restart. Each phase arrives as a PunRPC that re-initializes the shared
 * m_GameTimer with this game object and the name of the method that asks MasterClientHandler for
 * the next phase. Update ticks that timer every frame, and UpdateDynamicData republishes scores
 * once a second. Players are found by scanning scene Player objects, while Actors merges Photon
 * players with CPU players read from room properties.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using Hunts4Props.Controllers.AI;
using Hunts4Props.Models;
using System.Linq;

public class GameHandler : Photon.MonoBehaviour
{
    private static GameHandler m_Instance;
    /// <summary>
    /// Found by FindObjectOfType on first access and cached; while no GameHandler exists in the
    /// scene it stays null and is searched again on each access.
    /// </summary>
    public static GameHandler Instance { get { if (m_Instance == null) { m_Instance = FindObjectOfType<GameHandler>(); } return m_Instance; } }

    /// <summary>
    /// Set true by NetworkStartGame and false by NetworkPrepareEndGame; read through IsInGame.
    /// </summary>
    private bool m_InGame = false;

    /// <summary>
    /// One Timer reused for every phase: each phase RPC re-initializes it instead of creating a new
    /// one, and EndScreenHandler is handed this same instance.
    /// </summary>
    private Timer m_GameTimer;
    /// <summary>
    /// Set to -1 by InitializeLobby; NetworkEnableHunters sets it to the network time at which the
    /// hunters were released.
    /// </summary>
    private double m_GameStartTime;
    /// <summary>
    /// Set to -1 by InitializeLobby; NetworkEndGame stores the RPC time minus 2 seconds.
    /// </summary>
    private double m_GameEndTime;
    private Timer m_IdleTimer;

    /// <summary>
    /// IDs of the players present when the restart window opened; each ready report removes one,
    /// and null means no window is open.
    /// </summary>
    private List<int> m_PlayersWaitedForNextGame;

    /// <summary>
    /// Snapshot of scene Player objects taken in NetworkStartGame; null until the first match
    /// starts.
    /// </summary>
    private List<Player> m_Players;
    private Team m_Winner;

    /// <summary>
    /// Rebuilt on every read: first one GameActor per Photon player in playerList order, then one
    /// CPUActor per CPU player from the room properties.
    /// </summary>
    public List<IGameActor> Actors
    {
        get
        {
            List<IGameActor> actors = new List<IGameActor>();

            foreach (PhotonPlayer pp in PhotonNetwork.playerList)
            {
                GameActor actor = new GameActor();
                actor.PhotonPlayer = pp;
                actors.Add(actor);
            }
            CPUPlayerSessionData cpus = PhotonCustomPropertiesHelper.GetCPUPlayers();
            foreach (CPUPlayerData cpu in cpus.CPUPlayerList)
            {
                CPUActor actor = new CPUActor();
                actor.CPUPlayerData = cpu;
                actors.Add(actor);
            }
            return actors;
        }
    }


    // Use this for initialization
    void Start()
    {
        // Keeps frames running while the app is not focused, so the timer and the repeating
        // invokes carry on.
        Application.runInBackground = true;

        // Room events reach this object only through these delegates on PhotonEventHandler.
        PhotonEventHandler.Instance.joinedRoomDelegate += OnJoinedRoom;
        PhotonEventHandler.Instance.photonPlayerConnectedDelegate += OnPhotonPlayerConnected;
        PhotonEventHandler.Instance.photonPlayerDisconnectedDelegate += OnPhotonPlayerDisconnected;
        PhotonEventHandler.Instance.leftRoomDelegate += OnLeftRoom;
        PhotonEventHandler.Instance.photonPlayerPropertiesChangedDelegate += OnPhotonPlayerPropertiesChanged;
        PhotonEventHandler.Instance.masterClientSwitchedDelegate += OnMasterClientSwitched;

        TouchHandler.Instance.backButtonDelegate = SettingsHandler.Instance.QuitGame;

        // UpdateDynamicData runs at once and then every second for as long as this object lives.
        InvokeRepeating("UpdateDynamicData", 0f, 1f);
        m_GameTimer = new Timer();
    }

    // Update is called once per frame
    void Update()
    {

        // Every phase change is triggered through this timer, so nothing advances while Update is
        // not running.
        if (m_GameTimer != null)
        {
            m_GameTimer.Update();
        }
    }

    public void OnJoinedRoom()
    {
        Initialize();
    }

    public void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
    {
        ChatHandler.Instance.SendSystemMessage(PhotonCustomPropertiesHelper.GetPlayerDisplayName(newPlayer, true) + " has joined the room", true);
        MasterClientHandler.Instance.MasterCheckTeams(false, false);
    }

    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        ChatHandler.Instance.SendSystemMessage(PhotonCustomPropertiesHelper.GetPlayerDisplayName(player, true) + " has left the room", true);
        MasterClientHandler.Instance.MasterRemoveDisconnectedPlayer(player, false);
        // Setting this player to 0 hp for de-syncing
        Player playerObject = GetPlayerByOwnerID(player.ID);
        // No Player with the leaver's owner ID means only the chat message and the team steps run.
        if (playerObject != null)
        {
            playerObject.TakeDamage(100, string.Empty, true);
            Destroy(playerObject.gameObject);
        }
        MasterClientHandler.Instance.MasterCheckTeams(false, false);
    }

    public void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps)
    {

        PhotonPlayer player = playerAndUpdatedProps[0] as PhotonPlayer;
        ExitGames.Client.Photon.Hashtable changedProps = playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable;
    }

    public void OnLeftRoom()
    {
        // Leaving the room for any reason sends the client back to the Menu scene.
        SceneManager.LoadScene("Menu");
    }

    public void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        // Only private games end on a host change; a public game goes on with no action taken
        // here.
        if (PhotonCustomPropertiesHelper.IsPrivateGame())
        {
            Connector.Instance.Disconnect("The host left the game");
            return;
        }
    }

    /// <summary>
    /// Initialize the object/lobby
    /// </summary>
    private void Initialize()
    {

        // Making sure that the room is not "running" when it's not
        if (PhotonCustomPropertiesHelper.GetRoomGameState() != GameState.Lobby && PhotonNetwork.room.open)
        {
            // A room whose stored state is past the lobby but that is still open is closed before
            // this client leaves, so no further clients can join it.
            PhotonNetwork.room.open = false;
            Connector.Instance.Disconnect("The room has closed");
        }
        // Making sure that the current client is not the one too many
        if (PhotonNetwork.room.playerCount > PhotonNetwork.room.maxPlayers)
        {
            // playerCount includes this client, so with maxPlayers 8 a ninth joiner counts 9 and
            // disconnects.
            Connector.Instance.Disconnect("The room is full");
        }

        InitializeLobby();
    }

    /// <summary>
    /// Resets the lobby: lobby GUI, start and end times to -1, a refreshed player list, reset props
    /// and a master team check; p_ShowAd is true only when NetworkRestartGame finds an interstitial
    /// ready.
    /// </summary>
    private void InitializeLobby(bool p_ShowAd = false)
    {
        GUIHandler.Instance.SetForLobby();

        m_GameEndTime = -1;
        m_GameStartTime = -1;

        PlayerListHandler.Instance.UpdatePlayerList();

        PropHandler.Instance.ResetProps();

        MasterClientHandler.Instance.MasterCheckTeams(true, false);

        if (p_ShowAd)
        {
            // The ad is requested one second later through Invoke, not within this call.
            Invoke("ShowInterstitial", 1f);
        }

        // The force button is offered only after a restart and only when no ad is pending; with an
        // ad, OnInterstitialShown repeats this check once the ad reports as shown.
        GUILobbyHandler.Instance.CheckForceButton(PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.GameRestart && !p_ShowAd);
    }


    private void ShowInterstitial()
    {
        // Subscribed just before showing and removed in the handler or at destroy, so each ad fires
        // the callback once, also after an ad that never showed.
        MoPubManager.OnInterstitialShownEvent -= OnInterstitialShown;
        MoPubManager.OnInterstitialShownEvent += OnInterstitialShown;
        AdHandler.Instance.ShowInterstitial();
    }

    private void OnInterstitialShown(string adUnitId)
    {
        // A null GUILobbyHandler skips the button check, but the handler still unsubscribes below.
        if (GUILobbyHandler.Instance != null)
        {
            GUILobbyHandler.Instance.CheckForceButton(PhotonCustomPropertiesHelper.GetRoomGameState() == GameState.GameRestart);
        }
        MoPubManager.OnInterstitialShownEvent -= OnInterstitialShown;
    }

    void OnDestroy()
    {
        // The event is static on MoPubManager, so unsubscribing here stops it from calling into a
        // destroyed object.
        MoPubManager.OnInterstitialShownEvent -= OnInterstitialShown;
    }

    [PunRPC]
    private void NetworkTeamUpdated()
    {
        // Any team change refreshes the local player list.
        PlayerListHandler.Instance.UpdatePlayerList();
    }

    public void ForceStartGame()
    {
        // Called in this class when every listed player has reported ready, or when the restart
        // window closes after the master reported ready.
        MasterClientHandler.Instance.MasterInitStartGame(false);
    }

    [PunRPC]
    public void NetworkInitStartGame(double p_Time)
    {
        // Starts the lobby countdown of GameLobbyStartTimeDuration measured from the sender's
        // p_Time; when it runs out, InitStartGameTimeExpired is the named method.
        m_GameTimer.Initialize(p_Time, DefaultSettings.GameLobbyStartTimeDuration, gameObject, "InitStartGameTimeExpired");
        GUIHandler.Instance.SetForStartGame();
    }

    public void InitStartGameTimeExpired()
    {
        // The countdown has run out, so the master is asked to start the match.
        MasterClientHandler.Instance.MasterStartGame(false);
    }

    [PunRPC]
    private void NetworkStartGame(double p_Time)
    {
        m_InGame = true;
        // Hunter wait of GameHunterWaitScreenTime measured from p_Time, with HunterWaitTimeExpired
        // as the named method.
        m_GameTimer.Initialize(p_Time, DefaultSettings.GameHunterWaitScreenTime, gameObject, "HunterWaitTimeExpired");
        GUIHandler.Instance.SetForPrepareGame();



        // A player without a team watches as a spectator; everyone on a team gets the hunter wait
        // screen, started from the same p_Time.
        if (PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player) == Team.none)
        {
            GUIHandler.Instance.SetForSpectator();
            SpectatorHandler.Instance.ChangeSpectator();
        } else
        {
            HunterWaitingTimeHandler.Instance.Initialize(p_Time);
        }
        // Props hide the banner now; everyone else hides it in NetworkEnableHunters.
        if (PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player) == Team.prop)
        {
            AdHandler.Instance.HideBanner();
        }

        m_Players = new List<Player>();
        // Snapshot of the Player objects that exist at this moment; Players spawned later are not
        // in m_Players.
        m_Players.AddRange(FindObjectsOfType<Player>());


        Team team = PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player);
        

        // Only the local player's games-played stat is counted here; a spectator counts nothing.
        if (team == Team.hunter)
        {
            PlayerStatsHandler.Instance.AddScore(PlayerStat.hunter_gamesPlayed, 1);
        }
        else if (team == Team.prop)
        {
            PlayerStatsHandler.Instance.AddScore(PlayerStat.survivor_gamesPlayed, 1);
        }

        // CPU stats are kept locally by GUID. A CPU whose Team string is anything other than
        // "hunter" counts as a survivor, and its updated score is written back into its
        // CPUPlayerData.
        foreach (IGameActor actor in Actors)
        {
            if (actor.CPUPlayerData != null)
            {
                PlayerStat stat = (actor.CPUPlayerData.Team == Team.hunter.ToString()) ? PlayerStat.hunter_gamesPlayed : PlayerStat.survivor_gamesPlayed;
                PlayerStatsHandler.Instance.AddAIScore(actor.GUID, stat, 1);
                PlayerStatsHandler.Instance.SetScoreToCPUPlayerData(actor.CPUPlayerData);
            }
        }

        PlayerListHandler.Instance.UpdatePlayerList();
    }

    public void HunterWaitTimeExpired()
    {
        // The hunter wait has run out, so the master is asked to release the hunters.
        MasterClientHandler.Instance.MasterEnableHunters(false);
    }

    [PunRPC]
    public void NetworkEnableHunters(double p_Time)
    {
        if (m_GameTimer == null) m_GameTimer = new Timer();
        this.m_GameStartTime = p_Time;
        // Match length comes from the room property "duration" in minutes, which must be stored as
        // an int for the cast: 5 gives 300 seconds, with GameTimeExpired as the named method.
        m_GameTimer.Initialize(p_Time, (int)PhotonNetwork.room.customProperties["duration"] * 60f, gameObject, "GameTimeExpired");
        // Only team members close the wait screen and regain control; spectators skip
        // Player.MyPlayer.
        if (PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player) != Team.none)
        {
            HunterWaitingTimeHandler.Instance.Disable();
            Player.MyPlayer.CanControl = true;
        }
        // Only the master client starts the CPU controllers, so PlayAI runs on one client.
        if (PhotonNetwork.player.IsMasterClient)
        {
            List<AIController> cpus = FindObjectsOfType<AIController>().ToList();

            foreach (AIController cpu in cpus)
            {
                cpu.PlayAI();
            }
        }
        AdHandler.Instance.HideBanner();
        // The alive check is broadcast right after release; AddGameTime then adds ten seconds of
        // play time every ten seconds until NetworkPrepareEndGame cancels it.
        CheckAlivePlayers();
        InvokeRepeating("AddGameTime", 10f, 10f);
    }

    public void MyPlayerDie()
    {
        GUIHandler.Instance.SetForSpectator();
    }

    public void PlayerDie(string p_PlayerKilledGUID, string p_PlayerKilledByGUID)
    {
        // A death with no killer GUID produces no chat line and no kill statistics.
        if (string.IsNullOrEmpty(p_PlayerKilledByGUID))
        {
            return;
        }

        Team myTeam = PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player);
        Team playerKilledTeam = PhotonCustomPropertiesHelper.GetPlayerTeam(p_PlayerKilledGUID, Instance.Actors);
        Team playerKilledByTeam = PhotonCustomPropertiesHelper.GetPlayerTeam(p_PlayerKilledByGUID, Instance.Actors);

        // Each client colors its own team as ally: a hunter sees hunters in the ally color and
        // props in the enemy color, while a prop or a spectator sees props as ally and hunters as
        // enemy.
        Color32 allyColor = DefaultSettings.ChatColors[(myTeam != Team.hunter) ? DefaultSettings.ChatAllyColor : DefaultSettings.ChatEnemyColor];
        Color32 enemyColor = DefaultSettings.ChatColors[(myTeam == Team.hunter) ? DefaultSettings.ChatAllyColor : DefaultSettings.ChatEnemyColor];

        string nickNameKilled = PhotonCustomPropertiesHelper.GetPlayerDisplayName(p_PlayerKilledGUID);
        string nickNameKilledBy = PhotonCustomPropertiesHelper.GetPlayerDisplayName(p_PlayerKilledByGUID);

        nickNameKilled = string.IsNullOrEmpty(nickNameKilled) ? "Unknown" : nickNameKilled;
        nickNameKilledBy = string.IsNullOrEmpty(nickNameKilledBy) ? "Unknown" : nickNameKilledBy;

        string killedParsed = "<color=" + SystemHandeler.Instance.RGBToHex((playerKilledTeam == Team.prop) ? allyColor : enemyColor) + ">" + nickNameKilled + "</color>";   
        string killedByParsed = "<color=" + SystemHandeler.Instance.RGBToHex((playerKilledByTeam == Team.prop) ? allyColor : enemyColor) + ">" + nickNameKilledBy + "</color>";
        

        string message = null;
        // The same GUID for victim and killer counts as a suicide, with the prefix picked by the
        // victim's team; a victim with team none leaves message null.
        if (p_PlayerKilledGUID == p_PlayerKilledByGUID)
        {
            if (playerKilledTeam == Team.prop)
            {
                message = killedParsed + " " + DefaultSettings.ChatPropSuicidePrefix;
            }
            else if (playerKilledTeam == Team.hunter)
            {
                message = killedParsed + " " + DefaultSettings.ChatHunterSuicidePrefix;
            }
        } else if (playerKilledTeam == Team.prop)
        {
            message = killedByParsed + " " + DefaultSettings.ChatHunterKillPropPrefix + " " + killedParsed;
        } else if (playerKilledTeam == Team.hunter)
        {
            message = killedByParsed + " " + DefaultSettings.ChatPropKillHunterPrefix + " " + killedParsed;;
        }

        ChatHandler.Instance.SendSystemMessage(message, false);
        PlayerListHandler.Instance.UpdatePlayer(p_PlayerKilledGUID);
        PlayerListHandler.Instance.UpdatePlayer(p_PlayerKilledByGUID);

        GameStatsPlayerObject playerKilledObject = PlayerListHandler.Instance.GetPlayerObject(p_PlayerKilledGUID);
        GameStatsPlayerObject playerKilledByObject = PlayerListHandler.Instance.GetPlayerObject(p_PlayerKilledByGUID);
        // The victim's board entry records the killer's name, and the killer's entry records the
        // victim's name.
        playerKilledObject.SetKilledBy(nickNameKilledBy);
        playerKilledByObject.AddKill(nickNameKilled);
    }

    public void CheckAlivePlayers()
    {
        // AllBufferedViaServer sends the call through the server to every client, the sender
        // included, and buffers it for clients that join later.
        photonView.RPC("NetworkCheckAlivePlayers", PhotonTargets.AllBufferedViaServer);
    }

    [PunRPC]
    public void NetworkCheckAlivePlayers()
    {
        // Every receiving client passes the request on to MasterClientHandler.
        MasterClientHandler.Instance.MasterCheckAlivePlayers(false);
    }

    public void GameTimeExpired()
    {
        // Running out of match time makes the props the winner.
        PrepareEndGame(Team.prop);
    }

    public void PrepareEndGame(Team p_Team)
    {
        // The team travels as a byte and is cast back to Team on arrival.
        this.photonView.RPC("PrepareEndGameNetwork", PhotonTargets.AllBufferedViaServer, (byte)p_Team);
    }

    [PunRPC]
    void PrepareEndGameNetwork(byte p_Winner)
    {
        MasterClientHandler.Instance.MasterPrepareEndGame((Team)p_Winner, false);
    }

    [PunRPC]
    public void NetworkPrepareEndGame(byte p_Winner)
    {
        this.m_Winner = (Team)p_Winner;
        m_InGame = false;

        // The local player stops taking input, and its OnDestroy runs directly without the object
        // being destroyed.
        if (Player.MyPlayer != null)
        {
            Player.MyPlayer.CanControl = false;
            Player.MyPlayer.OnDestroy();
        }

        GUIHandler.Instance.SetForPrepareEndGame();
        // A fixed two-second pause measured from this client's PhotonNetwork.time, not from a
        // sender timestamp as in the other phases.
        m_GameTimer.Initialize(PhotonNetwork.time, 2d, gameObject, "PrepareEndGameTimerExpired");

        CancelInvoke("AddGameTime");
        // Games played goes up once per client at each match end.
        Preferences.Instance.GamesPlayed++;
    }

    public void PrepareEndGameTimerExpired()
    {
        MasterClientHandler.Instance.MasterEndGame(m_Winner, false);
    }

    [PunRPC]
    void NetworkEndGame(double p_Time, byte p_WinningTeam)
    {
        // The stored end time lies 2 seconds before p_Time, the same length as the prepare-end
        // pause: a p_Time of 500.0 stores 498.0.
        m_GameEndTime = p_Time - 2d;

        // Sorting players on score
        List<PhotonPlayer> players = new List<PhotonPlayer>();
        // Only players with a team take part in the ordering.
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            Team team = PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.playerList[i]);
            if (team != Team.none)
            {
                players.Add(PhotonNetwork.playerList[i]);
            }
        }
        // Exchange sort over all pairs: players[y] and players[x] swap when y has the higher
        // score, or when y is on the winning team and x is not. With scores 10 then 20, the step
        // y=1, x=0 swaps them to 20, 10. A missing key counts as score 0 and team none.
        for (int y = 0; y < players.Count; y++)
        {
            for (int x = 0; x < players.Count; x++)
            {

                float score = 0, otherScore = 0;
                Team team = Team.none, otherTeam = Team.none;
                ExitGames.Client.Photon.Hashtable customProps = players[y].customProperties;
                if (customProps.ContainsKey("score"))
                {
                    // The stored score must be a boxed float and the team a value castable to
                    // Team, or these casts throw.
                    score = (float)customProps["score"];
                }
                if (customProps.ContainsKey("team"))
                {
                    team = (Team)customProps["team"];
                }
                customProps = players[x].customProperties;
                if (customProps.ContainsKey("score"))
                {
                    otherScore = (float)customProps["score"];
                }
                if (customProps.ContainsKey("team"))
                {
                    otherTeam = (Team)customProps["team"];
                }

                if ((score > otherScore) || ((byte)team == p_WinningTeam) && ((byte)otherTeam != p_WinningTeam))
                {
                    PhotonPlayer temp = players[y];
                    players[y] = players[x];
                    players[x] = temp;
                }
            }
        }
        int[] playerIDs = new int[players.Count];
        for (int i = 0; i < players.Count; i++)
        {
            playerIDs[i] = players[i].ID;
        }

        // The end screen lasts GameEndScreenScreenDuration from p_Time, with EndScreenTimeExpired
        // as the named method; EndScreenHandler reads this same timer for its countdown text.
        m_GameTimer.Initialize(p_Time, DefaultSettings.GameEndScreenScreenDuration, gameObject, "EndScreenTimeExpired");


        GUIHandler.Instance.SetForEndGame();
        EndScreenHandler.Instance.Initialize(m_GameTimer);
        // Scores are saved locally at every match end.
        PlayerStatsHandler.Instance.SaveScores();

    }

    public void EndScreenTimeExpired()
    {
        MasterClientHandler.Instance.MasterRestartGame(false);
    }


    [PunRPC]
    public void NetworkRestartGame(double p_Time)
    {
        // The restart window lasts GameRestartGameDuration from p_Time, and the lobby reopens with
        // an ad only if one is ready.
        m_GameTimer.Initialize(p_Time, DefaultSettings.GameRestartGameDuration, gameObject, "RestartGameTimeExpired");

        InitializeLobby(AdHandler.Instance.IsInterstitialReady());

        // Every player in the room at this moment must report ready for the early start; players
        // who join later are not waited for.
        m_PlayersWaitedForNextGame = new List<int>();
        for (int i = 0; i < PhotonNetwork.playerList.Length; i++)
        {
            m_PlayersWaitedForNextGame.Add(PhotonNetwork.playerList[i].ID);
        }
    }

    public void RestartGameTimeExpired()
    {
        // If the master reported ready, the next match is force-started anyway; otherwise the
        // master closes the restart window.
        if (m_PlayersWaitedForNextGame != null && PhotonNetwork.masterClient != null && !m_PlayersWaitedForNextGame.Contains(PhotonNetwork.masterClient.ID))
        {
            ForceStartGame();
        } else if (MasterClientHandler.Instance != null)
        {
            // A list already nulled because every player reported ready also lands here once the
            // timer runs out.
            MasterClientHandler.Instance.MasterRestartGameEnded(false);
        }
        // The window is over, so a ready report arriving later is ignored.
        m_PlayersWaitedForNextGame = null;
    }

    public void SendReadyForNextGame()
    {
        // Buffered through the server, so every client, the sender included, removes this ID from
        // its own list.
        this.photonView.RPC("RecieveReadyForNextGame", PhotonTargets.AllBufferedViaServer, PhotonNetwork.player.ID);
    }

    [PunRPC]
    public void RecieveReadyForNextGame(int p_ID)
    {
        if (m_PlayersWaitedForNextGame == null) return;
        // Removing an unknown or repeated ID changes nothing; once the list empties, it is cleared
        // and the next match is started a single time.
        m_PlayersWaitedForNextGame.Remove(p_ID);
        if (m_PlayersWaitedForNextGame.Count == 0)
        {
            m_PlayersWaitedForNextGame = null;
            ForceStartGame();
        }
    }

    [PunRPC]
    public void NetworkRestartGameEnded(double p_Time)
    {
        // The restart window closed without an early start, so the force button is hidden.
        GUILobbyHandler.Instance.CheckForceButton(false);
    }

    public bool IsInGame()
    {
        return m_InGame;
    }

    /* Getters */
    public Timer GetGameTimer()
    {
        return m_GameTimer;
    }

    public double GetGameStartTime()
    {
        return m_GameStartTime;
    }

    public double GetEndTime()
    {
        return m_GameEndTime;
    }

    /// <summary>
    /// Counts living scene Players by subclass and returns {hunters, survivors} at index 0 and 1; a
    /// Player of neither subclass is not counted.
    /// </summary>
    public int[] GetAlivePlayers()
    {
        List<Player> players = new List<Player>();
        players.AddRange(FindObjectsOfType<Player>());

        int survivors = 0, hunters = 0;
        for (int i = 0; i < players.Count; i++)
        {
            Player player = players[i];
            if (player.IsDead()) continue;
            if (player is PlayerHunter)
            {
                hunters++;
            }
            else if (player is PlayerSurvivor)
            {
                survivors++;
            }
        }

        Team team = PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player);

        return new int[] { hunters, survivors };
    }


    private void UpdateDynamicData()
    {
        PhotonPlayer me = PhotonNetwork.player;
        ExitGames.Client.Photon.Hashtable customProps = me.customProperties;
        // The local scores are published under "scores" in this player's custom properties once a
        // second.
        if (!customProps.ContainsKey("scores"))
        {
            customProps.Add("scores", PlayerStatsHandler.Instance.GetScoresPUN());
        } else
        {
            customProps["scores"] = PlayerStatsHandler.Instance.GetScoresPUN();
        }

        me.SetCustomProperties(customProps);

        // Only the master refreshes the CPU scores and writes the CPU list back to the room
        // properties.
        if (PhotonNetwork.isMasterClient) {
            CPUPlayerSessionData datas = PhotonCustomPropertiesHelper.GetCPUPlayers();
            foreach (CPUPlayerData d in datas.CPUPlayerList)
            {
                PlayerStatsHandler.Instance.SetScoreToCPUPlayerData(d);
            }

            PhotonCustomPropertiesHelper.SetCPUPlayers(datas);
        }
        

        if (PhotonNetwork.inRoom)
        {
            PlayerListHandler.Instance.UpdatePlayerList();
        }
    }

    public Player GetPlayerByOwnerID(int p_OwnerID)
    {
        Player retVal = null;
        Player[] p = FindObjectsOfType<Player>();
        // The loop stops at the first Player whose owner ID matches, and returns null when none
        // does.
        for (int i = 0; i < p.Length && retVal == null; i++)
        {
            if (p[i].GetOwnerID() == p_OwnerID)
            {
                retVal = p[i];
            }
        }
        return retVal;
    }

    public Player GetPlayerByGUID(string p_Guid)
    {
        Player[] p = FindObjectsOfType<Player>();

        // Returns the first Player whose ActorData GUID equals p_Guid, or null.
        return p.Where(pr => pr.ActorData.GUID == p_Guid).FirstOrDefault();
    }

    private void AddGameTime()
    {
        Preferences.Instance.SecondsPlayed += 10;
    }

    public bool IsMyPrivateGame()
    {
        string myid = FacebookHandler.Instance.GetUserID();
        // A private game counts as mine when the room name equals my Facebook user ID; a null ID
        // gives false.
        return PhotonCustomPropertiesHelper.IsPrivateGame() && myid != null && myid == PhotonNetwork.room.name;
    }

    public List<Player> GetPlayerList()
    {
        // Null before the first match; otherwise the snapshot taken in NetworkStartGame.
        return m_Players;
    }
}
