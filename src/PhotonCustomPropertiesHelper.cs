/*
 * Reads and writes Photon custom properties on players and the room. The generic setters take the
 * current property table, replace or add one key, and send the whole table back with
 * SetCustomProperties. Typed accessors turn a missing value into a default such as Team.none, 0,
 * false or GameState.Lobby. Team lookups accept networked GameActor or CPUActor actors, whose team
 * is the enum name held as a string in CPUPlayerData. CPU players live as one JSON string in a
 * room property: Add, Remove and Clamp read it with GetCPUPlayers, edit the list, count teams with
 * HunterPropCount, and write it back once with SetCPUPlayers.
 */
using System.Collections.Generic;
using System.Linq;
using Hunts4Props.Controllers.Other;
using Hunts4Props.Models;
using UnityEngine;

/// <summary>
/// This class helps you to synchronize properties in a room and to make use of the game state
/// </summary>
public static class PhotonCustomPropertiesHelper
{
    #region Custom Properties
    /// <summary>
    /// Room property key for the serialized CPUPlayerSessionData. GetCPUPlayers and SetCPUPlayers
    /// both use it, so data written under one key is not found under another.
    /// </summary>
    public const string CPUPLAYERSESSIONDATAPROPERTY = "cpu_player_session_ket";

    /// <summary>
    /// Set a custom property of a playerPrefab
    /// </summary>
    public static void SetPlayerProperty(PhotonPlayer p_Player, string p_PropertyName, object p_PropertyValue)
    {
        // A null player is ignored, with no error.
        if (p_Player == null) { return; }
        ExitGames.Client.Photon.Hashtable _Props = p_Player.CustomProperties;
        if (_Props.ContainsKey(p_PropertyName))
        {
            _Props[p_PropertyName] = p_PropertyValue;
        }
        else
        {
            _Props.Add(p_PropertyName, p_PropertyValue);
        }

        // Sends the player's full current table with the one entry changed, not only that entry.
        p_Player.SetCustomProperties(_Props);
    }
    /// <summary>
    /// Return a custom property on a playerPrefab
    /// </summary>
    public static object GetPlayerProperty(PhotonPlayer p_Player, string p_PropertyName)
    {
        object _Value = null;
        // Returns null both for a null player and for a missing key, so a stored null looks the
        // same as an absent key.
        if (p_Player != null && p_Player.CustomProperties.ContainsKey(p_PropertyName))
        {
            _Value = p_Player.CustomProperties[p_PropertyName];
        }

        return _Value;
    }
    public static T GetPlayerProperty<T>(PhotonPlayer p_Player, string p_PropertyName, T p_Default)
    {
        object _propertyValue = GetPlayerProperty(p_Player, p_PropertyName);
        // The (T) cast unboxes, so the stored type must match T exactly: an int value read with T
        // = long throws InvalidCastException instead of returning p_Default.
        return _propertyValue != null ? (T)_propertyValue : p_Default;
    }

    /// <summary>
    /// Set a custom property on a room
    /// </summary>
    public static void SetRoomProperty(string p_PropertyName, object p_PropertyValue)
    {
        // Needs a joined room. PhotonNetwork.room is dereferenced directly, so outside a room this
        // throws, while GetRoomProperty returns null.
        ExitGames.Client.Photon.Hashtable _Props = PhotonNetwork.room.CustomProperties;

        if (_Props.ContainsKey(p_PropertyName))
        {
            _Props[p_PropertyName] = p_PropertyValue;
        }
        else
        {
            _Props.Add(p_PropertyName, p_PropertyValue);
        }

        PhotonNetwork.room.SetCustomProperties(_Props);
    }
    public static object GetRoomProperty(string p_PropertyName)
    {
        object _Value = null;
        // Null when not in a room or when the key is missing.
        if (PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties.ContainsKey(p_PropertyName))
        {
            _Value = PhotonNetwork.room.CustomProperties[p_PropertyName];
        }

