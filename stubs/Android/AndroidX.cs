// Stands in for AndroidX.AppCompat: AppCompatActivity, the activity's Toolbar (a menu inflated from the app's
// Resources/menu/<name>.xml) and SearchView (the phone types into it with Type/Submit/Collapse).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Headless = Xamarin.Forms.Platform.Android.Headless;

namespace AndroidX.AppCompat.App
{
    public partial class AppCompatActivity : Android.App.Activity
    {
        /// <summary>
        /// Unlike AppCompatActivity, which also makes the toolbar the activity's action bar, this
        /// stub only hands the toolbar to AddView.
        /// </summary>
        public virtual void SetSupportActionBar(AndroidX.AppCompat.Widget.Toolbar toolbar) => AddView(toolbar);
    }
}

namespace AndroidX.AppCompat.Widget
{
    public partial class Toolbar : Android.Views.View
    {
        public Toolbar(Context context) : base(context) { Menu = new MenuBuilder(context); }

        public IMenu Menu { get; }
        public string Title { get; set; }

        /// <summary>Adds the items of the app's Resources/menu/&lt;name&gt;.xml, name = the Resource.Menu field with value resId.</summary>
        public void InflateMenu(int resId) => Headless.Resources.InflateMenu((MenuBuilder)Menu, resId);

        /// <summary>Collapses the expanded action view, if any.</summary>
        public void CollapseActionView()
        {
            foreach (var item in ((MenuBuilder)Menu).Items.Where(i => i.IsActionViewExpanded).ToList())
                item.CollapseActionView();
        }
    }

    /// <summary>The toolbar's menu (androidx.appcompat.view.menu.MenuBuilder).</summary>
    public partial class MenuBuilder : Java.Lang.Object, IMenu
    {
        internal readonly List<MenuItemImpl> Items = new List<MenuItemImpl>();
        private readonly Context _context;
        public MenuBuilder(Context context) { _context = context; }
        internal Context Context => _context;

        public IMenuItem FindItem(int id) => Items.FirstOrDefault(i => i.Matches(id));
        public int Size() => Items.Count;
        public IMenuItem GetItem(int index) => Items[index];
        public void RemoveItem(int id) { var item = Items.FirstOrDefault(i => i.Matches(id)); if (item != null) Items.Remove(item); }
        public void Clear() => Items.Clear();
        internal void Add(MenuItemImpl item) => Items.Add(item);
    }

    /// <summary>A toolbar menu item (androidx.appcompat.view.menu.MenuItemImpl).</summary>
    public partial class MenuItemImpl : Java.Lang.Object, IMenuItem
    {
        private IMenuItemOnActionExpandListener _expandListener;

        internal MenuItemImpl(string idName, int itemId, string title, Android.Views.View actionView, bool visible)
        {
            IdName = idName; ItemId = itemId; Title = title; ActionView = actionView; IsVisible = visible;
            if (actionView is SearchView sv) sv.Item = this;
        }

        public string IdName { get; }
        public int ItemId { get; }
        public string Title { get; }
        public Android.Views.View ActionView { get; }
        public bool IsVisible { get; private set; }
        public bool IsActionViewExpanded { get; private set; }

        internal bool Matches(int id) => id == ItemId || (IdName != null && Headless.Resources.Names("Id", id).Contains(IdName));

        public IMenuItem SetVisible(bool visible) { IsVisible = visible; return this; }
        public IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener) { _expandListener = listener; return this; }

        public bool ExpandActionView()
        {
            if (ActionView == null || IsActionViewExpanded) return false;
            if (_expandListener != null && !_expandListener.OnMenuItemActionExpand(this)) return false;
            IsActionViewExpanded = true;
            return true;
        }

        public bool CollapseActionView()
        {
            if (!IsActionViewExpanded) return false;
            if (_expandListener != null && !_expandListener.OnMenuItemActionCollapse(this)) return false;
            IsActionViewExpanded = false;
            return true;
        }

        public override string ToString() => Title ?? IdName;
    }

    public partial class SearchView : Android.Views.View
    {
        public SearchView(Context context) : base(context) { }

        internal MenuItemImpl Item { get; set; }
        public string Query { get; private set; } = string.Empty;
        /// <summary>
        /// These values are only stored and nothing here reads them, unlike SearchView, which
        /// applies them to its text box.
        /// </summary>
        public int ImeOptions { get; set; }
        public int InputType { get; set; }
        public int MaxWidth { get; set; }

        /// <summary>
        /// Nothing here reads the Handled value a subscriber sets. The Xamarin binding returns it
        /// to SearchView, where false lets the default action run.
        /// </summary>
        public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
        public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

        /// <summary>Sets the text; a change raises QueryTextChange, submit then raises QueryTextSubmit.</summary>
        public void SetQuery(string query, bool submit)
        {
            query ??= string.Empty;
            if (query != Query)
            {
                Query = query;
                QueryTextChange?.Invoke(this, new QueryTextChangeEventArgs(false, query));
            }
            // This stub submits even an empty query, unlike Android's SearchView, which submits
            // only non-empty text.
            if (submit) QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(false, Query));
        }

        /// <summary>The phone types: the box's text becomes text (one change event), on the UI thread.</summary>
        public void Type(string text) => OnUi(() => SetQuery(text, false));

        /// <summary>The phone presses the keyboard's search key.</summary>
        public void Submit() => OnUi(() => QueryTextSubmit?.Invoke(this, new QueryTextSubmitEventArgs(false, Query)));

        /// <summary>The phone presses the box's back arrow: its menu item collapses.</summary>
        public void Collapse() => OnUi(() => Item?.CollapseActionView());

        static void OnUi(Action action) { if (Headless.IsUiThread) action(); else Headless.Run(action); }

        public partial class QueryTextChangeEventArgs : EventArgs
        {
            public QueryTextChangeEventArgs(bool handled, string newText) { Handled = handled; NewText = newText; }
            public bool Handled { get; set; }
            public string NewText { get; }
        }

        public partial class QueryTextSubmitEventArgs : EventArgs
        {
            public QueryTextSubmitEventArgs(bool handled, string query) { Handled = handled; Query = query; }
            public bool Handled { get; set; }
            public string Query { get; }
        }
    }
}
