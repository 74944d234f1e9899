/*
 * Formats a time in seconds as fixed-width digit strings (HH:MM:SS, MM:SS and MM:SS:cc) by
 * overwriting digit slots in reused StringBuilders instead of building new strings from format
 * patterns. Each format has its own static builder, and its colons come from the builder's initial
 * text. The two whole-second formats remember the last rounded input and return the builder's
 * current text when the same value arrives again. The centisecond format recomputes on every call.
 * All of this state is static and shared by every caller.
 */
using System.Text;

using UnityEngine;

public static class TimeToStringUtil
{
    const int SECONDS_PER_HOUR = 3600;
    const int SECONDS_PER_MINUTE = 60;
    const int MILISECONDS_PER_MINUTE = 60000;
    const int MILISECONDS_PER_SECOND = 1000;
    const int DIGITS = 10;

    /// <summary>
    /// 99*3600 + 59*60 + 59 = 356399 seconds, the largest value whose hours still fit in two digits
    /// (99:59:59).
    /// </summary>
    const int MAXIMUM_SECONDS_HHMMSS = 99 * SECONDS_PER_HOUR + 59 * SECONDS_PER_MINUTE + 59;
    const int MAXIMUM_SECONDS_MMSS = 99 * 60 + 59;
    /// <summary>
    /// 99:59.999 expressed in milliseconds, 5999999, so minutes never need a third digit.
    /// </summary>
    const int MAXIMUM_MILISECONDS_MMSSZZ = 99 * 60 * 1000 + 59 * 1000 + 999;

