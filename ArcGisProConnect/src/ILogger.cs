/*
 * Leveled logging contract with six levels: Trace, Info, Debug, Warn, Error and Fatal. Each level
 * has the same three overloads.
 */
using System;

namespace ArcGis_Pro_Connect
{
    public interface ILogger
    {
        void Trace(string message);
        /// <summary>
        /// Takes a composite format string, as in Debug("Document title: '{0}'", title); a call
        /// whose only extra argument is an Exception binds to the Exception overload, not to
        /// params.
        /// </summary>
        void Trace(string message, params object[] args);
        void Trace(string message, Exception exception);

        void Info(string message);
        void Info(string message, params object[] args);
        void Info(string message, Exception exception);

        void Debug(string message);
        void Debug(string message, params object[] args);
        void Debug(string message, Exception exception);

        void Warn(string message);
        void Warn(string message, params object[] args);
        void Warn(string message, Exception exception);

        void Error(string message);
        void Error(string message, params object[] args);
        void Error(string message, Exception exception);

        void Fatal(string message);
        void Fatal(string message, params object[] args);
        void Fatal(string message, Exception exception);

    }
}
