using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
#if HasPhoton
using Photon.Pun;
#endif
public class Peg : MonoBehaviour
{
    public AudioClip landSound;
    public AudioSource audioSource;
    public Animator animator;
    public Transform target;
    public GameObject PegPrefab;
    public GameObject PegSpritePrefab;
    public GameObject PegCoverPrefab;
    public GameObject PegCluePrefab;
    public int type;
    public Color colour = new Color();
    public Vector3 position;
    public int socketIndex;
    public Vector3 moveTo;
    public Vector3 pegStationPos;
    GameObject PegStation;
    GameObject PegSolution;


    public GameObject animatingPeg;


    private string[] emojiSprites1 = new string[] { "packemoji11", "packemoji12", "packemoji13", "packemoji14", "packemoji15", "packemoji16", "packemoji17" };
    private string[] emojiSprites2 = new string[] { "packemoji21", "packemoji22", "packemoji23", "packemoji24", "packemoji25", "packemoji26", "packemoji27" };
    private string[] numberSprites1 = new string[] { "packnumbers1", "packnumbers2", "packnumbers3", "packnumbers4", "packnumbers5", "packnumbers6", "packnumbers7" };
    private string[] numberSprites2 = new string[] { "packnumbers21", "packnumbers22", "packnumbers23", "packnumbers24", "packnumbers25", "packnumbers26", "packnumbers27" };
        private string[] shapesSprites1 = new string[] { "packshapes11", "packshapes12", "packshapes13", "packshapes14", "packshapes15", "packshapes16", "packshapes17" };
    private string[] animalFaceSprites1 = new string[] { "packanimalfaces11", "packanimalfaces12", "packanimalfaces13", "packanimalfaces14", "packanimalfaces15", "packanimalfaces16", "packanimalfaces17" };
    private string[] animalSprites1 = new string[] { "packanimals11", "packanimals12", "packanimals13", "packanimals14", "packanimals15", "packanimals16", "packanimals17" };
    private string[] fruitSprites1 = new string[] { "packfruit11", "packfruit12", "packfruit13", "packfruit14", "packfruit15", "packfruit16", "packfruit17" };
    private string[] vegSprites1 = new string[] { "packveg11", "packveg12", "packveg13", "packveg14", "packveg15", "packveg16", "packveg17" };
    private string[] seaSprites1 = new string[] { "packsea11", "packsea12", "packsea13", "packsea14", "packsea15", "packsea16", "packsea17" };
    private string[] bugsSprites1 = new string[] { "packbugs11", "packbugs12", "packbugs13", "packbugs14", "packbugs15", "packbugs16", "packbugs17" };
    private string[] flowersSprites1 = new string[] { "packflowers11", "packflowers12", "packflowers13", "packflowers14", "packflowers15", "packflowers16", "packflowers17" };

    private string[] transportSprites1 = new string[] { "packtransport11", "packtransport12", "packtransport13", "packtransport14", "packtransport15", "packtransport16", "packtransport17" };
    private string[] transportSprites2 = new string[] { "packtransport21", "packtransport22", "packtransport23", "packtransport24", "packtransport25", "packtransport26", "packtransport27" };

    public Kivo mainScript;
    private Sprite[] sprites;
    

    void Awake()
    {
    }

    public void Initialise()
    {
        GameObject main = GameObject.Find("Main");
        mainScript = main.GetComponent<Kivo>();
    }

    void Start()
    {
    }

    public void CreateCluePegEffect(int ptype, Socket socket)
    {
        Vector3 p1 = Constants.dropSockets[socket.index].transform.position;
        p1.z = Constants.pegClueZ;
        p1.y = p1.y - .06f;
        GameObject o = Instantiate(PegCluePrefab, p1, Quaternion.identity);
        Destroy(o, 1.5f);
    }

