/*
 * Wraps an ArcGIS SpatialReference as ISpatialReference; the builder proxies and LayerProxy rely
 * on it.
 */
using ArcGIS.Core.Geometry;
using ArcGISCommon;

namespace ArcGis_Pro_Connect.Proxies
{
    public class SpatialReferenceProxy : Proxy<SpatialReference>, ISpatialReference
    {
        public SpatialReferenceProxy(SpatialReference spatialReference) : base(spatialReference)
        { }
    }

    // ReSharper disable once InconsistentNaming
    public static class SpatialReferenceProxyExtensions
    {
        public static SpatialReference GetProxyTarget(this ISpatialReference proxy)
        {
	        // Null-tolerant: null unwraps to null, which is what lets the builder proxies accept
	        // an omitted spatial reference.
	        return ((SpatialReferenceProxy) proxy)?.Target;
        }
    }
}
