// Stands in for the phone's platform: Xamarin.Forms' platform services and the device services the app asks DependencyService for.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Chronometer;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public static class Platform
    {
        public static UiThread Ui { get; private set; }

        /// <summary>
        /// Starts Xamarin.Forms on a new UI thread and registers the platform's services.
        /// </summary>
        public static void Init(string runtimePlatform)
        {
            Ui = new UiThread();
            Device.PlatformServices = new PlatformServices(runtimePlatform, Ui);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
            DependencyService.RegisterSingleton<IDeserializer>(new Deserializer());
            DependencyService.RegisterSingleton<IFiles>(new Files());
            DependencyService.RegisterSingleton<ITextToSpeech>(new TextToSpeech());
            DependencyService.RegisterSingleton<ILocalNotifications>(new LocalNotifications());
            DependencyService.RegisterSingleton<IText>(new Text());
            DependencyService.RegisterSingleton<IRate>(new Rate());
            DependencyService.RegisterSingleton<IBackgrounding>(new Backgrounding());
        }
    }

    class PlatformServices : IPlatformServices
    {
        readonly UiThread ui;

        public PlatformServices(string runtimePlatform, UiThread ui)
        {
            RuntimePlatform = runtimePlatform;
            this.ui = ui;
        }

        public string RuntimePlatform { get; }

        public bool IsInvokeRequired => !ui.IsCurrent;

        /// <summary>
        /// Always Dark here, where a device reports the theme its user has chosen.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Dark;

        public void BeginInvokeOnMainThread(Action action) => ui.Enqueue(action);

        public void StartTimer(TimeSpan interval, Func<bool> callback) => ui.StartTimer(interval, callback);

        public Ticker CreateTicker() => new NoTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        /// <summary>
        /// These are fixed sizes for every element type, and useOldSizes is ignored; a device takes
        /// them from its own font settings.
        /// </summary>
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Medium: return 16;
                case NamedSize.Large: return 22;
                default: return 14;
            }
        }

        /// <summary>
        /// Every name gives Color.Default, where a device returns its named system colors.
        /// </summary>
        public Color GetNamedColor(string name) => Color.Default;

        /// <summary>
        /// A text's size: its characters at 0.6 of the font size each, one line high.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            // Only Label and Button text is measured, and both constraints are ignored, so text
            // never wraps; a device measures the native view within them.
            string text = (view as Label)?.Text ?? (view as Button)?.Text ?? string.Empty;
            double fontSize = (view as Label)?.FontSize ?? (view as Button)?.FontSize ?? 14;
            return new SizeRequest(new Size(text.Length * fontSize * 0.6, fontSize * 1.2));
        }

        /// <summary>
        /// These throw NotSupportedException, where a device computes the hash, fetches the stream,
        /// opens the store or launches the address.
        /// </summary>
        public string GetHash(string input) => throw new NotSupportedException();

        public string GetMD5Hash(string input) => throw new NotSupportedException();

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => throw new NotSupportedException();

        public void QuitApplication() => Environment.Exit(0);
    }

    /// <summary>
    /// The console draws no animation frames.
    /// </summary>
    class NoTicker : Ticker
    {
        protected override void EnableTimer()
        {
        }

        protected override void DisableTimer()
        {
        }
    }

    class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    /// <summary>
    /// Application.Properties, kept for the process only.
    /// </summary>
    class Deserializer : IDeserializer
    {
        IDictionary<string, object> properties = new Dictionary<string, object>();

        public Task<IDictionary<string, object>> DeserializePropertiesAsync() => Task.FromResult(properties);

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            this.properties = properties;
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// The app's files, in its data folder.
    /// </summary>
    class Files : IFiles
    {
        static string PathOf(string filename) => Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.DoNotVerify), "Chronometer", filename);

        public void SaveText(string filename, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PathOf(filename)));
            File.WriteAllText(PathOf(filename), text);
        }

        public string LoadText(string filename) => File.Exists(PathOf(filename)) ? File.ReadAllText(PathOf(filename)) : string.Empty;

        public void DeleteFile(string filename) => File.Delete(PathOf(filename));
    }

    class TextToSpeech : ITextToSpeech
    {
        public void Initialize()
        {
        }

        public Task Speak(string text, bool restoreMusic)
        {
            Console.WriteLine($"say: {text}");
            return Task.CompletedTask;
        }
    }

    class LocalNotifications : ILocalNotifications
    {
        public int NotificationIconId { get; set; }

        public void Show(string title, string body, int id = 0, bool update = false) => Console.WriteLine($"notification {id}: {title} | {body}");

        public void Cancel(int id) => Console.WriteLine($"notification {id} cancelled");
    }

    /// <summary>
    /// Estimates a digital font's characters at 0.6 of its size wide.
    /// </summary>
    class Text : IText
    {
        public double calculateWidth(string text) => text.Length * 0.6;

        public double getFittestFontSize(string text, string fontFamily, double totalWidth) => totalWidth / calculateWidth(text);
    }

    /// <summary>
    /// The platform's review prompt is the app's own.
    /// </summary>
    class Rate : IRate
    {
        public Task RequestReview() => App.Current.RequestRateAsync();
    }

    class Backgrounding : IBackgrounding
    {
        public void BeginBackgroundTask(Action execute) => execute();

        public void EndBackgroundTask()
        {
        }
    }
}