    public IEnumerator CreateCluePeg(int ptype, Socket socket)
    {
        yield return new WaitForSeconds(0.5f);
        Vector3 p1 = Constants.dropSockets[socket.index].transform.position;
        p1.z = Constants.pegZ;
        GameObject o = CreatePegObject(ptype, p1);
        o.transform.localScale = Vector3.zero;
        o.transform.rotation = PegStation.transform.rotation;
        o.tag = "DroppedPeg";
        Peg p = o.GetComponent<Peg>();
        p.type = ptype;
        p.colour = Constants.PegColours[ptype];
        p.position = p1;
        p.pegStationPos = FindPositionOfPlayerPegInStation(ptype);
        o.transform.DOScale(1f, 1).SetEase(Ease.OutBounce);
        socket.gotPeg = p;
        socket.pegType = p.type;
        p.socketIndex = socket.index;
        p.gameObject.layer = Constants.DroppedPegLayer;
        Constants.dropSockets[socket.index] = socket.gameObject;
        Constants.status = Constants.playing;
    }

    Vector3 FindPositionOfPlayerPegInStation(int type)
    {
        foreach (GameObject go in GameObject.FindGameObjectsWithTag("PlayerPeg"))
        {
           if (go.GetComponent<Peg>().type == type)
                return go.transform.position;
        }
        return new Vector3(0, 0, 0);
    }

    public void CreatePlayerPeg(int i, int inMenu)
    {
        PegStation = GameObject.Find("PegStation");
        float pegStationY = 0;
        float pegStationX = 0;
        if (inMenu == 0)
        {
            pegStationX = (i - Constants.NumberOfPegs / 2.0f + 0.5f) - Constants.deviceOffsetX;
            pegStationY = PegStation.transform.position.y;
        }
        else if (inMenu == 1)
        {
            int i2 = i - 1;
            pegStationX = Mathf.Round(i2 / 2) - 1;
            pegStationY = -i2 % 2 + 2;
            if (i == 0)
            {
                pegStationX = 0;
                pegStationY = 3;
            }
            print(i + " " + pegStationX + " " + pegStationY);
        }
        else if (inMenu == 2)
        {
            pegStationX = (i - Constants.NumberOfPegs / 2.0f - 0.5f);
            pegStationY = Constants.dropSockets[0].transform.position.y - PegStation.transform.position.y;
            pegStationY += PegStation.transform.position.y;
        }

        Vector3 p1 = new Vector3(pegStationX, pegStationY, Constants.pegZ);
        int p = i + 1;
        GameObject o = CreatePegObject(p, p1);
        o.transform.localScale = Vector3.zero;
        o.transform.rotation = PegStation.transform.rotation;
        o.tag = "PlayerPeg";
        Peg peg = o.GetComponent<Peg>();
        peg.type = i + 1;
        peg.colour = Constants.PegColours[i + 1];
        peg.position = p1;
        peg.pegStationPos = p1;
        o.transform.DOScale(1f, 0.6f).SetEase(Ease.OutBounce);
        
    }

