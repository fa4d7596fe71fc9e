/*
 * Wraps an ArcGIS MapPoint as IMapPoint, exposing X and Y, with extensions to check and unwrap it.
 */
using ArcGIS.Core.Geometry;
using ArcGISCommon;

namespace ArcGis_Pro_Connect.Proxies
{
    internal class MapPointProxy : Proxy<MapPoint>, IMapPoint
    {
        public MapPointProxy(MapPoint mapPoint) : base(mapPoint)
        { }

        /// <summary>
        /// X and Y are read from the wrapped point on each access; nothing is cached.
        /// </summary>
        public double X => Target.X;

        public double Y => Target.Y;
    }

    // ReSharper disable once InconsistentNaming
    public static class MapPointProxyExtensions
    {
        public static bool IsProxyWithTarget(this IMapPoint obj)
        {
	        var proxy = obj as MapPointProxy;
	        return proxy != null && proxy.Target != null;
        }

        public static MapPoint GetProxyTarget(this IMapPoint proxy)
        {
	        // Has no null guard, unlike the spatial-reference unwrapper: null input throws.
	        return ((MapPointProxy) proxy).Target;
        }
    }
}
