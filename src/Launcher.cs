using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Connects to Photon, puts every player in one shared hidden room and spawns a networked "Game"
/// board for each client.
/// </summary>
public class Launcher : MonoBehaviourPunCallbacks, IPunInstantiateMagicCallback
{
    #region Private Serializable Fields

    [Tooltip("The Ui Panel to let the user enter name, connect and play")]
    [SerializeField]
    private GameObject UINetwork;

    [Tooltip("The maximum number of players per room. When a room is full, it can't be joined by new players, and so new room will be created")]
    [SerializeField]
    private byte maxPlayersPerRoom = 4;

    /// <summary>
    /// The Ui Text to inform the user about the connection progress
    /// </summary>
    [Tooltip("The UI Label to inform the user that the connection is in progress")]
    [SerializeField]
    private Text progressLabel;

    #endregion
    #region Private Fields


    string gameVersion = "1";

    #endregion

    #region MonoBehaviour CallBacks

    public GameObject game;
    public Ui ui;
    public int net;

    void Awake()
    {
        // #Critical
        // this makes sure we can use PhotonNetwork.LoadLevel() on the master client and all clients in the same room sync their level automatically
        PhotonNetwork.AutomaticallySyncScene = true;
    }

    void Start()
    {
        {
            print("photon start");
            UINetwork.SetActive(true);
            net = 5;
        }
    }

    #endregion

    #region public

    public void StartHeadToHeadGame()
    {
        // Only the first call connects; once connected, later calls log and return without joining
        // anything.
        if (PhotonNetwork.IsConnected)   //already connected 
        {
            print("PhotonNetwork.JoinRandomRoom(););");
            return;
        }

        // #Critical, we must first and foremost connect to Photon Online Server.
        Constants.networkHost = true;
        // Photon keeps clients with different GameVersion values apart, so this must be set before
        // ConnectUsingSettings.
        PhotonNetwork.GameVersion = gameVersion;
        PhotonNetwork.ConnectUsingSettings();

        print(" PhotonNetwork.ConnectUsingSettings();");
    }

    public void JoinRoom(string room)
    {
        Constants.networkHost = false;
        // Every client asks for the same fixed room name, so the first one creates it and the rest
        // join it. IsVisible false keeps it out of lobby listings and random matchmaking.
        RoomOptions options = new RoomOptions();
        options.IsVisible = false;
        PhotonNetwork.JoinOrCreateRoom("helloz", options, new TypedLobby());
    }

    #endregion

    #region send net

    /// <summary>
    /// Finds the board by "Game(Clone)", the name Unity gives an instantiated "Game" prefab, so a
    /// board must already exist.
    /// </summary>
    public void GetGameDetails()
    {
        SendMsg();
        game = GameObject.Find("Game(Clone)");
        print(game);
        var network = game.GetComponent<PhotonView>();
        print(network);
        print("GetGameDetails " + network.ViewID);
        progressLabel.text = network.ViewID.ToString() + " ";
        print(network);
    }

    #endregion 

    #region MonoBehaviourPunCallbacks Callbacks

    /// <summary>
    /// Called after the connection to the master is established and authenticated
    /// </summary>
    public override void OnConnectedToMaster()
    {
        Debug.Log("PUN Basics Tutorial/Launcher: OnConnectedToMaster() was called by PUN");
        // Joining starts as soon as the master connection is ready, with no lobby step.
        JoinRoom("test");
    }

    /// <summary>
    /// Called after disconnecting from the Photon server.
    /// </summary>
    /// <param name="cause">DisconnectCause</param>
    public override void OnDisconnected(DisconnectCause cause)
    {
        Debug.LogWarningFormat("PUN Basics Tutorial/Launcher: OnDisconnected() was called by PUN with reason {0}", cause);
    }


    /// <summary>
    /// Only the client that created the room receives this callback.
    /// </summary>
    public override void OnCreatedRoom()
    {
        base.OnCreatedRoom();
        Constants.networkHost = true;
        print("Room cerated - instantiate blue");

        float randomX;
        float randomY;
        // Random.Range with int arguments excludes the maximum, so x is a whole number from -3 to
        // 2 and y from -4 to 3.
        randomX = UnityEngine.Random.Range(-3, 3);
        randomY = UnityEngine.Random.Range(-4, 4);

        // Loads "Game" from a Resources folder and creates it for every client in the room.
        GameObject obj = PhotonNetwork.Instantiate("Game", new Vector3(randomX, randomY, 0), Quaternion.identity);
        // The colour is set on this client only and is not synced. Reading material gives this
        // renderer its own copy.
        obj.GetComponent<Renderer>().material.color = Color.blue;
    }

