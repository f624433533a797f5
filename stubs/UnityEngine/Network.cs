// Stand-in for Unity's legacy networking (Network, NetworkView, NetworkPlayer, [RPC], RPCMode) over TCP on this
// machine (127.0.0.1 only, whatever address is asked), so that games in separate processes reach each other's [RPC]
// methods.
//
// The model:
// - This game is one peer; every GameObject belongs to it (GameObject.peer), and what arrives is handled as it.
// - `InitializeServer(connections, port, _)` listens on 127.0.0.1:port; `Connect(ip, port)` joins the server on
//   127.0.0.1:port unless it is full or asks an `incomingPassword`; the server's NetworkPlayer is 0, clients get
//   1, 2, ... as they join. Messages are JSON lines; what arrives is handled on the player loop's thread (Engine.Step).
// - `NetworkView.RPC(name, mode or player, args)` is sent by the peer that owns the view; a client's RPC goes through
//   its server, which relays it (RPCMode.Others: to every other player). Each receiving peer's NetworkViews on an
//   object with the same path (the same object of the same scene) call every [RPC] method of that name on their
//   object's behaviours, with that peer current. Arguments: NetworkPlayer, int, float, bool, string.
// - The messages OnServerInitialized, OnConnectedToServer, OnFailedToConnect(error), OnPlayerConnected(player),
//   OnPlayerDisconnected(player), OnDisconnectedFromServer(reason) go at the end of the frame to every active
//   behaviour of the peer concerned.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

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
        internal sealed class Peer
        {
            internal int index = -1, port, maxConnections, nextIndex = 1;
            internal string password = "";
            internal TcpListener listener;
            internal Link server;                               // a client's link to its server
            internal readonly List<Link> clients = new List<Link>(); // a server's links to its clients
            internal bool isServer { get { return listener != null; } }
            internal bool connected { get { return isServer || (server != null && index > 0); } }
            public NetworkPlayer player { get { return new NetworkPlayer(index, port); } }
        }

        /// <summary>One TCP connection of a peer: JSON lines; a thread reads them into the queue.</summary>
        internal sealed class Link
        {
            public Peer owner;
            public TcpClient tcp;
            public StreamWriter writer;
            public int index = -1;   // on a server: the client's NetworkPlayer index, once it said hello
            public bool closed;

            public Link(Peer owner, TcpClient tcp)
            {
                this.owner = owner;
                this.tcp = tcp;
                writer = new StreamWriter(tcp.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
                links.Add(this);
                var reader = new StreamReader(tcp.GetStream(), Encoding.UTF8);
                new Thread(() =>
                {
                    try { for (string line; (line = reader.ReadLine()) != null;) inbox.Enqueue(new KeyValuePair<Link, JObject>(this, JObject.Parse(line))); }
                    catch (Exception) { }
                    inbox.Enqueue(new KeyValuePair<Link, JObject>(this, null));
                }) { IsBackground = true }.Start();
            }

            public void Write(JObject msg)
            {
                if (closed) return;
                try { lock (this) writer.WriteLine(msg.ToString(Formatting.None)); }
                catch (Exception) { }
            }

            public void Close()
            {
                closed = true;
                links.Remove(this);
                try { tcp.Close(); } catch (Exception) { }
            }
        }

        static readonly ConcurrentQueue<KeyValuePair<Link, JObject>> inbox = new ConcurrentQueue<KeyValuePair<Link, JObject>>();
        static readonly List<Link> links = new List<Link>();
        static readonly List<TcpListener> listeners = new List<TcpListener>();
        internal static Peer current = new Peer();

        /// <summary>Runs code as the peer: what it creates is that peer's, and the Network calls speak for it.</summary>
        internal static void RunAs(Peer peer, Action action)
        {
            Peer was = current;
            current = peer;
            try { action(); }
            finally { current = was; }
        }

        public static NetworkPlayer player { get { return current.player; } }
        /// <summary>The password this peer's server asks of clients ("" none); a client joining without it is refused.</summary>
        public static string incomingPassword { get { return current.password; } set { current.password = value ?? ""; } }
        public static bool isServer { get { return current.isServer; } }
        /// <summary>The server's clients, or a client's server.</summary>
        public static NetworkPlayer[] connections
        {
            get
            {
                Peer p = current;
                if (p.isServer) return p.clients.Where(l => l.index > 0).Select(l => new NetworkPlayer(l.index, p.port)).ToArray();
                return p.connected ? new[] { new NetworkPlayer(0, p.port) } : new NetworkPlayer[0];
            }
        }

        public static NetworkConnectionError InitializeServer(int connections, int listenPort, bool useNat)
        {
            Peer peer = current;
            if (peer.isServer || peer.server != null) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            var listener = new TcpListener(IPAddress.Loopback, listenPort);
            try { listener.Start(); }
            catch (SocketException) { return NetworkConnectionError.CreateSocketOrThreadFailure; }
            listeners.Add(listener);
            peer.listener = listener;
            peer.port = listenPort;
            peer.maxConnections = connections;
            peer.index = 0;
            peer.nextIndex = 1;
            new Thread(() =>
            {
                try { while (true) { TcpClient c = listener.AcceptTcpClient(); inbox.Enqueue(new KeyValuePair<Link, JObject>(new Link(peer, c), new JObject { ["k"] = "accept" })); } }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            Later(() => Tell(peer, "OnServerInitialized", null));
            return NetworkConnectionError.NoError;
        }

        /// <summary>Joins the server listening on the port of this machine (the address is not looked at).</summary>
        public static NetworkConnectionError Connect(string IP, int remotePort)
        {
            Peer peer = current;
            if (peer.isServer || peer.server != null) return NetworkConnectionError.AlreadyConnectedToAnotherServer;
            var tcp = new TcpClient();
            try { tcp.Connect(IPAddress.Loopback, remotePort); }
            catch (SocketException)
            {
                tcp.Close();
                Later(() => Tell(peer, "OnFailedToConnect", NetworkConnectionError.ConnectionFailed));
                return NetworkConnectionError.NoError;
            }
            peer.port = remotePort;
            peer.server = new Link(peer, tcp);
            peer.server.Write(new JObject { ["k"] = "hello", ["pw"] = "" });
            return NetworkConnectionError.NoError;
        }

        public static void Disconnect()
        {
            Peer peer = current;
            if (peer.isServer)
            {
                listeners.Remove(peer.listener);
                peer.listener.Stop();
                peer.listener = null;
                foreach (Link l in peer.clients.ToArray()) l.Close();
                peer.clients.Clear();
                Leave(peer);
            }
            else if (peer.server != null)
            {
                bool was = peer.connected;
                peer.server.Close();
                peer.server = null;
                if (was) Leave(peer); else peer.index = -1;
            }
        }

        static void Leave(Peer p)
        {
            p.index = -1;
            Later(() => Tell(p, "OnDisconnectedFromServer", NetworkDisconnection.Disconnected));
        }

        static void Later(Action a) { Engine.endOfFrame.Add(a); }

        /// <summary>Handles what arrived from the other players; the player loop calls it once a frame.</summary>
        internal static void Poll()
        {
            KeyValuePair<Link, JObject> item;
            while (inbox.TryDequeue(out item))
            {
                Link link = item.Key;
                if (link.closed && item.Value == null) continue;
                Peer p = link.owner;
                RunAs(p, () => Handle(p, link, item.Value));
            }
        }

        static void Handle(Peer p, Link link, JObject msg)
        {
            if (msg == null)   // the other side went away
            {
                link.Close();
                if (p.isServer && p.clients.Remove(link) && link.index > 0)
                {
                    var who = new NetworkPlayer(link.index, p.port);
                    Later(() => Tell(p, "OnPlayerDisconnected", who));
                }
                else if (p.server == link)
                {
                    bool was = p.connected;
                    p.server = null;
                    if (was) Leave(p);
                    else { p.index = -1; Later(() => Tell(p, "OnFailedToConnect", NetworkConnectionError.ConnectionFailed)); }
                }
                return;
            }
            switch ((string)msg["k"])
            {
                case "accept":
                    if (!p.isServer) link.Close();
                    else if (!p.clients.Contains(link)) p.clients.Add(link);
                    break;
                case "hello":   // on the server: a client asks to join (the link's reader may bring it before its "accept")
                    if (!p.isServer) return;
                    if (!p.clients.Contains(link)) p.clients.Add(link);
                    NetworkConnectionError error = p.password != "" && (string)msg["pw"] != p.password ? NetworkConnectionError.InvalidPassword
                        : p.clients.Count(l => l.index > 0) >= p.maxConnections ? NetworkConnectionError.TooManyConnectedPlayers : NetworkConnectionError.NoError;
                    if (error != NetworkConnectionError.NoError)
                    {
                        link.Write(new JObject { ["k"] = "refuse", ["error"] = error.ToString() });
                        return;
                    }
                    link.index = p.nextIndex++;
                    link.Write(new JObject { ["k"] = "welcome", ["index"] = link.index });
                    var joined = new NetworkPlayer(link.index, p.port);
                    Later(() => Tell(p, "OnPlayerConnected", joined));
                    break;
                case "welcome":
                    p.index = (int)msg["index"];
                    Later(() => Tell(p, "OnConnectedToServer", null));
                    break;
                case "refuse":
                    var why = (NetworkConnectionError)Enum.Parse(typeof(NetworkConnectionError), (string)msg["error"]);
                    link.Close();
                    p.server = null;
                    Later(() => Tell(p, "OnFailedToConnect", why));
                    break;
                case "rpc":
                    if (p.isServer) Route(p, msg, link.index);
                    else Deliver(p, msg);
                    break;
            }
        }

        /// <summary>On the server: delivers an RPC here and relays it to the clients it is for.</summary>
        static void Route(Peer server, JObject msg, int from)
        {
            int target = (int)msg["target"];
            bool toServer = target >= 0 ? target == 0 : (int)msg["mode"] == (int)RPCMode.Server || from != 0;
            if (toServer) Deliver(server, msg);
            foreach (Link l in server.clients.ToArray())
                if (l.index > 0 && (target >= 0 ? l.index == target : (int)msg["mode"] == (int)RPCMode.Others && l.index != from)) l.Write(msg);
        }

        internal static void Send(NetworkView view, string name, RPCMode mode, int target, object[] args)
        {
            Peer from = view.gameObject.peer;
            if (!from.connected)
            {
                Debug.LogError("Can't send RPC function since no connection was started.");
                return;
            }
            var msg = new JObject { ["k"] = "rpc", ["path"] = Engine.PathOf(view.gameObject), ["name"] = name, ["mode"] = (int)mode, ["target"] = target, ["args"] = new JArray(args.Select(Encode)) };
            if (from.isServer) Later(() => RunAs(from, () => Route(from, msg, 0)));
            else if (target == from.index) Later(() => RunAs(from, () => Deliver(from, msg)));
            else from.server.Write(msg);
        }

        static JToken Encode(object a)
        {
            if (a is NetworkPlayer) return new JObject { ["player"] = ((NetworkPlayer)a).ToString() };
            if (a is int || a is float || a is bool || a is string) return new JObject { [a.GetType().Name] = JToken.FromObject(a) };
            throw new ArgumentException("The RPC argument type " + (a == null ? "null" : a.GetType().Name) + " is not sent over the network");
        }

        static object Decode(JToken t, int port)
        {
            JProperty p = ((JObject)t).Properties().First();
            switch (p.Name)
            {
                case "player": return new NetworkPlayer(int.Parse((string)p.Value), port);
                case "Int32": return (int)p.Value;
                case "Single": return (float)p.Value;
                case "Boolean": return (bool)p.Value;
                default: return (string)p.Value;
            }
        }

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

        static void Deliver(Peer p, JObject msg)
        {
            string path = (string)msg["path"], name = (string)msg["name"];
            object[] args = ((JArray)msg["args"]).Select(t => Decode(t, p.port)).ToArray();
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
            foreach (TcpListener l in listeners.ToArray()) l.Stop();
            listeners.Clear();
            foreach (Link l in links.ToArray()) l.Close();
            KeyValuePair<Link, JObject> drop;
            while (inbox.TryDequeue(out drop)) { }
            current = new Peer();
        }
    }

    public sealed class NetworkView : Behaviour
    {
        public void RPC(string name, RPCMode mode, params object[] args) { Network.Send(this, name, mode, -1, args ?? new object[0]); }
        public void RPC(string name, NetworkPlayer target, params object[] args) { Network.Send(this, name, RPCMode.Others, int.Parse(target.ToString()), args ?? new object[0]); }
    }
}
