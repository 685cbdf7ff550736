// Stand-in for PriveLio's device side: Profile, Diagnostics.Debugger, NativeInterface and PlatformContext.
using System;
using System.Globalization;
using UnityEngine;

public static class PlatformContext
{
    public enum StoreType { GoogleStore }
}

namespace PriveLio
{
    public static class Profile
    {
        const string INSTALL_KEY = "Profile.InstallTime";

        // The first start, kept in PlayerPrefs (stored as UTC, returned as local time).
        public static DateTime InstallTime
        {
            get
            {
                if (!PlayerPrefs.HasKey(INSTALL_KEY))
                {
                    PlayerPrefs.SetString(INSTALL_KEY, DateTime.UtcNow.ToString("o"));
                }
                return DateTime.Parse(PlayerPrefs.GetString(INSTALL_KEY), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind).ToLocalTime();
            }
        }

        // A setting: on when the environment variable HEXA_CHEAT is "1".
        public static bool IsEnableCheat
        {
            get { return Environment.GetEnvironmentVariable("HEXA_CHEAT") == "1"; }
        }
    }

    public static class NativeInterface
    {
        public static string GetBundleVersion() { return "1.0.0"; }

        public static void ShowShare(string subject, string body, Texture2D picture, Action<bool> callback)
        {
            string size = picture == null ? "no picture" : picture.width + "x" + picture.height;
            Console.WriteLine("[share] " + subject + " | " + body + " | " + size);
            if (callback != null) callback(true);
        }
    }
}

namespace PriveLio.Diagnostics
{
    public static class Debugger
    {
        public static void Assert(bool condition, string message = null)
        {
            if (!condition) throw new InvalidOperationException(message ?? "Assertion failed");
        }
    }
}
