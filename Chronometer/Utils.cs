/*
 * Time and text helpers used across the app. The tick helpers treat a duration in ticks as a
 * DateTime and read its fields, so each returns a part of the time rather than a total across all
 * units. The epoch helpers convert between DateTime and seconds since 1970 UTC, and
 * GetContentJsonFile reads an embedded resource as text.
 */
using System;
using System.IO;
using System.Reflection;
using static System.Math;
using static System.Convert;
using static System.String;

namespace Chronometer
{
    public static class Utils
    {
        /// <summary>
        /// Rounds to the nearest whole second using Math.Round's default round-half-to-even rule:
        /// 25,000,000 ticks (2.5 s) gives 20,000,000, while 35,000,000 gives 40,000,000.
        /// </summary>
        public static long RoundTicks(long ticks)
        {
            return ((long)Round(ticks / (double)TimeSpan.TicksPerSecond)) * TimeSpan.TicksPerSecond;
        }

        public static long DateTimeToSeconds(DateTime? date)
        {
            // Casting a null date throws InvalidOperationException. The date is converted to UTC
            // before the epoch is subtracted, and Convert.ToInt64 rounds away the fractional
            // seconds.
            return ToInt64(((DateTime)date).ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
        }

        public static DateTime SecondsToDateTime(double seconds)
        {
            // The result is converted to local time; the long overload below does the same.
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
        }

        public static DateTime SecondsToDateTime(long seconds)
        {
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(seconds).ToLocalTime();
        }

        public static long TicksToTotalSeconds(long ticks)
        {
            // Returns only the seconds field, 0 to 59, so 90 seconds of ticks gives 30.
            return new DateTime(ticks).Second;
        }

        public static long TicksToTotalMinutes(long ticks)
        {
            var time = new DateTime(ticks);
            var hour = time.Hour;
            // Hours times 60 plus minutes, with whole days dropped: 25 hours of ticks gives 60.
            return time.Minute + (hour * 60);
        }

        public static long TicksToMinutes(long ticks)
        {
            return new DateTime(ticks).Minute;
        }

        public static long TicksToHours(long ticks)
        {
            return new DateTime(ticks).Hour;
        }

        public static string Normalize(this string text)
        {
            // Lower-casing first lets capital accented vowels reach the replacements too; other
            // accents are left as they are.
            return text.ToLower()
                .Replace("á", "a")
                .Replace("é", "e")
                .Replace("í", "i")
                .Replace("ó", "o")
                .Replace("ú", "u");
        }

        public static string GetContentJsonFile(string filename)
        {
            // Resources are looked up by manifest name in the assembly that defines App, such as
            // "Chronometer.changelog.json" for the changelog.
            var assembly = typeof(App).GetTypeInfo().Assembly;
            var stream = assembly.GetManifestResourceStream(filename);

            var text = Empty;
            using (var reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }

            return text;
        }
    }
}
