// Stands in for the phone's platform: its one UI thread, which runs posted work, async continuations and timers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Host
{
    public sealed class UiThread : SynchronizationContext
    {
        sealed class Timer
        {
            public DateTime Due;
            public TimeSpan Interval;
            public Func<bool> Callback;
        }

        readonly object gate = new object();
        readonly Queue<Action> work = new Queue<Action>();
        readonly List<Timer> timers = new List<Timer>();
        readonly Thread thread;
        bool busy;

        public UiThread()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "UI" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        /// <summary>
        /// Runs the callback on the UI thread and waits for it.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Enqueue(() =>
                {
                    try { d(state); }
                    finally { done.Set(); }
                });
                done.Wait();
            }
        }

        public void Enqueue(Action action)
        {
            lock (gate)
            {
                work.Enqueue(action);
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Calls back every interval while the callback returns true.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (gate)
            {
                timers.Add(new Timer { Due = DateTime.UtcNow + interval, Interval = interval, Callback = callback });
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Returns once nothing is left to run, timers aside: no posted work, none running and
        /// none queued on the thread pool (where the app loads its files), for 50 ms on end.
        /// </summary>
        public void WaitIdle()
        {
            for (int quiet = 0; quiet < 5;)
            {
                Thread.Sleep(10);
                lock (gate)
                {
                    quiet = work.Count == 0 && !busy && ThreadPool.PendingWorkItemCount == 0 ? quiet + 1 : 0;
                }
            }
        }

        void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action next = null;
                lock (gate)
                {
                    while (next == null)
                    {
                        var now = DateTime.UtcNow;
                        var timer = timers.OrderBy(t => t.Due).FirstOrDefault();
                        if (work.Count > 0)
                        {
                            next = work.Dequeue();
                        }
                        else if (timer != null && timer.Due <= now)
                        {
                            timers.Remove(timer);
                            next = () =>
                            {
                                if (timer.Callback())
                                {
                                    lock (gate)
                                    {
                                        timer.Due += timer.Interval;
                                        timers.Add(timer);
                                    }
                                }
                            };
                        }
                        else
                        {
                            Monitor.Wait(gate, timer == null ? Timeout.InfiniteTimeSpan : timer.Due - now);
                        }
                    }
                    busy = true;
                }
                try
                {
                    next();
                }
                catch (Exception e)
                {
                    // An exception nothing catches ends the app, as on a phone.
                    Console.WriteLine($"crash: {e}");
                    Environment.Exit(1);
                }
                lock (gate)
                {
                    busy = false;
                }
            }
        }
    }
}