    private GameObject CreatePegObject(int ptype, Vector3 pos)
    {
        GameObject newPeg;
        GameObject basePegPrefab = PegPrefab;
        string[] spriteNames = new string[0];
        Vector3 scale = new Vector3(0.6f, 0.6f, 0);

        if (Constants.currentPegPack != "packfreestandard")
        {
            basePegPrefab = PegSpritePrefab;
            if (Constants.currentPegPack == "packfreenumbers1")
            {
                spriteNames = numberSprites1;
                scale = new Vector3(0.8f, 0.8f, 0);
            }
            else if (Constants.currentPegPack == "packfreenumbers2")
            {
                spriteNames = numberSprites2;
                scale = new Vector3(0.8f, 0.8f, 0);
            }
            else if (Constants.currentPegPack == "packfreeshapes1")
            {
                spriteNames = shapesSprites1;
                scale = new Vector3(0.8f, 0.8f, 0);
            }
            else if (Constants.currentPegPack == "packemoji1")
            {
                spriteNames = emojiSprites1;
                scale = new Vector3(0.8f, 0.8f, 0);
            }
            else if (Constants.currentPegPack == "packemoji2")
            {
                spriteNames = emojiSprites2;
                scale = new Vector3(0.8f, 0.8f, 0);
            }
            else if (Constants.currentPegPack == "packanimalfaces1")
            {
                spriteNames = animalFaceSprites1;
            }
            else if (Constants.currentPegPack == "packanimals1")
            {
                spriteNames = animalSprites1;
            }
            else if (Constants.currentPegPack == "packfruit1")
            {
                spriteNames = fruitSprites1;
            }
            else if (Constants.currentPegPack == "packveg1")
            {
                spriteNames = vegSprites1;
            }
            else if (Constants.currentPegPack == "packsea1")
            {
                spriteNames = seaSprites1;
            }
            else if (Constants.currentPegPack == "packbugs1")
            {
                spriteNames = bugsSprites1;
            }
            else if (Constants.currentPegPack == "packflowers1")
            {
                spriteNames = flowersSprites1;
            }
            else if (Constants.currentPegPack == "packtransport1")
            {
                spriteNames = transportSprites1;
            }
            else if (Constants.currentPegPack == "packtransport2")
            {
                spriteNames = transportSprites2;
            }
        }
        newPeg = Instantiate(basePegPrefab, pos, Quaternion.identity);
        if (Constants.currentPegPack == "packfreestandard")
        {
            print("cols ");
            print(Constants.PegColours[ptype]);
            newPeg.GetComponentInChildren<Renderer>().material.color = Constants.PegColours[ptype];
        } else
        {
            sprites = Resources.LoadAll<Sprite>(spriteNames[(ptype - 1)]);
            newPeg.GetComponentInChildren<SpriteRenderer>().sprite = sprites[0];
            newPeg.transform.Find("Sprite").localScale = scale;
        }
        return newPeg;

    }

    int CheckForDuplicatesAndRePick(int ptype)
    {
        while (Constants.solutionPegs.Exists(type => type == ptype))
            ptype = UnityEngine.Random.Range(1, Constants.NumberOfPegs+1);
        return ptype;

    }

    public void CreateSolution(int numberOfSockets)
    {
        int start = 1;
        Constants.solutionPegs.Clear();
        if (Constants.AllowEmpties)
            start = 0;
        string solution = "Solution is: ";
        for (int i = 0; i < numberOfSockets; i++)
        {
            int ptype = UnityEngine.Random.Range(start, Constants.NumberOfPegs+1);
            if (!Constants.AllowDuplicates) {
                ptype = CheckForDuplicatesAndRePick(ptype);
            }
            if (ptype == 0)
            {
                print("Got and empty - so no more");
                start = 1;
            }
            Constants.solutionPegs.Add(ptype);
            solution += ptype + " " + Constants.PegColourNames[ptype] + "-";
        }
        print(solution);
    }

    void PrintIntList(List<int> list)
    {
        string r = "";
        foreach (int i in list)
        {
            r += i.ToString() + ",";
        }
        if (list.Count > 0)
            r = r.Substring(0, r.Length - 1);
        print (r);
    }

    public void CreateSolutionPegs(int numberOfSockets, int inMenu)
    {
        float offset = 0.0f;
        if (Constants.testSeeSolution)
            offset = 1;
        print("CreateSolutionPegs " + Constants.isServer + " " + Constants.gameType);
        
        PegSolution = GameObject.Find("PegSolution");
        float originX = numberOfSockets / 2.0f - 0.5f;
        float z = Constants.pegZ;
        float deltaY = 0;
        if (inMenu == 1)
            deltaY = 0.7f;
        float y = deltaY + PegSolution.transform.position.y;
        for (int i = 0; i < numberOfSockets; i++)
        {
            int ptype = Constants.solutionPegs[i];
            if (ptype != 0)
            {
                Vector3 p1 = new Vector3(i - originX, y, z);

                GameObject solutionPeg = CreatePegObject(ptype, p1);
                solutionPeg.transform.rotation = PegSolution.transform.rotation;
                solutionPeg.tag = "SolutionPeg";
                solutionPeg.layer = Constants.DeadPegLayer;
                Peg solutionPegScript = solutionPeg.GetComponent<Peg>();
                solutionPegScript.type = ptype;
                if (!Constants.testSeeSolution)
                    solutionPeg.transform.DOScale(0, 0);
            }
            Vector3 p1cover = new Vector3(i - originX, y+offset, Constants.pegZ-0.001f);

            GameObject solutionPegCover = Instantiate(PegCoverPrefab, p1cover, Quaternion.identity);
            solutionPegCover.transform.rotation = PegSolution.transform.rotation;
            solutionPegCover.tag = "SolutionPegCover";
            solutionPegCover.layer = Constants.DeadPegLayer;
        }
    }

