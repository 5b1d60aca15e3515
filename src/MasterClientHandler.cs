/*
 * Runs room-wide game-state changes so that only the master client carries them out. Each public
 * Master* method called without p_IsMasterClient first checks the room game state (where it has a
 * check). It then calls PingMasterClient with a callback that calls the same method again with
 * true. The ping goes to everyone, and only the master answers. If the caller is itself the
 * master, MasterClientPing runs the callback at once. If no answer arrives within the timeout
 * while the same master is in place, the caller makes itself master, and OnMasterClientSwitched
 * runs the callback. Confirmed calls move the state along Lobby, LobbyStarting, GameStarting,
 * Game, GameEnding, GameEnd, GameRestart and back to Lobby, each time with a server-buffered RPC
 * on GameHandler.
 */
using System.Collections.Generic;
using UnityEngine;
using Hunts4Props.Models;

public class MasterClientHandler : Photon.MonoBehaviour {

	private static MasterClientHandler m_Instance;
	/// <summary>
	/// Finds the scene instance on first access and caches it; stays null while none exists.
	/// </summary>
	public static MasterClientHandler Instance {
		get {
			if (m_Instance == null) m_Instance = FindObjectOfType<MasterClientHandler> ();
			return m_Instance;
		}
	}

	public Player m_PlayerHunterPrefab;
	public Player m_PlayerSurvivorPrefab;
	
	/// <summary>
	/// Seconds of PhotonNetwork.time; used both for the sender's response timer and for the master
	/// discarding stale pings.
	/// </summary>
	private double m_MasterClientPingTimeout = 2;
	private double m_MasterClientStartPing;
	private Timer m_MasterClientResponseTimer;
	/// <summary>
	/// Master as it was when the ping went out, so a timeout only takes over if nobody switched the
	/// master in the meantime.
	/// </summary>
	private PhotonPlayer m_MasterClientCurrent;
	public delegate void MasterClientSwitchDelegate ();
	/// <summary>
	/// Holds a single pending action; a newer ping replaces it, so overlapping pings keep only the
	/// last callback.
	/// </summary>
	private MasterClientSwitchDelegate masterClientSwitchedCallback;
	
	private void Start () {
		PhotonEventHandler.Instance.masterClientSwitchedDelegate += OnMasterClientSwitched;
	}
	
	private void Update () {
		if (m_MasterClientResponseTimer != null) m_MasterClientResponseTimer.Update ();
	}
	
	/// <summary>
	/// Fires when this client has become master, including after its own SetMasterClient in
	/// MasterClientResponseTimeout, and runs whatever action is still pending.
	/// </summary>
	private void OnMasterClientSwitched (PhotonPlayer newMasterClient) {
		if (PhotonNetwork.isMasterClient) {
			if (masterClientSwitchedCallback != null) masterClientSwitchedCallback ();
		}
	}
	
	/// <summary>
	/// Records the send time, arms a timer named after MasterClientResponseTimeout, and stores the
	/// action for whichever path confirms mastership first. Example: sent at time 100.0 with the 2
	/// second timeout; a master answering at 100.3 clears the timer, while silence until about
	/// 102.0 lets the timeout take over.
	/// </summary>
	public void PingMasterClient (MasterClientSwitchDelegate p_Callback) {
		m_MasterClientStartPing	= PhotonNetwork.time;
		m_MasterClientResponseTimer = new Timer ();
		m_MasterClientResponseTimer.Initialize (m_MasterClientStartPing, m_MasterClientPingTimeout, gameObject, "MasterClientResponseTimeout", false);
		m_MasterClientCurrent = PhotonNetwork.masterClient;
		masterClientSwitchedCallback = p_Callback;
		// Sent to All so the current master receives it wherever it is, including when the sender
		// is the master itself.
		photonView.RPC ("MasterClientPing", PhotonTargets.All, PhotonNetwork.player.ID, m_MasterClientStartPing);
	}
	
	[PunRPC]
	private void MasterClientPing (int p_PhotonPlayerID, double p_Time) {
		// Only the master answers; every other receiver ignores the ping.
		if (!PhotonNetwork.isMasterClient) return;
		// Pings older than the timeout are dropped, since by then the sender's own timer may
		// already have fired.
		if (PhotonNetwork.time - p_Time < m_MasterClientPingTimeout) {
			// The master pinged itself, so the action runs now and is cleared so it cannot run a
			// second time.
			if (p_PhotonPlayerID == PhotonNetwork.player.ID) {
				if (masterClientSwitchedCallback != null) {
					masterClientSwitchedCallback ();
					masterClientSwitchedCallback = null;
				}
			}
			// The reply goes only to the pinging player and stops its timeout there.
			photonView.RPC ("MasterClientResponse", PhotonPlayer.Find (p_PhotonPlayerID));
		}
	}
	
