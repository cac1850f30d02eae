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

        UnityEngine.PlayerPrefs.SetInt("Wins", 3);
        UnityEngine.PlayerPrefs.SetInt("Clues", 7);
        play.Quit();
        play.Start();
        menu = play.Look();
        Assert.Contains("\"Wins: 3\"", menu);
        Assert.Contains("\"Clues: 7\"", menu);
    }
}
