// Stand-in for the ArcGIS Pro SDK (ArcGIS.Core.Geometry): builders and the projection engine.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ArcGIS.Core.Geometry
{
    #region Builders

    /// <summary>
    /// Creates map points.
    /// </summary>
    public sealed class MapPointBuilder
    {
        private readonly MapPoint _point;

        public MapPointBuilder(double x, double y, SpatialReference spatialReference)
        {
            _point = new MapPoint(x, y, 0, spatialReference);
        }

        public MapPoint ToGeometry() => _point;

        public static MapPoint CreateMapPoint(double x, double y) => new MapPoint(x, y, 0, null);

        public static MapPoint CreateMapPoint(double x, double y, SpatialReference spatialReference) =>
            new MapPoint(x, y, 0, spatialReference);

        public static MapPoint CreateMapPoint(double x, double y, double z, SpatialReference spatialReference) =>
            new MapPoint(x, y, z, spatialReference);

        /// <summary>Copies the point's coordinates under another spatial reference (no projection).</summary>
        public static MapPoint CreateMapPoint(MapPoint point, SpatialReference spatialReference) =>
            new MapPoint(point.X, point.Y, point.Z, spatialReference);
    }

    /// <summary>
    /// Builds a polyline part by part.
    /// </summary>
    public sealed class PolylineBuilder
    {
        private readonly SpatialReference _spatialReference;
        private readonly List<List<MapPoint>> _parts = new List<List<MapPoint>>();

        public PolylineBuilder(SpatialReference spatialReference)
        {
            _spatialReference = spatialReference;
        }

        public void AddPart(IEnumerable<MapPoint> points)
        {
            _parts.Add(points.ToList());
        }

        /// <summary>A new polyline of the parts so far; without a builder reference it takes the first point's.</summary>
        public Polyline ToGeometry()
        {
            var spatialReference = _spatialReference ?? _parts.SelectMany(p => p).FirstOrDefault()?.SpatialReference;
            return new Polyline(_parts.Select(p => p.ToList()), spatialReference);
        }

        public static Polyline CreatePolyline(IEnumerable<MapPoint> points)
        {
            var list = points.ToList();
            return new Polyline(new[] { list }, list.FirstOrDefault()?.SpatialReference);
        }
    }

    /// <summary>
    /// Creates polygons.
    /// </summary>
    public static class PolygonBuilder
    {
        public static Polygon CreatePolygon(IEnumerable<MapPoint> points)
        {
            var list = points.ToList();
            return new Polygon(new[] { list }, list.FirstOrDefault()?.SpatialReference);
        }
    }

    /// <summary>
    /// Creates multipoints.
    /// </summary>
    public static class MultipointBuilder
    {
        public static Multipoint CreateMultipoint(IEnumerable<MapPoint> points)
        {
            var list = points.ToList();
            return new Multipoint(list, list.FirstOrDefault()?.SpatialReference);
        }
    }

    #endregion

    #region Projection

    /// <summary>
    /// Geometry operations; projects between WGS84 and Web Mercator with the spherical Mercator formulas.
    /// </summary>
    public sealed class GeometryEngine
    {
        private const double Radius = 6378137.0;
        private const double MaxLatitude = 85.0511287798066;

        private GeometryEngine()
        {
        }

        public static GeometryEngine Instance { get; } = new GeometryEngine();

        /// <summary>
        /// The geometry in the target reference; a geometry without a reference, or already in the
        /// target, comes back as it is.
        /// </summary>
        public Geometry Project(Geometry geometry, SpatialReference outputSpatialReference)
        {
            if (geometry == null || outputSpatialReference == null)
            {
                throw new ArgumentNullException(geometry == null ? nameof(geometry) : nameof(outputSpatialReference));
            }

            var from = geometry.SpatialReference;
            if (from == null || from.Equals(outputSpatialReference))
            {
                return geometry;
            }

            Func<MapPoint, MapPoint> project = ProjectFunction(from, outputSpatialReference);
            var to = outputSpatialReference;
            switch (geometry)
            {
                case MapPoint point:
                    return project(point);
                case Envelope envelope:
                    var corners = envelope.AllPoints().Select(project).ToList();
                    return new Envelope(corners[0].X, corners[0].Y, corners[1].X, corners[1].Y, to);
                case Multipoint multipoint:
                    return new Multipoint(multipoint.Points.Select(project), to);
                case Polyline polyline:
                    return new Polyline(polyline.PartPoints.Select(part => part.Select(project)), to);
                case Polygon polygon:
                    return new Polygon(polygon.PartPoints.Select(part => part.Select(project)), to);
                default:
                    throw new NotSupportedException($"Cannot project a {geometry.GetType().Name}.");
            }
        }

        /// <summary>
        /// Only projection between WGS84 (4326) and Web Mercator (3857) is done in this stub, using
        /// spherical Mercator formulas; any other pair throws NotSupportedException, unlike the
        /// ArcGIS Pro projection engine, which projects between other spatial references too.
        /// </summary>
        private static Func<MapPoint, MapPoint> ProjectFunction(SpatialReference from, SpatialReference to)
        {
            if (from.Wkid == 4326 && to.Wkid == 3857)
            {
                return p =>
                {
                    double latitude = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, p.Y));
                    double x = Radius * p.X * Math.PI / 180.0;
                    double y = Radius * Math.Log(Math.Tan(Math.PI / 4 + latitude * Math.PI / 360.0));
                    return new MapPoint(x, y, p.Z, to);
                };
            }

            if (from.Wkid == 3857 && to.Wkid == 4326)
            {
                return p =>
                {
                    double longitude = p.X / Radius * 180.0 / Math.PI;
                    double latitude = (2 * Math.Atan(Math.Exp(p.Y / Radius)) - Math.PI / 2) * 180.0 / Math.PI;
                    return new MapPoint(longitude, latitude, p.Z, to);
                };
            }

            throw new NotSupportedException($"No projection from {from.Wkid} to {to.Wkid}.");
        }
    }

    #endregion
}
