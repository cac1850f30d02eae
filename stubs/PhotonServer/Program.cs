// Stand-in for the Photon cloud: rooms by name and game version, actor numbers, the master client, player
// joins and leaves told to the room, event relay and cached instantiations. Listens on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

class Client
{
    public StreamWriter Writer;
    public Room Room;
    public int Actor;
    public string Nick, UserId = Guid.NewGuid().ToString("N");
    public JsonObject Info => new JsonObject { ["actor"] = Actor, ["nick"] = Nick, ["userId"] = UserId };
    public void Send(JsonObject m) { try { Writer.WriteLine(m.ToJsonString()); } catch (IOException) { } }
}

class Room
{
    public string Key;
    public int NextActor = 1;
    public readonly List<Client> Players = new List<Client>();
    public readonly List<(int actor, JsonObject message)> Cache = new List<(int, JsonObject)>();
    public int Master => Players.Min(p => p.Actor);
}

static class Program
{
    static readonly object gate = new object();
    static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
    static int madeUp;

    static void Main(string[] args)
    {
        int port = args.Length > 1 && args[0] == "--port" ? int.Parse(args[1]) : 5055;
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine("server listening on 127.0.0.1:" + port);
        while (true)
        {
            TcpClient tcp = listener.AcceptTcpClient();
            new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient tcp)
    {
        var client = new Client { Writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true } };
        try
        {
            var reader = new StreamReader(tcp.GetStream());
            for (string line; (line = reader.ReadLine()) != null;)
                lock (gate) Handle(client, JsonNode.Parse(line).AsObject());
        }
        catch (IOException) { }
        lock (gate) Leave(client);
        tcp.Close();
    }

    static void Handle(Client c, JsonObject m)
    {
        string op = (string)m["op"];
        if (op == "join")
        {
            Leave(c);
            // A room without a name gets a name from a counter here, while the Photon server gives
            // such a room a GUID as its name.
            string name = (string)m["room"] ?? "room" + ++madeUp;
            string key = m["version"] + "/" + name;
            bool exists = rooms.TryGetValue(key, out Room room);
            if (exists && !(bool)m["joinExisting"])
            {
                c.Send(new JsonObject { ["op"] = "joinFailed", ["code"] = 32766, ["message"] = "A game with the specified id already exist." });
                return;
            }
            if (!exists) rooms[key] = room = new Room { Key = key };
            c.Room = room; c.Actor = room.NextActor++; c.Nick = (string)m["nick"];
            foreach (Client other in room.Players) other.Send(new JsonObject { ["op"] = "playerJoined", ["player"] = c.Info });
            room.Players.Add(c);
            c.Send(new JsonObject
            {
                ["op"] = "joined", ["actor"] = c.Actor, ["master"] = room.Master, ["created"] = !exists,
                ["players"] = new JsonArray(room.Players.Select(p => (JsonNode)p.Info).ToArray())
            });
            foreach (var (_, cached) in room.Cache) c.Send(cached);
            return;
        }
        if (c.Room == null) return;
        m["sender"] = c.Actor;
        if (op == "instantiate") c.Room.Cache.Add((c.Actor, m));
        bool all = op == "event" && (bool)m["all"];
        foreach (Client p in c.Room.Players.ToList())
            if (p != c || all) p.Send(m);
    }

    static void Leave(Client c)
    {
        Room room = c.Room;
        if (room == null) return;
        c.Room = null;
        room.Players.Remove(c);
        room.Cache.RemoveAll(e => e.actor == c.Actor);
        if (room.Players.Count == 0) { rooms.Remove(room.Key); return; }
        foreach (Client p in room.Players) p.Send(new JsonObject { ["op"] = "playerLeft", ["actor"] = c.Actor, ["master"] = room.Master });
    }
}
