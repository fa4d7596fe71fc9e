namespace ArcGis_Pro_Connect
{
  public class LoggingConfiguration
  {
    /// <summary>
    /// Can be replaced before the first GetLogger call; otherwise a default LoggerFactory is
    /// created lazily.
    /// </summary>
    internal static ILoggerFactory LoggerFactory { get; set; }

    /// <summary>
    /// Creates a new ILogger instance and returns it
    /// </summary>
    /// <returns>A new ILogger instance</returns>  
    public static ILogger GetLogger()
    {
      if (LoggerFactory == null)
      {
        LoggerFactory = new LoggerFactory();
      }

      return LoggerFactory.GetLogger();
    }
  }

}
