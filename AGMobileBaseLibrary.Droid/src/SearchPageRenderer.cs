/*
 * Renders a SearchPage on Android and puts its search box into the activity's toolbar. The page
 * reaches back into the renderer through three delegates set on it, to start search, stop it or
 * ask whether it is active. Starting inflates a menu, hides every item but the search one and
 * expands its SearchView, whose text changes and submits go to the page's StartSearchCommand.
 * Collapsing removes the search item, shows the other items again and calls EndSearch. A layout
 * listener on the toolbar and the orientation checks in OnSizeChanged reopen search while the page
 * still wants it. InitRenderer must store the toolbar resource id before any renderer uses it.
 */
using System;
using XamarinLibrary.Droid;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AutoGRAPHMobile.CustomRenderers;
using XamarinLibrary;
using XamarinLibrary.DeviceOrientation;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Android.Content.Res;
using SearchPage = AutoGRAPHMobile.CustomRenderers.SearchPage;

namespace AGMobileBaseLibrary.Droid
{
    public class SearchPageRenderer : PageRenderer
    {
        public SearchPageRenderer(Context context) : base(context) { }

        /// <summary>
        /// Set once Dispose starts. The toolbar methods then do nothing, because the delegates
        /// stored on the page are never cleared and can still reach this renderer.
        /// </summary>
        private bool _isDispose;
        private DeviceOrientations _deviceOrientations;
        /// <summary>
        /// Shared by every instance and set only by InitRenderer.
        /// </summary>
        private static int idToolbar;
        /// <summary>
        /// Last text seen in the search box. It is put back into the SearchView when search
        /// restarts, and it lets repeated change events with the same text be skipped.
        /// </summary>
        private string _queryText = string.Empty;

        public static void InitRenderer(int resourceIdToolbar)
        {
            idToolbar = resourceIdToolbar;
        }

        /// <summary>
        /// Rotation 0 or 180 is reported as portrait, and any other rotation as landscape.
        /// </summary>
        internal static DeviceOrientations GetOrientation()
        {
            var nativeOrientation = Android.App.Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>().DefaultDisplay.Rotation;
            switch (nativeOrientation)
            {
                case SurfaceOrientation.Rotation0:
                case SurfaceOrientation.Rotation180:
                    return DeviceOrientations.Portrait;
                default:
                    return DeviceOrientations.Landscape;
            }
        }

        /// <summary>
        /// Reopens the search box only when the page is in search mode, is on top of its navigation
        /// stack and the toolbar lacks the search item, so repeated layout passes never inflate the
        /// menu twice.
        /// </summary>
        internal void RestartSearchRenderer()
        {
            if (Element is SearchPage sp && sp.IsStartSearch && sp.IsLastNavigationStack() && !IsActSearchRenderer())
                StartSearchRenderer();
        }

        private ToolbarLayoutChange _toolbarLayoutChange;

        protected override void OnElementChanged(ElementChangedEventArgs<Page> e)
        {
            base.OnElementChanged(e);

            // Only the first attachment of an element is handled; replacing one element with
            // another is ignored.
            if (e?.NewElement == null || e.OldElement != null)
                return;

            if (_toolbarLayoutChange == null)
            {
                _toolbarLayoutChange = new ToolbarLayoutChange(this, idToolbar);
            }

            if (Element is SearchPage page)
            {
                // These delegates are how the shared page drives the native toolbar.
                page.dStartSearch = StartSearchRenderer;
                page.dStopSearch = StopSearchRenderer;
                page.dIsActSearch = IsActSearchRenderer;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Set before the listener is disposed, so callbacks that arrive during teardown find
            // the renderer inactive.
            _isDispose = true;
            if (_toolbarLayoutChange != null)
            {
                _toolbarLayoutChange.Dispose();
                _toolbarLayoutChange = null;
            }
            base.Dispose(disposing);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);

            var currentOrientation = GetOrientation();
            if (_deviceOrientations != currentOrientation)
            {
                _deviceOrientations = currentOrientation;
                // A rotation can rebuild the toolbar, so search is reopened when the page still
                // expects it.
                RestartSearchRenderer();
            }

            // The listener is recreated on each size change so that it attaches to whichever view
            // now carries the toolbar id.
            if (_toolbarLayoutChange != null)
            {
                _toolbarLayoutChange.Dispose();
                _toolbarLayoutChange = new ToolbarLayoutChange(this, idToolbar);
            }
        }

        void searchView_QueryTextSubmit(object sender, SearchView.QueryTextSubmitEventArgs e)
        {
            var page = Element as SearchPage;
            if (e != null && page != null)
            {
                page.StartSearchCommand(e.Query);
                // Marking the event handled stops the SearchView's default submit handling.
                e.Handled = true;
            }
        }

        void searchView_QueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            var page = Element as SearchPage;
            if (page != null && page.IsLastNavigationStack())
            {
                // A search is started only for new text; _queryText is updated only while the page
                // is on top of its stack.
                if (_queryText != e.NewText)
                    page.StartSearchCommand(e.NewText);
                _queryText = e.NewText;
            }
        }

        private bool IsActSearchRenderer()
        {
            if (_isDispose) return false;

            if (Context is Activity act)
            {
                var tb = act.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(idToolbar);
                if (tb != null)
                {
                    // Search counts as active exactly when the search item is present in the
                    // toolbar menu.
                    var smenu = tb.Menu.FindItem(Resource.Id.action_search);
                    return (smenu != null);
                }
            }

            return false;
        }

