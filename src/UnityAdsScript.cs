/*
 * Places or hides the ads plugin's banner and starts rewarded videos. The plugin reports each
 * video's outcome to CompleteMethod, which calls MainScript.IncrementClues only for a completed
 * video, then passes the outcome and advertiser to uiScript and asks it to show the clues in its
 * panel, so the panel is filled after any increment.
 */
using UnityEngine;

/// <summary>
/// Shows the ads plugin's banners and rewarded videos; a watched video gives one clue.
/// </summary>
public class UnityAdsScript : MonoBehaviour
{
    public Kivo MainScript;
    public Ui uiScript;

    public void ShowBannerAdTop()
    {
        Advertisements.Instance.ShowBanner(BannerPosition.TOP);
    }

    public void ShowBannerAdBottom()
    {
        Advertisements.Instance.ShowBanner(BannerPosition.BOTTOM);
    }

    public void HideBannerAd()
    {
        Advertisements.Instance.HideBanner();
    }

    public void ShowRewardedVideoAd()
    {
        Advertisements.Instance.ShowRewardedVideo(CompleteMethod);
    }

    private void CompleteMethod(bool completed, string advertiser)
    {
        if (completed)
        {
            MainScript.IncrementClues();
        }
        uiScript.AwardReward(completed, advertiser);
        uiScript.RetrieveAndDisplayCluesInPanel();
    }
}
