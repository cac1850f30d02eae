/*
 * Connects this client to Photon and puts it in a room named by Constants.roomName, then swaps
 * game messages with the other players as raised events keyed by byte codes. The path is
 * ConnectAndCreateRoom, then OnConnectedToMaster, then JoinOrCreateRoom. After that, OnCreatedRoom
 * (creator only) and OnJoinedRoom broadcast who the server is and who joined. Incoming events
 * reach OnEvent once OnEnable subscribes it. OnEvent routes each code to a handler that writes the
 * static Constants fields (isServer, serverName, kPlayers, solutionPegs, game settings) and calls
 * into Ui or Kivo. Sender and receiver must agree on each code and on the order of its payload.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.SceneManagement;    

using ExitGames.Client.Photon;
using UnityEngine.UI;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using TMPro;

public class PhotonInterface : MonoBehaviourPunCallbacks, IPunInstantiateMagicCallback
{
    #region Public Fields

    /// <summary>
    /// The maximum number of players per room. When a room is full, it can't be joined by new players, and so new room will be created
    /// </summary>
    [Tooltip("The maximum number of players per room. When a room is full, it can't be joined by new players, and so new room will be created")]
    [SerializeField]
    private byte maxPlayersPerRoom = 4;

    #endregion
    #region Private Fields
    /// <summary>
    /// This client's version number. Users are separated from each other by gameVersion (which allows you to make breaking changes).
    /// </summary>
    string gameVersion = "1";

    #endregion

    public GameObject game;
    [Tooltip("The Ui Panel to let the user enter name, connect and play")]
    [SerializeField]
    private GameObject UINetwork;
    [Tooltip("The UI Label to inform the user that the connection is in progress")]
    [SerializeField]
    private Text progressLabel;
    public Ui ui;

    public GameObject myGameObject;
    public int net;
    public Kivo MainScript;
    public int uid;
    string playerName;

    void Awake()
    {
        // Random.Range with int arguments excludes the upper bound, so uid falls in 10..999. Two
        // clients can draw the same value. It is only used as the payload of event 0 in
        // SendMsgViaRaiseEvent.
        uid = UnityEngine.Random.Range(10, 1000);
        
        print(uid);
        // With this on, when the master client loads a level through PhotonNetwork.LoadLevel, the
        // other clients in the room load it too.
        PhotonNetwork.AutomaticallySyncScene = true;
    }

    // Start is called before the first frame update
    void Start()
    {
       
        print("photon start");
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown("h"))
        {
            print("H");
        }
    }

    /// <summary>
    /// This reports Photon's master client, which can differ from Constants.isServer. That flag is
    /// set by OnCreatedRoom and by event 5 instead.
    /// </summary>
    public bool AmITheServer()
    {
        return PhotonNetwork.IsMasterClient;
    }
    
  
    /// <summary>
    /// There are two paths. If the client is already connected, it only re-announces the local name
    /// with event 1 and joins no room. Otherwise it starts an asynchronous connect, and the room is
    /// joined later in OnConnectedToMaster.
    /// </summary>
    public void ConnectAndCreateRoom()
    {
        if (PhotonNetwork.IsConnected)
        {
            print("already connected");
            print(ui);
            PhotonNetwork.NickName = Constants.myName;
            SendMsgPlayerJoined(Constants.myName);
        }
        else
        {
            // This stays true only until the connection completes, because OnConnectedToMaster
            // sets it back to false.
            Constants.networkHost = true;
            PhotonNetwork.UseAlternativeUdpPorts = true;
            
            PhotonNetwork.GameVersion = gameVersion;
            PhotonNetwork.ConnectUsingSettings();
            
            // The nickname is set while the asynchronous connect is still running, so it is in
            // place before OnConnectedToMaster joins the room.
            PhotonNetwork.NickName = Constants.myName;
            print(" PhotonNetwork.ConnectUsingSettings();");
        }
    }

    #region Photon Callbacks


  

    /// <summary>
    /// Called after disconnecting from the Photon server.
    /// </summary>
    public override void OnDisconnected(DisconnectCause cause)
    {
        Debug.LogWarningFormat("PUN Basics Tutorial/Launcher: OnDisconnected() was called by PUN with reason {0}", cause);
    }


    /// <summary>
    /// Every client that connects resets both flags to false first. OnCreatedRoom then sets
    /// isServer for the creator only. The room is made invisible, so it can't be matched at random
    /// and is reached only by its exact name. PublishUserId exposes Player.UserId to others, and
    /// GetPlayersInRoom stores it as KPlayer.Id.
    /// </summary>
    public override void OnConnectedToMaster()
    {
        Debug.Log("OnConnectedToMaster---------------------");
        base.OnConnectedToMaster();
        Constants.networkHost = false;
        Constants.isServer = false;
        RoomOptions options = new RoomOptions();
        options.IsVisible = false;
        options.PublishUserId = true;
        PhotonNetwork.JoinOrCreateRoom(Constants.roomName, options, TypedLobby.Default);
        

    }

    

    /// <summary>
    /// Only the client whose JoinOrCreateRoom actually created the room gets this callback.
    /// OnJoinedRoom follows it and sends event 5, so the other players learn the server name.
    /// </summary>
    public override void OnCreatedRoom()
    { 
        base.OnCreatedRoom();
        Constants.isServer = true;
        Constants.serverName = Constants.myName;
        print("Room cerated----------I am the server--"+ Constants.serverName);
    }

    /// <summary>
    /// This disconnects from Photon entirely rather than only leaving the room. The next
    /// ConnectAndCreateRoom therefore takes the connect path and joins afresh.
    /// </summary>
    public void LeaveRoom()
    {
        print("LeaveRoom");
        PhotonNetwork.Disconnect(); 
    }

    public override void OnLeftRoom()
    {
        base.OnLeftRoom();
        print("Room left--");
    }

    #endregion

    
            


    #region Private Methods
    /// <summary>
    /// The list is cleared before it is refilled, so repeated calls never duplicate entries, and
    /// every Won and Lost flag starts false again. For example, with three players in the room,
    /// kPlayers ends with three entries in PlayerList order.
    /// </summary>
    public void GetPlayersInRoom() {


        Player[] players = PhotonNetwork.PlayerList;
        Constants.kPlayers.Clear();

        print("GetPlayersInRoom there are players in room: " + players.Length+" "+ Constants.player);
        foreach (Player p in players)
        {
            print(p.NickName + " " + p.UserId +" "+p.ActorNumber+" "+p);
            Constants.kPlayers.Add(new KPlayer { Id = p.UserId, Name = p.NickName, ActorNumber = p.ActorNumber, Won = false, Lost = false });
        }

    }

    #endregion


    /// <summary>
    /// Only the creator sends event 5, and it goes to Others because the creator set its own flags
    /// in OnCreatedRoom. Every client then sends event 1 to All, so the local Ui lists this player
    /// as well.
    /// </summary>
    public override void OnJoinedRoom()
    {
        print("photon OnJoinedRoom-------------");
        base.OnJoinedRoom();
        Constants.player = PhotonNetwork.LocalPlayer;
        
        if (Constants.isServer)
        {
            SendMsgSetServer(Constants.serverName);
            
        }
        SendMsgPlayerJoined(Constants.myName);    }

    /// <summary>
    /// Event 1 carries a single name. It goes to All, including the sender, and is handled by
    /// OnEventJoinedRoom.
    /// </summary>
    void SendMsgPlayerJoined(string myName)
    {
        byte evCode = 1;
        object[] content = new object[] { myName };
        print("SendMsgPlayerJoined"+content[0]);
        var raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
        SendOptions sendOptions = new SendOptions { Reliability = true };

        PhotonNetwork.RaiseEvent(evCode, content, raiseEventOptions, sendOptions);
    }

    void SendMsgPlayerWon(string name)
    {
        byte evCode = 7;
        object[] content = new object[] { name};
        print("SendMsgPlayerWon" + content[0]);
        var raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        SendOptions sendOptions = new SendOptions { Reliability = true };

        PhotonNetwork.RaiseEvent(evCode, content, raiseEventOptions, sendOptions);
    }

    void SendMsgPlayerLost(string name)
    {
        byte evCode = 8;
        object[] content = new object[] { name };
        print("SendMsgPlayerLost" + content[0]);
        var raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        SendOptions sendOptions = new SendOptions { Reliability = true };

        PhotonNetwork.RaiseEvent(evCode, content, raiseEventOptions, sendOptions);
    }

    /// <summary>
    /// The List is sent as an int[] because OnEventSendSolution casts payload element 0 to int[],
    /// so the two types must match. Receivers include the sender, so every client rebuilds the
    /// solution pegs from the same data.
    /// </summary>
    public void SendSolution()
    {
        print("SendSolution");
        byte evCode = 2;
        int[] pegs = Constants.solutionPegs.ToArray();
        object[] content = new object[] { pegs };
        print(content[0]);
        var raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
        SendOptions sendOptions = new SendOptions { Reliability = true };

        PhotonNetwork.RaiseEvent(evCode, content, raiseEventOptions, sendOptions);
    }

    /// <summary>
    /// The payload order is server name, duplicates, empties, peg count, socket count, skill level.
    /// OnEventStartMultiplayerGame reads indexes 0 to 5 in exactly this order, so both sides must
    /// change together.
    /// </summary>
    public void SendMsgGameStart()
    {
        byte evCode = 3;
        object[] content = new object[] { Constants.serverName,Constants.AllowDuplicates , Constants.AllowEmpties, Constants.NumberOfPegs, Constants.NumberOfSockets, Constants.skillLevel };
        var raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
        SendOptions sendOptions = new SendOptions { Reliability = true };

        PhotonNetwork.RaiseEvent(evCode, content, raiseEventOptions, sendOptions);
    }
   
    /// <summary>
    /// This goes to All, so the winner also runs OnEventPlayerWon, marks itself in kPlayers and
    /// calls Kivo.PlayerWon.
    /// </summary>
    public void SendMsgGameWon(string playerName, string time)
    {
        byte evCode = 4;
        object[] content = new object[] { playerName,time };
        var raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };
        SendOptions sendOptions = new SendOptions { Reliability = true };

        PhotonNetwork.RaiseEvent(evCode, content, raiseEventOptions, sendOptions);
    }

    /// <summary>
    /// This two-argument overload sends code 6, which OnEvent hands to OnEventPlayerLost. The
    /// one-argument overload sends code 8.
    /// </summary>
    public void SendMsgPlayerLost(string playerName, string time)
    {
        byte evCode = 6;
       object[] content = new object[] { playerName, time };
        var raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        SendOptions sendOptions = new SendOptions { Reliability = true };

        PhotonNetwork.RaiseEvent(evCode, content, raiseEventOptions, sendOptions);
    }

    /// <summary>
    /// Event 5 is handled by OnEventSetWhoIsServer, which makes each receiver compare the name with
    /// its own.
    /// </summary>
    public void SendMsgSetServer(string playerName)
    {
        
        byte evCode = 5;
        object[] content = new object[] { playerName };
        var raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        SendOptions sendOptions = new SendOptions { Reliability = true };

        PhotonNetwork.RaiseEvent(evCode, content, raiseEventOptions, sendOptions);
    }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps a disabled component from receiving
    /// events and from being subscribed twice when it is re-enabled.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        PhotonNetwork.NetworkingClient.EventReceived += OnEvent;
    }
    public override void OnDisable()
    {
        base.OnDisable();
        PhotonNetwork.NetworkingClient.EventReceived -= OnEvent;
    }

    /// <summary>
    /// Codes are compared one by one, and any code that has no branch here is ignored.
    /// </summary>
    public void OnEvent(EventData photonEvent)
    {
        print("OnEvent");
        if (photonEvent.Code == 1)
        {
            OnEventJoinedRoom(photonEvent);
        }
        else if (photonEvent.Code == 2)
        {
            OnEventSendSolution(photonEvent);
        }
        else if (photonEvent.Code == 3)
        {
            OnEventStartMultiplayerGame(photonEvent);
        }
        else if (photonEvent.Code == 4)
        {
            OnEventPlayerWon(photonEvent);
        }
        else if (photonEvent.Code == 5)
        {
            OnEventSetWhoIsServer(photonEvent);
        }
        else if (photonEvent.Code == 6)
        {
            OnEventPlayerLost(photonEvent);
        }
    }

    private void OnEventJoinedRoom(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        string playerName = (string)data[0];
        print(playerName + " joined");
        ui.OnPlayerJoinedRoom(playerName);
    }

    private void OnEventSendSolution(EventData photonEvent)
    {
        // Element 0 of the payload is cast back to int[] and copied into a new List. Kivo then
        // builds the visible pegs from Constants.solutionPegs.
        Constants.solutionPegs = new List<int>((int[])((object[])photonEvent.CustomData)[0]);
        MainScript.CreateSolutionPegs();
    }

    private void OnEventStartMultiplayerGame(EventData photonEvent)
    {
        
        object[] data = (object[])photonEvent.CustomData;

        // The values come back boxed. They are reconverted with ToString and Convert before being
        // stored in Constants, and then the Ui starts the game with the sender's server name.
        string serverName = data[0].ToString();
        Constants.AllowDuplicates = Convert.ToBoolean(data[1]);
        Constants.AllowEmpties = Convert.ToBoolean(data[2]);
        Constants.NumberOfPegs = Convert.ToInt32(data[3]);
        Constants.NumberOfSockets = Convert.ToInt32(data[4]);
        Constants.skillLevel = data[5].ToString();
        print("calling StartMultiplayerGameFromPhoton "+ serverName+" "+Constants.myName + " " + Constants.isServer.ToString()+" "+ Constants.AllowDuplicates + " " + Constants.AllowEmpties+" "+ Constants.NumberOfPegs+" "+ Constants.NumberOfSockets+" "+ Constants.skillLevel);
        ui.StartMultiplayerGameFromPhoton(serverName);

    }

    private void OnEventPlayerWon(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        string playerName = data[0].ToString();
        
        string time = data[1].ToString();
        print(playerName + " " + time );
        print("calling gamewon " + playerName + " " + time + " " + Constants.isServer.ToString());
        // Players are matched by name, not id. Every entry with that name is marked, and a name
        // missing from kPlayers changes nothing. Kivo.PlayerWon is called in either case.
        foreach (KPlayer p in Constants.kPlayers)
        {
            if (p.Name == playerName)
                p.Won = true;
        }
        MainScript.PlayerWon(playerName, time);

    }
    private void OnEventPlayerLost(EventData photonEvent)
    {
        object[] data = (object[])photonEvent.CustomData;
        string playerName = data[0].ToString();

        string time = data[1].ToString();
        print(playerName + " " + time);
        print("calling gamelost " + playerName + " " + time + " " + Constants.isServer.ToString());
        // This only marks Lost on the entries whose name matches. No other script is notified.
        foreach (KPlayer p in Constants.kPlayers)
        {
            if (p.Name == playerName)
                p.Lost= true;
        }

    }
    private void OnEventSetWhoIsServer(EventData photonEvent)
    {
        print(" OnEventSetWhoIsServer "+ Constants.myName+" " + Constants.isServer.ToString() );
        object[] data = (object[])photonEvent.CustomData;

        string serverName = data[0].ToString();

        print(serverName + " ");

        // The flag is cleared first and set again only on a name match. Exactly the client whose
        // Constants.myName equals the sent name ends up as server, and if two players share that
        // name, both do.
        Constants.isServer = false;
        print(serverName + "  " + Constants.isServer.ToString());
        if (serverName == Constants.myName)
        {
            Constants.isServer= true;
            Constants.serverName = serverName;
            print("I am the server"+ Constants.serverName);
        }
        else
        {
            print("I am NOT the server" + serverName);
        }
    }

    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        print("OnJoinRoomFailed "+message);
        base.OnJoinRoomFailed(returnCode, message);
    }

    /// <summary>
    /// "Game(Clone)" is the name Unity gives an object instantiated from a prefab called Game. The
    /// label then shows that object's PhotonView id.
    /// </summary>
    public void GetGameDetails()
    {
        SendMsg();
        game = GameObject.Find("Game(Clone)");
        print(game);
        PhotonView photonView = game.GetComponent<PhotonView>();
        print(photonView);
        print("GetGameDetails " + photonView.ViewID);
        progressLabel.text = photonView.ViewID.ToString() + " ";
        print(photonView);
    }

    public void SendMsg()
    {
        print("SendMsg");
        SendMsgViaRaiseEvent();
        SendMsgViaRPC();
    }

   

    /// <summary>
    /// Photon delivers "ChatMessage" to a method marked PunRPC with that name on the object's
    /// PhotonView components. The two strings are its arguments, and RpcTarget.All includes this
    /// client.
    /// </summary>
    void SendMsgViaRPC()
    {
        game = GameObject.Find("Game(Clone)");
        print(game);
        PhotonView photonView = game.GetComponent<PhotonView>();
        photonView.RPC("ChatMessage", RpcTarget.All, "jup", "and jup!");
    }

    /// <summary>
    /// Event 0 carries this client's uid to the other players only.
    /// </summary>
    void SendMsgViaRaiseEvent()
    {
        byte evCode = 0;
        object[] content = new object[] { uid }; 
        print(content[0]);
        var raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.Others };
        SendOptions sendOptions = new SendOptions { Reliability = true };

        PhotonNetwork.RaiseEvent(evCode, content, raiseEventOptions, sendOptions);
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        // The room name is null, so Photon assigns one. The room is capped at maxPlayersPerRoom,
        // and the default of 4 can be changed in the inspector.
        Debug.Log("PUN Basics Tutorial/Launcher:OnJoinRandomFailed() was called by PUN. No random room available, so we create one.\nCalling: PhotonNetwork.CreateRoom");
        PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = maxPlayersPerRoom }, null);
    }
    public void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        print("OnPhotonInstantiate");
    }

}
