// Stands in for the phone's touch screen: a finger on a piece of text reaches the nearest thing that
// takes taps (a button, a switch, a view with a tap gesture, an MR.Gestures view, a list row, a table
// cell, a dialog button, a toolbar item) and makes it fire as the platform's renderer would. Also the
// swipe (an MR.Gestures pan). Runs on the UI thread.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using XamarinLibrary;

namespace DeviceStandIn
{
    internal static class Touch
    {
        /// <summary>What tapping the part does, or null when nothing there takes a tap.</summary>
        public static Action TapAction(Part part)
        {
            if (part.Dialog != null && part.DialogButton != null)
                return () => part.Dialog.Answer(part.DialogButton);
            if (part.ToolbarItem != null)
            {
                var controller = (IMenuItemController)part.ToolbarItem;
                return () =>
                {
                    if (!controller.IsEnabled)
                        throw new InvalidOperationException("'" + part.ToolbarItem.Text + "' is disabled");
                    controller.Activate();
                };
            }
            if (part.Outside != null)
                return () => part.Outside.SendBackgroundClick();

            if (part.Element is SwitchCell switchCell)
                return () => switchCell.On = !switchCell.On;
            if (part.Element is View view)
            {
                var target = Nearest(view, part.Row?.Root);
                if (target != null)
                    return () => Tap(target);
            }
            return part.Row == null ? null : RowAction(part.Row);
        }

        /// <summary>A row without anything tappable under the finger: the list, table or collection gets the tap.</summary>
        private static Action RowAction(RowContext row)
        {
            if (row.List != null && row.Index >= 0)
                return () =>
                {
                    if (row.List.IsGroupingEnabled)
                        row.List.NotifyRowTapped(row.Group, row.Index, row.Cell);
                    else
                        row.List.NotifyRowTapped(row.Index, row.Cell);
                };
            if (row.Table != null)
                return () => ((ITableViewController)row.Table).Model.RowSelected(row.Section, row.Index);
            if (row.Items is SelectableItemsView selectable && selectable.SelectionMode != SelectionMode.None)
                return () => selectable.SelectedItem = row.Item;
            return null;
        }

        /// <summary>
        /// The view itself or the closest view above it (not above the row it sits in) that takes taps; a label
        /// whose layout holds one switch reaches that switch.
        /// </summary>
        private static View Nearest(View view, Element rowRoot)
        {
            for (Element current = view; current is View v; current = current.Parent)
            {
                if (TakesTaps(v))
                    return v;
                if (current == rowRoot)
                    break;
                if (current.Parent is Layout<View> layout && !Descendants(v).Any(TakesTaps))
                {
                    var switches = layout.Children.Where(c => c.IsVisible && c is Switch).ToList();
                    if (switches.Count == 1)
                        return switches[0];
                }
            }
            return null;
        }

        private static IEnumerable<View> Descendants(View view) =>
            view.Descendants().OfType<View>();

        private static bool TakesTaps(View view)
        {
            switch (view)
            {
                case Button _:
                case ImageButton _:
                case Switch _:
                    return true;
                case MR.Gestures.Grid grid:
                    return Handles(grid, "Tapped") || Handles(grid, "Down");
            }
            return view.GestureRecognizers.OfType<TapGestureRecognizer>().Any();
        }

        /// <summary>A tap as the platform delivers it to the view.</summary>
        public static void Tap(View view)
        {
            if (!view.IsEnabled)
                throw new InvalidOperationException(Describe(view) + " is disabled");
            switch (view)
            {
                case Button button:
                    button.SendClicked();
                    return;
                case ImageButton imageButton:
                    ((IButtonController)imageButton).SendClicked();
                    return;
                case Switch toggle:
                    toggle.IsToggled = !toggle.IsToggled;
                    return;
            }
            var gesture = view.GestureRecognizers.OfType<TapGestureRecognizer>().OrderBy(g => g.NumberOfTapsRequired).FirstOrDefault();
            if (gesture != null)
            {
                gesture.SendTapped(view);
                return;
            }
            if (view is MR.Gestures.Grid grid)
            {
                var center = Center(grid);
                grid.RaiseDown(new MR.Gestures.DownUpEventArgs(center));
                // The views holding it feel the finger go down as well (a list that closes its swiped row).
                for (var parent = grid.Parent; parent != null && !(parent is Page); parent = parent.Parent)
                    if (parent is MR.Gestures.Grid outer)
                        outer.RaiseDown(new MR.Gestures.DownUpEventArgs(center));
                grid.RaiseUp(new MR.Gestures.DownUpEventArgs(center));
                grid.RaiseTapped(new MR.Gestures.TapEventArgs(center));
            }
        }

        /// <summary>A finger drags the row sideways: down, moves of growing distance, lift.</summary>
        public static void Swipe(RowContext row, bool left)
        {
            var root = row.Root as View ?? throw new InvalidOperationException("The row cannot be swiped");
            var target = Prepend(root, Descendants(root)).OfType<MR.Gestures.Grid>().FirstOrDefault(g => g.IsVisible && Handles(g, "Panning"))
                ?? throw new InvalidOperationException("Nothing in the row follows a swipe");
            var center = Center(target);
            var sign = left ? -1 : 1;
            target.RaiseDown(new MR.Gestures.DownUpEventArgs(center));
            for (int step = 1; step <= 10; step++)
                target.RaisePanning(new MR.Gestures.PanEventArgs(center, new Point(sign * step * 15, 0)));
            target.RaisePanned(new MR.Gestures.PanEventArgs(center, new Point(sign * 150, 0)));
            target.RaiseUp(new MR.Gestures.DownUpEventArgs(center));
        }

        private static IEnumerable<View> Prepend(View first, IEnumerable<View> rest)
        {
            yield return first;
            foreach (var v in rest)
                yield return v;
        }

        /// <summary>The middle of the view on the screen.</summary>
        private static Point Center(VisualElement view)
        {
            double x = view.Width / 2, y = view.Height / 2;
            for (Element e = view; e is VisualElement v; e = e.Parent)
            {
                x += v.X + v.TranslationX;
                y += v.Y + v.TranslationY;
            }
            return new Point(Math.Max(0, x), Math.Max(0, y));
        }

        /// <summary>Whether an MR.Gestures view has a handler for the gesture (its event's delegate field).</summary>
        private static bool Handles(object view, string gesture)
        {
            for (var type = view.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(gesture, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null && typeof(Delegate).IsAssignableFrom(field.FieldType))
                    return field.GetValue(view) != null;
            }
            // Unknown shape: take it as listening.
            return true;
        }

        private static string Describe(View view) =>
            view is AnimatedButton button && !string.IsNullOrEmpty(button.TextButton) ? "'" + button.TextButton + "'"
            : view is Button b ? "'" + b.Text + "'"
            : view.GetType().Name;
    }
}
