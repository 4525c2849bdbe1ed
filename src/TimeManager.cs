using System;

public static class TimeManager
{
    /// <summary>
    /// Now in unix seconds.
    /// </summary>
    public static int GetNowTimeInt()
    {
        return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// Today's local date as a day number (days since 1970-01-01); it changes at local midnight.
    /// </summary>
    public static int GetNowTimeDayInt()
    {
        return (int)(DateTime.Now.Date - new DateTime(1970, 1, 1)).TotalDays;
    }

    /// <summary>
    /// Unix seconds to local time.
    /// </summary>
    public static DateTime TimestampToTime(int timestamp)
    {
        return DateTimeOffset.FromUnixTimeSeconds(timestamp).LocalDateTime;
    }

    /// <summary>
    /// Unix seconds of this moment moved by days; a negative count gives a past day.
    /// </summary>
    public static int GetNextDayTime(int days)
    {
        return GetNowTimeInt() + days * 86400;
    }

    /// <summary>
    /// Seconds as "mm:ss", e.g. 125 gives "02:05".
    /// </summary>
    public static string ConversionDisplayTime(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
    }
}
