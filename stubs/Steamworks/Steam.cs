// Stand-in for the Steam API. Steam can't be had here: it starts, keeps achievements in memory, and
// writes a line to standard output when one is newly set, where Steam would show its notice.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static bool running;
        public static bool Init() { running = true; return true; }
        public static void Shutdown() { running = false; }
    }

    public static class SteamUserStats
    {
        static readonly HashSet<string> achieved = new HashSet<string>();
        public static bool SetAchievement(string name)
        {
            if (SteamAPI.running && achieved.Add(name)) Console.WriteLine("Steam: achievement " + name + " unlocked");
            return SteamAPI.running;
        }
        public static bool GetAchievement(string name, out bool achievedNow) { achievedNow = achieved.Contains(name); return SteamAPI.running; }
        public static bool StoreStats() => SteamAPI.running;
        /// <summary>Forgets every achievement, for a fresh world.</summary>
        public static void ResetAllStats(bool achievementsToo) { if (achievementsToo) achieved.Clear(); }
    }
}
