using UnityEngine;
using TMPro;

/// <summary>
/// Serves both as the component on each socket and as the builder of socket rows and their
/// containers.
/// </summary>
public class Socket : MonoBehaviour
{
    public GameObject SocketPrefab;
    public GameObject SocketNumbersPrefab;
    public GameObject SocketSmallPrefab;
    public GameObject SocketsPrefab;
    public GameObject VerdictsPrefab;
    public Vector3 position;
    public int index;
    public Peg gotPeg;
    public int pegType;
    GameObject PegSolution;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    public void CreateSolutionSockets(int numberOfSockets)
    {
        PegSolution = GameObject.Find("PegSolution");
        if (Constants.NoAds || Constants.testSwitchAllAdsOff)
        {
            PegSolution.transform.position = new Vector3(0f, Constants.solutionPegsYNoAds, 0f);
        }
        else
        {
            PegSolution.transform.position = new Vector3(0f, Constants.solutionPegsYAds, 0f);
        }
        // Centres the row on x = 0. For example, 4 sockets give offsetX 1.5 and x values of -1.5,
        // -0.5, 0.5 and 1.5.
        float offsetX = (float)numberOfSockets / 2 - 0.5f;
        for (int i = 0; i < numberOfSockets; i++)
        {
            GameObject go = Instantiate(SocketPrefab, new Vector3(0, 0, 0), Quaternion.identity);
            go.transform.parent = PegSolution.transform;
            Vector3 pos = new Vector3(i - offsetX, 0, Constants.socketZ);
            go.transform.localPosition = pos;
            go.transform.localRotation = PegSolution.transform.localRotation;
            // Solution sockets start on the dead layer, the same layer KillDroppedSockets moves
            // used drop sockets to.
            go.layer = Constants.DeadSocketLayer;
            go.tag = "SolutionSocket";
            Socket socket = go.GetComponent<Socket>();
            socket.position = pos;
        }


    }
    public void CreateDropSockets(int numberOfSockets, int yPosition )
    {
        print("CreateDropSockets---------------------------");
        Constants.dropSockets.Clear();
        // Subtracting deviceOffsetX shifts the whole row right by that amount, because x is i
        // minus offsetX.
        float offsetX = (float)numberOfSockets / 2 - 0.5f-Constants.deviceOffsetX;
        float offsetY = 0;
        for (int i = 0; i < numberOfSockets; i++)
        {
            CreateDropSocket(i, offsetX, offsetY);
        }
    }

    void CreateDropSocket(int i, float offsetX, float offsetY)
    {
        // The row takes the height of the container for the current go. socketContainers must
        // therefore already hold more than NumberOfGoes entries, or indexing throws.
        offsetY = Constants.socketContainers[Constants.numberOfGoes].transform.position.y;

        Vector3 pos = new Vector3 ( i - offsetX , offsetY, Constants.socketZ);
        

        GameObject socket;

        // The pack name picks the prefab. Packs not listed here use the default SocketPrefab.
        if (Constants.currentPegPack == "packfreenumbers1" || Constants.currentPegPack == "packfreenumbers2" || Constants.currentPegPack == "packsea1" || Constants.currentPegPack == "packbugs1" || Constants.currentPegPack == "packfruit1" || Constants.currentPegPack == "packveg1" || Constants.currentPegPack == "packflowers1"|| Constants.currentPegPack == "packtransport1"|| Constants.currentPegPack == "packtransport2" || Constants.currentPegPack == "packanimals1" )
        {
            socket = Instantiate(SocketNumbersPrefab, pos, Quaternion.identity);
        }
        else if(Constants.currentPegPack == "packfreeshapes1")
        {
            socket = Instantiate(SocketSmallPrefab, pos, Quaternion.identity);
        }
        else
        {   
            socket = Instantiate(SocketPrefab, pos, Quaternion.identity);
        }
        socket.tag = "Socket";
        Socket s = socket.GetComponent<Socket>();
        s.position = pos;
        // index is the 0-based slot in the row. dropSockets is added to in the same order, so list
        // position equals index.
        s.index = i;
        Constants.dropSockets.Add(socket);
    }


