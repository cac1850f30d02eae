// Stand-in for the Photon PUN client (Photon.Pun, Photon.Realtime, ExitGames.Client.Photon): talks to the
// server stand-in (stubs/PhotonServer) over TCP; callbacks and events run on the main thread in the player loop.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json.Nodes;
using System.Threading;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code;
        public object CustomData;
        public override string ToString() => $"Event {Code}";
    }
    public struct SendOptions { public bool Reliability; }
    public class Hashtable : Dictionary<object, object> { }
}

namespace Photon.Realtime
{
    public enum DisconnectCause { None, ExceptionOnConnect, DisconnectByClientLogic, DisconnectByServerLogic }
    public enum ReceiverGroup { Others, All }

    public class Player
    {
        public string NickName { get; internal set; }
        public string UserId { get; internal set; }
        public int ActorNumber { get; internal set; }
        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }
    public class RoomOptions
    {
        public bool IsVisible = true;
        public bool PublishUserId;
        public byte MaxPlayers;
    }
    public class TypedLobby { public static readonly TypedLobby Default = new TypedLobby(); }
    public class RaiseEventOptions { public ReceiverGroup Receivers; }

    public class LoadBalancingClient
    {
        public event Action<EventData> EventReceived;
        internal void Raise(EventData e) => EventReceived?.Invoke(e);
    }
}

namespace Photon.Pun
{
    public enum RpcTarget { All, Others }
    public struct PhotonMessageInfo { }
    public interface IPunInstantiateMagicCallback { void OnPhotonInstantiate(PhotonMessageInfo info); }

