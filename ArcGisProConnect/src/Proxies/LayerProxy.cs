/*
 * Wraps an ArcGIS Pro map Layer as ILayer and exposes its spatial reference as a proxy too.
 */
using ArcGIS.Desktop.Mapping;
using ArcGISCommon;

namespace ArcGis_Pro_Connect.Proxies
{
    internal class LayerProxy : Proxy<Layer>, ILayer
    {
        public LayerProxy(Layer layer) : base(layer)
        { }

        public ISpatialReference GetSpatialReference()
        {
            // Creates a fresh SpatialReferenceProxy on every call, so two calls return distinct
            // wrappers.
            return new SpatialReferenceProxy(Target.GetSpatialReference());
        }
    }

    // ReSharper disable once InconsistentNaming
    public static class LayerProxyExtensions
    {
        public static Layer GetProxyTarget(this ILayer proxy)
        {
	        return ((LayerProxy) proxy).Target;
        }
    }
}
