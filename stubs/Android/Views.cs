// Stands in for Android.Views: View (size and layout-change callbacks), the window manager and display (rotation =
// Headless.Rotation), menus, Window flags / soft-input mode, key events, Android.Views.InputMethods, and Android.Text.InputTypes.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Headless = Xamarin.Forms.Platform.Android.Headless;

namespace Android.Views
{
    public partial class View : Java.Lang.Object
    {
        private readonly List<IOnLayoutChangeListener> _layoutListeners = new List<IOnLayoutChangeListener>();

        public View(Context context) { Context = context; }

        public Context Context { get; }
        public int Id { get; set; }
        /// <summary>The resource name of Id (android:id="@+id/name" in a layout), used to find the view by any Resource class's id.</summary>
        public string IdName { get; set; }
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;

        public void AddOnLayoutChangeListener(IOnLayoutChangeListener listener) { if (!_layoutListeners.Contains(listener)) _layoutListeners.Add(listener); }
        public void RemoveOnLayoutChangeListener(IOnLayoutChangeListener listener) => _layoutListeners.Remove(listener);

        protected virtual void OnSizeChanged(int w, int h, int oldw, int oldh) { }

        /// <summary>Places the view: OnSizeChanged when the size changes, then the layout-change listeners.</summary>
        public void Layout(int l, int t, int r, int b)
        {
            int ol = Left, ot = Top, or = Right, ob = Bottom;
            Left = l; Top = t; Right = r; Bottom = b;
            // No onLayout callback is made here, unlike Android's View.layout; a size change
            // reaches only OnSizeChanged and the listeners.
            if (r - l != or - ol || b - t != ob - ot) OnSizeChanged(r - l, b - t, or - ol, ob - ot);
            foreach (var listener in _layoutListeners.ToList())
                listener.OnLayoutChange(this, l, t, r, b, ol, ot, or, ob);
        }

        /// <summary>A layout pass with the same bounds on the next turn of the UI loop.</summary>
        public void RequestLayout() => Headless.Post(() => Layout(Left, Top, Right, Bottom));

        public partial interface IOnLayoutChangeListener : Android.Runtime.IJavaObject
        {
            void OnLayoutChange(View v, int left, int top, int right, int bottom, int oldLeft, int oldTop, int oldRight, int oldBottom);
        }
    }

    public enum SurfaceOrientation { Rotation0 = 0, Rotation90 = 1, Rotation180 = 2, Rotation270 = 3 }

    public partial interface IWindowManager : Android.Runtime.IJavaObject
    {
        Display DefaultDisplay { get; }
    }

    public partial class WindowManager : Java.Lang.Object, IWindowManager
    {
        public Display DefaultDisplay { get; } = new Display();
    }

    public partial class Display : Java.Lang.Object
    {
        public SurfaceOrientation Rotation => Headless.Rotation;
    }

    public partial interface IMenu : Android.Runtime.IJavaObject
    {
        IMenuItem FindItem(int id);
        int Size();
        IMenuItem GetItem(int index);
        void RemoveItem(int id);
        void Clear();
    }

    public partial interface IMenuItem : Android.Runtime.IJavaObject
    {
        int ItemId { get; }
        View ActionView { get; }
        bool IsVisible { get; }
        bool IsActionViewExpanded { get; }
        IMenuItem SetVisible(bool visible);
        bool ExpandActionView();
        bool CollapseActionView();
        IMenuItem SetOnActionExpandListener(IMenuItemOnActionExpandListener listener);
    }

    public partial interface IMenuItemOnActionExpandListener : Android.Runtime.IJavaObject
    {
        bool OnMenuItemActionExpand(IMenuItem item);
        bool OnMenuItemActionCollapse(IMenuItem item);
    }

    [Flags]
    public enum WindowManagerFlags
    {
        KeepScreenOn = 0x80, Fullscreen = 0x400, ForceNotFullscreen = 0x800, Secure = 0x2000,
        TranslucentStatus = 0x4000000, DrawsSystemBarBackgrounds = unchecked((int)0x80000000),
    }

    [Flags]
    public enum SoftInput
    {
        StateUnspecified = 0x0, StateUnchanged = 0x1, StateHidden = 0x2, StateAlwaysHidden = 0x3, StateVisible = 0x4,
        StateAlwaysVisible = 0x5, AdjustUnspecified = 0x0, AdjustResize = 0x10, AdjustPan = 0x20, AdjustNothing = 0x30,
    }

    public partial class WindowManagerLayoutParams : Java.Lang.Object
    {
        public WindowManagerFlags Flags { get; set; }
        public SoftInput SoftInputMode { get; set; }
    }

    public partial class Window : Java.Lang.Object
    {
        public WindowManagerLayoutParams Attributes { get; } = new WindowManagerLayoutParams();
        public void AddFlags(WindowManagerFlags flags) => Attributes.Flags |= flags;
        public void ClearFlags(WindowManagerFlags flags) => Attributes.Flags &= ~flags;
        public void SetFlags(WindowManagerFlags flags, WindowManagerFlags mask) => Attributes.Flags = (Attributes.Flags & ~mask) | (flags & mask);
        public void SetSoftInputMode(SoftInput mode) => Attributes.SoftInputMode = mode;
    }

    /// <summary>
    /// Only five key codes are defined here; Android defines many more, with the same numbers for
    /// these five.
    /// </summary>
    public enum Keycode { Back = 4, VolumeUp = 24, VolumeDown = 25, Enter = 66, Menu = 82 }

    public enum KeyEventActions { Down = 0, Up = 1, Multiple = 2 }

    public partial class KeyEvent : Java.Lang.Object
    {
        public KeyEvent(KeyEventActions action, Keycode code) { Action = action; KeyCode = code; }
        public KeyEventActions Action { get; }
        public Keycode KeyCode { get; }
        /// <summary>
        /// Always 0 in this stub, so held-key repeats never show, while Android counts them.
        /// </summary>
        public int RepeatCount => 0;
    }
}

namespace Android.Views.InputMethods
{
    public enum ImeAction { None = 1, Go = 2, Search = 3, Send = 4, Next = 5, Done = 6 }
}

namespace Android.Text
{
    [System.Flags]
    public enum InputTypes { TextVariationWebEditText = 160 }
}
