/*
 * Creates ArcGIS map points through MapPointBuilder and returns them wrapped as IMapPoint.
 */
using ArcGIS.Core.Geometry;
using ArcGISCommon;

namespace ArcGis_Pro_Connect.Proxies
{
    public class MapPointBuilderProxy : IMapPointBuilder
    {
	    public IMapPoint CreateMapPoint(double x, double y, ISpatialReference spatialReference = null)
        {
            // A null spatialReference unwraps to null, so the point is built without one.
            var mapPoint = MapPointBuilder.CreateMapPoint(x, y, spatialReference.GetProxyTarget());
            return new MapPointProxy(mapPoint);
        }
    }
}
