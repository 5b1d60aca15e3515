// Stand-in for Photon PUN classic (PhotonNetwork, PhotonHandler): the client API over the in-process game server.
using System;
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

// The hidden "PhotonMono" object's behaviour: each frame it delivers the server's queued answers.
public class PhotonHandler : MonoBehaviour
{
    private const string k_PrefsKey = "PUNCloudBestRegion";

    // Kept in PlayerPrefs; none until a connect has picked the best region or one is set.
    public static CloudRegionCode BestRegionCodeInPreferences
    {
        get
        {
            CloudRegionCode code;
            string text = PlayerPrefs.GetString(k_PrefsKey, "");
            return text != "" && Enum.TryParse(text, true, out code) ? code : CloudRegionCode.none;
        }
        set
        {
            PlayerPrefs.SetString(k_PrefsKey, value == CloudRegionCode.none ? "" : value.ToString());
        }
    }

    private void Update()
    {
        PhotonNetwork.Tick();
    }
}

public static class PhotonNetwork
{
    internal sealed class Instantiation
    {
        public int Creator;
        public object[] Data;
    }

    private sealed class Pending
    {
        public float Due;
        public float Sent;
        public int Session;
        public Action Act;
    }

    private const int k_MaxViewIds = 1000;
    private const float k_ConnectDelay = 0.5f;          // game seconds until the server answers a connect
    private const CloudRegionCode k_BestRegion = CloudRegionCode.eu;   // what the region ping would pick
    private const double k_ServerClockOffset = 1000.0;  // server time = game time + this
    private const int k_RoundTripTime = 50;

    public static HashSet<GameObject> SendMonoMessageTargets;
    public static float BackgroundTimeout = 60f;
    public static readonly NetworkingPeer networkingPeer = new NetworkingPeer();

    private static readonly PhotonPlayer s_Player = new PhotonPlayer(-1, true);
    private static readonly List<Pending> s_Queue = new List<Pending>();
    private static readonly Dictionary<int, int> s_LastViewSubId = new Dictionary<int, int>();
    private static PhotonHandler s_Handler;
    private static ConnectionState s_State = ConnectionState.Disconnected;
    private static string s_Version;
    private static bool s_InLobby;
    private static bool s_Busy;          // a create/join is on its way to the server
    private static Room s_Room;
    private static int s_Session;        // bumped on disconnect
    internal static Instantiation s_Instantiating;

    public static int sendRate { get; set; } = 20;
    public static int sendRateOnSerialize { get; set; } = 10;

    public static ConnectionState connectionState => s_State;
    public static bool connected => s_State == ConnectionState.Connected;
    public static bool connecting => s_State == ConnectionState.Connecting;
    public static bool inRoom => s_Room != null && s_State == ConnectionState.Connected;
    public static Room room => s_Room;

    // Exists before any room; its ID is -1 outside rooms and its properties are kept between rooms.
    public static PhotonPlayer player => s_Player;
    public static PhotonPlayer[] playerList => s_Room == null ? new PhotonPlayer[0] : s_Room.m_Players.ToArray();
    public static PhotonPlayer masterClient => s_Room == null ? null : PhotonPlayer.Find(s_Room.m_MasterId);
    public static bool isMasterClient => s_Player.IsMasterClient;
    /// <summary>
    /// Follows the local game clock plus a fixed offset, where PUN's time is synced to the server's
    /// clock.
    /// </summary>
    public static double time => Time.time + k_ServerClockOffset;

    /// <summary>
    /// Always 50 here; PUN reports the measured round-trip time.
    /// </summary>
    public static int GetPing() => k_RoundTripTime;

    // ---- connection ----

    public static void OverrideBestCloudServer(CloudRegionCode region)
    {
        PhotonHandler.BestRegionCodeInPreferences = region;
    }

