// Stand-in for Photon Realtime's room and player types, as the PUN client stand-in and its
// in-process server (PhotonServer) use them.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    /// <summary>
    /// Photon defines many more causes, such as timeouts and server-side disconnects; only these
    /// two exist here.
    /// </summary>
    public enum DisconnectCause { None, DisconnectByClientLogic }

    public class TypedLobby { }

    public class Player
    {
        public string NickName { get; set; } = "";
        public int ActorNumber { get; internal set; } = -1;
        public bool IsLocal { get; internal set; }
        public object TagObject { get; set; }
        public bool IsMasterClient => PhotonNetwork.CurrentRoom?.MasterClientId == ActorNumber;
    }

    public class RoomOptions
    {
        public int MaxPlayers;
        public bool IsVisible = true;
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby;
    }

    public class RoomInfo
    {
        public string Name { get; internal set; }
        public int MaxPlayers { get; internal set; }
        public bool IsVisible { get; internal set; } = true;
        public bool RemovedFromList { get; internal set; }
        public Hashtable CustomProperties { get; internal set; } = new Hashtable();
        public virtual int PlayerCount { get; internal set; }
    }

    public class Room : RoomInfo
    {
        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();
        public override int PlayerCount => Players.Count;
        public int MasterClientId { get; internal set; }
        internal string[] listedInLobby = new string[0];
        internal int nextActor = 1;

        internal Room(string name, RoomOptions options)
        {
            Name = name;
            MaxPlayers = options?.MaxPlayers ?? 0;
            IsVisible = options?.IsVisible ?? true;
            CustomProperties = options?.CustomRoomProperties ?? new Hashtable();
            listedInLobby = options?.CustomRoomPropertiesForLobby ?? new string[0];
        }

        internal bool Full => MaxPlayers > 0 && Players.Count >= MaxPlayers;

        internal void Add(Player p)
        {
            p.ActorNumber = nextActor++;
            Players[p.ActorNumber] = p;
            if (Players.Count == 1) MasterClientId = p.ActorNumber;
        }

        internal void Remove(Player p)
        {
            Players.Remove(p.ActorNumber);
            if (MasterClientId == p.ActorNumber && Players.Count > 0) MasterClientId = Players.Keys.Min();
        }

        /// <summary>What the lobby lists: the name, the count and the lobby-listed properties.</summary>
        internal RoomInfo Listing(bool removed)
        {
            var props = new Hashtable();
            foreach (var key in listedInLobby.Where(CustomProperties.ContainsKey)) props[key] = CustomProperties[key];
            return new RoomInfo { Name = Name, MaxPlayers = MaxPlayers, PlayerCount = PlayerCount, CustomProperties = props, RemovedFromList = removed };
        }
    }
}
