/*
 * Runs one code-breaking round on a Unity board. At start-up it loads stored counters and audio,
 * fits the camera and board to the screen shape, builds a hidden solution and a station of player
 * pegs, and lets the player drag pegs into a row of drop sockets on each go. Update advances the
 * timer and handles peg drags and check-button taps, but only while Constants.status is playing.
 * CheckSolution scores the row into true (right peg, right place) and false (right peg, wrong
 * place) verdicts, and OverallVerdict then ends the round or opens the next row through NextGuess.
 * Most shared state lives in static Constants fields, and each change to Constants.status decides
 * what input, timer and clue handling can run next.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using DG.Tweening;

public class Kivo : MonoBehaviour
{
    public int numberOfSockets;
    public GameObject spot;
    public float socketsWidth;
    public float socketWidth;
    public GameObject Sockets;
    public GameObject Verdicts;
    public GameObject SocketPrefab;
    public GameObject PegPrefab;
    public GameObject PegSpritePrefab;
    public GameObject Board;
    public GameObject PegStation;
    public GameObject PegsSolution;
    public GameObject VerdictTruePrefab;
    public GameObject VerdictFalsePrefab;
    public GameObject VerdictFalseNumbersPrefab;
    public GameObject UITapToContinue;
    public GameObject PegClue;
    public GameObject PegSolutionCover;
    public TMP_Text TimerTime;
    public TMP_Text SkillLevel;
    public TMP_Text Goes;
    public GameObject UIShareTime;
    public GameObject ButtonCheck;
    public Canvas canvas;
    public GameObject MenuButton;
    public GameObject PauseButton;
    public GameObject BlackBackground;

    public UnityAdsScript unityAdsScript;
    public IAPManager iapManager;
    public Ui uiScript;
    public PhotonInterface photonScript;
    public GameObject FireworksPrefab;
    public GameObject SparksHitPrefab;
    public GameObject PickUpStarsPrefab;
    public GameObject SkullExplosionPrefab;
    public GameObject[] pegCovers;
    public float xPosOfVerdicts;

    private Peg pegToSwitchWith;
    private Vector3 pegToSwitchWithPosition;
    private int pegToSwitchWithIndex;
    private int previousPegDestinationIndex;
    private Vector3 pegPosition;
    private Vector3 draggedPegScreenPosition;
    private Vector3 draggedPegOffset;
    /// <summary>
    /// Set to 0 on every press before the drag offset is worked out, so this starting value of 30
    /// is not applied by the code here.
    /// </summary>
    private int offsetPegAboveFinger=30;
    private Peg PegScript;
    private Socket SocketScript;
    /// <summary>
    /// Seconds of play in the current round. Only UpdateTimer advances it, and NewGame resets it.
    /// </summary>
    public float timer;
    /// <summary>
    /// Counts guesses from 1 once NextGuess has run. Constants.numberOfGoes counts completed checks
    /// from 0 and selects the current row.
    /// </summary>
    public int goes;
    /// <summary>
    /// Clues given this round. EndGameSequence turns it into the "with N clue(s)" phrase.
    /// </summary>
    private int cluesUsed;
    public Vector3 buttonCheckPosition;
    /// <summary>
    /// Subtracted from the dragged peg's z each frame. Nothing in this class assigns it, so it
    /// keeps its default.
    /// </summary>
    private float pushPegUpSlightly;
    /// <summary>
    /// Scratch list rebuilt on every check: one peg type per socket, with 0 for an empty socket.
    /// CheckSolution overwrites entries with marker values as they match.
    /// </summary>
    private List<int> droppedPegs = new List<int>();
    private Sprite[] backgroundSprites;
    /// <summary>
    /// Resource folder names. SetBackground indexes them with Constants.background - 1, so
    /// background values 1 to 10 map to these ten entries.
    /// </summary>
    private string[] backgrounds =
    {
                "Background1",
                "Background2",
                "Background3",
                "Background4",
                "Background5",
                "Background6",
                "Background7",
                "Background8",
                "Background9",
                "Background10"
    };
 
    // game logic
    private string winningPlayer = "";
    private string winningTime = "";
    /// <summary>
    /// Chooses the loss message in EndGameSequence. "quit" also skips both waits there. Any other
    /// value, including "", gives "You lost!".
    /// </summary>
    private string losingReason = "";

    /// <summary>
    /// Per-frame countdowns. The first check-button and peg-cover animations fire about 100 frames
    /// into play, and later ones are rescheduled at random.
    /// </summary>
    private int animateCount = 100;
    private int animatePegCoversCount = 100;
    /// <summary>
    /// On a win, EndGameSequence picks one of these at random as the result header.
    /// </summary>
    private readonly string[] SuccessMessages =
        {
                "Well Done!",
                "Amazing!",
                "Superb!",
                "Impressive!",
                "Congratulations!",
                "Good Job!",
                "You Rock!",
                "Great Work!",
                "Bravo!",
                "Atta Boy!",
                "Splendid!",
                "Admirable!",
                "You got it!",
                "Magnificent!",
                "Excellent!",
                "Good on you!",
                "Spectacular!",
                "Nice Work!",
                "Genius!",
                "Nicely done!",
                "Nice going!",
                "Stunning Performance!",
                "You nailed it!"
    };

    /// <summary>
    /// Start-up that runs before Start. It fits the camera, then loads stored preferences and
    /// registers every peg pack name in Constants.pegPacks. A stored CurrentPegPack replaces the
    /// default pack. Each PlayerPrefs key is created with its default only when it is missing, so
    /// existing wins, clues and ratings survive restarts.
    /// </summary>
    void Awake()
    {
        print("ZAwake---------------");
        FixCameraToDeviceResolution();

        Prefs.GetPlayerPrefs();
        Constants.joinedRoom = false;
        Constants.isServer = false;
        Constants.currentPegPack = "packfreestandard";
        Constants.pegPacks.Add("packfreestandard");
        Constants.pegPacks.Add("packfreenumbers1");
        Constants.pegPacks.Add("packfreenumbers2");
        Constants.pegPacks.Add("packfreeshapes1");
        Constants.pegPacks.Add("packemoji1");
        Constants.pegPacks.Add("packemoji2");
        Constants.pegPacks.Add("packanimalfaces1");
        Constants.pegPacks.Add("packanimals1");
        Constants.pegPacks.Add("packsea1");
        Constants.pegPacks.Add("packbugs1");
        Constants.pegPacks.Add("packfruit1");
        Constants.pegPacks.Add("packveg1");
        Constants.pegPacks.Add("packflowers1");
        Constants.pegPacks.Add("packtransport1");
        Constants.pegPacks.Add("packtransport2");
        // The default is set first, so a first run with no stored pack still has a current pack.
        if (PlayerPrefs.HasKey("CurrentPegPack"))
        {
            Constants.currentPegPack = PlayerPrefs.GetString("CurrentPegPack");
        }
        print(Constants.currentPegPack);
        SetupAudio();
        // Peg and Socket components are read from the prefabs. The prefab components act as shared
        // helpers for creating and removing pegs and sockets throughout the round.
        PegScript = PegPrefab.GetComponent<Peg>();
        PegScript.Initialise();
        SocketScript = SocketPrefab.GetComponent<Socket>();
        UITapToContinue.SetActive(false);
        if (PlayerPrefs.HasKey("NoAds"))
        {
            GetNoAdsStatus();
        }
        else {
            InitialiseNoAdsStatus();
        }
        if (!PlayerPrefs.HasKey("Wins"))
        {
            InitialiseWinsLosses();
        }
        if (!PlayerPrefs.HasKey("Clues"))
        {
            InitialiseClues();
        }
        if (!PlayerPrefs.HasKey("Rated"))
        {
            InitialiseHasRated();
        }
        // This test flag runs after the stored NoAds value has been read, so it overrides a
        // purchased or stored setting.
        if (Constants.testResetNoAdsToFalse)
        {
            InitialiseNoAdsStatus();
        }
        Advertisements.Instance.Initialize();
    }

    private void GetNoAdsStatus() {
        // A stored 1 means ads are switched off. Any other value, including 0, means they are
        // shown.
        Constants.NoAds = PlayerPrefs.GetInt("NoAds") == 1 ? true : false;
    }

    private void InitialiseNoAdsStatus() {
        // RemoveAds is zeroed together with NoAds, and the pair is saved straight away.
        PlayerPrefs.SetInt("NoAds", 0);
        PlayerPrefs.SetInt("RemoveAds", 0);
        PlayerPrefs.Save();
        Constants.NoAds = false;
    }

    private void InitialiseWinsLosses() {
        PlayerPrefs.SetInt("Wins", 0);
        PlayerPrefs.SetInt("Losses", 0);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Wins and losses are read, incremented and written back without an explicit PlayerPrefs.Save.
    /// </summary>
    private void IncreaseWins()
    {
        print("IncreaseWins");
        int wins = PlayerPrefs.GetInt("Wins");
        wins++;
        PlayerPrefs.SetInt("Wins", wins);
    }

    private void IncreaseLosses()
    {
        print("IncreaseLosses");
        int losses = PlayerPrefs.GetInt("Losses");
        losses++;
        PlayerPrefs.SetInt("Losses", losses);
    }

    public int GetWins() {
        return PlayerPrefs.GetInt("Wins");
    }

    public int GetLosses() {
        return PlayerPrefs.GetInt("Losses");
    }

    private void InitialiseHasRated() {
        PlayerPrefs.SetInt("Rated", 0);
        PlayerPrefs.Save();
    }

    private int GetHasRated()
    {
        return PlayerPrefs.GetInt("Rated");
    }

    private void InitialiseClues() {
        // Ten clues are granted when the Clues key does not exist yet.
        SetClues(10);
    }

    public int GetClues()
    {
        return PlayerPrefs.GetInt("Clues");
    }

    public void SetClues(int clues)
    {
        PlayerPrefs.SetInt("Clues", clues);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// IncrementClues, DecrementClues and AddClues write the new count without calling
    /// PlayerPrefs.Save. Only SetClues saves at once.
    /// </summary>
    public void IncrementClues()
    {
        print("IncrementClues");
        int clues = PlayerPrefs.GetInt("Clues");
        clues=clues+1;
        PlayerPrefs.SetInt("Clues", clues);
    }
    private void DecrementClues()
    {
        print("DecrementClues");
        int clues = PlayerPrefs.GetInt("Clues");
        clues = clues - 1;
        PlayerPrefs.SetInt("Clues", clues);
    }

    public void AddClues(int amount)
    {
        print("AddClues");
        int clues = PlayerPrefs.GetInt("Clues");
        clues = clues + amount;
        PlayerPrefs.SetInt("Clues", clues);
    }


    /// <summary>
    /// Marks the pack as owned by storing 1 under its own name. The CurrentPegPack key is given
    /// Constants.currentPegPack, not the argument.
    /// </summary>
    public void SetOwnPegPack(string pegPack) {
        print("SetOwnPegPack-" + pegPack);
        PlayerPrefs.SetInt(pegPack,1);
        PlayerPrefs.SetString("CurrentPegPack",Constants.currentPegPack);
    }

    /// <summary>
    /// PlayerPrefs.GetInt returns 0 for a key that was never set, so a pack never bought reads as
    /// not owned.
    /// </summary>
    public bool OwnPegPack(string pegPack) {
        if (PlayerPrefs.GetInt(pegPack) == 1)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Loads each effect into the native player and keeps the returned ids for PlaySoundEffect. It
    /// then syncs the music and sound toggles in the UI with the stored settings. Constants.soundOn
    /// is read straight from PlayerPrefs, and PlaySoundEffect checks it before every sound.
    /// </summary>
    private void SetupAudio() {
        print("SetupAudio");
        print(fxAudioSource);
        // Creates a pool of 16 native playback streams before any sound is loaded into it.
        AndroidNativeAudio.makePool(16);
        dropNative = AndroidNativeAudio.load("drop.mp3", false);
        touchNative = AndroidNativeAudio.load("touch.mp3", false);
        checkNative = AndroidNativeAudio.load("check.mp3", false);
        successNative = AndroidNativeAudio.load("success.mp3", false);
        failureNative = AndroidNativeAudio.load("failure2.mp3", false);
        verdicttrueNative = AndroidNativeAudio.load("verdicttrue.mp3", false);
        verdictfalseNative = AndroidNativeAudio.load("verdictfalse.mp3", false);

        
        musicAudioSource = GetComponent<AudioSource>();     
        if (Prefs.GetMusicOn() == 1) {
            uiScript.SetMusicOn();
        } else {
            uiScript.SetMusicOff();
        }
        
        Constants.soundOn = PlayerPrefs.GetInt("SoundOn");
        print("sound"+Constants.soundOn);
        if (Constants.soundOn == 1)
        {
            uiScript.SetSoundOn();
        }
        else
        {
            uiScript.SetSoundOff();
        }
    }
   

    /// <summary>
    /// Resets the interstitial countdown and the socket and peg counts to their defaults. It then
    /// opens the main menu and does not start a round; NewGame does that.
    /// </summary>
    void Start()
    {
        print("Start---------------");
        Constants.countdownToInterstitialAd=0;
        Constants.NumberOfSockets = Constants.defaultNumberOfSockets;
        // Sockets span 80% of the screen width, split evenly. For example, a 1080 px wide screen
        // with 4 sockets gives 864 px across and 216 px per socket.
        socketsWidth = Screen.width * 0.8f;

        socketWidth = socketsWidth / Constants.NumberOfSockets;

        Constants.NumberOfPegs = Constants.defaultNumberOfPegs;
        PegScript.SetDropSocketCollider(null);
        Constants.gameType = 0;
        
        MenuButton.SetActive(false);
        PauseButton.SetActive(true);
        UIShareTime.SetActive(false);
        uiScript.OpenMainMenu();
    }

    /// <summary>
    /// Loads the sprites from the chosen Background folder and shows the first one on the board.
    /// The choice is also stored through Prefs.
    /// </summary>
    public void SetBackground() {
        backgroundSprites = Resources.LoadAll<Sprite>(backgrounds[Constants.background-1]);        
        Board.transform.Find("Background").gameObject.GetComponent<SpriteRenderer>().sprite=backgroundSprites[0];
        Prefs.SetBackground(Constants.background);
    }
    /// <summary>
    /// Sets the camera, board, peg station and solution row for the screen's width-to-height ratio.
    /// Above 0.5 counts as normal or wide: for example 1080x1920 gives 0.5625. At or below 0.5
    /// counts as tall: for example 1080x2400 gives 0.45, which moves the camera, enlarges the view
    /// and adds row spacing.
    /// </summary>
    private void FixCameraToDeviceResolution() {
        print(Screen.safeArea);
        print(Screen.safeArea.height);
        Constants.deviceOffsetX = 0;
        float gameAspectRatio = (float)Screen.width / Screen.height;
        float gameAspectRatioReverse = (float)Screen.height / Screen.width;
        print(Screen.width + " " + Screen.height + " " + gameAspectRatio);
        print("Camera.main.aspect " + gameAspectRatio);
        print("Camera.main.aspect reverse" + gameAspectRatioReverse);
        Camera.main.aspect = gameAspectRatio;
        if (gameAspectRatio > 0.5f)
        {
            print("Devices: normal & wide");
            Camera.main.transform.position = new Vector3(0f, 0.9f, -12);
            Camera.main.orthographicSize = 7f;
            Board.transform.localPosition = new Vector3(0f,0f, 0f);
            Constants.socketsSpacingY = 1.0f;
            Constants.socketsYStart = -4;
            PegStation.transform.position = new Vector3(PegStation.transform.position.x, Constants.socketsYStart - 1.2f, PegStation.transform.position.z);
        }
        else
        {
            print("Devices tall & narrow");
            Constants.deviceOffsetX = -0.3f;
            Camera.main.transform.position = new Vector3(0-Constants.deviceOffsetX, 2f, -12);
            Camera.main.orthographicSize = 8f;
            Board.transform.localPosition = new Vector3(0.3f, 1f, 0.5f);
            Constants.socketsSpacingY = 1.1f;
            Constants.socketsYStart = -3;
            // On tall screens with ads on, the rows start 0.5 lower. This value depends on
            // Constants.NoAds at the time of the call, and NewGame calls this method again once
            // the stored value has been read.
            if (!Constants.NoAds && !Constants.testSwitchAllAdsOff)
            {
                Constants.socketsYStart = -3.5f;
            }
            PegStation.transform.position = new Vector3(PegStation.transform.position.x, Constants.socketsYStart-1.4f, PegStation.transform.position.z);
        }
        
        BlackBackground.SetActive(false);
        if (Constants.testCreateImagesForShop)
        {
            Camera.main.orthographicSize = 4f;           
            Camera.main.transform.position = new Vector3(0f, 1.5f, -12);
            BlackBackground.SetActive(true);
        }
        print("Constants.socketsSpacingY "+ Constants.socketsSpacingY);
        // The solution row sits one spacing above the last guess row. For example, on a normal
        // screen with 10 goes allowed: -4 + 1.0 * 10 = 6.
        Constants.solutionPegsY = Constants.socketsYStart + Constants.socketsSpacingY * Constants.NumberOfGoesAllowed;
        print("Calculate initially Constants.solutionPegsY " + Constants.solutionPegsY);
        PegsSolution.transform.position = new Vector3(PegsSolution.transform.position.x, Constants.solutionPegsY, PegsSolution.transform.position.z);

    }


    /// <summary>
    /// Builds a fresh round. It re-fits the layout and background, removes the previous round's
    /// containers, sockets, verdicts and pegs, and creates the new ones. It makes the solution,
    /// refills the peg station, opens the first row through NextGuess and resets the timer and clue
    /// count. Constants.status is set to playing last, so Update ignores input until setup is done.
    /// </summary>
    public void NewGame()
    {
        FixCameraToDeviceResolution();
        unityAdsScript.ShowBannerAdTop();
        SetBackground();
        uiScript.ChangeBackground(Constants.background);
        SocketScript.RemoveSocketAndVerdictContainers();
        SocketScript.CreateAllSocketAndVerdictContainers();
        PauseButton.SetActive(true);
        PegScript.RemoveVerdicts();
        SocketScript.RemoveSockets();
        SocketScript.RemoveSolutionSockets();
        SocketScript.RemoveDeadSockets();
        PegPrefab.GetComponent<Peg>().RemoveDroppedPegs();      
        // numberOfGoes must be back at 0 before NextGuess and the check-button placement below,
        // because both use it to choose the first row's container.
        Constants.numberOfGoes = 0;
        PegPrefab.GetComponent<Peg>().RemoveSolutionPegs();
        // In single-player the solution and its covered pegs are made locally. In head-to-head
        // only the server creates the solution and sends it to every player, itself included; each
        // gets it over Photon and builds the pegs through CreateSolutionPegs.
        if (Constants.gameType==0)
        {
            PegPrefab.GetComponent<Peg>().CreateSolution(Constants.NumberOfSockets);
            PegPrefab.GetComponent<Peg>().CreateSolutionPegs(Constants.NumberOfSockets,0);
            // Peg covers are collected right after the solution pegs are created. AnimatePegCovers
            // and ShowSolutionPegs use this array.
            pegCovers = GameObject.FindGameObjectsWithTag("SolutionPegCover");
        }
        else if (Constants.gameType==1) {

            if (Constants.isServer)
            {
                print("im the server, so create solution only");
                PegPrefab.GetComponent<Peg>().CreateSolution(Constants.NumberOfSockets);
                photonScript.SendSolution();
            }else{
                print("im the client, so await a ping from photon");
            }
        }
        
        PegPrefab.GetComponent<Peg>().RemovePlayerPegs();
        if (Constants.testCreateImagesForShop)
        {
            Constants.NumberOfPegs = 7;
            CreatePlayerPegs(1);
        }
        else {
            CreatePlayerPegs(0);
        }
        
        // goes is cleared before NextGuess increments it, so the first guess counts as 1. Until
        // then the guard in NextGuess does not rebuild the station.
        goes = 0;
        NextGuess();
        timer = 0f;
        cluesUsed=0;
        losingReason="";
        SkillLevel.text = Constants.skillLevel;
        PegScript.SetDropSocketCollider(null);
        print("UniqueID: " + SystemInfo.deviceUniqueIdentifier);
        ButtonCheck.SetActive(true);
        // The check button is placed on the first row's verdict container and scales up with an
        // elastic ease.
        ButtonCheck.transform.position = Constants.verdictContainers[Constants.numberOfGoes].transform.position;
        ButtonCheck.transform.DOScale(1, 1f).SetEase(Ease.InOutElastic);
        print("Constants.NoAdsb "+ Constants.NoAds);
        // In single-player with ads allowed, once more than 15 games have been won or lost, every
        // third new game shows a video ad. For example, the counter runs 1, 2, 3, fires, then
        // resets to 0.
        if (Constants.gameType == 0 && !Constants.NoAds && !Constants.testSwitchAllAdsOff&& (GetWins()+GetLosses())>15)
        {
            Constants.countdownToInterstitialAd++;
            print("countdown to show ad "+ Constants.countdownToInterstitialAd);
            if (Constants.countdownToInterstitialAd == 3)
            {
               unityAdsScript.ShowRewardedVideoAd();
                Constants.countdownToInterstitialAd = 0;
            }
        }
        Constants.status = Constants.playing;
    }

    /// <summary>
    /// Called when the solution arrives from outside this class. It builds the covered solution
    /// pegs and refreshes the pegCovers array so the cover animations find them.
    /// </summary>
    public void CreateSolutionPegs() {
        PegPrefab.GetComponent<Peg>().CreateSolutionPegs(Constants.NumberOfSockets, 0);
        pegCovers = GameObject.FindGameObjectsWithTag("SolutionPegCover");
    }

    
    /// <summary>
    /// One effect burst. It waits 0 to 5 seconds, picks one of three effect prefabs, and places it
    /// at a random spot at z -1. The position given to Instantiate is replaced straight after by a
    /// second random localPosition.
    /// </summary>
    IEnumerator Fireworks()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 5f));
        GameObject[] fx = { FireworksPrefab, SparksHitPrefab, PickUpStarsPrefab };

        Vector3 position = new Vector3(UnityEngine.Random.Range(-4f, 4f), UnityEngine.Random.Range(-7f, 7f),-0.3f);
                
        int randFx = UnityEngine.Random.Range(0, fx.Length);
        GameObject fireworks = Instantiate(fx[randFx], position, Quaternion.identity);
        fireworks.transform.localPosition = new Vector3(UnityEngine.Random.Range(-4f, 4f), UnityEngine.Random.Range(-7f, 7f), -1f);
    }

    
    /// <summary>
    /// Opens the row for the next guess. It removes the previous row's dropped pegs and drop
    /// sockets, creates drop sockets for row Constants.numberOfGoes and clears the verdict list.
    /// The check button then moves to that row's verdict container.
    /// </summary>
    private void NextGuess()
    {
        PegPrefab.GetComponent<Peg>().KillDroppedPegs();       
        SocketScript.KillDroppedSockets();        
        SocketPrefab.GetComponent<Socket>().CreateDropSockets(Constants.NumberOfSockets, Constants.numberOfGoes);        
        Constants.verdicts.Clear();
        goes++;
        // Without duplicates allowed, the station is rebuilt from the second guess on, because
        // pegs placed in earlier rows are gone from it.
        if (!Constants.AllowDuplicates && goes >1 ) {
            PegPrefab.GetComponent<Peg>().RemovePlayerPegs();
            CreatePlayerPegs(0);            
        }
        ButtonCheck.transform.position = Constants.verdictContainers[Constants.numberOfGoes].transform.position;
        ButtonCheck.transform.DOScale(1, 1f).SetEase(Ease.InOutElastic);
        
    }

    /// <summary>
    /// Clears both flags for every player with this name, then sends the game-won message with the
    /// name and the current timer text.
    /// </summary>
    public void SetPlayerNull(string name)
    {
        foreach (KPlayer player in Constants.kPlayers)
        {
            if (player.Name == name)
            {
                player.Won = false;
                player.Lost = false;
            }
        }
        photonScript.SendMsgGameWon(name,TimerTime.text);
    }

    /// <summary>
    /// Every entry whose name matches is marked, and then the win is sent out with the timer text.
    /// </summary>
    public void SetPlayerWon(string name)
    {
        foreach (KPlayer player in Constants.kPlayers)
        {           
            if (player.Name == name)
            {                
                player.Won = true;
            }
        }
        photonScript.SendMsgGameWon(name, TimerTime.text);
    }

    /// <summary>
    /// Every entry whose name matches is flagged as lost, and the loss is sent out together with
    /// the current timer text.
    /// </summary>
    public void SetPlayerLost(string name)
    {
        foreach (KPlayer player in Constants.kPlayers)
        {
            if (player.Name == name)
            {
                 player.Lost = true;
            }
        }
        photonScript.SendMsgPlayerLost(name, TimerTime.text);
    }

    /// <summary>
    /// Returns true when every entry is flagged Lost. An empty player list also returns true.
    /// </summary>
    private bool HaveAllPlayersLostYet(){
        print("HaveAllPlayersLostYet");
        bool allLost = true;
        foreach (KPlayer player in Constants.kPlayers)
        {
            print(player.Lost);
            if (!player.Lost)
            {
                allLost=false;
            }
        }
        return allLost;
    }

    /// <summary>
    /// QuitLevel, TimeHasRunOut and RunOutOfGoes all stop play, record this player as lost, clear
    /// the winner and set losingReason so EndGameSequence shows the matching message.
    /// </summary>
    public void QuitLevel()
    {
        print("Quit level");
        Constants.status = Constants.menuOpen;
        SetPlayerLost(Constants.myName);
        winningPlayer = "";
        losingReason = "quit";
        GameOver();       
    }

    private void TimeHasRunOut() {
        print("TimeHasRunOut");
        Constants.status = Constants.menuOpen;
        SetPlayerLost(Constants.myName);
        winningPlayer = "";
        losingReason = "time";
        GameOver();       
    }

    private void RunOutOfGoes(){
        print("RunOutOfGoes");
        Constants.status = Constants.menuOpen;
        losingReason = "goes";
        winningPlayer = "";
        SetPlayerLost(Constants.myName);
        GameOver();

    }

    /// <summary>
    /// Unlike the other endings, this one does not mark this player as lost and keeps losingReason
    /// as it is. The winner's name and time were already stored by PlayerWon.
    /// </summary>
    private void SomeOneElseWon()
    {
         print("SomeOneElseWon");
         Constants.status = Constants.menuOpen;
         GameOver();
              
    }   


    private void ImOut() {
        print("Im Out - when does this happen");
        Constants.status = Constants.menuOpen;
        SetPlayerLost(Constants.myName);
        GameOver();
    }

    /// <summary>
    /// Every losing path ends here, including another player winning, so each one adds to the
    /// stored losses and plays the failure sound.
    /// </summary>
    private void GameOver() {
         print("Game over " );
         IncreaseLosses();
         PlaySoundEffect(failure,failureNative);
         StartCoroutine(EndGameSequence("lost"));
    }


    /// <summary>
    /// Handles a win result for the named player. If the name is this player's, the round is
    /// completed as a win; otherwise the winner and time are stored and this round ends as a loss.
    /// </summary>
    public void PlayerWon(string playerName,string time){
        print("PlayerWon"+playerName+"  ::myName="+Constants.myName);
        if (playerName == Constants.myName)
        {
             print("I won!");
             CompletedLevel();
        }else{
             print("I lost");
             winningPlayer = playerName;
             winningTime = time;
             SomeOneElseWon();
        }
    }

    // game logic
    private void CompletedLevel()
    {         
        print("Guess all correct");
        IncreaseWins();
        StartFireWorks();
        PlaySoundEffect(success,successNative);
        StartCoroutine(EndGameSequence("won"));            
    }

        // game logic
    IEnumerator EndGameSequence(string result)
    {        
        // menuOpen stops Update from taking input, advancing the timer or animating covers while
        // the end sequence runs.
        Constants.status = Constants.menuOpen;      
        ButtonCheck.SetActive(false);
        ShowSolutionPegs();

        // Quitting skips this 1-second pause and the 2-second one below, so the result appears at
        // once.
        if(losingReason!="quit")
        yield return new WaitForSeconds(1);
        // Uses the timer text as shown, in "MM:SS" form.
        string timePhrase = GetMinsAndSecs(TimerTime.text);
        string cluesPhrase = "";
        print("cluesUsed " + cluesUsed);
        if (cluesUsed > 0)
        {
            // For example, cluesUsed 1 gives " with 1 clue" and cluesUsed 3 gives " with 3 clues".
            // Zero clues adds nothing.
            cluesPhrase = cluesPhrase + " with " + cluesUsed + " clue";
            if (cluesUsed > 1) {
                cluesPhrase = cluesPhrase+"s";
            }
        }
        
        string playerstring = "";
        if (Constants.gameType == 1)
        {
            playerstring = ListWhoYouBeat();
        }
        string statusMsg = "You cracked the code in " + timePhrase + cluesPhrase + playerstring+"!";
        string headerMsg = "Well Done!";
        int randPhrase = UnityEngine.Random.Range(0, SuccessMessages.Length);
        headerMsg = SuccessMessages[randPhrase];
        if (result == "lost")
        {
            headerMsg = "Game Over";
            if (losingReason == "quit")
            {
                statusMsg = "You quit.";
            }
            else if (losingReason == "time")
            {
                statusMsg = "You ran out of time.";
            }
            else if (losingReason == "goes")
            {
                statusMsg = "You ran out of goes.";
            }
            else
            {
                statusMsg = "You lost!";
            }
        }
        uiScript.OpenCompletedLevel(headerMsg,statusMsg);
        if (losingReason != "quit")
            yield return new WaitForSeconds(2);

        
        Constants.status = Constants.menuOpen;
        uiScript.OpenPlayAgain();
    }

    
    /// <summary>
    /// Starts 40 bursts at once. Each one waits its own random delay, so they spread over about
    /// five seconds.
    /// </summary>
    private void StartFireWorks()
    {
        for (int i = 0; i < 40; i++)
        {
            StartCoroutine(Fireworks());
        }
    }

    
    /// <summary>
    /// Turns "MM:SS" into words by reading two digits at offsets 0 and 3. For example, "01:05"
    /// gives "1 minute and 5 seconds", "02:00" gives "2 minutes", and "00:00" gives an empty
    /// string.
    /// </summary>
    private string GetMinsAndSecs(string time)
    {
        
        int Mins = Convert.ToInt32(time.Substring(0,2));
        int Secs = Convert.ToInt32(time.Substring(3, 2));

        string MinsPhrase = "";
        string SecPhrase = "";
        if(Mins > 0) { 
            MinsPhrase = Mins.ToString()+" minute";
            if (Mins > 1) { 
                MinsPhrase=MinsPhrase+"s";
            }
        }
        if (Secs > 0) { 
            SecPhrase = Secs.ToString() + " second";
            if (Secs > 1) { 
                SecPhrase=SecPhrase+"s";
            }
        }              
        if (Mins > 0 && Secs > 0) {
            MinsPhrase = MinsPhrase + " and ";
        }
        MinsPhrase = MinsPhrase + SecPhrase;
        
        return MinsPhrase;
    }

    /// <summary>
    /// Lists the other players from Constants.kPlayers, leaving out this winner. One or two are
    /// named in full. For three or more, every name is joined with ", " and " and " before the
    /// last, then the trailing ", " is trimmed.
    /// </summary>
    private string ListWhoYouBeat() {
        string playerString = " ";
        List<KPlayer> beaten = Constants.kPlayers.FindAll(p => p.Name != Constants.myName);
        if (beaten.Count == 1)
        {
            playerString = ", beating " + beaten[0].Name;
        } else if (beaten.Count == 2)
        {
            playerString = ", beating " + beaten[0].Name + " and " + beaten[1].Name;
        }
        else {
           // Worked example with A, B, C: " A, " then " A, B and " then " A, B and C, ". Trimming
           // the last two characters gives " A, B and C", and the result is ", beating  A, B and
           // C".
           int count=0;
            foreach (KPlayer player in beaten){             
                if (count == beaten.Count - 2) {
                    playerString = playerString + player.Name + " and ";
                    
                }
                else { playerString = playerString + player.Name+", ";}            
                count++;
            }
            playerString = playerString.Substring(0, playerString.Length - 2);            
            playerString = ", beating " + playerString;
        }
        
        print("DisplayPlayersInRoom playerstring " + playerString + " qty + " + Constants.kPlayers.Count);
        return playerString;        
    }

    /// <summary>
    /// Reveals the solution by scaling every solution peg to full size over 0.5 s and fading each
    /// cover's material to transparent over 0.2 s. It uses the covers found when the solution was
    /// built.
    /// </summary>
    private void ShowSolutionPegs() {
        
        print("ShowSolutionPegs");
        foreach (GameObject pegObject in GameObject.FindGameObjectsWithTag("SolutionPeg"))
        {
            pegObject.transform.DOScale(1, .5f);  
        }
        foreach (GameObject pegcover in pegCovers)
        {
            pegcover.GetComponentInChildren<Renderer>().material.DOFade(0, .2f);
        }

    }

    /// <summary>
    /// The same reveal as ShowSolutionPegs, started after a 0.3-second wait.
    /// </summary>
    IEnumerator ShowSolutionPegsAfterDelay()
    {
        yield return new WaitForSeconds(0.3f);
        foreach (GameObject pegObject in GameObject.FindGameObjectsWithTag("SolutionPeg"))
        {
            pegObject.transform.DOScale(1, .5f);
        }
        foreach (GameObject pegcover in pegCovers)
        {
            pegcover.GetComponentInChildren<Renderer>().material.DOFade(0, .2f);
        }

    }

    /// <summary>
    /// Hides the tap-to-continue prompt and enters the hint-review state. That state is not
    /// playing, so Update stops taking input and the timer stops.
    /// </summary>
    public void ReviewHints() {
        UITapToContinue.SetActive(false);
        Constants.status = Constants.reviewingHints;
        
}

    /// <summary>
    /// The timer only runs while status is playing, so checking, clue and end-of-game states pause it. In
    /// head-to-head play the limit is checked before adding this frame's time.
    /// </summary>
    private void UpdateTimer()
    {
        //update unity timer object
        if (Constants.status == Constants.playing)
        {  
            // In head-to-head play, once the limit is reached the loss is triggered. TimeHasRunOut
            // sets the status to menuOpen, so later frames skip this block.
            if (Constants.gameType == 1 && timer >= Constants.timeLimitForHead2Head){
                TimeHasRunOut();                
            }
            timer += Time.deltaTime;
            int minutes = Mathf.FloorToInt(timer / 60F);
            // Seconds are rounded, so they can reach 60 and are folded into the minutes. For
            // example, 119.7 s gives minutes 1 and seconds 60, shown as "02:00".
            int seconds = Mathf.RoundToInt(timer % 60F);
            if(seconds == 60) {
                seconds = 0;
                minutes++;
            }
            TimerTime.text = minutes.ToString("00") + ":" + seconds.ToString("00");
        }
    }


    /// <summary>
    /// Input runs only while playing. A press starts a drag or taps the check button, holding moves
    /// the dragged peg, and releasing hands the drop to PegScript.MovePeg.
    /// Constants.pegBeingDragged is the shared link between these three steps and the Peg code.
    /// </summary>
    void Update()
    {
        if (Constants.status == Constants.playing)
        {
            UpdateTimer();
            
            // A new press is ignored while a peg is still marked as being dragged.
            if (Input.GetMouseButtonDown(0) && !Constants.pegBeingDragged) // left mouse button
            {
                PegScript.SetDropSocketCollider(null);
                Constants.pegBeingDragged = null;
                RaycastHit hit;
                Ray ray;
                ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                print(ray);
                Debug.DrawRay(ray.origin, ray.direction * 10, Color.yellow);
                if (Physics.Raycast(ray, out hit))
                {
                    print("click Layer:"+hit.transform.gameObject.layer +" name:" + hit.transform.gameObject.name + " tag:" + hit.transform.gameObject.tag);
                    // Station pegs and pegs already in sockets are picked up the same way. The
                    // start position is stored, and the offset between peg and pointer is recorded
                    // so the peg does not jump under the finger.
                    if (hit.transform.gameObject.layer==Constants.PegLayer) {
                        print("clicked on peg in peg station");
                        print(Constants.dropSocketCollider);
                        print(Time.time);
                        Constants.pegBeingDragged = hit.transform.gameObject;
                        Constants.pegDragStartingPosition = Constants.pegBeingDragged.transform.position;
                        offsetPegAboveFinger = 0;
                        draggedPegScreenPosition = Camera.main.WorldToScreenPoint(Constants.pegBeingDragged.transform.position);
                        draggedPegOffset = Constants.pegBeingDragged.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y-offsetPegAboveFinger, draggedPegScreenPosition.z));                        
                        // Counts frames the peg has been held, not seconds: it goes up by one for
                        // each frame in the held branch below.
                        Constants.pegBeingDraggedTime = 0f;
                        PegScript.MakePegBiggerWhileBeingDragger(Constants.pegBeingDragged);
                        PlaySoundEffect(touch,touchNative);
                    }else if (hit.transform.gameObject.layer == Constants.DroppedPegLayer)
                    {
                        print("clicked on dropped peg in sockets");
                        offsetPegAboveFinger=0;
                        Constants.pegBeingDragged = hit.transform.gameObject;
                        Constants.pegDragStartingPosition = Constants.pegBeingDragged.transform.position;
                        draggedPegScreenPosition = Camera.main.WorldToScreenPoint(Constants.pegBeingDragged.transform.position);
                        draggedPegOffset = Constants.pegBeingDragged.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y-offsetPegAboveFinger, draggedPegScreenPosition.z));
                        
                        Constants.pegBeingDraggedTime = 0f;
                        PegScript.MakePegBiggerWhileBeingDragger(Constants.pegBeingDragged);
                        PlaySoundEffect(touch,touchNative);
                    }
                    else if (hit.transform.gameObject.name == "ButtonCheck")
                    {
                        // The check button is found by object name, not by layer.
                        CheckSolution();
                    }else if (hit.transform.gameObject.layer == Constants.DeadPegLayer)
                    {
                        // Tapping a dead peg makes every station peg hop, each after its own
                        // random delay.
                        print("animate peg station");
                        foreach (GameObject playerPeg in GameObject.FindGameObjectsWithTag("PlayerPeg"))
                        {
                            float pegAnimationRandom = UnityEngine.Random.Range(0f, 0.9f);
                            StartCoroutine(AnimatePlayerPegToPrompt(playerPeg));
                        }
                    }
                }
            }
            //if left button pressed...
            if (Input.GetMouseButton(0) && Constants.pegBeingDragged)                //0 = left   1 = right    2 = middle
            {
                //means mouse button is being held down
                Vector3 curScreenPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, draggedPegScreenPosition.z);
                // Rebuilds the pointer position at the peg's original screen depth and adds the
                // stored offset, so the peg keeps its place relative to the finger.
                Vector3 curPosition = Camera.main.ScreenToWorldPoint(curScreenPoint)+ draggedPegOffset;
                Constants.pegBeingDragged.transform.position = new Vector3(curPosition.x,curPosition.y, curPosition.z-pushPegUpSlightly);
                Constants.pegBeingDraggedTime++;
            }
            if (Input.GetMouseButtonUp(0) && Constants.pegBeingDragged)
            {
                print("if (Input.GetMouseButtonUp(0) && Constants.pegBeingDragged)");
                print(Constants.dropSocketCollider);
                print(Time.time);
                PegScript.MovePeg();
      
            }
         
        }
        // Button and cover animations run only during play, and only after this frame's input has
        // been handled.
        if (Constants.status == Constants.playing)
        {
            AnimateButtonCheck();
            AnimatePegCovers();

        }
    }

    /// <summary>
    /// A short hop: after a random delay of up to 0.5 s the peg's Rigidbody moves 0.1 up and back,
    /// 0.1 s each way, in one DOTween sequence.
    /// </summary>
    IEnumerator AnimatePlayerPegToPrompt(GameObject peg)
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.5f));
        Sequence pegMoveTwice = DOTween.Sequence();
        float moveSpeed = .1f;
        float pegY = peg.transform.position.y;
        pegMoveTwice.Append(peg.GetComponent<Rigidbody>().DOMoveY(pegY + 0.1f, moveSpeed).SetEase(Ease.Linear));
        pegMoveTwice.Append(peg.GetComponent<Rigidbody>().DOMoveY(pegY, moveSpeed).SetEase(Ease.Linear));
    }

    /// <summary>
    /// Counts frames down. When the count passes below zero, the check button animates for 1 second
    /// and the next run is set 500 to 2999 frames away.
    /// </summary>
    private void AnimateButtonCheck()
    {

        animateCount--;
        if (animateCount < 0)
        {
            animateCount = UnityEngine.Random.Range(500, 3000);
            if (ButtonCheck)
            {
                ButtonCheck.GetComponent<Animator>().SetBool("IsAnimating", true);
                StartCoroutine(StopButtonCheckAnimating());
            }
        }
    }

    IEnumerator StopButtonCheckAnimating()
    {
        yield return new WaitForSeconds(1f);
        if (ButtonCheck)
        {
            ButtonCheck.GetComponent<Animator>().SetBool("IsAnimating", false);
        }
    }

    /// <summary>
    /// Runs only once the cover array holds one cover per socket. It then animates one random cover
    /// for 2 seconds every 1 to 1999 frames.
    /// </summary>
    private void AnimatePegCovers() {

        animatePegCoversCount--;
        if (pegCovers.Length == Constants.NumberOfSockets)
        {
            if (animatePegCoversCount < 0)
            {
                animatePegCoversCount = UnityEngine.Random.Range(1, 2000);
                int peg = UnityEngine.Random.Range(0, Constants.NumberOfSockets);
                if (pegCovers[peg])
                {
                    pegCovers[peg].GetComponent<Animator>().SetBool("IsAnimating", true);
                    StartCoroutine(StopPegCoversAnimating(peg));
                }
            }
        }
    }

    IEnumerator StopPegCoversAnimating(int i)
    {
        yield return new WaitForSeconds(2f);
        if (pegCovers[i])
        {
            pegCovers[i].GetComponent<Animator>().SetBool("IsAnimating", false);
        }
    }
    

    /// <summary>
    /// Starts one coroutine per station peg. inMenu is passed through to Peg.CreatePlayerPeg
    /// unchanged.
    /// </summary>
    public void CreatePlayerPegs(int inMenu)
    {
        for (int i = 0; i < Constants.NumberOfPegs; i++)
        {
            StartCoroutine(CreatePlayerPegTimedInOrder(i, inMenu));
        }
    }

    IEnumerator CreatePlayerPegTimedInOrder(int i, int inMenu)
    {
        // Pegs appear one after another, 1/8 s apart. For example, peg 0 appears at once and peg 4
        // after 0.5 s.
        yield return new WaitForSeconds(i / 8f);
        PegScript.CreatePlayerPeg(i, inMenu);
    }

    /// <summary>
    /// Clues are only given while status is playing. givingClue blocks input and the timer until
    /// CreateCluePeg restores it.
    /// </summary>
    public void GiveClue() {
        // The round must be in play and a socket must still need a clue. Otherwise nothing changes
        // and no clue is spent.
        if (Constants.status == Constants.playing) {
            
   
            print("give clue");
            Socket socket = FindUnusedSocket();
            if (socket)
            {
                Constants.status = Constants.givingClue;
                int pegtype = Constants.solutionPegs[socket.index];
                print(pegtype + " " + Constants.PegColourNames[pegtype] + "-" + socket.index);
                // A wrong peg already in the chosen socket is destroyed at once, so the socket is
                // empty when the clue peg is created for it.
                if (Constants.dropSockets[socket.index].GetComponent<Socket>().gotPeg)
                {
                    print("destroy " + Constants.dropSockets[socket.index]);
                    print(Constants.dropSockets[socket.index].GetComponent<Socket>().gotPeg);
                    DestroyImmediate(Constants.dropSockets[socket.index].GetComponent<Socket>().gotPeg.gameObject);
                    print(Constants.dropSockets[socket.index].GetComponent<Socket>().gotPeg);
                }
                PegScript.CreateCluePegEffect(pegtype, socket);
                StartCoroutine(PegScript.CreateCluePeg(pegtype, socket));
                cluesUsed++;
                // The stored clue count goes down and the round's cluesUsed goes up for each clue
                // actually given.
                DecrementClues();
            }
            else
            {
                print("all correct");
            }
        }
    }

    /// <summary>
    /// Chooses the socket for a clue. Empty sockets whose solution entry is above 0 come first,
    /// then sockets holding the wrong type, from left to right. It returns null when every such
    /// socket is correct, and GiveClue then gives nothing.
    /// </summary>
    Socket FindUnusedSocket() {
        //find blank, then find incorrect, else return null
                
        for (int i=0;i<Constants.NumberOfSockets;i++){
            if (Constants.dropSockets[i].GetComponent<Socket>().gotPeg==null&&Constants.solutionPegs[i]>0)
            {
                print("index blank " + i);
                return Constants.dropSockets[i].GetComponent<Socket>();
            }
        }
        for (int i = 0; i < Constants.NumberOfSockets; i++)
        {
            // Reached only when the first pass found no empty socket with a solution above 0, so
            // testing the solution first leaves only sockets whose gotPeg is set.
            if (Constants.solutionPegs[i] > 0 && Constants.dropSockets[i].GetComponent<Socket>().gotPeg.type!=Constants.solutionPegs[i])
            {
                print("index incorrect " + i);
                return Constants.dropSockets[i].GetComponent<Socket>();
            }
        }
        return null;
    }

    /// <summary>
    /// Scores the current row. Blanks are read as type 0, exact matches are found first, and then
    /// right-type, wrong-place matches on what is left. For example, solution [1,2,3,4] and guess
    /// [2,1,3,empty] give verdicts [true,false,false] and numberPositionedRight 1. All true
    /// verdicts are listed before the false ones, so the markers show counts, not which socket
    /// matched.
    /// </summary>
    private void CheckSolution()
    {
        bool CheckIfPegIsInSamePlaceInSolution(int peg1, int peg2)
        {
            if (peg1 == peg2)
            {
                return true;
            }
            return false;
        }
        bool CheckIfPegIsInDifferentPlaceInSolution(int peg1, int peg2)
        {
            if (peg1==peg2)
            {
                return true;
            }
            return false;
        }
        // checkingSolution stops input and the timer until OverallVerdict returns to playing.
        Constants.status = Constants.checkingSolution;
        print("CheckSolution");    
        PlaySoundEffect(check,checkNative);
        MoveButtonCheckOffScreen();        
        int numberSameAsSolution = 0;
        int numberPositionedRight = 0;
        droppedPegs.Clear();        
        Constants.verdicts.Clear();        
        // A copy is used so the markers written below do not change Constants.solutionPegs.
        List<int> solutionPegsTemp = CopyIntList(Constants.solutionPegs);
        //stage 1 gather dropped pegs, putting dead pegs in all the blanks

        for (int i = 0; i < Constants.NumberOfSockets; i++){
            if (Constants.dropSockets[i].GetComponent<Socket>().gotPeg)
            {
                droppedPegs.Add(Constants.dropSockets[i].GetComponent<Socket>().gotPeg.type);
            }else{
                droppedPegs.Add(0);
            }
        }
        //stage 2 finding correct placed
        for (int i = 0; i < Constants.NumberOfSockets; i++)
        {
            if (CheckIfPegIsInSamePlaceInSolution(droppedPegs[i], solutionPegsTemp[i]))
            {
                // This counts every index where the two values are equal, so an empty socket over
                // a 0 solution entry also counts toward a full match, though it adds no verdict.
                numberPositionedRight++;
                if (droppedPegs[i] != 0 && solutionPegsTemp[i] != 0)
                {
                    Constants.verdicts.Add(true);
                    numberSameAsSolution++;
                    // Matched entries get different marker values, 99 for the guess and 98 for the
                    // solution, so neither side of a used pair can match again in the pass below.
                    droppedPegs[i] = 99;
                    solutionPegsTemp[i] = 98;
                }
            }
        }    
        //stage 3 finding correct in wrong place for each dropped left to right find one in solution that matches
        for (int d = 0; d < Constants.NumberOfSockets; d++)
        {
            // For each guess peg from left to right, every other position is scanned. Each pair
            // that matches adds one false verdict, and both entries are then marked so they are
            // not counted twice.
            for (int p = 0; p < Constants.NumberOfSockets; p++)
            {
                bool posMatch = false;
                if (d != p)
                {
                    posMatch = CheckIfPegIsInDifferentPlaceInSolution(droppedPegs[d], solutionPegsTemp[p]);
                }
                if (posMatch && droppedPegs[d] != 0 && solutionPegsTemp[p] != 0)
                {
                    droppedPegs[d] = 99;
                    solutionPegsTemp[p] = 98;
                    Constants.verdicts.Add(false);
                }
            }
        }

        int count = 0;
        foreach (bool verdict in Constants.verdicts)
        {
            // Each verdict marker is shown after its own delay. OverallVerdict starts at the same
            // time and decides the outcome after 2 seconds.
            StartCoroutine(PlaceVerdict(verdict, count));
            count++;
        }
        StartCoroutine(OverallVerdict(numberPositionedRight));
    }

    /// <summary>
    /// Returns status to playing before deciding, so play resumes for the next guess. In a head-to-head
    /// game (gameType 1) a full match is only sent through Photon; the win is handled when
    /// PlayerWon comes back. A game that ended during the wait, as when another player wins,
    /// stays ended.
    /// </summary>
    IEnumerator OverallVerdict(int corrects) {
        yield return new WaitForSeconds(2f);
        if (Constants.status != Constants.checkingSolution)
            yield break;
        Constants.status = Constants.playing;
        if (corrects == Constants.NumberOfSockets)
        {
            if (Constants.gameType == 1)
            {
                photonScript.SendMsgGameWon(Constants.myName, TimerTime.text);
            }
            else
            {
                CompletedLevel();
            }
        }
        else
        {     
            Constants.numberOfGoes++;
            print(Constants.numberOfGoes+" -- "+Constants.NumberOfGoesAllowed);
            // For example, with 10 goes allowed, the 10th failed check makes numberOfGoes 10 and
            // ends the round instead of opening another row.
            if (Constants.numberOfGoes == Constants.NumberOfGoesAllowed)
            { 
                RunOutOfGoes();
            }else { 
            NextGuess();
            }
        }
    }

    /// <summary>
    /// Copies the values into a new list, so marking the copy in CheckSolution leaves the original
    /// unchanged.
    /// </summary>
    List<int> CopyIntList(List<int> listToBeCopied)
    {
        List<int> newList = new List<int>();
        foreach (int typeInt in listToBeCopied)
        {
            newList.Add(typeInt);
        }
        return newList;
    }

    private void printList(List<int> listToBePrinted)
    {
        print("print list");
        foreach (int typeInt in listToBePrinted)
        {
            print(typeInt);
        }
    }

    /// <summary>
    /// Slides the check button to x = 5 over 1 s and then shrinks it to nothing. NextGuess scales
    /// it back up on the next row.
    /// </summary>
    private void MoveButtonCheckOffScreen()
    {
        float moveSpeed = 1f;
        ButtonCheck.transform.DOMoveX(5, moveSpeed, false).SetEase(Ease.InOutElastic).OnComplete(SetButtonCheckScaleToZero);        
    }

    private void SetButtonCheckScaleToZero()
    {
        ButtonCheck.transform.DOScale(0, 0);
    }

    /// <summary>
    /// Markers appear a quarter second apart in list order. For example, position 2 appears at 0.5
    /// s and plays its sound at 1.0 s.
    /// </summary>
    IEnumerator PlaceVerdict(bool verdict, int position)
    {
        yield return new WaitForSeconds(position / 2f / 2f);
        CreateVerdictIndicator(verdict, position);
        yield return new WaitForSeconds(0.5f);
        if (verdict) {
            PlaySoundEffect(verdicttrue,verdicttrueNative);
        }
        else { PlaySoundEffect(verdictfalse,verdictfalseNative); }
    }

    /// <summary>
    /// Places a marker in a two-row grid on the current row's verdict container. True uses the true
    /// prefab in red; false uses the numbers prefab in white. Even positions go on the lower row
    /// and odd ones on the upper row. For example, position 3 gives quotient 1 and remainder 1, so
    /// the marker sits at (0.3 - 0.25, 0.3 - 0.25) = (0.05, 0.05), while position 0 sits at (-0.25,
    /// -0.25).
    /// </summary>
    private void CreateVerdictIndicator(bool verdict,int position)
    {
        GameObject prefab = VerdictTruePrefab;       
        Color PegColour = Color.red;
        
        if (verdict == false)
        {
            PegColour = Color.white;            
            prefab = VerdictFalseNumbersPrefab;
        }
        
        float pegSpaceY = 0.5f;
        float pegSpaceX = 0.5f;

        int quotient = position / 2;
        int remainder = position % 2;

        float xpos = quotient * pegSpaceX * 0.6f - pegSpaceX / 2f;
        
        float ypos = remainder * pegSpaceY * 0.6f - pegSpaceY / 2f;

        GameObject pegobj = Instantiate(prefab, new Vector3(0, 0, 0), Quaternion.identity);        
        // Constants.numberOfGoes still names the row being checked. OverallVerdict advances it
        // only after its own 2-second wait, which starts together with these placement delays.
        pegobj.transform.parent = Constants.verdictContainers[Constants.numberOfGoes].transform;        
        pegobj.transform.localPosition = new Vector3(xpos, ypos, -0.3f);        
        pegobj.transform.localRotation = SocketPrefab.transform.localRotation;
        pegobj.tag = "Verdict";
        pegobj.GetComponentInChildren<Renderer>().materials[0].color = PegColour;       

    }
    
    /// <summary>
    /// Public so the peg code can play the drop sound when a peg lands in a socket.
    /// </summary>
    public void PlayPegLandedSoundEffect()
    {
        PlaySoundEffect(drop,dropNative);
    }

    /// <summary>
    /// Stream id returned by the most recent native play call.
    /// </summary>
    int streamId;
    /// <summary>
    /// Sound ids returned by AndroidNativeAudio.load in SetupAudio. PlaySoundEffect plays them by
    /// id.
    /// </summary>
    int dropNative;
    int touchNative;
    int checkNative;
    int successNative;
    int failureNative;
    int verdicttrueNative;
    int verdictfalseNative;
    /// <summary>
    /// Passed to PlaySoundEffect alongside the native ids. That method plays only the native id.
    /// </summary>
    public AudioClip drop;
    public AudioClip touch;
    public AudioClip check;
    public AudioClip success;
    public AudioClip failure;
    public AudioClip verdicttrue;
    public AudioClip verdictfalse;
    public AudioSource musicAudioSource;
    public AudioSource fxAudioSource;

    /// <summary>
    /// Plays the native sound by id when Constants.soundOn is 1 and does nothing otherwise. The
    /// clip argument is not used here.
    /// </summary>
    private void PlaySoundEffect(AudioClip clip, int soundId)
    {
        if (Constants.soundOn == 1)
        {            
            print("Android native player");                                    
            streamId = AndroidNativeAudio.play(soundId);
        }
    }


}
