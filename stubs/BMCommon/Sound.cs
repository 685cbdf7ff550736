// Stand-in for the maker's framework sound (BMSound, BMSoundHelper): sound is a device, so it prints what would play.
using System;
using UnityEngine;

public static class BMSoundHelper
{
    const string BGMKey = "BMSound.EnableBGM", SFXKey = "BMSound.EnableSFX";
    static string bgm;

    static bool Get(string key) { return !PlayerPrefs.HasKey(key) || PlayerPrefs.GetInt(key) != 0; }
    static void Set(string key, bool on) { PlayerPrefs.SetInt(key, on ? 1 : 0); PlayerPrefs.Save(); }

    public static bool EnableSFX { get { return Get(SFXKey); } set { Set(SFXKey, value); } }

    // Switching music off stops what plays.
    public static bool EnableBGM
    {
        get { return Get(BGMKey); }
        set
        {
            if (!value && bgm != null && EnableBGM) { Console.WriteLine("[bgm] stop"); bgm = null; }
            Set(BGMKey, value);
        }
    }

    public static void Play(string name) { Play(name, false, 1f); }
    public static void Play(string name, bool loop, float pitch)
    {
        if (EnableSFX) Console.WriteLine("[sound] play " + name);
    }

    public static void Stop(string name)
    {
        if (EnableSFX) Console.WriteLine("[sound] stop " + name);
    }

    public static void PlayBGM(string name, int channel) { PlayBGM(name, channel, true); }
    public static void PlayBGM(string name, int channel, bool loop)
    {
        if (!EnableBGM) return;
        bgm = name;
        Console.WriteLine("[bgm] play " + name);
    }

    public static void StopBGM(int channel, bool fade) { StopBGM(channel, fade, 1f); }
    public static void StopBGM(int channel, bool fade, float sec)
    {
        bgm = null;
        if (EnableBGM) Console.WriteLine("[bgm] stop");
    }
}

public class BMSound
{
    public static BMSound Instance { get; } = new BMSound();

    public void Play(string name, float volume) { Play(name, volume, false, 1f); }
    public void Play(string name, float volume, bool loop, float pitch)
    {
        if (BMSoundHelper.EnableSFX) Console.WriteLine("[sound] play " + name);
    }
}