    public void RemovePlayerPegs()
    {
        GameObject[] pegs;
        pegs = GameObject.FindGameObjectsWithTag("PlayerPeg");
        foreach (GameObject peg in pegs)
        {
            Destroy(peg);
        }
    }

    public void RemoveSolutionPegs()
    {
        GameObject[] pegs;
        pegs = GameObject.FindGameObjectsWithTag("SolutionPeg");
        foreach (GameObject peg in pegs)
        {
            DestroyImmediate(peg);
        }
        Array.Clear(pegs, 0, pegs.Length);
        pegs = GameObject.FindGameObjectsWithTag("SolutionPegCover");
        foreach (GameObject peg in pegs)
        {
            DestroyImmediate(peg);
        }
    }

    public void RemoveDroppedPegs()
    {
        GameObject[] pegs;
        pegs = GameObject.FindGameObjectsWithTag("DroppedPeg");
        foreach (GameObject peg in pegs)
        {
            Destroy(peg);
        }
        pegs = GameObject.FindGameObjectsWithTag("DeadPeg");
        foreach (GameObject peg in pegs)
        {
            Destroy(peg);
        }
    }

    public void KillDroppedPegs()
    {
        GameObject[] pegs;
        pegs = GameObject.FindGameObjectsWithTag("DroppedPeg");
        foreach (GameObject peg in pegs)
        {
            peg.layer = Constants.DeadPegLayer;
            peg.tag = "DeadPeg";
        }
    }

    public void RemoveVerdictContainers ()
    {
        GameObject[] pegs;
        pegs = GameObject.FindGameObjectsWithTag("VerdictContainer");
        foreach (GameObject peg in pegs)
        {
            Destroy(peg);
        }
    }

    public void RemoveVerdicts()
    {
        GameObject[] pegs;
        pegs = GameObject.FindGameObjectsWithTag("Verdict");
        foreach (GameObject peg in pegs)
        {
            Destroy(peg);
        }
    }

