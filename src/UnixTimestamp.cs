/*
 * A point in time as seconds since 1970-01-01 UTC, made by an explicit conversion from DateTime.
 */
using System;

public struct UnixTimestamp
{
    private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    private readonly double totalSeconds;

    private UnixTimestamp(double totalSeconds)
    {
        this.totalSeconds = totalSeconds;
    }

    public double TotalSeconds
    {
        get
        {
            return this.totalSeconds;
        }
    }

    public static explicit operator UnixTimestamp(DateTime dateTime)
    {
        return new UnixTimestamp((dateTime.ToUniversalTime() - epoch).TotalSeconds);
    }
}
