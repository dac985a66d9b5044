using System;
using Android.Views;

namespace XamarinLibrary.Droid
{
    /// <summary>
    /// Turns the expand/collapse callbacks of a menu item's action view into events. The value
    /// returned to Android is the Handled of the event args: true lets the expand or collapse go
    /// ahead, false (also when nobody subscribed) blocks it.
    /// </summary>
    public class OnActionExpandListener : Java.Lang.Object, IMenuItemOnActionExpandListener
    {
        public class MenuItemEventArgs : EventArgs
        {
            public bool Handled { get; set; }
        }

        public event EventHandler<MenuItemEventArgs> MenuItemActionExpand;
        public event EventHandler<MenuItemEventArgs> MenuItemCollaspe;

        public bool OnMenuItemActionExpand(IMenuItem item)
        {
            var e = new MenuItemEventArgs();
            MenuItemActionExpand?.Invoke(this, e);
            return e.Handled;
        }

        public bool OnMenuItemActionCollapse(IMenuItem item)
        {
            var e = new MenuItemEventArgs();
            MenuItemCollaspe?.Invoke(this, e);
            return e.Handled;
        }
    }
}