        private void StopSearchRenderer()
        {
            if (_isDispose) return;

            if (Context is Activity act)
            {
                var tb = act.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(idToolbar);
                if (tb != null)
                {
                    // If the search item is expanded, this also runs the collapse handler set up
                    // in StartSearchRenderer.
                    tb.CollapseActionView();

                    var itemCnt = tb.Menu.Size();
                    for (int i = 0; i < itemCnt; i++)
                        tb.Menu.GetItem(i).SetVisible(true);

                    if (Element is SearchPage page)
                        page.EndSearch();
                }
            }
        }

        private void StartSearchRenderer()
        {
            if (_isDispose) return;

            if (Context is Activity act)
            {
                AndroidX.AppCompat.Widget.Toolbar toolBar;
                IMenuItem searchIMenuItem;

                toolBar = act.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(idToolbar);
                if (toolBar != null)
                {
                    searchIMenuItem = toolBar.Menu.FindItem(Resource.Id.action_search);
                    // When the item already exists, the call does nothing, so starting twice
                    // leaves the open box untouched.
                    if (searchIMenuItem == null)
                    {
                        // The inflated menu adds items other than search, and they are hidden so
                        // that only the search box shows.
                        toolBar.InflateMenu(Resource.Menu.mainmenu);
                        searchIMenuItem = toolBar.Menu.FindItem(Resource.Id.action_search);

                        var itemCnt = toolBar.Menu.Size();
                        for (int i = 0; i < itemCnt; i++)
                        {
                            var ifindItem = toolBar.Menu.GetItem(i);
                            if (ifindItem != searchIMenuItem)
                                ifindItem.SetVisible(false);
                        }

                        var actExpandListener = new OnActionExpandListener();
                        actExpandListener.MenuItemActionExpand += (s_a, e_a) =>
                            { e_a.Handled = true; };
                        actExpandListener.MenuItemCollaspe += (s_c, e_c) =>
                        {
                            // Removing the item makes IsActSearchRenderer report false, so the
                            // next start inflates the menu again.
                            toolBar.Menu.RemoveItem(searchIMenuItem.ItemId);

                            var itemCnt_c = toolBar.Menu.Size();
                            for (int i = 0; i < itemCnt_c; i++)
                                toolBar.Menu.GetItem(i).SetVisible(true);

                            if (Element is SearchPage page)
                                page.EndSearch();

                            e_c.Handled = true;
                        };
                        searchIMenuItem.SetOnActionExpandListener(actExpandListener);

                        var searchView = searchIMenuItem?.ActionView?.JavaCast<SearchView>();
                        // The box is expanded and filled with the saved text before the change
                        // handler is attached, so restoring the text does not fire a search;
                        // passing false to SetQuery also avoids a submit.
                        searchIMenuItem.ExpandActionView();

                        if (searchView != null)
                        {
                            searchView.SetQuery(_queryText, false);
                            searchView.QueryTextChange += searchView_QueryTextChange;
                            searchView.QueryTextSubmit += searchView_QueryTextSubmit;
                            searchView.ImeOptions = (int)Android.Views.InputMethods.ImeAction.Search;
                            searchView.InputType = (int)Android.Text.InputTypes.TextVariationWebEditText;
                            // With no width limit, the box can take up the whole toolbar.
                            searchView.MaxWidth = int.MaxValue;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Watches the toolbar's layout and asks the renderer to reopen search after each layout pass.
    /// It keeps the toolbar id and a flag so that Dispose removes the listener only if it was
    /// actually added.
    /// </summary>
    internal class ToolbarLayoutChange : Java.Lang.Object, Android.Views.View.IOnLayoutChangeListener
    {
        private SearchPageRenderer _searchPageRenderer;
        private bool _isNeedRemoveListener;
        private int _idToolBar;

        internal ToolbarLayoutChange(SearchPageRenderer searchPageRenderer, int idToolbar)
        {
            _idToolBar = idToolbar;
            _searchPageRenderer = searchPageRenderer;
            if (searchPageRenderer.Context is Activity act)
            {
                var tb = act.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(idToolbar);
                if (tb != null)
                {
                    tb.AddOnLayoutChangeListener(this);
                    _isNeedRemoveListener = true;
                }
            }
        }

        public void OnLayoutChange(Android.Views.View v, int left, int top, int right, int bottom, 
                                               int oldLeft, int oldTop, int oldRight, int oldBottom)
        {
            // Runs on every layout pass; the guards in RestartSearchRenderer keep this from
            // inflating the menu again while search is open.
            _searchPageRenderer.RestartSearchRenderer();
        }
        protected override void Dispose(bool disposing)
        {
            // The listener is removed while its handle is still valid, before the base releases
            // it.
            if (_isNeedRemoveListener)
            {
                // The toolbar is found again by id instead of being held, so a toolbar that is
                // gone simply leaves nothing to remove.
                var tb = (_searchPageRenderer.Context as Activity)?.FindViewById<AndroidX.AppCompat.Widget.Toolbar>(_idToolBar);
                tb?.RemoveOnLayoutChangeListener(this);
                _isNeedRemoveListener = false;
            }
            base.Dispose(disposing);
        }

    }
}
