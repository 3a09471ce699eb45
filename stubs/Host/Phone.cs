// Stands in for the phone's platform: shows the app's pages, popups and alerts on the console and takes the user's commands.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using Chronometer;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    public class Phone
    {
        readonly List<AlertArguments> alerts = new List<AlertArguments>();
        App app;
        Page shown;
        Page shownTab;

        public Phone()
        {
            // Alerts are queued here for the console to answer, oldest first, instead of being
            // shown as native dialogs.
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => alerts.Add(alert));
        }

        /// <summary>
        /// Creates and starts the app, then shows its main page. A running app's workouts live on.
        /// </summary>
        public void Launch()
        {
            if (app != null)
            {
                app.PropertyChanged -= App_PropertyChanged;
            }
            alerts.Clear();
            shown = null;
            app = new App();
            app.SendStart();
            Show(app.MainPage);
            app.PropertyChanged += App_PropertyChanged;
        }

        void App_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage))
            {
                Show(app.MainPage);
            }
        }

        void Show(Page page)
        {
            if (shown is TabbedPage oldTabs)
            {
                oldTabs.CurrentPageChanged -= Tabs_CurrentPageChanged;
            }
            shown?.SendDisappearing();
            shown = page;
            shownTab = (page as TabbedPage)?.CurrentPage;
            Enable(page);
            // Every page is laid out at a fixed 360 by 640, whereas a device lays pages out to its
            // own screen size.
            page.Layout(new Rectangle(0, 0, 360, 640));
            page.SendAppearing();
            if (page is TabbedPage tabs)
            {
                tabs.CurrentPageChanged += Tabs_CurrentPageChanged;
            }
        }

        void Tabs_CurrentPageChanged(object sender, EventArgs e)
        {
            shownTab?.SendDisappearing();
            shownTab = ((TabbedPage)shown).CurrentPage;
            Enable(shownTab);
            shownTab.Layout(new Rectangle(0, 0, 360, 640));
            shownTab.SendAppearing();
        }

        static void Enable(Element element)
        {
            if (element is VisualElement visual)
            {
                // Nothing renders here, so IsPlatformEnabled is set by hand on the page and each
                // logical child; on a device the platform's renderers set it as they create native
                // views.
                visual.IsPlatformEnabled = true;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                Enable(child);
            }
        }

        /// <summary>
        /// Runs one command on the UI thread; false for a line that is no command.
        /// </summary>
        public bool Run(string line)
        {
            var words = line.Split(' ', 2);
            var rest = words.Length > 1 ? words[1] : string.Empty;
            var popups = PopupNavigation.Instance.PopupStack;
            switch (words[0])
            {
                case "tab" when shown is TabbedPage tabs && tabs.Children.Any(p => p.Title == rest):
                    tabs.CurrentPage = tabs.Children.First(p => p.Title == rest);
                    return true;
                case "tap":
                    var tappables = Tappables(Screen()).ToList();
                    int n = 1;
                    if (rest.Length > 0 && !int.TryParse(rest, out n) || n < 1 || n > tappables.Count)
                    {
                        return false;
                    }
                    foreach (var tap in tappables[n - 1].GestureRecognizers.OfType<TapGestureRecognizer>())
                    {
                        tap.SendTapped(tappables[n - 1]);
                    }
                    return true;
                case "back" when popups.Count > 0:
                    PopupNavigation.Instance.PopAsync();
                    return true;
                case "look":
                    return true;
                case "sleep":
                    app.SendSleep();
                    return true;
                case "resume":
                    app.SendResume();
                    return true;
                case "reopen":
                    Launch();
                    return true;
            }
            if (alerts.Count > 0)
            {
                var alert = alerts[0];
                if (line == alert.Accept || line == alert.Cancel)
                {
                    alerts.RemoveAt(0);
                    alert.SetResult(line == alert.Accept);
                    return true;
                }
                return false;
            }
            var button = popups.Count > 0 ? Visible(popups[popups.Count - 1]).OfType<Button>().FirstOrDefault(b => b.Text == line) : null;
            ((IButtonController)button)?.SendClicked();
            return button != null;
        }

        /// <summary>
        /// The visible page: the current tab, or the page a navigation page shows.
        /// </summary>
        Page Screen()
        {
            var page = (shown as TabbedPage)?.CurrentPage ?? shown;
            return (page as NavigationPage)?.CurrentPage ?? page;
        }

        /// <summary>
        /// What the screen shows: the page, then the top popup and the alert, if any.
        /// </summary>
        public string Describe()
        {
            var screen = Screen();
            var title = ((shown as TabbedPage)?.CurrentPage ?? shown).Title ?? screen.GetType().Name;
            var lines = new List<string>();
            var line = $"screen {title}: {Texts(Visible(screen))}";
            int n = 0;
            var tappables = Tappables(screen).Select(v => $"{++n} {Texts(Visible(v))}").ToList();
            if (tappables.Count > 0)
            {
                line += $" tap: {string.Join(" ", tappables)}";
            }
            if (shown is TabbedPage tabs)
            {
                line += $" tabs: {string.Join(" | ", tabs.Children.Select(p => p.Title))}";
            }
            lines.Add(line);
            var popups = PopupNavigation.Instance.PopupStack;
            if (popups.Count > 0)
            {
                var popup = Visible(popups[popups.Count - 1]).ToList();
                var buttons = popup.OfType<Button>().Select(b => $"[{b.Text}]");
                lines.Add($"popup: {string.Join(" ", new[] { Texts(popup) }.Concat(buttons).Where(t => t.Length > 0))}");
            }
            if (alerts.Count > 0)
            {
                var alert = alerts[0];
                var choices = new[] { alert.Accept, alert.Cancel }.Where(b => b != null).Select(b => $"[{b}]");
                lines.Add($"alert: {alert.Title} | {Flat(alert.Message)} {string.Join(" ", choices)}");
            }
            return string.Join(Environment.NewLine, lines);
        }

        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                yield break;
            }
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                foreach (var descendant in Visible(child))
                {
                    yield return descendant;
                }
            }
        }

        static IEnumerable<View> Tappables(Element element) =>
            Visible(element).OfType<View>().Where(v => v.GestureRecognizers.OfType<TapGestureRecognizer>().Any());

        static string Texts(IEnumerable<Element> elements) =>
            string.Join(" ", elements.OfType<Label>().Select(l => Flat(l.Text)).Where(t => t.Length > 0));

        static string Flat(string text) => Regex.Replace(text ?? string.Empty, @"\s+", " ").Trim();
    }
}
