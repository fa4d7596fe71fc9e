// Stand-in for the ArcGIS Pro SDK (ArcGIS.Core.Data): query filters, rows, features and cursors.
using System;
using System.Collections.Generic;

namespace ArcGIS.Core.Data
{
    /// <summary>
    /// How a spatial filter relates to the features it selects.
    /// </summary>
    public enum SpatialRelationship
    {
        Intersects
    }

    /// <summary>
    /// Base of the query filters; an empty filter selects every row.
    /// </summary>
    public class QueryFilter
    {
    }

    /// <summary>
    /// Selects features whose shape relates to FilterGeometry.
    /// </summary>
    public class SpatialQueryFilter : QueryFilter
    {
        public ArcGIS.Core.Geometry.Geometry FilterGeometry { get; set; }

        public SpatialRelationship SpatialRelationship { get; set; }
    }

    /// <summary>
    /// One record, identified by its object id.
    /// </summary>
    public class Row : IDisposable
    {
        private readonly long _objectId;

        internal Row(long objectId)
        {
            _objectId = objectId;
        }

        public long GetObjectID() => _objectId;

        /// <summary>In-memory rows hold nothing to release.</summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A row with a shape.
    /// </summary>
    public class Feature : Row
    {
        private readonly ArcGIS.Core.Geometry.Geometry _shape;

        internal Feature(long objectId, ArcGIS.Core.Geometry.Geometry shape) : base(objectId)
        {
            _shape = shape;
        }

        public ArcGIS.Core.Geometry.Geometry GetShape() => _shape;
    }

    /// <summary>
    /// Walks the rows a search found.
    /// </summary>
    public class RowCursor : IDisposable
    {
        private readonly IEnumerator<Row> _rows;

        internal RowCursor(IEnumerable<Row> rows)
        {
            _rows = rows.GetEnumerator();
        }

        public Row Current => _rows.Current;

        public bool MoveNext() => _rows.MoveNext();

        public void Dispose()
        {
            _rows.Dispose();
        }
    }
}
