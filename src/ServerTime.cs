/*
 * Tracks how far the device clock is from the server's and shifts local time by that offset.
 * SetTime converts a server timestamp with ZenleTiaUtils.JavaTimeStampToDateTime and keeps the
 * whole-second difference. GetDateTime and GetLeftTimeToEndTime subtract that difference from
 * DateTime.Now, so they return plain device time until a positive timestamp arrives.
 */
using System;
using Zenletia.Support;
using UnityEngine;

public static class ServerTime
{
    #region parameters
    private static long serverTime;
    private static long diffSeconds;
    private static long lastDiffSeconds;
    #endregion
    #region public methods
    public static void SetTime(long _serverTime)
    {
        if (_serverTime <= 0)
            return;

        serverTime = _serverTime;
        DateTime netTime = ZenleTiaUtils.JavaTimeStampToDateTime(_serverTime);
        // This is positive when the device runs ahead. For example, device 12:00:30 against server
        // 12:00:00 gives 30.
        diffSeconds = (long)(DateTime.Now - netTime).TotalSeconds;

        // The first call compares against 0, so any starting offset over 5 seconds logs once.
        if (Math.Abs(diffSeconds - lastDiffSeconds) > 5)
        {
            Zenletia.Support.TLog.LogWarning("server diff time: ", GetPrintTime(diffSeconds));
        }
        lastDiffSeconds = diffSeconds;
    }

    public static DateTime GetDateTime()
    {
        var current = DateTime.Now;
        current = current.AddSeconds(-diffSeconds);
        return current;
    }

    public static TimeSpan GetLeftTimeToEndTime(long endTime)
    {
        return ZenleTiaUtils.JavaTimeStampToDateTime(endTime) - GetDateTime();
    }

    static string GetPrintTime(long seconds)
    {
        TimeSpan time = TimeSpan.FromSeconds(seconds);
        return string.Format("{0}d {1}h {2}m {3}s", time.Days, time.Hours, time.Minutes, time.Seconds);
    }
    #endregion
}