	[PunRPC]
	private void MasterClientResponse () {
		// Dropping the timer stops Update from advancing it, so the timeout never fires; the
		// pending action is discarded.
		m_MasterClientResponseTimer = null;
		masterClientSwitchedCallback = null;
	}
	
	private void MasterClientResponseTimeout () {
		// The master already changed since the ping, so this client does not take over.
		if (m_MasterClientCurrent != PhotonNetwork.masterClient) return;
		// Claims mastership for this client; the switch event then reaches OnMasterClientSwitched,
		// which runs the pending action.
		PhotonNetwork.SetMasterClient (PhotonNetwork.player);
	}
	
	/// <summary>
	/// Assigns teams on the master. Without p_Init, it keeps existing teams and places unassigned
	/// players. With p_Init, every player who fits is moved to the other team, CPU players
	/// included. Players beyond capacity lose their team. Unassigned players then join the smaller
	/// side, with ties going to hunter. A full room starts the game.
	/// </summary>
	public void MasterCheckTeams (bool p_Init=false, bool p_IsMasterClient=false) {
		if (!p_IsMasterClient) {
			if (PhotonCustomPropertiesHelper.GetRoomGameState () != GameState.Lobby && PhotonCustomPropertiesHelper.GetRoomGameState () != GameState.GameRestart) return;
			PingMasterClient (() => {
				MasterCheckTeams (p_Init, true);
			});
			return;
		}
		int survivors = 0;
		// With DEBUG_START_AS_PROP, counting starts as if one hunter seat were already taken,
		// which tilts assignment toward prop.
		int hunters = DefaultSettings.DEBUG_START_AS_PROP ? 1 : 0;
		List<PhotonPlayer> noassigement = new List<PhotonPlayer> ();

		if (!p_Init) {
			foreach (PhotonPlayer player in PhotonNetwork.playerList) {
				Team team = PhotonCustomPropertiesHelper.GetPlayerTeam (player);
				if (team == Team.hunter)
					hunters++;
				else if (team == Team.prop)
					survivors++;
				else
					noassigement.Add (player);
			}
		}else{
			foreach (PhotonPlayer player in PhotonNetwork.playerList) {
				// Capacity is checked before each player, so players listed after MaxPlayers is
				// reached are set to none.
				if (hunters + survivors < PhotonNetwork.room.MaxPlayers) {
					Team team  = PhotonCustomPropertiesHelper.GetPlayerTeam (player);
					if (team == Team.hunter){
						PhotonCustomPropertiesHelper.SetPlayerTeam (player, Team.prop);
						survivors++;
					}else if (team == Team.prop){
						PhotonCustomPropertiesHelper.SetPlayerTeam (player, Team.hunter);
						hunters++;
					}else
						noassigement.Add (player);
				}else{
					PhotonCustomPropertiesHelper.SetPlayerTeam (player, Team.none);
				}
			}
			CPUPlayerSessionData cpuData =  PhotonCustomPropertiesHelper.GetCPUPlayers ();
			// CPU teams are stored as strings, so they are swapped by comparing against the enum
			// names; any other string is left as is, and the data is written back afterwards.
			foreach (CPUPlayerData d in cpuData.CPUPlayerList){
				if(d.Team == Team.hunter.ToString()) 
					d.Team = Team.prop.ToString();
				else if(d.Team == Team.prop.ToString()) 
					d.Team = Team.hunter.ToString();
			}
			PhotonCustomPropertiesHelper.SetCPUPlayers (cpuData);
		}

		for (int i = 0; i < noassigement.Count; i++) {
			PhotonPlayer player = noassigement [i];
			// Unassigned players that no longer fit stay without a team.
			if (hunters + survivors < PhotonNetwork.room.MaxPlayers) {
				// Joins the smaller side; on a tie the player becomes hunter. Example: 2 hunters,
				// 1 prop, players A and B unassigned. A becomes prop (1<2), making it 2/2, then B
				// becomes hunter.
				if (survivors < hunters) {
					PhotonCustomPropertiesHelper.SetPlayerTeam (player, Team.prop);
					survivors++;
				} else {
					PhotonCustomPropertiesHelper.SetPlayerTeam (player, Team.hunter);
					hunters++;
				}
			}
		}
		PhotonCustomPropertiesHelper.ClampCPUPlayers ();
		GameHandler.Instance.photonView.RPC ("NetworkTeamUpdated", PhotonTargets.All);

		// Calls MasterInitStartGame without the flag, so that call re-checks the state and pings
		// the master again.
		if (hunters+survivors==PhotonNetwork.room.maxPlayers){
			MasterInitStartGame();
		}
	}
	
