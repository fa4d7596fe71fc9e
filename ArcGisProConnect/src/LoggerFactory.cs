/*
 * Builds the NLog setup once per process and hands out wrappers around the NLog logger named
 * ViewerLog. The first GetLogger call creates a configuration whose single rule sends every level
 * from Trace upward to a text file in the application data path that ApplicationInfo returns.
 * Later calls only switch logging back on if it was disabled.
 */
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;
using LogManager = NLog.LogManager;

namespace ArcGis_Pro_Connect
{
  public class LoggerFactory : ILoggerFactory
  {
    private const string LoggerName = "ViewerLog";
    private const string LogFileName = "ViewerLog.txt";

    /// <summary>
    /// Static, so the check is shared by every factory instance, not only this one.
    /// </summary>
    private static bool loggingInitialized = false;

    public ILogger GetLogger()
    {
      this.EnableLogging();

      var innerLogger = LogManager.GetLogger(LoggerName);
      return new Logger(innerLogger);
    }

    private static FileTarget CreateFileLoggerTarget(IApplicationInfo applicationInfo, string filename)
    {
      FileTarget fileTarget = new FileTarget();
      fileTarget.FileName = Path.Combine(applicationInfo.GetJallenexAppDataPath(), filename);
      // Each line reads like "[INFO] [timestamp] [thread id] message", with the exception's full
      // text on a following line when one is logged.
      fileTarget.Layout = @"[${level:uppercase=true}] [${longdate}] [${threadid}] ${message}${onexception:inner=${newline}${exception:format=tostring}}";

      return fileTarget;
    }

    private void EnableLogging()
    {
      if (!loggingInitialized)
      {
        NLog.Config.LoggingConfiguration config = new NLog.Config.LoggingConfiguration();

        // Get some needed application info
        ApplicationInfo applicationInfo = new ApplicationInfo();

        this.SetUpExtensionLogger(config, applicationInfo);

        LogManager.Configuration = config;

        loggingInitialized = true;
      }
      else
      {
        if (!LogManager.IsLoggingEnabled())
        {
          LogManager.EnableLogging();
        }
      }
    }

    private void SetUpExtensionLogger(NLog.Config.LoggingConfiguration config, ApplicationInfo applicationInfo)
    {
      FileTarget fileTarget = CreateFileLoggerTarget(applicationInfo, LogFileName);

      config.AddTarget(LoggerName, fileTarget);
      config.LoggingRules.Add(new LoggingRule(LoggerName, LogLevel.Trace, fileTarget));
    }

  }
}
