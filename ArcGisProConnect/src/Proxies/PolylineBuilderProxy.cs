/*
 * Builds polylines from wrapped points. Each part arrives as IMapPoint values, which are unwrapped
 * to ArcGIS MapPoints, and the finished geometry returns wrapped as IPolyline.
 */
using ArcGIS.Core.Geometry;
using ArcGISCommon;
using System.Collections.Generic;
using System.Linq;

namespace ArcGis_Pro_Connect.Proxies
{
    public class PolylineBuilderProxy : Proxy<PolylineBuilder>, IPolylineBuilder
    {
        /// <summary>
        /// An omitted spatial reference reaches PolylineBuilder as null, because the unwrapper
        /// tolerates null.
        /// </summary>
        public PolylineBuilderProxy(ISpatialReference spatialReference = null) : base(new PolylineBuilder(spatialReference.GetProxyTarget()))
        { }

        public void AddPart(IEnumerable<IMapPoint> points)
        {
            // Select is deferred, so points are unwrapped as AddPart enumerates them; each must be
            // a MapPointProxy or the cast throws.
            var mapPoints = points.Select(point => point.GetProxyTarget());
            Target.AddPart(mapPoints);
        }

        public IPolyline ToGeometry()
        {
            var polyline = Target.ToGeometry();
            return new PolylineProxy(polyline);
        }
    }

    // ReSharper disable once InconsistentNaming
    public static class PolylineBuilderProxyExtensions
    {
        public static PolylineBuilder GetProxyTarget(this IPolylineBuilder proxy)
        {
	        return ((PolylineBuilderProxy) proxy).Target;
        }
    }
}