    public class PhotonView : MonoBehaviour
    {
        public int ViewID;
        /// <summary>Calls the method on this view's behaviours, here for All, and on every other client in the room.</summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            if (target == RpcTarget.All) PhotonNetwork.Invoke(ViewID, methodName, parameters);
            PhotonNetwork.Send(new JsonObject { ["op"] = "rpc", ["view"] = ViewID, ["method"] = methodName, ["args"] = Codec.Encode(parameters) });
        }
    }

    public class MonoBehaviourPunCallbacks : MonoBehaviour
    {
        PhotonView view;
        public PhotonView photonView => view ??= GetComponent<PhotonView>();
        public virtual void OnEnable() => PhotonNetwork.targets.Add(this);
        public virtual void OnDisable() => PhotonNetwork.targets.Remove(this);
        public virtual void OnConnectedToMaster() { }
        public virtual void OnDisconnected(DisconnectCause cause) { }
        public virtual void OnCreatedRoom() { }
        public virtual void OnJoinedRoom() { }
        public virtual void OnLeftRoom() { }
        public virtual void OnJoinRoomFailed(short returnCode, string message) { }
        public virtual void OnJoinRandomFailed(short returnCode, string message) { }
    }

    public static class PhotonNetwork
    {
        internal static readonly List<MonoBehaviourPunCallbacks> targets = new List<MonoBehaviourPunCallbacks>();
        static readonly List<Player> players = new List<Player>();
        static TcpClient connection;
        static StreamWriter writer;
        static SynchronizationContext mainThread;
        static int masterActor, lastViewId;
        static bool inRoom;

        /// <summary>
        /// Nothing in this stub reads this flag, so scenes are never synced, while in PUN true
        /// makes clients load the scene the master client loads.
        /// </summary>
        public static bool AutomaticallySyncScene;
        public static bool UseAlternativeUdpPorts;
        public static string GameVersion;
        public static string NickName;
        public static LoadBalancingClient NetworkingClient { get; private set; } = new LoadBalancingClient();
        public static bool IsConnected { get; private set; }
        public static Player LocalPlayer { get; private set; }
        public static Player[] PlayerList => players.OrderBy(p => p.ActorNumber).ToArray();
        public static bool IsMasterClient => inRoom && LocalPlayer != null && LocalPlayer.ActorNumber == masterActor;

        /// <summary>The server's address comes from the PHOTON_SERVER setting (host:port), localhost:5055 by default.</summary>
        public static bool ConnectUsingSettings()
        {
            if (connection != null) return false;
            mainThread = SynchronizationContext.Current ?? new SynchronizationContext();
            string[] address = (Environment.GetEnvironmentVariable("PHOTON_SERVER") ?? "localhost:5055").Split(':');
            var client = connection = new TcpClient();
            new Thread(() =>
            {
                try
                {
                    client.Connect(address[0], int.Parse(address[1]));
                    var w = new StreamWriter(client.GetStream()) { AutoFlush = true };
                    mainThread.Post(_ => { if (connection != client) return; writer = w; IsConnected = true; Tell(t => t.OnConnectedToMaster()); }, null);
                    var reader = new StreamReader(client.GetStream());
                    for (string line; (line = reader.ReadLine()) != null;)
                    {
                        var message = JsonNode.Parse(line).AsObject();
                        mainThread.Post(_ => { if (connection == client) Engine.Guard(() => Receive(message)); }, null);
                    }
                    mainThread.Post(_ => { if (connection == client) Dropped(DisconnectCause.DisconnectByServerLogic); }, null);
                }
                catch (Exception)
                {
                    mainThread.Post(_ => { if (connection == client) Dropped(DisconnectCause.ExceptionOnConnect); }, null);
                }
            }) { IsBackground = true }.Start();
            return true;
        }

        public static void Disconnect()
        {
            if (connection == null) return;
            connection.Close();
            Dropped(DisconnectCause.DisconnectByClientLogic);
        }

        /// <summary>A new scene load of the engine stand-in starts without a connection or listeners.</summary>
        internal static void Reset()
        {
            connection?.Close();
            connection = null; writer = null; IsConnected = false; inRoom = false;
            players.Clear(); LocalPlayer = null; targets.Clear();
            NetworkingClient = new LoadBalancingClient();
        }

        static void Dropped(DisconnectCause cause)
        {
            bool wasInRoom = inRoom;
            connection = null; writer = null; IsConnected = false; inRoom = false;
            players.Clear(); LocalPlayer = null;
            if (wasInRoom) Tell(t => t.OnLeftRoom());
            Tell(t => t.OnDisconnected(cause));
        }

        /// <summary>
        /// options and lobby are never sent, so MaxPlayers, IsVisible and PublishUserId have no
        /// effect here, and UserId is always filled. In PUN a full room refuses joins, and UserId
        /// is only shared when PublishUserId is set.
        /// </summary>
        public static bool JoinOrCreateRoom(string roomName, RoomOptions options, TypedLobby lobby) => Join(roomName, true);
        public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby) => Join(roomName, false);
        static bool Join(string room, bool joinExisting) => Send(new JsonObject
        {
            ["op"] = "join", ["room"] = room, ["joinExisting"] = joinExisting, ["version"] = GameVersion ?? "", ["nick"] = NickName ?? ""
        });

        /// <summary>Not connected or not in a room: returns false and sends nothing.</summary>
        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions options, SendOptions sendOptions)
        {
            if (!inRoom) return false;
            // sendOptions is ignored, and every event goes over the one TCP link, while PUN may
            // drop events sent without Reliability.
            return Send(new JsonObject { ["op"] = "event", ["code"] = eventCode, ["data"] = Codec.Encode(eventContent), ["all"] = options?.Receivers == ReceiverGroup.All });
        }

        /// <summary>Makes the Resources prefab here and on every client in the room, with one ViewID.</summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation)
        {
            if (!inRoom) return null;
            int viewId = LocalPlayer.ActorNumber * 1000 + ++lastViewId;
            // Only the position is sent, so other clients spawn their copy with
            // Quaternion.identity, while PUN also sends the rotation.
            Send(new JsonObject { ["op"] = "instantiate", ["prefab"] = prefabName, ["view"] = viewId, ["pos"] = Codec.Encode(position) });
            return Spawn(prefabName, viewId, position, rotation);
        }

        static GameObject Spawn(string prefabName, int viewId, Vector3 position, Quaternion rotation)
        {
            GameObject go = UnityEngine.Object.Instantiate(Resources.Load<GameObject>(prefabName), position, rotation);
            go.GetComponent<PhotonView>().ViewID = viewId;
            foreach (IPunInstantiateMagicCallback c in go.components.OfType<IPunInstantiateMagicCallback>().ToList())
                c.OnPhotonInstantiate(new PhotonMessageInfo());
            return go;
        }

        internal static void Invoke(int viewId, string method, object[] args)
        {
            PhotonView view = Engine.objects.Select(g => g.GetComponent<PhotonView>()).FirstOrDefault(v => v != null && v.ViewID == viewId);
            if (view == null) return;
            foreach (MonoBehaviour mb in view.gameObject.components.OfType<MonoBehaviour>().ToList())
                mb.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(mb, args);
        }

        internal static bool Send(JsonObject message)
        {
            if (writer == null) return false;
            try { writer.WriteLine(message.ToJsonString()); return true; }
            catch (IOException) { return false; }
        }

        static void Tell(Action<MonoBehaviourPunCallbacks> callback)
        {
            foreach (var t in targets.ToList()) Engine.Guard(() => callback(t));
        }

        static Player ToPlayer(JsonNode p) => new Player { ActorNumber = (int)p["actor"], NickName = (string)p["nick"], UserId = (string)p["userId"] };

        static void Receive(JsonObject m)
        {
            switch ((string)m["op"])
            {
                case "joined":
                    inRoom = true;
                    players.Clear();
                    players.AddRange(m["players"].AsArray().Select(ToPlayer));
                    LocalPlayer = players.First(p => p.ActorNumber == (int)m["actor"]);
                    masterActor = (int)m["master"];
                    if ((bool)m["created"]) Tell(t => t.OnCreatedRoom());
                    Tell(t => t.OnJoinedRoom());
                    break;
                case "joinFailed":
                    Tell(t => t.OnJoinRoomFailed((short)(int)m["code"], (string)m["message"]));
                    break;
                case "playerJoined":
                    // No callback runs for a join, a leave or a change of master client, while PUN
                    // calls OnPlayerEnteredRoom, OnPlayerLeftRoom and OnMasterClientSwitched.
                    players.Add(ToPlayer(m["player"]));
                    break;
                case "playerLeft":
                    players.RemoveAll(p => p.ActorNumber == (int)m["actor"]);
                    masterActor = (int)m["master"];
                    break;
                case "event":
                    NetworkingClient.Raise(new EventData { Code = (byte)(int)m["code"], CustomData = Codec.Decode(m["data"]) });
                    break;
                case "instantiate":
                    Vector3 pos = (Vector3)Codec.Decode(m["pos"]);
                    Spawn((string)m["prefab"], (int)m["view"], pos, Quaternion.identity);
                    break;
                case "rpc":
                    Invoke((int)m["view"], (string)m["method"], (object[])Codec.Decode(m["args"]));
                    break;
            }
        }
    }

    /// <summary>Event contents as tagged JSON, so each value keeps its type.</summary>
    internal static class Codec
    {
        /// <summary>
        /// Only null, string, bool, int, float, int[], object[] and Vector3 can be sent, and
        /// anything else throws, while PUN also sends types such as byte, long, double, Hashtable
        /// and Quaternion.
        /// </summary>
        public static JsonNode Encode(object v) => v switch
        {
            null => null,
            string s => new JsonObject { ["s"] = s },
            bool b => new JsonObject { ["b"] = b },
            int i => new JsonObject { ["i"] = i },
            float f => new JsonObject { ["f"] = f },
            int[] a => new JsonObject { ["ia"] = new JsonArray(a.Select(x => (JsonNode)x).ToArray()) },
            object[] a => new JsonObject { ["a"] = new JsonArray(a.Select(Encode).ToArray()) },
            Vector3 p => new JsonObject { ["v3"] = new JsonArray(p.x, p.y, p.z) },
            _ => throw new ArgumentException("cannot send a " + v.GetType().Name),
        };

        public static object Decode(JsonNode n)
        {
            if (n == null) return null;
            var (tag, value) = n.AsObject().First();
            switch (tag)
            {
                case "s": return (string)value;
                case "b": return (bool)value;
                case "i": return (int)value;
                case "f": return (float)value;
                case "ia": return value.AsArray().Select(x => (int)x).ToArray();
                case "a": return value.AsArray().Select(Decode).ToArray();
                default: var a = value.AsArray(); return new Vector3((float)a[0], (float)a[1], (float)a[2]);
            }
        }
    }
}
