/*
 * Drives the timer view model from the page's lifecycle: appearing runs its load command and then
 * its start command, and disappearing runs its stop command. On each size allocation it gets from
 * the IText service the font size that fits "dn 00:00" across the page's width and applies it to
 * the four time labels.
 */
using Xamarin.Forms;

namespace Chronometer
{
    public partial class TimerPage : TimerPageXaml
    {
        public TimerPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Settings may have changed in the menu while another tab was shown.
            ViewModel.LoadCommand.Execute(null);
            ViewModel.StartCommand.Execute(null);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            ViewModel.StopCommand.Execute(null);
        }

        // Override required for SizeChanged not implemented in Forms.
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Because the size depends only on the width and this fixed sample, the digits keep
            // one size while the time counts.
            double newFontSize = DependencyService.Get<IText>().getFittestFontSize("dn 00:00", Device.OnPlatform(iOS: "Digital-7Mono", Android: "digital7_mono", WinPhone: null), width);

            lblText.FontSize = newFontSize;
            lblMinutes.FontSize = newFontSize;
            lblSeparator.FontSize = newFontSize;
            lblSeconds.FontSize = newFontSize;
        }
    }
}