    // Answers after k_ConnectDelay: with the device offline the connect fails, else the client is on
    // the master of the preferred region and, as PUN's autoJoinLobby does, in its lobby.
    public static bool ConnectToBestCloudServer(string gameVersion)
    {
        if (s_State == ConnectionState.Connecting || s_State == ConnectionState.Connected)
        {
            Debug.Log("ConnectToBestCloudServer() failed. Can only connect while in state 'Disconnected'. Current state: " + s_State);
            return false;
        }
        s_State = ConnectionState.Connecting;
        s_Version = gameVersion;
        Later(k_ConnectDelay, () =>
        {
            // Here success depends only on Application.internetReachability, read when the delay
            // ends; no server is contacted and no region is pinged.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                s_State = ConnectionState.Disconnected;
                Send("OnFailedToConnectToPhoton", DisconnectCause.ExceptionOnConnect);
                Send("OnDisconnectedFromPhoton");
                return;
            }
            if (PhotonHandler.BestRegionCodeInPreferences == CloudRegionCode.none)
            {
                PhotonHandler.BestRegionCodeInPreferences = k_BestRegion;
            }
            networkingPeer.m_Region = PhotonHandler.BestRegionCodeInPreferences;
            s_State = ConnectionState.Connected;
            s_InLobby = true;
            // Only OnJoinedLobby is sent. PUN first sends OnConnectedToPhoton once the connection
            // is up.
            Send("OnJoinedLobby");
        });
        return true;
    }

    // Completes on the next tick: OnLeftRoom (if in a room), OnLeftLobby (if in the lobby), then
    // OnDisconnectedFromPhoton.
    public static void Disconnect()
    {
        if (s_State == ConnectionState.Disconnected || s_State == ConnectionState.Disconnecting)
        {
            Debug.Log("Can't execute Disconnect() while not connected. Nothing changed. State: " + s_State);
            return;
        }
        s_Session++;
        s_State = ConnectionState.Disconnecting;
        Later(0f, CloseConnection);
    }

    private static void CloseConnection()
    {
        bool wasInRoom = s_Room != null;
        bool wasInLobby = s_InLobby;
        if (wasInRoom)
        {
            GameServer.Leave(s_Room, s_Player);
            LeftRoomCleanup();
        }
        s_InLobby = false;
        s_Busy = false;
        if (s_State == ConnectionState.Disconnecting)
        {
            s_State = ConnectionState.Disconnected;
            networkingPeer.m_Region = CloudRegionCode.none;
        }
        if (wasInRoom)
        {
            Send("OnLeftRoom");
        }
        if (wasInLobby)
        {
            Send("OnLeftLobby");
        }
        Send("OnDisconnectedFromPhoton");
    }

    // As PUN does when leaving a room: no room, local ID -1, networked objects of the room destroyed.
    private static void LeftRoomCleanup()
    {
        s_Room = null;
        s_Player.m_ID = -1;
        foreach (PhotonView view in PhotonView.All())
        {
            if (view != null && view.m_Instantiated)
            {
                RemoveInstantiatedGO(view.gameObject, true);
            }
        }
        s_LastViewSubId.Clear();
    }

    // ---- matchmaking (answers on the next tick) ----

    private static string Lobby => GameServer.Lobby(networkingPeer.m_Region, s_Version);

    public static RoomInfo[] GetRoomList() => s_InLobby ? GameServer.List(Lobby) : new RoomInfo[0];

    /// <summary>
    /// typedLobby is ignored here and in JoinOrCreateRoom: every room goes to the one lobby named
    /// by region and game version, where PUN uses the given lobby.
    /// </summary>
    public static bool CreateRoom(string roomName, RoomOptions roomOptions, object typedLobby)
    {
        RoomOptions options = roomOptions ?? new RoomOptions();
        return Request("CreateRoom", roomName, false, () =>
        {
            string name = string.IsNullOrEmpty(roomName) ? GameServer.NewRoomName() : roomName;
            if (GameServer.Find(Lobby, name) != null)
            {
                Send("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." });
                return;
            }
            Joined(GameServer.Create(Lobby, name, options), true);
        });
    }

    public static bool JoinRoom(string roomName)
    {
        return Request("JoinRoom", roomName, true, () => TryJoin(GameServer.Find(Lobby, roomName)));
    }

    public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, object typedLobby)
    {
        RoomOptions options = roomOptions ?? new RoomOptions();
        return Request("JoinOrCreateRoom", roomName, true, () =>
        {
            Room existing = GameServer.Find(Lobby, roomName);
            if (existing == null)
            {
                Joined(GameServer.Create(Lobby, roomName, options), true);
                return;
            }
            TryJoin(existing);
        });
    }

    public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
    {
        Hashtable expected = expectedCustomRoomProperties == null ? null : StringKeys(expectedCustomRoomProperties);
        return Request("JoinRandomRoom", null, false, () =>
        {
            Room match = GameServer.FindRandom(Lobby, expected, expectedMaxPlayers);
            if (match == null)
            {
                Send("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" });
                return;
            }
            Joined(match, false);
        });
    }

    // Only from the lobby with no other request on its way; the server answers on the next tick.
    private static bool Request(string operation, string roomName, bool nameRequired, Action answer)
    {
        if (s_State != ConnectionState.Connected || s_Room != null || s_Busy)
        {
            Debug.LogError(operation + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
            return false;
        }
        if (nameRequired && string.IsNullOrEmpty(roomName))
        {
            Debug.LogError(operation + " failed. A roomname is required. If you don't know one, how will you join?");
            return false;
        }
        s_Busy = true;
        Later(0f, () =>
        {
            s_Busy = false;
            answer();
        });
        return true;
    }

    private static void TryJoin(Room target)
    {
        object[] error = target == null ? new object[] { (short)32758, "Game does not exist" }
            : !target.m_Open ? new object[] { (short)32764, "Game closed" }
            : target.IsFull ? new object[] { (short)32765, "Game full" }
            : null;
        if (error != null)
        {
            Send("OnPhotonJoinRoomFailed", error);
            return;
        }
        Joined(target, false);
    }

    // The client leaves the lobby for the room; the room's buffered RPCs are replayed on the next tick.
    private static void Joined(Room target, bool created)
    {
        GameServer.Join(target, s_Player);
        s_Room = target;
        s_InLobby = false;
        Send("OnLeftLobby");
        if (created)
        {
            Send("OnCreatedRoom");
        }
        Send("OnJoinedRoom");
        List<Room.BufferedRpc> replay = new List<Room.BufferedRpc>(target.m_Buffer);
        if (replay.Count > 0)
        {
            Later(0f, () => replay.ForEach(Deliver));
        }
    }

    public static bool SetMasterClient(PhotonPlayer masterClientPlayer)
    {
        if (!inRoom || masterClientPlayer == null || !s_Room.m_Players.Contains(masterClientPlayer))
        {
            return false;
        }
        if (s_Room.m_MasterId != masterClientPlayer.ID)
        {
            s_Room.m_MasterId = masterClientPlayer.ID;
            Later(0f, () => Send("OnMasterClientSwitched", masterClientPlayer));
        }
        return true;
    }

    // ---- RPCs ----

    private static bool VerifyCanUseNetwork()
    {
        if (connected)
        {
            return true;
        }
        Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
        return false;
    }

    // All and a local target player run at once; AllBufferedViaServer is kept in the room's buffer and
    // comes back from the server on the next tick.
    internal static void RPC(PhotonView view, string methodName, PhotonTargets target, PhotonPlayer targetPlayer, bool toPlayer, object[] parameters)
    {
        if (!VerifyCanUseNetwork())
        {
            return;
        }
        if (s_Room == null)
        {
            Debug.Log("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return;
        }
        if (view.viewID < 1)
        {
            Debug.LogError("Illegal view ID:" + view.viewID + " method: " + methodName + " GO:" + view.gameObject.name);
            return;
        }
        // A target player other than this client gets nothing and no error is logged, where PUN
        // sends the call to that player.
        if (toPlayer)
        {
            if (targetPlayer == null)
            {
                Debug.LogError("RPC can't be sent to target PhotonPlayer being null! Did not send \"" + methodName + "\" call.");
            }
            else if (targetPlayer == s_Player)
            {
                view.Execute(methodName, parameters, s_Player, time);
            }
            return;
        }
        if (target == PhotonTargets.All)
        {
            view.Execute(methodName, parameters, s_Player, time);
            return;
        }
        // Every target except All, including Others and MasterClient, is buffered and comes back
        // to this client on the next tick. In PUN, Others never runs on the sender, only buffered
        // targets are kept, and MasterClient runs only on the master.
        Room.BufferedRpc rpc = new Room.BufferedRpc
        {
            Sender = s_Player.ID,
            ViewID = view.viewID,
            Method = methodName,
            Args = parameters == null ? null : (object[])parameters.Clone(),
            Time = time
        };
        s_Room.m_Buffer.Add(rpc);
        Later(0f, () => Deliver(rpc));
    }

    private static void Deliver(Room.BufferedRpc rpc)
    {
        PhotonView view = PhotonView.Find(rpc.ViewID);
        if (view == null)
        {
            Debug.Log("Received RPC \"" + rpc.Method + "\" for viewID " + rpc.ViewID + " but this PhotonView does not exist!");
            return;
        }
        view.Execute(rpc.Method, rpc.Args, PhotonPlayer.Find(rpc.Sender), rpc.Time);
    }

    public static void RemoveRPCs(PhotonPlayer targetPlayer)
    {
        if (!VerifyCanUseNetwork() || s_Room == null)
        {
            return;
        }
        if (targetPlayer != s_Player && !isMasterClient)
        {
            Debug.LogError("Error; Only the MasterClient can call RemoveRPCs for other players.");
            return;
        }
        s_Room.m_Buffer.RemoveAll(rpc => rpc.Sender == targetPlayer.ID);
    }

    // ---- networked objects ----

    // PUN's scheme: creator actor number * 1000 + a free sub id (scene objects: creator 0).
    internal static int AllocateViewID(int creator)
    {
        int last;
        s_LastViewSubId.TryGetValue(creator, out last);
        for (int i = 1; i < k_MaxViewIds; i++)
        {
            last = last % (k_MaxViewIds - 1) + 1;
            int id = creator * k_MaxViewIds + last;
            if (!PhotonView.IsUsed(id))
            {
                s_LastViewSubId[creator] = last;
                return id;
            }
        }
        Debug.LogError("AllocateViewID() failed. No more viewIDs available for actor " + creator);
        return 0;
    }

    /// <summary>
    /// group is ignored here and in InstantiateSceneObject; PUN puts the object's views in that
    /// interest group.
    /// </summary>
    public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
    {
        return DoInstantiate("Instantiate", prefabName, position, rotation, data, s_Player.ID);
    }

    // Only the master client may; the object belongs to the room (creator and owner 0).
    public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
    {
        return DoInstantiate("InstantiateSceneObject", prefabName, position, rotation, data, 0);
    }

    // The clone's views take id, owner and data while the clone is made (see PhotonView.Claim), so
    // they are there for its Awake; views still without them (inactive) take them after.
    private static GameObject DoInstantiate(string operation, string prefabName, Vector3 position, Quaternion rotation, object[] data, int creator)
    {
        GameObject prefab = Resources.Load<GameObject>(prefabName);
        string error = !inRoom ? "Client should be in a room. Current connectionState: " + s_State
            : creator == 0 && !isMasterClient ? "Client is not the MasterClient in this room."
            : prefab == null ? "Verify the Prefab is in a Resources folder (and not in a subfolder)"
            : prefab.GetComponent<PhotonView>() == null ? "Prefab must have a PhotonView component."
            : null;
        if (error != null)
        {
            Debug.LogError("Failed to " + operation + " prefab: " + prefabName + ". " + error);
            return null;
        }
        Instantiation outer = s_Instantiating;
        s_Instantiating = new Instantiation { Creator = creator, Data = data };
        try
        {
            GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
            foreach (PhotonView view in ViewsOf(go))
            {
                view.Claim();
            }
            return go;
        }
        finally
        {
            s_Instantiating = outer;
        }
    }

    // All views of the object and its children, active or not.
    private static List<PhotonView> ViewsOf(GameObject go)
    {
        List<PhotonView> views = new List<PhotonView>(go.GetComponents<PhotonView>());
        foreach (Transform child in go.transform)
        {
            views.AddRange(ViewsOf(child.gameObject));
        }
        return views;
    }

    public static void Destroy(PhotonView targetView)
    {
        if (targetView == null)
        {
            Debug.LogError("Destroy(targetPhotonView) failed, cause targetPhotonView is null.");
            return;
        }
        RemoveInstantiatedGO(targetView.gameObject, !inRoom);
    }

    public static void Destroy(GameObject targetGo)
    {
        RemoveInstantiatedGO(targetGo, !inRoom);
    }

    // Only objects made by Instantiate/InstantiateSceneObject, and (unless local only) only by their
    // owner or the master taking over for an owner who left. Their buffered RPCs are removed.
    private static void RemoveInstantiatedGO(GameObject go, bool localOnly)
    {
        if (go == null)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because it's null.");
            return;
        }
        List<PhotonView> views = ViewsOf(go);
        if (views.Count == 0)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + go.name);
            return;
        }
        PhotonView viewZero = views[0];
        if (viewZero.m_Removed)
        {
            return;
        }
        if (!viewZero.m_Instantiated)
        {
            Debug.LogError("Failed to 'network-remove' GameObject because it is missing a valid InstantiationId on view: " + viewZero.name + ". Not Destroying GameObject or PhotonViews!");
            return;
        }
        if (!localOnly && !viewZero.isMine)
        {
            Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + viewZero.name);
            return;
        }
        foreach (PhotonView view in views)
        {
            if (!localOnly && s_Room != null)
            {
                int id = view.viewID;
                s_Room.m_Buffer.RemoveAll(rpc => rpc.ViewID == id);
            }
            view.m_Removed = true;
            view.Unregister();
        }
        UnityEngine.Object.Destroy(go);
    }

    // Destroys what that player created; views it only owned go back to their creator.
    public static void DestroyPlayerObjects(PhotonPlayer targetPlayer)
    {
        if (targetPlayer == null)
        {
            Debug.LogError("DestroyPlayerObjects() failed, cause parameter 'player' was null.");
            return;
        }
        if (!VerifyCanUseNetwork())
        {
            return;
        }
        if (targetPlayer != s_Player && !isMasterClient)
        {
            Debug.LogError("DestroyPlayerObjects() failed, cause players can only destroy their own GameObjects. A Master Client can destroy anyone's. This is master: " + isMasterClient);
            return;
        }
        List<PhotonView> views = PhotonView.All();
        foreach (PhotonView view in views)
        {
            if (view != null && view.m_Instantiated && view.m_CreatorId == targetPlayer.ID)
            {
                RemoveInstantiatedGO(view.gameObject, true);
            }
        }
        foreach (PhotonView view in views)
        {
            if (view != null && view.ownerId == targetPlayer.ID && view.m_CreatorId != targetPlayer.ID)
            {
                view.m_OwnerId = view.m_CreatorId;
            }
        }
    }

    // ---- the tick ----

    // Server answers are dropped if the connection ends before they arrive; local ones are not.
    internal static void Later(float delay, Action act, bool local = false)
    {
        if (s_Handler == null)
        {
            GameObject go = new GameObject("PhotonMono");
            s_Handler = go.AddComponent<PhotonHandler>();
            UnityEngine.Object.DontDestroyOnLoad(go);
        }
        s_Queue.Add(new Pending { Due = Time.time + delay, Sent = Time.time, Session = local ? -1 : s_Session, Act = act });
    }

    // Each frame: notice a lost connection, then deliver what is due (never in the frame it was sent).
    internal static void Tick()
    {
        // A lost connection is read from internetReachability every frame and closes at once, with
        // DisconnectByClientTimeout as the cause; PUN notices one only when the server stops
        // answering.
        if ((s_State == ConnectionState.Connected) && Application.internetReachability == NetworkReachability.NotReachable)
        {
            s_Session++;
            s_State = ConnectionState.Disconnecting;
            Send("OnConnectionFail", DisconnectCause.DisconnectByClientTimeout);
            CloseConnection();
        }
        float now = Time.time;
        for (int i = 0; i < s_Queue.Count;)
        {
            Pending p = s_Queue[i];
            if (now < p.Due || now <= p.Sent)
            {
                i++;
                continue;
            }
            s_Queue.RemoveAt(i);
            if (p.Session != -1 && p.Session != s_Session)
            {
                continue;
            }
            try
            {
                p.Act();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    // A PUN callback by name to every MonoBehaviour of SendMonoMessageTargets, or when that is null of
    // all active objects; methods declaring no parameter are called without the value.
    internal static void Send(string method)
    {
        foreach (GameObject go in Targets())
        {
            go.SendMessage(method, SendMessageOptions.DontRequireReceiver);
        }
    }

    internal static void Send(string method, object value)
    {
        foreach (GameObject go in Targets())
        {
            go.SendMessage(method, value, SendMessageOptions.DontRequireReceiver);
        }
    }

    private static List<GameObject> Targets()
    {
        List<GameObject> targets = new List<GameObject>();
        if (SendMonoMessageTargets != null)
        {
            targets.AddRange(SendMonoMessageTargets);
        }
        else
        {
            HashSet<object> seen = new HashSet<object>(ReferenceEqualityComparer.Instance);
            foreach (MonoBehaviour behaviour in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
            {
                if (seen.Add(behaviour.gameObject))
                {
                    targets.Add(behaviour.gameObject);
                }
            }
        }
        targets.RemoveAll(go => go == null);
        return targets;
    }

    // ---- property tables ----

    internal static Hashtable StringKeys(Hashtable source)
    {
        Hashtable result = new Hashtable();
        foreach (KeyValuePair<object, object> pair in source)
        {
            if (pair.Key is string)
            {
                result[pair.Key] = pair.Value;
            }
        }
        return result;
    }

    internal static void Merge(Hashtable target, Hashtable changes)
    {
        foreach (KeyValuePair<object, object> pair in changes)
        {
            if (pair.Value == null)
            {
                target.Remove(pair.Key);
            }
            else
            {
                target[pair.Key] = pair.Value;
            }
        }
    }
}