	/// <summary>
	/// Only from Lobby or GameRestart. The master marks LobbyStarting, evens teams, closes the
	/// room, then broadcasts the start with its current time.
	/// </summary>
	public void MasterInitStartGame (bool p_IsMasterClient=false) {
		if (!p_IsMasterClient) {
			if (PhotonCustomPropertiesHelper.GetRoomGameState () != GameState.Lobby && PhotonCustomPropertiesHelper.GetRoomGameState () != GameState.GameRestart) return;
			PingMasterClient (() => {
				MasterInitStartGame (true);
			});
			return;
		}
		PhotonCustomPropertiesHelper.SetRoomGameState (GameState.LobbyStarting);
		MasterEvenOutTeams (true);
		// Closing the room stops new players joining after teams are fixed; MasterRestartGameEnded
		// opens it again.
		PhotonNetwork.room.open = false;
		GameHandler.Instance.photonView.RPC ("NetworkInitStartGame", PhotonTargets.AllBufferedViaServer, PhotonNetwork.time);
	}
	
	/// <summary>
	/// On any client other than the master this returns without pinging. Players move from the
	/// larger team to the smaller, each move cutting the gap by 2, until it is 1 or less. Example:
	/// 5 hunters and 1 prop gives a gap of 4; two moves make it 3/3. With 4 and 1 the gap is 3; one
	/// move makes it 3/2.
	/// </summary>
	public void MasterEvenOutTeams (bool p_IsMasterClient=false) {
		if (!p_IsMasterClient) return;
		//Count current team sizes
		int survivors = 0; int hunters = 0;
		for (int i=0;i<PhotonNetwork.playerList.Length;i++) {
			Team team = PhotonCustomPropertiesHelper.GetPlayerTeam (PhotonNetwork.playerList [i]);
			if (team == Team.prop) survivors++;
			else if (team == Team.hunter) hunters++;
		}
		//Move players in the team with mostest member until teams are even
		int diff = Mathf.Abs (hunters-survivors);
		// On a tie prop counts as the larger side, but the gap is 0, so the loop breaks before
		// moving anyone.
		Team currentTeam = hunters > survivors ? Team.hunter : Team.prop;
		Team movedTeam = hunters > survivors ? Team.prop : Team.hunter;
		// Walks the player list from the end, so later-listed players are the ones moved.
		for (int i=PhotonNetwork.playerList.Length-1;i>=0;i--) {
			if (diff <=1) break;
			if (PhotonCustomPropertiesHelper.GetPlayerTeam (PhotonNetwork.playerList [i]) != currentTeam) continue;
			PhotonCustomPropertiesHelper.SetPlayerTeam (PhotonNetwork.playerList [i], movedTeam);
			diff-=2;
		}
	}
	
	/// <summary>
	/// Only from LobbyStarting. Spawns every actor before marking GameStarting and broadcasting the
	/// start time.
	/// </summary>
	public void MasterStartGame (bool p_IsMasterClient=false) {
		if (!p_IsMasterClient) {
			if (PhotonCustomPropertiesHelper.GetRoomGameState () != GameState.LobbyStarting) return;
			PingMasterClient (() => {
				MasterStartGame (true);
			});
			return;
		}
		MasterSpawnPlayers (p_IsMasterClient);
		PhotonCustomPropertiesHelper.SetRoomGameState (GameState.GameStarting);
		GameHandler.Instance.photonView.RPC ("NetworkStartGame", PhotonTargets.AllBufferedViaServer, PhotonNetwork.time);
	}
	
