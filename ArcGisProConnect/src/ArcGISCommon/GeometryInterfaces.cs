using System.Collections.Generic;

namespace ArcGISCommon
{
    /// <summary>
    /// A map point; X and Y are in its spatial reference (longitude and latitude for WGS84).
    /// </summary>
    public interface IMapPoint
    {
        double X { get; }

        double Y { get; }
    }

    /// <summary>
    /// A polyline, handled only through its proxy.
    /// </summary>
    public interface IPolyline
    {
    }

    /// <summary>
    /// A spatial reference, handled only through its proxy.
    /// </summary>
    public interface ISpatialReference
    {
    }

    /// <summary>
    /// A map layer.
    /// </summary>
    public interface ILayer
    {
        ISpatialReference GetSpatialReference();
    }

    /// <summary>
    /// A CIM symbol, handled only through its proxy.
    /// </summary>
    public interface ICIMSymbol
    {
    }

    /// <summary>
    /// A CIM symbol reference, handled only through its proxy.
    /// </summary>
    public interface ICIMSymbolReference
    {
    }

    public interface IMapPointBuilder
    {
        IMapPoint CreateMapPoint(double x, double y, ISpatialReference spatialReference = null);
    }

    public interface IPolylineBuilder
    {
        void AddPart(IEnumerable<IMapPoint> points);

        IPolyline ToGeometry();
    }
}