    public override void OnJoinRandomFailed(short returnCode, string message)
    {
        // #Critical: We failed to join a random room, maybe none exists or they are all full. No worries, we create a new room.
        Debug.Log("PUN Basics Tutorial/Launcher:OnJoinRandomFailed() was called by PUN. No random room available, so we create one.\nCalling: PhotonNetwork.CreateRoom");

        // A null name lets the server pick one; MaxPlayers caps how many can join.
        PhotonNetwork.CreateRoom(null, new RoomOptions { MaxPlayers = maxPlayersPerRoom }, null);
    }

    /// <summary>
    /// Also runs on the client that created the room, after OnCreatedRoom, which has already made
    /// that client's board.
    /// </summary>
    public override void OnJoinedRoom()
    {
        if (Constants.networkHost)
            return;
        game = GameObject.Find("Game(Clone)");
        print(game);
        print("OnJoinedRoom - instantiate red");
        float randomX;
        float randomY;
        randomX = UnityEngine.Random.Range(-3, 3);
        randomY = UnityEngine.Random.Range(-4, 4);
        GameObject obj = PhotonNetwork.Instantiate("Game", new Vector3(randomX, randomY, 0), Quaternion.identity);
        obj.GetComponent<Renderer>().material.color = Color.red;
        Debug.Log("PUN Basics Tutorial/Launcher: OnJoinedRoom() called by PUN. Now this client is in a room.");
    }


    public override void OnJoinRoomFailed(short returnCode, string message)
    {
        print("OnJoinRoomFailed " + message);
        base.OnJoinRoomFailed(returnCode, message);
    }
    #endregion

    #region send net

    public void SendMsg()
    {
        print("SendMsg");
        print(photonView);
        byte evCode = 45;

        // Payload order is a Vector3 and then four ints; index 2 holds the int 2.
        object[] data = new object[] {new Vector3(10f, 2f, 5f), 1, 2, 5, 10}; // all parameters passed to the script 

        // All includes the sender, so this client receives its own event too.
        RaiseEventOptions raiseEventOptions = new RaiseEventOptions { Receivers = ReceiverGroup.All };

        // Reliable events are resent until delivered and arrive in order.
        SendOptions sendOptions = new SendOptions { Reliability = true };
        PhotonNetwork.RaiseEvent(evCode, data, raiseEventOptions, sendOptions);
    }


    public void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        print("OnPhotonInstantiate");
    }

    /// <summary>
    /// Subscribing in OnEnable and unsubscribing in OnDisable stops a disabled launcher from
    /// handling events.
    /// </summary>
    public override void OnEnable()
    {
        base.OnEnable();
        PhotonNetwork.NetworkingClient.EventReceived += OnEvent;
    }

    /// <summary>Called when the MonoBehaviour is disabled (or GameObject is set inactive)</summary>
    public override void OnDisable()
    {
        base.OnDisable();
        PhotonNetwork.NetworkingClient.EventReceived -= OnEvent;
    }
    /// <summary>
    /// Handles only event code 45. The payload must be an object[] with an int at index 2,
    /// otherwise it is ignored.
    /// </summary>
    public void OnEvent(EventData photonEvent)
    {
        print("OnEvent");
        print(photonEvent);
        byte myCode = 45;

        if (photonEvent.Code == myCode)
        {
            object[] data = photonEvent.CustomData as object[];
            if (data == null || data.Length < 3 || !(data[2] is int))
            {
                return;
            }
            int viewId = (int)data[2];
            game = GameObject.Find("Game(Clone)");
            print(game);
            if (game == null)
            {
                return;
            }
            var network = game.GetComponent<PhotonView>();
            print(network);
            if (network == null)
            {
                return;
            }
            print("GetGameDetails " + network.ViewID);
            // The label shows the ViewID from before it is overwritten below.
            progressLabel.text = network.ViewID.ToString() + " ";
            // Gives the local board the view id carried in the event.
            network.ViewID = viewId;
        }
    }

    #endregion


}
