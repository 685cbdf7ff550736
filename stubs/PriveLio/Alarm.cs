// Stand-in for PriveLio.Alarm, the phone's local notifications: one alarm per key, printed when registered.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PriveLio
{
    public static class Alarm
    {
        public sealed class Entry
        {
            public DateTime fire;
        }

        static readonly Dictionary<string, Entry> alarms = new Dictionary<string, Entry>();
        public static IReadOnlyDictionary<string, Entry> Registered { get { return alarms; } }

        static Alarm() { Engine.Resetting += () => alarms.Clear(); }

        public static void Register(string key, string title, string message, DateTime fire, bool flag)
        {
            alarms[key] = new Entry { fire = fire };
            Console.WriteLine("[alarm] " + key + " at " + fire.ToString("yyyy-MM-dd HH:mm") + ": " + message);
        }

        public static void Unregister(string key)
        {
            alarms.Remove(key);
            Console.WriteLine("[alarm] unregister " + key);
        }

        public static void AllUnregister()
        {
            alarms.Clear();
            Console.WriteLine("[alarm] unregister all");
        }
    }
}
