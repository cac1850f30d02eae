/*
 * Holds the game's settings and shared runtime state as static fields that any code can read and
 * write, such as Prefs. Fixed layout positions come in pairs named Ads and NoAds. Game status is
 * an int that takes one of the named constants from 0 to 10. Peg packs are identified by lowercase
 * string keys. The colour and colour-name arrays are read side by side by index.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon.Realtime;


public static class Constants
{
    public const string Version = "1.0.8";

    public static bool testNoAdsConsumable = false;
    public static bool testResetNoAdsToFalse = false;
    /// <summary>
    /// Prefs reads this flag. When it is true and a NoAds preference is already saved, NoAds is
    /// forced to true and the saved value is ignored.
    /// </summary>
    public static bool testSwitchAllAdsOff = false;
    public static bool testCreateImagesForShop = false;
    public static bool testSeeSolution = false;
    /// <summary>
    /// These defaults are five pegs and four sockets. The matching statics NumberOfPegs and
    /// NumberOfSockets have no initializer, so they stay 0 until something assigns them.
    /// </summary>
    public const int defaultNumberOfPegs = 5;
    public const int defaultNumberOfSockets = 4;
    public static int countdownToInterstitialAd;
    public static int NumberOfPegs;
    public static int NumberOfSockets;
    public static GameObject dropSocketCollider;
    public static bool NoAds;
    /// <summary>
    /// This has no initializer, so it reads 0f until something assigns it. Neither solutionPegsYAds
    /// nor solutionPegsYNoAds is copied into it here.
    /// </summary>
    public static float solutionPegsY;
    public const float solutionPegsYAds = 5.66f;
    public const float solutionPegsYNoAds = 6.4f;
    public const float pegStationYAds = -5.46f;
    public const float pegStationYNoAds = -5.32f;

    public const float startingLineYAds = -4.94f;
    public const float startingLineYNoAds = -4.63f;

    public const float socketsYNoAds = -4;
    public const float socketsYAds = -4.18f;
    public const float socketsYSpaceNoAds = 1f;
    public const float socketsYSpaceAds = 0.95f;
    public static float socketsYStart;
    public static float socketsSpacingY;
    public const float VerdictsX = 3f;
    public const float VerdictsFarX = 3.4f;
    public static int numberOfGoes;
    public static GameObject pegBeingDragged;
    public static float pegBeingDraggedTime;

    public static string skillLevel;
    /// <summary>
    /// The status codes run from 0 to 10, and no two share a value. Because status has no
    /// initializer, it starts at 0, which is menuOpen.
    /// </summary>
    public const int menuOpen = 0;
    public const int editing = 1;
    public const int playing = 2;
    public const int waitingForUser = 3;
    public const int dead = 4;
    public const int reviewingHints = 5;
    public const int animating = 6;
    public const int mainMenuOpen = 7;
    public const int paused = 8;
    public const int checkingSolution = 9;
    public const int givingClue = 10;
    public static int status;
    public static Vector3 pegDragStartingPosition;
    public const string pegPackFreeStandard = "packfreestandard";
    public const string pegPackFreeNumbers1 = "packfreenumbers1";
    public const string pegPackFreeNumbers2 = "packfreenumbers2";
    public const string pegPackFreeShapes1 = "packfreeshapes1";
    /// <summary>
    /// This count is 4, which matches the four pegPackFree constants above. Adding or removing a
    /// free pack means updating it by hand.
    /// </summary>
    public const int qtyFreePacks = 4;
    public const string pegPackEmoji1 = "packemoji1";
    public const string pegPackEmoji2 = "packemoji2";
    public const string pegPackAnimalFaces1 = "packanimalfaces1";
    public const string pegPackAnimals1 = "packanimals1";
    public const string pegPackSea1 = "packsea1";
    public const string pegPackBugs1 = "packbugs1";
    public const string pegPackFruit1 = "packfruit1";
    public const string pegPackVeg1 = "packveg1";
    public const string pegPackFlowers1 = "packflowers1";
    public const string pegPackTransport1 = "packtransport1";
    public const string pegPackTransport2 = "packtransport2";

    public const string select = "Select";
    public const string selected = "Selected";
    public static string currentPegPack;
    public static bool isServer = false;
    public static float deviceOffsetX = 0;
    public static bool networkHost;
    public static string roomName;
    public static string myName;
    public static string serverName;
    public static bool joinedRoom;
    public static int gameType;
    public static Player player;
    public static List<KPlayer> kPlayers = new List<KPlayer>();
    public static int background;
    /// <summary>
    /// The count is 10. When no preference is saved, Prefs stores background 1.
    /// </summary>
    public const int backgroundsQty = 10; // how many backgrounds
    public static int minNumberPlayersToStartMultiplayer = 2;
    public static float timeLimitForHead2Head = 600; // 10 mins
    public static int NumberOfGoesAllowed = 10;
    public static int soundOn = 1;
    public static int musicOn;
    public static List<int> solutionPegs = new List<int>();
    public static List<int> solutionPegsObjects = new List<int>();
    /// <summary>
    /// The array has a fixed length of six. Indexing past 5 throws IndexOutOfRangeException, so a
    /// board with more than six drop sockets will not fit.
    /// </summary>
    public static GameObject[] dropSocketGameObjects = new GameObject[6];
    public static float floorZ = 0.37f;
    public static float socketZ = 0.37f;
    public static float pegZ = 0.1f;
    public static float pegClueZ = 0.1f;
    public static bool AllowDuplicates = false;
    public static bool AllowEmpties = false;
    /// <summary>
    /// Each index pairs with the same index in PegColourNames, and both arrays hold nine entries,
    /// so they must be changed together. Index 0 is clear. Index 7 is the orange made from 255, 95
    /// and 0. Index 8, silver, has alpha 0.3, so it draws translucent.
    /// </summary>
    public static Color[] PegColours =
    {
        Color.clear,
        Color.red,
        Color.blue,
        Color.green,
        Color.magenta,
        Color.yellow,
        Color.cyan,
        new Color(255f/255f, 95f/255f, 0/255f, 1f),
        new Color(76f/255f, 102f/255f, 153f/255f, 0.3f)
    };
    public static string[] PegColourNames =
    {
        "clear",
        "red",
        "blue",
        "green",
        "magenta",
        "yellow",
        "cyan",
        "orange",
        "silver"
    };
    public static float heightOfBannerAd = 70f;
    public static List<GameObject> socketContainers = new List<GameObject>();
    public static List<GameObject> verdictContainers = new List<GameObject>();
    public static List<bool> verdicts = new List<bool>();
    public static List<int> dropPegs = new List<int>();
    public static List<GameObject> readyPegs = new List<GameObject>();
    public static List<GameObject> dropSockets = new List<GameObject>();
    /// <summary>
    /// These layer numbers run from 9 to 14. Unity allows layers 0 to 31, so each must match a
    /// layer set up in the project.
    /// </summary>
    public static int PegLayer = 9;
    public static int SocketLayer = 10;
    public static int PegSocketColliderLayer = 11;
    public static int DeadPegLayer = 12;
    public static int DeadSocketLayer = 13;
    public static int DroppedPegLayer = 14;
    public static float TouchToDragTime = 2.0f;
    public static List<string> pegPacks = new List<string>();

}
