/*
 * Converts the current UTC time to whole seconds since the Unix epoch, and turns a count of
 * seconds into a short label in its largest units.
 */
using UnityEngine;
using System;

public static class TimeUtils
{
    static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
 
   
    public static int GetGMTInSec()
    {
        return (int) (DateTime.UtcNow - UnixEpoch).TotalSeconds;
    }
    public static string ConvertSecondsToString(int sec)
    {
        int days = Mathf.FloorToInt(sec / 86400);
        sec -= days * 24 * 3600;

        int hours = Mathf.FloorToInt(sec / 3600);
        sec -= hours * 3600;
        int minutes = Mathf.FloorToInt(sec / 60);
        sec -= minutes * 60;
        // Only the largest nonzero unit decides the format. For example, 90061 splits into 1 day,
        // 1 hour, 1 minute and 1 second, and so returns "1d 1h".
        if (days > 0)
        {
            return String.Format("{0}d {1}h", days, hours);
        } else if (hours > 0)
        {
            return String.Format("{0}h {1}m", hours, minutes);
        } else if (minutes > 0)
        {
            return String.Format("{0}m", minutes);
        }
        return String.Format("{0}s", sec);
    }
}