        return _Value;
    }
    #endregion

    #region --DISPLAY NAME--

    public static string GetMyPlayerDisplayName(bool p_DefaultName = true)
    {

        // Passes the local player to the PhotonPlayer overload, with the same fallback rule.
        return GetPlayerDisplayName(PhotonNetwork.player, p_DefaultName);
    }

    public static void SetMyPlayerDisplayName(string p_Name)
    {
        SetPlayerDisplayName(PhotonNetwork.player, p_Name);
    }

    public static void SetPlayerDisplayName(PhotonPlayer p_Player, string p_Name)
    {
        SetPlayerProperty(p_Player, "name", p_Name);
    }

    public static string GetPlayerDisplayName(PhotonPlayer p_Player, bool p_DefaultName = true)
    {
        // A missing or null "name" value becomes an empty string here, and a null player becomes
        // null. Both then fall back below.
        string _PlayerName = p_Player != null ? (GetPlayerProperty(p_Player, "name") ?? string.Empty).ToString() : null;
        // Empty or null gives "Player" when p_DefaultName is true, otherwise an empty string. A
        // stored "Sam" is returned as is.
        return string.IsNullOrEmpty(_PlayerName) ? (p_DefaultName ? "Player" : string.Empty) : _PlayerName;
    }

    public static string GetPlayerDisplayName(string guid)
    {
        // Takes the first actor in GameHandler.Instance.Actors whose GUID matches. A networked
        // actor's name comes from its "name" property, with the "Player" fallback. A CPU's name
        // comes straight from its CPUPlayerData.
        var actors = GameHandler.Instance.Actors;
        var guidActor = actors.Where(p => p.GUID == guid).FirstOrDefault();
        if (guidActor != null)
        {
            if (guidActor is GameActor)
            {
                return PhotonCustomPropertiesHelper.GetPlayerDisplayName((guidActor as GameActor).PhotonPlayer);
            }
            else if (guidActor is CPUActor)
            {
                return (guidActor as CPUActor).CPUPlayerData.Name;
            }
        }
        // Reached when no actor matches, or when the match is neither a GameActor nor a CPUActor.
        return "Unknown";
    }
    #endregion
    #region --COUNTRY CODE--

    public static void SetPlayerCountryCode(PhotonPlayer p_Player, string p_CountryCode)
    {
        SetPlayerProperty(p_Player, "countryCode", p_CountryCode);
    }

    public static string GetPlayerCountryCode(PhotonPlayer p_Player)
    {
        object _CountryCode = GetPlayerProperty(p_Player, "countryCode");
        // Null when the property was never set.
        return _CountryCode == null ? null : (string)_CountryCode;
    }

    #endregion
    #region --TEAM--

    public static Team GetPlayerTeam(PhotonPlayer p_Player)
    {
        object _Team = GetPlayerProperty(p_Player, "team");
        // Unset means Team.none. Otherwise the stored object is unboxed as Team, which
        // SetPlayerTeam stores.
        return _Team == null ? Team.none : (Team)_Team;
    }

    public static Team GetPlayerTeam(string guid, List<IGameActor> playerList)
    {
        var p = playerList.Where(actor => actor.GUID == guid).FirstOrDefault();
        if (p != null)
        {
            if (p is GameActor)
            {
                return PhotonCustomPropertiesHelper.GetPlayerTeam((p as GameActor).PhotonPlayer);
            }
            else if (p is CPUActor)
            {
                // Enum.Parse throws if the CPU's team string is not a Team member name. The
                // exception is not caught here.
                return (Team)System.Enum.Parse(typeof(Team), (p as CPUActor).CPUPlayerData.Team);
            }
        }
        return Team.none;
    }

    public static void SetPlayerTeam(PhotonPlayer p_Player, Team p_Team)
    {
        SetPlayerProperty(p_Player, "team", p_Team);
    }

