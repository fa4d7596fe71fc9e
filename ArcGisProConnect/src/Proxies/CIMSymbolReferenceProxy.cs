/*
 * Wraps an ArcGIS CIMSymbolReference as ICIMSymbolReference, with extensions to test for the
 * wrapped object and to unwrap it.
 */
using ArcGIS.Core.CIM;
using ArcGISCommon;

namespace ArcGis_Pro_Connect.Proxies
{
    public class CIMSymbolReferenceProxy : Proxy<CIMSymbolReference>, ICIMSymbolReference
    {
        public CIMSymbolReferenceProxy(CIMSymbolReference target) : base(target)
        { }

        /// <summary>
        /// A plain auto-property, set independently; it never reads the wrapped reference's symbol.
        /// </summary>
        public ICIMSymbol Symbol { get; set; }
    }

    // ReSharper disable once InconsistentNaming
    public static class CIMSymbolReferenceProxyExtensions
    {
        public static bool IsProxyWithTarget(this ICIMSymbolReference obj)
        {
	        var proxy = obj as CIMSymbolReferenceProxy;
	        return proxy != null && proxy.Target != null;
        }

        public static CIMSymbolReference GetProxyTarget(this ICIMSymbolReference proxy)
        {
	        // The ?. makes null return null, but any non-proxy implementation still throws on the
	        // cast.
	        return ((CIMSymbolReferenceProxy) proxy)?.Target;
        }
    }
}
