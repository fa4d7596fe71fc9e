/*
 * Adapter that passes every call to one wrapped NLog logger at the same level, so callers can
 * depend on ILogger alone. Each of the six levels has three forms: a plain message, a format
 * string with arguments, and a message with an exception.
 */
using NLog;

namespace ArcGis_Pro_Connect
{
  public class Logger : ILogger
  {
    /// <summary>
    /// Set once in the constructor; whichever NLog configuration governs this logger decides where
    /// each message goes.
    /// </summary>
    private readonly NLog.Logger innerLogger;

    public Logger(NLog.Logger innerLogger)
    {
      this.innerLogger = innerLogger;
    }

    public void Trace(string message)
    {
      this.innerLogger.Trace(message);
    }

    /// <summary>
    /// The message acts as an NLog format string, with args filling its placeholders such as {0}.
    /// </summary>
    public void Trace(string message, params object[] args)
    {
      this.innerLogger.Trace(message, args);
    }

    /// <summary>
    /// Message and exception are passed on unchanged; NLog's layout decides how the exception is
    /// printed.
    /// </summary>
    public void Trace(string message, System.Exception exception)
    {
      this.innerLogger.Trace(message, exception);
    }

    public void Info(string message)
    {
      this.innerLogger.Info(message);
    }

    public void Info(string message, params object[] args)
    {
      this.innerLogger.Info(message, args);
    }

    public void Info(string message, System.Exception exception)
    {
      this.innerLogger.Info(message, exception);
    }

    public void Debug(string message)
    {
      this.innerLogger.Debug(message);
    }

    public void Debug(string message, params object[] args)
    {
      this.innerLogger.Debug(message, args);
    }

    public void Debug(string message, System.Exception exception)
    {
      this.innerLogger.Debug(message, exception);
    }

    public void Warn(string message)
    {
      this.innerLogger.Warn(message);
    }

    public void Warn(string message, params object[] args)
    {
      this.innerLogger.Warn(message, args);
    }

    public void Warn(string message, System.Exception exception)
    {
      this.innerLogger.Warn(message, exception);
    }

    public void Error(string message)
    {
      this.innerLogger.Error(message);
    }

    public void Error(string message, params object[] args)
    {
      this.innerLogger.Error(message, args);
    }

    public void Error(string message, System.Exception exception)
    {
      this.innerLogger.Error(message, exception);
    }

    public void Fatal(string message)
    {
      this.innerLogger.Fatal(message);
    }

    public void Fatal(string message, params object[] args)
    {
      this.innerLogger.Fatal(message, args);
    }

    public void Fatal(string message, System.Exception exception)
    {
      this.innerLogger.Fatal(message, exception);
    }
  }
}
