/*
 * Same closed-label pattern as ACTION for the run-control choices Start, Pause, Resume and Stop:
 * only these four instances exist, and each converts implicitly to its text.
 */
using System;

namespace Chronometer
{
    public sealed class OPTION
    {
        private readonly string value;

        private OPTION(String value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            return value;
        }

        public static implicit operator String(OPTION a)
        {
            return a.ToString();
        }

        public static readonly OPTION Start = new OPTION("Start");
        public static readonly OPTION Pause = new OPTION("Pause");
        public static readonly OPTION Resume = new OPTION("Resume");
        public static readonly OPTION Stop = new OPTION("Stop");
    }
}
