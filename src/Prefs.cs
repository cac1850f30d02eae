/*
 * Copies saved settings from Unity PlayerPrefs into Constants and writes a default for any key
 * that has not been saved yet. GetPlayerPrefs needs to run before code reads NoAds, background,
 * soundOn or musicOn, or those fields keep their initial values.
 */
using UnityEngine;


internal static class Prefs
{
    public static void GetPlayerPrefs()
    {
        if (PlayerPrefs.HasKey("NoAds"))
        {
            if (Constants.testSwitchAllAdsOff == true)
            {
                Constants.NoAds = true;
            }
            else
            {
                // Only a stored 1 counts as no ads. Any other stored number makes NoAds false.
                Constants.NoAds = PlayerPrefs.GetInt("NoAds") == 1 ? true : false;
            }
        }
        else
        {
            // Both branches store 0, so on first run NoAds ends up false whatever the test flag
            // is.
            if (Constants.testSwitchAllAdsOff == true)
            {
                PlayerPrefs.SetInt("NoAds", 0);
            }
            else
            {
                PlayerPrefs.SetInt("NoAds", 0);
            }
            Constants.NoAds = false;
        }
        if (PlayerPrefs.HasKey("Background"))
        {
            GetBackground();
        }
        else
        {
            PlayerPrefs.SetInt("Background", 1);
            Constants.background = 1;
        }

        if (PlayerPrefs.HasKey("SoundOn"))
        {
            Constants.soundOn = PlayerPrefs.GetInt("SoundOn");
        }
        else
        {
            PlayerPrefs.SetInt("SoundOn", 1);
            Constants.soundOn = 1;
        }
        if (PlayerPrefs.HasKey("MusicOn"))
        {
            Constants.musicOn = PlayerPrefs.GetInt("MusicOn");
        }
        else { PlayerPrefs.SetInt("MusicOn", 0); }


        if (!PlayerPrefs.HasKey("HasRated"))
        {
            PlayerPrefs.SetInt("HasRated", 0);
        }
    }

    public static int GetMusicOn()
    {
        return PlayerPrefs.GetInt("MusicOn");
    }

    public static void GetBackground()
    {
        Constants.background = PlayerPrefs.GetInt("Background");
    }

    public static void SetBackground(int background)
    {
        // Only the preference is written here. Constants.background keeps its old value until
        // GetBackground runs.
        PlayerPrefs.SetInt("Background", background);
    }
}
