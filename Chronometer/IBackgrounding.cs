/*
 * Contract to begin a background task that runs an action, then end it.
 */
using System;

namespace Chronometer
{
    public interface IBackgrounding
    {
        void BeginBackgroundTask (Action execute);
        void EndBackgroundTask ();
    }
}
