// A plain stand-in for Unity's engine: UNet with the host and its clients in one process, the
// matchmaking service kept in memory, and the legacy Network class. Messages and SyncVar updates
// are really written with NetworkWriter and read back with NetworkReader.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;

namespace UnityEngine
{
    public struct NetworkPlayer
    {
        internal int connectionId;
    }

    public enum NetworkDisconnection { LostConnection, Disconnected }

    public static class Network
    {
        /// <summary>A server runs in this process.</summary>
        public static bool isServer { get { return NetworkServer.active; } }

        /// <summary>A client is connected and no server runs in this process.</summary>
        public static bool isClient { get { return !NetworkServer.active && NetworkServer.connections.Count > 0; } }

        public static NetworkPlayer[] connections
        {
            get { return NetworkServer.connections.ConvertAll(c => new NetworkPlayer { connectionId = c.connectionId }).ToArray(); }
        }

        public static void CloseConnection(NetworkPlayer target, bool sendDisconnectionNotification)
        {
            NetworkServer.connections.RemoveAll(c => c.connectionId == target.connectionId);
            if (sendDisconnectionNotification) Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
        }
    }
}

namespace UnityEngine.Networking
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SyncVar : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class Command : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ClientRpc : Attribute { }

    /// <summary>Packed uints take seven bits a byte, low bits first; strings are a packed UTF-8
    /// length and the bytes (null is written as empty); floats are four bytes, little-endian.</summary>
    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();

        /// <summary>
        /// Seven-bit groups go low first, with the top bit set on every byte but the last: 300
        /// writes 0xAC then 0x02. UNet's own packing differs (values up to 240 take one byte,
        /// larger ones a marker byte and then the value), so these bytes don't match its wire
        /// format.
        /// </summary>
        public void WritePackedUInt32(uint value)
        {
            while (value >= 0x80)
            {
                stream.WriteByte((byte)(value | 0x80));
                value >>= 7;
            }
            stream.WriteByte((byte)value);
        }

        public void Write(string value)
        {
            // The length is packed here; UNet writes it as two bytes.
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            WritePackedUInt32((uint)bytes.Length);
            stream.Write(bytes, 0, bytes.Length);
        }

        public void Write(float value)
        {
            byte[] bytes = new byte[4];
            BinaryPrimitives.WriteSingleLittleEndian(bytes, value);
            stream.Write(bytes, 0, 4);
        }

        public byte[] ToArray() { return stream.ToArray(); }
    }

    public class NetworkReader
    {
        readonly byte[] buffer;
        int position;

        public NetworkReader(byte[] buffer) { this.buffer = buffer; }

        void Need(int count)
        {
            if (position + count > buffer.Length) throw new EndOfStreamException("NetworkReader read past the end of the message");
        }

        public uint ReadPackedUInt32()
        {
            uint value = 0;
            for (int shift = 0; shift < 35; shift += 7)
            {
                Need(1);
                byte b = buffer[position++];
                value |= (uint)(b & 0x7F) << shift;
                if (b < 0x80) return value;
            }
            throw new InvalidDataException("NetworkReader: packed uint longer than five bytes");
        }

        public string ReadString()
        {
            int length = (int)ReadPackedUInt32();
            Need(length);
            string value = Encoding.UTF8.GetString(buffer, position, length);
            position += length;
            return value;
        }

        public float ReadSingle()
        {
            Need(4);
            float value = BinaryPrimitives.ReadSingleLittleEndian(new ReadOnlySpan<byte>(buffer, position, 4));
            position += 4;
            return value;
        }
    }

    public abstract class MessageBase
    {
        public virtual void Serialize(NetworkWriter writer) { }
        public virtual void Deserialize(NetworkReader reader) { }
    }

    public class NetworkMessage
    {
        public short msgType;
        public NetworkConnection conn;
        public NetworkReader reader;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new()
        {
            TMsg msg = new TMsg();
            msg.Deserialize(reader);
            return msg;
        }
    }

    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    /// <summary>One connection between the server and one client of this process.</summary>
    public class NetworkConnection
    {
        public int connectionId;
        internal NetworkClient client;

        /// <summary>Writes the message and hands it, read back, to the handler its id names.</summary>
        internal bool Deliver(Dictionary<short, NetworkMessageDelegate> handlers, short msgType, MessageBase msg)
        {
            NetworkWriter writer = new NetworkWriter();
            msg.Serialize(writer);
            NetworkMessageDelegate handler;
            if (!handlers.TryGetValue(msgType, out handler))
            {
                Debug.Log("Unknown message ID " + msgType + " connId:" + connectionId);
                return false;
            }
            handler(new NetworkMessage { msgType = msgType, conn = this, reader = new NetworkReader(writer.ToArray()) });
            return true;
        }
    }

    public class NetworkClient
    {
        internal readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        public NetworkConnection connection { get; private set; }

        /// <summary>
        /// Connects as it is made, to the server in this process if one is active; Unity's client
        /// connects only through Connect.
        /// </summary>
        internal NetworkClient()
        {
            if (!NetworkServer.active) return;
            connection = new NetworkConnection { connectionId = NetworkServer.nextId++, client = this };
            NetworkServer.connections.Add(connection);
        }

        public bool isConnected { get { return connection != null && NetworkServer.connections.Contains(connection); } }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

        public bool Send(short msgType, MessageBase msg)
        {
            // The server's handler runs before Send returns, with no queue or transport between;
            // UNet delivers the message later, over the network.
            return isConnected && connection.Deliver(NetworkServer.handlers, msgType, msg);
        }
    }

    public static class NetworkServer
    {
        internal static readonly Dictionary<short, NetworkMessageDelegate> handlers = new Dictionary<short, NetworkMessageDelegate>();
        internal static readonly List<NetworkConnection> connections = new List<NetworkConnection>();
        internal static int nextId;

        public static bool active { get; private set; }

        internal static void Listen()
        {
            active = true;
            nextId = 0;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) { handlers[msgType] = handler; }

        public static bool SendToClient(int connectionId, short msgType, MessageBase msg)
        {
            NetworkConnection conn = connections.Find(c => c.connectionId == connectionId);
            return conn != null && conn.Deliver(conn.client.handlers, msgType, msg);
        }

        /// <summary>Connection 0 is the host's own client, whose player is the local one.</summary>
        internal static void AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
        {
            foreach (NetworkBehaviour b in Behaviours(player)) b.isLocalPlayer = conn.connectionId == 0;
            Spawn(player);
        }

        /// <summary>Sends the object's full state to each remote client.</summary>
        public static void Spawn(GameObject obj)
        {
            if (!active)
            {
                Debug.Log("SpawnObject for " + obj.name + ", NetworkServer is not active. Cannot spawn objects without an active server.");
                return;
            }
            foreach (NetworkBehaviour b in Behaviours(obj)) Replicate(b, true);
        }

        /// <summary>Writes the behaviour's state once and has each remote client read it back.</summary>
        static void Replicate(NetworkBehaviour b, bool initialState)
        {
            NetworkWriter writer = new NetworkWriter();
            if (!b.OnSerialize(writer, initialState)) return;
            // There is only one object: for each remote connection the same behaviour reads its
            // own state back, so OnDeserialize runs on it once per remote client, where UNet
            // updates a separate copy on each client.
            foreach (NetworkConnection conn in connections.FindAll(c => c.connectionId != 0))
                b.OnDeserialize(new NetworkReader(writer.ToArray()), initialState);
        }

        static List<NetworkBehaviour> Behaviours(GameObject go)
        {
            List<NetworkBehaviour> found = new List<NetworkBehaviour>();
            foreach (Component c in go.components)
                if (c is NetworkBehaviour) found.Add((NetworkBehaviour)c);
            foreach (Transform child in go.transform.children) found.AddRange(Behaviours(child.gameObject));
            return found;
        }

        /// <summary>Each frame: every dirty behaviour is written, read back by the remote clients, and cleaned.</summary>
        internal static void Sync()
        {
            if (!active) return;
            foreach (NetworkBehaviour b in Resources.FindObjectsOfTypeAll<NetworkBehaviour>())
            {
                if (b.syncVarDirtyBits == 0 || !b.gameObject.activeInHierarchy) continue;
                Replicate(b, false);
                b.syncVarDirtyBits = 0;
            }
        }

        public static void Shutdown()
        {
            active = false;
            handlers.Clear();
            connections.Clear();
        }
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        public bool isLocalPlayer { get; internal set; }
        public bool isServer { get { return NetworkServer.active; } }
        public uint syncVarDirtyBits { get; internal set; }

        protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
        {
            if (!EqualityComparer<T>.Default.Equals(value, fieldValue)) syncVarDirtyBits |= dirtyBit;
            fieldValue = value;
        }

        public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { return false; }
        public virtual void OnDeserialize(NetworkReader reader, bool initialState) { }
    }

    public class NetworkStartPosition : MonoBehaviour { }

    public class NetworkManager : MonoBehaviour
    {
        public static NetworkManager singleton;
        public GameObject playerPrefab;
        public List<GameObject> spawnPrefabs = new List<GameObject>();
        public NetworkClient client;
        public MatchInfo matchInfo;
        public NetworkMatch matchMaker;
        public List<MatchInfoSnapshot> matches;

        /// <summary>Recorded by SetMatchHost; the matchmaker stand-in contacts nothing.</summary>
        public string matchHost;
        int startIndex;

        void Awake() { singleton = this; }

        public void SetMatchHost(string newHost, int port, bool https)
        {
            matchHost = (https ? "https://" : "http://") + newHost + ":" + port;
        }

        public void StartMatchMaker()
        {
            if (matchMaker == null) matchMaker = new NetworkMatch();
        }

        public void StopMatchMaker() { matchMaker = null; }

        public NetworkClient StartHost()
        {
            NetworkServer.Listen();
            OnStartServer();
            return StartClient(matchInfo);
        }

        /// <summary>One more client of this process, on a new connection to the server.</summary>
        public NetworkClient StartClient(MatchInfo info)
        {
            // The match info is ignored in this stub: the client joins the server of this process,
            // where Unity's joins the match through its relay.
            client = new NetworkClient();
            if (client.isConnected) OnClientConnect(client.connection);
            else Debug.Log("Client could not connect: no server is running.");
            return client;
        }

        /// <summary>The host's match ends with it.</summary>
        public void StopHost()
        {
            Engine.Broadcast("OnDisconnectedFromServer", NetworkDisconnection.Disconnected);
            if (NetworkServer.active && matchInfo != null) NetworkMatch.service.RemoveAll(m => m.networkId == matchInfo.networkId);
            NetworkServer.Shutdown();
            client = null;
        }

        public Transform GetStartPosition()
        {
            NetworkStartPosition[] starts = Array.FindAll(Resources.FindObjectsOfTypeAll<NetworkStartPosition>(), s => s.gameObject.activeInHierarchy);
            // Active starts are taken in turn, so with three of them calls give the first, second
            // and third, then the first again; UNet's manager picks one at random unless set to
            // round robin.
            return starts.Length == 0 ? null : starts[startIndex++ % starts.Length].transform;
        }

        public virtual void OnStartServer() { }

        /// <summary>Readies the client and asks the server to add its player.</summary>
        public virtual void OnClientConnect(NetworkConnection conn) { OnServerAddPlayer(conn, 0); }

        public virtual void OnServerAddPlayer(NetworkConnection conn, short playerControllerId)
        {
            Transform start = GetStartPosition();
            GameObject player = (GameObject)Instantiate(playerPrefab, start == null ? Vector3.zero : start.position, start == null ? Quaternion.identity : start.rotation);
            NetworkServer.AddPlayerForConnection(conn, player, playerControllerId);
        }

        public virtual void OnMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (success) this.matchInfo = matchInfo;
        }

        public virtual void OnMatchList(bool success, string extendedInfo, List<MatchInfoSnapshot> matchList)
        {
            if (success) matches = matchList;
        }

        public virtual void OnMatchJoined(bool success, string extendedInfo, MatchInfo matchInfo)
        {
            if (!success)
            {
                Debug.Log("Failed to join match: " + extendedInfo);
                return;
            }
            this.matchInfo = matchInfo;
            StartClient(matchInfo);
        }
    }
}

