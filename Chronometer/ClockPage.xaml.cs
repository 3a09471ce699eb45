using System.CodeDom.Compiler;
using Xamarin.Forms;

namespace Chronometer
{
    public class ClockPage : ClockPageXaml
    {
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private DigitalLabel lblText;
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private DigitalLabel lblClockHours;
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private DigitalLabel lblClockSeparator;
        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private DigitalLabel lblClockMinutes;

        public ClockPage()
        {
            InitializeComponent();

            NavigationPage.SetHasNavigationBar(this, false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            ViewModel.StartCommand.Execute(null);

            if (Device.RuntimePlatform == Device.iOS)
            {
                ViewModel.CheckExecutionTimeCommand.Execute(null);
            }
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

            double newFontSize = DependencyService.Get<IText>().getFittestFontSize("CL 00:00", Device.OnPlatform(iOS: "Digital-7Mono", Android: "digital7_mono", WinPhone: null), width);

            lblText.FontSize = newFontSize;
            lblClockHours.FontSize = newFontSize;
            lblClockSeparator.FontSize = newFontSize;
            lblClockMinutes.FontSize = newFontSize;
        }

        [GeneratedCode("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
        private void InitializeComponent()
        {
            Xamarin.Forms.Xaml.Extensions.LoadFromXaml<ClockPage>(this, typeof(ClockPage));
            this.lblText = this.FindByName<DigitalLabel>("lblText");
            this.lblClockHours = this.FindByName<DigitalLabel>("lblClockHours");
            this.lblClockSeparator = this.FindByName<DigitalLabel>("lblClockSeparator");
            this.lblClockMinutes = this.FindByName<DigitalLabel>("lblClockMinutes");
        }
    }
}
