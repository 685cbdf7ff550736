/*
 * Schedules local notification reminders relative to the app's install time. RegisterAlarm first
 * clears every registered alarm. During the first seven days it queues one reminder for each
 * remaining day of that week, and in all cases it queues six longer-range reminders. Each reminder
 * fires at 20:00 plus a random 0 to 15 minutes on its local calendar day, with a message drawn
 * without repeats from a fixed pool. Both registration paths do nothing when the
 * Setting.enableNotice preference is 0.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using PriveLio;
using Random = UnityEngine.Random;

public class HexaAlarm : MonoBehaviour
{
    const int DAILY_ALARM_HOUR = 20;
    /// <summary>
    /// Computed once when the class is first used, so the install age is measured at that moment,
    /// not at each RegisterAlarm call.
    /// </summary>
    static TimeSpan elapsedFromInstall = DateTime.UtcNow - Profile.InstallTime.ToUniversalTime();
    
    public static void RegisterAlarm()
    {
        AllUnRegister();
        // Within the first week, the week-one reminders fill the remaining days and the long-range
        // set is offset to start after them; afterwards only the long-range set is queued.
        if(elapsedFromInstall.Days <= 7)
        {
            RegisterFirstWeekAlarms();
            RegisterLongRangeAlarms();
        }
        else
        {
            RegisterLongRangeAlarms();
        }
    }
    
    public static void RegisterFirstWeekAlarms()
    {
        int enable = PlayerPrefs.GetInt("Setting.enableNotice", 1);
        if (enable == 0) return;
        string title = "BLOCK PUZZLE JEWEL";

        List<string> shuffleMessage = new List<string>();
        List<string> messages = new List<string>()
        {
            "Hurry back! It's time to score high!",
            "Come back and catch the stars! ⭐⭐⭐",
            "Play now! ⭐Stars⭐ await you!",
            "What's your best score? Let's beat now!",
            "Ready to score high? Play N-O-W! ✨",
        };
        foreach (string message in messages)
        {
            shuffleMessage.Add(message);
        }

        List<int> intervals = new List<int>() { 1, 2, 3, 4, 5, 6, 7 };
        
        // Runs 7 - Days times: an install age of 0 days gives reminders 1 to 7 days from now, age
        // 5 gives days 1 and 2, and age 7 gives none.
        for (int i = 0; i < 7 - elapsedFromInstall.Days; i++)
        {
            // After five draws the pool is empty, so it is refilled; messages repeat only across
            // groups of five.
            if (shuffleMessage.Count == 0)
            {
                foreach (string message in messages)
                {
                    shuffleMessage.Add(message);
                }
            }
            int n = Random.Range(0, shuffleMessage.Count);
            
            string key = string.Format("Daily1_{0}", intervals[i]);
            Alarm.Register(key, title, shuffleMessage[n],  GetFireTickAfterDays(intervals[i]), false);
            shuffleMessage.RemoveAt(n);
        }
    }

    public static void RegisterLongRangeAlarms()
    {
        int enable = PlayerPrefs.GetInt("Setting.enableNotice", 1);
        if (enable == 0) return;
        string title = "BLOCK PUZZLE JEWEL";
        List<string> shuffleMessage = new List<string>()
        {
            "Time to crush jewels & catch the stars! ⭐",
            "Don't forget to catch the stars for today! ⭐",
            "Let's crush jewels! ✨",
            "Anytime is the right time to make the best record!",
            "Do you want to beat the best score?",
        };

        List<string> shuffleMessage2 = new List<string>()
        {
            "Come back again! ⭐Stars⭐ await you!",
            "You don't want to renew the high score? :-(",
            "Stars are missing you! Come back and score high with the stars! ⭐",
        };

        // Shifts long-range reminders past the first week: at install age 2 the offset is 5, so
        // they land 6, 8, 10, 12, 19 and 26 days from now.
        int offset = 0;
        if (elapsedFromInstall.Days <= 7)
        {
            offset = 7 - elapsedFromInstall.Days;
        }

        List<int> intervals = new List<int>() { 1, 3, 5 };
        List<int> intervals2 = new List<int>() { 7, 14, 21 };
        

        for (int i = 0; i < intervals.Count; i++)
        {
            // Three draws from five messages here, and three from three in the next loop, so
            // neither pool runs out and no message repeats.
            int n = Random.Range(0, shuffleMessage.Count);
            var key = string.Format("Daily2_{0}", intervals[i]);
            Alarm.Register(key,title, shuffleMessage[n], GetFireTickAfterDays(intervals[i] + offset), false);
            shuffleMessage.RemoveAt(n);
        }

        for (int i = 0; i < intervals2.Count; i++)
        {
            int n = Random.Range(0, shuffleMessage2.Count);
            var key = string.Format("Daily2_{0}", intervals2[i]);
            Alarm.Register(key, title, shuffleMessage2[n], GetFireTickAfterDays(intervals2[i] + offset), false);
            shuffleMessage2.RemoveAt(n);
        }
    }

    static DateTime GetFireTickAfterDays(int days)
    {
        DateTime date = DateTime.Now.AddDays(days);
        // Random.Range with int arguments excludes the upper bound, so the minute is 0 to 15.
        int randomMinute = Random.Range(0, 16);
        return new DateTime(date.Year, date.Month, date.Day, DAILY_ALARM_HOUR, randomMinute, 0);
    }

    public static void AllUnRegister()
    {
        Alarm.AllUnregister();
    }
    public static void Unregister()
    {
        Alarm.Unregister("HexaAlarm");
        PlayerPrefs.SetString("ALARM_FIRE_DATE", string.Empty);
        PlayerPrefs.Save();
    }
}
