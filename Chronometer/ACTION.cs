/*
 * Fixed set of labels for menu buttons, tab titles and popup headings. The private constructor
 * means only the static instances below can exist. The implicit conversion to string lets each
 * instance stand wherever text is expected, so a popup reply or a tab title can be compared with
 * it as text. Some labels differ from the member name: Timer's text is "AMRAP" and Stopwatch's is
 * "For Time".
 */
using System;

namespace Chronometer
{
    public sealed class ACTION
    {
        private readonly string value;

        private ACTION(String value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }

        public static implicit operator String(ACTION a)
        {
            return a.ToString();
        }

        public static readonly ACTION Clock = new ACTION("Clock");
        public static readonly ACTION Stopwatch = new ACTION("For Time");
        public static readonly ACTION Timer = new ACTION("AMRAP");
        public static readonly ACTION Intervals = new ACTION("Intervals");
        public static readonly ACTION Settings = new ACTION("Settings");
        public static readonly ACTION About = new ACTION("About");
        public static readonly ACTION RoundsCounter = new ACTION("Rounds counter");
        public static readonly ACTION TimeCap = new ACTION("Time cap");
        public static readonly ACTION Help = new ACTION("Help");
        public static readonly ACTION Rate = new ACTION("Rate Echo Timer");
        public static readonly ACTION ShareWorkout = new ACTION("Share Workout");
        public static readonly ACTION ShareApp = new ACTION("Share App");
    }
}