	/// <summary>
	/// Splits spawn points by team, then gives each actor with a team the next spawn of its side in
	/// round-robin order. Example: 2 prop spawns and 3 props use spawns 0, 1, 0. At least one spawn
	/// must exist for every team that has actors.
	/// </summary>
	private void MasterSpawnPlayers (bool p_IsMasterClient=false) {
		if (!p_IsMasterClient) return;
		Spawn[] spawns = FindObjectsOfType<Spawn> ();
		List<Spawn> survivorSpawns = new List<Spawn> ();
		List<Spawn> hunterSpawns = new List<Spawn> ();
		for (int i=0;i<spawns.Length;i++) {
			if (spawns[i].m_Team == (int)Team.prop) survivorSpawns.Add (spawns[i]);
			else if (spawns[i].m_Team == (int)Team.hunter) hunterSpawns.Add (spawns[i]);
		}
		int hunterSpawning = 0;
		int survivorSpawning = 0;
		List<IGameActor> actors = GameHandler.Instance.Actors;
		foreach(IGameActor actor in actors){
			Team team = PhotonCustomPropertiesHelper.GetPlayerTeam (actor.GUID, actors);
			if (team == Team.none) continue;
			Vector3 pos = Vector3.zero;
			if (team == Team.prop) {
				pos = survivorSpawns[survivorSpawning].transform.position;
				// Raises the position by half the prefab's capsule height, so the collider's base
				// rests on the spawn point rather than its centre.
				pos.y += m_PlayerSurvivorPrefab.GetComponent<CapsuleCollider>().height * 0.5f;
				survivorSpawning++;
				survivorSpawning%=survivorSpawns.Count;
			} else if (team == Team.hunter){
				pos = hunterSpawns [hunterSpawning].transform.position;
				pos.y += m_PlayerHunterPrefab.GetComponent<CapsuleCollider>().height * 0.5f;
				hunterSpawning++;
				hunterSpawning%=hunterSpawns.Count;
			}
			bool isCPU = actor is CPUActor;
			// Created as a scene object. The instantiation data is, in order: the CPU data ID or
			// the Photon player ID, the CPU flag, the CPU data as JSON (an empty CPUPlayerData for
			// humans), and the actor's GUID string.
			GameObject go = PhotonNetwork.InstantiateSceneObject (team == Team.hunter ? m_PlayerHunterPrefab.name : m_PlayerSurvivorPrefab.name, pos, Quaternion.identity, 0, 
			                                                      new object[] {	isCPU ? (actor as CPUActor).CPUPlayerData.ID : (actor as GameActor).PhotonPlayer.ID,
																			   		isCPU,
																			   		JsonUtility.ToJson(actor.CPUPlayerData != null ? actor.CPUPlayerData : new CPUPlayerData()),
																			   		actor.GUID.ToString()});
			// Human players receive ownership of their object; CPU objects stay scene-owned.
			if (!isCPU) {
				go.GetComponent<PhotonView>().TransferOwnership((actor as GameActor).PhotonPlayer);
			}
		}
	}
	
	/// <summary>
	/// Only from GameStarting. Marks the state Game and broadcasts the time the hunters are
	/// enabled.
	/// </summary>
	public void MasterEnableHunters (bool p_IsMasterClient=false) {
		if (!p_IsMasterClient) {
			if (PhotonCustomPropertiesHelper.GetRoomGameState () != GameState.GameStarting) return;
			PingMasterClient (() => {
				MasterEnableHunters (true);
			});
			return;
		}
		PhotonCustomPropertiesHelper.SetRoomGameState (GameState.Game);
		GameHandler.Instance.photonView.RPC ("NetworkEnableHunters", PhotonTargets.AllBufferedViaServer, PhotonNetwork.time);
	}
	
	/// <summary>
	/// Has no state check. The player object is looked up by the Photon ID as its GUID. It is dealt
	/// 100 damage, then the player's RPCs and networked objects are removed. The alive count is
	/// rechecked even when no object was found.
	/// </summary>
	public void MasterRemoveDisconnectedPlayer (PhotonPlayer p_Player, bool p_IsMasterClient=false) {
		if (!p_IsMasterClient) {
			PingMasterClient (() => {
				MasterRemoveDisconnectedPlayer (p_Player, true);
			});
			return;
		}
		Player player = GameHandler.Instance.GetPlayerByGUID (p_Player.ID.ToString());
		if (player != null) {
			player.TakeDamage(100f, string.Empty, true);
			PhotonNetwork.RemoveRPCs(p_Player);
			PhotonNetwork.DestroyPlayerObjects(p_Player);
			PhotonNetwork.Destroy (player.gameObject);
		}
		GameHandler.Instance.CheckAlivePlayers ();
	}
	
