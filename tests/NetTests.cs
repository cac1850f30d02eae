/*
 * Checks the multiplayer flow end to end. One player's game runs in this process through Play and
 * Commands, while the other players run as separate host processes driven through their standard
 * input. Each test first creates a Net, which starts the server process and publishes its address,
 * and then a Play or the launcher scene; disposing them at the end kills the processes. Local
 * state is polled by stepping this process's game loop with Net.Until, and remote state by reading
 * a player's screen output with WaitFor. The tests also read and change Constants' statics
 * directly.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Photon.Pun;
using UnityEngine;
using Xunit;

/// <summary>Head-to-head and the network test, with the server stand-in and other players in their own processes.</summary>
public class NetTests
{
    /// <summary>
    /// These are the same menu steps as the remote overload below, run in this process instead of
    /// typed into another process's input.
    /// </summary>
    static void Join(Play play, string room, string name) =>
        play.Do("click ButtonMultiplayer", $"type InputRoomName {room}", $"type InputMyName {name}", "click ButtonConnect");

    static void Join(Remote player, string room, string name) =>
        player.Do("click ButtonMultiplayer", $"type InputRoomName {room}", $"type InputMyName {name}", "click ButtonConnect");

    [Fact]
    public void PlayersMeetInARoomWithTheHostMarked()
    {
        using var net = new Net();
        using var play = new Play();
        Join(play, "fun", "al");
        // The name "al" must not connect within one second of game time or show the connecting
        // screen. Typing Alice over it then connects.
        Assert.False(Net.Until(() => PhotonNetwork.IsConnected, 1));
        Assert.Null(GameObject.Find("UIConnecting"));
        play.Do("type InputMyName Alice");
        play.Do("click ButtonConnect");
        Assert.True(Net.Until(() => play.Look().Contains("You are now in the fun room!")));
        // The name appears in lower case, with the room's first player marked as host, and only
        // the host gets the start button.
        Assert.Contains("\"alice (host)\"", play.Look());
        Assert.Contains("button StartMultiplayerGame", play.Look());
        play.Do("click StartMultiplayerGame", "wait 0.5");
        Assert.Equal(0, Constants.gameType);

        Remote bob = net.Player();
        Join(bob, "fun", "bob");
        // Bob joins second, so his screen waits for the host and has no start button, while both
        // players' lists show the host first.
        string seen = bob.WaitFor("Awaiting alice...");
        Assert.Contains("\"You are now in the fun room!\"", seen);
        Assert.Contains("\"alice (host) / bob\"", seen);
        Assert.DoesNotContain("button StartMultiplayerGame", seen);
        Assert.True(Net.Until(() => play.Look().Contains("\"alice (host) / bob\"")));

        var screen = new StringWriter();
        // Console output is captured because the invite prints its message and the path of a file
        // that must exist.
        System.Console.SetOut(screen);
        play.Do("click ButtonInviteFriends");
        Assert.Contains("See you in room 'fun'!", screen.ToString());
        Assert.True(File.Exists(Regex.Match(screen.ToString(), @"file: (\S+)").Groups[1].Value));

        play.Do("click ButtonMainMenu");
        play.Quit();
        // Start rebuilds the game on the same prefs file, so the room and the lower-cased name
        // must come back as they would after a restart.
        play.Start();
        play.Do("click ButtonMultiplayer");
        Assert.Contains("input InputRoomName: \"fun\"", play.Look());
        Assert.Contains("input InputMyName: \"alice\"", play.Look());
    }

    [Fact]
    public void TwoPlayersPlayWithTheHostsSettingsUntilOneWinsOrTimeRunsOut()
    {
        using var net = new Net();
        using var play = new Play();
        // The host's custom menu sets 6 pegs and 3 sockets. Both players must then see the
        // Classic63 skill, and bob's solution stays hidden as three [?].
        play.Do("click ButtonPlay", "set PegsSlider 6", "set SocketsSlider 3", "click ButtonCloseCustom");
        Join(play, "duel", "alice");
        Assert.True(Net.Until(() => play.Look().Contains("You are now in the duel room!")));
        Remote bob = net.Player();
        Join(bob, "duel", "bob");
        bob.WaitFor("Awaiting alice...");
        Assert.True(Net.Until(() => Constants.kPlayers.Count == 2));

        play.Do("click StartMultiplayerGame");
        Assert.True(Net.Until(() => play.Look().Contains("row 1 (current)")));
        Assert.Contains("skill Classic63", play.Look());
        string board = bob.WaitFor("solution: [?] [?] [?]");
        Assert.Contains("skill Classic63", board);

        // Alice checks the solution reversed, tapping the check button at its world position. Bob
        // then takes three clues a second apart, taps the board and must win against alice.
        play.Fill(Enumerable.Reverse(Constants.solutionPegs).ToArray());
        Vector3 check = GameObject.Find("ButtonCheck").transform.position;
        play.Do(Play.Tap(check.x, check.y));
        bob.Do("click ButtonClue", "wait 1", "click ButtonClue", "wait 1", "click ButtonClue", "wait 1", "tap 3 -4");
        Assert.Contains("beating alice!", bob.WaitFor("beating", 25));
        Assert.True(Net.Until(() => play.Look().Contains("\"You lost!\""), 10));
        // Alice's loss is counted in her own Kivo.
        Assert.Equal(1, play.Kivo.GetLosses());

        Assert.True(Net.Until(() => play.Look().Contains("button ButtonPlayAgain")));
        // After the result no further row opens, and Play Again leads back to the multiplayer
        // panel.
        Assert.DoesNotContain("row 2 (current)", play.Look());
        play.Do("click ButtonPlayAgain");
        Assert.Contains("[MultiplayerPanel]", play.Look());
        play.Do("click ButtonConnect");
        Assert.True(Net.Until(() => play.Look().Contains("button StartMultiplayerGame")));
        // A 1.5 s limit makes the next game run out of time within the 10 s wait.
        Constants.timeLimitForHead2Head = 1.5f;
        play.Do("click StartMultiplayerGame");
        Assert.True(Net.Until(() => play.Look().Contains("\"You ran out of time.\"") && play.Look().Contains("button ButtonMainMenu"), 10));

        play.Do("click ButtonMainMenu");
        // Going to the main menu disconnects, and a later single-player win is counted beside the
        // earlier loss.
        Assert.False(PhotonNetwork.IsConnected);
        play.NewGame();
        play.Fill(Constants.solutionPegs.ToArray());
        play.Check();
        play.Do("wait 1.5");
        Assert.Matches("You cracked the code in [^,]*!", play.Look());
        Assert.Equal(1, play.Kivo.GetWins());
    }

    [Fact]
    public void AfterEarlierGamesTheWinnerBeatsEveryOtherPlayerAndTheNextRoomHasItsOwnHost()
    {
        using var net = new Net();
        using var play = new Play();
        play.NewGame();
        // Alice here, and bob below, each start and quit a single-player game before joining, so
        // the winner is checked after earlier games.
        play.Do("click PauseButton", "click ButtonQuit", "click ButtonMainMenu");
        Join(play, "trio", "alice");
        // Alice joins the empty room first and so becomes the master client.
        Assert.True(Net.Until(() => PhotonNetwork.IsMasterClient));
        Remote bob = net.Player(), carol = net.Player();
        bob.Do("click ButtonPlay", "click ButtonNewGame", "wait 1", "click PauseButton", "click ButtonQuit", "wait 1", "click ButtonMainMenu");
        Join(bob, "trio", "bob");
        bob.WaitFor("Awaiting alice...");
        Join(carol, "trio", "carol");
        carol.WaitFor("Awaiting alice...");
        Assert.True(Net.Until(() => Constants.kPlayers.Count == 3));

        play.Do("click StartMultiplayerGame");
        Assert.True(Net.Until(() => play.Look().Contains("row 1 (current)")));
        play.Do("wait 1");
        play.Fill(Constants.solutionPegs.ToArray());
        play.Check();
        // Alice solves it at once and the message names both other players. Her revealed solution
        // shows four lower-case words.
        Assert.True(Net.Until(() => play.Look().Contains("beating bob and carol!")));
        Assert.Matches(@"solution: [a-z]+ [a-z]+ [a-z]+ [a-z]+\n", play.Look());
        Assert.Contains("\"You lost!\"", bob.WaitFor("Game Over"));
        Assert.Contains("\"You lost!\"", carol.WaitFor("You lost!"));

        Assert.True(Net.Until(() => play.Look().Contains("button ButtonMainMenu")));
        play.Do("click ButtonMainMenu");
        bob.Do("click ButtonMainMenu");
        // Bob enters the new room first this time, so he is its host, and alice, joining second,
        // waits for him.
        Join(bob, "two", "bob");
        bob.WaitFor("You are now in the two room!");
        Join(play, "two", "alice");
        Assert.True(Net.Until(() => play.Look().Contains("\"bob (host) / alice\"")));
        Assert.Contains("\"Awaiting bob...\"", play.Look());
        Assert.Contains("button StartMultiplayerGame", bob.WaitFor("button StartMultiplayerGame"));
    }

    [Fact]
    public void TheNetworkTestSharesBoardsAndItsEvent()
    {
        using var net = new Net();
        // The launcher scene is built with Constants.networkHost set to false through reflection,
        // and it is stepped once before the connect click.
        typeof(Constants).GetField("networkHost").SetValue(null, false);
        Scene.BuildLauncher();
        Engine.StartScene();
        Engine.Step(1f / 60f);
        var output = new StringWriter();
        Commands.Execute("click ButtonConnect", output);
        Assert.True(Net.Until(() => GameObject.FindGameObjectsWithTag("NetworkBoard").Length == 1));
        // This player's own board has the blue colour.
        Assert.Contains("colour RGBA(0.00, 0.00, 1.00, 1.00)", Commands.Look());

        Remote other = net.Player("--scene launcher");
        other.Do("click ButtonConnect");
        string seen = other.WaitFor("view id 2001");
        // Only the last [UINetwork] section of the other player's output is counted. It must list
        // two network boards, the one with view id 2001 in red.
        Assert.Equal(2, Regex.Matches(seen.Substring(seen.LastIndexOf("[UINetwork]")), @"\[network board").Count);
        Assert.Contains("view id 2001, colour RGBA(1.00, 0.00, 0.00, 1.00)", seen);
        Assert.True(Net.Until(() => GameObject.FindGameObjectsWithTag("NetworkBoard").Length == 2));

        Commands.Execute("click ButtonGetGameDetails", output);
        GameObject board = GameObject.Find("Game(Clone)");
        // Asking for game details must change the cloned Game board's view id to 2. The screen
        // must then show a four-digit number starting with 10 under [UINetwork].
        Assert.True(Net.Until(() => board.GetComponent<PhotonView>().ViewID == 2));
        Assert.Matches(@"\[UINetwork\]\n  ""10[0-9]{2} """, Commands.Look());
    }
}
