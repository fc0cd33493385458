// Stand-in for the Photon PUN 2 client (Photon.Pun) and, in PhotonServer, an in-process stand-in of
// its cloud server. Callbacks reach every enabled MonoBehaviourPunCallbacks one frame after the call
// that caused them; RPCs run on this client, the only one here.
using System;
using System.Collections;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using System.Collections.Generic;
using System.Linq;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)] public class PunRPC : Attribute { }

    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered }

    public struct PhotonMessageInfo
    {
        public Player Sender { get; }
        public PhotonView photonView { get; }
        public PhotonMessageInfo(Player sender, PhotonView view) { Sender = sender; photonView = view; }
    }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID { get; internal set; }
        [NonSerialized] internal int ownerActor;
        /// <summary>Scene views belong to the master client; spawned ones to whoever spawned or took them.</summary>
        public bool IsMine => ownerActor == 0 ? PhotonNetwork.IsMasterClient : ownerActor == PhotonNetwork.LocalPlayer.ActorNumber;

        void Awake()
        {
            // A scene view without an ID is numbered on Awake, one above the highest ID below
            // 1000. In PUN, scene view IDs are set in the editor.
            if (ViewID == 0)
                ViewID = 1 + Engine.Behaviours().OfType<PhotonView>().Where(v => v.ViewID < 1000).Select(v => v.ViewID).DefaultIfEmpty().Max();
        }

        /// <summary>
        /// Ownership is taken at once, whatever the view's ownership option. PUN instead sends a
        /// request that the current owner or the option may refuse.
        /// </summary>
        public void RequestOwnership() => ownerActor = PhotonNetwork.LocalPlayer.ActorNumber;

        public static PhotonView Find(int viewID) => Engine.Behaviours().OfType<PhotonView>().FirstOrDefault(v => v.ViewID == viewID);

        /// <summary>Runs the [PunRPC] method on this client for All and AllBuffered (and MasterClient on the master).</summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            // Others, OthersBuffered, and MasterClient from a non-master client run nowhere here,
            // where PUN sends them to the other clients or the master. Buffered calls are not
            // stored for later joiners either.
            if (target == RpcTarget.Others || target == RpcTarget.OthersBuffered || target == RpcTarget.MasterClient && !PhotonNetwork.IsMasterClient) return;
            parameters = parameters ?? new object[0];
            foreach (var mb in GetComponents<MonoBehaviour>())
            {
                var m = Engine.Find(mb.GetType(), methodName);
                if (m == null || !m.IsDefined(typeof(PunRPC), true)) continue;
                var ps = m.GetParameters();
                var args = parameters;
                if (ps.Length > 0 && ps[ps.Length - 1].ParameterType == typeof(PhotonMessageInfo))
                    args = args.Append(new PhotonMessageInfo(PhotonNetwork.LocalPlayer, this)).ToArray();
                else if (ps.Length == 1 && ps[0].ParameterType.IsArray && !(args.Length == 1 && ps[0].ParameterType.IsInstanceOfType(args[0])))
                    args = new object[] { parameters };
                if (Engine.Invoke(mb, m, args) is IEnumerator routine) mb.StartCoroutine(routine);
                return;
            }
            Debug.LogError($"PhotonView with ID {ViewID} has no method \"{methodName}\" marked with the [PunRPC] attribute");
        }
    }

    public class MonoBehaviourPun : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviourPun
    {
        public virtual void OnConnected() { }
        public virtual void OnConnectedToMaster() { }
        public virtual void OnJoinedLobby() { }
        public virtual void OnRoomListUpdate(List<RoomInfo> roomList) { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnPlayerEnteredRoom(Player newPlayer) { }
        public virtual void OnPlayerLeftRoom(Player otherPlayer) { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
    }

    public static class PhotonNetwork
    {
        enum State { Disconnected, Disconnecting, Master, Lobby, Joined }
        static State state;
        static bool offline;
        static string region;
        static int spawned;
        static List<Action<MonoBehaviourPunCallbacks>> queue = new List<Action<MonoBehaviourPunCallbacks>>();
        static readonly List<GameObject> instantiated = new List<GameObject>();

        /// <summary>The Resources folder: prefabs by path, e.g. "Player" or "Rockets/Rocket".</summary>
        public static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        public static Player LocalPlayer { get; private set; } = new Player { IsLocal = true };
        public static Room CurrentRoom { get; private set; }
        public static bool InRoom => CurrentRoom != null;
        /// <summary>True offline, and from a connect until its disconnect is done.</summary>
        public static bool IsConnected => offline || state != State.Disconnected;
        public static bool IsMasterClient => InRoom && CurrentRoom.MasterClientId == LocalPlayer.ActorNumber;
        public static string CloudRegion => region == null ? null : region + "/*";
        public static string NickName { get => LocalPlayer.NickName; set => LocalPlayer.NickName = value; }
        internal static bool InLobby => state == State.Lobby;

        internal static void Reset()
        {
            state = State.Disconnected; offline = false; region = null; spawned = 0; CurrentRoom = null;
            queue.Clear(); instantiated.Clear(); Prefabs.Clear();
            LocalPlayer = new Player { IsLocal = true };
            PhotonServer.Reset();
            Simple.NetMasterCallbacks.Reset();
        }

        internal static void Callback(Action<MonoBehaviourPunCallbacks> call) => queue.Add(call);

        /// <summary>Completes a disconnect asked for during the last frame and delivers the callbacks raised then.</summary>
        internal static void Dispatch()
        {
            if (state == State.Disconnecting) state = State.Disconnected;
            var now = queue;
            queue = new List<Action<MonoBehaviourPunCallbacks>>();
            foreach (var call in now)
                foreach (var target in Engine.Behaviours().OfType<MonoBehaviourPunCallbacks>().ToList())
                    if (target.Running) Engine.Guard(() => call(target));
        }

        static bool Refuse(string what)
        {
            Debug.LogWarning(what);
            return false;
        }

        /// <summary>
        /// Connects at once to the last region used, or "eu" the first time. It neither reads
        /// server settings nor pings for a best region as PUN does.
        /// </summary>
        public static bool ConnectUsingSettings() => Connect(region ?? "eu");

        public static bool ConnectToRegion(string r) => Connect(r);

        static bool Connect(string r)
        {
            if (state != State.Disconnected || offline) return Refuse("Can only connect while in state 'Disconnected'.");
            region = r;
            state = State.Master;
            Callback(c => c.OnConnected());
            Callback(c => c.OnConnectedToMaster());
            return true;
        }

        public static void Disconnect()
        {
            if (!offline && state <= State.Disconnecting) return;
            LeaveCurrentRoom();
            state = State.Disconnecting;
            offline = false;
            Callback(c => c.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
        }

        public static bool OfflineMode
        {
            get => offline;
            set
            {
                if (value == offline) return;
                if (value && state != State.Disconnected) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
                offline = value;
                if (!value) { LeaveCurrentRoom(); state = State.Disconnected; return; }
                state = State.Master;
                Callback(c => c.OnConnectedToMaster());
            }
        }

        public static bool JoinLobby()
        {
            if (state != State.Master || offline) return Refuse("JoinLobby() needs a connection to the master server, outside a room.");
            state = State.Lobby;
            Callback(c => c.OnJoinedLobby());
            var list = PhotonServer.Listed().ToList();
            Callback(c => c.OnRoomListUpdate(list));
            return true;
        }

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
        {
            if (state != State.Master && state != State.Lobby) return Refuse("JoinOrCreateRoom() needs a connection to the master server, outside a room.");
            var room = offline ? null : PhotonServer.Find(roomName);
            if (room == null)
            {
                // A new room raises no OnCreatedRoom here, only OnJoinedRoom.
                room = new Room(roomName, roomOptions);
                if (!offline) PhotonServer.rooms.Add(room);
            }
            return Enter(room);
        }

        public static bool JoinRoom(string roomName)
        {
            if (state != State.Master && state != State.Lobby || offline) return Refuse("JoinRoom() needs a connection to the master server, outside a room.");
            var room = PhotonServer.Find(roomName);
            return room == null ? Refuse($"JoinRoom failed: no room '{roomName}'.") : Enter(room);
        }

        static bool Enter(Room room)
        {
            // A full room, like a missing one in JoinRoom, returns false at once with no callback.
            // PUN returns true once the request is sent and reports the failure through
            // OnJoinRoomFailed.
            if (room.Full) return Refuse($"Room '{room.Name}' is full.");
            room.Add(LocalPlayer);
            CurrentRoom = room;
            state = State.Joined;
            if (!offline) PhotonServer.Changed(room);
            Callback(c => c.OnJoinedRoom());
            return true;
        }

        public static bool LeaveRoom()
        {
            if (!InRoom) return Refuse("LeaveRoom() is only possible in a room.");
            LeaveCurrentRoom();
            state = State.Master;
            Callback(c => c.OnLeftRoom());
            if (!offline) Callback(c => c.OnConnectedToMaster());
            return true;
        }

        /// <summary>Leaves the room on the server and removes what this client spawned in it.</summary>
        static void LeaveCurrentRoom()
        {
            if (!InRoom) return;
            var room = CurrentRoom;
            room.Remove(LocalPlayer);
            CurrentRoom = null;
            LocalPlayer.ActorNumber = -1;
            if (!offline) PhotonServer.Changed(room);
            foreach (var go in instantiated.Where(g => g)) UnityEngine.Object.Destroy(go);
            instantiated.Clear();
        }

        /// <summary>Clones the prefab registered under prefabName; its views get their IDs before Awake.</summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            if (!InRoom) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room."); return null; }
            if (!Prefabs.TryGetValue(prefabName, out var prefab)) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder."); return null; }
            var go = UnityEngine.Object.Clone(prefab, null, false).root;
            go.transform.position = position;
            go.transform.rotation = rotation;
            foreach (var t in go.transform.Hierarchy())
                foreach (var view in t.GetComponents<PhotonView>())
                {
                    // IDs come from a counter that never restarts between rooms, as actor × 1000
                    // plus the count: actor 2's third spawned view gets 2003. PUN instead searches
                    // the actor's block for an ID not in use.
                    view.ViewID = LocalPlayer.ActorNumber * 1000 + ++spawned;
                    view.ownerActor = LocalPlayer.ActorNumber;
                }
            instantiated.Add(go);
            go.Refresh();
            return go;
        }

        public static void Destroy(GameObject targetGo)
        {
            // Any live object is destroyed locally, with no check of PhotonView or ownership. PUN
            // logs an error for an object without a PhotonView or one this client may not destroy,
            // and also removes it on the other clients.
            if (targetGo) UnityEngine.Object.Destroy(targetGo);
        }

        public static bool CloseConnection(Player kickPlayer)
        {
            if (!IsMasterClient || kickPlayer.IsLocal) return Refuse("CloseConnection: only the master client can kick, and not itself.");
            // The kicked player is taken out of the room at once, where PUN sends that player's
            // client an event telling it to disconnect.
            PhotonServer.Leave(kickPlayer);
            return true;
        }
    }

    /// <summary>
    /// In-process stand-in of the Photon cloud server: its rooms and the other players in them. The
    /// host acts as those players through PeerRoom, PeerJoin and PeerLeave.
    /// </summary>
    public static class PhotonServer
    {
        internal static readonly List<Room> rooms = new List<Room>();
        static int peers;

        internal static void Reset() { rooms.Clear(); peers = 0; }

        internal static Room Find(string name) => rooms.FirstOrDefault(r => r.Name == name);

        internal static IEnumerable<RoomInfo> Listed() => rooms.Where(r => r.IsVisible).Select(r => r.Listing(false));

        /// <summary>Tells a client in the lobby of a room made, changed or gone.</summary>
        internal static void Changed(Room room)
        {
            bool gone = room.PlayerCount == 0;
            if (gone) rooms.Remove(room);
            if (!PhotonNetwork.InLobby || !room.IsVisible) return;
            var update = new List<RoomInfo> { room.Listing(gone) };
            PhotonNetwork.Callback(c => c.OnRoomListUpdate(update));
        }

        /// <summary>Another player hosts a room with a password ("" for none), listed in the lobby.</summary>
        public static void PeerRoom(string name, string password)
        {
            if (Find(name) != null) { Debug.LogWarning($"peer: room '{name}' exists"); return; }
            var room = new Room(name, new RoomOptions
            {
                MaxPlayers = 20,
                CustomRoomProperties = new Hashtable { { "password", password } },
                CustomRoomPropertiesForLobby = new[] { "password" }
            });
            room.Add(new Player { NickName = "Peer" + ++peers });
            rooms.Add(room);
            Changed(room);
        }

        /// <summary>Another player named nickName joins the local player's room.</summary>
        public static void PeerJoin(string nickName)
        {
            var room = PhotonNetwork.CurrentRoom;
            if (room == null || PhotonNetwork.OfflineMode || room.Full) { Debug.LogWarning($"peer: {nickName} cannot join"); return; }
            var player = new Player { NickName = nickName };
            room.Add(player);
            Changed(room);
            PhotonNetwork.Callback(c => c.OnPlayerEnteredRoom(player));
        }

        /// <summary>The other player named nickName leaves the local player's room.</summary>
        public static void PeerLeave(string nickName)
        {
            var player = PhotonNetwork.CurrentRoom?.Players.Values.FirstOrDefault(p => !p.IsLocal && p.NickName == nickName);
            if (player == null) Debug.LogWarning($"peer: no {nickName} in the room");
            else Leave(player);
        }

        internal static void Leave(Player player)
        {
            var room = PhotonNetwork.CurrentRoom;
            room.Remove(player);
            Changed(room);
            PhotonNetwork.Callback(c => c.OnPlayerLeftRoom(player));
        }
    }
}
