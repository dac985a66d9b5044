/*
 * Declares a routing effect that Xamarin.Forms resolves to a platform effect named
 * "XamarinDocs.TouchEffect", and the event arguments for each touch it reports. Platform code
 * calls OnTouchAction, which raises TouchAction with the element and a record of the touch's id,
 * type, location and contact state.
 */
using System;
using Xamarin.Forms;

namespace AutoGRAPHMobile.Classes.BarSelectorTouchTracking
{
    public class BarSelectorTouchEffect : RoutingEffect
    {
        public event BarSelectorTouchActionEventHandler TouchAction;

        public BarSelectorTouchEffect() :
            base("XamarinDocs.TouchEffect")
        {
        }

        public bool Capture { get; set; }

        public void OnTouchAction(Element element, BarSelectorTouchActionEventArgs args)
        {
            // The null-conditional call makes raising with no subscribers do nothing instead of
            // throwing.
            TouchAction?.Invoke(element, args);
        }
    }
    public class BarSelectorTouchActionEventArgs : EventArgs
    {
        public BarSelectorTouchActionEventArgs(long id, BarSelectorTouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { private set; get; }

        public BarSelectorTouchActionType Type { private set; get; }

        public Point Location { private set; get; }

        public bool IsInContact { private set; get; }
    }
}
