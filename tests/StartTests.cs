/*
 * A fresh start shows zero wins and losses, ten clues and the version text. Spending a clue and
 * quitting, followed by a restart, must keep the new loss and clue counts in saved settings.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void FreshStartSeedsSettingsAndASecondStartKeepsThem()
    {
        using var play = new Play();
        string menu = play.Look();
        Assert.Contains("[MainMenuPanel]", menu);
        Assert.Contains("\"Wins: 0\"", menu);
        Assert.Contains("\"Losses: 0\"", menu);
        Assert.Contains("\"Clues: 10\"", menu);
        Assert.Contains("\"1.0.8.0\"", menu);

        play.NewGame();
        // Uses one clue and waits for it, then quits, which records a loss.
        play.Do("click ButtonClue", "wait 1", "click PauseButton", "click ButtonQuit");
        play.Quit();
        play.Start();
        menu = play.Look();
        Assert.Contains("\"Losses: 1\"", menu);
        Assert.Contains("\"Clues: 9\"", menu);
    }
}
