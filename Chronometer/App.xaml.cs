/*
 * Application entry point. The constructor records version history for the launch checks and shows
 * the splash page. On start and on resume it cancels local notification 1 and prepares
 * text-to-speech. On start it also checks whether any of the three timer view models is already
 * running, and if so replaces the main page with the tabbed layout opened on that timer's tab. The
 * static strings feed the store, help and share actions in the view models, and RequestRateAsync
 * keeps asking for a store rating until the user accepts.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Extensions;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Task = System.Threading.Tasks.Task;
using Xamarin.Forms;

namespace Chronometer
{
    public partial class App : Application
    {

        /// <summary>
        /// Links and share texts read by the rate, help and share methods of BaseViewModel and by
        /// RequestRateAsync below.
        /// </summary>
        public static string APP_NAME = "Echo Timer";
        public static String DONATE_URI = "https://www.paypal.com/cgi-bin/webscr?cmd=_donations&business=YOUR_PAYPAL_BUSINESS_ID&currency_code=EUR&source=url";
        public static String RATE_GOOGLEPLAY_URI = "https://play.google.com/store/apps/details?id=YOUR_ANDROID_PACKAGE_ID";
        public static String RATE_APPSTORE_URI = "https://apps.apple.com/us/app/echo-timer/idYOUR_APPSTORE_ID?action=write-review";
        public static String HELPANDROID_YOUTUBE_URI = "https://www.youtube.com/playlist?list=YOUR_ANDROID_HELP_PLAYLIST_ID";
        public static String HELPIOS_YOUTUBE_URI = "https://www.youtube.com/playlist?list=YOUR_IOS_HELP_PLAYLIST_ID";
        public static String ECHOTIMER_SHAREWORKOUT_QUESTION = "Let the people know you are rocking it!";
        public static String ECHOTIMER_SHAREWORKOUT_TITLE = "I just completed this workout with Echo Timer!";
        public static String ECHOTIMER_SHAREAPP_TITLE = "I'm using Echo Timer to improve my workouts!";
        public static String ECHOTIMER_SHARE_LINKS = "High-resolution timer for your CrossFit® workouts.\nGet it on Google Play and App Store\nhttp://links.example/workout-timer \nwww.workout-timer.example";

        public double Resolution { get; set; }

        /// <summary>
        /// Hides Application.Current with a typed version; the cast throws if the running
        /// application is not an App.
        /// </summary>
        public static new App Current => (App)Application.Current;
        /// <summary>
        /// False after start and resume, true after sleep; only these three handlers set it.
        /// </summary>
        public bool InBackground { get; private set; }

        public App()
        {
            InitializeComponent();

            // Has to run before CheckExecutionTimeAsync reads the first-launch flags and the
            // previous build.
            VersionTracking.Track();

            MainPage = new SplashPage();
        }

        protected override void OnStart()
        {
            InBackground = false;
            // Clears local notification 1 whenever the app comes to the foreground; OnResume
            // repeats this and the speech setup.
            DependencyService.Get<ILocalNotifications>().Cancel(1);
            DependencyService.Get<ITextToSpeech>().Initialize();

            string action = GetRunningAction();

            // Empty means no timer is running, so the splash page set in the constructor stays in
            // place.
            if (action != string.Empty)
            {
                var tabbed = CreateTabbedPage();
                // The tab titles come from the same ACTION labels that GetRunningAction returns,
                // so First always finds a match.
                tabbed.CurrentPage = tabbed.Children.First(p => p.Title == action);

                MainPage = tabbed;
            }
        }

        protected override void OnSleep()
        {
            InBackground = true;
        }

        protected override void OnResume()
        {
            InBackground = false;

            DependencyService.Get<ILocalNotifications>().Cancel(1);
            DependencyService.Get<ITextToSpeech>().Initialize();
        }

        /// <summary>
        /// Checks the stopwatch, then the timer, then the intervals view model and returns the
        /// label of the first one whose Status is Started. A null resolve fails the ?. test and is
        /// skipped.
        /// </summary>
        public string GetRunningAction()
        {
            StopwatchViewModel stopwatchViewModel = ServiceLocator.Instance.Resolve<StopwatchViewModel>();
            if (stopwatchViewModel?.Status == STATUS.Started)
            {
                return ACTION.Stopwatch;
            }

            TimerViewModel timerViewModel = ServiceLocator.Instance.Resolve<TimerViewModel>();
            if (timerViewModel?.Status == STATUS.Started)
            {
                return ACTION.Timer;
            }

            IntervalsViewModel intervalsViewModel = ServiceLocator.Instance.Resolve<IntervalsViewModel>();
            if (intervalsViewModel?.Status == STATUS.Started)
            {
                return ACTION.Intervals;
            }

            return string.Empty;
        }

        public TabbedPage CreateTabbedPage()
        {
            // Only the clock page is wrapped in a navigation page, with its bar hidden; the other
            // three tabs are plain pages.
            NavigationPage clockPage = new NavigationPage(new ClockPage()) { Title = "Clock" };
            NavigationPage.SetHasNavigationBar(clockPage, false);

            TabbedPage tabbedPage = new TabbedPage { BarBackgroundColor = Color.Black };
            tabbedPage.Children.Add(clockPage);
            tabbedPage.Children.Add(new StopwatchPage { Title = ACTION.Stopwatch });
            tabbedPage.Children.Add(new TimerPage { Title = ACTION.Timer });
            tabbedPage.Children.Add(new IntervalsPage { Title = ACTION.Intervals });
            // Icons are assigned by index, so they depend on the order in which the four pages
            // were added above.
            tabbedPage.Children[0].Icon = "clock_active.png";
            tabbedPage.Children[1].Icon = "stopwatch_active.png";
            tabbedPage.Children[2].Icon = "timer_active.png";
            tabbedPage.Children[3].Icon = "intervals_active.png";

            return tabbedPage;
        }

        public async Task RequestRateAsync()
        {
            // Once AlreadyRated is set, later calls do nothing. "Not Now" saves nothing, so the
            // question returns on the next call. Platforms other than Android and iOS get no
            // prompt.
            if (!DataManager.Instance.Settings.AlreadyRated)
            {
                if (Device.RuntimePlatform == "Android")
                {
                    var response = await MainPage.DisplayAlert("Enjoying Echo Timer?", "Please consider to rate it on Google Play to support us.", "Yes!", "Not Now");

                    if (response == true)
                    {
                        // The flag is saved before the store page opens, so the prompt stays
                        // retired even if opening the browser throws.
                        DataManager.Instance.Settings.AlreadyRated = true;
                        await DataManager.Instance.SaveSettingsAsync();

                        await Browser.OpenAsync(RATE_GOOGLEPLAY_URI);
                    }
                }
                else if (Device.RuntimePlatform == "iOS")
                {
                    var response = await MainPage.DisplayAlert("Enjoying Echo Timer?", "Please consider to rate it on App Store to support us.", "Yes!", "Not Now");

                    if (response == true)
                    {
                        DataManager.Instance.Settings.AlreadyRated = true;
                        await DataManager.Instance.SaveSettingsAsync();

                        await Browser.OpenAsync(RATE_APPSTORE_URI);
                    }
                }
            }
        }
    }
}