    /// <summary>
    /// Compares against the local player's team. Two networked players with no team both read
    /// Team.none and count as the same team. A CPU matches when its string equals the local team's
    /// name, e.g. "hunter" against Team.hunter. A thrown exception is logged and the result is
    /// false.
    /// </summary>
    public static bool IsPlayerInMyTeam(IGameActor actor)
    {
        try
        {
            if (actor is GameActor)
            {
                PhotonPlayer photonPlayer = (actor as GameActor).PhotonPlayer;
                return PhotonCustomPropertiesHelper.GetPlayerTeam(photonPlayer) == PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player);
            }
            else if (actor is CPUActor)
            {
                var myTeam = PhotonCustomPropertiesHelper.GetPlayerTeam(PhotonNetwork.player);
                return ((actor as CPUActor).CPUPlayerData.Team == myTeam.ToString());
            }
        }
        catch (System.Exception)
        {
            Debug.LogError("PhotonCustomPropertiesHelper => Unable to get game actor team.");

        }
        return false;
    }

    /// <summary>
    /// Covers all four networked/CPU pairings. Mixed pairs compare the CPU's string with the
    /// networked player's Team name. Any other actor type, or an exception, gives false. Two
    /// networked players who are both unset (Team.none) count as the same team.
    /// </summary>
    public static bool IsOnSameTeam(IGameActor actorA, IGameActor actorB)
    {
        try
        {
            if (actorA is GameActor)
            {
                PhotonPlayer actorA_photonPlayer = (actorA as GameActor).PhotonPlayer;
                if (actorB is GameActor)
                {
                    PhotonPlayer actorB_photonPlayer = (actorB as GameActor).PhotonPlayer;
                    return PhotonCustomPropertiesHelper.GetPlayerTeam(actorA_photonPlayer) == PhotonCustomPropertiesHelper.GetPlayerTeam(actorB_photonPlayer);
                }
                else if (actorB is CPUActor)
                {
                    return ((actorB as CPUActor).CPUPlayerData.Team == PhotonCustomPropertiesHelper.GetPlayerTeam(actorA_photonPlayer).ToString());
                }
                return false;
            }
            else if (actorA is CPUActor)
            {
                if (actorB is GameActor)
                {
                    PhotonPlayer actorB_photonPlayer = (actorB as GameActor).PhotonPlayer;

                    return ((actorA as CPUActor).CPUPlayerData.Team == PhotonCustomPropertiesHelper.GetPlayerTeam(actorB_photonPlayer).ToString());
                }
                else if (actorB is CPUActor)
                {
                    return ((actorA as CPUActor).CPUPlayerData.Team == (actorB as CPUActor).CPUPlayerData.Team);
                }
                return false;
            }
        }
        catch (System.Exception)
        {
            Debug.LogError("PhotonCustomPropertiesHelper => Unable to get game actor team.");
        }
        return false;
    }
    #endregion

    #region --IDLE STATE--

    public static void SetPlayerIdle(PhotonPlayer p_Player, bool p_Idle)
    {
        SetPlayerProperty(p_Player, "idle", p_Idle);
    }

    public static bool IsPlayerIdle(PhotonPlayer p_Player)
    {
        object _PlayerIdle = GetPlayerProperty(p_Player, "idle");
        // Unset counts as not idle.
        return _PlayerIdle != null && (bool)_PlayerIdle;
    }
    #endregion

    #region --GAME STATE--
    public static void SetRoomGameState(GameState p_GameState)
    {
        SetRoomProperty("gameState", p_GameState);
    }
    public static GameState GetRoomGameState()
    {
        object _RoomGameState = GetRoomProperty("gameState");
        // A room with no "gameState" property reads as GameState.Lobby, and so does calling this
        // outside a room.
        return _RoomGameState == null ? GameState.Lobby : (GameState)_RoomGameState;
    }

    public static bool IsPrivateGame()
    {
        // False unless the "private" room property exists and is true.
        object _isPrivate = GetRoomProperty("private");
        return (_isPrivate != null && (bool)_isPrivate == true);
    }
    #endregion

    #region --TOTAL KILLS & DEATHS--
    public static void AddPlayerTotalKills(PhotonPlayer p_Player)
    {
        // Reads the count and then writes count + 1. An unset count reads as 0, so the first call
        // stores 1, and 3 becomes 4.
        SetPlayerProperty(p_Player, "kills", GetPlayerTotalKills(p_Player) + 1);
    }
    public static int GetPlayerTotalKills(PhotonPlayer p_Player)
    {
        object _Kills = GetPlayerProperty(p_Player, "kills");
        return _Kills != null ? (int)_Kills : 0;
    }

    public static void AddPlayerTotalDeaths(PhotonPlayer p_Player)
    {
        // Same read-then-write step as kills: unset gives 1, 7 gives 8.
        SetPlayerProperty(p_Player, "deaths", GetPlayerTotalDeaths(p_Player) + 1);
    }
    public static int GetPlayerTotalDeaths(PhotonPlayer p_Player)
    {
        object _Deaths = GetPlayerProperty(p_Player, "deaths");
        return _Deaths != null ? (int)_Deaths : 0;
    }
    #endregion

    #region --CPU PLAYERS--
    public static List<CPUPlayerData> AddCPUPlayers(bool makeEvenWithPlayerList = true)
    {
        var cpuPlayers = PhotonCustomPropertiesHelper.GetCPUPlayers();
        // With makeEvenWithPlayerList true, adds 2 when GameHandler.Instance.Actors has an even
        // count and 1 when it is odd: 4 actors gives 2, 5 gives 1. With it false, always adds 1.
        var amount = makeEvenWithPlayerList ? ((GameHandler.Instance.Actors.Count % 2 == 0) ? 2 : 1 ) : 1;
        Vector2 hunterPropCount = PhotonCustomPropertiesHelper.HunterPropCount(cpuPlayers);
        List<Team> cpuPlayerTeams = new List<Team>() { Team.hunter, Team.prop };
        int startingIndex = 0;
        // Team order starts with hunter, or with prop when hunters (CPUs plus networked players)
        // outnumber props. For example, with 3 hunters, 2 props and amount 2, the new CPUs are
        // prop and then hunter.
        if (hunterPropCount.x > hunterPropCount.y)
        {
            startingIndex = 1;
        }

        var addedPlayers = new List<CPUPlayerData>();

        for (int i = 0; i < amount; i++)
        {
            var cpuPlayer = new CPUPlayerData();
            // A fresh GUID per CPU; the GUID-based name and team lookups above key on it.
            cpuPlayer.GUID = System.Guid.NewGuid().ToString();
            // IDs are negative, apart from the players' IDs, and come from the list length plus
            // one, so after removals a new CPU can reuse an existing ID.
            cpuPlayer.ID = -(cpuPlayers.CPUPlayerList.Count + 1);
            cpuPlayer.Name = RandomUserData.GetRandomUsername();
            cpuPlayer.Team = cpuPlayerTeams[startingIndex].ToString();
            cpuPlayer.Flag = RandomUserData.GetRandomFlag();
            startingIndex++;
            // Cycles the index 0, 1, 0 over the two-team list, so consecutive CPUs alternate
            // teams.
            startingIndex %= cpuPlayerTeams.Count;

            addedPlayers.Add(cpuPlayer);
            cpuPlayers.CPUPlayerList.Add(cpuPlayer);
        }

        // The whole updated list is written to the room in one property update after the loop.
        PhotonCustomPropertiesHelper.SetCPUPlayers(cpuPlayers);
        return addedPlayers;
    }

    //Remove the latest CPU Player(s);
    public static List<CPUPlayerData> RemoveCPUPlayers(bool makeEvenWithPlayerList = true)
    {
        var cpuPlayers = PhotonCustomPropertiesHelper.GetCPUPlayers();
        // Same amount rule as AddCPUPlayers: 2 for an even actor count, otherwise 1.
        var amount = makeEvenWithPlayerList ? ((GameHandler.Instance.Actors.Count % 2 == 0) ? 2 : 1) : 1;
        Vector2 hunterPropCount = PhotonCustomPropertiesHelper.HunterPropCount(cpuPlayers);
        List<Team> cpuPlayerTeams = new List<Team>() { Team.hunter, Team.prop };
        int startingIndex = 0;
        if (hunterPropCount.y > hunterPropCount.x)
        {
            startingIndex = 1;
        }

        var removedPlayers = new List<CPUPlayerData>();

        // Clamped to the list size, so an empty list removes nothing and one CPU removes at most
        // one.
        amount = Mathf.Clamp(amount, 0, cpuPlayers.CPUPlayerList.Count);
        for (int i = 0; i < amount; i++)
        {
            // Always takes the last entry, whatever its team, so CPUs leave in the reverse of the
            // order they were added.
            var cpuActor = cpuPlayers.CPUPlayerList.LastOrDefault();
            if (cpuActor == null)
            {
                continue;
            }

            startingIndex++;
            startingIndex %= cpuPlayerTeams.Count;
            removedPlayers.Add(cpuActor);
            cpuPlayers.CPUPlayerList.Remove(cpuActor);
        }

        // Written back even when nothing was removed.
        PhotonCustomPropertiesHelper.SetCPUPlayers(cpuPlayers);
        Debug.LogError("REMOVED: " + removedPlayers.Count);
        return removedPlayers;
    }

    /// <summary>
    /// Clamps the amount of cpu players so the maximum players of the game is suitable
    /// </summary>
    /// <returns>The cpu players that got clamped off the list</returns>
    public static List<CPUPlayerData> ClampCPUPlayers()
    {
        try
        {
            var cpuPlayers = PhotonCustomPropertiesHelper.GetCPUPlayers();
            // Checked after GetCPUPlayers. The throw lands in the catch below, which logs it, and
            // the method returns an empty list.
            if (PhotonNetwork.room == null)
            {
                throw new System.NullReferenceException("You haven't joined a Room");
            }

            int cpuCountPlusPlayers = cpuPlayers.CPUPlayerList.Count + PhotonNetwork.playerList.Count();

            // Excess over the room's cap: 3 CPUs plus 5 players with MaxPlayers 6 gives 2 to
            // remove; at or under the cap, the clamp below makes it 0.
            int amount = cpuCountPlusPlayers - PhotonNetwork.room.MaxPlayers;

            Vector2 hunterPropCount = PhotonCustomPropertiesHelper.HunterPropCount(cpuPlayers);
            List<Team> cpuPlayerTeams = new List<Team>() { Team.hunter, Team.prop };
            int startingIndex = 0;
            // Removal starts with the larger team. Props outnumbering hunters starts with prop,
            // otherwise with hunter, then alternates: with 4 hunters and 5 props, the first
            // removed is a prop CPU and the second a hunter CPU.
            if (hunterPropCount.y > hunterPropCount.x)
            {
                startingIndex = 1;
            }

            var removedPlayers = new List<CPUPlayerData>();

            amount = Mathf.Clamp(amount, 0, cpuPlayers.CPUPlayerList.Count);
            for (int i = 0; i < amount; i++)
            {
                // If the chosen team has no CPUs left, the list's last CPU, of the other team, takes
                // the slot, so amount CPUs are removed.
                var cpuActor = cpuPlayers.CPUPlayerList.Where(cpup => cpup.Team == cpuPlayerTeams[startingIndex].ToString()).LastOrDefault()
                    ?? cpuPlayers.CPUPlayerList.LastOrDefault();
                if (cpuActor == null)
                {
                    continue;
                }

                startingIndex++;
                startingIndex %= cpuPlayerTeams.Count;
                removedPlayers.Add(cpuActor);
                cpuPlayers.CPUPlayerList.Remove(cpuActor);
            }

            // Saves the trimmed list and returns the removed CPUs, so the caller can act on them.
            PhotonCustomPropertiesHelper.SetCPUPlayers(cpuPlayers);
            Debug.LogError("CLAMPED: " + removedPlayers.Count);
            return removedPlayers;
        }
        catch (System.Exception e)
        {
            Debug.LogException(e);
        }
        return new List<CPUPlayerData>();
    }

    public static CPUPlayerSessionData GetCPUPlayers()
    {
        try
        {
            // The throw is caught below, so outside a room the caller gets an empty session rather
            // than an exception.
            if (PhotonNetwork.room == null)
            {
                throw new System.NullReferenceException("You haven't joined a Room");
            }
            var json = PhotonNetwork.room.CustomProperties.ContainsKey(CPUPLAYERSESSIONDATAPROPERTY) ? PhotonNetwork.room.CustomProperties[CPUPLAYERSESSIONDATAPROPERTY] : null;
            // A missing key yields a new empty session. Otherwise the stored string is parsed with
            // JsonUtility.
            return json == null ? new CPUPlayerSessionData() : JsonUtility.FromJson<CPUPlayerSessionData>((string)json);
        }
        catch (System.Exception e)
        {
            Debug.LogError("PhotonCustomPropertiesHelper => Unable to GetCPUPlayers. Cause: " + e.Message + "\n" + e.StackTrace);
        }

        // Reached only after a logged failure, such as no room or a stored value that is not a
        // string.
        return new CPUPlayerSessionData();
    }
    public static void SetCPUPlayers(CPUPlayerSessionData data)
    {
        try
        {
            if (PhotonNetwork.room == null)
            {
                throw new System.NullReferenceException("You haven't joined a Room");
            }
            ExitGames.Client.Photon.Hashtable _Props = PhotonNetwork.room.CustomProperties;

            if (_Props.ContainsKey(CPUPLAYERSESSIONDATAPROPERTY))
            {
                // Replaces the whole stored JSON; entries not in data are dropped from the room.
                _Props[CPUPLAYERSESSIONDATAPROPERTY] = JsonUtility.ToJson(data);
            }
            else
            {
                _Props.Add(CPUPLAYERSESSIONDATAPROPERTY, JsonUtility.ToJson(data));
            }

            // Outside a room nothing is sent; the failure is only logged.
            PhotonNetwork.room.SetCustomProperties(_Props);
        }
        catch (System.Exception e)
        {
            Debug.LogError("PhotonCustomPropertiesHelper => Unable to SetCPUPlayers. Cause: " + e.Message + "\n" + e.StackTrace);
        }
    }

    /// <summary>
    /// Returns the x and y values indicating the amount of players on the hunters and props team, x = hunters, y = props.
    /// </summary>
    /// <param name="cpuSessionData">If cpuSesstionData is provided, it is automatically added to the count</param>
    /// <returns>An vector containing the count of hunter and props team players.</returns>
    static Vector2 HunterPropCount(CPUPlayerSessionData cpuSessionData = null)
    {
        // With no session data, only networked players are counted.
        if (cpuSessionData == null)
        {
            cpuSessionData = new CPUPlayerSessionData();
        }

        Vector2 hunterPropCount = Vector2.zero;

        foreach (var cpuPlayer in cpuSessionData.CPUPlayerList)
        {
            // CPU teams are matched by enum name; any other string is counted on neither side.
            if (cpuPlayer.Team == Team.hunter.ToString())
            {
                hunterPropCount.x++;
            }
            else if (cpuPlayer.Team == Team.prop.ToString()) {
                hunterPropCount.y++;
            }
        }

        foreach (var player in PhotonNetwork.playerList)
        {
            // Networked players without a team read Team.none and are skipped.
            Team team = GetPlayerTeam(player);
            if(team == Team.hunter)
            {
                hunterPropCount.x++;
            }
            else if(team == Team.prop)
            {
                hunterPropCount.y++;
            }
        }

        return hunterPropCount;
    }

    #endregion
}
