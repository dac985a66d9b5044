/*
 * Adapts the library's ILoggingService to NLog: every method forwards its message, format
 * arguments and exception to the NLog method of the same level. The NLog logger is created lazily
 * on first use under the name passed to the constructor. At that point the platform service
 * supplies the path of the configuration resource, which is loaded from the App assembly before
 * the logger is fetched, so nothing is configured until the first log call.
 */
using System;
using Xamarin.Forms;
using System.Reflection;
using AutoGRAPHMobile.Dependency;
using XamarinLibrary.Logs;
using NLog;

namespace AutoGRAPHMobile.Logs
{
    /// <summary>
    /// Реализация методов логгирования
    /// </summary>
    class LoggingService : XamarinLibrary.Logs.ILoggingService
    {
        string name;
        NLog.ILogger _logger;


        internal LoggingService(string name)
        {
            this.name = name;
        }

        /// <summary>
        /// The first call on each instance loads the configuration and then fetches the named
        /// logger; later calls reuse it. No lock is taken, so concurrent first calls may both run
        /// the setup.
        /// </summary>
        NLog.ILogger Logger
        {
            get
            {
                if (_logger == null)
                {
                    var path = DependencyService.Get<IBasePlatformAgm>().LogConfigPath;
                    LogManager.Setup().LoadConfigurationFromAssemblyResource(typeof(App).GetTypeInfo().Assembly, path);

                    _logger = LogManager.GetLogger(name);
                }
                return _logger;
            }
        }

        public void Error(string message)
        {
            Logger.Error(message);
        }
        public void Error(Exception e, string message)
        {
            Logger.Error(e, message);
        }
        public void Error(string format, params object[] args)
        {
            Logger.Error(format, args);
        }
        public void Error(Exception e, string format, params object[] args)
        {
            Logger.Error(e, format, args);
        }
        public void Fatal(string message)
        {
            Logger.Fatal(message);
        }
        public void Fatal(string format, params object[] args)
        {
            Logger.Fatal(format, args);
        }
        public void Fatal(Exception e, string message)
        {
            Logger.Fatal(e, message);
        }
        public void Fatal(Exception e, string format, params object[] args)
        {
            Logger.Fatal(e, format, args);
        }
        public void Debug(string message)
        {
            Logger.Debug(message);
        }
        public void Debug(string format, params object[] args)
        {
            Logger.Debug(format, args);
        }

        public void Info(string message)
        {
            Logger.Info(message);
        }
        public void Info(string message, params object[] args)
        {
            Logger.Info(message, args);
        }

        public void Trace(string message)
        {
            Logger.Trace(message);
        }
        public void Trace(string format, params object[] args)
        {
            Logger.Trace(format, args);
        }

        public void Warn(string message)
        {
            Logger.Warn(message);
        }
        public void Warn(string format, params object[] args)
        {
            Logger.Warn(format, args);
        }
    }
}
