/*
 * Shows a CarGroup in a list and passes taps and map-button presses to the group's managerEvent. A
 * tap is dropped while the shared SwipeListParam reports a swiped cell, or on Android when the
 * finger moved vertically. Down arms IsTappedEnabled, Up may clear it, and Tapped acts on it and
 * then resets it. When the first CarGroup is bound, the cell watches value changes of three
 * SwipeListParam properties, and those handlers attach or detach the gridTapped gesture handlers.
 */
using MR.Gestures;
using System;
using System.ComponentModel;
using System.Reflection;
using AutoGRAPHMobile.Classes;
using AutoGRAPHMobile.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace AutoGRAPHMobile.Cells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CarGroupCell : ViewCell
    {
        /// <summary>
        /// Taken from the first bound CarGroup's managerEvent; while null, Down leaves
        /// IsTappedEnabled as it is.
        /// </summary>
        private SwipeListParam gSwipeListParam;
        /// <summary>
        /// Cleared by a swipe, by Android movement on Up and after every Tapped, so one press gives
        /// at most one TappedCell call.
        /// </summary>
        private bool IsTappedEnabled;
        /// <summary>
        /// While false, swipe changes leave the Down/Up subscriptions alone.
        /// </summary>
        private bool IsEnableEvent = true;
        /// <summary>
        /// Non-null once the swipe subscriptions exist, so a later BindingContext change does not
        /// subscribe again.
        /// </summary>
        private PropertyDescriptorCollection propertyDescriptorCollection;

        public CarGroupCell()
        {
            InitializeComponent();

            // BindingContext is read at press time, so the button follows whatever item the cell
            // is showing when pressed.
            buttomToMap.callback = () =>
            {
                CarGroup carGroup = BindingContext as CarGroup;
                if (carGroup != null)
                {
                    carGroup.managerEvent.GoToMap(carGroup);
                }
            };
        }

        private void gridTapped_Tapped(object sender, TapEventArgs e)
        {
            var carGroup = BindingContext as CarGroup;

            if (carGroup!=null && IsTappedEnabled)
            {
                carGroup.managerEvent.TappedCell(carGroup);
            }

            // Reset even when no tap was raised, so the next tap needs a fresh Down.
            IsTappedEnabled = false;
        }

        private double _centerYcarOnDown;
        private void gridTapped_Down(object sender, DownUpEventArgs e)
        {
            if (gSwipeListParam != null)
            {
                IsTappedEnabled = !gSwipeListParam.IsSwipedCell;
            }

            _centerYcarOnDown = e.Center.Y;
        }

        private void gridTapped_Up(object sender, DownUpEventArgs e)
        {
            if (Device.RuntimePlatform == Device.Android)
            {
                if (IsTappedEnabled)
                {
                    // Example: Down at Y=100 and Up at Y=103 differ by 3, which is more than 2, so
                    // the tap is dropped; Up at Y=101.5 keeps it.
                    if (Math.Abs(_centerYcarOnDown - e.Center.Y) > 2)
                    {
                        IsTappedEnabled = false;
                    }
                }
            }
        }

        private void SwipeChangeCell(object sender, EventArgs e)
        {
            var swipe = sender as SwipeListParam;
            if (swipe != null)
            {
                if (swipe.IsSwipedCell)
                {
                    // Detaching Down/Up while swiped stops a new tap from being armed; the next
                    // line cancels one already armed.
                    StackLayoutTappedEvent(true);
                    IsTappedEnabled = false;
                }
                else
                {
                    StackLayoutTappedEvent(false);
                }
            }
        }

        private void EnableEventCell(object sender, EventArgs e)
        {
            IsEnableEvent = true;
            var swipe = sender as SwipeListParam;
            if (swipe != null)
            {
                // IsSwipedCell decides whether Down/Up come back; with a swiped cell only Tapped
                // is reattached.
                EnableEvent(swipe.IsSwipedCell);
            }
        }

        private void DisableEventCell(object sender, EventArgs e)
        {
            IsEnableEvent = false;
            var swipe = sender as SwipeListParam;
            if (swipe != null)
            {
                DisableEvent(swipe.IsSwipedCell);
            }
        }

        private void CarGroupCell_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            CarGroup cargroup = BindingContext as CarGroup;
            if (cargroup != null)
            {
                if (e.PropertyName == "BindingContext")
                {
                    if (propertyDescriptorCollection == null)
                    {
                        gSwipeListParam = cargroup.managerEvent.SwipeListParam;

                        propertyDescriptorCollection = TypeDescriptor.GetProperties(gSwipeListParam);
                        // Each handler runs when that property changes on the shared object, so
                        // one object drives every cell that subscribed to it.
                        propertyDescriptorCollection["IsSwipedCell"].AddValueChanged(gSwipeListParam, SwipeChangeCell);
                        propertyDescriptorCollection["EnableEventCommand"].AddValueChanged(gSwipeListParam, EnableEventCell);
                        propertyDescriptorCollection["DisableEventCommand"].AddValueChanged(gSwipeListParam, DisableEventCell);
                    }
                }
            }
        }

        void StackLayoutTappedEvent(bool isSwipedCell)
        {
            // Does nothing while events are disabled; EnableEvent later restores handlers to match
            // the swipe state.
            if (IsEnableEvent)
            {
                if (isSwipedCell)
                {
                    gridTapped.Down -= gridTapped_Down;
                    gridTapped.Up -= gridTapped_Up;
                }
                else
                {
                    gridTapped.Down += gridTapped_Down;
                    gridTapped.Up += gridTapped_Up;
                }
            }
        }
        void DisableEvent(bool isSwipedCell)
        {
            // Down/Up are removed only when not swiped, since a swipe has already detached them.
            if (!isSwipedCell)
            {
                gridTapped.Down -= gridTapped_Down;
                gridTapped.Up -= gridTapped_Up;
            }
            gridTapped.Tapped -= gridTapped_Tapped;
        }
        void EnableEvent(bool isSwipedCell)
        {
            if (!isSwipedCell)
            {
                gridTapped.Down += gridTapped_Down;
                gridTapped.Up += gridTapped_Up;
            }
            gridTapped.Tapped += gridTapped_Tapped;
        }
    }
}
