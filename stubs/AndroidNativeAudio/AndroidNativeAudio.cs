// Stand-in for the AndroidNativeAudio plugin: hands out ids for loaded sounds and logs which one plays.
using System.Collections.Generic;
using UnityEngine;

public static class AndroidNativeAudio
{
    static readonly List<string> sounds = new List<string>();
    public static void makePool(int maxStreams) { }
    public static int load(string audioFile, bool usePersistentDataPath)
    {
        sounds.Add(audioFile);
        return sounds.Count;
    }
    public static int play(int fileID)
    {
        Debug.Log("sound played: " + (fileID >= 1 && fileID <= sounds.Count ? sounds[fileID - 1] : "none"));
        return fileID;
    }
}
