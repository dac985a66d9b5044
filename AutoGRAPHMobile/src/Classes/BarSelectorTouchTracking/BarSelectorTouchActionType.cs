namespace AutoGRAPHMobile.Classes.BarSelectorTouchTracking
{
    /// <summary>
    /// Describes the type of touch action.
    /// </summary>
    public enum BarSelectorTouchActionType
    {
        /// <summary>
        /// Entered and Exited report the pointer crossing the view's bounds; Cancelled ends a touch
        /// without a release.
        /// </summary>
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled
    }

    /// <summary>
    /// The event handler delegate for a touch action.
    /// </summary>
    public delegate void BarSelectorTouchActionEventHandler(object sender, BarSelectorTouchActionEventArgs args);
}
