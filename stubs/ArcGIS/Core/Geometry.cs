// Stand-in for the ArcGIS Pro SDK (ArcGIS.Core.Geometry): spatial references and the immutable geometries.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ArcGIS.Core.Geometry
{
    #region Spatial references

    /// <summary>
    /// A coordinate system identified by its well-known id.
    /// </summary>
    public sealed class SpatialReference
    {
        internal SpatialReference(int wkid)
        {
            Wkid = wkid;
        }

        /// <summary>Well-known id, e.g. 4326 or 3857.</summary>
        public int Wkid { get; }

        public override bool Equals(object obj) => obj is SpatialReference other && other.Wkid == Wkid;

        public override int GetHashCode() => Wkid;

        public override string ToString() => Wkid.ToString();
    }

    /// <summary>
    /// The spatial references the add-in names.
    /// </summary>
    public static class SpatialReferences
    {
        /// <summary>Geographic WGS 1984 (4326).</summary>
        public static SpatialReference WGS84 { get; } = new SpatialReference(4326);

        /// <summary>Web Mercator auxiliary sphere (3857).</summary>
        public static SpatialReference WebMercator { get; } = new SpatialReference(3857);
    }

    /// <summary>
    /// Creates spatial references by well-known id.
    /// </summary>
    public static class SpatialReferenceBuilder
    {
        public static SpatialReference CreateSpatialReference(int wkid)
        {
            if (wkid == 4326)
            {
                return SpatialReferences.WGS84;
            }

            return wkid == 3857 ? SpatialReferences.WebMercator : new SpatialReference(wkid);
        }
    }

    #endregion

    #region Geometries

    /// <summary>
    /// Base of all geometries: a spatial reference and an extent.
    /// </summary>
    public abstract class Geometry
    {
        protected Geometry(SpatialReference spatialReference)
        {
            SpatialReference = spatialReference;
        }

        public SpatialReference SpatialReference { get; }

        /// <summary>The bounding envelope of the geometry's points.</summary>
        public virtual Envelope Extent => Envelope.Around(AllPoints(), SpatialReference);

        internal abstract IEnumerable<MapPoint> AllPoints();
    }

    /// <summary>
    /// A single point.
    /// </summary>
    public sealed class MapPoint : Geometry
    {
        internal MapPoint(double x, double y, double z, SpatialReference spatialReference) : base(spatialReference)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        internal override IEnumerable<MapPoint> AllPoints()
        {
            yield return this;
        }
    }

    /// <summary>
    /// A plain x/y pair without a spatial reference.
    /// </summary>
    public struct Coordinate2D
    {
        public Coordinate2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }
    }

    /// <summary>
    /// An axis-aligned rectangle.
    /// </summary>
    public sealed class Envelope : Geometry
    {
        internal Envelope(double xMin, double yMin, double xMax, double yMax, SpatialReference spatialReference)
            : base(spatialReference)
        {
            XMin = Math.Min(xMin, xMax);
            YMin = Math.Min(yMin, yMax);
            XMax = Math.Max(xMin, xMax);
            YMax = Math.Max(yMin, yMax);
        }

        public double XMin { get; }

        public double YMin { get; }

        public double XMax { get; }

        public double YMax { get; }

        public double Width => XMax - XMin;

        public double Height => YMax - YMin;

        public MapPoint Center => new MapPoint((XMin + XMax) / 2, (YMin + YMax) / 2, 0, SpatialReference);

        public Coordinate2D CenterCoordinate => new Coordinate2D((XMin + XMax) / 2, (YMin + YMax) / 2);

        public override Envelope Extent => this;

        /// <summary>True when the two rectangles share at least one point (same reference assumed).</summary>
        internal bool Intersects(Envelope other)
        {
            return XMin <= other.XMax && other.XMin <= XMax && YMin <= other.YMax && other.YMin <= YMax;
        }

        internal static Envelope Around(IEnumerable<MapPoint> points, SpatialReference spatialReference)
        {
            var list = points.ToList();
            if (list.Count == 0)
            {
                return null;
            }

            return new Envelope(list.Min(p => p.X), list.Min(p => p.Y), list.Max(p => p.X), list.Max(p => p.Y),
                spatialReference);
        }

        internal override IEnumerable<MapPoint> AllPoints()
        {
            yield return new MapPoint(XMin, YMin, 0, SpatialReference);
            yield return new MapPoint(XMax, YMax, 0, SpatialReference);
        }
    }

    /// <summary>
    /// The read-only vertices of a multipart geometry, in order.
    /// </summary>
    public sealed class ReadOnlyPointCollection : IReadOnlyList<MapPoint>
    {
        private readonly IReadOnlyList<MapPoint> _points;

        internal ReadOnlyPointCollection(IEnumerable<MapPoint> points)
        {
            _points = points.ToList();
        }

        public int Count => _points.Count;

        public MapPoint this[int index] => _points[index];

        public IEnumerator<MapPoint> GetEnumerator() => _points.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// Base of the geometries made of vertices: a list of parts.
    /// </summary>
    public abstract class Multipart : Geometry
    {
        internal Multipart(IEnumerable<IEnumerable<MapPoint>> parts, SpatialReference spatialReference)
            : base(spatialReference)
        {
            PartPoints = parts.Select(part => (IReadOnlyList<MapPoint>) part.ToList()).ToList();
        }

        /// <summary>The parts, each a list of vertices.</summary>
        internal IReadOnlyList<IReadOnlyList<MapPoint>> PartPoints { get; }

        /// <summary>The parts (paths or rings), each with its segments.</summary>
        public IReadOnlyList<ReadOnlySegmentCollection> Parts =>
            PartPoints.Select(part => new ReadOnlySegmentCollection(Math.Max(0, part.Count - 1))).ToList();

        /// <summary>All vertices of all parts, in order.</summary>
        public ReadOnlyPointCollection Points => new ReadOnlyPointCollection(AllPoints());

        internal override IEnumerable<MapPoint> AllPoints() => PartPoints.SelectMany(part => part);
    }

    /// <summary>
    /// The segments of one part; the stand-in keeps only their number, one fewer than the part's
    /// vertices.
    /// </summary>
    public sealed class ReadOnlySegmentCollection
    {
        internal ReadOnlySegmentCollection(int count)
        {
            Count = count;
        }

        public int Count { get; }
    }

    /// <summary>
    /// A set of unconnected points.
    /// </summary>
    public sealed class Multipoint : Geometry
    {
        private readonly IReadOnlyList<MapPoint> _points;

        internal Multipoint(IEnumerable<MapPoint> points, SpatialReference spatialReference)
            : base(spatialReference)
        {
            _points = points.ToList();
        }

        public ReadOnlyPointCollection Points => new ReadOnlyPointCollection(_points);

        internal override IEnumerable<MapPoint> AllPoints() => _points;
    }

    /// <summary>
    /// One or more paths.
    /// </summary>
    public sealed class Polyline : Multipart
    {
        internal Polyline(IEnumerable<IEnumerable<MapPoint>> parts, SpatialReference spatialReference)
            : base(parts, spatialReference)
        {
        }
    }

    /// <summary>
    /// One or more rings; each ring is closed (its last vertex repeats the first).
    /// </summary>
    public sealed class Polygon : Multipart
    {
        internal Polygon(IEnumerable<IEnumerable<MapPoint>> parts, SpatialReference spatialReference)
            : base(parts.Select(Close), spatialReference)
        {
        }

        private static IEnumerable<MapPoint> Close(IEnumerable<MapPoint> ring)
        {
            var points = ring.ToList();
            if (points.Count > 0 && (points[0].X != points[points.Count - 1].X || points[0].Y != points[points.Count - 1].Y))
            {
                points.Add(points[0]);
            }

            return points;
        }
    }

    #endregion
}
