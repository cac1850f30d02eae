// Stand-in for the mobile ads plugin (Advertisements): banner state and a rewarded video that is always watched.
using System;
using UnityEngine;

public enum BannerPosition { TOP, BOTTOM }

public class Advertisements
{
    public static Advertisements Instance { get; } = new Advertisements();

    /// <summary>Where the banner shows, or null while it is hidden.</summary>
    public BannerPosition? Banner { get; private set; }
    bool removed;

    /// <summary>The plugin keeps the removal of ads in the saved settings.</summary>
    public void Initialize() => removed = PlayerPrefs.GetInt("AdsRemoved") == 1;

    public void RemoveAds(bool remove)
    {
        removed = remove;
        PlayerPrefs.SetInt("AdsRemoved", remove ? 1 : 0);
        if (remove) Banner = null;
    }

    /// <summary>Never shows while ads are removed.</summary>
    public void ShowBanner(BannerPosition position)
    {
        if (!removed) Banner = position;
    }

    public void HideBanner() => Banner = null;

    /// <summary>Plays the video, which the player watches to the end, and reports it through the callback.</summary>
    public void ShowRewardedVideo(Action<bool, string> completeMethod)
    {
        Debug.Log("rewarded video watched");
        completeMethod(true, "stand-in");
    }
}
