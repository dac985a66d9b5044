using System;
using Xamarin.Forms;

namespace AutoGRAPHMobile.CustomRenderers
{
    /// <summary>
    /// Собственный класс ListView,
    /// введены события начала и конца скроллирования,
    /// пополнено функциональностью жестов MR.Gestures
    /// </summary>
    public class ListViewCustom : MR.Gestures.ListView
    {
        /// <summary>
        /// RecycleElement reuses cell views while scrolling, so cells must not keep per-item state
        /// outside their binding context.
        /// </summary>
        public ListViewCustom() : base(ListViewCachingStrategy.RecycleElement)
        {
        }

        public event EventHandler EndScroll;
        public event EventHandler StartScroll;

        /// <summary>
        /// The scroll events are raised by outside callers; this class only forwards them to
        /// subscribers and does nothing if there are none.
        /// </summary>
        public void EventEndScroll()
        {
            EndScroll?.Invoke(this, EventArgs.Empty);
        }

        public void EventStartScroll()
        {
            StartScroll?.Invoke(this, EventArgs.Empty);
        }
    }
}
