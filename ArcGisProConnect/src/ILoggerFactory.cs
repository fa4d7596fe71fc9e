/*
 * Declares one factory method that returns an ILogger.
 */
using ArcGIS.Core.Geometry;

namespace ArcGis_Pro_Connect
{
    public interface ILoggerFactory
    {
        ILogger GetLogger();
    }
}
