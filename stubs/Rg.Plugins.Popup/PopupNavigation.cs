// Stands in for the navigation service of the Rg.Plugins.Popup package (IPopupNavigation,
// PopupNavigation.Instance, NavigationExtensions.PushPopupAsync, Popup.SendBackPressed). Popups
// are kept on one stack, topmost last; the phone stand-in shows PopupStack above the pages.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Contracts
{
    public interface IPopupNavigation
    {
        /// <summary>Open popups, topmost last.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        Task PushAsync(PopupPage page, bool animate = true);

        /// <summary>Closes the topmost popup.</summary>
        Task PopAsync(bool animate = true);

        Task RemovePageAsync(PopupPage page, bool animate = true);
    }
}

namespace Rg.Plugins.Popup.Services
{
    public static class PopupNavigation
    {
        public static IPopupNavigation Instance { get; } = new PopupNavigationImpl();
    }

    /// <summary>
    /// Every change runs on the UI thread; the returned task ends when the change is made and
    /// carries its exception, as the package's async methods do.
    /// </summary>
    internal class PopupNavigationImpl : IPopupNavigation
    {
        readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_popupStack)
                    return _popupStack.ToArray();
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            return OnUiThread(() =>
            {
                if (page == null)
                    throw new ArgumentNullException(nameof(page));
                lock (_popupStack)
                {
                    if (_popupStack.Contains(page))
                        throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
                    _popupStack.Add(page);
                }
                // As on Android, the popup hangs under the main page, so {DynamicResource} and
                // styles resolve while the page stays out of the main page's children.
                var application = Application.Current;
                page.Parent = (Element)application?.MainPage ?? application;
                // What the renderer does: the popup and its views are on screen, laid out over the
                // screen (the main page's size).
                page.IsPlatformEnabled = true;
                foreach (var element in page.Descendants())
                    if (element is VisualElement visual)
                        visual.IsPlatformEnabled = true;
                if (application?.MainPage != null)
                    page.Layout(new Rectangle(Point.Zero, application.MainPage.Bounds.Size));
                page.SendAppearing();
            });
        }

        public Task PopAsync(bool animate = true)
        {
            return OnUiThread(() =>
            {
                PopupPage page;
                lock (_popupStack)
                {
                    if (_popupStack.Count == 0)
                        throw new IndexOutOfRangeException("No Page in PopupStack");
                    page = _popupStack[_popupStack.Count - 1];
                }
                Remove(page);
            });
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            return OnUiThread(() =>
            {
                if (page == null)
                    throw new ArgumentNullException(nameof(page));
                lock (_popupStack)
                {
                    if (!_popupStack.Contains(page))
                        throw new InvalidOperationException("The page has not been pushed yet or has been removed already");
                }
                Remove(page);
            });
        }

        void Remove(PopupPage page)
        {
            lock (_popupStack)
                _popupStack.Remove(page);
            page.SendDisappearing();
            page.Parent = null;
        }

        static Task OnUiThread(Action action)
        {
            var tcs = new TaskCompletionSource<bool>();
            void Run()
            {
                try
                {
                    action();
                    tcs.SetResult(true);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            }

            if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(Run);
            else
                Run();
            return tcs.Task;
        }
    }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class NavigationExtensions
    {
        public static Task PushPopupAsync(this INavigation sender, PopupPage page, bool animate = true)
        {
            return PopupNavigation.Instance.PushAsync(page, animate);
        }
    }
}

namespace Rg.Plugins.Popup
{
    /// <summary>
    /// The activity side of the package: Init at start and the hardware back key.
    /// </summary>
    public static class Popup
    {
        /// <summary>
        /// Nothing to set up without renderers; kept so the activity's start reads as on a phone.
        /// </summary>
        public static void Init(object context)
        {
        }

        /// <summary>
        /// Call from the activity's OnBackPressed. With a popup open the back key goes to the
        /// topmost popup, which closes unless its OnBackButtonPressed returns true; the result is
        /// true then. Without popups backPressedHandler runs (the activity's own back) and the
        /// result is false.
        /// </summary>
        public static bool SendBackPressed(Action backPressedHandler = null)
        {
            var stack = PopupNavigation.Instance.PopupStack;
            if (stack.Count > 0)
            {
                var page = stack[stack.Count - 1];
                if (!page.SendBackButtonPressed())
                    PopupNavigation.Instance.RemovePageAsync(page);
                return true;
            }
            backPressedHandler?.Invoke();
            return false;
        }
    }
}
