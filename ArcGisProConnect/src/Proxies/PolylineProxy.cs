/*
 * Wraps an ArcGIS Polyline as IPolyline; PolylineBuilderProxy.ToGeometry produces these.
 */
using ArcGIS.Core.Geometry;
using ArcGISCommon;

namespace ArcGis_Pro_Connect.Proxies
{
    public class PolylineProxy : Proxy<Polyline>, IPolyline
    {
        public PolylineProxy(Polyline polyline) : base(polyline)
        { }
    }

    // ReSharper disable once InconsistentNaming
    public static class PolylineProxyExtensions
    {
        /// <summary>
        /// True only for a PolylineProxy with a non-null target; GetProxyTarget below instead casts
        /// and throws on anything else.
        /// </summary>
        public static bool IsProxyWithTarget(this IPolyline obj)
        {
	        var proxy = obj as PolylineProxy;
	        return proxy != null && proxy.Target != null;
        }

        public static Polyline GetProxyTarget(this IPolyline proxy)
        {
	        return ((PolylineProxy) proxy).Target;
        }
    }
}
