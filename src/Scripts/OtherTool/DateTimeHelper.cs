/*
 * Time helpers for daily reset schedules given as {hour, minute, second} arrays, and for
 * converting between DateTime and epoch-based stamp strings. FindNextDate finds the next scheduled
 * time, and Cross checks whether a current time is still before it. GetTimeStamp(Action) fetches a
 * stamp over the network and passes it to a callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class DateTimeHelper
{
    public static bool Cross(System.DateTime cur, System.DateTime old, List<int[]> times)
    {
        // Cross is true while cur is still before the next boundary after old; it is false once
        // cur reaches that boundary exactly.
        System.DateTime date = FindNextDate(old, times);
        return System.DateTime.Compare(cur, date) < 0;
    }

    /// <summary>
    /// Takes the first entry whose seconds-of-day is strictly greater than old's, so times should
    /// be in ascending order and must not be empty. With {8:00, 18:00}, 10:00 gives 18:00 that day,
    /// and 20:30 wraps to 8:00 the next day.
    /// </summary>
    public static System.DateTime FindNextDate(System.DateTime old, List<int[]> times)
    {
        List<long> timeArr = new List<long>();
        for (int i = 0, imax = times.Count; i < imax; i++)
        {
            int[] ts = times[i];
            timeArr.Add(ts[0] * 3600 + ts[1] * 60 + ts[2]);
        }
        long os = old.Hour * 3600 + old.Minute * 60 + old.Second;
        int index = -1;
        for (int i = 0, imax = timeArr.Count; i < imax; i++)
        {
            if (os < timeArr[i])
            {
                index = i;
                break;
            }
        }
        bool nextDay = false;
        if (index == -1)
        {
            index = 0;
            nextDay = true;
        }
        int[] tempTimes = times[index];
        System.DateTime next = new System.DateTime(old.Year, old.Month, old.Day, tempTimes[0], tempTimes[1], tempTimes[2]);
        if (nextDay)
        {
            next = next.AddDays(1);
        }

        while (System.DateTime.Compare(next, old) < 0)
        {
            next = next.AddDays(1);
        }

        return next;
    }

    public static string GetTimeStamp(System.DateTime dt)
    {
        // Seconds since the epoch converted to local time, rounded to a whole number.
        var totalSeconds = (dt - TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1))).TotalSeconds;
        return Math.Round(totalSeconds).ToString();
    }

    public static System.DateTime GetWorldDate(string timeStamp)
    {
        string ts = timeStamp;
        if (string.IsNullOrEmpty(ts)) ts = "0";

        System.Text.StringBuilder sb = new System.Text.StringBuilder(ts);
        while (sb.Length < 17) sb.Append("0");

        long lTime = long.Parse(sb.ToString());
        System.TimeSpan toNow = new System.TimeSpan(lTime);
        return TimeZone.CurrentTimeZone.ToLocalTime(new System.DateTime(1970, 1, 1)).Add(toNow);
    }

    public static void GetTimeStamp(Action<string> setTimeStamp)
    {
        // With no network the callback gets null at once. Otherwise the request starts one frame
        // later.
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            if(setTimeStamp != null) setTimeStamp(null);
            return;
        }

        System.Action fun = () =>
        {
            LogicHelper.WWWForTimeOut("http://www.hko.gov.hk/cgi-bin/gts/time5a.pr?a=1", 5000, setTimeStamp);
        };

        LogicHelper.WaitOneFrame(fun);
    }

}