    void Update()
    {
    }
    void OnTriggerEnter(Collider other)
    {
        if (Constants.status == Constants.playing && gameObject == Constants.pegBeingDragged && other.gameObject.layer == Constants.PegSocketColliderLayer)
        {
            print("OnTriggerEnter " + Constants.pegBeingDraggedTime);
            print (Constants.pegBeingDraggedTime + "   " + Constants.TouchToDragTime + " " + (Constants.pegBeingDraggedTime >= Constants.TouchToDragTime));
            if (Constants.pegBeingDraggedTime >= Constants.TouchToDragTime)
            {
                GameObject socket = other.gameObject;
                print("A peg has touched a socket somehow---------------");
                SetDropSocketCollider(socket);
                Socket socketScript = socket.GetComponent<Socket>();
                if (socketScript.gotPeg && Constants.pegBeingDragged != socketScript.gotPeg.gameObject)
                {
                    print(Constants.pegBeingDragged.GetComponent<Peg>().type+ " "+socketScript.gotPeg.type);
                    animatingPeg = socket;
                    print("open");
                }
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (Constants.status == Constants.playing && gameObject == Constants.pegBeingDragged)
        {
            print("exit");

            if (other.gameObject.layer == Constants.PegSocketColliderLayer)
            {
                print("exit2");
                if (other.gameObject == animatingPeg)
                {
                    print("close");
                }
                GameObject socket = other.gameObject;
                if (Constants.dropSocketCollider == socket)
                {
                    print("exit3");
                    Socket socketScript = socket.GetComponent<Socket>();
                    if (socketScript.gotPeg)
                    {
                        print("exit4");
                        print("wwwwww");
                        if (socketScript.gotPeg.gameObject == animatingPeg)
                        {
                            print("ookoppo");
                            animatingPeg = null;
                            print("open");
                        }
                    }
                }
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        
    }

    public void SetDropSocketCollider(GameObject socket)
    {
        Constants.dropSocketCollider = socket;
    }

    public void MovePeg()
    {
        Peg peg = Constants.pegBeingDragged.GetComponent<Peg>();
        print ("PlacePeg: pegtype:" + peg.type);
        if (Constants.dropSocketCollider)
        {
            GameObject socketStart = Constants.dropSocketCollider;
            Socket socket = socketStart.GetComponent<Socket>();
            print(socket.position);
            print(socket.pegType);
            int slot = socket.index;

            if (socket.gotPeg)
            {
                if (socket.gotPeg == peg)
                {
                    print("is this a drag or not " + Constants.pegBeingDraggedTime);
                    if (Constants.pegBeingDraggedTime > Constants.TouchToDragTime)
                        ReturnPegToLastPosition(peg, slot);
                    else {
                        ReturnPegToPegStation(peg);
                        print("a");
                    }
                }
                else
                    SwitchPegs(peg, socket);
            }
            else
            {
                print("not tapped - because we have a socket collider");
                DropPegOnSocket(peg, socket, "dropped");
            }
        }
        else if (peg.gameObject.layer == Constants.PegLayer) {          // It was a tap
            print ("we think this is a tap so check time: " + Constants.pegBeingDraggedTime + "  " + Constants.TouchToDragTime);
            float d = Vector3.Distance(Constants.pegBeingDragged.transform.position , Constants.pegBeingDragged.GetComponent<Peg>().position);
            print ("Dist: " + d + " " +Constants.pegBeingDragged.GetComponent<Peg>().position+" "+Constants.pegBeingDragged.transform.position);
            if (d < 0.1f)
            { 
                bool goodTap = false;
                for (int i = 0; i < Constants.NumberOfSockets; i++)
                {
                    Socket socket = Constants.dropSockets[i].GetComponent<Socket>();
                    if (!socket.gotPeg)
                    {
                        goodTap = true;
                        print("tapped");
                        DropPegOnSocket(peg, socket, "tapped");
                        break;
                    }
                }
                if (!goodTap)
                {
                    print("no empty sockets");
                    LeavePeg(peg);
                }
            } else
            {
                print("Failed drag as no sockets: Constants.pegBeingDraggedTime " + Constants.pegBeingDraggedTime);
                print(Constants.TouchToDragTime);
                print(Constants.pegBeingDraggedTime < Constants.TouchToDragTime);
                LeavePeg(peg);
            }
        }
        else
        {
            print("b");
            ReturnPegToPegStation(peg);
        }
        ClearDragging();
    }

    private void ClearDragging()
    {
        Constants.pegBeingDragged = null;
        Constants.dropSocketCollider = null;
        SetDropSocketCollider(null);
    }


    private async void DropPegOnSocket(Peg peg, Socket socketScript, string from)
    {
        bool fromStation = peg.tag != "DroppedPeg";
        if (peg.tag == "DroppedPeg")
        {
            Socket oldSocketScript = Constants.dropSockets[peg.socketIndex].GetComponent<Socket>();
            oldSocketScript.gotPeg = null;
            oldSocketScript.pegType = 0;
        }
        print ("DropPegOnSocket: "+socketScript);
        Vector3 drop = socketScript.position;
        drop.z = Constants.pegZ;
        Vector3 to =socketScript.transform.position;
        to.z = Constants.pegZ;
        if (from == "dropped")
            AnimatePegToPositionNearSocket(peg, to);
        else
            AnimatePegToPositionWithHeight(peg, to);
        SetDropSocketCollider(null);
        Constants.pegBeingDragged = null;
        peg.position = drop;
        peg.gameObject.layer = Constants.DroppedPegLayer;
        peg.tag = "DroppedPeg";
        socketScript.gotPeg = peg;
        socketScript.pegType = peg.type;
        peg.socketIndex = socketScript.index;
        print("DropPegOnSocket " + to + " " + socketScript.position + "-"+socketScript.index + "+" + peg.type+"*"+peg.socketIndex);
        await Task.Delay(TimeSpan.FromSeconds(0.25f));
        if (fromStation)
            CreatePlayerPeg(peg.type - 1, 0);
    }

    IEnumerator CreateReplacementPeg(int i, int inMenu)
    {
        yield return new WaitForSeconds(1);
        CreatePlayerPeg(i, inMenu);
    }

    private void AnimatePegToPositionWithHeight(Peg peg, Vector3 pos)
    {
        Sequence Seq;
        var d = 0.2f;
        Seq = DOTween.Sequence().OnComplete(() => { PegLanded(peg); });
        Seq.Append(peg.GetComponent<Rigidbody>().DOMoveX(pos.x, d).SetEase(Ease.OutCirc));

        Seq.Join(peg.GetComponent<Rigidbody>().DOMoveY(pos.y, d).SetEase(Ease.OutCirc));
        Seq.Join(peg.GetComponent<Rigidbody>().DOMoveZ(pos.z - 1, d * 0.6f).SetEase(Ease.OutCirc));
        Seq.Join(peg.GetComponent<Rigidbody>().DOMoveZ(Constants.pegZ, d * 0.4f).SetEase(Ease.InCirc).SetDelay(d * 0.6f));
        Seq.Join(peg.transform.DOScale(new Vector3(1, 1, 1), d).SetEase(Ease.InCirc));
        print(1);
    }

    private void AnimatePegToPositionNearSocket(Peg peg, Vector3 pos)
    {
        Sequence Seq;
        var d = 0.2f;
        Seq = DOTween.Sequence().OnComplete(() => { PegLanded(peg); });
        Seq.Append(peg.GetComponent<Rigidbody>().DOMoveX(pos.x, d).SetEase(Ease.Linear));

        Seq.Join(peg.GetComponent<Rigidbody>().DOMoveY(pos.y, d).SetEase(Ease.Linear));
        Seq.Join(peg.GetComponent<Rigidbody>().DOMoveZ(Constants.pegZ, d).SetEase(Ease.OutCirc));
        Seq.Join(peg.transform.DOScale(new Vector3(1, 1, 1), d).SetEase(Ease.InCirc));
        print(2);
    }

    private void AnimateSwitchedPeg(Peg peg, Vector3 pos)
    {
        Sequence Seq;
        var d = 0.1f;
        Seq = DOTween.Sequence().OnComplete(() => { PegLanded(peg); });
        Seq.Append(peg.GetComponent<Rigidbody>().DOMoveX(pos.x, d).SetEase(Ease.OutCirc));

        Seq.Join(peg.GetComponent<Rigidbody>().DOMoveY(pos.y + 0.5f, d * 0.6f).SetEase(Ease.OutCirc));
        Seq.Join(peg.GetComponent<Rigidbody>().DOMoveY(pos.y, d * 0.4f).SetEase(Ease.InCirc).SetDelay(d * 0.6f));
        Seq.Join(peg.transform.DOScale(new Vector3(1, 1, 1), d).SetEase(Ease.InCirc));
        print(3);
    }


    private void AnimateSwitchingPeg(Peg peg, Vector3 pos)
    {
        Sequence Seq;
        var d = 0.05f;
        Seq = DOTween.Sequence().OnComplete(() => { PegLanded(peg); });
        Seq.Append(peg.GetComponent<Rigidbody>().DOMoveX(pos.x, d).SetEase(Ease.OutCirc));

        Seq.Join(peg.GetComponent<Rigidbody>().DOMoveY(pos.y, d).SetEase(Ease.OutCirc));
        Seq.Join(peg.transform.DOScale(new Vector3(1, 1, 1), d).SetEase(Ease.InCirc));
        print(4);
    }

    public void MakePegBiggerWhileBeingDragger(GameObject peg)
    {
        peg.transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);
    }

    public void MakePegNormalSizeWhenDropped(Peg peg)
    {
        peg.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }

    private void PegLanded(Peg peg)
     {
        print("PegLanded");
        mainScript.PlayPegLandedSoundEffect();
    }

    private void SwitchPegs(Peg peg, Socket socketToDropOnScript)
    {
        bool isOnPegStation = false;
        if (peg.tag == "PlayerPeg")
            isOnPegStation = true;
        Socket pegOldSocket = Constants.dropSockets[peg.socketIndex].GetComponent<Socket>();

        Peg otherPeg = socketToDropOnScript.gotPeg;
        print ("SwitchPegs: " + peg.type+ peg.tag + " with "+ otherPeg.type +otherPeg.tag);

        if (isOnPegStation)
        {
            peg.tag = "DroppedPeg";
            otherPeg.tag = "PlayerPeg";
            peg.gameObject.layer = Constants.DroppedPegLayer;
            otherPeg.gameObject.layer = Constants.PegLayer;
            peg.socketIndex = otherPeg.socketIndex;
            otherPeg.socketIndex = 0;
        }
        Vector3 dropOld = otherPeg.position;
        dropOld.z = Constants.pegZ;
        Vector3 dropNew = peg.position;
        dropNew.z = Constants.pegZ;
        peg.transform.position = dropOld;
        peg.position = peg.transform.position;
        otherPeg.position = dropNew;
        if (isOnPegStation)
        {
            otherPeg.transform.position = otherPeg.pegStationPos;
            otherPeg.position = otherPeg.pegStationPos;
            print("creating new player peg: " + peg.type);
            CreatePlayerPeg(peg.type-1, 0);
        }
        socketToDropOnScript.gotPeg = peg;
        socketToDropOnScript.pegType = peg.type;

        if (!isOnPegStation)
        {
            pegOldSocket.gotPeg = otherPeg;
            pegOldSocket.pegType = otherPeg.type;
            int x = peg.socketIndex;
            peg.socketIndex = otherPeg.socketIndex;
            otherPeg.socketIndex = x;

            AnimateSwitchedPeg(otherPeg, dropNew);
        }

        AnimateSwitchingPeg(peg, dropOld);
    }



    private void ReturnPegToLastPosition(Peg peg, int dropIndex)
    {
        print("ReturnPegToLastPosition");
        peg.transform.position = Constants.pegDragStartingPosition;
        Constants.pegBeingDragged = null;
        Constants.dropSocketCollider = null;
    }

    private void ReturnPegToPegStation(Peg peg)
    {
        print ("ReturnPegToPegStation: " + peg.type);
        Socket socket = Constants.dropSockets[peg.socketIndex].GetComponent<Socket>();
        AnimatePegToPositionWithHeight(peg, peg.pegStationPos);
        peg.position = peg.pegStationPos;

        print(peg.position);
        print("peg.transform.localPosition " + peg.transform.localPosition);

        print(peg.transform.localPosition);
        print(peg.transform.position);
        peg.tag = "PlayerPeg";
        peg.gameObject.layer = Constants.PegLayer;
        socket.gotPeg = null;
        socket.pegType = 0;

        Constants.pegBeingDragged = null;
        Constants.dropSocketCollider = null;
    }

    private void LeavePeg(Peg peg)
    {
        print ("LeavePeg");
        peg.transform.position = Constants.pegDragStartingPosition;
        MakePegNormalSizeWhenDropped(peg);
        
        Constants.pegBeingDragged = null;
        Constants.dropSocketCollider = null;
    }
}
