/*
 * Timer states, with a countdown state next to stopped, started and paused.
 */
namespace Chronometer
{
    public enum STATUS
    {
        Stopped,
        Started,
        Paused,
        Countdown
    }
}
