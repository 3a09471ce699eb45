/*
 * Checks that a zero time cap, zero working time or zero rounds reopens the same prompt, while
 * AMRAP's Set with no time just closes.
 */
using Xunit;

namespace Chronometer.Tests
{
    public class RefusalTests
    {
        [Fact]
        public void ZeroTimeCapWorkingTimeAndRoundsAreAskedAgain()
        {
            var output = HostProcess.Run(HostProcess.DataHome(), @"wait 4
tab For Time
tap
Time cap
Set
Dismiss
tab AMRAP
tap
Set
tab Intervals
tap
Custom intervals
Set
+1 sec
Set
Set
Set
-1 round
Set");

            // Two copies: the first prompt, and the one reopened after Set at 00:00.
            Assert.Equal(2, CountOf(output, "popup: Time cap (00:00)"));
            // AMRAP's Set with no time just closes.
            Assert.DoesNotContain("popup: Timer (00:00) [Start]", output);
            Assert.Equal(2, CountOf(output, "popup: Working time (00:00)"));
            Assert.Equal(2, CountOf(output, "popup: Number of rounds (0)"));
            // Nothing may follow the prompt at -1 rounds, so no screen line comes after the last
            // Set.
            Assert.EndsWith("popup: Number of rounds (-1) [Set] [+1 round] [-1 round] [Dismiss]\n", output);
        }

        /// <summary>
        /// n occurrences split the text into n+1 pieces; two matches give 3 pieces, so the count is
        /// 2.
        /// </summary>
        static int CountOf(string text, string part) => text.Split(part).Length - 1;
    }
}