    static char[] numbers = {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
    static StringBuilder timeStringBuilderHHMMSS = new StringBuilder("00:00:00");
    static StringBuilder timeStringBuilderMMSS = new StringBuilder("00:00");
    static StringBuilder timeStringBuilderMMSSZZ = new StringBuilder("00:00:00");
    /// <summary>
    /// Starts at -1 so the first call computes. An input that rounds to -1 would match this, but
    /// the builder then still holds its initial zeros, which is the same text a clamped negative
    /// value produces.
    /// </summary>
    static int lastSecondsHHMMSS = -1;
    static int lastSecondsMMSS = -1;


    /// <summary>
    /// Converts a number of seconds into a HH:MM:SS format
    /// </summary>
    /// <param name="timeInSeconds">A float of seconds to convert</param>
    /// <returns>A string of the timeInSeconds in the form HH:MM:SS</returns>
    public static string SecondsToStringHHMMSS(float timeInSeconds)
    {
        // Rounds up, so 59.2 shows as 00:01:00 and 0.1 shows as 00:00:01; only exact zero or below
        // shows 00:00:00.
        int sec = Mathf.CeilToInt(timeInSeconds);
        if (lastSecondsHHMMSS == sec)
        {
            return timeStringBuilderHHMMSS.ToString();
        }
        // The cache keeps the unclamped value, so two different out-of-range inputs both recompute
        // but still produce the same clamped text.
        lastSecondsHHMMSS = sec;
        if (sec < 0)
        {
            sec = 0;
        }
        if (sec > MAXIMUM_SECONDS_HHMMSS)
        {
            sec = MAXIMUM_SECONDS_HHMMSS;
        }
        // Example: 3725 s gives hours 1 and remainder 125, then minutes 2 and seconds 5, which is
        // written as "01:02:05".
        int hours = sec / SECONDS_PER_HOUR;
        sec %= SECONDS_PER_HOUR;
        int minutes = sec / SECONDS_PER_MINUTE;
        sec %= SECONDS_PER_MINUTE;
        int hoursTeens = hours / 10;
        int hoursOnes = hours % 10;
        int minutesTeens = minutes / 10;
        int minutesOnes = minutes % 10;
        int secondsTeens = sec / 10;
        int secondsOnes = sec % 10;
        // Indices 2 and 5 are never written, so they keep the ':' from the initial "00:00:00".
        timeStringBuilderHHMMSS[0] = numbers[hoursTeens];
        timeStringBuilderHHMMSS[1] = numbers[hoursOnes];

        timeStringBuilderHHMMSS[3] = numbers[minutesTeens];
        timeStringBuilderHHMMSS[4] = numbers[minutesOnes];

        timeStringBuilderHHMMSS[6] = numbers[secondsTeens];
        timeStringBuilderHHMMSS[7] = numbers[secondsOnes];

        return timeStringBuilderHHMMSS.ToString();
    }

    /// <summary>
    /// Converts a number of seconds into a MM:SS format
    /// </summary>
    /// <param name="timeInSeconds">A float of seconds to convert</param>
    /// <returns>A string of the timeInSeconds in the form MM:SS</returns>
    public static string SecondsToStringMMSS(float timeInSeconds)
    {
        int sec = Mathf.CeilToInt(timeInSeconds);
        if (lastSecondsMMSS == sec)
        {
            return timeStringBuilderMMSS.ToString();
        }
        lastSecondsMMSS = sec;
        if (sec < 0)
        {
            sec = 0;
        }
        if (sec > MAXIMUM_SECONDS_MMSS)
        {
            sec = MAXIMUM_SECONDS_MMSS;
        }
        int minutes = sec / SECONDS_PER_MINUTE;
        sec %= SECONDS_PER_MINUTE;
        int minutesTeens = minutes / 10;
        int minutesOnes = minutes % 10;
        int secondsTeens = sec / 10;
        int secondsOnes = sec % 10;

        timeStringBuilderMMSS[0] = numbers[minutesTeens];
        timeStringBuilderMMSS[1] = numbers[minutesOnes];

        timeStringBuilderMMSS[3] = numbers[secondsTeens];
        timeStringBuilderMMSS[4] = numbers[secondsOnes];

        return timeStringBuilderMMSS.ToString();
    }

    /// <summary>
    /// Converts from an float of seconds to a string where the centiseconds are written after the seconds separated with a colon
    /// </summary>
    /// <param name="timeInSeconds">The time in seconds as a float</param>
    /// <returns>The formatted time string</returns>
    public static string SecondsToStringMMSSZZ(float timeInSeconds)
    {
        // Scales before rounding up, so 1.2345 s becomes 1235 ms.
        int milliSec = Mathf.CeilToInt(timeInSeconds*1000);
        if (milliSec < 0)
        {
            milliSec = 0;
        }
        if (milliSec > MAXIMUM_MILISECONDS_MMSSZZ)
        {
            milliSec = MAXIMUM_MILISECONDS_MMSSZZ;
        }
        int minutes = milliSec / MILISECONDS_PER_MINUTE;
        milliSec %= MILISECONDS_PER_MINUTE;
        int seconds = milliSec / MILISECONDS_PER_SECOND;
        milliSec %= MILISECONDS_PER_SECOND;
        int minutesTeens = minutes / 10;
        int minutesOnes = minutes % 10;
        int secondsTeens = seconds / 10;
        int secondsOnes = seconds % 10;
        // Example: 61234 ms gives minutes 1, seconds 1 and remainder 234, so the last slots get 2
        // and 3, giving "01:01:23". The final millisecond digit is dropped, not rounded.
        int centiSecondsTeens = milliSec / 100;
        int milliSecondsOnes = milliSec / 10 % 10;

        timeStringBuilderMMSSZZ[0] = numbers[minutesTeens];
        timeStringBuilderMMSSZZ[1] = numbers[minutesOnes];

        timeStringBuilderMMSSZZ[3] = numbers[secondsTeens];
        timeStringBuilderMMSSZZ[4] = numbers[secondsOnes];

        timeStringBuilderMMSSZZ[6] = numbers[centiSecondsTeens];
        timeStringBuilderMMSSZZ[7] = numbers[milliSecondsOnes];

        return timeStringBuilderMMSSZZ.ToString();
    }
}
