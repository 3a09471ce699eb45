/*
 * Splash screen that shows "ECHO" in lime and "TIMER" in red side by side, sized to fit the
 * current resolution, then replaces itself with the app's tabbed page after three seconds. The
 * labels stay hidden until a positive font size is found. OnAppearing tries first, and
 * OnSizeAllocated retries while either label is hidden, after the base class has updated
 * App.Current.Resolution. The launch count is recorded on appearing, and on Android the
 * execution-time check runs when the page disappears.
 */
using System;
using Xamarin.Forms;

namespace Chronometer
{
    public class SplashPage : BaseContentPage<SplashViewModel>
    {
        Label title1;
        Label title2;

        public SplashPage()
        {
            this.BackgroundColor = Color.Black;

            // End and Start alignment with zero spacing make the two words meet in the centre of
            // the row.
            this.title1 = new Label()
            {
                Text = "ECHO",
                FontFamily = Device.OnPlatform(iOS: "Digital-7Mono", Android: "digital7_mono", WinPhone: null),
                TextColor = Color.Lime,
                FontSize = 36,
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.End,
                IsVisible = false
            };

            this.title2 = new Label()
            {
                Text = "TIMER",
                FontFamily = Device.OnPlatform(iOS: "Digital-7Mono", Android: "digital7_mono", WinPhone: null),
                TextColor = Color.Red,
                FontSize = 36,
                HorizontalTextAlignment = Xamarin.Forms.TextAlignment.Start,
                IsVisible = false
            };

            this.Content = new StackLayout
            {
                BackgroundColor = Color.Black,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children =
                {
                    new StackLayout() {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Spacing = 0,
                        Orientation = StackOrientation.Horizontal,
                        Children =
                        {
                            title1,
                            title2
                        }
                    }
                }
            };
        }

        /// <summary>
        /// The launch count, which loads the settings first, is fired as a command, so the font
        /// sizing and the 3-second timer below do not wait for it. A second load beside it could
        /// finish last and put back the settings read before the count.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Register app launch.
            ViewModel.RegisterLaunchCommand.Execute(null);

            // Fits the whole "ECHO TIMER" string to App.Current.Resolution. A non-positive result
            // leaves both labels hidden for OnSizeAllocated to retry.
            double newFontSize = DependencyService.Get<IText>().getFittestFontSize("ECHO TIMER", Device.OnPlatform(iOS: "Digital-7Mono", Android: "digital7_mono", WinPhone: null), App.Current.Resolution);

            if (newFontSize > 0)
            {
                title1.FontSize = newFontSize;
                title2.FontSize = newFontSize;
                title1.IsVisible = true;
                title2.IsVisible = true;
            }

            // Returning false makes this a one-shot timer: after three seconds the main page is
            // replaced once and the timer stops.
            Device.StartTimer(TimeSpan.FromSeconds(3), () =>
            {
                TabbedPage tabPage = App.Current.CreateTabbedPage();
                Application.Current.MainPage = tabPage;

                return false;
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // On iOS the same check runs from the clock page's OnAppearing instead.
            if (Device.RuntimePlatform == Device.Android)
            {
                ViewModel.CheckExecutionTimeCommand.Execute(null);
            }
        }

        // Override required for SizeChanged not implemented in Forms.
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // base.OnSizeAllocated has already set Resolution from the new width, so a retry sees
            // the updated value. Once both labels are visible, later resizes keep the font size.
            if (!title1.IsVisible || !title2.IsVisible) {
                double newFontSize = DependencyService.Get<IText>().getFittestFontSize("ECHO TIMER", Device.OnPlatform(iOS: "Digital-7Mono", Android: "digital7_mono", WinPhone: null), App.Current.Resolution);

                if (newFontSize > 0)
                {
                    title1.FontSize = newFontSize;
                    title2.FontSize = newFontSize;
                    title1.IsVisible = true;
                    title2.IsVisible = true;
                }
                
            }
        }
    }
}
