// Stand-in for Unity's legacy networking (Network, NetworkView, NetworkPlayer, [RPC], RPCMode): a loopback inside
// this process, so that a server and its clients reach each other's [RPC] methods without a socket.
//
// The model:
// - A peer is one player of the game. Every GameObject belongs to the peer that was current when it was created.
//   `Network.local` is the peer of an ordinary run; a test or host makes more with `Network.NewPeer()` and runs code
//   as one of them with `Network.RunAs(peer, action)` (objects made there are that peer's, and `Network.player`,
//   `Network.isServer`, `InitializeServer`, `Connect`, `Disconnect` speak for it).
// - `InitializeServer(connections, port, _)` opens a session on that port; `Connect(ip, port)` joins the session on
//   that port (every address is this machine) unless it is full or its server set an `incomingPassword`; the server's
//   NetworkPlayer is 0, clients get 1, 2, ... as they join.
// - `NetworkView.RPC(name, mode or player, args)` is sent by the peer that owns the view. At the end of the frame,
//   each receiving peer's NetworkViews on an object with the same path (the same object of the same scene) call every
//   [RPC] method of that name on their object's behaviours, with that peer current.
// - The messages OnServerInitialized, OnConnectedToServer, OnFailedToConnect(error), OnPlayerConnected(player),
//   OnPlayerDisconnected(player), OnDisconnectedFromServer(reason) go at the end of the frame to every active
//   behaviour of the peer concerned.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class RPC : Attribute { }

    public enum RPCMode { Server, Others }

    public enum NetworkDisconnection { Disconnected }

    public enum NetworkConnectionError { NoError, ConnectionFailed, TooManyConnectedPlayers, InvalidPassword, AlreadyConnectedToAnotherServer, CreateSocketOrThreadFailure }

    /// <summary>A player's address in its session: its index (0 is the server, -1 a peer not connected) and the
    /// session's port. Serialized as both; compared by index.</summary>
    [JsonObject(MemberSerialization.OptIn)]
    public struct NetworkPlayer : IEquatable<NetworkPlayer>
    {
        [JsonProperty] int index;
        [JsonProperty("port")] int sessionPort;
        internal NetworkPlayer(int index, int port) { this.index = index; sessionPort = port; }
        /// <summary>Every peer is on this machine.</summary>
        public string ipAddress { get { return "127.0.0.1"; } }
        public int port { get { return sessionPort; } }
        public bool Equals(NetworkPlayer other) { return index == other.index; }
        public override bool Equals(object obj) { return obj is NetworkPlayer && Equals((NetworkPlayer)obj); }
        public override int GetHashCode() { return index; }
        public override string ToString() { return index.ToString(); }
        public static bool operator ==(NetworkPlayer a, NetworkPlayer b) { return a.index == b.index; }
        public static bool operator !=(NetworkPlayer a, NetworkPlayer b) { return a.index != b.index; }
    }

    public static class Network
    {
        /// <summary>One player of the game: its objects, and its place in a session once connected.</summary>
        public sealed class Peer
        {
            internal Session session;
            internal int index = -1;
            internal string password = "";
            public NetworkPlayer player { get { return new NetworkPlayer(index, session != null ? session.port : 0); } }
        }

        internal sealed class Session
        {
            public int port, maxConnections, nextIndex = 1;
            public readonly List<Peer> peers = new List<Peer>();
            public Peer server { get { return peers[0]; } }
        }

        static readonly List<Session> sessions = new List<Session>();
        public static Peer local { get; private set; } = new Peer();
        internal static Peer current = local;

        public static Peer NewPeer() { return new Peer(); }

        /// <summary>Runs code as another peer: what it creates is that peer's, and the Network calls speak for it.</summary>
        public static void RunAs(Peer peer, Action action)
        {
            Peer was = current;
            current = peer;
            try { action(); }
            finally { current = was; }
        }

        public static NetworkPlayer player { get { return current.player; } }
        /// <summary>The password this peer's server asks of clients ("" none); a client joining without it is refused.</summary>
        public static string incomingPassword { get { return current.password; } set { current.password = value ?? ""; } }
        public static bool isServer { get { return current.session != null && current.session.server == current; } }
        public static bool isClient { get { return current.session != null && current.session.server != current; } }
        /// <summary>The server's clients, or a client's server.</summary>
        public static NetworkPlayer[] connections
        {
            get
            {
                Session s = current.session;
                if (s == null) return new NetworkPlayer[0];
                return (isServer ? s.peers.Skip(1) : new[] { s.server }).Select(p => p.player).ToArray();
            }
        }

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            Peer peer = current;
            if (peer.session != null) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            if (sessions.Any(s => s.port == listenPort)) return NetworkConnectionError.CreateSocketOrThreadFailure;
            var session = new Session { port = listenPort, maxConnections = connections };
            session.peers.Add(peer);
            sessions.Add(session);
            peer.session = session;
            peer.index = 0;
            Later(() => Tell(peer, "OnServerInitialized", null));
            return NetworkConnectionError.NoError;
        }

        /// <summary>Joins the session listening on the port; the address is not looked at, as every peer is here.</summary>
        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            Peer peer = current;
            if (peer.session != null) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            Session session = sessions.FirstOrDefault(s => s.port == remotePort);
            if (session == null || session.server.password != "" || session.peers.Count - 1 >= session.maxConnections)
            {
                var error = session == null ? NetworkConnectionError.ConnectionFailed
                    : session.server.password != "" ? NetworkConnectionError.InvalidPassword : NetworkConnectionError.TooManyConnectedPlayers;
                Later(() => Tell(peer, "OnFailedToConnect", error));
                return NetworkConnectionError.NoError;
            }
            peer.session = session;
            peer.index = session.nextIndex++;
            session.peers.Add(peer);
            NetworkPlayer who = peer.player;
            Later(() =>
            {
                Tell(peer, "OnConnectedToServer", null);
                Tell(session.server, "OnPlayerConnected", who);
            });
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect()
        {
            Peer peer = current;
            Session session = peer.session;
            if (session == null) return;
            if (session.server == peer)
            {
                sessions.Remove(session);
                foreach (Peer p in session.peers) Leave(p);
                return;
            }
            session.peers.Remove(peer);
            NetworkPlayer who = peer.player;
            Leave(peer);
            Later(() => Tell(session.server, "OnPlayerDisconnected", who));
        }

        static void Leave(Peer p)
        {
            p.session = null;
            p.index = -1;
            Later(() => Tell(p, "OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
        }

        static void Later(Action a) { Engine.endOfFrame.Add(a); }

        static IEnumerable<GameObject> ObjectsOf(Peer p) { return Engine.AllObjects().Where(g => g.peer == p); }

        /// <summary>Sends a network message to every active behaviour of the peer.</summary>
        static void Tell(Peer p, string message, object value)
        {
            RunAs(p, () =>
            {
                foreach (GameObject g in ObjectsOf(p).Where(g => g.activeInHierarchy).ToArray())
                    foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
                        if (mb.isActiveAndEnabled) Engine.Send(mb, message, value);
            });
        }

        internal static void Send(NetworkView view, string name, IEnumerable<Peer> to, object[] args)
        {
            string path = Engine.PathOf(view.gameObject);
            foreach (Peer p in to.ToArray())
                Later(() => RunAs(p, () => Deliver(p, path, name, args)));
        }

        internal static Peer[] Receivers(Peer from, RPCMode mode)
        {
            Session s = from.session;
            if (mode == RPCMode.Server) return new[] { s.server };
            return s.peers.Where(p => p != from).ToArray();
        }

        internal static Peer[] Receivers(Peer from, NetworkPlayer target)
        {
            return from.session.peers.Where(p => p.player == target).ToArray();
        }

        static void Deliver(Peer p, string path, string name, object[] args)
        {
            var views = ObjectsOf(p).Where(g => Engine.PathOf(g) == path && g.GetComponent<NetworkView>() != null).ToArray();
            if (views.Length == 0)
            {
                Debug.LogWarning("Could not find the NetworkView of " + path + " for RPC " + name);
                return;
            }
            foreach (GameObject g in views)
            {
                bool found = false;
                foreach (MonoBehaviour mb in g.GetComponents<MonoBehaviour>())
                {
                    MethodInfo m = RpcMethod(mb.GetType(), name, args.Length);
                    if (m == null) continue;
                    found = true;
                    try { m.Invoke(mb, args); }
                    catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
                    catch (ArgumentException e) { Debug.LogException(e); }
                }
                if (!found) Debug.LogError("RPC call failed because the function '" + name + "' does not exist in any script attached to '" + path + "'");
            }
        }

        static MethodInfo RpcMethod(Type type, string name, int argCount)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount && x.IsDefined(typeof(RPC), false));
                if (m != null) return m;
            }
            return null;
        }

        internal static void Reset()
        {
            sessions.Clear();
            local = new Peer();
            current = local;
        }
    }

    public sealed class NetworkView : Behaviour
    {
        public void RPC(string name, RPCMode mode, params object[] args) { Send(name, from => Network.Receivers(from, mode), args); }
        public void RPC(string name, NetworkPlayer target, params object[] args) { Send(name, from => Network.Receivers(from, target), args); }

        void Send(string name, Func<Network.Peer, Network.Peer[]> receivers, object[] args)
        {
            Network.Peer from = gameObject.peer;
            if (from.session == null)
            {
                Debug.LogError("Can't send RPC function since no connection was started.");
                return;
            }
            Network.Send(this, name, receivers(from), args ?? new object[0]);
        }
    }
}
