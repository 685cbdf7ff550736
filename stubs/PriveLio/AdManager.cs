// Stand-in for the ad network (rewarded videos, banner): a video is always there and is watched to the end.
using System;

public class AdManager
{
    public bool IsStopped { get; private set; }

    public static bool IsPossibleToShowVideo() { return true; }

    public static void ShowVideo(string name, Action<bool> callback)
    {
        Console.WriteLine("[ads] show video " + name + " -> watched");
        if (callback != null) callback(true);
    }

    public static int GetBannerHeightInPixel() { return 0; }

    public void Stop()
    {
        IsStopped = true;
        Console.WriteLine("[ads] stop (ads off)");
    }
}
