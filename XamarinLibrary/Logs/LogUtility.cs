using Xamarin.Forms;

namespace XamarinLibrary.Logs
{
    /// <summary>
    /// Writes the user's way through the screens to the app's log.
    /// </summary>
    public static class LogUtility
    {
        static ILoggingService _loggingService;

        public static void Init(ILoggingService loggingService)
        {
            _loggingService = loggingService;
        }

        /// <summary>
        /// One Info line: "Navigation: CarListPage bSearch Open", with message appended when given.
        /// Nothing is written before Init.
        /// </summary>
        public static void NavigationLogging(string element, NavigableElement parent, ChangeUiActionType type, string message = null)
        {
            var line = $"Navigation: {parent?.GetType().Name ?? "-"} {element} {type}";
            if (!string.IsNullOrEmpty(message))
                line += $" ({message})";
            _loggingService?.Info(line);
        }
    }
}
