/*
 * Declares six log levels, each with a plain-message overload and a format-with-args overload.
 * Error and Fatal also take an Exception first. C# overload rules choose among them; for example,
 * Error(ex, "x") binds to the Exception overload, not to the format overload.
 */
using System;

namespace XamarinLibrary.Logs
{
    /// <summary>
    /// The app's log; the app implements it over its logging framework.
    /// </summary>
    public interface ILoggingService
    {
        void Error(string message);
        void Error(Exception e, string message);
        void Error(string format, params object[] args);
        void Error(Exception e, string format, params object[] args);
        void Fatal(string message);
        void Fatal(string format, params object[] args);
        void Fatal(Exception e, string message);
        void Fatal(Exception e, string format, params object[] args);
        void Debug(string message);
        void Debug(string format, params object[] args);
        void Info(string message);
        void Info(string message, params object[] args);
        void Trace(string message);
        void Trace(string format, params object[] args);
        void Warn(string message);
        void Warn(string format, params object[] args);
    }
}
