/*
 * Wraps an ArcGIS CIMSymbol as ICIMSymbol, with an extension that unwraps it again.
 */
using ArcGIS.Core.CIM;
using ArcGISCommon;

namespace ArcGis_Pro_Connect.Proxies
{
    internal class CIMSymbolProxy : Proxy<CIMSymbol>, ICIMSymbol
    {
        public CIMSymbolProxy(CIMSymbol target) : base(target)
        { }
    }

    // ReSharper disable once InconsistentNaming
    public static class CIMSymbolProxyExtensions
    {
        public static CIMSymbol ProxyTarget(this ICIMSymbol proxy)
        {
	        // This is a hard cast: any other ICIMSymbol throws, and null throws when Target is
	        // read.
	        return ((CIMSymbolProxy) proxy).Target;
        }
    }
}