    public void CreateAllSocketAndVerdictContainers()
    {
        Constants.socketContainers.Clear();
        Constants.verdictContainers.Clear();

        float xPosVerdict = Constants.VerdictsX;
        float socketsYStart = Constants.socketsYStart;
        float socketsSpacingY = Constants.socketsSpacingY;
        for (int i = 0; i < Constants.NumberOfGoesAllowed; i++)
        {
            CreateEachSocketsVerdictsContainer(socketsYStart, socketsSpacingY, xPosVerdict, i);
        }
        //display the solution socket pegs one "verdict" above the sockets
        Constants.solutionPegsY = socketsYStart + socketsSpacingY * Constants.NumberOfGoesAllowed;
        // With socketsYStart 1, spacing 1.2 and 8 goes, rows sit at y 1 to 9.4 and solutionPegsY
        // is 10.6.
        print("Constants.solutionPegsY "+ Constants.solutionPegsY);
    }

    //create the row of container sockets for each row of sockets that relates to a confirmed guess, and also the number of dead pegs/exact peggs on the right
    private void CreateEachSocketsVerdictsContainer(float socketsYStart, float socketsSpacingY, float xPosVerdict, int i)
    {
        float socketsPosY = Constants.socketsYStart + Constants.socketsSpacingY * i;
        print(Constants.socketsYStart +" "+ socketsPosY);
        Vector3 socketPos = new Vector3(0, socketsPosY, 0);
        GameObject containerGo = Instantiate(SocketsPrefab, socketPos, Quaternion.identity);
        containerGo.transform.rotation = SocketsPrefab.transform.rotation;
        containerGo.tag = "SocketContainer";

        Transform background = containerGo.transform.Find("Background");  //this is workaround for bug where the background is not scaling with the sockets
        // Sockets sit 1 unit apart, so an x scale equal to the socket count spans the row.
        background.localScale = new Vector3(Constants.NumberOfSockets, 0.8f, 0.1f);
        
        Constants.socketContainers.Add(containerGo);


        //now create the empty verdicts row
        float adjustxPosVerdict=xPosVerdict;
        // Wider rows push the verdicts out to VerdictsFarX so they stay clear of the sockets.
        if (Constants.NumberOfSockets > 5)
        {
            adjustxPosVerdict = Constants.VerdictsFarX;
        }
        Vector3 verdictPos = new Vector3(adjustxPosVerdict, socketsPosY, 0.45f);
        GameObject verdictGo = Instantiate(VerdictsPrefab, verdictPos, Quaternion.identity);
        
        verdictGo.transform.localRotation = SocketsPrefab.transform.localRotation;
       
        verdictGo.tag = "VerdictContainer";
        Constants.verdictContainers.Add(verdictGo);

    }
    //remove all the sockets and verdicts-they are re-created for each new game/ when game is played more than once
    public void RemoveSocketAndVerdictContainers()
    {
        GameObject[] gos;

        gos = GameObject.FindGameObjectsWithTag("SocketContainer"); //remove dirty old sockets
        foreach (GameObject go in gos)
        {
            // Destroy takes effect at the end of the frame, so these objects can still be found by
            // tag until then.
            GameObject.Destroy(go);
        }

        gos = GameObject.FindGameObjectsWithTag("VerdictContainer");
        foreach (GameObject go in gos)
        {
            GameObject.Destroy(go);
        }
    }
    //remove all the sockets-they are re-created for each new game/ when game is played more than once
    public void RemoveSockets()
    {
        GameObject[] gos;

        gos = GameObject.FindGameObjectsWithTag("Socket"); //remove dirty old sockets
        foreach (GameObject go in gos)
        {
            GameObject.Destroy(go);
        }

    }
    //remove all the solution sockets-they are re-created for each new game/ when game is played more than once
    public void RemoveSolutionSockets()
    {
        GameObject[] gos;

        gos = GameObject.FindGameObjectsWithTag("SolutionSocket"); //remove dirty old sockets
        foreach (GameObject go in gos)
        {
            GameObject.Destroy(go);
        }

    }
    //remove all the dead solution sockets-they are re-created for each new game/ when game is played more than once
    public void RemoveDeadSockets()
    {
        GameObject[] gos;

        gos = GameObject.FindGameObjectsWithTag("DeadSocket"); //remove dirty old sockets
        foreach (GameObject go in gos)
        {
            GameObject.Destroy(go);
        }

    }

    //because there are more sockets than have been filled
    public void KillDroppedSockets()
    {
        GameObject[] gos;

        gos = GameObject.FindGameObjectsWithTag("Socket"); //remove dirty old sockets
        foreach (GameObject go in gos)
        {
            // Retagging hides used sockets from the "Socket" searches in RemoveSockets and this
            // method. They are later removed by RemoveDeadSockets.
            go.tag = "DeadSocket";
            go.layer = Constants.DeadSocketLayer;
        }

    }
}
