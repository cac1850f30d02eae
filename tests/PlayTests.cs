/*
 * Drives the game through a Play object using text commands such as click, set, tap, drag, type
 * and wait. Each test checks the text board returned by Look, NewGame and Check, alongside the
 * static Constants and the saved PlayerPrefs. NewGame lays out a board, Fill places pegs into the
 * current row and Check submits that row. Because Constants is static, tests overwrite fields such
 * as solutionPegs or numberOfGoes after NewGame to force a known position. Each test creates its
 * own Play in a using declaration, so it is disposed when the test ends.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Single-player jobs, driven as the host drives them.</summary>
public class PlayTests
{
    [Fact]
    public void CustomSettingsCorrectThemselvesAndNameTheSkill()
    {
        using var play = new Play();
        // Three pegs are expected to switch duplicates on by themselves, because the board then
        // holds more sockets than pegs.
        play.Do("click ButtonPlay", "set PegsSlider 3");
        Assert.Contains("toggle ToggleDuplicates: on", play.Look());
        // Turning duplicates back off must pull the socket slider down to the peg count, 3, and
        // Constants.NumberOfSockets follows it.
        play.Do("set ToggleDuplicates off");
        Assert.Contains("slider SocketsSlider: 3", play.Look());
        Assert.Equal(3, Constants.NumberOfSockets);

        // The skill name comes from the two flags: neither gives Classic, duplicates alone Hard,
        // empties alone Pro and both Expert. The 54 goes with the 5 and 4 passed to NewGame.
        foreach (var (dup, empties, name) in new[] { (false, false, "Classic54"), (true, false, "Hard54"), (false, true, "Pro54"), (true, true, "Expert54") })
        {
            Assert.Contains($"skill {name}", play.NewGame(5, 4, dup, empties));
            // Leaving through the pause menu and then the main menu returns to a state where the
            // next NewGame can start.
            play.Do("click PauseButton", "click ButtonQuit", "click ButtonMainMenu");
        }
    }

    [Fact]
    public void NewGameLaysOutTheBoardAndRunsTheTimer()
    {
        using var play = new Play();
        string board = play.NewGame(6, 5);
        // Both container lists hold one entry per row, which makes ten rows regardless of the 6
        // pegs and 5 sockets chosen.
        Assert.Equal(10, Constants.socketContainers.Count);
        Assert.Equal(10, Constants.verdictContainers.Count);
        Assert.Contains("solution: [?] [?] [?] [?] [?]", board);
        Assert.Matches(@"row 1 \(current\): (_@\S+ ){5}Socket", board);
        // Takes the text after "station:" up to the end of that line and counts the @ positions,
        // one per peg, so 6 pegs give 6.
        Assert.Equal(6, Regex.Matches(board.Split("station:")[1].Split('\n')[0], "@").Count);
        // The check button sits on the current row's y of -4.0, the same y as the row 1 slots in
        // the other tests.
        Assert.Contains("check button @(3.0,-4.0)", board);
        Assert.Equal(5, Constants.solutionPegs.Distinct().Count());

        // 119.7 plus the 0.1 wait gives 119.8, shown as 02:00, and 61.1 is shown as 01:01. The
        // display therefore rounds to the nearest second rather than up or down.
        play.Kivo.timer = 119.7f;
        play.Do("wait 0.1");
        Assert.Contains("\"02:00\"", play.Look());
        play.Kivo.timer = 61f;
        play.Do("wait 0.1");
        Assert.Contains("\"01:01\"", play.Look());
    }

    [Fact]
    public void PegsAreTappedDraggedSwitchedAndSentBack()
    {
        using var play = new Play();
        play.NewGame();
        // The station row is at y -5.2 with pegs one unit apart, and red sits at x -2. Tapping it
        // fills the first empty slot at x -1.5.
        play.Do(Play.Tap(-2, -5.2f));
        Assert.Contains("row 1 (current): red@(-1.5,-4.0) _@", play.Look());
        // Dragging from the station to a chosen slot places blue there directly, leaving the slots
        // on either side empty.
        play.Do("drag -1 -5.2 0.5 -4");
        Assert.Contains("_@(-0.5,-4.0) blue@(0.5,-4.0) _@(1.5,-4.0)", play.Look());
        // Dropping a placed peg onto an occupied slot swaps the two pegs: red and blue trade
        // places.
        play.Do("drag -1.5 -4 0.5 -4");
        Assert.Contains("blue@(-1.5,-4.0) _@(-0.5,-4.0) red@(0.5,-4.0)", play.Look());
        // Dropping onto an empty slot simply moves the peg. The station line below still lists all
        // five pegs, so placing a peg does not use it up.
        play.Do("drag -1.5 -4 -0.5 -4");
        string board = play.Look();
        Assert.Contains("_@(-1.5,-4.0) blue@(-0.5,-4.0) red@(0.5,-4.0)", board);
        Assert.Equal(5, Regex.Matches(board.Split("station:")[1].Split('\n')[0], "@").Count);
        // Tapping a placed peg sends it back and empties its slot.
        play.Do("tap 0.5 -4");
        Assert.Contains("_@(-1.5,-4.0) blue@(-0.5,-4.0) _@(0.5,-4.0)", play.Look());

        // Fill only uses the empty slots, in order, so blue stays at -0.5 while 3, 4 and 5 land at
        // -1.5, 0.5 and 1.5.
        play.Fill(3, 4, 5);
        Assert.Contains("green@(-1.5,-4.0) blue@(-0.5,-4.0) magenta@(0.5,-4.0) yellow@(1.5,-4.0)", play.Look());
        // With the row full, tapping green on the station changes neither the station nor the row.
        play.Do("tap 0 -5.2");
        board = play.Look();
        Assert.Contains("green@(0.0,-5.2)", board);
        Assert.Contains("green@(-1.5,-4.0) blue@(-0.5,-4.0) magenta@(0.5,-4.0) yellow@(1.5,-4.0)", board);
    }

    [Fact]
    public void CheckingScoresExactPlacesFirstAndCountsNoPegTwice()
    {
        using var play = new Play();
        play.NewGame(5, 4, duplicates: true);
        // Exact matches are counted first. Place 0 gives red; the guess's 2 and one 1 then each
        // pair with an unused solution peg for two whites. The last guessed 1 finds no 1 left, so
        // it gets nothing.
        Constants.solutionPegs = new() { 1, 1, 2, 3 };
        play.Fill(1, 2, 1, 1);
        string board = play.Check();
        Assert.Contains("markers: red white white", board);
        Assert.Contains("row 2 (current): _@", board);
        // After a check the button moves up one unit to row 2's y of -3.0.
        Assert.Contains("check button @(3.0,-3.0)", board);
        Assert.Contains("sound played: verdicttrue.mp3", play.Log.ToString());

        using var empties = new Play();
        empties.NewGame(5, 4, empties: true);
        Constants.solutionPegs = new() { 1, 0, 2, 0 };
        // Only the first two slots are filled. The 1 gives red, the 2 found elsewhere gives white,
        // and the two empty slots add no marker. The row still advances, so a partly filled row
        // can be checked when empties are allowed.
        empties.Fill(1, 2);
        board = empties.Check();
        Assert.Contains("markers: red white", board);
        Assert.Contains("row 2 (current)", board);
    }

    [Fact]
    public void SolutionsKeepTheDuplicatesAndEmptiesRules()
    {
        using var play = new Play();
        play.NewGame(5, 4);
        Peg peg = play.Kivo.PegPrefab.GetComponent<Peg>();
        // The flags are read on each CreateSolution call. With both off, every one of 50 solutions
        // has five distinct pegs and no 0.
        for (int i = 0; i < 50; i++)
        {
            peg.CreateSolution(5);
            Assert.Equal(5, Constants.solutionPegs.Distinct().Count());
            Assert.DoesNotContain(0, Constants.solutionPegs);
        }
        Constants.AllowDuplicates = true;
        // Once duplicates are on, at least one of 50 solutions must repeat a peg.
        Assert.Contains(Enumerable.Range(0, 50).Select(_ => { peg.CreateSolution(5); return Constants.solutionPegs.Distinct().Count(); }), n => n < 5);
        Constants.AllowEmpties = true;
        // Once empties are on, at least one of 50 four-socket solutions must contain a 0.
        Assert.Contains(Enumerable.Range(0, 50).Select(_ => { peg.CreateSolution(4); return Constants.solutionPegs.Count(t => t == 0); }), n => n > 0);
    }

    [Fact]
    public void WinningShowsTheSolutionFireworksAndAddsAWin()
    {
        using var play = new Play();
        play.NewGame();
        play.Fill(Constants.solutionPegs.ToArray());
        string end = play.Check();
        // The win text and end buttons are only checked after 5.5 seconds of waiting following the
        // winning check.
        play.Do("wait 5.5");
        end = play.Look();
        Assert.Matches("You cracked the code in [0-9]+ seconds!", end);
        Assert.Contains("button ButtonPlayAgain", end);
        Assert.Contains("button ButtonMainMenu", end);
        Assert.DoesNotContain("[?]", end);
        foreach (string fx in new[] { "Fireworks", "SparksHit", "PickUpStars" })
            Assert.NotNull(GameObject.Find(fx + "(Clone)"));
        Assert.Equal(1, play.Kivo.GetWins());

        play.Do("click ButtonPlayAgain");
        Assert.Contains("row 1 (current): _@", play.Look());
    }

    [Fact]
    public void TheTenthWrongRowLosesTheGame()
    {
        using var play = new Play();
        play.NewGame();
        Constants.solutionPegs = new() { 1, 2, 3, 4 };
        // Setting numberOfGoes to 8 skips ahead, so this wrong check moves play onto row 10 and
        // the next wrong check ends the game.
        Constants.numberOfGoes = 8;
        play.Fill(4, 3, 2, 1);
        Assert.Contains("row 10 (current)", play.Check());
        play.Fill(4, 3, 2, 1);
        string end = play.Check();
        Assert.Contains("\"Game Over\"", end);
        Assert.Contains("\"You ran out of goes.\"", end);
        Assert.Equal(1, play.Kivo.GetLosses());
    }

    [Fact]
    public void PauseStopsTheClockAndInputAndQuitLoses()
    {
        using var play = new Play();
        play.NewGame();
        play.Do("click PauseButton");
        Assert.Contains("[PausePanel]", play.Look());
        float timer = play.Kivo.timer;
        // While paused, 1.2 seconds pass without the timer changing, and a station tap leaves row
        // 1 empty.
        play.Do("wait 1.2", "tap -2 -5.2");
        Assert.Equal(timer, play.Kivo.timer);
        Assert.Contains("row 1 (current): _@(-1.5,-4.0)", play.Look());
        play.Do("click ButtonResume", "wait 1.1");
        Assert.DoesNotContain("[PausePanel]", play.Look());
        // After resuming, a 1.1 second wait must move the timer past its paused value by more than
        // one second.
        Assert.True(play.Kivo.timer > timer + 1);

        play.Do("click PauseButton", "click ButtonQuit");
        Assert.Contains("\"You quit.\"", play.Look());
        // Quitting from the pause menu ends the game and counts as a loss.
        Assert.Equal(1, play.Kivo.GetLosses());
    }

    [Fact]
    public void CluesFixTheRowUntilNoneAreLeft()
    {
        using var play = new Play();
        play.Kivo.SetClues(1);
        play.NewGame(5, 4, empties: true);
        Constants.solutionPegs = new() { 0, 1, 2, 3 };
        play.Fill(5, 3, 2, 3);
        // Play.Socket(0) acts on the first slot of the filled row before the clue is asked for.
        play.Do(Play.Socket(0));
        play.Do("click ButtonClue", "wait 1");
        // The single clue replaces the whole row with the solution 0, 1, 2, 3, shown as empty,
        // red, blue and green. The one-second wait lets that finish.
        Assert.Contains("row 1 (current): _@(-1.5,-4.0) red@(-0.5,-4.0) blue@(0.5,-4.0) green@(1.5,-4.0)", play.Look());
        Assert.Equal(0, play.Kivo.GetClues());

        // With no clues left, the clue panel only reports the count. Closing it must leave the
        // game in the playing status.
        play.Do("click ButtonClue");
        Assert.Contains("\"You have 0 clues left\"", play.Look());
        play.Do("click ButtonCloseClue");
        Assert.DoesNotContain("[CluePanel]", play.Look());
        Assert.Equal(Constants.playing, Constants.status);
    }

    [Fact]
    public void ABackgroundIsTickedShownAndSaved()
    {
        using var play = new Play();
        play.Do("click ButtonShop", "click Background4");
        // The chosen background's button carries the tick sprite text, and the previous choice
        // loses its text.
        Assert.Contains("button Background4 \"<sprite=14>\"", play.Look());
        Assert.DoesNotContain("button Background1 \"", play.Look());
        Assert.Equal(4, PlayerPrefs.GetInt("Background"));
        Assert.Equal("Background4", play.Kivo.Board.transform.Find("Background").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void SoundAndMusicSwitchesAreAppliedAndSaved()
    {
        using var play = new Play();
        // Button names show the current state and clicking one flips it. ButtonSoundOn turns sound
        // off, which is saved as 0, and ButtonMusicOff turns music on.
        play.Do("click ButtonSoundOn", "click ButtonMusicOff");
        Assert.Equal(0, PlayerPrefs.GetInt("SoundOn"));
        Assert.Contains("SetMusicOn\nmusic plays", play.Log.ToString());
        play.NewGame();
        play.Fill(1);
        Assert.DoesNotContain("sound played", play.Log.ToString());
        // Quitting and starting again reloads the saved choices, so the buttons now read SoundOff
        // and MusicOn.
        play.Quit();
        play.Start();
        Assert.Contains("button ButtonSoundOff", play.Look());
        Assert.Contains("button ButtonMusicOn", play.Look());
    }

    [Fact]
    public void RulesOpenAndClose()
    {
        using var play = new Play();
        play.Do("click ButtonRules");
        Assert.Contains("[RulesPanel]", play.Look());
        play.Do("click ButtonCloseRules");
        Assert.DoesNotContain("[RulesPanel]", play.Look());
    }

    [Fact]
    public void LinksOpenTheStoreAddress()
    {
        using var play = new Play();
        var screen = new StringWriter();
        // Console output is redirected so the opened addresses can be counted.
        System.Console.SetOut(screen);
        play.Do("click ButtonRate", "click ButtonVideoAd");
        // Both buttons must open the Google Play store details page.
        Assert.Equal(2, Regex.Matches(screen.ToString(), @"\[open\] https://play.google.com/store/apps/details\?id=").Count);
    }

    [Fact]
    public void EndScreensLeadBackToTheMainMenu()
    {
        using var play = new Play();
        play.NewGame();
        // Sharing then tapping to continue brings the game over panel back.
        play.Do("click PauseButton", "click ButtonQuit", "click ButtonShareResult", "click UITapToContinue");
        Assert.Contains("[GameOverPanel]", play.Look());
        play.Do("click ButtonCloseGameOver");
        Assert.DoesNotContain("[GameOverPanel]", play.Look());
        play.Do("click ButtonShareResult", "click UITapToContinue", "click ButtonReviewHints");
        Assert.DoesNotContain("[GameOverPanel]", play.Look());
        // Review hints closes the panel and leaves the status at 5. From there the pause button
        // leads to the main menu, with the station and solution cleared.
        Assert.Equal(5, Constants.status);
        play.Do("click PauseButton");
        string menu = play.Look();
        Assert.Contains("[MainMenuPanel]", menu);
        Assert.Contains("station: \n", menu);
        Assert.Contains("solution: \n", menu);
    }

    [Fact]
    public void SharingSavesAScreenshotAndTheTime()
    {
        using var play = new Play();
        play.NewGame();
        play.Do("click PauseButton", "click ButtonQuit");
        var screen = new StringWriter();
        System.Console.SetOut(screen);
        // Setting the timer text directly fixes the shared time. 01:05 must read as 1 minutes and
        // 5 seconds.
        play.Kivo.TimerTime.text = "01:05";
        play.Do("click ButtonShareResult");
        Assert.Contains("Cracked the code in 1 minutes and 5 seconds", screen.ToString());
        // The screenshot path is read from the console line after "file:", and the file's first
        // four bytes are compared.
        string file = Regex.Match(screen.ToString(), @"file: (\S+)").Groups[1].Value;
        Assert.Equal(new byte[] { 137, 80, 78, 71 }, File.ReadAllBytes(file).Take(4));
        Assert.Contains("[UITapToContinue]", play.Look());
    }

    [Fact]
    public void LoadingWidgetsAnimateEachFrame()
    {
        using var play = new Play();
        // Connecting to a room shows the UIConnecting overlay, whose loading widgets are sampled
        // before and after a 0.3 second wait.
        play.Do("click ButtonMultiplayer", "type InputRoomName fun", "type InputMyName alice", "click ButtonConnect");
        Transform overlay = GameObject.Find("UIConnecting").transform;
        float Fill(string n) => overlay.Find(n).GetComponent<UnityEngine.UI.Image>().fillAmount;
        // Reads the z component of the rotation quaternion, not an angle in degrees. Any change in
        // it shows the widget has turned.
        float Angle(string n) => overlay.Find(n).rotation.z;
        float bar = Fill("LoadingBar"), colourful = Fill("LoadingColorful");
        float spin = Angle("SimpleLoading"), rotate = Angle("RotateToTate"), step = Angle("SimpleRotate");
        play.Do("wait 0.3");
        Assert.True(Fill("LoadingBar") > bar);
        Assert.True(Fill("LoadingColorful") > colourful);
        Assert.NotEqual(spin, Angle("SimpleLoading"));
        Assert.NotEqual(rotate, Angle("RotateToTate"));
        Assert.NotEqual(step, Angle("SimpleRotate"));
    }
}
