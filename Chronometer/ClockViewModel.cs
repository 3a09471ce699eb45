/*
 * View model for the clock page, labelled "CL", that writes the current DateTime ticks into Clock
 * on start and then every 15 seconds. Stopping cancels the running timer by swapping in a fresh
 * CancellationTokenSource, so a later start gets a live token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Chronometer
{
    public class ClockViewModel : BaseViewModel
    {
        Command startCommand;
        Command stopCommand;

        public ClockViewModel() : base()
        {
            this.Text = "CL";
            this.cancellation = new CancellationTokenSource();
        }

        public override long Clock
        {
            get { return base.Clock; }
            set
            {
                base.Clock = value;
            }
        }

        async Task StartAsync()
        {
            // The timer closes over this local source, not the field. Once StopAsync swaps the
            // field and cancels the old source, this timer returns false at its next tick, while a
            // new start uses the new source.
            var cts = cancellation;

            this.Clock = DateTime.Now.Ticks;

            Device.StartTimer(TimeSpan.FromSeconds(15), () => {

                if (cts.IsCancellationRequested)
                {
                    return false;
                }

                this.Clock = DateTime.Now.Ticks;
                return true;
            });
        }

        public async Task StopAsync()
        {
            Time = 0; // Prevent Wakelock if app is sent to background.

            if (cancellation != null)
            {
                Interlocked.Exchange(ref cancellation, new CancellationTokenSource()).Cancel();
            }
        }

        public Command StartCommand
        {
            get { return startCommand ?? (startCommand = new Command(async () => { await StartAsync(); })); }
        }

        public Command StopCommand
        {
            get { return stopCommand ?? (stopCommand = new Command(async () => { await StopAsync(); })); }
        }

        public override Command TouchCommand => base.TouchCommand;
    }
}
