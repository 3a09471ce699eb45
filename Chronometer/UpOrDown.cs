/*
 * Named wrapper for a direction flag that converts implicitly to bool: Up is true, Down is false,
 * and the public constructor also yields false.
 */
using System;

namespace Chronometer
{
    public sealed class UpOrDown
    {
        private readonly bool value;

        public UpOrDown() { this.value = false; }

        private UpOrDown(bool value)
        {
            this.value = value;
        }

        public static implicit operator Boolean(UpOrDown option)
        {
            return option.value;
        }

        public static readonly UpOrDown Up = new UpOrDown(true);
        public static readonly UpOrDown Down = new UpOrDown(false);
    }
}