	/// <summary>
	/// Has no state check; decides the winner from the alive counts.
	/// </summary>
	public void MasterCheckAlivePlayers (bool p_IsMasterClient=false) {
		if (!p_IsMasterClient) {
			PingMasterClient (() => {
				MasterCheckAlivePlayers (true);
			});
			return;
		}
		int[] alivePlayer = GameHandler.Instance.GetAlivePlayers ();
		int hunterAlive = alivePlayer [0]; int survivorAlive = alivePlayer [1];
		// GetAlivePlayers returns the hunter count at index 0 and the prop count at index 1.
		// One side reaching zero ends the game only when DEBUG_ENDGAMEALONE is set.
		if (hunterAlive == 0 && survivorAlive == 0) {
			// Both sides at zero end the game with no winner, whatever the debug flag.
			GameHandler.Instance.PrepareEndGame (Team.none);
		} else if (survivorAlive == 0 && DefaultSettings.DEBUG_ENDGAMEALONE) {
			GameHandler.Instance.PrepareEndGame (Team.hunter);
		} else if (hunterAlive == 0 && DefaultSettings.DEBUG_ENDGAMEALONE) {
			GameHandler.Instance.PrepareEndGame (Team.prop);
		}
	}
	
	/// <summary>
	/// Only from Game. Marks GameEnding and sends the winner as a byte.
	/// </summary>
	public void MasterPrepareEndGame (Team p_Winner, bool p_IsMasterClient=false) {
		if (!p_IsMasterClient) {
			if (PhotonCustomPropertiesHelper.GetRoomGameState () != GameState.Game) return;
			PingMasterClient (() => {
				MasterPrepareEndGame (p_Winner, true);
			});
			return;
		}
		PhotonCustomPropertiesHelper.SetRoomGameState (GameState.GameEnding);
		GameHandler.Instance.photonView.RPC ("NetworkPrepareEndGame", PhotonTargets.AllBufferedViaServer, (byte)p_Winner);
	}
	
	/// <summary>
	/// Only from GameEnding. Player objects are removed before the state becomes GameEnd and the
	/// end is broadcast.
	/// </summary>
	public void MasterEndGame (Team p_Winner, bool p_IsMasterClient=false) {
		if (!p_IsMasterClient) {
			if (PhotonCustomPropertiesHelper.GetRoomGameState () != GameState.GameEnding) return;
			PingMasterClient (() => {
				MasterEndGame (p_Winner, true);
			});
			return;
		}
		MasterRemovePlayers (p_IsMasterClient);
		PhotonCustomPropertiesHelper.SetRoomGameState (GameState.GameEnd);
		GameHandler.Instance.photonView.RPC ("NetworkEndGame", PhotonTargets.AllBufferedViaServer, PhotonNetwork.time, (byte)p_Winner);
	}
	
	/// <summary>
	/// Takes a snapshot of all Player objects. For each one with an owner, that owner's RPCs and
	/// objects are cleared. The view itself is then destroyed, so scene-owned CPU objects are
	/// removed too.
	/// </summary>
	private void MasterRemovePlayers (bool p_IsMasterClient=false) {
		if (!p_IsMasterClient) return;
		List<Player> players = new List<Player> ();
		players.AddRange (FindObjectsOfType<Player> ());
		for (int i=0; i<players.Count; i++) {
			if(players[i].GetComponent<PhotonView>().owner != null) {
				PhotonNetwork.RemoveRPCs (players[i].GetComponent<PhotonView>().owner);
				PhotonNetwork.DestroyPlayerObjects (players[i].GetComponent<PhotonView>().owner);
			}
			PhotonNetwork.Destroy (players[i].GetComponent<PhotonView>());
		}
	}
	
	/// <summary>
	/// Only from GameEnd. Marks GameRestart and broadcasts the restart time.
	/// </summary>
	public void MasterRestartGame (bool p_IsMasterClient=false) {
		if (!p_IsMasterClient) {
			if (PhotonCustomPropertiesHelper.GetRoomGameState () != GameState.GameEnd) return;
			PingMasterClient (() => {
				MasterRestartGame (true);
			});
			return;
		}
		PhotonCustomPropertiesHelper.SetRoomGameState (GameState.GameRestart);
		GameHandler.Instance.photonView.RPC ("NetworkRestartGame", PhotonTargets.AllBufferedViaServer, PhotonNetwork.time);
	}
	
	/// <summary>
	/// Only from GameRestart. Returns the room to Lobby and reopens it to new players.
	/// </summary>
	public void MasterRestartGameEnded (bool p_IsMasterClient=false) {
		if (!p_IsMasterClient) {
			if (PhotonCustomPropertiesHelper.GetRoomGameState () != GameState.GameRestart) return;
			PingMasterClient (() => {
				MasterRestartGameEnded (true);
			});
			return;
		}
		PhotonCustomPropertiesHelper.SetRoomGameState (GameState.Lobby);
		PhotonNetwork.room.open 	= true;
		GameHandler.Instance.photonView.RPC ("NetworkRestartGameEnded", PhotonTargets.AllBufferedViaServer, PhotonNetwork.time);
	}
}
