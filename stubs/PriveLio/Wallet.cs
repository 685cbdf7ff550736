// Stand-in for PriveLio.Wallet, the player's bought items: counts kept in PlayerPrefs.
using System;
using UnityEngine;

namespace PriveLio
{
    public static class Wallet
    {
        const string PREFIX = "Wallet.";

        public static void Gain(string itemId, int count, string reason)
        {
            PlayerPrefs.SetInt(PREFIX + itemId, GetItemCount(itemId) + count);
            Console.WriteLine("[wallet] gain " + itemId + " x" + count + " (" + (reason ?? "-") + ")");
        }

        public static int GetItemCount(string itemId) { return PlayerPrefs.GetInt(PREFIX + itemId, 0); }

        public static void Save() { PlayerPrefs.Save(); }
    }
}