namespace UnityEngine.Networking.Match
{
    public enum NetworkID : ulong { Invalid = ulong.MaxValue }

    public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

    public class MatchInfo
    {
        public NetworkID networkId { get; internal set; }
    }

    public class MatchInfoSnapshot
    {
        public NetworkID networkId { get; internal set; }
        public string name { get; internal set; }
        public int maxSize { get; internal set; }
        public int currentSize { get; internal set; }
        internal bool advertised, isPrivate;
    }

    /// <summary>The matchmaking service, kept in memory for the whole process; it answers at once.</summary>
    public class NetworkMatch
    {
        internal static readonly List<MatchInfoSnapshot> service = new List<MatchInfoSnapshot>();
        static ulong nextId;

        public bool isSupported { get { return true; } }

        public void CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress,
            string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            MatchInfoSnapshot match = new MatchInfoSnapshot
            {
                networkId = (NetworkID)nextId++, name = matchName, maxSize = (int)matchSize, currentSize = 1,
                advertised = matchAdvertise, isPrivate = !string.IsNullOrEmpty(matchPassword)
            };
            service.Add(match);
            callback(true, string.Empty, new MatchInfo { networkId = match.networkId });
        }

        /// <summary>Advertised matches whose name holds the filter, one page of them.</summary>
        public void ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults,
            int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            List<MatchInfoSnapshot> found = service.FindAll(m => m.advertised && m.name.Contains(matchNameFilter) && !(filterOutPrivateMatchesFromResults && m.isPrivate));
            int first = Math.Min(startPageNumber * resultPageSize, found.Count);
            callback(true, string.Empty, found.GetRange(first, Math.Min(resultPageSize, found.Count - first)));
        }

        public void JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress,
            int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            // The password is ignored in this stub, as are the addresses, score and domain; the
            // real service refuses a wrong password to a private match.
            MatchInfoSnapshot match = service.Find(m => m.networkId == netId);
            if (match == null || match.currentSize >= match.maxSize)
            {
                callback(false, match == null ? "The match does not exist." : "The match is full.", null);
                return;
            }
            match.currentSize++;
            callback(true, string.Empty, new MatchInfo { networkId = netId });
        }
    }
}
