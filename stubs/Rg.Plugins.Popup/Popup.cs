// Stand-in for the popup package: a popup page, the popup stack and the navigation extensions the app calls.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown above the main page.
    /// </summary>
    public class PopupPage : ContentPage
    {
    }
}

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>
    /// The stack of open popups, the top one last.
    /// </summary>
    public interface IPopupNavigation
    {
        IReadOnlyList<Pages.PopupPage> PopupStack { get; }

        Task PushAsync(Pages.PopupPage page, bool animate = true);

        Task PopAsync(bool animate = true);
    }

    public class PopupNavigation : IPopupNavigation
    {
        readonly List<Pages.PopupPage> _stack = new List<Pages.PopupPage>();

        /// <summary>
        /// The one popup stack of the app.
        /// </summary>
        public static IPopupNavigation Instance { get; } = new PopupNavigation();

        public IReadOnlyList<Pages.PopupPage> PopupStack => _stack;

        public Task PushAsync(Pages.PopupPage page, bool animate = true)
        {
            _stack.Add(page);
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_stack.Count > 0)
            {
                var page = _stack[_stack.Count - 1];
                _stack.RemoveAt(_stack.Count - 1);
                page.SendDisappearing();
            }
            return Task.CompletedTask;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation navigation, Pages.PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page, animate);
        }

        public static Task PopPopupAsync(this INavigation navigation, bool animate = true)
        {
            return PopupNavigation.Instance.PopAsync(animate);
        }
    }
}
