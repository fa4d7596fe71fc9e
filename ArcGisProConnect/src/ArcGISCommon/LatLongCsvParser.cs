using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace ArcGISCommon
{
    /// <summary>
    /// Reads the viewer's polygons, comma-separated latitude, longitude pairs, into map points.
    /// </summary>
    public class LatLongCsvParser
    {
        private readonly ISpatialConverter _converter;

        public LatLongCsvParser(ISpatialConverter converter)
        {
            _converter = converter;
        }

        /// <summary>
        /// Numbers use the invariant culture; each pair becomes one point at elevation 0, in the
        /// layer's spatial reference, or the map's when there is no layer.
        /// </summary>
        public async Task<IList<IMapPoint>> CsvToPointsAsync(string latLongPairs, ILayer layer)
        {
            string[] values = latLongPairs.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var points = new List<IMapPoint>();
            for (int i = 0; i + 1 < values.Length; i += 2)
            {
                double latitude = double.Parse(values[i], CultureInfo.InvariantCulture);
                double longitude = double.Parse(values[i + 1], CultureInfo.InvariantCulture);
                points.Add(await _converter.LatLongToMapPointAsync(latitude, longitude, 0, layer));
            }

            return points;
        }
    }
}
