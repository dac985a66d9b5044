// Stands in for the event argument classes of the MR.Gestures package. The package fills them
// from the platform's touch events; here the phone stand-in builds them with these constructors.
using System;
using Xamarin.Forms;

namespace MR.Gestures
{
    public class BaseGestureEventArgs : EventArgs
    {
        public BaseGestureEventArgs(Point center)
        {
            Center = center;
        }

        /// <summary>
        /// Centre of the touching fingers, in the coordinates of the view that raised the event.
        /// </summary>
        public Point Center { get; }
    }

    /// <summary>
    /// A finger touches the view (Down) or leaves it (Up).
    /// </summary>
    public class DownUpEventArgs : BaseGestureEventArgs
    {
        public DownUpEventArgs(Point center) : base(center)
        {
        }
    }

    public class TapEventArgs : BaseGestureEventArgs
    {
        public TapEventArgs(Point center) : base(center)
        {
        }
    }

    public class PanEventArgs : BaseGestureEventArgs
    {
        public PanEventArgs(Point center, Point totalDistance) : base(center)
        {
            TotalDistance = totalDistance;
        }

        /// <summary>
        /// How far the finger moved since the pan started (negative X is to the left).
        /// </summary>
        public Point TotalDistance { get; }
    }
}
